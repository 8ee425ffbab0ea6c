/*
 * Sets Randy's rel flag false on any trigger entry, true on exit.
 */
using UnityEngine;

public class AvatarManager : MonoBehaviour
{
	void OnTriggerEnter(Collider other){
		GameObject.Find("Randy").GetComponent<Randy>().rel = false;
	}

	void OnTriggerExit(Collider other){
		GameObject.Find("Randy").GetComponent<Randy>().rel = true;
	}
}
