/*
 * Draws one podium slot of the leaderboard in one of four states: another player's record, the
 * player's own local score, no record, or an invite prompt. Each state sets the same group of
 * objects, and the crown is only touched when rank is 1.
 */
using UnityEngine;
using UnityEngine.UI;
using QuaroNor.Parse;
using QuaroNor.UI;

public class TopPlayerItem : MonoBehaviour {
    public int rank;
    public UserInfoGroupDirector userInfo;
    public Text textScore;
    public GameObject crown;
    public GameObject defaultAvatar;
    public GameObject iconInvite;
    public GameObject textInvite;
    public GameObject avatarMask;
    public GameObject frameRank;
    public GameObject frameNoRank;
    public GameObject textRankNoRecord;
    private Record record;

    /// <summary>
    /// Records flagged isLocalRecord carry only a score, so they get the local state; any other
    /// record must have a user.
    /// </summary>
    public void setData(Record record){
        this.record = record;
        if (record.isLocalRecord) {
            setStateLocalRecord (record.score);
        } else {
            setStateRecord ();
        }
    }
		
	/// <summary>
	/// Uses the record stored by setData, so it must follow a setData call; the avatar and name
	/// come from the record's user.
	/// </summary>
	public void setStateRecord(){
        avatarMask.SetActive (true);
        userInfo.setUser (record.user.castToUser ());
        userInfo.displayNameDirector.gameObject.SetActive (true);
		defaultAvatar.SetActive (false);
		iconInvite.SetActive (false);
        frameRank.SetActive (true);
        frameNoRank.SetActive (false);
        if (rank == 1) {
			crown.SetActive (true);
		}
		textScore.text = record.score.ToString();
        textScore.gameObject.SetActive (true);
        textInvite.SetActive (false);
        textRankNoRecord.SetActive (false);
	}

    public void setStateNoRecord(){
		avatarMask.SetActive (false);
        userInfo.displayNameDirector.gameObject.SetActive (false);
        defaultAvatar.SetActive (true);
		iconInvite.SetActive (false);
        frameRank.SetActive (false);
        frameNoRank.SetActive (true);
        // The empty frame is not clickable here, but it is in the invite state.
        frameNoRank.GetComponent<Button> ().enabled = false;
        if (rank == 1) {
            crown.SetActive (false);
        }
        textScore.gameObject.SetActive (false);
		textInvite.SetActive (false);
        textRankNoRecord.SetActive (true);
    }

	public void setStateInvite(){
        avatarMask.SetActive (false);
        userInfo.displayNameDirector.gameObject.SetActive (false);
        defaultAvatar.SetActive (false);
        iconInvite.SetActive (true);
        frameRank.SetActive (false);
        frameNoRank.SetActive (true);
        frameNoRank.GetComponent<Button> ().enabled = true;
        if (rank == 1) {
			crown.SetActive (false);
		}
		textScore.gameObject.SetActive (false);
		textInvite.SetActive (true);
        textRankNoRecord.SetActive (false);
	}

    public void setStateLocalRecord(int score){
        avatarMask.SetActive (false);
        userInfo.displayNameDirector.gameObject.SetActive (true);
        // The name shows the translated 'me' text and the default avatar is shown, since no user
        // is attached.
        userInfo.displayNameDirector.textObject.text = Lean.Localization.LeanLocalization.GetTranslationText ("me");
        defaultAvatar.SetActive (true);
        iconInvite.SetActive (false);
        frameRank.SetActive (true);
        frameNoRank.SetActive (false);
        frameNoRank.GetComponent<Button> ().enabled = false;
        if (rank == 1) {
            crown.SetActive (true);
        }
        textScore.text = score.ToString ();
        textScore.gameObject.SetActive (true);
        textInvite.SetActive (false);
        textRankNoRecord.SetActive (false);
    }

    /// <summary>
    /// Called by the leaderboard before each tab switch to cancel this slot's pending avatar load.
    /// </summary>
    public void cancelLoadAvatar(){
        userInfo.avatarImage.cancelLoad ();
    }
}
