/*
 * Shows both chosen players' textures and names, reports how much of level 1 has streamed, and
 * sends "EnterMatch" to messagee on a left click once level 1 can load and the start delay has
 * passed. Typed keys build a rolling buffer, and a matching ending sends "PlayWithUmpire" instead.
 */
using UnityEngine;
 
public class VersusPlayer : MonoBehaviour
{
	public float EndTime ;
    public int DelaySeconds=1;

    public GUITexture playerOne;
	public GUITexture playerTwo;
	public GUIText loadingPercentage;
	public GUIText playerOneName;
	public GUIText playerTwoName;
	public Texture[] materials;
	
    private GameObject menuHandlerObject;
	public GUITexture instructions;
	private GUITexture material;
    public GameObject messagee;
	private string enteredString = "";
	private int maxStringLength = 10;

	
    void OnEnable()
    {
	loadingPercentage.text="";
		// Real time is used, so the delay (one second by default) counts the same whatever the
		// time scale.
		EndTime = Time.realtimeSinceStartup + DelaySeconds;
		
		MenuEventHandler menuHandler = GameObject.Find("EventHandler").GetComponent(typeof(MenuEventHandler)) as MenuEventHandler;
		
		// Index 5 keeps the inspector texture; the others are one-based, so 2 uses materials[1].
		if(menuHandler.selectedPlayer != 5)
			playerOne.texture = materials[menuHandler.selectedPlayer-1];

		playerTwo.texture = materials[menuHandler.opponentPlayer-1];
		playerOneName.text=(menuHandler.playerName);
		playerTwoName.text=(menuHandler.playerNames[menuHandler.opponentPlayer-1]);
    }
		
		
    void Update(){
	float streamProgress = Application.GetStreamProgressForLevel(1);
	if (streamProgress < 1.0f) {
	loadingPercentage.text="Loading: ";
    loadingPercentage.text +=  (streamProgress*100).ToString();
	loadingPercentage.text += "%";
	}else loadingPercentage.text= "Click to start";
	
	//This is to make the easter egg loading!.
	if (enteredString.EndsWith("melones")) {
		messagee.SendMessage("PlayWithUmpire");
		loadingPercentage.text= "yeaahhhhh!!!";
	}
	else {
		enteredString += Input.inputString;
        // Keeps only the last ten characters: a 12-character buffer drops its first two.
        if (enteredString.Length > maxStringLength)
            enteredString = enteredString.Substring(enteredString.Length - maxStringLength);
    }
		
		
    if (Input.GetMouseButtonDown(0)
	    && Application.CanStreamedLevelBeLoaded(1)
		&& Time.realtimeSinceStartup > EndTime)
        { 
		messagee.SendMessage("EnterMatch", this);
	}
	}
  }
