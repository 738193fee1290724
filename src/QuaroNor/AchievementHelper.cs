/*
 * Tracks the game's achievements and keeps three stores in step: the CloudOnce achievement
 * objects, the backend reached through ParseClient, and PlayerPrefs "achievement_<id>" keys that
 * mark rewards as claimed. The static list built here is the single catalogue that the unlock,
 * progress and sync methods search by id or by achievement object. Each of those methods ends by
 * refreshing UI.AchievementNotification, so the badge reflects the new state.
 * countUnclaimedAchievements feeds that badge. It counts finished but unclaimed entries plus the
 * two share actions, whose date stamps are kept under their own PlayerPrefs keys.
 */
using System.Collections.Generic;
using UnityEngine;
using CloudOnce;
using CloudOnce.Internal;

namespace QuaroNor
{
	public class AchievementHelper
	{
		/// <summary>
		/// Catalogue read by this class, AchievementScene and AchievementItem. Every id in it is
		/// unique, so an id lookup finds at most one entry.
		/// </summary>
		public static List<AchievementItemData> achievementItemData;
		private const string PREFS_SHARED_FB = "shared_facebook";
		private const string PREFS_SHARED_TT = "shared_twitter";

		/// <summary>
		/// Arguments run id, title, achievement, icon resource name (loaded from "Achievement/" by
		/// AchievementItem), target level, diamond reward. Entries that are reached in one step,
		/// such as the score goals, use target 1.
		/// </summary>
		static AchievementHelper()
		{
			List<AchievementItemData> list = new List<AchievementItemData>();
			list.Add(new AchievementItemData("perfect_5", "Perfection", Achievements.get_5_perfects_in_a_row, 
				"ic_perfect_5", 1, 10));
			list.Add(new AchievementItemData("perfect_10", "Perfection II", Achievements.get_10_perfects_in_a_row, 
				"ic_perfect_10", 1, 20));
			list.Add(new AchievementItemData("perfect_30", "Perfection III", Achievements.get_30_perfects_in_a_row, 
				"ic_perfect_30", 1, 50));
			
			list.Add (new AchievementItemData ("booster_5", "Boosters", Achievements.use_5_boosters, 
				"ic_5 boosters", 5, 20));
			list.Add (new AchievementItemData ("booster_10", "Boosters II", Achievements.use_10_boosters, 
				"ic_10 boosters", 10, 50));
			list.Add (new AchievementItemData ("booster_30", "Boosters III", Achievements.use_30_boosters, 
				"ic_30 boosters", 30, 100));

			list.Add(new AchievementItemData("first_sharing", "Sharing is happiness", CloudOnce.Achievements.first_sharing, 
				"ic_share", 1, 20));
			list.Add(new AchievementItemData("first_purchase", "First purchase", CloudOnce.Achievements.first_purchase, 
				"ic_shop", 1, 50));
					
			list.Add(new AchievementItemData("get_star_3", "Star Collector", CloudOnce.Achievements.get_3_stars, 
				"ic_get_3_stars", 3, 10));
			list.Add(new AchievementItemData("get_star_30", "Star Collector II", CloudOnce.Achievements.get_30_stars, 
				"ic_get_30_stars", 30, 20));
			list.Add(new AchievementItemData("get_star_100", "Star Collector III", CloudOnce.Achievements.get_100_stars, 
				"ic_get_100_stars", 100, 50));
						
			list.Add(new AchievementItemData("first_song", "First song completed", CloudOnce.Achievements.complete_1st_song, 
				"ic_first song complete", 1, 10));
			
			list.Add(new AchievementItemData("get_score_500", "Endless runner", CloudOnce.Achievements.Get_500_score_in_endless, 
				"ic_endless rumer_500", 1, 20));
			list.Add(new AchievementItemData("get_score_1000", "Endless runner II", CloudOnce.Achievements.Get_1000_score_in_endless, 
				"ic_endless rumer_1000", 1, 50));
			list.Add(new AchievementItemData("get_score_2000", "Endless runner III", CloudOnce.Achievements.Get_2000_score_in_endless, 
				"ic_endless rumer_2000", 1, 100));

			list.Add(new AchievementItemData("unlock_ball_2", "Fashionista", CloudOnce.Achievements.unlock_2_balls_in_total,
				"ic_2_fashionista", 2, 10));
			list.Add(new AchievementItemData("unlock_ball_5", "Fashionista II", CloudOnce.Achievements.unlock_5_balls_in_total,
				"ic_5_fashionista", 5, 20));						
			list.Add(new AchievementItemData("unlock_ball_10", "Fashionista III", CloudOnce.Achievements.unlock_10_balls_in_total,
				"ic_10_fashionista", 10, 50));
						
			list.Add(new AchievementItemData("retry_5", "Don't Give Up!", CloudOnce.Achievements.retry_5_times, 
				"ic_try 5 time", 5, 10));
			list.Add(new AchievementItemData("retry_20", "Still Not Give Up!", CloudOnce.Achievements.retry_20_times, 
				"ic_try 20 time", 20, 20));
			list.Add(new AchievementItemData("retry_100", "Never Give Up!", CloudOnce.Achievements.retry_100_times, 
				"ic_try 100 time", 100, 50));

			achievementItemData = list;
		}
			
