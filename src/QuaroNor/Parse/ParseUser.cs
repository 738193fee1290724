/*
 * Maps between the user data exchanged with the server and the app's User model. castToMainUser
 * writes a received record into the shared User.main, pushes balls, songs and achievements to
 * their local helpers, and saves. castToUser and fromMainUser copy only identity fields, plus
 * country when building from the main user.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuaroNor.Parse {
	public class ParseUser {
		public string objectId;
		public string displayName;
		public string providerId;
		public string providerUid;
		public string email;
		public bool isAdmin;
		public List<int> purchasedBalls;
		public List<string> unlockedSongs;
		public string country;
		public int diamonds;
		public string facebookId;
		public Dictionary<string, AchievementStatus> achievements;

		public ParseUser() {}

		/// <summary>
		/// Overwrites every listed field on User.main, so values absent from the received data
		/// replace local ones with null or zero before saveUserData persists them.
		/// </summary>
		internal void castToMainUser(){
			User user = User.main;
			user.id = objectId;
			user.displayName = displayName;
			user.providerId = providerId;
			user.providerUid = providerUid;
			user.email = email;
			user.isAdmin = isAdmin;
			BallHelper.setActiveInLocal (purchasedBalls);
			SongHelper.unlockAdSongsInLocal (unlockedSongs);
			AchievementHelper.updateAchievementsInLocal (achievements);
			user.country = country;
			user.diamonds = diamonds;
			user.facebookId = facebookId;
			user.saveUserData ();
		}

		internal User castToUser(){
			User user = new User ();
			user.id = objectId;
			user.displayName = displayName;
			user.providerUid = providerUid;
			user.providerId = providerId;
			return user;
		}

		public static ParseUser fromMainUser(){
			ParseUser user = new ParseUser ();
			user.country = User.main.country;
			user.objectId = User.main.id;
			user.displayName = User.main.displayName;
			user.providerId = User.main.providerId;
			user.providerUid = User.main.providerUid;
			return user;
		}
	}

	/// <summary>
	/// One score entry for a song, with the owning user nested as a ParseUser.
	/// </summary>
	public class Record {
		public ParseUser user;
		public string songId;
		public int score;
		public int stars;
		internal bool isLocalRecord;
	}

	/// <summary>
	/// Wraps the list because Parse cloud functions return their payload under a result key.
	/// </summary>
	public class RecordResponseSuccess {
		public List<Record> result;
	}
}
