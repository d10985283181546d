using UnityEngine;

/// <summary>
/// Static helpers that turn an aim offset into a court target and a target into a force vector. The
/// court references are static and hold zero until a Start has run.
/// </summary>
public class ShotScript : MonoBehaviour {

	public static float maxXOffset = 4.0f;
	public static float maxZOffset = 4.0f;
	
	//small miscelanieous
	private static Vector3	ballTarget;
	private static float	groundPosition;
	private static float	leftSidelinePosition;
	private static Vector3	netPosition;
	private static float	rightSidelinePosition;
	private static float	xForcePercent;
	private static float	zForcePercent;
	
	public static Vector3 CalculateForceToTarget (Vector3 ballPosition, Vector3 target)
	{			
		return CalculateForceToTarget(ballPosition, target, Vector3.zero, 1f);
	}
	
	
	//calculates x and z components of the force to pass ball through target
	public static Vector3 CalculateForceToTarget (Vector3 ballPosition, Vector3 target, Vector3 shootEffect, float shotStrength)
	{
		float speed, time, fall, velocity, totalXForce, totalZForce;
		float lateral = shootEffect.x;
		float distanceToNet = Mathf.Abs(ballPosition.z - netPosition.z);
		float targetToNet	= Mathf.Abs(ballPosition.z - target.z);
		
		// Height above ground is scaled by 1/10, so a ball 1.5 above ground gives 0.15.
		float heigth = (ballPosition.y - groundPosition)/10;
		
		{//Velocity calc
			float speedLow;			// velocidad mínima. Velocidad con que alcanza a cruzar con un globo en la línea de saque
			float speedHigh;		// velocidad máxima. Velocidad con que golpea una bola parada desde la línea de escape
			
			
			if (distanceToNet < 10f && heigth < 0.1f) //no lob shot (70%)
			{ // remate
				speedLow = 20f + distanceToNet*1.1f;  
				speedHigh = 30f + distanceToNet*1.1f;
			}
			else  //normal
			{ // rebotes, normal
				speedLow = 15f + distanceToNet*1.2f;  
				speedHigh = 21f + distanceToNet*1.3f;  
			}
			
			// These checks run in order: a target near the net overrides the smash or normal
			// speeds, and a height over 0.17 overrides both.
			if( Mathf.Abs(target.z - netPosition.z) < 3.5f) //el objetivo está muy cerca a la red
			{ // se devuelve a medio campo (2.15m)
				speedLow = 15f + distanceToNet * 3f; 
				speedHigh = 15f + distanceToNet * 3f;
			}
			
			if(heigth > 0.17f) //actualmente golpea desde el cielo este disparo
			{ // se devuelve a medio campo (2.15m)
				speedLow = 2f; 
				speedHigh = 4f;
			}
			
			
			//factor del tiempo que tarda la bola en caer			
			float V = 0.1f;
			// Mathf.Lerp clamps t, so the factor is 1.3 at height 0.02 or less and 0.8 at 0.12 or
			// more. Height 0.07 gives 1.05.
			float factor = Mathf.Lerp(1.3f,0.8f,(heigth-0.02f)/V);
			
			//ultima linea para ajustar la jugabilidad/dificultad
			speedLow *= factor;
			speedHigh *= factor;
			
			// shotStrength 0 gives speedHigh and 1 gives speedLow. The short overload passes 1.
			speed = Mathf.Lerp(speedHigh, speedLow,shotStrength); //interpola/determina la velocidad de acuerdo al fuerza del jugador			
			
		}
		
		{//Fall calc
			//Velocity
			float speedInit; // velocidad inicial para la función de caída en el tiempo. Velocidad con la que cae la bola 2.08 de altura después de lob en la mitad de la white area
			if(speed >= 0)
			{ //same as speedInit = (speed - 19.8f)/31
				// For speed 20 and height 0.1, the terms are 0.326 plus 0.318, and dividing by
				// 1.24 gives time 0.519.
				time = 2*((0 - speed)/-19.8f);
				time/=6.2f;
				speedInit = Mathf.Sqrt(2*(heigth/1.98f));
			}
			else
			{
				time = 0f;
				speedInit = 1.98f+speed/62;
				speedInit = Mathf.Sqrt(2*(heigth/speedInit/1f));
			}
			
			time += speedInit;
			
			time/=1.24f; //compensing ulterior division over other components of the x,z force, we need total x,y,z sum fall to 1
			
			if(heigth < 0.04f)
			{
				time*=1.1f;
			}

		}
		
		{//X,Z force	
			
			float deltaX;
			float deltaZ;
			
			deltaX = (target.x - ballPosition.x); //distancia actual indicada al lado derecho (+) o izquierdo (-)
			deltaZ = (target.z - ballPosition.z); //distancia actual en profundidad (+).
	
			// Side spin lowers the x force by 50 * lateral * time, so its push grows with flight
			// time.
			if (lateral != 0) //significa un efecto Lateral, derecha o izquierda
				totalXForce = 6.2f * deltaX / time - 50f * lateral * time;
			else 
				totalXForce = 6.2f * deltaX / time; //ignore lateral effect, just shoot the ball at x speed (index 0 of disparo array)
			
			totalZForce = 6.2f*deltaZ/time;
		}
		
		// x and z are horizontal forces, and y is the vertical speed.
		Vector3 result = new Vector3(totalXForce, speed, totalZForce);
		return result;
	}
	
