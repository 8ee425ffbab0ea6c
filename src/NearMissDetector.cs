/*
 * Follows toTrack's position every frame and reports any collision on itself to the Umpire as a
 * dodge.
 */
using UnityEngine;
using UnityEngine.UI;

public class NearMissDetector : MonoBehaviour
{
    public Umpire umpire;
    public GameObject toTrack;

    private void OnCollisionEnter(Collision other) {
        umpire.DoDodgeFeat();
    }

    private void Update() {
        transform.position = toTrack.transform.position;
    }
}
