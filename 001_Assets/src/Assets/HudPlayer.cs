/*
 * Drives one player's HUD: portrait, name, serving-ball icon, games-won markers and the max-power
 * bar. The Change methods set a texture or text directly, and PlayerGames toggles the game
 * markers. Update shows the ball icon whenever Serving is set and, while powerMax is set, pulses
 * the bar's colour.
 */
using UnityEngine;

public class HudPlayer : MonoBehaviour
{
		public float alphaBounce = 0;
		public GUITexture ballServing;
		public Color colorBegin;
		float alphaSpeed = 10.0f;
		public Color colorEnd;
		public GUITexture[] games;
		Renderer materialPerson;
		public GUITexture maxBar;
		public GUIText playerName;
		public int playerNumber;
		public Texture[] players;
		public GUITexture playerSelected;
		public bool powerMax = false;
		public bool Serving = false;
		float TimeDelayed;

		public void ChangePlayer (int index)
		{
				// The index is 1-based, so 1 selects players[0].
				playerSelected.texture = players [index - 1];
		}

		public void ChangePlayerName (string newName)
		{
				playerName.text = newName;
		}

		/// <summary>
		/// A positive index only turns markers on, for example 2 enables games[0] and games[1].
		/// Only zero or a negative index turns all three off.
		/// </summary>
		public void PlayerGames (int index)
		{
				if (index > 0) {
						games [0].enabled = true;
						if (index > 1) {
								games [1].enabled = true;
								if (index > 2) {
										games [2].enabled = true;
								}
						}
				} else {
						games [0].enabled = false;
						games [1].enabled = false;
						games [2].enabled = false;
				}
		}

		void Update ()
		{
				if (Serving)
						ballServing.enabled = true;
				else
						ballServing.enabled = false;
		
				if (powerMax) {
						maxBar.enabled = true;
						// At alphaSpeed 10, alphaBounce goes from 0 to 1 in 0.1 s. It is clamped
						// at each end and the direction reverses, giving a 0.2 s cycle.
						alphaBounce += alphaSpeed * Time.deltaTime;
						if (alphaBounce > 1) {
								alphaBounce = 1;
								alphaSpeed *= -1;
						}
						if (alphaBounce < 0) {
								alphaBounce = 0;
								alphaSpeed *= -1;
						}

						// An alphaBounce of 0 gives colorEnd and 1 gives colorBegin.
						maxBar.color = Color.Lerp (colorEnd, colorBegin, alphaBounce);
				} else
						maxBar.enabled = false;
		}
}
