/*
 * Keeps static per-session game state (current and best score, games played, resets, player count,
 * cheat flag, play time and extra score parameters) and reports lifecycle events through
 * Messenger. Messenger.Initialize calls Initialize, which creates the extra-parameter dictionary
 * and stamps the clock that GetTimer measures from, so it must run before AddScoreParam,
 * RemoveScoreParam or SubmitScore. NewGame marks a start time; EndGame, Restart and Quit add the
 * elapsed whole seconds to the play time. Quit hands the total to Messenger and then clears the
 * counters. SubmitScore builds a query string from the high score and session statistics and
 * passes it to Messenger.SubmitScore.
 */
using System;
using System.Collections.Generic;

namespace CalreVo{
    public class Game{
        private static bool __initialized = false;
        private static double __score = 0;
        private static double __highscore = 0;
        private static double __gamesPlayed;
        private static double __playTime;
        private static double __playStart;
        private static double __gameResets;
        private static double __numPlayers;
    
        /// <summary>
        /// When true, lower scores count as better when SetScore updates the high score.
        /// </summary>
        private static bool _scoreReversed;
        /// <summary>
        /// -1 means no leaderboard is set; while it holds -1, SubmitScore and Messenger leave the
        /// level out.
        /// </summary>
        private static double __leaderboardId = -1;
        /// <summary>
        /// Set by CatchCheat and cleared by NewGame and Reset; SubmitScore sends sf=0 while it is
        /// set and sf=1 otherwise.
        /// </summary>
        private static bool __cheated;
    
        private static Dictionary< string, string > __scoreExtraParams;
    
        private static DateTime __startTime;
    
        internal static void  Initialize()
        {
            // The guard makes repeated calls do nothing, so the counters and the clock origin are
            // set only once.
            if (!__initialized) {
                __initialized = true;
                __scoreExtraParams = new Dictionary<string, string> ();
                __gamesPlayed = 0;
                __playTime = 0;
                __gameResets = 0;
                __numPlayers = 0;
                __cheated = false;
                __score = 0;
    
                __startTime = DateTime.Now;
            }
        }
        
        public static double  GetScore()
        {
            return __score;
        }
        
        public static void  SetScore(double score)
        {
            // A NaN score is ignored entirely, so both the current score and the high score stay
            // unchanged.
            if (!Double.IsNaN(score)) {
                __score = score;
                if (_scoreReversed) {
                    // With reversed scoring, a high score of 0 is treated as unset, so the first
                    // score always replaces it; e.g. SetScore(42) gives a high score of 42, then
                    // SetScore(30) gives 30, and SetScore(50) leaves it at 30.
                    if (__score < __highscore || __highscore == 0)
                        __highscore = __score;
                } else {
                    if (__score > __highscore)
                        __highscore = __score;
                }
            }
        }
        
        public static double  GetHighScore()
        {
            return __highscore;
        }
        
        public static void  SetScoreReversed(bool reversed) {
            _scoreReversed = reversed;
        }
        
        public static double  GetLeaderboardId() {
    		return __leaderboardId;
    	}

        public static void  SetLeaderboardId(double leaderboardId) {
            if (!Double.IsNaN (leaderboardId)) {
    			__leaderboardId = leaderboardId;
            }
    	}

        public static void  Quit(bool redirect)
        {
            // Milliseconds since the last start mark are rounded to whole seconds; e.g. 12,600 ms
            // adds 13 to the play time.
            double lastPlayTime = GetTimer();
            double timeAdjustement = lastPlayTime - __playStart;
            __playTime += Math.Round(timeAdjustement / 1000);
            Messenger.Quit(__playTime, redirect);
            // The counters are cleared only after Messenger.Quit has received the total.
            __playTime = 0;
            __gameResets = 0;
            __gamesPlayed = 0;
        }
        
        public static void  Quit()
        {
            Quit(false);
        }
        
