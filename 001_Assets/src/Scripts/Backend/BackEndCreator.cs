/*
 * Instantiates and renames the assigned backEnd and fullScreenHandler prefabs once per run; the
 * static created flag makes every later Awake, on any instance, skip this.
 */
using UnityEngine;

public class BackEndCreator : MonoBehaviour {
	
	public GameObject backEnd;
	public GameObject fullScreenHandler;	
	static bool created = false;
	void Awake()
	{
		if(!created)
		{
			if (backEnd) 
			{
				GameObject backEndInstance = Instantiate(backEnd) as GameObject;
				backEndInstance.name = "CalreVoBackEnd";
			}
			if(fullScreenHandler)
			{
				GameObject FullScreenInstance = Instantiate(fullScreenHandler) as GameObject;
				FullScreenInstance.name = "FullScreenHandler";
			}
			created = true;
		}
	}
}
