/*
 * Downloads a top-ten table in Start and builds it in Update. While the request runs, a status
 * line is re-created every frame; once the request completes, the response is split into rows of
 * name and score, and two hidden text objects are made for each row. The rows stay hidden until
 * the table has been built and FinishedTransition has been called; then up to ten rows are shown
 * and the component disables itself. PostScore is a separate static call that sends one name and
 * one score as URL query parameters, after passing each through XTea with the shared key.
 */
using UnityEngine;

public class TopTen : MonoBehaviour
{
    public string HighScoresURL = "http://scores.example/tennis/HighScores.ashx";
    public GameObject TextPrefab;
    public GameObject BackgroundPrefab;

    bool downloaded;
    GameObject background;
    WWW www;

    GameObject errMsg;

    /// <summary>
    /// Positions of the text objects on the normalised screen plane used by legacy GUIText; row i
    /// sits at yOffset - spacing * i, so row 9 is at about 0.254.
    /// </summary>
    float xOffsetScore = 0.7035288f;
    float xOffsetPlayer = 0.3700413f;
    float yOffset = 0.7488221f;
    float spacing = 0.055f;

    bool createdScores = false;
    public static string CryptographicKey = "YOUR_CRYPTOGRAPHIC_KEY";
    public static string PostScoreURL = "http://scores.example/tennis/PostScore.ashx";

    GameObject[] scores;
    GameObject[] players;

    bool finishedTransition = false;

    /// <summary>
    /// Re-applies the row layout to the first len rows; len must not exceed the length of either
    /// array.
    /// </summary>
    void CorrectTextPositions(int len) {
        for (int i = 0; i < len; i++) {
            Vector3 newPosPlayer = new Vector3(xOffsetPlayer, yOffset - (spacing * i), 10);
            players[i].transform.position = newPosPlayer;	

            Vector3 newPosScore = new Vector3(xOffsetScore, yOffset - (spacing * i), 10);
            scores[i].transform.position = newPosScore;
        }

    }

    /// <summary>
    /// Sets the flag that, together with createdScores, lets Update reveal the rows.
    /// </summary>
    void FinishedTransition() {
        finishedTransition = true;
    }

    public static void PostScore(string name, int score) {
        try {
            XTea enc = new XTea();

            // Light encryption to the server. Just slightly better than plaintext
            string encryptedName = WWW.EscapeURL(enc.EncryptString(name, CryptographicKey));
            string encryptedScore = WWW.EscapeURL(enc.EncryptString(score.ToString(), CryptographicKey));

            // Parameter a carries the name and b the score; escaping keeps the encrypted text
            // valid inside the query string.
            string url = PostScoreURL + "?a=" + encryptedName + "&b=" + encryptedScore;
            // The request is started and not waited on, so the call returns at once.
            WWW post = new WWW(url);

            if (post.error != null) {
            }
        }
        catch {
        }
    }


    void PrintErrMsg(string param) {
        // Only one message object exists at a time, because the previous one is destroyed before
        // the new one is made.
        if (errMsg != null)
            Destroy(errMsg);

        Vector3 heightPos = new Vector3(0, 0, 0);
        errMsg = Instantiate(TextPrefab, heightPos, Quaternion.identity) as GameObject;
        errMsg.transform.parent = transform;
        // Integer division applies: on an 801-pixel-wide screen this is 400 - 50 = 350 pixels.
        errMsg.guiText.pixelOffset = new Vector2(Screen.width / 2 - 50, 20);
        errMsg.name = "errMsg";

        errMsg.guiText.text = param;
    }

    void Start() {
        PrintErrMsg("Downloading Scores...");

        www = new WWW(HighScoresURL);

        // Both arrays are filled together, so checking players also covers scores; on a first
        // Start they are null and nothing is destroyed.
        if (players != null) {
            foreach (GameObject go in scores) {
                Destroy(go);
            }

            foreach (GameObject go in players) {
                Destroy(go);
            }
        }

        createdScores = false;
    }

    void Update() {
        // While waiting, the message object is destroyed and re-created every frame.
        if (!www.isDone) {
            PrintErrMsg("Downloading Scores...");
        }
        else {

            // The reveal runs at the top of a later frame than the one that creates the rows,
            // because createdScores is only set further down.
            if (createdScores && finishedTransition) {
                PrintErrMsg("");
                for (int i = 0; i < 10 && i < players.Length; i++) {

                    // Only show if an element exists
                    if (players[i] != null)
                        players[i].active = true;

                    if (scores[i] != null)
                        scores[i].active = true;
                }

                // Disabling stops later Update calls; the code below still runs once more in this
                // frame.
                enabled = false;
            }

            // Display the downloaded *CLEARTEXT* result
            print(www.data);

            if (www.error == null) {
                // Rows are separated by '|', and the trailing separator is trimmed first:
                // "Ann;120|Bob;90|" gives two rows.
                string[] splits = www.data.TrimEnd('|').Split('|');

                if (createdScores) {
                    // Until the reveal, rows that are already built are only re-laid out each
                    // frame.
                    CorrectTextPositions(splits.Length);
                }
                else {
                    players = new GameObject[splits.Length];
                    scores = new GameObject[splits.Length];

                    for (int i = 0; i < splits.Length; i++) {
                        print(splits[i]);

                        string rowName = "player" + (i + 1).ToString();

                        string[] fields = splits[i].Split(';');

                        // Player Name
                        string playerTxt = fields[0];

                        // Score
                        string pointTxt = fields.Length > 1 ? fields[1] : "";

                        // *** Player name ***

                        // Create a heightpos (since already set by parent)
                        Vector3 heightPosPlayer = new Vector3(1, 0, 0);
                        players[i] = Instantiate(TextPrefab, heightPosPlayer, Quaternion.identity) as GameObject;
                        players[i].transform.parent = transform;
                        players[i].guiText.pixelOffset = new Vector2(0, 0);

                        // Display sequential from top
                        Vector3 newPosPlayer = new Vector3(xOffsetPlayer, yOffset - (spacing * i), 10);
                        players[i].transform.position = newPosPlayer;

                        players[i].name = "name_" + rowName;
                        players[i].guiText.text = playerTxt;


                        // *** Player score ***

                        // Create a heightpos (since already set by parent)
                        Vector3 heightPosScore = new Vector3(1, 0, 0);
                        scores[i] = Instantiate(TextPrefab, heightPosScore, Quaternion.identity) as GameObject;
                        scores[i].transform.parent = transform;
                        scores[i].guiText.alignment = TextAlignment.Center;
                        scores[i].guiText.anchor = TextAnchor.UpperCenter;
                        scores[i].guiText.pixelOffset = new Vector2(0, 0);

                        // Display sequential from top
                        Vector3 newPosScore = new Vector3(xOffsetScore, yOffset - (spacing * i), 10);
                        scores[i].transform.position = newPosScore;

                        scores[i].name = "score_" + rowName;
                        scores[i].guiText.text = pointTxt;

                        // Rows start hidden and are shown by the reveal at the top of Update.
                        players[i].active = false;
                        scores[i].active = false;
                    }

                    createdScores = true;
                }
            }
            else {
                // This message is shown every frame while the error persists, since Update stays
                // enabled.
                PrintErrMsg("Could not contact server...");
            }


        }
    }
}
