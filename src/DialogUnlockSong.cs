/*
 * Offers to unlock a song by spending diamonds or by watching a rewarded ad, then reports the
 * method to the callback set with setCallback. Awake takes the default price from remote config,
 * and setData replaces it when the song has its own positive price. When diamonds run short, the
 * diamond store scene loads additively, and its close listener retries the unlock without
 * reopening the store. The ad path ends in ZjzTryListenerSuccess, which closes the dialog with
 * "ad".
 */
using System.Collections;
using System.Collections.Generic;
using Evvezo.Utils;
using DG.Tweening;
using QuaroNor;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DialogUnlockSong : Dialog
{
    public Text title;
    public LocalizedMappingText description;
    public Text priceText;
    public GameObject buttonWatchAds;
    public Transform iconUnlockPermenent;

    public AudioClip gemsAudio;
    /// <summary>
    /// The 50 is replaced in Awake by the remote-config price.
    /// </summary>
    int unlockPrice = 50;
    SongData songData;
    System.Action<string> onUnlocked;

    void Awake()
    {
        unlockPrice = RemoteConfig.getInstance().getConfigSongUnlockPrice();
        priceText.text = "-" + unlockPrice;
    }

    public void setCallback(System.Action<string> callback){
        onUnlocked = callback;
    }

    public void setData(SongData songData)
    {
        if (songData != null)
        {
            title.text = songData.title;
            if (songData.price > 0){
                unlockPrice = songData.price;
                priceText.text = "-" + unlockPrice;
            }
            description.updateValues(new string[]{"" + songData.starsToUnlock});
            this.songData = songData;
            // Songs of type "diamonds" offer no ad unlock, so that button is hidden.
            if (songData.type.Equals("diamonds")){
                buttonWatchAds.SetActive(false);
            }
        }
    }
    public void watchAd(){
        Debug.Log("====> DialogUnlockSong.watchAd==" + this.name);
        FindObjectOfType<AdsManager>().ShowRewardedVideo("song", t => {
            var javaClass = new AndroidJavaClass("com.kdivs.KdTool");
            javaClass.CallStatic("showKds", "native_back_unlocksong", 4, "Canvas,ZjzTryListenerSuccess,unlocksong");
        });
    }

    public void unlockSong(){
        // The parameterless form opens the store on a shortfall.
        this.unlockSong(true);
    }

    public void unlockSong(bool showDiamondStore = true){
        if (User.main.diamonds >= unlockPrice){
			Diamond.init();
			// The balance was checked just above, so this debit goes through.
			Diamond.updateUserDiamond(-unlockPrice);
			RubyAnalytics.logEventAction("song_unlock", "song_id", songData.songId);
			// A copy of the counter's Icon flies to iconUnlockPermenent over 0.5 s; on arrival the
			// dialog closes and reports "diamond".
			Transform icon = Instantiate(FindObjectOfType<DiamondUIDirector>().transform.Find("Icon"), transform.GetChild(0), true);
			icon.DOMoveY(iconUnlockPermenent.position.y, 0.5f).SetEase(Ease.OutSine);
			icon.DOMoveX(iconUnlockPermenent.position.x, 0.5f).SetEase(Ease.Linear).OnComplete(()=>{
				closeDialog(()=>{
					onUnlocked("diamond");
				});

				SongHelper.logEventSongStart(songData, "diamond");
				SoundManager.instance.playClip(gemsAudio);
				DiamondUIDirector.updateAllObjects();
			});
			
			// The unlock is saved right away, before the icon animation finishes.
			SongHelper.setUnlockedByDiamond(songData.songId);
        }else{
            // onDialogDiamondStoreClose passes false, so a balance still short after the store
            // leaves the dialog open instead of reopening the store.
            if (showDiamondStore){
                RubyAnalytics.logEventAction("diamond_shop_open", "location", "unlockSong");
				StartCoroutine(showStore());			
			}
        }
    }

	IEnumerator showStore()
    {
        // Waiting for the additive load makes the store script findable before it gets the
        // required price and close listener.
        yield return SceneManager.LoadSceneAsync("TwistTheBall-PlatformJumper/Scene/DiamondStore", LoadSceneMode.Additive);
        FindObjectOfType<QuaroNor.UI.DialogDiamondStoreScript>().setRequirement(QuaroNor.UI.DialogDiamondStoreScript.RequirementType.UNLOCK_SONG, unlockPrice);
        FindObjectOfType<QuaroNor.UI.DialogDiamondStoreScript>().setListener(onDialogDiamondStoreClose);
    }

    // callback from QuaroNor.UI.DialogDiamondStoreScript
    public void onDialogDiamondStoreClose()
    {
        Debug.Log("onDialogDiamondStoreClose");
        unlockSong(false);
    }

    protected override void removeSelf(){
        SceneManager.UnloadSceneAsync("TwistTheBall-PlatformJumper/Scene/DialogUnlockSong");
    }

    public void ZjzTryListenerSuccess(string re)
    {
        // The ad opens the song for 30 minutes; SongHolder counts the window down from here.
        SongHelper.setUnlocked30Mins(songData.songId);
        closeDialog(()=>{
            onUnlocked("ad");
        });
    }
}
