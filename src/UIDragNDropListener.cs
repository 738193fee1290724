/*
 * Relays the begin, drag and end-drag events that the EventSystem sends to this object on to
 * handler, reporting the end of a drag as onDrop; while handler is null, the events are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIDragNDropListener : MonoBehaviour
    , IBeginDragHandler
    , IDragHandler
    , IEndDragHandler
{
    public UIDragNDropHandler handler;
	public void OnBeginDrag (PointerEventData eventData)
	{
        if (handler != null)
            handler.onBeginDrag(eventData);
	}

	public void OnDrag (PointerEventData eventData)
	{
        if(handler != null)
            handler.onDrag(eventData);
	}

	public void OnEndDrag (PointerEventData eventData)
	{
        if (handler != null)
            handler.onDrop(eventData);

	}
}
