/*
 * At Start, places trampolines along the Spline on this object. Each one is aligned to the spline
 * and lifted offset units along its own up axis.
 */
using UnityEngine;
using SplineMesh;

public class TrampolinePlacer : MonoBehaviour
{

    public GameObject toPlace;
    public float offset;
    float bank = 0;
    public float stepSize = 10.0f;
    public float height = -20f;
    public int chanceDenominator = 80;

    void Start()
    {
        Spline spline = GetComponent<Spline>();
        float rot = 0;
        float currentDistance = 0;
        while (currentDistance < spline.Length)
        {
            rot += 5f;
            if (rot > 360) rot = 0;
            if (bank > 0)
            {
                bank--;
                GameObject placed = Instantiate(toPlace);
                placed.transform.SetParent(transform);
                placed.transform.localPosition = spline.GetSampleAtDistance(currentDistance).location;
                placed.transform.rotation = spline.GetSampleAtDistance(currentDistance).Rotation;
                placed.transform.position += (placed.transform.up * offset);
            }
            else
            {
                // Each empty step has a 1-in-chanceDenominator chance to bank one trampoline for
                // the next step. At 80, that is about one per 80 empty steps.
                if (Random.Range(0, chanceDenominator) == 1) bank++;
            }

            currentDistance += stepSize;
        }
    }
}
