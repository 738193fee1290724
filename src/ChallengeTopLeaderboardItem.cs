/*
 * Shows one entry of a challenge's top leaderboard. setData shows a record holder's avatar, name,
 * score and country flag, while setStateNoRecord shows an empty placeholder with a default avatar.
 * Both toggle the same set of objects in opposite directions, so either can follow the other on
 * the same item.
 */
using QuaroNor.Parse;
using UnityEngine;
using UnityEngine.UI;
using QuaroNor.UI;

public class ChallengeTopLeaderboardItem : MonoBehaviour
{
    /// <summary>
    /// Only rank 1 shows or hides the crown, and the crown may be left unassigned.
    /// </summary>
    public int rank;
    public UserInfoGroupDirector userInfo;
    public Text textScore;
    public GameObject crown;
    public GameObject defaultAvatar;
    public GameObject avatarMask;
    public GameObject frameRank;
    public GameObject frameNoRank;
    public GameObject textRankNoRecord;

    public NetworkImage flag;

    ChallengeRecord record;

    public void setData(ChallengeRecord record)
    {
        this.record = record;
        setStateRecord();
    }

    /// <summary>
    /// Needs the record passed to setData, because it reads record.user and totalScores.
    /// </summary>
    public void setStateRecord()
    {
        avatarMask.SetActive(true);
        userInfo.setUser(record.user.castToUser());
        userInfo.displayNameDirector.gameObject.SetActive(true);
        defaultAvatar.SetActive(false);
        frameRank.SetActive(true);
        frameNoRank.SetActive(false);
        if (rank == 1 && crown != null)
            crown.SetActive(true);
        textScore.text = record.totalScores + "";
        textScore.gameObject.SetActive(true);
        textRankNoRecord.SetActive(false);

        flag.gameObject.SetActive(true);
        string countryCode = record.user.country;
        // Flags are loaded only for a non-empty code other than "xx". Otherwise the flag is
        // hidden, so an image left from an earlier user does not show.
        if (!string.IsNullOrEmpty(countryCode) && !countryCode.Equals("xx"))
        {
            // The cache name ends in ".gif", while the URL points to a ".png" under the remote
            // image base.
            string name = "flag_" + countryCode + ".gif";
            flag.load(new NetworkImageData(QuaroNor.RemoteConfig.getInstance().getImageURL() + "flags/" + countryCode + ".png", name, "language_icon", null));
        }
        else
        {
            flag.gameObject.SetActive(false);
        }
    }

    public void setStateNoRecord()
    {
        avatarMask.SetActive(false);
        userInfo.displayNameDirector.gameObject.SetActive(false);
        defaultAvatar.SetActive(true);
        frameRank.SetActive(false);
        frameNoRank.SetActive(true);
        // Disabling the no-record frame's button stops the empty placeholder from responding to
        // clicks.
        frameNoRank.GetComponent<Button>().enabled = false;
        if (rank == 1 && crown != null)
            crown.SetActive(false);
        textScore.gameObject.SetActive(false);

        textRankNoRecord.SetActive(true);

        flag.gameObject.SetActive(false);
    }

    public void cancelLoadAvatar()
    {
        // Stops a pending avatar download for this row.
        userInfo.avatarImage.cancelLoad();
    }
}
