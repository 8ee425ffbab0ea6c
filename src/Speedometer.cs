/*
 * Shows the tracked object's Rigidbody speed, truncated to a whole number, on a text label every
 * frame.
 */
using UnityEngine;
using TMPro;

public class Speedometer: MonoBehaviour
{
    public GameObject toTrack;
    public TextMeshProUGUI speed;
    // Update is called once per frame
    void Update()
    {
        float currentSpeed = toTrack.GetComponent<Rigidbody>().velocity.magnitude;
        speed.text = ((int) currentSpeed).ToString();
    }
}
