/*
 * Turns pointer presses and drags on a slider into a value from 0 to 1. Each pointer event goes
 * through onSlide, which clamps the pointer's x between the world positions of the min and max
 * markers. It moves the handle and fill unless stepping is on, then reports the value to
 * onValueChanged, which must be assigned. setValue does the reverse without reporting.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class SettingSlider : MonoBehaviour , IPointerDownHandler, IDragHandler, IEndDragHandler{

	public bool slideByStep;
	public Canvas canvas;
	public Transform handle;
	public Transform minPosition;
	public Transform maxPosition;
	public RectTransform fill;
    public RectTransform bg;
    public Action<float> onValueChanged;

	private float handlePosX;

    /// <summary>
    /// Moves the min marker one step in from the left edge of the background: a width of 600 split
    /// into 3 steps puts it at x = -300 + 200 = -100. numStep must be non-zero.
    /// </summary>
    public void splitSteps(int numStep){
        Vector3 pos = minPosition.localPosition;
        Rect bgRect = bg.rect;
        pos.x = -bgRect.width/2 + bg.rect.width / numStep;
        minPosition.localPosition = pos;
    }

	void onSlide(Vector2 handlePosition){
		handlePosX = Mathf.Clamp (handlePosition.x, minPosition.position.x, maxPosition.position.x);

		if (!slideByStep) {
			handle.position = new Vector2 (handlePosX, handle.position.y);
			float fillWidth = handle.localPosition.x + bg.rect.width/2 + 50;
			fill.sizeDelta = new Vector2 (fillWidth, fill.sizeDelta.y);
		}

		// With min at 100 and max at 300, a pointer at 250 gives 0.75.
		float value = (handlePosX - minPosition.position.x) / (maxPosition.position.x - minPosition.position.x);
		onValueChanged (Mathf.Clamp01(value));
	}

	public void setValue(float value){
		float handlePos = value * (maxPosition.position.x - minPosition.position.x) + minPosition.position.x;
		handle.position = new Vector2 (handlePos, handle.position.y);
		float fillWidth = handle.localPosition.x + bg.rect.width/2 + 50;
		fill.sizeDelta = new Vector2 (fillWidth, fill.sizeDelta.y);
	}

	public void OnPointerDown(PointerEventData eventData){
		Vector2 handlePosition = RectTransformUtility.PixelAdjustPoint (eventData.position, transform, canvas);
		onSlide (handlePosition);
	}

	public void OnDrag(PointerEventData eventData){
		Vector2 handlePosition = RectTransformUtility.PixelAdjustPoint (eventData.position, transform, canvas);
		onSlide (handlePosition);
	}

	public void OnEndDrag(PointerEventData eventData){
		Vector2 handlePosition = RectTransformUtility.PixelAdjustPoint (eventData.position, transform, canvas);
		onSlide (handlePosition);
	}
}
