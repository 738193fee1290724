/*
 * Turns a drag on the preview circle's handle into a 0–1 progress value and moves the handle along
 * the circle under the pointer. Each drag event converts the pointer to an angle around the
 * parent's origin, repositions the handle at that angle and the stored radius, and reports a phase
 * and percent through onSeek.
 */
using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// Handles drag scrubbing for the preview progress circle in Songbook.
/// It doesn't do any actual seeking. Just communicates the progress back through onSeek.
/// </summary>
public class PreviewProgressDirector : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	float radius;
	internal delegate void SeekEvent(string phase, float percent);
	internal SeekEvent onSeek;
	Camera songbookCamera;


	public void OnBeginDrag(PointerEventData eventData)
	{
		if(onSeek != null)
			onSeek("began", 0);
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		Vector3 worldPos 	= songbookCamera.ScreenToWorldPoint (eventData.position);
		// The angle is measured around the parent's origin, which serves as the circle's centre.
		Vector3 localPos 	= transform.parent.InverseTransformPoint (worldPos);
		float angle 		= Mathf.Atan2 (localPos.y, localPos.x) * Mathf.Rad2Deg;

		setPositionByAngle (angle);
		
		if(onSeek != null)
		{
			// Adding 270 makes the top zero: angle 90 gives 0, 180 gives 0.25, -90 gives 0.5, 0
			// gives 0.75; Atan2 keeps the sum positive.
			float percent = ((angle + 270) % 360) / 360f;
			onSeek("seeked", percent);
		}
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		Vector3 worldPos 	= songbookCamera.ScreenToWorldPoint (eventData.position);
		Vector3 localPos 	= transform.parent.InverseTransformPoint (worldPos);
		float angle 		= Mathf.Atan2 (localPos.y, localPos.x) * Mathf.Rad2Deg;

		setPositionByAngle (angle);
		
		if(onSeek != null)
		{
			float percent = ((angle + 270) % 360) / 360f;
			print ("OnEndDrag: percent = " + percent);
			onSeek("ended", percent);
		}
	}
	
	/// <summary>
	/// Must run before any drag, since the drag handlers use the camera and radius set here.
	/// </summary>
	internal void initialize(SeekEvent onSeek)
	{
		// The radius is read from the vertical offset, so the handle should start straight above
		// or below the centre.
		this.radius 			= Mathf.Abs(transform.localPosition.y);
		this.onSeek				= onSeek;
		this.songbookCamera 	= GameObject.Find ("Songbook Camera").GetComponent<Camera>();
	}
	
	internal void setPositionByAngle(float angle)
	{
		transform.localPosition = new Vector3 (radius * Mathf.Cos (angle * Mathf.Deg2Rad), radius * Mathf.Sin (angle * Mathf.Deg2Rad), 0);
	}
}
