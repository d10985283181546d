/*
 * Only switches the listener's volume: up when the global setting allows sound, down otherwise;
 * Init just enables.
 */
using UnityEngine;

public class SoundManagerTutorial : MonoBehaviour {
	
	static public void Init(){
		EnableSounds();
	}
	
	static public void EnableSounds(){
		AudioListener.volume = GameManager.globalSoundEnabled ? 1 : 0;
	}
	
	static public void DisableSounds(){
		AudioListener.volume = 0;
	}
}
