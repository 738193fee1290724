/*
 * Fills one leaderboard row from a Record: the user info, the score, and a highlight background
 * when the row's user is the main user.
 */
using QuaroNor;
using QuaroNor.Parse;
using QuaroNor.UI;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardItem : MonoBehaviour
{
	public UserInfoGroupDirector userInfo;

	public Text textScore;

	public Text textRank;

	public GameObject focusBg;

	private Record record;

	public void setData(Record record)
	{
		this.record = record;
		userInfo.setUser(record.user.castToUser());
		textScore.text = record.score.ToString();
		// The null check on objectId keeps Equals from being called on null. focusBg is optional
		// and is only ever switched on here.
		if (record.user.objectId != null && record.user.objectId.Equals(QuaroNor.User.main.id) && focusBg != null)
		{
			focusBg.SetActive(true);
		}
	}

	public void cancelLoadAvatar()
	{
		userInfo.avatarImage.cancelLoad();
	}
}
