/*
 * Shows the top scores of one song in three tabs (friends, country, world) and lets the player
 * connect to Facebook or invite friends. After setSongData, each tab selection first draws the
 * list held in memory or stored locally, falling back to the player's own best score. The world
 * and country tabs then ask ParseClient for fresh records when their cache time has expired.
 * Friend records come from the server only after a Facebook connect or a login event. All drawing
 * goes through updateUI, which fills the three TopPlayerItem slots and instantiates rows for rank
 * four and up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using QuaroNor;
using QuaroNor.Parse;
using QuaroNor.UI;

public class LeaderboardScene : MonoBehaviour,BackPressListener {
    private enum MenuTab
    {
        Friend,
        Country,
        World
    }
    /// <summary>
    /// Read by updateUI and by the server callbacks; it starts as World, but setSongData opens the
    /// friend tab first.
    /// </summary>
    private MenuTab currentTabId = MenuTab.World;
    public TopPlayerItem top1;
    public TopPlayerItem top2;
    public TopPlayerItem top3;
    public LeaderboardItem itemPrefab;
    public LeaderboardButton buttonFriend;
    public LeaderboardButton buttonCountry;
    public LeaderboardButton buttonWorld;
    public GameObject textLoading;
    public Transform verticalLayout;
    public Text sceneTitle;
    public NetworkImage countryFlag;
    public CanvasGroup fadeGroup;
    public GameObject FBConnectGroup;
    public GameObject itemInvite;
    public GameObject buttonInvite;
    public GameObject textMoreComming;

    /// <summary>
    /// Invoked after every friend leaderboard response, whichever tab is showing.
    /// </summary>
    internal Action onFriendRankUpdated;

    SongData songData;
    /// <summary>
    /// Each list stays null until its tab is first opened, then is reused on later selections and
    /// replaced when a server response arrives.
    /// </summary>
    List<Record> worldRecords;
    List<Record> countryRecords;
    List<Record> friendRecords;
    private LeaderboardButton selectedButton;
    private bool tabFriendEnabled;
    private bool tabCountryEnabled;
    /// <summary>
    /// Set from the stored cache time in setSongData and set true once a server response for that
    /// tab arrives; while false, opening the world or country tab requests fresh records and
    /// updateUI shows the loading text for an empty list.
    /// </summary>
    private bool isWorldCacheValid;
    private bool isFriendCacheValid;
    private bool isCountryCacheValid;
    /// <summary>
    /// Called directly when the fade-out in onClickButtonBack finishes, so it must be set before
    /// the back action.
    /// </summary>
    private Action onBackPressListener;
    private static void Log(object message){
        QuaroNor.Utils.Log ("RubyAnalytics", message);
    }
    // Use this for initialization
    void Start () {
        // The scene starts transparent and fades in over half a second; the same group fades out
        // on back.
        fadeGroup.alpha = 0;
        string countryCode = RegionHelper.getCountryCode();
        // Without a country code the country label and flag are left unchanged; setSongData hides
        // that tab in the same case.
        if (!string.IsNullOrEmpty(countryCode)) {
            buttonCountry.textLabel.text = RegionHelper.getCountryName ().ToUpper();
            string localFileName = "flag_"+countryCode+".gif";
            countryFlag.load (new NetworkImageData(RemoteConfig.getInstance().getImageURL()+"flags/"+countryCode+".png",localFileName, string.Empty, null));
        }
        startAppearanceEffect ();
    }

    private void startAppearanceEffect(){
        fadeGroup.DOFade (1, 0.5f);
    }

    public void setOnBackPressListener(Action listener){
        onBackPressListener = listener;
    }

    /// <summary>
    /// Must run before any tab is selected, since every tab reads songData.file to build its
    /// storage keys and server queries.
    /// </summary>
    public void setSongData(SongData songData)
    {
        this.songData = songData;
        this.sceneTitle.text = songData.title;
		
        tabFriendEnabled = false;
		tabCountryEnabled = !string.IsNullOrEmpty (RegionHelper.getCountryCode ());
	
        // The cache-time keys end in _cache_ plus the song file, while the stored lists are loaded
        // under keys without that suffix.
        isCountryCacheValid = Score.isCacheTimeValid ("country_leaderboard_cache_"+songData.file);
        isWorldCacheValid = Score.isCacheTimeValid ("world_leaderboard_cache_"+songData.file);
        isFriendCacheValid = Score.isCacheTimeValid ("friend_leaderboard_cache_"+songData.file);

        buttonWorld.setStateReady ();
        if (tabCountryEnabled) {
            buttonCountry.setStateReady ();
        } else {
            // With no country tab the two remaining buttons split the row: both widths become 500,
            // and they sit at x = -250 (friend) and x = +250 (world).
            buttonCountry.gameObject.SetActive (false);

            Vector2 sizeDelta = buttonWorld.GetComponent<RectTransform> ().sizeDelta;
            sizeDelta.x = 500;
            buttonWorld.GetComponent<RectTransform> ().sizeDelta = sizeDelta;
            buttonFriend.GetComponent<RectTransform> ().sizeDelta = sizeDelta;

            buttonFriend.transform.localPosition = Vector3.left * sizeDelta.x/2;
            buttonWorld.transform.localPosition = Vector3.right * sizeDelta.x/2;
        }
        // Opening the friend tab here shows only local data; no friend request is sent from this
        // path.
        onSelectTabFriend ();
    }

    public void onSelectTabWorld(){
        currentTabId = MenuTab.World;
        // Cancels the pending avatar loads of the previous tab before the podium slots are given
        // new records.
        cancelLoadAvatarInCurrentTab ();
        buttonWorld.setStateSelected ();
        if (selectedButton != null) {
            selectedButton.setStateReady ();
        }
        selectedButton = buttonWorld;
        // Memory first, then the locally stored list; only when both are missing is a list built
        // holding just the local best score, and it may stay empty.
        if (worldRecords == null) {
            worldRecords = Score.loadListRecord ("world_leaderboard" + songData.file);
        }
        if (worldRecords == null) {
            worldRecords = new List<Record> ();
            checkToAddLocalRecord (worldRecords);
        }
        // Drawn at once with what is held; passing the cache flag lets updateUI show the loading
        // text for an empty list that is about to be refreshed.
        updateUI (worldRecords, isWorldCacheValid);

        if (!isWorldCacheValid) {
            // The response is stored and the cache marked valid even if the player has switched
            // tabs, but it is drawn only while the world tab is still current, so a late reply
            // cannot overwrite another tab.
            ParseClient.getWorldLeaderboard (songData.file, (List<Record> records)=>{
                isWorldCacheValid = true;
                if (records == null) {
                    records = new List<Record> ();
                    checkToAddLocalRecord (records);
                }
                worldRecords = records;
                if (currentTabId == MenuTab.World) {
                    updateUI (records, true);
                }
            });
        }
    }

    /// <summary>
    /// Appends the player's best score for this song only when it is above zero. A signed-in player
    /// gets a record carrying their user details; otherwise the record is flagged isLocalRecord, so
    /// TopPlayerItem shows it under the translated 'me' label.
    /// </summary>
    private void checkToAddLocalRecord(List<Record> list){
        int localScore = Score.loadBestScore (songData.file);
        if (localScore > 0) {
            Record localRecord = new Record ();
            localRecord.score = localScore;
            if (User.isSignedIn ()) {
                ParseUser localUser = new ParseUser ();
                localUser.objectId = User.main.id;
                localUser.displayName = User.main.displayName;
                localUser.providerUid = User.main.providerUid;
                localUser.providerId = User.main.providerId;
                localRecord.user = localUser;
            } else {
                localRecord.isLocalRecord = true;
            }
            list.Add (localRecord);
        }
    }

    public void onSelectTabCountry(){
        currentTabId = MenuTab.Country;
        cancelLoadAvatarInCurrentTab ();
        buttonCountry.setStateSelected ();
        if (selectedButton != null) {
            selectedButton.setStateReady ();
        }
        selectedButton = buttonCountry;
        if (countryRecords == null) {
            countryRecords = Score.loadListRecord ("country_leaderboard" + songData.file);
        }
        if (countryRecords == null) {
            countryRecords = new List<Record> ();
            checkToAddLocalRecord (countryRecords);
        }
        updateUI (countryRecords, isCountryCacheValid);
        Log ("onselect tab country: iscache valid = "+isCountryCacheValid);
        if (!isCountryCacheValid) {
            ParseClient.getCountryLeaderboard (songData.file, (List<Record> records)=>{
                isCountryCacheValid = true;
                if (records == null) {
                    records = new List<Record> ();
                    checkToAddLocalRecord (records);
                }
                countryRecords = records;
                if (currentTabId == MenuTab.Country) {
                    updateUI (records, true);
                }
            });
        }
    }

    /// <summary>
    /// Unlike the other tabs, this never calls the server; friend records are refreshed by
    /// getFriendRecordsFromServer after a Facebook connect or a login.
    /// </summary>
    public void onSelectTabFriend(){
        currentTabId = MenuTab.Friend;
        cancelLoadAvatarInCurrentTab ();
        buttonFriend.setStateSelected ();
        if (selectedButton != null) {
            selectedButton.setStateReady ();
        }
        selectedButton = buttonFriend;

        if (friendRecords == null) {
            friendRecords = Score.loadListRecord ("friend_leaderboard" + songData.file);
        }
        if (friendRecords == null) {
            friendRecords = new List<Record> ();
            checkToAddLocalRecord (friendRecords);
        }
        updateUI (friendRecords, isFriendCacheValid);
    }

    private void cancelLoadAvatarInCurrentTab(){
        NetworkAvatar.clearQueue ();
        top1.cancelLoadAvatar ();
        top2.cancelLoadAvatar ();
        top3.cancelLoadAvatar ();
    }

    /// <summary>
    /// Redraws the whole tab from records, which must be non-null and are taken in rank order.
    /// Indexes 0 to 2 go to the podium slots, and the rest become list rows numbered from 4. For
    /// example, 2 world records fill top1 and top2, mark top3 as no record, show the 'more coming'
    /// text and create no rows.
    /// </summary>
    void updateUI(List<Record> records,bool isCacheValid)
    {
        textMoreComming.SetActive (false);

        if (records.Count > 0) {
            textLoading.SetActive (false);
            top1.setData (records [0]);

            // On the world or country tab, a list with fewer than four entries shows the 'more
            // coming' text; the friend tab offers invites instead.
            if (records.Count < 4 && currentTabId != MenuTab.Friend) {
                textMoreComming.SetActive (true);
            }

        } else {
            textLoading.SetActive (false);
            if (currentTabId == MenuTab.Friend) {
                top1.setStateInvite ();
            } else {
                top1.setStateNoRecord ();

                // An empty world or country list shows the loading text while its cache is stale,
                // and the 'more coming' text once a response has been received.
                if (!isCacheValid) {
                    textLoading.SetActive (true);
                } else {
                    textMoreComming.SetActive (true);
                }
            }
        }

        if (records.Count > 1) {
            top2.gameObject.SetActive (true);
            top2.setData (records [1]);
        } else {
            if (currentTabId == MenuTab.Friend) {
                top2.setStateInvite ();
            } else {
                top2.setStateNoRecord ();
            }
        }

        if (records.Count > 2) {
            top3.gameObject.SetActive (true);
            top3.setData (records [2]);
        } else {
            if (currentTabId == MenuTab.Friend) {
                top3.setStateInvite ();
            } else {
                top3.setStateNoRecord ();
            }
        }

		// Removes every earlier row but keeps the reusable invite item. Destroy takes effect at
		// the end of the frame, so deleting while iterating the children is allowed.
		foreach(Transform transform in verticalLayout){
			if(!transform.gameObject.Equals(itemInvite)){
				Destroy(transform.gameObject);
			}
		}

        buttonInvite.SetActive (false);
        FBConnectGroup.SetActive (false);

        itemInvite.SetActive (false);
        // On the friend tab, a Facebook-connected player with fewer than four records gets the
        // invite button, and a player not connected gets the connect group instead.
        if (currentTabId == MenuTab.Friend) {
            if (FacebookHelper.isLoggedIn ()) {
                if (records.Count < 4) {
                    buttonInvite.SetActive (true);
                }
            } else {
                FBConnectGroup.SetActive (true);
            }
        }

        // Three or fewer records fit on the podium, so no rows are built.
        if(records.Count < 4){
            return;
        }

		for (int i = 3; i < records.Count; i++) {
			LeaderboardItem item = Instantiate (itemPrefab, verticalLayout);
			item.gameObject.SetActive (true);
			item.setData (records [i]);
            // Row ranks are 1-based: index 3 shows 4.
            item.textRank.text = (i+1).ToString();
		}
		// The invite item is moved below the freshly instantiated rows so that it stays the last
		// child of the layout.
		if (currentTabId == MenuTab.Friend) {
			itemInvite.SetActive (true);
			itemInvite.transform.SetAsLastSibling ();
		}
    }

    public void onClickButtonInvite(){
        FacebookHelper.inviteFriends();
    }

    /// <summary>
    /// A signed-in player links Facebook to the account. A Google user's Facebook id is fetched
    /// from the profile, and a Facebook user's comes from providerUid. After the server stores the
    /// id, the friend leaderboard is requested. Players who are not signed in go through the
    /// Facebook login flow instead.
    /// </summary>
    public void onClickButtonConnect(){
        if (QuaroNor.User.isSignedIn ()) {
            FacebookHelper.login ((isSuccess)=>{
                if(QuaroNor.User.main.isGoogleUser()){
                    FacebookHelper.fetchFBProfile ((facebookUser)=>{
                        string facebookId = facebookUser.id;
                        ParseClient.updateUserFacebookId(facebookId,()=>{
                            getFriendRecordsFromServer();
                        });
                    },()=>{
                    });
                }else if(QuaroNor.User.main.isFacebookUser()){
                    string facebookId = QuaroNor.User.main.providerUid;
                    ParseClient.updateUserFacebookId(facebookId,()=>{
                        getFriendRecordsFromServer();
                    });
                }
            });
        } else {
            LoginHelper.logInFacebook ();
        }
    }

    /// <summary>
    /// Collects the ids of the player's Facebook friends plus the player's own id, so the player's
    /// score can appear among them, and asks the server for this song's friend leaderboard.
    /// </summary>
    private void getFriendRecordsFromServer(){
        FacebookHelper.getFBFriends ((friends)=>{
            List<string> facebookIds = new List<string> ();
            if (friends != null && friends.Count > 0) {
                foreach (var friend in friends) {
                    facebookIds.Add (friend.id);
                }
            }
            string myFacebookId = FacebookHelper.getFacebookId ();
            Log ("myFacebookId = "+myFacebookId);
            if (!string.IsNullOrEmpty (myFacebookId)) {
                facebookIds.Add (myFacebookId);
            }

            Log ("getFriendRecordsFromServer: facebookIds = "+QuaroNor.Utils.stringify(facebookIds));

            // With no ids, no request is sent, and the held friend list is redrawn with the cache
            // flag set.
            if (facebookIds.Count > 0) {
                ParseClient.getFriendLeaderboard (songData.file, facebookIds, (List<Record> records) => {
                    isFriendCacheValid = true;
                    if (records == null) {
                        records = new List<Record> ();
                        checkToAddLocalRecord (records);
                    }
                    friendRecords = records;
                    if (currentTabId == MenuTab.Friend) {
                        updateUI (records,true);
                    }
                    if (onFriendRankUpdated != null) {
                        onFriendRankUpdated ();
                    }
                });
            } else {
                updateUI (friendRecords, true);
            }
        });
    }

    /// <summary>
    /// Always returns true after starting the close sequence.
    /// </summary>
    public bool onBackPress(){
        onClickButtonBack ();
        return true;
    }

    /// <summary>
    /// Fades out first; the listener runs and the scene is unloaded only when the fade completes.
    /// </summary>
    public void onClickButtonBack(){
        startDisappearanceEffect (()=>{
            onBackPressListener ();
            SceneManager.UnloadSceneAsync ("TwistTheBall-PlatformJumper/Scene/Leaderboard");
        });
    }

    private void startDisappearanceEffect(TweenCallback onComplete){
        fadeGroup.DOFade (0, 0.5f).OnComplete(onComplete);
    }

    /// <summary>
    /// Login events and back presses are registered only while the component is enabled, and
    /// OnDisable removes both.
    /// </summary>
    void OnEnable(){
        AuthListener.onLoggedIn += onLoggedIn;
        BackPressHandler.addListener (this);
    }

    void OnDisable(){
        AuthListener.onLoggedIn -= onLoggedIn;
        BackPressHandler.removeListener (this);
    }

    /// <summary>
    /// A login while the scene is open refreshes friend records from the server.
    /// </summary>
    void onLoggedIn(){
        getFriendRecordsFromServer ();
    }

}
