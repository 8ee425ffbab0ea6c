/*
 * Each frame, drives a hinge motor from an input axis. Target velocity is axis × speed with force
 * speed, and releasing the input sets both to zero.
 */
using UnityEngine;

public class TestPivotController : MonoBehaviour
{
    public HingeJoint hJoint;
    public string hPivotAxis;
    public string vPivotAxis;
    public float speed;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetAxis(hPivotAxis) != 0)
        {
            float pivotHTarget = Input.GetAxis(hPivotAxis);
            // JointMotor is a struct, so it must be copied, edited and assigned back to take
            // effect.
            JointMotor jM = hJoint.motor;
            jM.targetVelocity = (pivotHTarget) * speed;
            jM.force = speed;
            hJoint.motor = jM;
            print(pivotHTarget);
        }
        else
        {
            JointMotor jM = hJoint.motor;
            jM.targetVelocity = 0;
            jM.force = 0;
            hJoint.motor = jM;
        }
    }
}
