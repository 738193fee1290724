/*
 * Data shapes for a challenge: ChallengeData bundles its three songs, current and previous ids,
 * remaining time, reward tiers, leaderboard and the player's own scores, while the response
 * classes wrap record lists returned for requests and updates.
 */
using System.Collections.Generic;
using QuaroNor.Parse;

namespace QuaroNor.Parse {

	public class ChallengeData {
		public Song song1;
		public Song song2;
		public Song song3;

		public long challengeId;
		public long oldChallengeId;

		public long remainingTime;
		public List<ChallengeReward> rewards;

		public List<ChallengeRecord> records;
		public MyRecord myRecord;
		public bool isCurrent;
		public string endTimeString;

		public bool isClaimedOldRecord;
		public int index;
		public int completion;

		public bool isFinal;
		public bool isClaimed;
	}

	public class ChallengeReward {
		public int diamond;
		public int giftbox;
		public int range;
	}

	public class ChallengeRemainingTime {
		public long remainingTime;
		public long challengeId;
		public long oldChallengeId;
	}

	public class ChallengeRecordResponse {
		public List<ChallengeRecord> result;
	}

	public class ChallengeRecord {
		public ParseUser user;
		/// <summary>
		/// A string here, unlike the long challengeId fields of ChallengeData and
		/// ChallengeRemainingTime.
		/// </summary>
		public string challengeId;
		public int score1;
		public int score2;
		public int score3;
		/// <summary>
		/// Stored alongside the three scores, not computed from them here.
		/// </summary>
		public int totalScores;
	}

	public class MyRecord {
		public int score1;
		public int score2;
		public int score3;
	}

	public class UpdateChallengeRecordResponse {
		public ChallengeRecord myRecord;
		public List<ChallengeRecord> records;
	}

}
