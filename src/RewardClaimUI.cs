/*
 * Runs a slide-up reward panel that moves vertically between a hidden position minY and a shown
 * position maxY. Dragging moves the panel with the pointer within that range. Swipes, a cancelled
 * swipe or the nav button then animate it fully to one end, and isShowing records which end was
 * chosen last. setRewardData shows one reward tier's icon, value text and rank title.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using QuaroNor;
using QuaroNor.Parse;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RewardClaimUI : MonoBehaviour
{
    public int offsetPosY;
    public Transform itemContainer;
    public SwipeDetector swipeDetector;
    public Text textTitle;
    public Text textValue;
    public List<GameObject> listRewardIcon;
    public List<Color> listTextValueColor;

    /// <summary>
    /// Indexed by reward tier; entries 3 and 4 are replaced with diamond amounts when enough reward
    /// data arrives.
    /// </summary>
    private List<string> listRewardName = new List<string>(){
        "Platinum Box", "Golden Box", "Silver Box", "x50", "x20"};

    private float deltaY;
    private float minY, maxY;
    private float scaleFactor;
    private bool isShowing;

    void Start()
    {
        Device.initialize();
        swipeDetector.DLG_OnBeginDrag = onBeginDrag;
        swipeDetector.DLG_OnDrag = onDrag;
        swipeDetector.DLG_OnSwipeUp = onSwipeUp;
        swipeDetector.DLG_OnSwipeDown = onSwipeDown;
        swipeDetector.DLG_OnCancelSwipe = onCancelSwipe;
        // Converts screen pixels to the panel's local units, so drag offsets match pointer
        // movement.
        scaleFactor = Device.expandedHeight / Screen.height;

        StartCoroutine(showAtStartup());
    }

    IEnumerator showAtStartup()
    {
        yield return new WaitForSeconds(.2f);
        minY = transform.localPosition.y;
        // The shown position lifts the panel by the container height plus offsetPosY. For example,
        // minY -600, offset 40 and height 300 give a maxY of -260.
        maxY = minY + offsetPosY + itemContainer.GetComponent<RectTransform>().sizeDelta.y;
        GetComponent<CanvasGroup>().alpha = 1;

        animShow();
    }

    void onBeginDrag(PointerEventData eventData)
    {
        // Stores the gap between the panel and the pointer, so the panel does not jump to the
        // pointer when a drag starts.
        deltaY = transform.localPosition.y - eventData.position.y * scaleFactor;
    }

    void onDrag(PointerEventData eventData)
    {
        float posY = eventData.position.y * scaleFactor + deltaY;
        posY = Mathf.Clamp(posY, minY, maxY);
        transform.localPosition = transform.localPosition.setY(posY);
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
        // Releasing the drag snaps to the nearer end. With -600 and -260, the midpoint is -430.
        var middleY = (minY + maxY) / 2f;
        if (transform.localPosition.y > middleY) animShow();
        else animHide();
    }

    public void onClickNavButton()
    {
        if (isShowing) animHide();
        else animShow();
    }

    void animShow()
    {
        isShowing = true;
        transform.DOLocalMoveY(maxY, .2f).SetEase(Ease.OutBack);
    }

    void animHide()
    {
        isShowing = false;
        transform.DOLocalMoveY(minY, .2f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// index must be valid for listRewardName, listTextValueColor and rewardData. Tiers are
    /// expected in ascending order of their range start.
    /// </summary>
    public void setRewardData(int index, List<ChallengeReward> rewardData)
    {
        if (rewardData.Count >= listRewardName.Count){
            listRewardName[3] = "x" + rewardData[3].diamond;
            listRewardName[4] = "x" + rewardData[4].diamond;
        }

        for (int i = 0; i < listRewardIcon.Count; i++)
        {
            listRewardIcon[i].SetActive(index == i);
        }

        textValue.text = listRewardName[index];
        textValue.color = listTextValueColor[index];

        // rank text
        int endRange = 0;
        // A tier ends one rank before the next tier starts, and the last tier uses its own range.
        if (index == rewardData.Count - 1)
        {
            endRange = rewardData[index].range;
        }
        else
        {
            endRange = rewardData[index + 1].range - 1;
        }
        
        // For example, with ranges 1, 2, 11, 51 and 101, index 2 shows "Top 50" and index 4 shows
        // "Top 100+".
        if (index == 0)
        {
            textTitle.text = "Reward for the champion";
        }
        else if (endRange > 100)
        {
            textTitle.text = "Reward for Top " + $"{endRange-1}+";
        }
        else
        {
            textTitle.text = "Reward for Top " + endRange;
        }
    }
}