        public static void  NewGame(double players)
        {
            __numPlayers = players;
            // Start mark that the next EndGame, Restart or Quit measures elapsed time from.
            __playStart = GetTimer();
            __gamesPlayed++;
            __gameResets = 0;
            __score = 0;
            __cheated = false;
            // skipCheck is true because Messenger.SendAction with false would call NewGame again
            // instead of sending the request.
            Messenger.SendAction("play", true);
        }
        
        public static void  NewGame()
        {
            NewGame(1);
        }
        
        public static void  EndGame()
        {
            double rn = GetTimer();	
            double timeAdjustement = rn - __playStart;
            __playTime += Math.Round(timeAdjustement / 1000);
            // Moving the mark forward keeps a later Restart or Quit from counting this interval a
            // second time.
            __playStart = rn;
            Messenger.SendAction ("over", true);
        }
        
        public static void  Restart()
        {
            double rn = GetTimer();	
            double timeAdjustement = rn - __playStart;
            __playTime += Math.Round(timeAdjustement / 1000);
            // Reuses the last player count; NewGame then bumps games played and zeroes score,
            // resets and the cheat flag.
            NewGame(__numPlayers);
        }
        
        public static void  SubmitScore()
        {
            DateTime now = DateTime.Now;
            // Month/day/year with no zero padding.
            string date = now.Month.ToString() + "/" + now.Day.ToString() + "/" + now.Year.ToString();
            int timeHours = now.Hour * 60 * 60;
            int timeMinutes = now.Minute * 60;
            // Seconds since local midnight; e.g. 14:05:09 gives 50400 + 300 + 9 = 50709.
            int totalTime = now.Second + timeMinutes + timeHours;
            
            int validGame = (__cheated ? 0 : 1);
            
            // The value sent as score is the high score, not the current score.
            string parameters = "gamename=" + Constants.GetUniqueId() + "&score=" + __highscore + "&pn=" + Constants.GetPlayerId() + "&sf=" + validGame;
            parameters = parameters + GetGameData() + "&ms=" + Constants.GetSystemSpeed() + "&mr=0&bd=0&pi=" + Constants.GetFlashVersion();
            parameters = parameters + "&ds=" + Constants.GetDownloadTime() + "&dt=" + date;
            parameters += "&ss=&sp=" + Constants.GetGameData();
            parameters = parameters + "&sn=" + Constants.GetMultiplayId() + "&tt=" + totalTime + "&vr=" + Constants.GetGameVersion() + "&gid=" + Constants.GetUniqueId();
            if (__leaderboardId != -1) 
                parameters += "&gamelevel=" + __leaderboardId;
            
            // Parameters added through AddScoreParam are appended last, after all fixed fields.
            foreach (string key in __scoreExtraParams.Keys) {
                parameters += "&" + key +"=" + __scoreExtraParams[key];
            }
            Messenger.SubmitScore(parameters);
        }
        
        public static void  Reset()
        {
            // Counts a reset and clears the cheat flag without touching the score or the play
            // time.
            __gameResets++;
            __cheated = false;
        }
        
        public static void  CatchCheat()
        {
            __cheated = true;
        }
        
        public static void AddScoreParam(string label, string value)
        {
            // A null or empty label or value is ignored; an existing label has its value
            // overwritten.
            if(!string.IsNullOrEmpty(label) && !string.IsNullOrEmpty(value))
            {
                __scoreExtraParams[label] = value;
            }
        }
        
        public static void RemoveScoreParam(string label)
        {
            // Removing a label that is not present has no effect; a null label makes
            // Dictionary.Remove throw ArgumentNullException.
            __scoreExtraParams.Remove(label);
        }

        public static void  KeepAlive()
        {
            Messenger.KeepAlive();
        }
        private static string  GetGameData()
        {
            // The fragment begins with & so it can be joined directly onto the sf field in
            // SubmitScore.
            return "&np=" + __numPlayers + "&ng=" + __gamesPlayed + "&nr=" + __gameResets + "&tp=" + __playTime;
        }
        private static double GetTimer(){
            return (DateTime.Now - __startTime).TotalMilliseconds;
        }

    }
}
