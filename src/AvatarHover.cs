using UnityEngine;

public class AvatarHover : MonoBehaviour
{
	public float frequency = 1f;
	public float amplitude = 1f;

	private float restHeight;

	private void Start()
	{
		restHeight = transform.position.y;
	}

	private void Update()
	{
		// The sine swings around the height the object had when it started.
		transform.position = new Vector3(transform.position.x, restHeight + Mathf.Sin(Time.realtimeSinceStartup * frequency) * amplitude, transform.position.z);
	}
}
