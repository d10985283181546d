/*
 * Shows the renderer while the power-shot flag from SetEffectActive is on, cycling its main
 * texture through materialsCollection at animSpeed textures per second, and hides it when the flag
 * is off.
 */
using UnityEngine;

public class RaquetEffect : MonoBehaviour
{
	public Texture[] materialsCollection;
				//local
	private float frame;
				//Components
	private Renderer materialEffect;
				//Status
	private bool PowerShot;
	private float TimeDelayed;
				//setting
	private float animSpeed = 30;
	

	public void SetEffectActive (bool isActive)
	{
		this.PowerShot = isActive;
	}

	private void Start ()
	{
		materialEffect = (Renderer)this.gameObject.GetComponent ("Renderer");
	}

	private void Update ()
	{
		if (PowerShot) {
			if (materialEffect) {
				materialEffect.enabled = true;
			}
			// Skipping while paused freezes the animation, and the length check keeps the indexing
			// below from failing on an empty array.
			if (Time.timeScale > 0 && materialsCollection.Length > 0) {
				UpdateEffect ();
			}

		} else {
			if (materialEffect) {
				materialEffect.enabled = false;
			}
		}
	}

	private void UpdateEffect ()
	{
		frame += Time.deltaTime * animSpeed;
		// Wraps to zero instead of subtracting the length.
		if (frame >= materialsCollection.Length) {
			frame = 0;
		}
		if (materialEffect) {
			materialEffect.material.mainTexture = materialsCollection [(int)frame];
		}
	}
}
