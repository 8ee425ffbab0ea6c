using UnityEngine;

public class AvatarHover : MonoBehaviour
{
	public float frequency = 1f;
	public float amplitude = 1f;

	private void Update()
	{
		float temp = transform.position.y;
		// The current y is read back each frame, so the sine adds on top of the last position
		// instead of swinging around a fixed height.
		transform.position = new Vector3(transform.position.x, temp + Mathf.Sin(Time.realtimeSinceStartup * frequency) * amplitude, transform.position.z);
	}
}
