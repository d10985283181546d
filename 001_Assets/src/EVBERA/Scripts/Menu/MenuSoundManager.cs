/*
 * Plays menu sound effects through static AudioSource references, so any code can call PlayClick
 * or PlaySound without holding an instance. Start calls Init, which fills those references, and
 * both play methods rely on Init having run first.
 */
using UnityEngine;

public class MenuSoundManager : MonoBehaviour {
	private static AudioSource SNDVelnefen;
	private static AudioSource SNDclick;
	private static AudioSource SNDSolbetec;
	private static AudioSource SNDEltator;
	private static AudioSource SNDBramedor;
	
	/// <summary>
	/// Looks up five scene objects by exact name and takes the AudioSource on each.
	/// </summary>
	static public void Init(){
		SNDclick = GameObject.Find("SNDClick").GetComponent(typeof(AudioSource)) as AudioSource;
		SNDVelnefen = GameObject.Find("SNDVelnefen").GetComponent(typeof(AudioSource)) as AudioSource;
		SNDEltator = GameObject.Find("SNDEltator").GetComponent(typeof(AudioSource)) as AudioSource;
		SNDSolbetec = GameObject.Find("SNDSolbetec").GetComponent(typeof(AudioSource)) as AudioSource;
		SNDBramedor = GameObject.Find("SNDBramedor").GetComponent(typeof(AudioSource)) as AudioSource;
	}
	
	static public void PlayClick(){
		SNDclick.Play();
	}
	
	static public void PlaySound(string whichSound){
		switch(whichSound){
			case "Velnefen":
				SNDVelnefen.Play();
				break;
			case "Eltator":
				SNDEltator.Play();
				break;
			case "Solbetec":
				SNDSolbetec.Play();
				break;
			case "Bramedor":
				SNDBramedor.Play();
				break;
			// A name that matches none of the four cases plays nothing.
			default:
				break;
		}
	}
	
	// Use this for initialization
	void Start () {
		Init();
	}

}
