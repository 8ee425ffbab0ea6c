/*
 * Moves this object backward along a SplineMesh spline, from near its end toward its start, and
 * then drops it. Go must be called first to attach the object and start it moving; until then,
 * Update does nothing. At distance 0 the object gains a Rigidbody, its sphere colliders are
 * disabled, and it is destroyed five seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Hellspawn : MonoBehaviour
{
    public float travelSpeed;
    public SplineMesh.Spline spline;
    bool going;

    float currentDistance;

    Vector3 localOffset;

    public void Go(SplineMesh.Spline spline, Vector3 travelOffset)
    {
        this.spline = spline;
        transform.SetParent(spline.transform);
        // Starts one unit short of the spline's full length.
        currentDistance = spline.Length - 1;
        SplineMesh.CurveSample sample = spline.GetSampleAtDistance(currentDistance);
        transform.localPosition = sample.location;
        transform.rotation = sample.Rotation;
        localOffset = travelOffset;
        currentDistance = spline.Length - 1;
        going = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (!going)
            return;
        currentDistance = Mathf.Clamp(currentDistance - travelSpeed * Time.deltaTime, 0, float.MaxValue);
        SplineMesh.CurveSample sample = spline.GetSampleAtDistance(currentDistance);
        transform.rotation = sample.Rotation;
        // The offset uses the right and up axes of the rotation just set, so it stays fixed
        // relative to the track as the track bends.
        transform.localPosition = sample.location + (transform.right * localOffset.x) + (transform.up * localOffset.y);

        // The clamp above holds the distance at 0, and clearing going makes this block run only
        // once.
        if(currentDistance <= 0)
        {
            going = false;
            Rigidbody rigidbody = gameObject.AddComponent<Rigidbody>();
            // Sends the object off along its own down direction at the travel speed.
            rigidbody.velocity = -transform.up * travelSpeed;
            foreach(SphereCollider collider in GetComponentsInChildren<SphereCollider>())
            {
                collider.enabled = false;
            }
            StartCoroutine(DelayedKill());
        }
    }

    IEnumerator DelayedKill()
    {
        yield return new WaitForSeconds(5.0f);
        Destroy(gameObject);
    }
}
