/*
 * Exposes a fixed set of fourteen leaderboards as static read-only properties, one for an endless
 * mode and the rest named after songs. Each leaderboard is a single UnifiedLeaderboard instance
 * created once, when the class's static fields are first initialized, and held in a private
 * readonly field. Every property getter hands back that same stored instance, so callers anywhere
 * in the game share one object per leaderboard. Adding a leaderboard means adding both a field and
 * a matching property.
 */
using CloudOnce.Internal;

namespace CloudOnce
{
    public static class Leaderboards
    {
        /// <summary>
        /// In every field, the first constructor argument is the exact text of the matching
        /// property's name and the second is a separate string identifier. Because the fields are
        /// readonly, they cannot be reassigned after static initialization.
        /// </summary>
        private static readonly UnifiedLeaderboard s_endlessMode = new UnifiedLeaderboard("EndlessMode", "LEADERBOARD_ID_ENDLESS_MODE");
        /// <summary>
        /// The numbered identifiers run from 02 to 14 without gaps, since the endless mode
        /// leaderboard above uses a named identifier instead of 01.
        /// </summary>
        private static readonly UnifiedLeaderboard s_canonInD_JohannPachelbel = new UnifiedLeaderboard("CanonInD_JohannPachelbel", "LEADERBOARD_ID_02");
        private static readonly UnifiedLeaderboard s_auldLangSyne = new UnifiedLeaderboard("AuldLangSyne", "LEADERBOARD_ID_03");
        private static readonly UnifiedLeaderboard s_greenSleeves = new UnifiedLeaderboard("GreenSleeves", "LEADERBOARD_ID_04");
        private static readonly UnifiedLeaderboard s_minuetInG_JSBach = new UnifiedLeaderboard("MinuetInG_JSBach", "LEADERBOARD_ID_05");
        private static readonly UnifiedLeaderboard s_aTimeForUs_NinoRota = new UnifiedLeaderboard("ATimeForUs_NinoRota", "LEADERBOARD_ID_06");
        private static readonly UnifiedLeaderboard s_perfect_EdSheeran = new UnifiedLeaderboard("Perfect_EdSheeran", "LEADERBOARD_ID_07");
        private static readonly UnifiedLeaderboard s_emGiMa_MrSiro = new UnifiedLeaderboard("EmGiMa_MrSiro", "LEADERBOARD_ID_08");
        private static readonly UnifiedLeaderboard s_scaboroughFair = new UnifiedLeaderboard("ScaboroughFair", "LEADERBOARD_ID_09");
        private static readonly UnifiedLeaderboard s_songFromSecretGarden = new UnifiedLeaderboard("SongFromSecretGarden", "LEADERBOARD_ID_10");
        private static readonly UnifiedLeaderboard s_badRomance_LadyGaga = new UnifiedLeaderboard("BadRomance_LadyGaga", "LEADERBOARD_ID_11");
        private static readonly UnifiedLeaderboard s_rightHereWaitingForYou_RichardMax = new UnifiedLeaderboard("RightHereWaitingForYou_RichardMax", "LEADERBOARD_ID_12");
        private static readonly UnifiedLeaderboard s_twinkleTwinkleLittleStar_Advanced = new UnifiedLeaderboard("TwinkleTwinkleLittleStar_Advanced", "LEADERBOARD_ID_13");
        private static readonly UnifiedLeaderboard s_castleTnTheSky = new UnifiedLeaderboard("CastleTnTheSky", "LEADERBOARD_ID_14");

        /// <summary>
        /// Each getter returns the stored field with no lazy creation or null check, so repeated
        /// calls yield the identical object.
        /// </summary>
        public static UnifiedLeaderboard EndlessMode
        {
            get { return s_endlessMode; }
        }

        public static UnifiedLeaderboard CanonInD_JohannPachelbel
        {
            get { return s_canonInD_JohannPachelbel; }
        }

        public static UnifiedLeaderboard AuldLangSyne
        {
            get { return s_auldLangSyne; }
        }

        public static UnifiedLeaderboard GreenSleeves
        {
            get { return s_greenSleeves; }
        }

        public static UnifiedLeaderboard MinuetInG_JSBach
        {
            get { return s_minuetInG_JSBach; }
        }

        public static UnifiedLeaderboard ATimeForUs_NinoRota
        {
            get { return s_aTimeForUs_NinoRota; }
        }

        public static UnifiedLeaderboard Perfect_EdSheeran
        {
            get { return s_perfect_EdSheeran; }
        }

        public static UnifiedLeaderboard EmGiMa_MrSiro
        {
            get { return s_emGiMa_MrSiro; }
        }

        public static UnifiedLeaderboard ScaboroughFair
        {
            get { return s_scaboroughFair; }
        }

        public static UnifiedLeaderboard SongFromSecretGarden
        {
            get { return s_songFromSecretGarden; }
        }

        public static UnifiedLeaderboard BadRomance_LadyGaga
        {
            get { return s_badRomance_LadyGaga; }
        }

        public static UnifiedLeaderboard RightHereWaitingForYou_RichardMax
        {
            get { return s_rightHereWaitingForYou_RichardMax; }
        }

        public static UnifiedLeaderboard TwinkleTwinkleLittleStar_Advanced
        {
            get { return s_twinkleTwinkleLittleStar_Advanced; }
        }

        /// <summary>
        /// This is the last of the fourteen properties, and each one pairs with exactly one field
        /// above.
        /// </summary>
        public static UnifiedLeaderboard CastleTnTheSky
        {
            get { return s_castleTnTheSky; }
        }
    }
}
