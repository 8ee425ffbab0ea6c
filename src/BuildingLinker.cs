/*
 * Spawns a random building prefab at offset along a given direction from this object, plus a
 * walkway that starts here and is turned to a yaw angle.
 */
using UnityEngine;

public class BuildingLinker : MonoBehaviour
{
    public float offset;
    public GameObject[] buildingPrefabs;
    public GameObject walkwayPrefab;

    public void PlaceBuilding(Vector3 direction, float walkwayAngle)
    {
        GameObject building = Instantiate(buildingPrefabs[Random.Range(0, buildingPrefabs.Length)]);
        building.transform.position = transform.position + direction * offset;
        GameObject walkway = Instantiate(walkwayPrefab, transform);
        // Detaching keeps the world pose the walkway took from this parent.
        walkway.transform.SetParent(null);
        walkway.transform.rotation = Quaternion.Euler(0, walkwayAngle, 0);
    }
}
