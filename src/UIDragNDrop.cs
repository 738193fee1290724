/*
 * Makes a UI object follow the pointer while it is dragged and places it at the final pointer
 * position when the drag ends. renderMode chooses between canvas-local coordinates and world
 * coordinates.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDragNDrop : MonoBehaviour
    , IDragHandler
    , IEndDragHandler
{

    public enum RenderMode
    {
        Overlay,
        Camera
    }

    public RenderMode renderMode;

	public void OnDrag (PointerEventData eventData)
	{
        if(renderMode == RenderMode.Overlay)
        {
            // In Overlay mode the converted point is applied as a local position within the parent
            // canvas.
            Vector2 localPoint = Device.screenPointToLocalPointInCanvasOverlay(eventData.position, GetComponentInParent<Canvas>());
            transform.localPosition = localPoint;
        }
        else if(renderMode == RenderMode.Camera)
        {
            // The screen point has a z of 0; the object's own z is kept so it stays on its depth
            // plane.
            Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position);
            pos.z = transform.position.z;
            transform.position = pos;
        }

        
	}

    public void OnEndDrag(PointerEventData eventData)
    {
        if (renderMode == RenderMode.Overlay)
        {
            Vector2 localPoint = Device.screenPointToLocalPointInCanvasOverlay(eventData.position, GetComponentInParent<Canvas>());
            transform.localPosition = localPoint;
        }
        else if (renderMode == RenderMode.Camera)
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint(eventData.position);
            pos.z = transform.position.z;
            transform.position = pos;
        }
    }
}
