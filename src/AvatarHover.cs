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
		float temp = restHeight;
		transform.position = new Vector3(transform.position.x, temp + Mathf.Sin(Time.realtimeSinceStartup * frequency) * amplitude, transform.position.z);
	}
}
