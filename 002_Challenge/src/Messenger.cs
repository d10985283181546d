/*
 * Sends session tracking requests and score submissions over HTTP. Initialize runs once: it
 * records the start time, passes its parameters and the elapsed seconds to Constants.Initialize,
 * calls Game.Initialize, stores both keys and sends the load event. SendAction, Load, KeepAlive
 * and Quit each build a query string with the action, game id, user id, session id, the
 * milliseconds since start (rn) and an MD5 hex digest of the action name, Constants.GetIdString(),
 * rn and the MD5 key, then fire a WWW request at the tracking URL. The send method decides whether
 * each request goes out, and every event except KeepAlive also checks its own Constants flag.
 * SubmitScore instead signs Game's score string, passes it through Blowfish.Encode and opens the
 * score URL in the browser.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Security.Cryptography;
using System.Globalization;
using UnityEngine;

namespace CalreVo{
    public class Messenger{
        private static bool __initialized = false;
        private static string __md5Key;
        private static string __blowfishKey;


        /// <summary>
        /// Counts KeepAlive requests; it is incremented there and nowhere else.
        /// </summary>
        private static double __timesExecuted;
        
        private static DateTime __startTime;
        
        public static void  Initialize(Dictionary<string, string> mainParameters, string md5, string blowfish, string gData, string gVersion){
            if (!__initialized) {
                __initialized = true;
                __startTime = DateTime.Now;
                // Seconds since the start time set on the line above, rounded, so normally 0.
                double time = Math.Round(GetTimer() / 1000.0);
                Constants.Initialize(mainParameters, gData, gVersion, time);
                
                Game.Initialize();
    
                __md5Key = md5;
                __blowfishKey = blowfish;
    
                // Load runs last, so Constants is already initialised and the MD5 key is stored
                // before the digest is computed.
                Load();
            }
        }
        
        public static void  Initialize(Dictionary< string, string > mainParameters, string md5, string blowfish)
        {
            // Defaults the game data to "none" and the version to "0.0.0".
            Initialize(mainParameters, md5, blowfish, "none", "0.0.0");
        }
        internal static void  SendAction(string action, bool skipCheck)
        {
            // The play and over events are dropped entirely when their Constants flag is off; any
            // other action passes this check.
            if ((action != "play" || Constants.GetSendPlay()) && (action != "over" || Constants.GetSendGameover())) 
            {
                // With skipCheck false, play and over go through Game first; e.g.
                // SendAction("over", false) calls Game.EndGame, which calls SendAction("over",
                // true), so Game's timers update before the request is built.
                if (!skipCheck) 
                {
                    if (action == "play") 	
                    {
                        Game.NewGame();	
                        return;
                    } else if (action == "over") 	
                    {
                        Game.EndGame();	
                        return;
                    }
                }
    
                string method = Constants.GetSendMethod();
                // Only GET sends a request; DISABLED returns, and any other value falls out of the
                // switch without sending.
                switch (method)
                {
                    case "DISABLED":
                            return;
                    case "GET":
                        double rn = GetTimer();
                        // rn goes into the digest and is also sent in plain as rn next to the
                        // digest value cr.
                        string preMD5 = action + Constants.GetIdString() + rn + __md5Key;
                        string md5 = MD5Hash(preMD5);
                        string parameters = "";
                        string leaderboardParam = "";
                        // The leaderboard id, when set, is joined directly onto the action value.
                        if (Game.GetLeaderboardId() != -1) {
                            leaderboardParam = Game.GetLeaderboardId().ToString();
                        }
                        parameters += "&action=" + action + leaderboardParam;
                        parameters += "&gameid=" + Constants.GetUniqueId();
                        parameters += "&userid=" + Constants.GetPlayerId();
                        parameters += "&sid=" + Constants.GetSessionId();
                        parameters += "&rn=" + rn;
                        parameters += "&cr=" + md5;
                        parameters += Constants.GetTrackingParams();
    
                        // Constructing WWW starts the request; the object is not kept, so no
                        // response is read.
                        new WWW(Constants.GetTrackingUrl() + parameters);
                        break;
                }
            }
        }
        

        private static void  Load()
        {
            if (Constants.GetSendLoad()) 
            {	
                string method = Constants.GetSendMethod();
                switch (method)
                {
                    case "DISABLED":
                            return;
                    case "GET":
                        double rn = GetTimer();
                        string preMD5 = "load" + Constants.GetIdString() + rn + __md5Key;
                        string md5 = MD5Hash(preMD5);
                        string parameters = "";
                        string leaderboardParam = "";
    					if (Game.GetLeaderboardId() != -1) {
    						leaderboardParam = Game.GetLeaderboardId().ToString();
    					}
                        parameters += "&action=load" + leaderboardParam;
                        parameters += "&gameid=" + Constants.GetUniqueId();
                        parameters += "&userid=" + Constants.GetPlayerId();
                        parameters += "&sid=" + Constants.GetSessionId();
                        // d1 carries the download time reported by Constants.
                        parameters += "&d1=" + Constants.GetDownloadTime();
                        parameters += "&rn=" + rn;
                        parameters += "&cr=" + md5;
    					parameters += Constants.GetTrackingParams();	
    
                        new WWW(Constants.GetTrackingUrl() + parameters); 
                        break;
                }
    
    		}
    	}
        
        internal static void  KeepAlive()
        {
            // Only DISABLED stops a keepalive; unlike the other events there is no per-event flag
            // and no GET switch, so any other send method still sends.
            if (Constants.GetSendMethod() == "DISABLED")  
            {
                return;
            }
            __timesExecuted++;
            
            double rn = GetTimer();
            string preMD5 = "keepalive" + Constants.GetIdString() + rn + __md5Key;
            string md5 = MD5Hash(preMD5);
            string parameters = "";
            string leaderboardParam = "";
    		if (Game.GetLeaderboardId() != -1) {
    			leaderboardParam = Game.GetLeaderboardId().ToString();
    		}
            parameters += "&action=keepalive";
            parameters += "&gameid=" + Constants.GetUniqueId();
            parameters += "&userid=" + Constants.GetPlayerId();
            parameters += "&sid=" + Constants.GetSessionId();
            parameters += "&d1=" + Constants.GetDownloadTime();
            parameters += "&rn=" + rn;
            parameters += "&cr=" + md5;
    		parameters += Constants.GetTrackingParams();
    
            new WWW(Constants.GetTrackingUrl() + parameters); 
        }
        
        internal static void  Quit(double time, bool redirect)
        {
            if (Constants.GetSendQuit()) 
            {
                string method = Constants.GetSendMethod();
                switch (method)
                {
                    case "DISABLED":
                            return;
                    case "GET":
                        double rn = GetTimer();
                        string preMD5 =  "quit" + Constants.GetIdString() + rn + __md5Key;
                        string md5 = MD5Hash(preMD5);
                        string parameters = "";
                        string leaderboardParam = "";
    					if (Game.GetLeaderboardId() != -1) {
    						leaderboardParam = Game.GetLeaderboardId().ToString();
    					}
                        parameters += "&action=quit" + leaderboardParam;
                        parameters += "&gameid=" + Constants.GetUniqueId();
                        parameters += "&userid=" + Constants.GetPlayerId();
                        parameters += "&sid=" + Constants.GetSessionId();
                        // d1 carries the play time in seconds from Game.Quit, or 0 from the
                        // parameterless overload.
                        parameters += "&d1=" + time;
                        parameters += "&rn=" + rn;
                        parameters += "&cr=" + md5;
    					parameters += Constants.GetTrackingParams();	
    
                        new WWW(Constants.GetTrackingUrl() + parameters);
                        break;
                }
                // DISABLED returns earlier, so the quit URL opens only when the quit flag is on
                // and the send method is not DISABLED.
                if (redirect)
                    Application.OpenURL(Constants.GetQuitUrl());
            }
        }
        internal static void Quit()
        {
            // Sends a quit event with time 0 and no redirect; SubmitScore uses this overload.
            Quit(0, false);
        }
        internal static void SubmitScore(string preMD5)
        {
            // The score URL is URL-decoded before use.
            string url = HttpUtility.UrlDecode(Constants.GetScoreUrl());
            // The digest covers the parameter string followed by the blowfish key; it is appended
            // as cr before Encode, so the output of Encode includes cr.
            string md5 = MD5Hash(preMD5 + __blowfishKey);
            String encryptedResult = new Blowfish(__blowfishKey).Encode(preMD5 + "&cr=" + md5);
            // Uses & if the URL already has a query string and ? if it does not.
            string concat = (url.IndexOf("?") != -1 ? "&" : "?");
            // The quit event is sent before the browser opens the score page with the URL-encoded
            // result as param.
            Quit();
            Application.OpenURL(url + concat + "param=" + HttpUtility.UrlEncode(encryptedResult));
        }
        private static double GetTimer(){
            return (DateTime.Now - __startTime).TotalMilliseconds;
        }
        private static string MD5Hash(string preMD5) 
    	{
            string result = "";
            // Hashes the UTF-8 bytes and writes each byte as two lowercase hex digits, giving a
            // 32-character string.
            byte[] hash = new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(preMD5));
            foreach (byte b in hash)
            {
                result += b.ToString("x2", CultureInfo.InvariantCulture);
            }
    		return result;
    	}
    }
}
