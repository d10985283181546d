/*
 * Shows a versus screen with two player portraits, their names and a loading or start message,
 * sliding in from the right and out to the left. Update sends each frame to the handler for
 * currentState. WipeIn places the panel past the right edge and slows it down until it settles,
 * then switches to Normal. WipeOut speeds it off the left edge. OnGUI draws in every state except
 * Disabled, and in Normal it first refreshes the message and collects typed input. Layout
 * positions are authored for menuResolution and scaled to FullScreenHandler's current resolution.
 */
using UnityEngine;
using System.Collections;

public partial class GUIVersusScreen : MonoBehaviour
{
		enum States { None = 0, Building = 1, WipingIn = 2, WipingOut = 3, Normal = 4, Disabled = 5}
		public Texture backgroundImage;
		/// <summary>
		/// Starting as Disabled means nothing is drawn until a wipe or another state change sets a
		/// different state.
		/// </summary>
		States currentState = GUIVersusScreen.States.Disabled;
	float currentWipeSpeed = 0.0f;
		string enteredString = "";
		int maxStringLength = 50;
		public GameObject menuManager;
		float menuOriginalXPosition = 0.0f;
		public Vector2 menuResolution = new Vector2 (1600, 900);
		/// <summary>
		/// The x of this rect is the panel's horizontal offset, which the wipe handlers move.
		/// </summary>
		Rect menuRect = new Rect(0, 0, 1600, 900);
		public Vector2 messagePosition;
		string messageString = "";
		float normalWipeSpeed = 1000.0f;
		/// <summary>
		/// Player indices are 1-based into playerTextures, so the defaults 1 and 3 use textures 0
		/// and 2.
		/// </summary>
		int player1 = 1;
		string player1Name = "Steffi";
		public Vector2 player1NamePosition = new Vector2(200,120);
		public Vector2 player1Position = new Vector2(0, 0);
		int player2 = 3;
  		string player2Name = "James";
		public Vector2 player2NamePosition = new Vector2(920, 120);
		public Vector2 player2Position = new Vector2(720, 0);
		public Texture[] playerTextures;
		public Texture[] playerTexturesFS;
		public GUIStyle screenButtonStyle;
		float startWipeInSpeed = 5000.0f;
		public GUIStyle textStyle;
		Texture[] currentTexture;
	
