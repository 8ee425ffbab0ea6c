/*
 * Any collider entering this trigger shows this object's dialogue, delay and axis through the
 * Helper-tagged object.
 */
using UnityEngine;
using TMPro;

public class HelperTrigger : MonoBehaviour
{
    public string dialogue;
    public float delay;
    public string axis;

    void OnTriggerEnter(Collider other)
    {
        GameObject.FindGameObjectWithTag("Helper").GetComponent<Helper>().DisplayDialogue(dialogue, delay, axis);
    }
}
