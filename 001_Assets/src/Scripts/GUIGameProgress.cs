/*
 * Shows tournament progress inside a frame with a side arrow. It draws the player's face and name,
 * a cup, and a column of the three opponents with their faces, names and court drawings. WipeIn
 * sets the opponent column to where the previous court left it and slides the menu in from the
 * right. When the slide ends, Building scrolls the column to the current court while the arrow
 * bounces, and 0.8 seconds after the scroll settles it sends triggeredEvent to menuManager.
 * WipeOut slides the menu off the left edge and then disables it.
 */
using UnityEngine;

public partial class GUIGameProgress : MonoBehaviour {
	
	private float animationSpeed;
	
	private float arrowAnimationSpeed;
	
	private float arrowMinXPosition;
	private float arrowOriginalXPosition;
	
	public Vector2 arrowPosition;
	private Rect arrowRect;
	public Texture backgroundFrame;
	public Texture backgroundImage;
	
	private bool buildMenu;
	
	private Rect buttonRect;
	
	public Vector2 continueButtonPosition;
	
	public GUIStyle continueButtonStyle;
	
	public Texture[] courtDrawings;
	
	public Texture cupTexture;
	
	private States currentState;
	private float currentWipeSpeed;
	
	public Rect labelRect;
	public GUIStyle labelStyle;
	public string labelText;
	
	public GameObject menuManager;
	private float menuOriginalXPosition;
	private Rect menuRect;
	public Vector2 menuResolution;
	private float normalWipeSpeed;
	
	private float[] opponentFacesEndY;
	
	public Rect opponentFacesRect;
	
	private float opponentFacesStartY;
	public Vector2 playerFacePosition;
	
	public Texture[] playerFaces;
	
	public Vector2 playerNamePosition;
	
	private Texture playerTexture;
	public Texture sideArrow;
	
	private float startWipeInSpeed;
	
	public string triggeredEvent;
	
