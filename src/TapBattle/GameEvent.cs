/*
 * Event identified by a name string, with the constants below as the names in use, for example new
 * GameEvent(GameEvent.EVENT_GAMEOVER). Because the key is a plain string, a misspelled name will
 * equal none of these constants.
 */
namespace TapBattle {
    public struct GameEvent {
        public string EventName;

        public const string EVENT_GAMESTART = "GameStart";
        public const string EVENT_GAMERESTART = "GameRestart";
        public const string EVENT_GAMECONTINUE = "GameContinue";
        public const string EVENT_GAMEOVER = "GameOver";
        public const string EVENT_GAMECOMPLETE = "GameComplete";
        public const string EVENT_PLAYER_START_RUNNING = "PlayerStartRunning";
        public const string EVENT_DISABLE_CHALLENGE = "DisableChallenge";
        public const string EVENT_CHALLENGE_LB_UPDATED = "ChallengeLeaderboardUpdated";

        public GameEvent(string newName) {
            EventName = newName;
        }
    }
}
