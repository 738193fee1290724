/*
 * Holds the player's profile in the static main, which initializeMainUser fills from PlayerPrefs
 * and saveUserData writes back; initializeMainUser must run before anything touches main. The
 * diamond, star and gift box counts have no fields: each read and write goes straight to
 * PlayerPrefs and saves at once, and the setters also update analytics or raise an event. Sign-out
 * resets the profile and deletes the stored keys along with per-song scores, ball state and
 * achievements.
 */
using System;
using UnityEngine;
using TapBattle;

namespace QuaroNor {
	public class User {
	
		// Main user in the game
		internal static User main;

		internal string providerId = null;
		internal string providerUid = null;
		internal string email = null;
		internal string displayName = "Anonymous";
		internal string id = "Anonymous"; // uid used in database
		internal string country = null;
		internal int diamonds {
			get { 
				return PlayerPrefs.GetInt( "user_diamonds", 0);
			}
			set {
				PlayerPrefs.SetInt("user_diamonds", value);
				PlayerPrefs.Save ();
				RubyAnalytics.setUserProperty ("total_diamonds", main.diamonds.ToString ());
			}
		}

		internal int stars {
			get { 
				return PlayerPrefs.GetInt( "user_stars", 0);
			}
			set {
				PlayerPrefs.SetInt("user_stars", value);
				PlayerPrefs.Save ();
				RubyAnalytics.setUserProperty ("lvl", main.stars.ToString());
			}
		}

		public int giftboxes {
			get { 
				return PlayerPrefs.GetInt ("user_giftboxes", 0);
			}
			set {
				// The event fires before the value is stored, so a listener that reads giftboxes
				// during it still sees the old count.
				EventManager.TriggerEvent<GiftBoxChangingEvent> (new GiftBoxChangingEvent (value));
				PlayerPrefs.SetInt ("user_giftboxes", value);
				PlayerPrefs.Save ();
			}
		}

		internal bool isAdmin = false;

		internal String facebookId = null;
		public String languageCode = String.Empty;

		private static void Log(object message)
		{
			Utils.Log("User", message);
		}

		internal static void initializeMainUser() {
			// Later calls do nothing once main exists, so stored values are read only on the first
			// call.
			if (main == null) {
				main = new User ();
				main.languageCode = PlayerPrefs.GetString ("LeanLocalization.CurrentLanguage", "EN");
				main.id = PlayerPrefs.GetString ("user_uid", "Anonymous");
				main.displayName = PlayerPrefs.GetString ("user_display_name", "Anonymous");
				main.providerId = PlayerPrefs.GetString ("user_providerId", null);
				main.providerUid = PlayerPrefs.GetString ("user_providerUid", null);
				main.email = PlayerPrefs.GetString ("user_email", null);
				main.country = PlayerPrefs.GetString ("user_country", null);
				// PlayerPrefs has no bool type, so admin status is kept as 1 or 0.
				main.isAdmin = PlayerPrefs.GetInt ("user_isAdmin", 0) == 1;
				main.facebookId = PlayerPrefs.GetString ("user_facebook_id", null);
				Log ("uid = " + main.id + ", displayName = " + main.displayName);
			}
		}

		internal bool isGoogleUser() {
			return "Google".Equals (providerId);
		}

		internal bool isFacebookUser() {
			return "Facebook".Equals (providerId);
		}

		internal void saveUserData() {
			PlayerPrefs.SetString ("user_display_name", displayName);
			PlayerPrefs.SetString ("user_uid", id);
			PlayerPrefs.SetString ("user_providerId", providerId);
			PlayerPrefs.SetString ("user_providerUid", providerUid);
			PlayerPrefs.SetString ("user_email", email);
			PlayerPrefs.SetString ("user_country", country);
			PlayerPrefs.SetInt ("user_stars", stars);
			PlayerPrefs.SetInt ("user_diamonds", diamonds);
			PlayerPrefs.SetInt ("user_isAdmin", (isAdmin==true?1:0));
			PlayerPrefs.SetString ("user_facebook_id", facebookId);
			PlayerPrefs.Save ();
		}

		/// <summary>
		/// Sums each song's best stars and skips values of zero or below. Songs with 3, 0 and 2
		/// give 5, which the stars setter then saves and reports as the level.
		/// </summary>
		internal void countStars() {
			int totalStars = 0;
			foreach (SongData songInfo in SongData.songList) {
				int songStars = Score.loadBestStars(songInfo.file);
				if (songStars > 0) {
					totalStars += songStars;
				}
			}
			Log ("countStars: " + totalStars);
			stars = totalStars;
		}

		public static bool isSignedIn() {
			// id defaults to "Anonymous" rather than empty, so the provider uid is what gets
			// tested; main must already exist.
			return !String.IsNullOrEmpty(User.main.providerUid);
		}

		public void onSignOut() {
			User.main.id = "Anonymous";
			User.main.displayName = "Anonymous";
			User.main.providerId = null;
			User.main.providerUid = null;
			User.main.email = null;
			User.main.country = null;
			// These setters write and report zero before the keys are deleted below, so the
			// getters then fall back to their default of zero.
			User.main.diamonds = 0;
			User.main.stars = 0;
			User.main.isAdmin = false;
			User.main.facebookId = null;

			PlayerPrefs.DeleteKey ("user_uid");
			PlayerPrefs.DeleteKey ("user_display_name");
			PlayerPrefs.DeleteKey ("user_providerId");
			PlayerPrefs.DeleteKey ("user_providerUid");
			PlayerPrefs.DeleteKey ("user_email");
			PlayerPrefs.DeleteKey ("user_country");
			PlayerPrefs.DeleteKey ("BEST_SCORE" + SongData.END_LESS);
			PlayerPrefs.DeleteKey ("user_stars");
			PlayerPrefs.DeleteKey ("user_diamonds");
			PlayerPrefs.DeleteKey ("user_isAdmin");
			PlayerPrefs.DeleteKey ("user_facebook_id");

			// Local progress is wiped as well: every ball is marked inactive locally, and best
			// scores, star counts and achievements are removed.
			foreach (BallData ballData in BallHelper.ballList) {
				BallHelper.setInactiveInLocal (ballData);
			}

			foreach (SongData songData in SongData.songList) {
				PlayerPrefs.DeleteKey ("BEST_SCORE" + songData.file);
				PlayerPrefs.DeleteKey (songData.file + "_prefs_numstar");
			}

			foreach (AchievementItemData achievement in AchievementHelper.achievementItemData) {
				PlayerPrefs.DeleteKey ("achievement_" + achievement.id);
			}
			PlayerPrefs.Save ();
		}
	}
}
