/*
 * Turns drags relayed by a UIDragNDropListener into swipe callbacks. Start registers this object
 * as the listener's handler, so dragListener must be assigned. A drag records its start in
 * fingerUp and its latest point in fingerDown. On drop, checkSwipe compares the two and fires up,
 * down or cancel, and the raw drag delegates are called after the positions are updated.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class SwipeDetector : MonoBehaviour, UIDragNDropHandler
{

    /// <summary>
    /// The minimum vertical distance, in screen pixels, for a drop to count as a swipe.
    /// </summary>
    private const float SWIPE_THRESHOLD = 20f;

    public UIDragNDropListener dragListener;

    public Action<PointerEventData> DLG_OnBeginDrag;

    public Action<PointerEventData> DLG_OnDrag;

    public Action<PointerEventData> DLG_OnDrop;

    public Action DLG_OnSwipeLeft;

    public Action DLG_OnSwipeRight;

    public Action DLG_OnSwipeUp;

    public Action DLG_OnSwipeDown;

    public Action DLG_OnCancelSwipe;

    private Vector2 fingerDown;
    private Vector2 fingerUp;

    void Start()
    {
        dragListener.handler = this;
    }

    public void onBeginDrag(PointerEventData eventData)
    {
        fingerUp = eventData.position;
        fingerDown = eventData.position;
        if (DLG_OnBeginDrag != null)
            DLG_OnBeginDrag(eventData);
    }

    public void onDrag(PointerEventData eventData)
    {
        fingerDown = eventData.position;

        if (DLG_OnDrag != null)
            DLG_OnDrag(eventData);
    }

    public void onDrop(PointerEventData eventData)
    {
        fingerDown = eventData.position;
        checkSwipe();
        if (DLG_OnDrop != null)
            DLG_OnDrop(eventData);
    }

    void checkSwipe()
    {
        // Only vertical travel is tested. A start y of 100 and an end y of 140 give 40, which is
        // above 20, so this is an up swipe; an end y of 110 gives 10 and cancels.
        if (verticalMove() > SWIPE_THRESHOLD)
        {
            //Check if Vertical swipe
        if (fingerDown.y - fingerUp.y > 0)//up swipe
            {
                OnSwipeUp();
            }
        else if (fingerDown.y - fingerUp.y < 0)//Down swipe
            {
                OnSwipeDown();
            }
            // Moving the start to the end point makes any later check measure from here.
            fingerUp = fingerDown;
        }
        else
        {
            if (DLG_OnCancelSwipe != null)
                DLG_OnCancelSwipe();
        }
    }

    float verticalMove()
    {
        return Mathf.Abs(fingerDown.y - fingerUp.y);
    }

    float horizontalValMove()
    {
        return Mathf.Abs(fingerDown.x - fingerUp.x);
    }

    void OnSwipeUp()
    {
        if (DLG_OnSwipeUp != null)
        {
            DLG_OnSwipeUp();
        }
    }

    void OnSwipeDown()
    {
        if (DLG_OnSwipeDown != null)
        {
            DLG_OnSwipeDown();
        }
    }

    void OnSwipeLeft()
    {
        if (DLG_OnSwipeLeft != null)
        {
            DLG_OnSwipeLeft();
        }
    }

    void OnSwipeRight()
    {
        if (DLG_OnSwipeRight != null)
        {
            DLG_OnSwipeRight();
        }
    }
}
