/*
 * Forwards the pixel-adjusted pointer position of each drag and drag end to onDrag, which must be
 * assigned before the handle is dragged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class SettingSliderHandle : MonoBehaviour , IDragHandler, IEndDragHandler {
	
	public Canvas canvas;
	public Action<Vector2> onDrag;

	public void OnDrag(PointerEventData eventData){
		Vector2 handlePosition = RectTransformUtility.PixelAdjustPoint (eventData.position, transform, canvas);
		onDrag (handlePosition);
	}
		
	public void OnEndDrag(PointerEventData eventData){
		Vector2 handlePosition = RectTransformUtility.PixelAdjustPoint (eventData.position, transform, canvas);
		onDrag (handlePosition);
    }
}
