/*
 * Connects the game to CalreVo: Start parses the query string of Application.srcValue into
 * parameters, initializes Messenger with them and the keys, sets the branding path, logs the
 * Constants values and starts a game. Afterwards Update sends keep-alives, and StartGame, EndGame,
 * SetScore and SubmitScore forward to Game. Every step appends to a static log that GetDebugText
 * returns whole.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CalreVo;

/// <summary>
/// This script is an example of a CalreVo game connection.
/// </summary>
public class CalreVoConnection : MonoBehaviour
{
    /// <summary>
    /// Set true only at the end of Start; Update sends no keep-alive before then.
    /// </summary>
    private bool isReady;
    private float lastKeepAliveCall;

    /// <summary>
    /// Static, so the log keeps growing across instances and scene loads; nothing in this class
    /// clears it.
    /// </summary>
    private static string DebugTxt = "";

    private static string MD5Key = "YOUR_MD5_KEY";
    private static string BlowfishKey = "YOUR_BLOWFISH_KEY";
    private static string BrandingPath = "us/";

    /// <summary>
    /// Seconds of real time between keep-alive calls.
    /// </summary>
    private static int KeepAliveTime = 60;

    //------------------------------------------------------------------------
    void Start()
    {
        if (GameObject.Find("CalreVoBackend") == null) //keep this instance alive
            DontDestroyOnLoad(gameObject);

        //initialize calrevo functionality and create a new game
        Messenger.Initialize(Parameters(), MD5Key, BlowfishKey);
        Constants.SetBrandingPath(BrandingPath);

        DebugLine("--- BEGIN GAME PARAMETERS ---");
        DebugLine("SESSION ID: " + Constants.GetSessionId());
        DebugLine("SW1: " + Constants.GetQuitUrl());
        DebugLine("SW2: " + Constants.GetCopyright());
        DebugLine("SW3: " + Constants.GetPlayerId());
        DebugLine("SW4: " + Constants.GetScoreUrl());
        DebugLine("SW5: " + Constants.GetMultiplayUrl());
        DebugLine("SW6: " + Constants.GetUniqueId());
        DebugLine("SW9: " + Constants.GetBrandingPath());
        DebugLine("SWLIST: " + Constants.GetStingerPath());
        DebugLine("TRACKING PARAMS: load=" + Constants.GetSendLoad() + " play=" + Constants.GetSendPlay() + " over=" + Constants.GetSendGameover() + " quit=" + Constants.GetSendQuit() + " method=" + Constants.GetSendMethod());
        DebugLine("TRACKING URL: " + Constants.GetTrackingUrl());
        DebugLine("--- END GAME PARAMETERS ---");

        StartGame();

        isReady = true;

        // Starts the interval now, so the first keep-alive comes KeepAliveTime seconds after
        // Start.
        lastKeepAliveCall = Time.realtimeSinceStartup;
    }

    //------------------------------------------------------------------------
    void Update()
    {
        // realtimeSinceStartup ignores Time.timeScale; e.g. with the last call at 100.0, the next
        // fires on the first frame at or after 160.0.
        if (isReady && Time.realtimeSinceStartup - lastKeepAliveCall >= KeepAliveTime)
        {
            lastKeepAliveCall = Time.realtimeSinceStartup;
            Game.KeepAlive();
        }
    }


    //------------------------------------------------------------------------
    public void StartGame()
    {
        Game.NewGame();
        DebugLine("--- START GAME ---");
    }

    //------------------------------------------------------------------------
    public void EndGame()
    {
        Game.EndGame();
        DebugLine("--- END GAME ---");
    }

    //------------------------------------------------------------------------
    public void SetScore(double score)
    {
        Game.SetScore(score);
        DebugLine("---BEGIN SET SCORE---");
        // Reads the values back from Game after setting, so the log shows what Game now holds.
        DebugLine("CURRENT SCORE: " + Game.GetScore());
        DebugLine("HIGH SCORE: " + Game.GetHighScore());
        DebugLine("---END SET SCORE---");
    }

    //------------------------------------------------------------------------
    public void SubmitScore()
    {
        DebugLine("---BEGIN SUBMIT SCORE---");
        Game.SubmitScore();
        DebugLine("---END SUBMIT SCORE---");
    }

    public string GetDebugText()
    {
        return DebugTxt;
    }

    public bool IsReady()
    {
        return isReady;
    }



    //--------------------
    //-----HELPERS--------
    //--------------------
    Dictionary<string,string> Parameters()
    {
        Dictionary<string, string> Params = new Dictionary<string, string>();

        // IndexOf gives -1 when there is no '?', which becomes 0 and skips parsing; otherwise this
        // is the index just past the '?'.
        int questionMarkIndex = Application.srcValue.IndexOf('?') + 1;
        if (questionMarkIndex > 0)
        {
            // E.g. "game.unity3d?a=1&b=" splits into "a=1" and "b=".
            string[] variablePairs = Application.srcValue.Substring(questionMarkIndex).Split('&');
            if (variablePairs.Length > 0)
            {
                for (int i = 0; i < variablePairs.Length; i++)
                {
                    int delimeterIndex = variablePairs[i].IndexOf('=') + 1;
                    // Above 1 means the pair has an '=' that is not its first character; pairs
                    // with no '=' or an empty key are dropped.
                    if (delimeterIndex > 1)
                    {
                        string key = variablePairs[i].Substring(0, delimeterIndex - 1);
                        string value = "";
                        // For "b=" delimeterIndex equals the length, so the value stays empty.
                        if (delimeterIndex < variablePairs[i].Length)
                            value = variablePairs[i].Substring(delimeterIndex);
                        // A key repeated in the query makes Dictionary.Add throw
                        // ArgumentException.
                        Params.Add(key, value);
                    }

                }
            }
        }
        return Params;
    }

    private void DebugLine(string s)
    {
        DebugTxt += s + "\n";
    }
}