	private void BuildMenu () {
		GUI.BeginGroup(menuRect);
			Rect finalRect0 = new Rect(0.0f, 0.0f, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
			GUI.DrawTexture(finalRect0, backgroundImage);
		
			Vector2 relative = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
		
			// Faces are indexed by selectedPlayer - 1, so selectedPlayer must be 1 to 4.
			playerTexture = playerFaces[GameManager.selectedPlayer - 1];
			Rect finalRect = new Rect(playerFacePosition.x * relative.x, playerFacePosition.y * relative.y, playerTexture.width * relative.x, playerTexture.height * relative.y);
			GUI.DrawTexture(finalRect, playerTexture);
		
			Rect finalRect2 = new Rect(playerNamePosition.x * relative.x, playerNamePosition.y * relative.y, 200.0f * relative.x, 30.0f * relative.y);
			GUI.Label(finalRect2, GameManager.playerName, labelStyle);
		
			// This nested group clips the opponent rows to opponentFacesRect. Its y is animated by
			// HandleBuilding to scroll the column.
			GUI.BeginGroup(opponentFacesRect);
				Rect finalRect3 = new Rect(30.0f * relative.x, 0.0f, cupTexture.width * relative.x, cupTexture.height * relative.y);
				GUI.DrawTexture(finalRect3, cupTexture);
				finalRect3 = new Rect(0.0f, cupTexture.height * relative.y, playerTexture.width * relative.x, playerTexture.height * relative.y);
				int courtCount = 2;
				// Goes through the faces from index 3 down to 0, skipping the player's own, so
				// three rows are drawn with courtDrawings[2], [1] and [0] in turn. For example,
				// selectedPlayer 2 skips index 1, so index 3 gets court 2, index 2 gets court 1
				// and index 0 gets court 0.
				for(int i = 3; i >= 0; i--){
					if(GameManager.selectedPlayer - 1 != i){
						playerTexture = playerFaces[i];
						GUI.DrawTexture(finalRect3, playerTexture);
						
						Rect nameRect = finalRect3;
						nameRect.x -= 5.0f * relative.x;
						nameRect.y += 57.0f * relative.y;
						GUI.Label(nameRect, GameManager.playerNames[i], labelStyle);
						
						Rect courtRect = finalRect3;
						courtRect.x += 170.0f * relative.x;
						courtRect.y += 40.0f * relative.y;
						courtRect.width = courtDrawings[courtCount].width;
						courtRect.height = courtDrawings[courtCount].height;
						GUI.DrawTexture(courtRect, courtDrawings[courtCount]);
						courtCount --;
						// Each row starts one face height below the one before it.
						finalRect3.y += playerTexture.height * relative.y;
					}
				}
			GUI.EndGroup();
		
			// The frame and the arrow are drawn after the content so they sit on top of it.
			Rect finalRect4 = new Rect(0.0f, -3 * relative.y, 640*relative.x, 486 * relative.y);
			GUI.DrawTexture(finalRect4, backgroundFrame);
			GUI.DrawTexture(arrowRect, sideArrow);
		GUI.EndGroup();
	}
	
	private void ContinuePressed () {
		// triggeredEvent is used as the message name, so it must name a method on menuManager's
		// object.
		menuManager.SendMessage(triggeredEvent);
	}
	
	private void Disable () {
		currentState = States.Disabled;
	}
	
	private void Enable () {
		// Goes straight to Building, which starts the scroll without a slide-in.
		currentState = States.Building;
	}
	
	private void HandleBuilding () {
		// opponentFacesEndY is indexed by currentCourt - 1, so courts 1 to 4 are expected; WipeIn
		// lowers any value above 4 to 4.
		if(Mathf.Abs(opponentFacesRect.y - opponentFacesEndY[GameManager.currentCourt-1]) > 1.0f){
			float endValue;
			// The Lerp target lies beyond the real end: 100 past it when moving up, 50 past it
			// when moving down. This keeps the approach from slowing to a crawl. Once within 1
			// pixel, the else branch snaps to the exact value.
			if(opponentFacesRect.y > opponentFacesEndY[GameManager.currentCourt-1]){
				endValue = opponentFacesEndY[GameManager.currentCourt-1] - 100.0f;
				animationSpeed = .5f;
			}else{
				endValue = opponentFacesEndY[GameManager.currentCourt-1] + 50.0f;
				animationSpeed = 1.0f;
			}
			opponentFacesRect.y = Mathf.Lerp(opponentFacesRect.y, endValue, animationSpeed * Time.deltaTime);
		}else{
			opponentFacesRect.y = opponentFacesEndY[GameManager.currentCourt-1];
			// Switching to Normal stops HandleBuilding, so ContinuePressed is scheduled only once.
			Invoke("ContinuePressed", .8f);
			currentState = States.Normal;
		}
		
		// The arrow moves back and forth between arrowMinXPosition and arrowOriginalXPosition,
		// reversing at each end, only while Building runs.
		arrowRect.x += arrowAnimationSpeed * Time.deltaTime;
		if(arrowRect.x > arrowOriginalXPosition){
			arrowRect.x = arrowOriginalXPosition;
			arrowAnimationSpeed *= -1.0f;
		}
		if(arrowRect.x < arrowMinXPosition){
			arrowRect.x = arrowMinXPosition;
			arrowAnimationSpeed *= -1.0f;
		}
	}
	
	private void HandleNormalState () {
	}
	
	private void HandleWipingIn () {
		
		Vector2 relative = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
		if(menuRect.x > menuOriginalXPosition){
			currentWipeSpeed *= 1.0f - Time.deltaTime *3.5f;
			if(currentWipeSpeed < 100.0f){
				currentWipeSpeed = 100.0f;
			}
			menuRect.x -= currentWipeSpeed * relative.x * Time.deltaTime;
		}else{
			menuRect.x = menuOriginalXPosition;
			// Ends in Building rather than Normal, so the opponent scroll starts right after the
			// slide.
			currentState = States.Building;
		}
	}
	
	private void HandleWipingOut () {
		if(menuRect.x > FullScreenHandler.currentResolution.width * -1){
			currentWipeSpeed *= 1.0f + Time.deltaTime * 8.0f;
			if(currentWipeSpeed < 100.0f){
				currentWipeSpeed = 100.0f;
			}
			menuRect.x -= currentWipeSpeed * Time.deltaTime;
		}else{
			// Once the menu is a full width past the left edge it becomes Disabled, and OnGUI
			// stops drawing it.
			currentState = States.Disabled;
		}
	}
	
	private void OnGUI () {
		if(currentState != States.Disabled){
			if(currentState == States.Normal){
			HandleNormalState();
			buildMenu = true;
		}
		if(buildMenu){
			BuildMenu();
		}
		}
		
	}
	
	private void SetLabel (string newLabel) {
		labelText = newLabel;	
	}
	
	private void Start () {
		Init();
		FullScreenHandler fsHandler = GameObject.Find("FullScreenHandler").GetComponent(typeof(FullScreenHandler)) as FullScreenHandler;
		fsHandler.OnFullScreen += SwitchToFullScreen;
		fsHandler.OnDefaultScreen += SwitchToDefaultScreen;
	}
	
	private void Update () {
		switch(currentState){
			case States.Building:
				HandleBuilding();
				buildMenu = true;
				break;
			
			case States.WipingIn:
				HandleWipingIn();
				buildMenu = true;
				break;
			
			case States.WipingOut:
				HandleWipingOut();
				buildMenu = true;
				break;
			
		}
	}
	
	private void WipeIn () {
		if(currentState != States.WipingIn){
			Vector2 relative = new Vector2(FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
			menuRect.x = FullScreenHandler.currentResolution.width;
			// The column starts at the previous court's end position, so Building scrolls from
			// there to the current court. For example, currentCourt 3 starts at
			// opponentFacesEndY[1] and scrolls to [2]. Court 1 starts at opponentFacesStartY.
			// Values above 4 are written back to GameManager.currentCourt as 4.
			if(GameManager.currentCourt > 1){
				if(GameManager.currentCourt > 4){
					GameManager.currentCourt = 4;
				}
				opponentFacesRect.y = opponentFacesEndY[GameManager.currentCourt-2];
			}else{
				opponentFacesRect.y = opponentFacesStartY;
			}
			currentState = States.WipingIn;
			currentWipeSpeed = startWipeInSpeed * relative.x;
		}
	}
	
	private void WipeInDelay (float delay) {
		// Invoke looks up WipeIn by name, so the delay breaks if that method is renamed.
		Invoke("WipeIn", delay);
	}
	
	private void WipeOut () {
		if(currentState != States.WipingOut){
			currentWipeSpeed = normalWipeSpeed;
			currentState = States.WipingOut;
		}
	}
	
	private enum States {
		None,
		Building,
		WipingIn,
		WipingOut,
		Normal,
		Disabled
	}
}
