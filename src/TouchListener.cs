/*
 * Forwards Unity pointer clicks to the handler assigned to onClick; with no handler the click is
 * ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class TouchListener: MonoBehaviour, IPointerClickHandler
{
    public Action<PointerEventData> onClick;
    #region IPointerClickHandler implementation
    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(eventData);
        }
    }
    #endregion
}
