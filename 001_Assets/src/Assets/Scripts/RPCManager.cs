/*
 * Mirrors a two-player match over Unity's legacy networking between the local Player1 and the
 * remote-controlled Player2. Start subscribes to Player1's shot, serve and prepare events, which
 * are sent to other peers. Positions are reflected through the NetPosition point in the XZ plane,
 * while forces have X and Z negated and curvature is negated. Received RPCs place the ball and
 * drive Player2. Update throttles movement messages by frame count and distance, and each frame
 * moves Player2 toward the last received target. Nothing is sent while disconnected.
 */
using UnityEngine;

[RequireComponent (typeof (NetworkView))]
public class RPCManager : MonoBehaviour {
	
	private BallScript ball;
	private int counter;
	private Player humanPlayer;
	public  float minDistanceForUpdate = 0.1f;
	/// <summary>
	/// Last position sent by SendMovePlayer, used for the minimum-distance check.
	/// </summary>
	private Vector3 lastPos = Vector3.zero;
	/// <summary>
	/// Last target received through MovePlayer. Vector3.zero means none yet, so Update skips
	/// moving.
	/// </summary>
	private Vector3 playerPos = Vector3.zero;
	private Transform marker;
	private Transform marker2;
	private Transform netPos;
	private Player player;
	/// <summary>
	/// Number of frames between movement sends.
	/// </summary>
	public int UpdateRate = 15;
	
	[RPC]
	void BallShoot(Vector3 ballPos, Vector3 shootForce, float curvature){
		// The ball is moved to the sender's reflected position before the hit, so the shot starts
		// where it did remotely.
		ball.MoveTo (ballPos);
		player.HitBallMP(shootForce, curvature);
	}	
	
	[RPC]
	void BallSuperShoot(Vector3 ballPos, Vector3 shootForce, float curvature){
		ball.MoveTo (ballPos);
		player.PowerShot();
		player.HitBallMP(shootForce, curvature);
	}	
	
	private Vector3 InvertVectorXZ(Vector3 vect){
		// Negating X and Z turns a direction vector half a turn about the vertical axis, so
		// (1,2,3) becomes (-1,2,-3). Forces use this, while positions use ReflectVectorXZ.
		Vector3 result = new Vector3(-vect.x, vect.y, -vect.z);
		return result;
	}
	
	private Vector3 InvertVectorXZ(float x, float y, float z){
		Vector3 vect =  new Vector3(x, y, z);
		return InvertVectorXZ(vect);
	}
	
	[RPC]
	void MovePlayer(Vector3 targetPos){
		playerPos = targetPos;
		// Only X and Z follow the target; marker2 keeps its own height.
		Vector3 t = new Vector3(targetPos.x, marker2.position.y, targetPos.z);
		marker2.position = t;
	}
	
	public void onBallShoot(Vector3 hitForce, float curvature){	
		if (Network.peerType != NetworkPeerType.Disconnected)
			base.networkView.RPC("BallShoot", RPCMode.Others, new object[3]{ReflectVectorXZ(ball.transform.position), InvertVectorXZ(hitForce), -curvature});
	}

	
	public void onPrepareServe(){
		if (Network.peerType != NetworkPeerType.Disconnected)
			base.networkView.RPC("PrepareServe", RPCMode.Others, new object[1]{ReflectVectorXZ(humanPlayer.transform.position)});		
	}
	
	public void onPrepareShot(Vector3 target, bool isLobShot){
		// isLobShot travels as the string "T" or "F", and PrepareShot compares it against "T".
		if (Network.peerType != NetworkPeerType.Disconnected)
			base.networkView.RPC("PrepareShot", RPCMode.Others, new object[2]{ReflectVectorXZ(target), isLobShot?"T":"F"});		
	}
	
	public void onServe(Vector3 hitForce, float curvature){
		if (Network.peerType != NetworkPeerType.Disconnected){
			print ("Serving: " + string.Format("BallPos:{0}  Force:{1}  Curv:{2}",ball.transform.position.ToString(), hitForce.ToString(), curvature.ToString() ));
			base.networkView.RPC("Serve", RPCMode.Others, new object[3]{ReflectVectorXZ(ball.transform.position), InvertVectorXZ(hitForce), -curvature});
		}
	}

	public void onServeDefault(Vector3 hitForce, float curvature){
		if (Network.peerType != NetworkPeerType.Disconnected){
			print ("DefServing: " + string.Format("BallPos:{0}  Force:{1}  Curv:{2}",ball.transform.position.ToString(), hitForce.ToString(), curvature.ToString() ));
			// ServeDefault carries no curvature, so the receiver logs "0" in its place.
			base.networkView.RPC("ServeDefault", RPCMode.Others, new object[2]{ReflectVectorXZ(ball.transform.position), InvertVectorXZ(hitForce)});
		}
	}	
	
