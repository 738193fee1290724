using UnityEngine.EventSystems;

/// <summary>
/// Receives the drags that UIDragNDropListener forwards; the end of a drag comes as onDrop.
/// </summary>
public interface UIDragNDropHandler
{
    void onBeginDrag(PointerEventData eventData);
    void onDrag(PointerEventData eventData);
    void onDrop(PointerEventData eventData);
}
