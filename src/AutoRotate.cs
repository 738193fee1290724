using UnityEngine;

/// <summary>
/// Auto rotate an object by at a steady speed.
/// </summary>
public class AutoRotate : MonoBehaviour
{
	[Header("Rotate axises by degrees per second")]
	public Vector3 rotateVector = Vector3.zero;
	public spaceEnum rotateSpace;


	void Start()
	{
	}

	void Update()
	{
		// Rotate relatively by space
		if (rotateSpace == spaceEnum.Local)
		{
			// Scaling by deltaTime makes rotateVector degrees per second regardless of frame rate:
			// (0, 90, 0) turns a quarter each second.
			transform.Rotate(rotateVector * Time.deltaTime);
		}

		// Rotate in global space
		if (rotateSpace == spaceEnum.World)
		{
			transform.Rotate(rotateVector * Time.deltaTime, Space.World);
		}
	}

	/// <summary>
	/// Rotate space
	/// </summary>
	public enum spaceEnum
	{
		Local,
		World,
	}
}
