/*
 * Shows a frame rate in an optional UI text, averaging over about one second of real time and
 * ignoring frames longer than 0.2 s.
 */
using UnityEngine;

public class FPS : MonoBehaviour
{
	private float time;
	private float seconds;
	private int frames;
	
	[SerializeField] private UnityEngine.UI.Text fpsText;
	
	private void Awake()
	{
	
	}
	
	private void Update()
	{
		float currentTime = Time.realtimeSinceStartup;
		float delta = currentTime - time;
		time = currentTime;
		if (delta > .2f) return;// skip hitching frames
		this.seconds += delta;
		this.frames++;
		if (this.seconds >= 1f)
		{
			// Example: 61 counted frames over 1.02 s gives floor(59.8) = 59, and then both
			// counters restart for the next window.
			float avgFPS = Mathf.Floor(this.frames/this.seconds);
			if (fpsText != null)
			{
				fpsText.text = avgFPS.ToString() + " FPS";
			}
			this.seconds = 0f;
			this.frames = 0;
		}
	}
}
