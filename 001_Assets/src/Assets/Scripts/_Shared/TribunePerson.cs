/*
 * Animates a spectator by swapping its renderer's texture. Celebrate starts a timed loop at a
 * random frame, and Update advances one frame per rendered frame until the time is up, then shows
 * the first texture.
 */
using UnityEngine;

public class TribunePerson : MonoBehaviour
{

    private bool Celebrating;
	private int frame;
	private Renderer materialPerson;
	private float TimeDelayed;
	public Texture[] materials;

	// Use this for initialization
	void Start(){
		materialPerson = gameObject.GetComponent("Renderer") as Renderer;

	}
	
	public void Celebrate(float timeCelebrating){
		Celebrating = true;
		// TimeDelayed is an absolute Time.time deadline.
		TimeDelayed = Time.time + timeCelebrating;
		
		// Random start
		frame = Random.Range(0,40);
	}
	
	// Update is called once per frame
	void Update() {
        // When the game is paused with timeScale 0, both the animation and the deadline check
        // stop.
        if (Time.timeScale > 0.0f && Celebrating) {
            if (Time.time > TimeDelayed) {
                frame = 0;

                materialPerson.material.mainTexture = materials[frame];

                Celebrating = false;
            }
            else {
                if (frame >= 40) { // reset to 0 if end
                    frame = 0;
                    UpdatePerson();
                }
                else { // Continue through cycle
                    UpdatePerson();
                }
            }
        }
	}
	
	void UpdatePerson() {
		// Frames 1 to 19 map to textures 0 to 3 through frame/5; frames 20 to 29, 30 to 39 and 40
		// map to 2, 1 and 0. So materials needs at least four entries; frame 35 gives 4 - 3 = 1.
		frame++;
		
		if (frame < 20) {
			materialPerson.material.mainTexture = materials[frame/5];	
		}
		else {
			materialPerson.material.mainTexture = materials[4 - (frame/10)];
		}
	}
}
