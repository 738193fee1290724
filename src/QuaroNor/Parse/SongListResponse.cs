/*
 * Shapes for a song list returned under a result key, with one Song per entry carrying its
 * metadata, star thresholds, price and media URLs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuaroNor.Parse {
	internal class SongListResponse {
		public List<Song> result;
		public SongListResponse(){ }
	}

	public class Song {
		public string songId;
		public string title;
		public string artist;
		public int starsToUnlock;
		public string leaderboardId;
		public string baseUrl;
		public bool isNewSong;
		public int star1;
		public int star2;
		public int star3;
		public int sortIndex;
		public int price;
		public string urlAudio;
		public string urlTrack;
		public string baseUrl2;
		public string baseUrl3;
		public string baseUrl4;
		/// <summary>
		/// These initializers give each new Song its starting offset, revision, type and duration
		/// before any received data is assigned.
		/// </summary>
		public float offsetTime = -0.4f;
		public int revision = 1;
		public string type = "stars";
		public string maxDuration = "0";
		public Song(){ }
	}
}
