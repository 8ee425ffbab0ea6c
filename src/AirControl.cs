/*
 * Pushes this object's Rigidbody sideways and vertically from player input each physics step,
 * spending a fuel budget counted in seconds of active strafing, and shows that budget on a UI fill
 * meter. FixedUpdate runs AddStrafeForce and then UpdateStrafeMeter. FuelUp is the single refill
 * path, used while a trolley is held and open to outside callers.
 */
using UnityEngine.UI;
using UnityEngine;

[RequireComponent(typeof(Randy))]
public class AirControl : MonoBehaviour
{
    [Header("Axis Binding")]
    public string horizontalStrafeAxis = "Horizontal";
    public string verticalStrafeAxis = "Vertical";

    [Header("Strafe Parameters")]
    public float strengthPercent = 0.3f;
    public float totalSeconds = 5.0f;
    /// <summary>
    /// Remaining fuel in seconds, kept within 0 to totalSeconds. AddStrafeForce drains it and
    /// clamps it at zero, and FuelUp caps it.
    /// </summary>
    float currentSeconds;
    float regenPerSecond = 0.5f;

    [Header("References")]
    public ParticleSystem particles;
    public GameObject jetpack;
    public Image strafeMeter;
    public float strafeMeterMax, strafeMeterMin;
    public GameObject relativeTo;
    public GameObject wristJoint;

    private AudioManager audioManager;

    private int xInverted = 1;

    private int yInverted = 1;

    // Start is called before the first frame update
    void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        currentSeconds = totalSeconds;
        // A stored value of 1 inverts the axis; the default of -1, or any other value, leaves it
        // normal.
        if (PlayerPrefs.GetInt("xInverted", -1) == 1)
            xInverted = -1;
        else
            xInverted = 1;
        if (PlayerPrefs.GetInt("yInverted", -1) == 1)
            yInverted = -1;
        else
            yInverted = 1;
    }

    void FixedUpdate()
    {
        AddStrafeForce();
        UpdateStrafeMeter();
    }

    void AddStrafeForce()
    {
        float horizontal = xInverted * Input.GetAxis(horizontalStrafeAxis);
        float vertical = yInverted * Input.GetAxis(verticalStrafeAxis);
        // Fuel can reach exactly zero because the drain below clamps it to 0. While a trolley is
        // held, horizontal input refuels instead of strafing: full deflection for one second adds
        // 3 seconds.
        if (GetComponent<Randy>().GetTrolley() != null || currentSeconds == 0)
        {
            audioManager.StopStrafe();
            if (GetComponent<Randy>().GetTrolley() != null)
            {
                FuelUp(Mathf.Abs(horizontal) * Time.deltaTime * 3.0f);
            }
            return;
        }
        else {
            // The sideways push is relativeTo's velocity direction turned 90 degrees about world
            // up, scaled by input and by this body's own speed. For example, speed 20, full input,
            // strength 0.3 and a 0.02 step give a velocity change of 0.12.
            Vector3 horzStrafeForce = Quaternion.Euler(new Vector3(0, 90, 0)) * relativeTo.GetComponent<Rigidbody>().velocity.normalized * horizontal * GetComponent<Rigidbody>().velocity.magnitude;
            Vector3 vertStrafeForce = Vector3.up * vertical * GetComponent<Rigidbody>().velocity.magnitude;
            Vector3 totalStrafeForce = (horzStrafeForce + vertStrafeForce) * strengthPercent * Time.deltaTime;

            GetComponent<Rigidbody>().velocity += totalStrafeForce;


            // Fuel drains only on steps where a push is applied.
            if (totalStrafeForce.magnitude != 0)
            {
                particles.transform.LookAt(particles.transform.position - totalStrafeForce, Vector3.up);

                particles.Play();
                currentSeconds -= Time.deltaTime;
                if (currentSeconds < 0)
                {
                    currentSeconds = 0;
                }
                audioManager.StartStrafe();
                audioManager.strafePlaying(true);
            }
            else
            {
                audioManager.StopStrafe();
                audioManager.strafePlaying(false);
            }
      }
    }

    void UpdateStrafeMeter() {
        // Maps the fuel fraction onto the meter range; with min 0.1 and max 0.9, half fuel fills
        // to 0.5.
        strafeMeter.fillAmount = Mathf.Lerp(strafeMeterMin, strafeMeterMax, (currentSeconds / totalSeconds));
        Color strafeColor = strafeMeter.color;
        // When the meter is full its alpha pulses between 0 and 1; otherwise it stays opaque.
        strafeColor.a = strafeMeter.fillAmount > 0.999f ? (Mathf.Sin(Time.time * 40.0f) + 1) / 2 : 1.0f;
        strafeMeter.color = strafeColor;
    }

    public void FuelUp(float amount)
    {
        currentSeconds += amount;
        if (currentSeconds > totalSeconds)
        {
            currentSeconds = totalSeconds;
        }
        UpdateStrafeMeter();
    }
}
