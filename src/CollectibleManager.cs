/*
 * Pulls any object that enters this trigger toward a point on Randy, shrinks it, and applies its
 * effect once it arrives. OnTriggerEnter starts one coroutine per object. ConsumeCollectible
 * reparents the object and eases its position and scale each frame. ProcessCollectible then picks
 * an effect from the first character of the object's name and destroys it. The effects add speed,
 * play particles and sound, notify the Umpire, or start a timed invincibility window on
 * HurtSystem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectibleManager : MonoBehaviour
{
    [Header("General Parameters")]
    public Vector3 collectibleSuctionTarget;

    public float collectibleSuctionTime = 1.0f;
    public float collectibleKillboxRadius = 0.1f;

    /// <summary>
    /// These codes are matched against collectible.name[0]. A name such as "soulA" triggers the
    /// soul effect, and names that match no code are only destroyed.
    /// </summary>
    public const char soulCode = 's';
    public const char goldCode = 'g';
    public const char invincibilityCode = 'i';

    [Header("Soul Parameters")]
    public float soulSpeedValue = 2.0f;
    [Header("Gold Parameters")]
    public float goldSpeedValue = 10.0f;
    public int goldScoreValue = 1000;
    [Header("Invincibility Parameters")]
    public float invincibilityTime = 5;

    [Header("References")]
    public Randy randy;
    public ParticleSystem soulParticles, jetParticles;
    public Umpire umpire;
    public Color rocketColorA, rocketColorB;

    private AudioManager audioManager;
    private Coroutine rocket;

    // Start is called before the first frame update
    void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
    }

    private void OnTriggerEnter(Collider other) {
        StartCoroutine(ConsumeCollectible(other.gameObject));
    }

    IEnumerator ConsumeCollectible(GameObject collectible) {
        // Reparenting makes the suction target a local offset on Randy, so the pickup follows
        // Randy as it moves.
        collectible.transform.SetParent(randy.transform);
        float distance = 0.0f;

        Vector3 collectibleVelocity = Vector3.zero;
        Vector3 collectibleScaleVelocity = Vector3.zero;

        Vector3 initialScale = collectible.transform.localScale;

        do {
            // Unity's null check also catches an object destroyed elsewhere during suction. The
            // loop then ends, and ProcessCollectible returns early.
            if(collectible == null) {
                break;
            }

            // Position and scale share the same smoothing time, so both converge together and the
            // object is close to zero size by the time it enters the killbox radius.
            collectible.transform.localPosition = Vector3.SmoothDamp(collectible.transform.localPosition, collectibleSuctionTarget, ref collectibleVelocity, collectibleSuctionTime);
            collectible.transform.localScale = Vector3.SmoothDamp(collectible.transform.localScale, Vector3.zero, ref collectibleScaleVelocity, collectibleSuctionTime);

            distance = Vector3.Distance(collectibleSuctionTarget, collectible.transform.localPosition);
            yield return new WaitForEndOfFrame();
        } while (distance > collectibleKillboxRadius);
        ProcessCollectible(collectible);
    }

    void ProcessCollectible(GameObject collectible) {

        if(collectible == null) {
            return;
        }

        switch (collectible.name[0]) {

            case soulCode: {
                DoSoul();
                break;
            }

            case goldCode: {
                DoGold();
                break;
            }

            case invincibilityCode: {
                DoInvincibility();
                break;
            }

            default: {
                break;
            }
        }

        Destroy(collectible);
    }

    void DoSoul() {
        randy.AddSpeed(soulSpeedValue);

        SetBoostPitch();
        soulParticles.Play();

        audioManager.PlaySoul();
        umpire.DoCollectibleFeat();
    }

    void DoGold()
    {
        randy.AddSpeed(goldSpeedValue);
        SetBoostPitch();
        soulParticles.Play();
        umpire.DoBonusFeat(goldScoreValue);
    }

    void SetBoostPitch() {
        // Lerp clamps its fraction. At or above maxVelocity the pitch is 2, and at half of it the
        // pitch is 1. At rest it is 0, which SetSoulPitch raises to 0.2.
        audioManager.SetSoulPitch(Mathf.Lerp(0.0f, 2.0f, randy.GetComponent<Rigidbody>().velocity.magnitude / randy.maxVelocity));
    }

   public void DoInvincibility()
    {
        // Uses the timed overload, which also shows the invulnerability sphere.
        StartCoroutine(randy.GetComponent<HurtSystem>().iWindow(invincibilityTime));
    }
}
