/*
 * Fills one leaderboard row from a ChallengeRecord: the user's info, the total score, a highlight
 * when the row belongs to the main user, and a country flag loaded from the RemoteConfig image
 * URL.
 */
using DG.Tweening;
using QuaroNor.Parse;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeLeaderboardItem : MonoBehaviour
{
    public UserInfoGroupDirector userInfo;
    public Text textScore;
    public Text textRank;
    public GameObject focusBg;
    public NetworkImage countryFlag;
    private ChallengeRecord record;
    public void setData(ChallengeRecord record)
    {
        this.record = record;
        userInfo.setUser(record.user.castToUser());
        textScore.text = record.totalScores + "";
        // The highlight is only switched on here, never off.
        if(record.user.objectId != null && record.user.objectId.Equals(QuaroNor.User.main.id) && focusBg != null)
        {
            focusBg.SetActive(true);
        }
        
        string country = record.user.country;
        // Empty and xx country codes load no flag.
        if (!string.IsNullOrEmpty(country) && !country.Equals("xx"))
        {
            string fileName = "flag_" + country + ".gif";
            countryFlag.load(new NetworkImageData(QuaroNor.RemoteConfig.getInstance().getImageURL() + "flags/" + country + ".png",
                fileName, "language_icon"));
        }
    }

    public void cancelLoadAvatar()
    {
        userInfo.avatarImage.cancelLoad();
    }
}
