/*
 * Drives one song row in a challenge list. setSongData stores the song and whether the challenge
 * is new, then updateUI reads ChallengeScene and ChallengeHelper to pick one of four button states
 * and records it in buttonState. The watch-ads and pay-with-diamonds paths both end in
 * onClickButtonPlay, which loads the song, counts a play and moves to gameplay through the scene's
 * disappearance effect. disableButtons and enableButtons read buttonState to hide or restore only
 * the button that state shows, so updateUI must run before they have any effect beyond the "none"
 * case.
 */
using UnityEngine;
using UnityEngine.UI;
using QuaroNor;
using QuaroNor.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class ChallengeSongItem : SongHolderGeneral
{
    public Text title;
    public Text textScore;
    public Text textDescription;
    public GameObject buttonPlay;

    public GameObject buttonReplay;
    public GameObject buttonWatchAds;
    public Text textDiamondPrice;
    public Text textProgress;

    /// <summary>
    /// Holds "none", "play", "ads" or "replay" and is set only by updateUI. disableButtons and
    /// enableButtons match these exact strings, and any other value makes them do nothing.
    /// </summary>
    string buttonState = "none";

    bool isNewChallenge;

    /// <summary>
    /// Set only in the diamond-replay branch of updateUI. onClickButtonReplayByDiamond checks and
    /// charges this value, so it stays 0 until that branch has run.
    /// </summary>
    int diamondPrice = 0;

    /// <summary>
    /// Must run before updateUI or any click handler, because they all read songData.
    /// </summary>
    internal void setSongData(SongData songData, bool isNewChallenge)
    {
        this.songData = songData;
        this.isNewChallenge = isNewChallenge;

        title.text = songData.title;
        updateUI();
    }

    public void updateUI()
    {
        print("challenge song item: updateUI: songId = " + songData.songId);

        int score = ChallengeScene.getSongScore(songData.songId);
        // A stored score of 0 counts as no score and shows "--".
        textScore.text = score != 0 ? score.ToString() : "--";

        // For a challenge that is not new, only the score text changes and visibility and buttons
        // stay as they were.
        if (isNewChallenge)
        {
            bool isPlayedPrevSong = ChallengeScene.isPlayedPrevSong(songData.songId);
            print("isPlayedPrevSong = " + isPlayedPrevSong);
            // Until the previous song has been played, the row shows only its description. After
            // that it shows the score and the completion percentage instead.
            textDescription.gameObject.SetActive(!isPlayedPrevSong);
            textScore.gameObject.SetActive(isPlayedPrevSong);
            textProgress.gameObject.SetActive(isPlayedPrevSong);

            if (isPlayedPrevSong)
            {
                textProgress.text = ChallengeHelper.getSongCompletion(ChallengeScene.challengeData.challengeId, songData.songId) + "%";
            }

            // The branches are tried in order: locked, free play, replay by ad, then replay for
            // diamonds. An ad replay is therefore offered before a paid one whenever both apply.
            if (!isPlayedPrevSong)
            {

                buttonPlay.SetActive(false);
                buttonReplay.SetActive(false);
                buttonWatchAds.SetActive(false);
                buttonState = "none";
            }
            else if (ChallengeHelper.canPlayNow(ChallengeScene.challengeData.challengeId, songData.songId))
            {
                buttonPlay.SetActive(true);
                buttonReplay.SetActive(false);
                buttonWatchAds.SetActive(false);
                buttonState = "play";
            }
            else if (ChallengeHelper.canReplayByAds(ChallengeScene.challengeData.challengeId, songData.songId))
            {
                buttonPlay.SetActive(false);
                buttonReplay.SetActive(false);
                buttonWatchAds.SetActive(true);
                buttonState = "ads";

            }
            else
            {
                buttonPlay.SetActive(false);
                buttonReplay.SetActive(true);
                buttonWatchAds.SetActive(false);
                buttonState = "replay";
                diamondPrice = ChallengeHelper.getDiamondPriceToPlay(ChallengeScene.challengeData.challengeId, songData.songId);
                textDiamondPrice.text = "-" + diamondPrice;
            }


            // With under 120 seconds left, the shown button is hidden, but buttonState keeps its
            // value, so a later enableButtons call shows that button again.
            long timeInSecond = ChallengeHelper.getRemainingTimeSeconds();
            if (timeInSecond < 120)
            {
                disableButtons();
            }
        }
    }

    public void onClickButtonWatchAds()
    {
        SoundManager.playSoundOnClick();

        // In the editor the ad is skipped and play starts straight away.
        if (Device.isEditor())
        {
            onClickButtonPlay();
            return;
        }

        // The video is shown only when this check returns true. Play then starts from the reward
        // callback, after the ad.
        if (AdsManager.checkRewardVideoIncludeErrorDialog())
        {
            Object.FindObjectOfType<AdsManager>().ShowRewardedVideo("song", (t) =>
            {
                RubyAnalytics.logEventCount("challenge_song_watch_ads");
                onClickButtonPlay();
            });
        }
    }

    public void onClickButtonReplayByDiamond()
    {
        RubyAnalytics.logEventCount("challenge_song_diamond_click");

        // The balance is checked before the animation, but the diamonds are deducted only in the
        // tween's completion callback, after onClickButtonPlay has run.
        if (User.main.diamonds >= diamondPrice)
        {
            Transform animLayer = FindObjectOfType<ChallengeScene>().diamondAnimLayer;
            animLayer.gameObject.SetActive(true);

            Transform icon = FindObjectOfType<DiamondUIDirector>().transform.Find("Icon");

            // A copy of the diamond counter's icon keeps its world position inside the scene's
            // animation layer. It then flies to the replay button over 0.3 seconds.
            Transform clone = GameObject.Instantiate(icon, animLayer, true);

            RubyAnalytics.logEventCount("challenge_song_diamond_pay");
            clone.DOMove(buttonReplay.transform.position, 0.3f).OnComplete(() =>
            {
                animLayer.gameObject.SetActive(false);
                Destroy(clone.gameObject);

                onClickButtonPlay();
                Diamond.updateUserDiamond(-diamondPrice);
            });
        }
        else
        {
            // When there are not enough diamonds, the second button ("yes") opens the diamond
            // store.
            DialogUtil.showDialog2Buttons(Lean.Localization.LeanLocalization.GetTranslationText("error"),
                Lean.Localization.LeanLocalization.GetTranslationText("not_enough_diamond"),
                Lean.Localization.LeanLocalization.GetTranslationText("no"),
                Lean.Localization.LeanLocalization.GetTranslationText("yes")
                ).setOnButton2Click(() =>
                {
                    openDiamondStore();
                });
        }
    }

    public void openDiamondStore()
    {
        RubyAnalytics.logEventActionLabel("diamond_shop_open", "location", "Challenge", "item", "diamond");
        SoundManager.playSoundOnClick();
        // The store loads additively, so the challenge scene stays loaded beneath it.
        SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
    }

    public override void onClickButtonPlay()
    {
        Debug.Log("====> ChallengeSongItem.onClickButtonPlay");

        // A signed-out user gets the login dialog, and ChallengeScene keeps this method so the
        // play can be retried after login.
        if (User.isSignedIn())
        {
            RubyAnalytics.logEventActionValue("all_song_play_count", "song_title", songData.title, null, 1);
            GameManager.songData = songData;
            SongPreviewer.instance.stop();
            SoundManager.playSoundOnClick();

            // Looked up before the load so the callback uses the scene present at tap time. If
            // none is found, the callback skips the transition and the play count but still sets
            // the mode and logs the event.
            ChallengeScene challengeScene = FindObjectOfType<ChallengeScene>();

            // Buttons are hidden for 0.2 seconds so repeated taps do not start a second load.
            disableButtons();
            DOVirtual.DelayedCall(0.2f, enableButtons);

            QuaroNor.SongHelper.loadSong(songData,
                delegate
                {
                    GameManager.setGameMode(GameManager.MODE_CHALLENGE);
                    if (challengeScene != null)
                    {
                        challengeScene.startDisappearanceEffect(loadGameplayScene);

                        ChallengeHelper.increasePlayCount(ChallengeScene.challengeData.challengeId, songData.songId);
                    }


                    // Any song id matching neither song 2 nor song 3 is logged as song 1.
                    string nameEvent = "play_challenge_song_1";
                    if (songData.songId.Equals(ChallengeScene.challengeData.song2.songId))
                    {
                        nameEvent = "play_challenge_song_2";
                    }
                    else if (songData.songId.Equals(ChallengeScene.challengeData.song3.songId))
                    {
                        nameEvent = "play_challenge_song_3";
                    }

                    RubyAnalytics.logEventCount(nameEvent);
                }
                );

        }
        else
        {
            SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogLogin", LoadSceneMode.Additive);
            FindObjectOfType<ChallengeScene>().callbackOnLoggedIn = onClickButtonPlay;
        }
    }

    public void disableButtons()
    {
        // In "none" all three buttons are hidden. Otherwise only the button for the current state
        // is hidden.
        if (buttonState.Equals("none"))
        {
            buttonPlay.SetActive(false);
            buttonReplay.SetActive(false);
            buttonWatchAds.SetActive(false);
        }
        else if (buttonState.Equals("play"))
        {
            buttonPlay.SetActive(false);
        }
        else if (buttonState.Equals("replay"))
        {
            buttonReplay.SetActive(false);
        }
        else if (buttonState.Equals("ads"))
        {
            buttonWatchAds.SetActive(false);
        }
    }

    void enableButtons()
    {
        // "none" keeps all three hidden, so a locked song never gets a button back from here.
        if (buttonState.Equals("none"))
        {
            buttonPlay.SetActive(false);
            buttonReplay.SetActive(false);
            buttonWatchAds.SetActive(false);
        }
        else if (buttonState.Equals("play"))
        {
            buttonPlay.SetActive(true);
        }
        else if (buttonState.Equals("replay"))
        {
            buttonReplay.SetActive(true);
        }
        else if (buttonState.Equals("ads"))
        {
            buttonWatchAds.SetActive(true);
        }
    }

    void loadGameplayScene()
    {
        string sceneName;
        // Any theme other than Theme1 loads the second theme scene. The load is not additive, so
        // it replaces the open scenes.
        if (GameSystem.currentTheme == Themes.Theme1)
        {
            sceneName = "TwistTheBall-PlatformJumper/Scene/TwistTheme1";
        }
        else
        {
            sceneName = "TwistTheBall-PlatformJumper/Scene/TwistTheme2";
        }

        SceneManager.LoadSceneAsync(sceneName);
    }

}