		/// <summary>
		/// Stops at the first id match; the badge is refreshed afterwards in every case.
		/// </summary>
		public static void  unlockAchievement(string id){
			foreach (AchievementItemData item in achievementItemData) {
				if (item.id.Equals(id)) {
					item.achievement.Unlock ();
					// The backend is told even when the user is not signed in, unlike the overload
					// below.
					ParseClient.updateUserAchievement (id, 1, false);
					break;
				}
			}
			UI.AchievementNotification.updateUI();
		}

		/// <summary>
		/// Unlocks on the game service first; the backend is told only when the user is signed in.
		/// </summary>
		public static void unlockAchievement(UnifiedAchievement achievement){
			achievement.Unlock ();
			if (User.isSignedIn ()) {
				foreach (AchievementItemData item in achievementItemData) {
					// Matched by the achievement object itself. An achievement that is not in the
					// catalogue is still unlocked on the service but never reported to the
					// backend.
					if (achievement.Equals (item.achievement)) {
						ParseClient.updateUserAchievement (item.id, 1, false);
						break;
					}
				}
			}
			UI.AchievementNotification.updateUI();
		}

		public static void increaseAchievementProgress(Dictionary<string,int> achievements){
			Debug.Log ("====> Summary.callback444");
			// Keys that match no catalogue id are skipped locally, but the whole dictionary is
			// still sent to the backend below.
			foreach (AchievementItemData item in achievementItemData) {
				foreach (var key in achievements.Keys) {
					if (item.id.Equals (key)) {
						item.achievement.Increment (achievements [key], item.maxLevel);
					}
				}
			}

			// call ws to update to backend
			ParseClient.updateUserAchievements (achievements);
			UI.AchievementNotification.updateUI();
		}

		public static void updateAchievementsInLocal(Dictionary<string, Parse.AchievementStatus> achievements){
			// A null map returns before the badge refresh, so the UI stays as it was.
			if (achievements == null) {
				return;
			}
			foreach (AchievementItemData item in achievementItemData) {
				if (achievements.ContainsKey (item.id)) {
					// A one-step entry with p = 1 is unlocked outright. Any other listed entry,
					// such as retry_20 with p = 7, is passed to Increment with its p and its
					// target.
					if (item.maxLevel == 1 && achievements[item.id].p == 1) {
						Debug.Log ("unlock Achievements: id = " + item.id);
						item.achievement.Unlock ();
					} else {
						item.achievement.Increment (achievements[item.id].p, item.maxLevel);
					}
					// A true flag here sets the claimed flag, and false clears
					// it, so the backend decides claim state for every listed id.
					bool claimed = achievements [item.id].s;
					if (claimed) {
						PlayerPrefs.SetInt ("achievement_" + item.id, 1);
					} else {
						PlayerPrefs.DeleteKey ("achievement_" + item.id);
					}
				}
			}
			UI.AchievementNotification.updateUI();
		}

		/// <summary>
		/// Example: two entries at or past their target without a claimed key, and neither share
		/// marked for today, give 2 + 1 + 1 = 4.
		/// </summary>
		public static int countUnclaimedAchievements(){
			int quantityUnclaimed = 0;
			foreach (AchievementItemData item in achievementItemData) {
				int currentLevel = item.achievement.getLocalLevel ();
				if (currentLevel >= item.maxLevel && PlayerPrefs.GetInt ("achievement_" + item.id, 0) == 0) {
					quantityUnclaimed++;
				}
			}

			if (!isSharedFacebook ()) {
				quantityUnclaimed++;
			}
			if (!isSharedTwitter ()) {
				quantityUnclaimed++;
			}
			return quantityUnclaimed;
		}

		public static void setSharedFacebook(){
			// Stores the current DateTimeHelper.dateToNumber value as the share stamp and saves
			// prefs at once.
			PlayerPrefs.SetInt (PREFS_SHARED_FB, DateTimeHelper.dateToNumber ());
			PlayerPrefs.Save ();
		}

		public static void setSharedTwitter(){
			PlayerPrefs.SetInt (PREFS_SHARED_TT, DateTimeHelper.dateToNumber ());
			PlayerPrefs.Save ();
		}

		public static bool isSharedFacebook(){
			// Returns true only when a stamp exists and the current dateToNumber value is not
			// greater than it. A missing key reads as 0 and counts as not shared.
			int val = PlayerPrefs.GetInt (PREFS_SHARED_FB, 0);

			if (val != 0) {
				int daysDiff = DateTimeHelper.dateToNumber () - val;
				if (daysDiff <= 0) {
					return true;
				}
			}

			return false;
		}

		public static bool isSharedTwitter(){
			// Same test as isSharedFacebook, applied to the Twitter stamp.
			int val = PlayerPrefs.GetInt (PREFS_SHARED_TT, 0);
			if (val != 0) {
				int daysDiff = DateTimeHelper.dateToNumber () - val;
				if (daysDiff <= 0) {
					return true;
				}
			}

			return false;
		}

	}
}
