/*
 * Plays the game's audio through nine AudioSource components that it creates on its own
 * GameObject, with each index reserved for a group of sounds. Index 0 is player actions, 1 the
 * strafe loop, 2 souls, 3 pickups, 4 bonuses, 5 the jet loop, 6 the tendril loop and wind, and 8
 * music. One-shot sounds use PlayOneShot so they can overlap on a channel, while loops swap the
 * channel's clip. Static flags record which loops should run, so ResumeSounds can restart them
 * after StopSounds.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [Header("Audio Source References")]
    public AudioSource[] channels = new AudioSource[9];

    [Header("Randy Sounds")]
    public AudioClip grabSound;
    public AudioClip releaseSound;
    public AudioClip strafeSound;
    public AudioClip hurtSound;

    [Header("Collectible Sounds")]
    public AudioClip soulSound;
    public AudioClip healthSound;
    public AudioClip fuelSound;
    public AudioClip invincibilitySound;

    [Header("Bonus Sounds")]
    public AudioClip harvestSound;
    public AudioClip acrobatSound;
    public AudioClip missSound;
    public AudioClip jetSound;

    [Header("Ambient Sounds")]
    public AudioClip tendrilSound;
    public AudioClip music;
    public AudioClip windSound;

    private float globalPitch = 1.0f;

    /// <summary>
    /// Static, so every AudioManager instance shares the remembered jet and strafe state.
    /// </summary>
    private static float jetPitch = 1.0f;
    private static bool isJetPlaying = false;
    private static bool isStrafePlaying = false;

    void Awake()
    {
        InitializeChannels();

        // Music needs index 8 to exist; an array shorter than nine throws here.
        channels[8].clip = music;
        channels[8].loop = true;
        channels[8].Play();
    }

    void InitializeChannels(){
        for(int i = 0; i < channels.Length; i++){
            channels[i] = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
            channels[i].playOnAwake = false;
        }
    }

    /// <summary>
    /// Clamps to 0.2–3 and applies the result to every channel, replacing any per-channel pitch set
    /// earlier. Later soul, jet and rail pitches are multiplied by this value.
    /// </summary>
    public void SetPitch(float pitch){
        globalPitch = pitch;
        globalPitch = Mathf.Clamp(globalPitch, 0.2f, 3.0f);
        foreach(AudioSource channel in channels){
            channel.pitch = globalPitch;
        }
    }

    public void PlayGrab(){
        if(channels[0] == null){
            return;
        }
        channels[0].PlayOneShot(grabSound);
    }
    public void PlayWind()
    {
        channels[6].PlayOneShot(windSound);
    }
    public void PlayRelease(){
        channels[0].PlayOneShot(releaseSound);
    }

    public void StartStrafe(){
        channels[1].clip = strafeSound;
        channels[1].loop = true;
        // The isPlaying guard stops repeated per-step calls from restarting the loop from its
        // start.
        if(!channels[1].isPlaying){
            channels[1].Play();
        }
    }

    public void StopStrafe(){
        channels[1].Stop();
    }

    public void PlayHurt(){
        channels[0].PlayOneShot(hurtSound);
    }

    public void PlaySoul(){
        channels[2].PlayOneShot(soulSound);
    }

    public void SetSoulPitch(float pitch){
        // For example, a pitch of 1.5 with a global pitch of 2 gives 3; a pitch of 0 is raised to
        // 0.2 before multiplying.
        channels[2].pitch = Mathf.Clamp(pitch, 0.2f, 3.0f) * globalPitch;
    }

    public void PlayHealth(){
        channels[3].PlayOneShot(healthSound);
    }

    public void PlayFuel(){
        channels[3].PlayOneShot(fuelSound);
    }
    public void PlayInvincibility()
    {
        channels[3].PlayOneShot(invincibilitySound);
    }

    public void PlayHarvest(){
        channels[4].PlayOneShot(harvestSound);
    }

    public void PlayAcrobat(){
        channels[4].PlayOneShot(acrobatSound);
    }

    public void PlayMiss(){
        channels[4].PlayOneShot(missSound);
    }

    public void StartJet(float pitch){
        channels[5].clip = jetSound;
        channels[5].loop = true;
        channels[5].pitch = Mathf.Clamp(pitch, 0.2f, 3.0f) * globalPitch;
        // Unlike StartStrafe, this always calls Play, so each call restarts the jet loop.
        channels[5].Play();
    }

    public void StopJet(){
        if(channels[5] != null){
            channels[5].Stop();
        }
    }

    public void StartRail(){
        channels[6].clip = tendrilSound;
        channels[6].loop = true;
        channels[6].Play();
    }

    public void SetRailPitch(float pitch){
        channels[6].pitch = Mathf.Clamp(pitch, 0.2f, 3.0f) * globalPitch;
    }

    public void StopRail(){
        if(channels[6] != null){
            // Channel 6 also carries wind one-shots, and Stop cuts those too.
            channels[6].Stop();
        }
    }

    public void StopSounds(){
        StopStrafe();
        StopJet();
        StopRail();
    }

    public void ResumeSounds(){
        if(isStrafePlaying){
            StartStrafe();
        }
        if(isJetPlaying){
            StartJet(jetPitch);
        }
        // The rail loop restarts unconditionally, while strafe and jet depend on their flags.
        StartRail();
    }

    /// <summary>
    /// Only records state for ResumeSounds; it starts or stops nothing.
    /// </summary>
    public void jetPlaying(bool val, float pitch)
    {
        isJetPlaying = val;
        jetPitch = pitch;
    }

    public void strafePlaying(bool val)
    {
        isStrafePlaying = val;
    }
}
