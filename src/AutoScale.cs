using UnityEngine;

/// <summary>
/// Auto scale an object by axises at a steady speed.
/// </summary>
public class AutoScale : MonoBehaviour
{
	[Header("Scale axises per second")]
	public float scalePerSecond = 1;
	/// <summary>
	/// startScale must lie strictly between 0 and 1; outside that range direction flips every frame
	/// and the scale stalls.
	/// </summary>
	public float startScale = 0.01f;

	private float currentScale;

	private int direction = 1;

	void Start()
	{
		transform.localScale = Vector3.one * startScale;
		currentScale = startScale;

	}

	void Update()
	{
		currentScale += direction * Time.deltaTime * scalePerSecond;

		// The step can overshoot 0 or 1 by one frame's amount before the direction flips.
		if(currentScale <= 0 || currentScale >= 1) direction *= -1;

		transform.localScale = Vector3.one * currentScale;
	}
}