		void BuildMenu ()
		{
				GUI.BeginGroup (menuRect);
				Rect rect = new Rect (0, 0, FullScreenHandler.currentResolution.width, FullScreenHandler.currentResolution.height);
				GUI.DrawTexture (rect, backgroundImage);
		
				// For example, a 1920x1080 screen against the 1600x900 layout gives 1.2 on each
				// axis, so player2Position.x 720 is drawn at 864.
				Vector2 relativeResolution = new Vector2 (FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
		
				//Play Button
				if (GUI.Button (menuRect, "", screenButtonStyle)) {
					if(Application.CanStreamedLevelBeLoaded(1))
						menuManager.SendMessage("EnterMatch");
				}

				// An index of 0 or one larger than the array length throws out of range here.
				Texture tex1 = playerTextures [player1 - 1];
				rect = new Rect (player1Position.x * relativeResolution.x, player1Position.y * relativeResolution.y, tex1.width * relativeResolution.x, tex1.height * relativeResolution.y) ;
				GUI.DrawTexture (rect, tex1);
		
				Texture tex2 = playerTextures [player2 - 1];
				rect = new Rect (player2Position.x * relativeResolution.x, player2Position.y * relativeResolution.y, tex2.width * relativeResolution.x, tex2.height * relativeResolution.y) ;
				GUI.DrawTexture (rect, tex2);
		
				rect = new Rect (player1NamePosition.x * relativeResolution.x, player1NamePosition.y * relativeResolution.y, 200 * relativeResolution.x, 30 * relativeResolution.y);
				GUI.Label (rect, player1Name, textStyle);

				rect = new Rect (player2NamePosition.x * relativeResolution.x, player2NamePosition.y * relativeResolution.y, 200 * relativeResolution.x, 30 * relativeResolution.y);
				GUI.Label (rect, player2Name, textStyle);

				rect = new Rect (messagePosition.x * relativeResolution.x, messagePosition.y * relativeResolution.y, 200 * relativeResolution.x, 30 * relativeResolution.y);
				GUI.Label (rect, messageString, textStyle);

				GUI.EndGroup ();
		}

		void Disable ()
		{
				currentState = States.Disabled;
		}

		void Enable ()
		{
		}

		void HandleBuilding ()
		{

		}

		void HandleNormalState ()
		{
				float progress = Application.GetStreamProgressForLevel (1);

				if (progress < 1.0f) {
						messageString = "Loading: ";
						// Progress runs from 0 to 1, so 0.42 shows "Loading: 42%".
						messageString +=  (progress * 100).ToString();
						messageString += "%";
				} else {
						messageString = "Click to start";
				}


				//Umpire bypass!
				if(enteredString.EndsWith("melones") || enteredString.EndsWith("mmeelloonneess"))
				{
						menuManager.SendMessage("PlayWithUmpire");
						messageString = "yeaahhhhh!!!";
				}
				else
				{
					// OnGUI can run several times per frame for layout and repaint, and each run
					// appends that frame's typed characters again. Keys can therefore be doubled,
					// which the doubled suffix above also accepts.
					enteredString += Input.inputString;

					if (enteredString.Length > maxStringLength)
						enteredString = enteredString.Substring(enteredString.Length - maxStringLength);
				}

		}

		void HandleWipingIn ()
		{
				Vector2 relativeResolution = new Vector2 (FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
		
				if (menuRect.x > menuOriginalXPosition) {
						//Slow down the wiping
						currentWipeSpeed = currentWipeSpeed * (1 - (Time.deltaTime * 3.5f));
						if (currentWipeSpeed < 100)
								currentWipeSpeed = 100;

						menuRect.x -= currentWipeSpeed * relativeResolution.x * Time.deltaTime;
				} else {
						// Snapping to the original x removes any overshoot from the last step.
						menuRect.x = menuOriginalXPosition;
						currentState = States.Normal;
				}
		}

		void HandleWipingOut ()
		{
				// Movement stops once the panel is a full screen width off the left edge, but the
				// state stays WipingOut.
				if (menuRect.x > FullScreenHandler.currentResolution.width * -1) {
						//Accelerate the wiping
						currentWipeSpeed = currentWipeSpeed * (1 + Time.deltaTime * 8);
						
						menuRect.x -= currentWipeSpeed * Time.deltaTime;
				}
		}

		void OnGUI ()
		{
				if (currentState != States.Disabled) {
						// The message is updated before BuildMenu draws, so the label shows this
						// call's progress.
						if (currentState == States.Normal)
							HandleNormalState ();
						BuildMenu ();
				}
		}

		void SetPlayer (ArrayList args)
		{
				print ("setplayer " + Time.time);
				// The args must be int, string, int, string in that order, or the casts throw
				// InvalidCastException.
				player1 = (int) args [0];
				player1Name = (string) args [1];
				player2 = (int) args [2];
				player2Name = (string) args [3];
		} 
		
		//Use this for initialization
		void Start ()
		{
			Init ();
			// Requires a GameObject named "FullScreenHandler" carrying that component, or this
			// line throws a null reference.
			FullScreenHandler script = GameObject.Find ("FullScreenHandler").GetComponent (typeof(FullScreenHandler)) as FullScreenHandler;
			script.OnFullScreen += SwitchToFullScreen;
			script.OnDefaultScreen += SwitchToDefaultScreen;
		}
	
		void Update ()
		{
				// Normal and Disabled do no per-frame work here; Normal's work happens in OnGUI.
				switch (currentState) {
						case States.Building:
								HandleBuilding ();
								break;
						case States.WipingIn:
								HandleWipingIn ();
								break;
						case States.WipingOut:
								HandleWipingOut ();
								break;
				}
		}

		void WipeIn ()
		{
				// The guard keeps repeated calls during a wipe-in from restarting it.
				if (currentState != States.WipingIn) {
						Vector2 relativeResolution = new Vector2 (FullScreenHandler.currentResolution.width / menuResolution.x, FullScreenHandler.currentResolution.height / menuResolution.y);
						menuRect.x = FullScreenHandler.currentResolution.width;

						currentState = States.WipingIn;
						// The start speed is scaled by width, so 5000 becomes 6000 on a 1920-wide
						// screen.
						currentWipeSpeed = startWipeInSpeed * relativeResolution.x;
				}
		}

		void WipeInDelay (float delay)
		{
				// Invoke calls WipeIn by name after delay seconds.
				Invoke ("WipeIn", delay);
		}
	
		void WipeOut ()
		{
				if (currentState != States.WipingOut) {
						currentWipeSpeed = normalWipeSpeed;
						currentState = States.WipingOut;
				}
		}
}
