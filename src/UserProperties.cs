/*
 * Keeps lifetime play and ad counters as static properties over PlayerPrefs. Each setter saves at
 * once, and most also send the new value to analytics under a short property name, so an increment
 * such as totalSongStart++ reads, writes, saves and reports. checkTotalSongPlayed separately
 * tracks the distinct song ids ever played, cached in a static list that is stored as JSON.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using System;

public class UserProperties : MonoBehaviour {
	#region ReachRoundResult

	internal static float playedTime {
		get { 
			return PlayerPrefs.GetFloat( "played_time", 0);
		}
		set {
			PlayerPrefs.SetFloat ("played_time", value);
			PlayerPrefs.Save ();
			// The total is saved on every write but sent to analytics only once more than one
			// second of real time has passed since GameSystem.resumeTime.
			if(Time.realtimeSinceStartup - QuaroNor.GameSystem.resumeTime > 1f) {
				RubyAnalytics.setUserProperty ("TotalTime", playedTime.ToString());
			}
		}
	}

	internal static int totalInterstitialViews {
		get { 
			return PlayerPrefs.GetInt( "interstitial_views", 0);
		}
		set {
			PlayerPrefs.SetInt("interstitial_views", value);
			PlayerPrefs.Save ();
			RubyAnalytics.setUserProperty ("FAd", totalInterstitialViews.ToString ());
		}
	}

	internal static int totalRewardAdViews {
		get { 
			return PlayerPrefs.GetInt( "reward_ad_views", 0);
		}
		set {
			PlayerPrefs.SetInt("reward_ad_views", value);
			PlayerPrefs.Save ();
			RubyAnalytics.setUserProperty ("RAd", totalRewardAdViews.ToString ());
		}
	}

	internal static float totalMoneySpend {
		get { 
			return PlayerPrefs.GetFloat( "total_money_spend", 0);
		}
		set {
			PlayerPrefs.SetFloat("total_money_spend", value);
			PlayerPrefs.Save ();
			RubyAnalytics.setUserProperty ("IAPLTV", totalMoneySpend.ToString ());
		}
	}

	internal static int totalGameLaunch {
		get { 
			// The key is read and written exactly as spelled. Changing it would start existing
			// installs from zero, since the old value stays under the old key.
			return PlayerPrefs.GetInt( "total_game_lauch", 0);
		}
		set {
			PlayerPrefs.SetInt("total_game_lauch", value);
			PlayerPrefs.Save ();
			RubyAnalytics.setUserProperty ("Session", totalGameLaunch.ToString ());
		}
	}

	internal static int totalSongStart {
		get { 
			return PlayerPrefs.GetInt( "total_song_start", 0);
		}
		set {
			PlayerPrefs.SetInt("total_song_start", value);
			PlayerPrefs.Save ();
			RubyAnalytics.setUserProperty ("Songstart", totalSongStart.ToString ());
		}
	}

	internal static int totalSongFinish {
		get { 
			return PlayerPrefs.GetInt( "total_song_finish", 0);
		}
		set {
			PlayerPrefs.SetInt("total_song_finish", value);
			PlayerPrefs.Save ();
			RubyAnalytics.setUserProperty ("Songend", totalSongFinish.ToString ());
		}
	}

	internal static int totalSongBuy {
		get { 
			return PlayerPrefs.GetInt( "total_song_buy", 0);
		}
		set {
			PlayerPrefs.SetInt("total_song_buy", value);
			PlayerPrefs.Save ();
			RubyAnalytics.setUserProperty ("SongBuy", totalSongBuy.ToString ());
		}
	}

	/// <summary>
	/// This counter and the three click counters below are only persisted; none of them is sent to
	/// analytics.
	/// </summary>
	internal static int totalBannerShow {
		get { 
			return PlayerPrefs.GetInt( "total_banner_view", 0);
		}
		set {
			PlayerPrefs.SetInt("total_banner_view", value);
			PlayerPrefs.Save ();
		}
	}

	internal static int totalVideoClick {
		get { 
			return PlayerPrefs.GetInt( "total_video_click", 0);
		}
		set {
			PlayerPrefs.SetInt("total_video_click", value);
			PlayerPrefs.Save ();
		}
	}

	internal static int totalInterstitialClick {
		get { 
			return PlayerPrefs.GetInt( "total_interstitial_click", 0);
		}
		set {
			PlayerPrefs.SetInt("total_interstitial_click", value);
			PlayerPrefs.Save ();
		}
	}

	internal static int totalBannerClick {
		get { 
			return PlayerPrefs.GetInt( "total_banner_click", 0);
		}
		set {
			PlayerPrefs.SetInt("total_banner_click", value);
			PlayerPrefs.Save ();
		}
	}
	#endregion

	private static ListPlayedSongs listPlayedSongs = null;
	public static int checkTotalSongPlayed(string songId) {
		// The list is loaded on the first call and then kept for the rest of the run, so changes
		// made elsewhere to the stored key are not seen.
		if (listPlayedSongs == null) {
			listPlayedSongs = new ListPlayedSongs ();

			string jsonRawListPlayedSongs = PlayerPrefs.GetString ("playedSongs", null);
			if (!string.IsNullOrEmpty (jsonRawListPlayedSongs)) {
				// Missing, empty or unparsable data leaves an empty list. The parse error is
				// swallowed, and the bad value is overwritten when the next new id is added.
				try {
					listPlayedSongs = JsonReader.Deserialize<ListPlayedSongs> (jsonRawListPlayedSongs);
				} catch (Exception) {
				}
			}
		}

		bool exist = false;
		// Ids are appended only when absent, so the list holds no duplicates.
		foreach (string x in listPlayedSongs.songIds) {
			if (songId.Equals(x)) {
				exist = true;
			}
		}
		int totalSongs = listPlayedSongs.songIds.Count;
		if (!exist) {
			listPlayedSongs.songIds.Add(songId);
			PlayerPrefs.SetString ("playedSongs", JsonWriter.Serialize (listPlayedSongs));
			if (totalSongs != 0) {
				totalSongs++;
			}
		}

		// For a known id the count is unchanged. With [a, b] stored, "a" returns 2, while "c" is
		// appended and returns 3.
		return totalSongs;
	}

	/// <summary>
	/// Kept apart from playedTime under its own key and reported as play_time on every write, with
	/// no resume check.
	/// </summary>
	public static float ingameTime {
		get { 
			return PlayerPrefs.GetFloat( "ingame_time", 0);
		}
		set {
			PlayerPrefs.SetFloat("ingame_time", value);
			PlayerPrefs.Save ();
			RubyAnalytics.setUserProperty ("play_time", ingameTime.ToString());
		}
	}

	public static int song1starCount {
		get { 
			return PlayerPrefs.GetInt( "song1starCount", 0);
		}
		set {
			PlayerPrefs.SetInt("song1starCount", value);
			PlayerPrefs.Save ();
			RubyAnalytics.setUserProperty ("1-star", song1starCount.ToString());
		}
	}
	public static int song2starCount {
		get { 
			return PlayerPrefs.GetInt( "song2starCount", 0);
		}
		set {
			PlayerPrefs.SetInt("song2starCount", value);
			PlayerPrefs.Save ();
			RubyAnalytics.setUserProperty ("2-star", song2starCount.ToString());
		}
	}
	public static int song3starCount {
		get { 
			return PlayerPrefs.GetInt( "song3starCount", 0);
		}
		set {
			PlayerPrefs.SetInt("song3starCount", value);
			PlayerPrefs.Save ();
			RubyAnalytics.setUserProperty ("3-star", song3starCount.ToString());
		}
	}

}

/// <summary>
/// Holds the JSON form of the played list; the constructor makes songIds an empty list when an
/// instance is created directly.
/// </summary>
internal class ListPlayedSongs {
	public List<string> songIds;

	public ListPlayedSongs(){
		songIds = new List<string> ();
	}
}
