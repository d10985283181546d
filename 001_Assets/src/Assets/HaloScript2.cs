/*
 * Draws a particle trail that the mouse steers away from a point under the player, for at most
 * maxTime seconds, and turns its path into a shot offset and curve. DrawHalo starts a stroke by
 * resetting the tracked extremes and raycasting the start point. While drawingHalo is set,
 * FixedUpdate calls Move, which shifts the emitter by mouse deltas and records path length and x/z
 * extremes with their times. Once the time runs out, EndDrawHalo stops emission, stores the offset
 * and derives the effect through CalculateCurvature, which callers read with GetShootEffect and
 * GetCurvature. Start must run before DrawHalo, because it finds Player1, the emitter and the tint
 * material.
 */
using UnityEngine;
using System.Collections;

public class HaloScript2 : MonoBehaviour
{
		public Color blueColor;
		float curvature = 0;
		/// <summary>
		/// Total distance travelled along the stroke, added up step by step in Move.
		/// </summary>
		float curveLength = 0;
		public Color darkGreenColor;
		public bool drawingHalo = false;
		Vector3 drawOffset;
		ParticleEmitter emitter;
		Vector3 endPosition = new Vector3 ();
		float endTime;
		int haloLength = 0;
		/// <summary>
		/// Stroke duration in seconds, measured from initTime.
		/// </summary>
		float maxTime = 0.3f;
		Vector3 initPosition;
		float initTime;
		public Color lightGreenColor;
		float lineLength = 0;
		GameObject marker;
		Material particlematerial;
		GameObject player;
		public Color redColor;
		Vector3 shootEffect;
		float xmax;
		float xmaxTime;
		float xmin;
		float xminTime;
		float zmax;
		float zmaxTime;
		float zmin;
		float zminTime;

		Vector3 CalculateCurvature ()
		{
				Vector3 finalEffect = Vector3.zero;
				float deltaz = Mathf.Abs (zmax - zmin);
				float deltax = Mathf.Abs (xmax - xmin);
				lineLength = drawOffset.magnitude;
		
				// Compares path length with the straight distance: a path of 3 over a line of 2
				// gives 3/2.01 - 1 ≈ 0.49. The 0.01 keeps an empty line from dividing by zero.
				float xCurv = curveLength / (lineLength + 0.01f) - 1;
				float zCurv = 0;

				float zoffset = 0.5f;
				float zmaxOffset = 3;
		
				// Z curvature is set only when the stroke spans more than 0.5 in z and less than 2
				// in x. If zmax is 3 from the start and deltaz is 2, InverseLerp gives
				// (2-0.5)/(3-0.5) = 0.6.
				if ((deltaz > zoffset) && (deltax < 2)) {
						zmaxOffset = Mathf.Abs (zmax - initPosition.z);
						if (zmaxOffset < 1.5f)
							zCurv = 0;
						else {
							endPosition.z = zmax;
							zCurv = Mathf.InverseLerp (zoffset, zmaxOffset, deltaz);
						}
				} 

				// Adds the start point to the x extent with time 0, so it counts as the earliest
				// extreme.
				if (initPosition.x > xmax) {
						xmax = initPosition.x;
						xmaxTime = 0;
				}

				if (initPosition.x < xmin) {
						xmin = initPosition.x;
						xminTime = 0;
				}

				// The sign depends on which x extreme was reached last. These two cases make xCurv
				// negative, and otherwise it stays positive.
				if ((xminTime > xmaxTime) && (xmax != initPosition.x) && (xmin != initPosition.x))
						xCurv *= -1;

				if ((xminTime < xmaxTime) && (xmin == initPosition.x))
						xCurv *= -1;
		

				if (curveLength < 0.1f)
						xCurv = 0;

				// Magnitudes under 0.3, or an x spread under 1, count as no curve. The result is
				// kept within ±1.2.
				if (!(Mathf.Abs (xCurv) >= 0.3f) || deltax < 1)
						xCurv = 0;

				xCurv = Mathf.Clamp(xCurv,-1.2f,1.2f);
				finalEffect.x = xCurv;
				finalEffect.z = zCurv;
		
				return finalEffect;
		}

		public void ChangeColorTo (Color newcolor)
		{
				particlematerial.SetColor ("_TintColor", newcolor);
		}

		public void ChangeColorWithAccuracy (float shotAccuracy)
		{
			// An accuracy of exactly 0.8 still gets the regular colour.
			if(shotAccuracy < 0)
				ChangeToBadShotColor();
			else if( shotAccuracy > 0.8f)
				ChangeToGoodShotColor();
			else
				ChangeToRegularShotColor();
		}
		
		public void ChangeToBadShotColor ()
		{
			ChangeColorTo(redColor);
		}

		public void ChangeToGoodShotColor ()
		{
			ChangeColorTo(lightGreenColor);
		}
	
		public void ChangeToLateColor ()
		{
			ChangeColorTo(blueColor);
		}

		public void ChangeToRegularShotColor ()
		{
			ChangeColorTo(darkGreenColor);
		}

		public void DrawHalo ()
		{
				ChangeColorTo (darkGreenColor);
				emitter.ClearParticles ();
		
				curveLength = 0;
				// The ±100 sentinels let the first Move sample replace each extreme.
				xmin = 100;
				xmax = -100;
		
				zmin = 100;
				zmax = -100;

				drawingHalo = true;

				initPosition = GetDrawInitPosition (Layers.halo);
				transform.position = initPosition;
				initTime = Time.time;
		}

