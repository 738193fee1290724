/*
 * Shows the challenge leaderboard alongside ChallengeScene. The first three records go to the
 * podium items and the rest to instantiated rows ranked from 4. setRecordData draws the records it
 * is given at once and, when the record cache is stale, fetches fresh ones from ParseClient and
 * redraws both scenes. Showing and leaving fade a CanvasGroup, and while the scene is enabled the
 * back key leaves through BackPressHandler.
 */
using DG.Tweening;
using QuaroNor.Parse;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ChallengeLeaderboardScene : MonoBehaviour, BackPressListener
{
    public ChallengeTopLeaderboardItem top1;
    public ChallengeTopLeaderboardItem top2;
    public ChallengeTopLeaderboardItem top3;
    public ChallengeLeaderboardItem itemPrefab;
    public GameObject textLoading;
    public Transform verticalLayout;
    public Text sceneTitle;
    public CanvasGroup fadeGroup;
    public GameObject textMoreComming;
    private List<ChallengeRecord> records;
    void Start()
    {
        fadeGroup.alpha = 0f;
        startAppearanceEffect();
        // Reads the season number from the static ChallengeScene.challengeData, which must be set
        // before this scene starts.
        sceneTitle.text = "Leaderboard season " + ChallengeScene.challengeData.index;
    }

    private void startAppearanceEffect()
    {
        fadeGroup.DOFade(1f, 0.5f);
    }

    public void setRecordData(List<ChallengeRecord> records)
    {
        if(records == null)
        {
            records = new List<ChallengeRecord>();
        }
        this.records = records;
        NetworkAvatar.clearQueue();

        bool isCacheValid = ChallengeHelper.isChallengeRecordCacheValid();
        updateUI(isCacheValid);

        if (!isCacheValid)
        {
            // Fetches only when the cache is stale; a null reply leaves the cached records on
            // screen.
            ParseClient.getChallengeRecords(ChallengeScene.challengeData.challengeId, (List<ChallengeRecord> newRecords) =>
            {
                isCacheValid = true;
                if (newRecords != null)
                {
                    this.records = newRecords;
                    // Back may have unloaded this scene before the reply; the challenge scene still
                    // refreshes.
                    if (this != null)
                        updateUI(isCacheValid);
                    GameObject.FindObjectOfType<ChallengeScene>().updateUI();
                }
            });
        }
    }

    private void updateUI(bool isCacheValid)
    {
        textMoreComming.SetActive(false);
        textLoading.SetActive(false);
        if (records.Count > 0)
        {
            top1.setData(records[0]);
            textMoreComming.SetActive(true);
        }
        else
        {
            top1.setStateNoRecord();
            // With no records, a stale cache shows the loading text and a fresh one shows the
            // more-coming text.
            if(!isCacheValid)
            {
                textLoading.SetActive(true);
            }
            else
            {
                textMoreComming.SetActive(true);
            }
            
        }
        if (records.Count > 1)
        {
            top2.gameObject.SetActive(true);
            top2.setData(records[1]);
        }
        else
        {
            top2.setStateNoRecord();
        }
        if (records.Count > 2)
        {
            top3.gameObject.SetActive(true);
            top3.setData(records[2]);
        }
        else
        {
            top3.setStateNoRecord();
        }
        // Clears rows from an earlier draw but keeps textMoreComming. Destroy takes effect at the
        // end of the frame, so destroying children while enumerating them is allowed.
        foreach (Transform child in verticalLayout)
        {
            if (!child.Equals(textMoreComming.transform))
            {
                Destroy(child.gameObject);
            }
            
        }
        if (records.Count < 4)
        {
            return;
        }
        // Records from index 3 become rows ranked i + 1: with 5 records, records[3] and records[4]
        // show as 4 and 5.
        for (int i = 3; i < records.Count; i++)
        {
            var item = Instantiate(itemPrefab, verticalLayout);
            item.gameObject.SetActive(true);
            item.setData(records[i]);
            item.textRank.text = (i + 1) + "";
        }
        // Keeps the more-coming text below the new rows.
        textMoreComming.transform.SetAsLastSibling();
    }

    public bool onBackPress()
    {
        onClickButtonBack();
        // Returning true reports the back press as handled.
        return true;
    }

    public void onClickButtonBack()
    {
        startDisappearanceEffect(() =>
        {
            // ChallengeScene fades back in only after this scene has faded out, and then this
            // scene is unloaded.
            GameObject.FindObjectOfType<ChallengeScene>().startAppearanceEffect();
            SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/ChallengeLeaderboard");
        });
    }

    private void startDisappearanceEffect(TweenCallback onComplete)
    {
        fadeGroup.DOFade(0f, 0.5f)
            .OnComplete(onComplete);
    }

    private void OnEnable()
    {
        BackPressHandler.addListener(this);
    }

    private void OnDisable()
    {
        BackPressHandler.removeListener(this);
    }
}