	//Basados en las ecuaciones de CalculateForceToTarget
	public static Vector3 CalculateLobForceToTarget (Vector3 ballPosition, Vector3 target,float curvature, float shotStrength)
	{
		float speed, time, fall, velocity, totalXForce, totalZForce, distanceToNet;
		{//Velocity calc
			float BallHeigth = (ballPosition.y - groundPosition)/10f;
			distanceToNet = Mathf.Abs(ballPosition.z - netPosition.z);
			
			float speedHighLim = 65f - distanceToNet;  //valor tope posible de la funcion
			float speedLowLim  = 75f - distanceToNet;
			
			// Lob speed runs from 75 minus the distance at strength 0 to 65 minus the distance at
			// strength 1. Distance 10 at strength 0.5 gives 60, and fall = 0.978.
			speed = Mathf.Lerp(speedLowLim, speedHighLim,shotStrength); //interpola/determina la velocidad de acuerdo a la fuerza
			
			
			BallHeigth = Mathf.Max(0f, BallHeigth);
			
			// The divisions below need fall to be non-zero. That holds only for a positive speed,
			// because speed 0 or below leaves fall at 0.
			if(speed >= 0)
			{ //same as speedInit = (speed - 19.8f)/31
				fall = 2*((0-speed)/-19.8f);
				fall/=6.2f;
				velocity = Mathf.Sqrt(2*(BallHeigth/1.98f));
			}
			else
			{
				fall = 0f;
				velocity = 1.98f+speed/62f;
				velocity = Mathf.Sqrt(2*(BallHeigth/velocity));
			}
			
		}
		
		{//X,Z force
			
			float deltaX;
			float deltaZ;
			
			deltaX = target.x - ballPosition.x; //distancia actual indicada al lado derecho (+) o izquierdo (-)
			deltaZ = target.z - ballPosition.z; //distancia actual en profundidad (+).

			// This expands to 6.2*deltaX/fall - 24.8*curvature, so curvature shifts the x force by
			// a fixed amount whatever the flight time.
			if (curvature != 0) //significa un efecto Lateral, derecha o izquierda
				totalXForce = 6.2f/fall * (deltaX - 4f * fall * curvature) - distanceToNet/6f;
			else 
				totalXForce = 6.2f*deltaX/fall - distanceToNet/6f;	//ignore lateral effect, just shoot the ball to target
			
			// Both horizontal components are reduced by distanceToNet/6.
			totalZForce = 6.2f*deltaZ/fall - distanceToNet/6f;
		}
		
		Vector3 result = new Vector3(totalXForce, speed, totalZForce);
		return result;
	}
	
	
	//Saque
	public static Vector3 CalculateServeForceToTarget (Vector3 ballPosition, Vector3 target)
	{
		return CalculateServeForceToTarget(ballPosition, target, 0, 1f);
	}
	
