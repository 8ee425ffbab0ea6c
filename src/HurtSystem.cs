/*
 * Tracks health: each collision subtracts a fixed amount and starts a short invulnerability
 * window. Every hit resets a delay countdown. Once the countdown reaches zero, FixedUpdate heals a
 * fixed amount each physics step until health is full. When health drops to zero or below, Randy
 * is released, health refills and the checkpoint respawn coroutine starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class HurtSystem : MonoBehaviour
{
    [Header("Hurt Parameters")]
    public float health = 100.0f;
    public float invulnerabilityWindow = 1.0f;
    public float healthBarMax = 1.0f;
    public float healthBarMin;
    /// <summary>
    /// Applied per physics step; at a 0.02 s step, 10 restores 500 health per second.
    /// </summary>
    public float healthRegenPerFrame = 10.0f;
    public float hurtAmount = 40.0f;
    public float currentHealth;

    /// <summary>
    /// Seconds after the last hit before regeneration begins.
    /// </summary>
    public float delayTime = 8.0f;

    [Header("References")]
    public Image healthBar;
    public ParticleSystem bloodParticle;
    public GameObject invulnerabilitySphere;
    public Image bloodyOverlay;

    private AudioManager audioManager;
    private bool invulnerable;

    private float realDelayTime;
    // Start is called before the first frame update
    void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        currentHealth = health;
    }

    private void FixedUpdate()
    {
        // Counts down to 0 and stays there.
        realDelayTime = Mathf.Clamp(realDelayTime - Time.deltaTime, 0, delayTime);

        // Heal plays the health sound, so it repeats on every regenerating step.
        if(realDelayTime == 0 && currentHealth != health)
        {
            Heal(healthRegenPerFrame);
        }
    }
    public void Hurt(float amount)
    {
        // While invulnerable, the hit is ignored completely: no sound, no particles and no delay
        // reset.
        if (invulnerable) return;
        currentHealth -= amount;
        audioManager.PlayHurt();
        bloodParticle.Play();
        if (currentHealth <= 0)
        {
            GameObject.Find("Randy").GetComponent<Randy>().Release();
            // Health refills before the respawn starts, and the invulnerability window below still
            // runs.
            currentHealth = health;
            GameObject checkpointCountdown = GameObject.Find("CheckpointCountdown");
            StartCoroutine(checkpointCountdown.GetComponent<CheckpointScript>().RespawnAtCheckpoint(checkpointCountdown.GetComponent<CheckpointScript>().countdownLength));
        }
        StartCoroutine(iWindow());
        realDelayTime = delayTime;

    }

    void OnCollisionEnter(Collision other)
    {
        Hurt(hurtAmount);
    }

    public void Heal(float amount)
    {
        currentHealth += amount;
        currentHealth = Mathf.Clamp(currentHealth, 0, health);
        audioManager.PlayHealth();
    }

    public IEnumerator iWindow()
    {
        invulnerable = true;
        // Disabling the capsule collider blocks further collision hits for the length of the
        // window.
        GetComponent<CapsuleCollider>().enabled = false;
        yield return new WaitForSeconds(invulnerabilityWindow);
        invulnerable = false;
        GetComponent<CapsuleCollider>().enabled = true;

    }
    public IEnumerator iWindow(float amount)
    {
        invulnerable = true;
        invulnerabilitySphere.SetActive(true);
        GetComponent<CapsuleCollider>().enabled = false;
        yield return new WaitForSeconds(amount);
        invulnerable = false;
        invulnerabilitySphere.SetActive(false);
        GetComponent<CapsuleCollider>().enabled = true;
    }
}
