/*
 * Drives a reward panel that slides vertically between a resting position minY and an open
 * position maxY. The nav button, swipes, or a drag that snaps to the nearer end open and close it.
 * The dropdown icon flips by negating its Y scale. minY is read shortly after Start and maxY is
 * computed after setRewardData fills the list, so both depend on layout having settled.
 */
using System.Collections.Generic;
using DG.Tweening;
using QuaroNor;
using QuaroNor.Parse;
using UnityEngine;
using UnityEngine.EventSystems;

public class ChallengeRewardUI : MonoBehaviour
{
    public int offsetPosY;
    public Transform iconDropdown;
    public Transform listItem;
    public SwipeDetector swipeDetector;
    float deltaY;

    float minY;
    float maxY;
    float scaleFactor;
    bool isShowing;
    float iconScaleY;

    void Awake()
    {
        Device.initialize();
        // Read before any flip, so a flip started mid-tween still ends at the full size.
        iconScaleY = Mathf.Abs(iconDropdown.localScale.y);
        swipeDetector.DLG_OnBeginDrag = onBeginDrag;
        swipeDetector.DLG_OnDrag = onDrag;
        swipeDetector.DLG_OnSwipeUp = onSwipeUp;
        swipeDetector.DLG_OnSwipeDown = onSwipeDown;
        swipeDetector.DLG_OnCancelSwipe = onCancelSwipe;
    }

    void Start()
    {
        // Pointer positions in screen pixels are scaled by Device.expandedHeight over
        // Screen.height before being used as a local Y.
        scaleFactor = Device.expandedHeight / Screen.height;

        DOVirtual.DelayedCall(0.1f, () =>
        {
            minY = transform.localPosition.y;
        });
    }

    void onBeginDrag(PointerEventData eventData)
    {
        // Stores the gap between the panel and the pointer, so the panel keeps its grab point
        // instead of jumping to the finger.
        deltaY = transform.localPosition.y - eventData.position.y * scaleFactor;
    }

    void onDrag(PointerEventData eventData)
    {
        float localPosY = eventData.position.y * scaleFactor + deltaY;
        localPosY = Mathf.Clamp(localPosY, minY, maxY);
        transform.localPosition = transform.localPosition.setY(localPosY);
    }

    void onSwipeUp()
    {
        animShow();
    }

    void onSwipeDown()
    {
        animHide();
    }

    void onCancelSwipe()
    {
        // A released drag goes to whichever end is nearer.
        float midPos = (minY + maxY) / 2;
        if (transform.localPosition.y > midPos)
            animShow();
        else
            animHide();
    }

    public void onClickNavButton()
    {
        if (isShowing)
        {
            animHide();
        }
        else
        {
            RubyAnalytics.logEventCount("click_view_rewards ");
            animShow();
        }
    }

    public void animShow()
    {
        isShowing = true;
        transform.DOLocalMoveY(maxY, 0.35f).SetEase(Ease.OutBack);
        iconDropdown.DOScaleY(iconScaleY, 0.2f);
    }

    public void animHide()
    {
        isShowing = false;
        transform.DOLocalMoveY(minY, 0.35f).SetEase(Ease.OutBack);
        iconDropdown.DOScaleY(-iconScaleY, 0.2f);
    }

    public void setRewardData(List<ChallengeReward> rewardData)
    {
        for (int i = 0; i < listItem.childCount; i++)
        {
            var item = listItem.GetChild(i).GetComponent<ChallengeRewardItem>();
            // Items beyond the reward count are hidden. Each shown item gets the whole list so it
            // can read the next tier's range.
            item.gameObject.SetActive(i < rewardData.Count);
            if (i < rewardData.Count)
                item.setData(i, rewardData);
        }
        Invoke("updateUI", 0.5f);
    }
    void updateUI()
    {
        // maxY counts every child, shown or hidden: offsetPosY 50 and four children 120 high give
        // minY + 530.
        maxY = minY + offsetPosY + listItem.childCount * listItem.GetChild(0).GetComponent<RectTransform>().sizeDelta.y;
    }

    internal void glowRewardItem(int rewardIndex)
    {
        for (int i = 0; i < listItem.childCount; i++)
        {
            listItem.GetChild(i).GetComponent<ChallengeRewardItem>().setGlow(rewardIndex == i);
        }
    }
}
