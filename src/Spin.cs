/*
 * Spins the object about its X axis at speed degrees per second, with Y held at 90 and Z at −90.
 */
using UnityEngine;

public class Spin : MonoBehaviour
{
    public float speed;
    float currentRotation = 0;

    private void Update()
    {
        currentRotation += speed * Time.deltaTime;
        if (currentRotation > 360) currentRotation -= 360;
        transform.rotation = Quaternion.Euler(currentRotation, 90, -90);
    }
}
