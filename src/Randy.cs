/*
 * Drives a rigidbody player that swings from rails. Each physics step it looks for a rail within
 * grabRadius and previews the grab point with a ghost arm. On a fresh press of the grab axis it
 * either lets go, or spawns a Trolley on that rail and hangs from it by a motorised HingeJoint.
 * While hanging, pivot input drives the hinge motor and the anchor is pulled in toward
 * targetAnchorLength. Whether trolley is set decides the arm visuals, animation rig, gravity and
 * camera, and Umpire calls DoRocket to push speed through AddSpeed over several frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SplineMesh;

[RequireComponent(typeof(Rigidbody))]
public class Randy : MonoBehaviour
{
    [Header("Physics Parameters")]
    public float maxVelocity = 255f;

    [Header("Grab Parameters")]
    public float grabRadius = 15f;
    /// <summary>
    /// Lower bound for the hinge anchor length while riding; grabRadius is the upper bound.
    /// </summary>
    public float targetAnchorLength = 5f;
    /// <summary>
    /// Units per second by which the anchor length shrinks in DecreaseAnchorDistance.
    /// </summary>
    public float anchorCorrectionSpeed = 40f;
    public Vector3 grabShoulderRotation;
    public Vector3 releaseShoulderRotation;

    [Header("Pivot Parameters")]
    public float pivotVelocity = 150f;
    public float pivotForce = 30f;

    [Header("Rocket Parameters")]
    public float rocketDuration = 4f;
    public float rocketAcceleration = 5f;

    [Header("Axis Mappings")]
    public string pivotAxis;
    public string grabAxis;

    [Header("Demon Arm Anatomy References")]
    public GameObject grabMarker;
    public GameObject ghostArm;
    public GameObject shoulder;
    public GameObject forearm;
    public GameObject elbow;
    public GameObject wrist;
    public GameObject hand;

    [Header("Animated Character Rigs")]
    public GameObject rigPackageHandle;
    public GameObject arialRig;
    public GameObject railRig;
    public GameObject hurtRig;
    public GameObject strafeRig;

    [Header("Misc. References")]
    public Cinemachine.CinemachineVirtualCamera trolleyVirtualCamera;
    public Cinemachine.CinemachineVirtualCamera randyVirtualCamera;
    public ParticleSystem speedLines;
    public ParticleSystem rocketParticles;
    public UnityEngine.Rendering.PostProcessing.PostProcessVolume aberrationVolume;
    public Umpire umpire;
    public AudioManager audioManager;

    [Header("Prefabs")]
    public GameObject trolleyPrefab;

    private Trolley trolley;
    private float currentAnchorLength = 1f;
    private HingeJoint hinge;
    /// <summary>
    /// When false, a grab press neither grabs nor releases and only plays the wind sound.
    /// </summary>
    public bool rel = true;
    /// <summary>
    /// Set on the press that acted, so holding the grab axis gives one grab or release rather than
    /// one per step.
    /// </summary>
    private bool grabPressed;
    /// <summary>
    /// Velocity state that SmoothDamp carries between calls for the aberration weight.
    /// </summary>
    private float aberrationVelocity;
    /// <summary>
    /// Either 1 or -1; multiplies the pivot input.
    /// </summary>
    private int xInverted = 1;
    /// <summary>
    /// Holds the running Rocket coroutine and is reset to null when it finishes, which is what
    /// IsDoingRocket reports.
    /// </summary>
    Coroutine rocket;

    // Start is called before the first frame update
    void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        // The default of -1 covers a missing key; only a stored value of 1 inverts the pivot
        // input.
        if (PlayerPrefs.GetInt("xInverted", -1) == 1)
        {
            xInverted = -1;
        }
    }

    private void FixedUpdate()
    {
        // TryGrab runs first so Pivot sees a trolley and hinge created or released this step; the
        // velocity clamp comes after the motor has acted.
        TryGrab();
        Pivot();        
        
        ClampVelocity();
        UpdateCharacterRig();
    }

    /// <summary>
    /// Attaches to the first rail collider in range with no input needed, and does nothing if
    /// already riding; the Spline is looked up two transforms above the collider.
    /// </summary>
    public void InitialGrab()
    {
        if (trolley != null) return;
        Spline rail = null;
        Collider[] railColliders = Physics.OverlapSphere(transform.position, grabRadius, LayerMask.GetMask("Rail"));
        if (railColliders.Length > 0)
            rail = railColliders[0].gameObject.transform.parent.transform.parent.GetComponent<Spline>();
        if (rail != null)
        {
            ShowGrab(rail);
            UpdateDemonArm();
            Grab(rail);
        }
        else
            print("ERROR: RAIL IS NULL!");
    }

    public void TryGrab()
    {
        Spline rail = null;
        if (trolley == null)
        {
            // get list of rail collisions
            Collider[] railColliders = Physics.OverlapSphere(transform.position, grabRadius, LayerMask.GetMask("Rail"));
            
            // if rail is nearby
            if (railColliders.Length > 0)
            {
                // gets rail of the first nearby collider
                Transform childColl = railColliders[0].gameObject.transform;
                if (childColl != null)
                {
                    Transform parentColl = childColl.parent;
                    if (parentColl != null)
                    {
                        Transform rootColl = parentColl.parent;
                        if (rootColl != null)
                        {
                            rail = rootColl.GetComponent<Spline>();
                        }
                    }
                }
            }
        }

        // While riding, rail stays null here, so the ghost arm and marker are hidden.
        ShowGrab(rail);
        UpdateDemonArm();

        // Acts only on the step where the axis first goes positive after having been at exactly
        // zero.
        if (Input.GetAxisRaw(grabAxis) > 0 && !grabPressed)
        {
            grabPressed = true;
            // A press while riding releases; otherwise a found rail is grabbed, unless rel is
            // cleared.
            if (trolley != null && rel) // Release
            {
                Release();
            }
            else if (!rel)
            {
                audioManager.PlayWind();
            }
            else if (rail != null) // Grab
            {
                Grab(rail);
            }
        }
        else if (Input.GetAxisRaw(grabAxis) == 0)
        {
            grabPressed = false;
        }
    }

    /// <summary>
    /// Draws ghost arm temporarily to reveal next grab location
    /// </summary>
    /// <param name="rail"> optional target rail to grab </param>
    private void ShowGrab(Spline rail)
    {
        if (rail == null)
        {
            ghostArm.SetActive(false);
            grabMarker.SetActive(false);
            return;
        }
        // Finds the spline distance nearest this object and samples there; the sample is in the
        // spline's local space, hence the TransformPoint below.
        Vector3 position = rail.GetSampleAtDistance(rail.GetDistanceFromLocation(transform.position)).location;
        position = rail.gameObject.transform.TransformPoint(position);
        ghostArm.SetActive(true);
        ghostArm.transform.LookAt(position);
        // Stretches the arm's z scale to the world distance so it spans from this object to the
        // grab point it now faces.
        ghostArm.transform.localScale = new Vector3(ghostArm.transform.localScale.x, ghostArm.transform.localScale.y, Vector3.Distance(transform.position, position));
        grabMarker.SetActive(true);
        grabMarker.transform.position = position;
    }

    /// <summary>
    /// Repositions shoulder, upper arm, forearm, and hand for visual effects
    /// </summary>
    private void UpdateDemonArm()
    {
        if (trolley == null)
        {
            hand.SetActive(false);
            forearm.SetActive(false);
            shoulder.transform.localRotation = Quaternion.Euler(releaseShoulderRotation);
        }
        else
        {
            hand.SetActive(true);
            // The hand sits on the trolley facing the elbow, and the forearm runs from the elbow
            // toward the wrist, stretched along z to their distance.
            hand.transform.position = trolley.transform.position;
            hand.transform.LookAt(elbow.transform);

            forearm.SetActive(true);
            forearm.transform.position = elbow.transform.position;
            forearm.transform.LookAt(wrist.transform);
            float length = Vector3.Distance(elbow.transform.position, wrist.transform.position);
            forearm.transform.localScale = new Vector3(forearm.transform.localScale.x, forearm.transform.localScale.y, length);

            shoulder.transform.localRotation = Quaternion.Euler(grabShoulderRotation);
        }
    }

    /// <summary>
    /// Enables Demon Arm animations only while riding the rail
    /// </summary>
    private void UpdateCharacterRig()
    {
        if (trolley != null)
        {
            arialRig.SetActive(false);
            railRig.SetActive(true);
        }
        else
        {
            // Switches only on the change to flying, so the aerial animation starts once per
            // release instead of every step.
            if (!arialRig.activeInHierarchy)
            {
                railRig.SetActive(false);
                arialRig.SetActive(true);
                arialRig.GetComponent<Animation>().Play();
            }
        }
    }

    private void Grab(Spline rail)
    {
        ghostArm.SetActive(false);
        grabMarker.SetActive(false);
        audioManager.PlayGrab();

        // A new trolley is created for each grab; Release destroys it.
        trolley = Instantiate(trolleyPrefab).GetComponent<Trolley>();
        // Go snaps the trolley to the nearest point on the rail and takes its speed from this
        // body's velocity along the rail.
        trolley.Go(rail, transform.position, GetComponent<Rigidbody>().velocity);
        transform.rotation = trolley.transform.rotation; // rotates Randy to fit trolley
        
        // The joint lives on the trolley with this body connected; its axis is the trolley's local
        // -z, so swinging happens in the trolley's x-y plane.
        hinge = trolley.gameObject.AddComponent(typeof(HingeJoint)) as HingeJoint;
        hinge.autoConfigureConnectedAnchor = false;
        hinge.connectedBody = gameObject.GetComponent<Rigidbody>(); // makes Randy dangle from hinge joint
        hinge.useMotor = true;
        hinge.anchor = new Vector3(0, 0, 0);
        hinge.axis = new Vector3(0, 0, -1);
        // Scales this body's inverse mass by 100 in the joint solve, so this body yields to the
        // trolley rather than dragging it.
        hinge.connectedMassScale = 100;      
        //  makes ride feel more comfy:
        Vector3 localRan = trolley.transform.InverseTransformPoint(transform.position);
        // Projecting onto up and onto down gives the same y component twice, and likewise for
        // right and left, so this is the trolley-local offset with z removed and doubled. Example:
        // offset (3, -4, 7) gives (6, -8, 0), normalized (0.6, -0.8, 0).
        Vector3 sumOfProjections = Vector3.Project(localRan, Vector3.up) + Vector3.Project(localRan, Vector3.down) + Vector3.Project(localRan, Vector3.right) + Vector3.Project(localRan, Vector3.left);
        currentAnchorLength = Vector3.Distance(transform.position, trolley.transform.position);
        // Randy was given the trolley's rotation above, so this trolley-space direction also holds
        // in this body's local space; negated, it points back toward the trolley at the full 3D
        // distance measured at grab time.
        hinge.connectedAnchor = -sumOfProjections.normalized * currentAnchorLength;

        rigPackageHandle.transform.LookAt(trolley.transform.position); // rotates demon arm rig package to fit trolley
    
        // change camera view
        trolleyVirtualCamera.Follow = trolley.transform;
        trolleyVirtualCamera.LookAt = trolley.transform;
        // Cinemachine shows the highest-priority live camera, so 10 lets the trolley camera take
        // over; Release drops it back to 0.
        trolleyVirtualCamera.Priority = 10;

        // disable gravity
        GetComponent<Rigidbody>().useGravity = false;
        umpire.StopAirTimeFeat(); // stop air time feat boost
        CorrectRigOrientation(); // rotates demon arm rig 180 degrees
    }

    private void CorrectRigOrientation()
    {
        // Measures the rig handle's distance to points one unit either side of the trolley along
        // its right axis; when the handle is nearer the +right point, its rotation is rebuilt from
        // the negated Euler angles and turned 180 degrees about x.
        float furtherDist = Vector3.Distance(rigPackageHandle.transform.position, trolley.transform.position - trolley.transform.right);
        float closerDist = Vector3.Distance(rigPackageHandle.transform.position, trolley.transform.position + trolley.transform.right);
        if (furtherDist > closerDist)
            rigPackageHandle.transform.rotation = Quaternion.Euler(-rigPackageHandle.transform.rotation.eulerAngles) * Quaternion.Euler(new Vector3(180 , 0, 0));
    }

    public void Release()
    {
        // Does nothing when not riding.
        if (trolley == null) return;
        Destroy(hinge);
        transform.parent = null;
        // trolley is not set to null here; once Unity destroys the object the field compares equal
        // to null, which is how the other methods see that riding has ended.
        Destroy(trolley.gameObject);
        audioManager.PlayRelease();
        audioManager.StopRail();

        // change camera view
        trolleyVirtualCamera.Priority = 0;

        // re-enable gravity
        GetComponent<Rigidbody>().useGravity = true;
        umpire.DoAirTimeFeat(); // rewards air time style bonus
    }

    /// <summary>
    /// Rotate Randy around hinge joint by direction of input * pivotVelocity
    /// </summary>
    private void Pivot()
    {
        // The hinge exists only while riding, so there is nothing to drive when flying.
        if (trolley == null) return;
        JointMotor motor = hinge.motor;
        float direction = xInverted * Input.GetAxis(pivotAxis);
        // Lerp(0, v, |d|) * d equals v·d·|d|, a squared response that keeps the sign: with
        // pivotVelocity 150, half input gives 37.5 and full opposite input gives -150.
        motor.targetVelocity = Mathf.Lerp(0, pivotVelocity, Mathf.Abs(direction)) * direction;
        motor.force = pivotForce;
        motor.freeSpin = false;
        // JointMotor is a struct, so the edited copy must be assigned back to take effect.
        hinge.motor = motor;

        DecreaseAnchorDistance();
    }

    public void AddSpeed(float amount)
    {
        if (trolley != null)
        {
            // While riding, speed is added along the rail, and Trolley clamps it to its own range.
            trolley.actualVelocity += amount;
        }
        else
        {
            // While flying, speed is added along the current direction of travel; at zero velocity
            // the normalized vector is zero and nothing changes.
            GetComponent<Rigidbody>().velocity += amount * GetComponent<Rigidbody>().velocity.normalized;
        }
    }

    /// <summary>
    /// Decreases the anchor distance of the hinge joint over time
    /// </summary>
    private void DecreaseAnchorDistance()
    {
        // In FixedUpdate, Time.deltaTime gives the fixed step: at 0.02 s and speed 40 the length
        // drops 0.8 per step, so a grab at 12 reaches the default target of 5 in about 9 steps.
        currentAnchorLength -= Time.deltaTime * anchorCorrectionSpeed;
        currentAnchorLength = Mathf.Clamp(currentAnchorLength, targetAnchorLength, grabRadius);
        // Only the length changes; the direction chosen at grab time is kept.
        hinge.connectedAnchor = hinge.connectedAnchor.normalized * currentAnchorLength;
    }

    public Trolley GetTrolley()
    {
        return trolley;
    }

    // collision with obstacles slows the trolley
    void OnCollisionEnter(Collision other)
    {
        if (trolley != null)
        {
            // Each contact subtracts 5; Trolley raises speed back to minimumVelocity on its next
            // step if this drops below it.
            trolley.actualVelocity -= 5;
        }
    }

    /// <summary>
    /// Limits Randy's velocity on fly to prevent excessive spiking
    /// </summary>
    private void ClampVelocity()
    {
        if (GetComponent<Rigidbody>().velocity.magnitude > maxVelocity)
        {   
            // Keeps the direction and caps the magnitude: a speed of 300 becomes 255 with the
            // default maxVelocity.
            GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity.normalized * maxVelocity;            
        }
        UpdateSpeedEffects();
    }

    private void UpdateSpeedEffects()
    {
        // speed lines
        ParticleSystem.EmissionModule em = speedLines.emission;
        // Lerp clamps its factor, so emission runs 0 to 100 and start speed 15 to 60 as speed goes
        // from 0 to maxVelocity; at half of maxVelocity that is 50 and 37.5.
        em.rateOverTime = Mathf.Lerp(0, 100, GetComponent<Rigidbody>().velocity.magnitude / maxVelocity);
        ParticleSystem.MainModule mm = speedLines.main;
        mm.startSpeed = Mathf.Lerp(15, 60, GetComponent<Rigidbody>().velocity.magnitude / maxVelocity);

        // aberration
        aberrationVolume.weight = Mathf.SmoothDamp(aberrationVolume.weight, Mathf.Lerp(0, 1, GetComponent<Rigidbody>().velocity.magnitude / maxVelocity), ref aberrationVelocity, 0.2f);
    }

    public void DoRocket(int level, Color color)
    {
        if (rocket != null)
        {
            // A stopped Rocket never reaches its cleanup, so particles and jet audio carry on into
            // the new run, which stops them when it ends.
            StopCoroutine(rocket);
        }
        rocket = StartCoroutine(Rocket(level, color));
    }

    public bool IsDoingRocket()
    {
        return rocket != null;
    }

    private IEnumerator Rocket(int level, Color color)
    {
        // particles
        ParticleSystem.MainModule mm = rocketParticles.main;
        mm.startColor = color;
        // Level 0 gives size 2, level 3 gives 4.4, and level 5 or above gives 6.
        mm.startSize = Mathf.Lerp(2, 6, level / 5f);
        rocketParticles.Play();

        // audio
        audioManager.StartJet(0.6f + 0.3f * level);
        audioManager.jetPlaying(true, 0.6f + 0.3f * level);

        // speed up Randy!
        float currentDuration = rocketDuration;
        while (currentDuration > 0)
        {
            currentDuration -= Time.deltaTime;
            // Over the run this adds about rocketAcceleration × level × rocketDuration, e.g. 5 × 3
            // × 4 = 60.
            AddSpeed(rocketAcceleration * Time.deltaTime * level);
            // Resumes once per rendered frame, so the boost follows frame time rather than physics
            // steps.
            yield return new WaitForEndOfFrame();
        }

        // finish (stop rocket fx)
        rocketParticles.Stop();
        audioManager.StopJet();
        audioManager.jetPlaying(false, 0f);
        // Marks the rocket as finished for IsDoingRocket and for Umpire's bonus chaining.
        rocket = null;
    }
}
