/*
 * Carries the player along a SplineMesh spline. Go snaps the trolley to the spline point nearest a
 * position and seeds actualVelocity. Each physics step, gravity along the rail's slope changes
 * that speed, the distance along the spline advances, the rigidbody velocity is set to reach the
 * next sample, and speed above a soft cap decays. Past the spline's end it asks the Player-tagged
 * Randy to release, which destroys the trolley.
 */
using UnityEngine;
using SplineMesh;

[RequireComponent(typeof(Rigidbody))]
public class Trolley : MonoBehaviour
{
    [Header("Physics Parameters")]
    public float minimumVelocity = 55f;
    public float softMaximumVelocity = 155f;
    public float decayRate = 30f;
    public float terminalVelocity = 255f;

    /// <summary>
    /// Speed along the rail in units per second; Randy adds to and subtracts from it directly.
    /// </summary>
    public float actualVelocity;
    private Spline spline;
    private float currentDistance;

    private AudioManager audioManager;

     void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
    }

    // Acceleration, decay, and rigidbody spline ride
    private void FixedUpdate()
    {
        if (spline != null)
        {
            ApplyGravitationalAcceleration();
            SetVelocityFromSpline();
            DecayActualVelocity();
        }
    }

    public void Go(Spline spline, Vector3 position, Vector3 velocity = new Vector3())
    {
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        audioManager.StartRail();

        currentDistance = spline.GetDistanceFromLocation(position);
        this.spline = spline;
        transform.SetParent(spline.transform);
        var sample = spline.GetSampleAtDistance(currentDistance);
        transform.localPosition = sample.location;
        transform.localRotation = sample.Rotation;
        // A projection's magnitude is never negative, so the trolley moves toward increasing
        // spline distance: velocity (10, 0, 10) against forward (0, 0, 1) gives 10.
        actualVelocity = Vector3.Project(velocity, sample.Rotation * Vector3.forward).magnitude;
    }

    /// <summary>
    /// Adds gravitational acceleration relative to upheaval of rail in direction of traversion.
    /// </summary>
    private void ApplyGravitationalAcceleration()
    {
        // 90 minus the angle to straight down is the pitch below horizontal, so a descending rail
        // speeds up and a rising one slows down: 30 degrees below horizontal gives sin 30° = 0.5,
        // about 4.9 with standard gravity; level gives 0.
        float gravitationalAcceleration = Physics.gravity.magnitude * Mathf.Sin(Mathf.Deg2Rad * (90 - Vector3.Angle(transform.forward, Vector3.down)));
        actualVelocity += gravitationalAcceleration * Time.deltaTime;
        actualVelocity = Mathf.Clamp(actualVelocity, minimumVelocity, terminalVelocity);

        // update audio pitch
        audioManager.SetRailPitch(Mathf.Lerp(1, 3, (actualVelocity - minimumVelocity)/(terminalVelocity - minimumVelocity)));
    }

    /// <summary>
    /// Moves the trolley along the spline by actualVelocity, releasing the player at the rail's end
    /// </summary>
    private void SetVelocityFromSpline()
    {
        currentDistance += actualVelocity * Time.deltaTime;
        // Release is requested on each step past the end until the destroyed trolley stops
        // updating.
        if (currentDistance > spline.Length) // rail completed
        {
            if (GameObject.FindGameObjectWithTag("Player") != null)
            {
                GameObject.FindGameObjectWithTag("Player").GetComponent<Randy>().Release();
            }
        }
        else // traverse rail
        {
            var sample = spline.GetSampleAtDistance(currentDistance);
            // A velocity equal to the displacement over the step makes physics land the trolley on
            // the next sample point.
            GetComponent<Rigidbody>().velocity = (spline.transform.TransformPoint(sample.location) - transform.position) / Time.deltaTime;
            // The rotation is set in the spline's local space, matching the sample tangent there.
            transform.localRotation = Quaternion.LookRotation(sample.tangent, Vector3.up);
        }
    }

    /// <summary>
    /// Reduces velocity gained from boost and gravitational acceleration
    /// </summary>
    private void DecayActualVelocity()
    {
        if (actualVelocity > softMaximumVelocity)
        {
            // Only speed above the soft cap bleeds off, 30 per second by default, so it can dip
            // below the cap by at most one step's worth.
            actualVelocity -= decayRate * Time.deltaTime;
        }
    }

    // stops audio before destruction
    private void OnDestroy()
    {
        audioManager.StopRail();
    }
}
