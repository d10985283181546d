using UnityEngine;

public class TribunePerson : MonoBehaviour
{

    private bool Celebrating;
	private int i;
	private Renderer materialPerson;
	private float TimeDelayed;
	public Texture[] materials;

	// Use this for initialization
	void Start(){
		materialPerson = gameObject.GetComponent("Renderer") as Renderer;

	}
	
	public void Celebrate(float timeCelebrating){
		Celebrating = true;
		TimeDelayed = Time.time + timeCelebrating;
		
		// Random start
		i = UnityEngine.Random.Range(0,40);
	}
	
	// Update is called once per frame
	void Update() {
        if (Time.timeScale > 0.0f && Celebrating) {
            if (Time.time > TimeDelayed) {
                i = 0;

                materialPerson.material.mainTexture = materials[i];

                Celebrating = false;
            }
            else {
                if (i >= 40) { // reset to 0 if end
                    i = 0;
                    UpdatePerson();
                }
                else { // Continue through cycle
                    UpdatePerson();
                }
            }
        }
	}
	
	void UpdatePerson() {
		i++;
		
		if (i < 20) {
			materialPerson.material.mainTexture = materials[i/5];	
		}
		else {
			materialPerson.material.mainTexture = materials[4 - (i/10)];
		}
	}
}