	//x = componente x
	//y = componente y
	//z = componente z
	public static Vector3 CalculateServeForceToTarget (Vector3 ballPosition, Vector3 target, float curvature, float shotStrength)
	{
		float speed, time, fall, velocity, totalXForce, totalZForce;
		
		{
			//Velocity
			float distanceToNet = Mathf.Abs(target.z - netPosition.z);
			float BallHeigth = (ballPosition.y - groundPosition)/10;
			
			float speedHighLim = 0;
			float speedLowLim  = 20f;
			
			if (distanceToNet<3)
				speed = speedLowLim;
			else
				speed = speedHighLim;
			
			
			BallHeigth = Mathf.Max(0, BallHeigth);
			
			
			if(speed >= 0)
			{ //same as time = (speed - 19.8f)/31
				fall = 2*((0-speed)/-19.8f);
				fall/=6.2f;
				velocity = Mathf.Sqrt(2*(BallHeigth/1.98f));
			
			}
			else
			{
				fall = 0;
				velocity = 1.98f + speed/62;
				velocity = Mathf.Sqrt(2*(BallHeigth/velocity));
			}
			
		}
		
		{//X,Z force
			
			float deltaX;
			float deltaZ;
			
			deltaX = target.x - ballPosition.x; //distancia actual indicada al lado derecho (+) o izquierdo (-)
			deltaZ = target.z - ballPosition.z; //distancia actual en profundidad (+).

			// With speed 0, fall is only the height term, so a serve struck at ground height
			// leaves fall at 0 for the divisions below. For speed 20 and height 0.25, 0.326 +
			// 0.502 = 0.828, and dividing by 1.24 gives 0.668.
			fall += velocity;
			
			if (speed>1)
				fall/=1.24f; //compensing ulterior division over other components of the x,z force, we need total x,y,z sum fall to 1
			
			if (curvature != 0) //significa un efecto Lateral, derecha o izquierda
				totalXForce = 6.2f/fall * (deltaX - 4f * fall * curvature);
			else 
				totalXForce = 6.2f*deltaX/fall;
			
			totalZForce = 6.2f*deltaZ/fall;

		}
		Vector3 result = new Vector3(totalXForce, speed, totalZForce);
		return result;
	}
	
	
	//=====these fuctions calculate the target of a serve======
	public static Vector3 CalculateServeTarget(float xOffset, float zOffset, Vector3 playerPosition)
	{
		// Both offsets under 0.3 count as no aim. A random diagonal target at 40-50% depth is then
		// chosen, on the x side opposite the server.
		if (Mathf.Abs(xOffset)<0.3f && Mathf.Abs(zOffset)<0.3f)
		{ //AI serve lob || crossshot
			zOffset = Random.Range(maxZOffset*0.4f, maxZOffset*0.5f); //40-50% depth
			if (playerPosition.x>netPosition.x)
				xOffset = Random.Range(maxXOffset*(-0.3f), maxXOffset*(-0.5f)); //diag left
			else
				xOffset = Random.Range(maxXOffset*0.3f, maxXOffset*0.5f);// //diag right
		}
		
		// InverseLerp maps the magnitude to 0..1, so xOffset 2 with a max of 4 gives 0.5. The sign
		// is used separately below.
		xForcePercent = 	Mathf.InverseLerp(0f, maxXOffset, Mathf.Abs(xOffset));
		zForcePercent = 	Mathf.InverseLerp(0f, maxZOffset, Mathf.Abs(zOffset));
		
		zForcePercent = Mathf.Clamp(zForcePercent, 0f, 1f); //console errors if 0 < zForcePercent < 1 not respected
		xForcePercent = Mathf.Clamp(xForcePercent, 0f, 1f);
		
		float decrease;
		float near;
		float far;
		float zTarget;
		float maxLeft;
		float maxRight;
		float xTarget;
		
			
			// A negative zOffset aims between 1.2 and 3 from the net. Otherwise the target lies
			// between 3.3 and 6.4.
			if ( zOffset < 0)
			{
				decrease = 3f;
				far = 1.2f;
			}
			else
			{
				decrease = 3.3f;
				far = 6.4f;
			}
			
			// The two sides swap which distance starts the Lerp. With a positive zOffset, percent
			// 0 lands 6.4 from the net on the bottom side but 3.3 on the top.
			if(playerPosition.z > netPosition.z) //bottom
			{
				near = (netPosition.z - far);
				far = (netPosition.z - decrease);
			}
			else //top
			{
				near = (netPosition.z + decrease);
				far = (netPosition.z + far);
			}
			
			if(playerPosition.x < netPosition.x)
			{
				// right side service
				maxLeft = netPosition.x - 0f;
				maxRight = rightSidelinePosition + 0.2f;
				
				// Aiming away from this service box pins the x target to the net's x.
				if (xOffset < -0.1f)
				{
					xForcePercent = 0f;
				}
			}
			else
			{ //left side
				maxLeft = netPosition.x + 0f;
				maxRight = leftSidelinePosition - 0.2f;
				if (xOffset > 0.1f)
					xForcePercent = 0f;
			}
			
			Vector3 result = new Vector3();
			// xOffset 2 of 4 lands halfway between the net's x and the sideline extended by 0.2.
			result.x = Mathf.Lerp(maxLeft, maxRight, xForcePercent);
			result.y = groundPosition;
			result.z = Mathf.Lerp(near, far, zForcePercent);
			
			return result;			
	}
	
//	maxXOffset = max lateral
//	maxZOffset = max profundidad
	public static Vector3 CalculateShootTarget (float xOffset, float zOffset, Vector3 playerPosition)
	{
		// Both offsets under 0.3 mean no aim. The target then gets a random 30-50% depth and an x
		// within ±10% of the max.
		if (Mathf.Abs(xOffset)<0.3f && Mathf.Abs(zOffset)<0.3f)
		{ //AI shootup random
			zOffset = Random.Range(maxZOffset*0.3f, maxZOffset*0.5f); //30-50% depth
			xOffset = Random.Range(maxXOffset*(-.1f), maxXOffset*0.1f);
		}
		
		xForcePercent = 	Mathf.InverseLerp(0f, maxXOffset, Mathf.Abs(xOffset));
		zForcePercent = 	Mathf.InverseLerp(0f, maxZOffset, Mathf.Abs(zOffset));
		
		zForcePercent = Mathf.Clamp(zForcePercent, 0f, 1f); //console errors if 0 < zForcePercent < 1 not respected
		xForcePercent = Mathf.Clamp(xForcePercent, 0f, 1f);
		
		// From the positive-z side, the Lerp starts at the deep end, so percent 1 lands nearest
		// the net. On the other side, percent 1 lands deepest.
		if(playerPosition.z>netPosition.z)
		{
			float decrease;
			float maxZ;
			if (zOffset < 0)
			{
				decrease = 3f;
				maxZ = 1.2f;
			}
			else
			{
				decrease = 4f;
				// The percent is already clamped to 1, so only an offset past maxZOffset reaches
				// the lob depth of 12 to 13 from the net.
				if (Mathf.Abs(zOffset) > maxZOffset)
					maxZ = 12f+Random.Range(0f,1f);  //lob
				else
					maxZ = 11.8f;					//no lob
			}
			
			float minMaxZ =( netPosition.z - maxZ); //for lob shot: b/q el ultimo navi x lob es a lo mas 12, en vez de los 15 originales
			float minMinZ = (netPosition.z - decrease);
			
			
			float maxLeft;
			float maxRight;
			// x starts at the player's x, moved 0.5 further once the percent passes 0.1. It ends
			// at the sideline offset by 0.1, or up to 1 past it when |xOffset| exceeds maxXOffset.
			if (xOffset < 0) 
			{
				if (xForcePercent > 0.1f)
					maxLeft	= playerPosition.x - 0.5f;
				else
					maxLeft = playerPosition.x;
				if (Mathf.Abs(xOffset) > maxXOffset)
				{
					maxRight = leftSidelinePosition - Random.Range(0f,1f); //lob
				}
				else
				{
					maxRight = leftSidelinePosition + 0.1f;
				}
			}
			else
			{
				if (xForcePercent > 0.1f)
					maxLeft = playerPosition.x + 0.5f;
				else
					maxLeft = playerPosition.x;
				if (Mathf.Abs(xOffset) > maxXOffset) //Valida que el x corresponda al valor parametro de la función
				{
					maxRight	= rightSidelinePosition + Random.Range(0f,1f); //lob
				}
				else
				{
					maxRight	= rightSidelinePosition - 0.1f;
				}
			}			
		
			Vector3 result = new Vector3();
			result.x = Mathf.Lerp(maxLeft, maxRight, xForcePercent);
			result.y = groundPosition;
			result.z = Mathf.Lerp(minMaxZ, minMinZ, zForcePercent);
	
			return result;
		}
		else
		{
			float decrease; //relacionado con el valor puntual de los offsets individuales
			float maxZ;		//similiar al anterior
			if (zOffset < 0)
			{
				decrease = 3f;
				maxZ = 1.2f;
			}
			else
			{
				decrease = 4f;
				if (Mathf.Abs(zOffset) > maxZOffset)
					maxZ = 12f + Random.Range(0f,1f);
				else
					maxZ = 11.8f;
			}
		
			float minMaxZ = netPosition.z + maxZ;
			float minMinZ = netPosition.z + decrease;
			
			float minLeft;
			float maxLeft;
			if (xOffset < 0)
			{ // left side
				if (xForcePercent > 0.1f)
					minLeft			= playerPosition.x - 0.5f;
				else
					minLeft 		= playerPosition.x;
				if (Mathf.Abs(xOffset) > maxXOffset) //Valida que el x corresponda al valor parametro de la función
				{
					maxLeft			= leftSidelinePosition - Random.Range(0f,1f); 
				}
				else
				{
					maxLeft 		= leftSidelinePosition + 0.1f;
				}
			}
			else
			{
				if (xForcePercent > 0.1f)
					minLeft			= playerPosition.x + 0.5f;
				else
					minLeft 		= playerPosition.x;
				if (Mathf.Abs(xOffset) > maxXOffset)
				{
					maxLeft			= rightSidelinePosition + Random.Range(0f,1f); //lob					
				}
				else
				{
					maxLeft = rightSidelinePosition - 0.1f;
				}
			}
			
			
			Vector3 result = new Vector3();
			result.x = Mathf.Lerp(minLeft, maxLeft, xForcePercent);
			result.y = groundPosition;
			result.z = Mathf.Lerp(minMinZ, minMaxZ, zForcePercent);
			
			return result;
			}
	}

	
	
	public static Vector3 GetBallTarget()
	{
		return ballTarget;
	}
	
	/// <summary>
	/// Court references come from scene objects found by name, so each named object must exist.
	/// Ground height is taken from the right sideline's y.
	/// </summary>
	void Start () {

		
		netPosition = GameObject.Find("NetPosition").transform.position;
		
		Vector3 temp = GameObject.Find("SideLineLeft").transform.position;
		leftSidelinePosition = temp.x;
		
		temp = GameObject.Find("SideLineRight").transform.position;
		rightSidelinePosition = temp.x;
		
		groundPosition = GameObject.Find("SideLineRight").transform.position.y;
	}
}
