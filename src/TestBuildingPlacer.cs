/*
 * At Start, walks the Spline on this object in stepSize steps and scatters single buildings along
 * it.
 */
using UnityEngine;
using SplineMesh;

public class TestBuildingPlacer : MonoBehaviour
{
    public GameObject toPlace;
    public float offset;
    float bank = 0;
    public float stepSize = 10.0f;

    // Start is called before the first frame update
    void Start()
    {
        Spline spline = GetComponent<Spline>();
        float currentDistance = 0;
        while (currentDistance < spline.Length)
        {
            if (bank > 0)
            {
                bank--;
                GameObject placed = Instantiate(toPlace);
                placed.transform.SetParent(transform);
                // Half the time the building sits 10 units along this object's right. Otherwise it
                // sits 10 units up and is rolled 90° about Z.
                if (Random.Range(0, 2) == 1)
                {
                    placed.transform.localPosition = spline.GetSampleAtDistance(currentDistance).location + (transform.right * 10);
                }
                else
                {
                    placed.transform.localPosition = spline.GetSampleAtDistance(currentDistance).location + (transform.up * 10);
                    placed.transform.Rotate(0, 0, 90);
                }
            }
            else
            {
                // Each empty step has a 1-in-60 chance to bank one building, which is placed on
                // the next step. As a result, buildings never land on consecutive steps.
                if (Random.Range(0, 60) == 1) bank++;
            }

            currentDistance += stepSize;
        }
    }
}
