/*
 * Every late update, finds the tagged player and points arm at it. It also stretches arm's Z scale
 * to this object's distance from the player.
 */
using UnityEngine;

public class TestArm : MonoBehaviour
{
    public GameObject arm;

    private void LateUpdate()
    {
        GameObject target = GameObject.FindGameObjectWithTag("Player");
        arm.transform.LookAt(target.transform.position);
        arm.transform.localScale = new Vector3(arm.transform.localScale.x, arm.transform.localScale.y, Vector3.Distance(transform.position, target.transform.position));
    }
}
