/*
 * Rescales a GUITexture's pixel inset or a GUIText's pixel offset from a 640x480 layout to the
 * current resolution. Start stores the original inset or offset once. SwitchScreen then scales
 * those stored values at startup and again on each full-screen or default-screen event, so the
 * scaling does not compound.
 */
using UnityEngine;

public class FullScreenOffset : MonoBehaviour {
	public bool resizeTexture;
	public GUITexture texture;
	public GUIText text;
	private Vector2 menuResolution;
	private Rect rect;
	private Vector2 vec;

	private bool startOnce;
	// Use this for initialization
	void Start () {
		menuResolution = new Vector2(640, 480);
		FullScreenHandler fsHandler = GameObject.Find("FullScreenHandler").GetComponent(typeof(FullScreenHandler)) as FullScreenHandler;
		fsHandler.OnFullScreen += SwitchScreen;
		fsHandler.OnDefaultScreen += SwitchScreen;
		if(resizeTexture){
			rect = texture.pixelInset;
		}else{
			vec = text.pixelOffset;
		}
		SwitchScreen();
		
		startOnce = true;
	}
	
	void SwitchScreen () {
			// For a 1280x960 screen both ratios are 2, so an inset of (10, 20, 100, 50) becomes
			// (20, 40, 200, 100).
			Vector2 relative = new Vector2(
				FullScreenHandler.currentResolution.width/menuResolution.x,
				FullScreenHandler.currentResolution.height/menuResolution.y);
			
			if(resizeTexture){
				if(texture){
					Rect finalRect = new Rect(rect.x * relative.x, rect.y * relative.y,
						rect.width * relative.x, rect.height * relative.y);
					texture.pixelInset = finalRect;
				}
			}else{
				if(text){
					Vector2 finalVec = new Vector2(vec.x * relative.x, vec.y * relative.y);
					
					text.pixelOffset = finalVec;
				}
			}
	}
}
