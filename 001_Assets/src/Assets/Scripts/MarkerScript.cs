using UnityEngine;

/// <summary>
/// Marks the spot the player should go after hitting a ball
/// </summary>
public class MarkerScript : MonoBehaviour {
	
	// Constraints of the field for proper Bound Markers
	private float minXBound = -8.2f;
	private float maxXBound = 8.5f;
	private float minZBound = -3;
	private float maxZBound = 11;
	
	private float returnSpeed = .5f;
	
	public Transform player;
	
	private float groundPosition = -2.5f;

	private float maxDistanceToPlayer = 4.0f;

	/// <summary>
	/// Outputs true if the target position specified is within the marker boundaries for the marker.
	/// </summary>
	/// <param name="target">
	/// A <see cref="Vector3"/>
	/// The position you want to check.
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/>
	/// </returns>
	public bool IsWithinBounds(Vector3 target)
	{
		return (target.x <= maxXBound && target.x >= minXBound && target.z <= maxZBound && target.z >= minZBound);
	}
	
	public void Move(float deltax, float deltay)
	{
		Vector3 newTargetPosition = transform.position;
		Vector3 newPos = transform.position;
		Vector3 playerPosition = player.position;
		
		// Make sure to use ground height for distance
		playerPosition.y = groundPosition;
		
		// Use current position of the gizmo to check what distance the gizmo is to the player,
		// the farther its move the slower it goes
		float distanceToPlayer = Vector3.Distance(playerPosition, transform.position); 
		
		// Get the movement in speed based on the distance of the player to the gizmo
		float movementValue = Mathf.Lerp(1.0f, 0.2f, distanceToPlayer / maxDistanceToPlayer);

		// Calculate the position based on the deltax and y value
		newTargetPosition.x += deltax*movementValue;
		newTargetPosition.z += deltay*movementValue;
		
		// Shrink the movement until a single step is no longer than 1.5 units
		while(Vector3.Distance(newTargetPosition, transform.position) > 1.5f)
		{
			deltax*=.9f;
			deltay*=.9f;
			newTargetPosition = transform.position;
			newTargetPosition.x += deltax*movementValue;
			newTargetPosition.z += deltay*movementValue;
		}

		// Check to see if the movement is allowed, allow movement only if its inside bounds
		if(newTargetPosition.x < maxXBound && newTargetPosition.x > minXBound)
		{
			newPos.x = newTargetPosition.x;
		}
		if(newTargetPosition.z < maxZBound && newTargetPosition.z > minZBound)
		{
			newPos.z = newTargetPosition.z;
		}
		
		// Make sure the gizmo doesnt enter the air or go under the floor
		newPos.y = groundPosition;
		
		// Make the gizmo want to return to the player
		Vector3 returnVector = playerPosition- transform.position;
		
		newPos+=returnVector.normalized*returnSpeed*Time.deltaTime;
		
		
		// Only IF the new position is within bounds, move the marker, otherwise it stays in the previous
		// position.
		if(IsWithinBounds(newPos))
		{
			// Move marker to the new position
			transform.position = newPos;
		}
		
	}
	
	
	public void MoveTo(Vector3 newPos)
	{
		Vector3 newTarget = newPos;
		newTarget.y = transform.position.y;
		// Check if the position is within the new bound limits, if it is, move to it
		if(IsWithinBounds(newTarget))
		{
			// Move marker to the new position
			transform.position = newTarget;
		}
		
	}
	
	public void SetNewBounds(float minX, float maxX, float minZ, float maxZ)
	{
		minXBound = minX;
		maxXBound = maxX;
		minZBound = minZ;
		maxZBound = maxZ;
		// Check to see whether the current gizmo position is still inside the new bounds
		if(!IsWithinBounds(transform.position))
		{
			Vector3 newPosition = new Vector3(minXBound,groundPosition,minZBound);
			transform.position = newPosition;
		}
	}

	/// <summary>
	/// Just make the gizmo stand by the player
	/// </summary>
	void Start () {
		
		player = GameObject.Find("Player1").transform;
		Vector3 playerPosition = player.position;
		playerPosition.y = groundPosition;
		
		transform.position = playerPosition;
	}
	
	void Update () {
		
		
	}
}
