/*
 * Shrinks this object from maxScale to minScale as the Ball moves away from the Player, both found
 * by name in Start.
 */
using UnityEngine;

public class BallHalo : MonoBehaviour {
	
	public float maxDistance = 5;
	public float maxScale = 0.05f;
	public float minDistance = 1;
	public float minScale = 0.01f;
	
	private Transform ball;
	private Transform player;
	// Use this for initialization
	void Start () {
		player = GameObject.Find("Player").transform;
		ball = GameObject.Find("Ball").transform;
	}
	
	// Update is called once per frame
	void Update () {
		
		// E.g. a distance of 3 with the defaults gives (3-1)/(5-1)=0.5 and a scale of 0.03; Lerp
		// clamps, so any distance under 1 gives maxScale.
		float distPerc = (Vector3.Distance(player.position, ball.position) - minDistance) / (maxDistance - minDistance);
		
		float sizeDest = Mathf.Lerp(maxScale,minScale,distPerc);
		
		if (ball.position.x < player.position.x - 1)
			sizeDest = minScale;
		
		Vector3 newSize = new Vector3(sizeDest,sizeDest,sizeDest);
		transform.localScale = newSize;
	}
}
