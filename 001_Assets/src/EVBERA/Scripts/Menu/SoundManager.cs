/*
 * Plays the game's named sounds through a static table of AudioSources, found on objects named
 * "SND" plus the sound's name. Init rebuilds the table in each level, through EnableSounds, and
 * leaves out any name that has no such object. Every play goes through Audible, which gives
 * nothing while global or local sound is off or the name is unknown, so such calls stay silent.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	private static string[] soundNames = {"applause", "oh", "guau", "tension", "umpirenet", "out", "love", "fifhteen", "thirty", "forty",
		"advServer", "advReceiver", "all", "deuce", "win", "breath", "boo", "lose", "winTournament", "buttonOther", "buttonPlay",
		"steffi", "gabriela", "james", "andy", "Click"};
	private static Dictionary<string, AudioSource> sounds = new Dictionary<string, AudioSource>();
	private static bool soundsEnabled = true;
	
	static public void Init(){
		// Clearing first drops the previous level's sources, whose objects a level load may have
		// destroyed.
		sounds.Clear();
		foreach(string soundName in soundNames){
			GameObject soundObject = GameObject.Find("SND" + soundName);
			if(soundObject != null){
				sounds[soundName] = soundObject.GetComponent(typeof(AudioSource)) as AudioSource;
			}
		}
	}
	
	// the sounds of the level it is called in
	static public void EnableSounds(){
		Init();
		soundsEnabled = true;
		// Local sound is on again, but the listener stays muted while the global setting is off.
		AudioListener.volume = GameManager.globalSoundEnabled ? 1 : 0;
	}
	
	static public void DisableSounds(){
		soundsEnabled = false;
		AudioListener.volume = 0;
	}
	
	static public void PlayClick(){
		PlaySound("Click");
	}
	
	static public void PlaySound(string whichSound){
		PlaySound(whichSound, 1.0f);
	}
	
	// the sound of that name, unless the sounds are off
	static private AudioSource Audible(string whichSound){
		AudioSource sound;
		if(GameManager.globalSoundEnabled && soundsEnabled && sounds.TryGetValue(whichSound, out sound)){
			return sound;
		}
		return null;
	}
	
	static public void PlaySound(string whichSound, float volume){
		AudioSource sound = Audible(whichSound);
		if(sound != null){
			sound.volume = volume;
			sound.Play();
		}
	}
	
	static public void PlaySoundDelay(string whichSound, float delay){
		AudioSource sound = Audible(whichSound);
		if(sound != null){
			sound.volume = 1.0f;
			// The delay is given in samples at 44.1 kHz: 0.5 s becomes 22050.
			sound.Play((ulong)(delay * 44100));
		}
	}
	
	static public void PlayWinApplause(float seconds){
		PlaySound("applause");
	}
}