		public Vector3 EndDrawHalo ()
		{
				// Outside a stroke this only returns the last drawOffset, so repeated calls from
				// FixedUpdate after the timeout change nothing.
				if (drawingHalo) {
						emitter.emit = false;
			
						drawOffset = new Vector3();
						drawingHalo = false;
						endPosition = transform.position;
						drawOffset = endPosition - initPosition;
			
						shootEffect = CalculateCurvature ();
			

						drawOffset = endPosition - initPosition;
						curvature = shootEffect.x;
			
				}
				return drawOffset;
		}

		void FixedUpdate ()
		{
				if (Time.time - initTime > maxTime)
					drawOffset = EndDrawHalo ();
		
				if (drawingHalo) {
						emitter.emit = true;
						Move ();
				}
		}

		public Vector3 GetCurrentOffset ()
		{
				return transform.position - initPosition;
		}

		public float GetCurvature ()
		{
				return curvature;
		}

		Vector3 GetDrawInitPosition (int layer)
		{
				// Nudges the player position by 0.5 in x and 0.1 in z, then casts from the main
				// camera through it onto the given layer only. If nothing is hit, it returns the
				// origin.
				Vector3 point = player.transform.position;
				point.x += 0.5f;
				point.z += 0.1f;
				Vector3 markerDirection = point - Camera.main.transform.position;
		
				Ray newMarkerRay = new Ray (Camera.main.transform.position, markerDirection);
		
				RaycastHit markerHit;
		
				ArrayList layerList = new ArrayList ();
				layerList.Add (layer);
		
				int mask = Layers.CreateInclusiveMask (layerList);
		
				if (Physics.Raycast (newMarkerRay, out markerHit, Mathf.Infinity, mask)) {
		
						return markerHit.point;
				}
		
				Vector3 noHit = new Vector3 (0, 0, 0);
				return noHit; 
		} 

		public Vector3 GetShootEffect ()
		{
				return shootEffect;
		}

		Vector3 MarkerToSurface (int layer)
		{ 
				Vector3 markerDirection = marker.transform.position - Camera.main.transform.position;
		
				Ray newMarkerRay = new Ray (Camera.main.transform.position, markerDirection);
		
				RaycastHit markerHit;
		
				ArrayList layerList = new ArrayList ();
				layerList.Add (layer);
		
				int mask = Layers.CreateInclusiveMask (layerList);
		
				if (Physics.Raycast (newMarkerRay, out markerHit, Mathf.Infinity, mask)) {
						return markerHit.point;
				}
		
				Vector3 noHit = new Vector3 (0, 0, 0);
				return noHit; 
		} 

		void Move ()
		{ 
				Vector3 endpos = transform.position;
				Vector3 actualLine = endpos - initPosition;
		
				// Mouse gain drops from 0.5 toward 0.1 as the stroke lengthens. Once the line
				// reaches ShotScript.maxXOffset, haloxSpeed is 0.1.
				float zfactor = Mathf.InverseLerp (0, ShotScript.maxXOffset, actualLine.magnitude);
				float xfactor = Mathf.InverseLerp (0, ShotScript.maxZOffset, actualLine.magnitude);

				float xSpeed = 0.5f;
				float zSpeed = 0.1f;

				float haloxSpeed = Mathf.Lerp (xSpeed, zSpeed, zfactor);
				float haloySpeed = Mathf.Lerp (xSpeed, zSpeed, xfactor);
		
				// The halo follows the mouse only at time scales of exactly 0.75 or 0.25, and at
				// 0.25 the deltas are tripled.
				if (Time.timeScale == 0.75f) {
						endpos.x += HumanController.MouseDeltaX * haloxSpeed;
						endpos.z += HumanController.MouseDeltaY * haloySpeed;
				}
				if (Time.timeScale == 0.25f) {
						endpos.x += HumanController.MouseDeltaX * haloxSpeed * 3;
						endpos.z += HumanController.MouseDeltaY * haloySpeed * 3;
				}
		
				float minErrorAllowed = 0.03f;
				float realError = Vector3.Distance (endpos, transform.position);
		
				transform.position = endpos;
		
		
				curveLength += realError;

				// Steps shorter than 0.03 pause emission, so a still mouse leaves no trail.
				if (realError < minErrorAllowed)
						emitter.emit = false;
				else
						emitter.emit = true;

				if (transform.position.x < xmin) {
						xmin = transform.position.x;
						xminTime = Time.time;
				}

				if (transform.position.x > xmax) {
						xmax = transform.position.x;
						xmaxTime = Time.time;
				}
		
				if (transform.position.z < zmin) {
						zmin = transform.position.z;
						zminTime = Time.time;
				}

				if (transform.position.z > zmax) {
						zmax = transform.position.z;
						zmin = transform.position.z;
						zmaxTime = Time.time;
				}
		
		
		
		
				Vector3 line = transform.position - initPosition;
				float speed = (realError / Time.deltaTime);
				float maxSpeed = 100;
				int minHaloLength = 200;
				int maxHaloLength = 800;
				// Speed is in units per second. Lerp clamps, so 50 gives 500 particles and
				// anything over 100 gives 800.
				haloLength = (int)Mathf.Lerp (minHaloLength, maxHaloLength, speed / maxSpeed);
		
				emitter.minEmission = haloLength;
				emitter.maxEmission = haloLength;
		}

		void Start ()
		{
			marker = GameObject.Find ("Marker");
			player = GameObject.Find ("Player1");
			emitter = GetComponent<ParticleEmitter>();

			ParticleRenderer particlerenderer = GetComponent(typeof(ParticleRenderer)) as ParticleRenderer;
			particlematerial = particlerenderer.materials[0];

			// Ends any stroke state at startup so that emission starts switched off.
			EndDrawHalo ();
		}
}
