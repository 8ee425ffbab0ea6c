/*
 * Lines the Spline on this object with spine prefabs once at Start, stepping stepSize along its
 * length, and adds optional secondary spines and collectibles. The spline is cut into chunks of
 * chunkSizePercent of its length, and each chunk picks a random pattern and collectible angle.
 * UpdateRotation applies the pattern through the shared currentRotation. It can also add to
 * delayPlace (steps skipped entirely) or delayRotationUpdate (placed steps that reuse the last
 * angle). startGap seeds delayPlace so the start of the spline stays empty.
 */
using UnityEngine;
using SplineMesh;

public class SpineGenerator : MonoBehaviour
{
    private enum SpinePlacePattern { Spiral, Naked, Perlin, Random, Rows };

    [Header("Prefabs")]
    public GameObject spinePrefab;
    public GameObject collectiblePrefab;
    public GameObject[] rareCollectiblePrefabs;

    [Header("Placement Parameters")]
    public float stepSize = 15.0f;
    public float collectibleOffset = 5.0f;
    public float chunkSizePercent = 0.1f;
    public AnimationCurve doubleOffsetCurve = AnimationCurve.Linear(0, 0, 0, 0);
    public AnimationCurve collectibleGenerationCurve = AnimationCurve.Linear(0, 0, 0, 0);
    public int patterns = 5;
    public int startGap = 40;

    private int delayRotationUpdate = 0;
    private int delayPlace = 0;
    private float currentCollectibleRotationOffset = 35.0f;
    private SpinePlacePattern currentSpinePlacePattern;
    private float currentRotation = 0;
    private float currentDistance = 0;

    private void Start()
    {
        delayPlace += startGap;
        PlaceSpines(GetComponent<Spline>());
    }

    // place along a spline in steps of stepSize, and use the parameters to modify the object (optionally)
    private void PlaceSpines(Spline spline)
    {
        // Example: a 1000-unit spline at 0.1 gives 100-unit chunks. With stepSize 15, a new
        // pattern starts every 7 steps and 5 units carry over.
        float chunk = chunkSizePercent * spline.Length;
        float currentChunk = 0;

        // Random.Range with ints excludes the maximum. So patterns = 5 allows all five enum
        // values, and smaller values allow only the first ones.
        currentSpinePlacePattern = (SpinePlacePattern)Random.Range(0, patterns);

        while (currentDistance < spline.Length)
        {
            currentChunk += stepSize;
            if (currentChunk >= chunk)
            {
                // start new pattern
                currentChunk -= chunk;
                currentSpinePlacePattern = (SpinePlacePattern)Random.Range(0, patterns);
                currentCollectibleRotationOffset = Random.Range(55, 180);
            }

            if (delayPlace > 0)
            {
                delayPlace--;
            }
            else
            {
                if (delayRotationUpdate > 0)
                {
                    delayRotationUpdate--;
                }
                else
                {
                    UpdateRotation();
                }

                GameObject placed = Instantiate(spinePrefab);
                placed.transform.SetParent(transform);
                placed.transform.localPosition = spline.GetSampleAtDistance(currentDistance).location;
                placed.transform.rotation = spline.GetSampleAtDistance(currentDistance).Rotation;
                placed.transform.rotation = Quaternion.Euler(placed.transform.eulerAngles.x, placed.transform.eulerAngles.y, currentRotation);
                PlaceSecondarySpines(spline);
                // Random.Range(0, 1/c) < 1 succeeds with probability c when 0 < c ≤ 1. For
                // example, c = 0.25 draws from 0–4 and passes 25% of the time.
                if (Random.Range(0f, 1f / collectibleGenerationCurve.Evaluate(currentDistance / spline.Length)) < 1f)
                {
                    PlaceCollectible(spline);
                }
            }
            
            currentDistance += stepSize;
        }
    }

    private void UpdateRotation()
    {
        // our peculiar rotation pattern for the spines
        if (currentSpinePlacePattern == SpinePlacePattern.Spiral)
        {
            currentRotation += 5;
        }
        else if (currentSpinePlacePattern == SpinePlacePattern.Rows)
        {
            // Rows: picks a random angle and holds it for the next 10 placed spines.
            currentRotation = Random.Range(0, 360);
            delayRotationUpdate += 10;
        }
        else if (currentSpinePlacePattern == SpinePlacePattern.Random)
        {
            currentRotation = Random.Range(0, 360);
            // Random: picks a random angle, and the next 5 steps place nothing.
            delayPlace += 5;
        }
        else if (currentSpinePlacePattern == SpinePlacePattern.Perlin)
        {
            // Perlin: samples Perlin noise along the distance, giving a slowly drifting angle
            // between 0 and 360.
            currentRotation = Mathf.Lerp(0, 360, Mathf.PerlinNoise(1.1f, currentDistance * 0.001f));
        }
        else if(currentSpinePlacePattern == SpinePlacePattern.Naked)
        {
            currentRotation += 15;
            // Naked: steps the angle by 15 and leaves the next 50 steps empty.
            delayPlace += 50;
        }

        if (currentRotation > 360) currentRotation -= 360;
        else if (currentRotation < 0) currentRotation += 360;
    }

    private void PlaceCollectible(Spline spline)
    {
        GameObject placed;
        // The rare prefab has a 1-in-30 chance, plus a further 1-in-5 chance during the Random
        // pattern. Either case requires rareCollectiblePrefabs to be non-empty.
        if (Random.Range(0, 30) == 0 || (currentSpinePlacePattern == SpinePlacePattern.Random && Random.Range(0, 5) == 0))
        {
            placed = Instantiate(rareCollectiblePrefabs[Random.Range(0, rareCollectiblePrefabs.Length)]);
        }
        else
        {
            placed = Instantiate(collectiblePrefab);
        }
        placed.transform.SetParent(transform);
        placed.transform.localPosition = spline.GetSampleAtDistance(currentDistance).location;
        placed.transform.rotation = spline.GetSampleAtDistance(currentDistance).Rotation;
        placed.transform.rotation = Quaternion.Euler(placed.transform.eulerAngles.x, placed.transform.eulerAngles.y, currentRotation + currentCollectibleRotationOffset + (doubleOffsetCurve.Evaluate(currentDistance / spline.Length) * 180));
        // Pushes the collectible out from the spline along its rolled up axis, so the roll angle
        // decides which side of the spline it sits on.
        placed.transform.position += (placed.transform.up * collectibleOffset);
    }

    private void PlaceSecondarySpines(Spline spline)
    {
        float amount = doubleOffsetCurve.Evaluate(currentDistance / spline.Length);
        if (amount > 0)
        {
            GameObject placed = Instantiate(spinePrefab);
            placed.transform.SetParent(transform);
            placed.transform.localPosition = spline.GetSampleAtDistance(currentDistance).location;
            placed.transform.rotation = spline.GetSampleAtDistance(currentDistance).Rotation;
            // Placed at the same point as the main spine and rolled a further amount × 180°. An
            // amount of 1 puts it directly opposite.
            placed.transform.rotation = Quaternion.Euler(placed.transform.eulerAngles.x, placed.transform.eulerAngles.y, currentRotation + (amount * 180));
        }
    }
}