	public void onSuperBallShoot(Vector3 hitForce, float curvature){
		if (Network.peerType != NetworkPeerType.Disconnected)
			base.networkView.RPC("BallSuperShoot", RPCMode.Others, new object[3]{ReflectVectorXZ(ball.transform.position), InvertVectorXZ(hitForce), -curvature});
	}
	
	[RPC]
	void PrepareServe(Vector3 playerPos){
		player.transform.position = playerPos;
		player.PrepareServeMP();
	}
	

	
	[RPC]
	void PrepareShot(Vector3 target, string isLobShot){
		Debug.Log("Preparar: "+target.ToString());
		player.PrepareShot(isLobShot=="T");
		player.SetDefaultShootTarget(target);
	}
	
	private Vector3 ReflectVectorXZ(Vector3 vect){
		Vector3 result =  Vector3.zero;
		// Point reflection through the net position on X and Z. With the net at x=1, z=0, the
		// point (3,1,-5) becomes (-1,1,5).
		result.x = netPos.position.x + ( netPos.position.x - vect.x);
		result.y = vect.y;
		result.z = netPos.position.z + ( netPos.position.z - vect.z);
		return result;
	}
	
	private Vector3 ReflectVectorXZ(float x, float y, float z){
		Vector3 vect =  new Vector3(x, y, z);
		return ReflectVectorXZ(vect);
	}
	
	public void SendMovePlayer(Vector3 targetPos){
		if (Network.peerType != NetworkPeerType.Disconnected){
			// The first call compares against Vector3.zero, so any target farther than
			// minDistanceForUpdate from the origin is sent.
			if(Vector3.Distance(lastPos, targetPos) > minDistanceForUpdate){
				lastPos = targetPos;
				object[] objectArray1 = new object[1]{targetPos};
				((Component) this).networkView.RPC("MovePlayer", RPCMode.Others, objectArray1);				
			}
		}
	}
	
	[RPC]
	void Serve(Vector3 ballPos, Vector3 shootForce, float curvature){
		ball.MoveTo(ballPos);
		player.ReleaseServeMP(shootForce,curvature);
		print ("Serve: " + string.Format("BallPos:{0}  Force:{1}  Curv:{2}", ballPos.ToString() , shootForce.ToString() , curvature.ToString() ));
	}
	
	[RPC]
	void ServeDefault(Vector3 ballPos, Vector3 shootForce){
		ball.MoveTo(ballPos);
		player.SetDefaultServeMP(shootForce);
		print ("ServeDefault: " + string.Format("BallPos:{0}  Force:{1}  Curv:{2}", ballPos.ToString() , shootForce.ToString() , "0"));
	}
	
	// Use this for initialization
	void Start () {
		// Needs scene objects named Ball, Player2, Player1, Marker, Marker2 and NetPosition; if
		// one is missing, Find returns null and the GetComponent call throws.
		ball = (BallScript)GameObject.Find("Ball").GetComponent(typeof(BallScript));
		player = (Player)GameObject.Find("Player2").GetComponent(typeof(Player));
		humanPlayer = (Player)GameObject.Find("Player1").GetComponent(typeof(Player));		
		marker = (Transform)GameObject.Find("Marker").GetComponent(typeof(Transform));
		marker2 = (Transform)GameObject.Find("Marker2").GetComponent(typeof(Transform));
		netPos = (Transform)GameObject.Find("NetPosition").GetComponent(typeof(Transform));
	
		humanPlayer.BallShootDispatcher += new BallShootEventHandler(this.onBallShoot);
		humanPlayer.BallSuperShootDispatcher += new BallShootEventHandler(this.onSuperBallShoot);
		humanPlayer.PrepareShotDispatcher += new PrepareShotEventHandler(this.onPrepareShot);
		humanPlayer.PrepareServeDispatcher += new PrepareServeEventHandler(this.onPrepareServe);		
		humanPlayer.ServeDispatcher += new BallShootEventHandler(this.onServe);
		humanPlayer.ServeDefaultDispatcher += new BallShootEventHandler(this.onServeDefault);
	}
	
	// Update is called once per frame
	void Update () {
		if (Network.peerType != NetworkPeerType.Disconnected){
			// counter resets to 0 and is then incremented, so with UpdateRate 15 a send is
			// attempted every 15 frames.
			if (counter == UpdateRate) {
				if (player.CanMove())
					SendMovePlayer(ReflectVectorXZ(marker.transform.position.x, player.transform.position.y, marker.transform.position.z));
				counter = 0;
			}
			counter++;
			// Runs every frame, so Player2 keeps moving toward the latest received target between
			// sends.
			if(playerPos != Vector3.zero)
				player.Move(playerPos);
		}	
	}
}
