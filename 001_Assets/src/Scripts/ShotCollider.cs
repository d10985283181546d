using UnityEngine;

public class ShotCollider : MonoBehaviour {
	
	public int myShotType = 2; //Segun la nomenclatura, siendo 0 ninguno y 1(flat), 2(topspin) y 3(lob)  
	public GameObject playerObject;
	private Player player; //Lleva el nombre Player, ya que solo tiene script de Player


	void OnTriggerEnter(Collider other) {

		if (other.gameObject.name == "Ball") {
			player.SetCurrentShotType(myShotType);
		}


	}
	
	void OnTriggerExit(Collider other){
		if (other.gameObject.name == "Ball") {
			player.SetCurrentShotType(0);
		}
	}	
	
	void OnTriggerStay(Collider other) {
		if (other.gameObject.name == "Ball") {
			player.SetCurrentShotType(myShotType);
		}
	}


	void Start () {
		player = playerObject.GetComponent(typeof(Player)) as Player; //La línea dice buscar el componente player y dejarlo en type player
	}
	
	void Update () {
	
	}
}
