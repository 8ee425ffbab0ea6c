/*
 * At Start, lays out obstacles groups along this object's forward axis. Group i starts at i ×
 * obstacleOffset and fills that span with a copy every 20 units, all sharing one random roll.
 */
using UnityEngine;

public class TestObstaclePlacer : MonoBehaviour
{
    public GameObject obstaclePrefab;
    public int obstacles;
    public float obstacleOffset;


    // Start is called before the first frame update
    void Start()
    {
        for (int i = 0; i < obstacles; i++)
        {
            Vector3 randomRot = new Vector3(0, 0, Random.Range(0, 180));
            // For example, obstacleOffset 60 puts copies at 0, 20 and 40 within each group.
            for (float j = 0; j < obstacleOffset; j += 20)
            {
                GameObject placed = Instantiate(obstaclePrefab);
                placed.transform.position = transform.position + (transform.forward * obstacleOffset * i) + (transform.forward * j);
                placed.transform.Rotate(randomRot);
            }
        }
    }
}
