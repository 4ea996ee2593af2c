/*
 * Tracks one car's progress around a looped chain of waypoints and turns it into lap times, a
 * sortable progress number and a final time for the finish screen. MoveTargetWay is the entry
 * point each time the car passes a waypoint. It advances the expected waypoint, counts laps and
 * ends the race, and for computer cars it rebuilds the NavMesh path to the next waypoint. Update
 * then steers along that path, respawns fallen or stuck cars, and estimates a finish time for any
 * car still racing when the race is declared over. Start disables the component, so Update only
 * runs once it is enabled again.
 */
using UnityEngine;



public class AIkagnDrive : MonoBehaviour {
	
	public Transform[] waypoints;
	public bool mine;

	public float bestLap;
	public float[] lapTime;
	
	public bool finished;
	public bool lapFinished;
	
	public int position;
	
	public int lap;
	public float timing;
	
	public float totalTime;

	public int posUnix;
	
	public string nomeCar;
	
	public Texture iconTexture;
	public Texture[] pilotTextures;
	
	public GameObject[] renderMaterial;
	
	private GameObject weaponsObj;
	
	private int pc = 1, pp=1;
	private int oldWay ;
	private int waypointsLength;

	private GUIcamera guiCameraScript;
	private finishGUI finishGUIScript;
	private ShootControl shootScript;
	private CarControl carcontrol;
	
	private NavMeshPath path;
	
	private Animation[] animPiloti;
	
	private bool startLap;
	
	private Vector3 targetDir;
	private int lapNum;

	private int pr;
	
	private string totalTimeStr;
	private float distanceFromPrev;

	private float angle;
	
	private gameController gameControllerScript;
	
	private VideoRecording video;
	
	private bool achievementsFirstTime ;

	private health hlt;
	
	private float spawnTime;
	
	void Awake()
	{
		
		if(Application.loadedLevelName != "garege_ascensore"  && Application.loadedLevelName != "NetworkRoom" && Application.loadedLevelName != "_Loader")
		{
			// Starting at -1 makes the first crossing of the end line only arm lap timing, moving
			// lap to 0.
			lap = -1;
			
			Transform findPiloti = transform.Find("Pilots");
			
			
			animPiloti = new Animation[findPiloti.childCount];
			for(int i =0;i<findPiloti.childCount;i++)
			{
				animPiloti[i] = findPiloti.GetChild(i).animation;
			}
			
			
			Transform primo = GameObject.Find("Waypoints").transform;
			waypointsLength = primo.childCount;
			// Slot 0 holds the parent transform itself and slots 1..N hold children named way001,
			// way002 and so on, so 12 children give an array of 13.
			waypoints = new Transform[waypointsLength+1];
			waypoints[0] = primo;
				
			for(int i = 1;i<waypoints.Length;i++)
			{
				waypoints[i] = primo.Find("way"+i.ToString().PadLeft(3,'0'));
			}

			// The car starts expecting the last waypoint, so the first end-line crossing completes
			// the loop.
			pp=waypoints.Length-1;
			
			
			carcontrol = this.GetComponent<CarControl>();
			path = new NavMeshPath();
			
			gameControllerScript = GameObject.Find("zGameControl").GetComponent<gameController>();
			achievementsFirstTime = gameControllerScript.prefScript.GetBool("maverick");
				
			
			lapNum = gameControllerScript.lapNum;
			lapTime = new float[lapNum];
			
			
			weaponsObj = transform.Find("Weapons").gameObject;
			shootScript = this.GetComponent<ShootControl>();

			hlt = this.GetComponent<health>();
		}else{
			// In the garage and the lobbies the car only stands there: no Start, no Update.
			this.enabled = false;
		}
	}


	
	void Start () {
		finishGUIScript = GameObject.Find("GUI Camera").GetComponent<finishGUI>();
		
		if(mine)
		{
			guiCameraScript = GameObject.Find("GUI Camera").GetComponent<GUIcamera>();
			// oldWay remembers the last waypoint index passed and drives the wrong-way warning; pr
			// counts waypoints in descending order.
			oldWay = waypoints.Length-1;
			pr = waypointsLength - 1;
			
			if(renderMaterial.Length>1)
			{
				renderMaterial[0].renderer.material.mainTexture = pilotTextures[0];
				renderMaterial[1].renderer.material.mainTexture = pilotTextures[3];
			}else{
				renderMaterial[0].renderer.material.mainTexture = pilotTextures[0];
			}
			
			video = guiCameraScript.GetComponent<VideoRecording>();
		}else {
			
			
			if(gameControllerScript.lvlScelto!=3)
			{
				guiCameraScript = null;
			// Computer cars get their first path, an active weapon trigger and full throttle here,
			// except in level mode 3.
			rePatha();
			
			weaponsObj.collider.enabled = true;
			carcontrol.inputVert = 1;
			}
		}
		this.enabled = false;
	}
	
	void Update () {
		
		timing+= Time.deltaTime;
		
		// A car that falls to this height or below is put back on the track.
		if(transform.position.y <= -7)
		{
			goToLastWaypoint();
		}

		

		
		// Squared distance from the waypoint before the expected one; when pp is 1 this is slot 0,
		// the parent transform.
		distanceFromPrev = (transform.position - waypoints[pp-1].position).sqrMagnitude;

		
		// By precedence this means: a computer car in level mode 2, or a computer car in mode 3
		// that has finished.
		if(!mine && gameControllerScript.lvlScelto == 2 || !mine && gameControllerScript.lvlScelto == 3 && finished)
		{

			// Moves to the next path corner once last frame's target is within about 5.5 units
			// (squared distance below 30).
			if(targetDir.sqrMagnitude<30 && pc<path.corners.Length-1)
			{
				pc++;
			}

			// With no path to follow (fewer than two corners), the car aims straight at the expected waypoint.
			targetDir = (pc < path.corners.Length ? path.corners[pc] : waypoints[pp].position) - transform.position;
			// Signed angle in degrees against the world forward axis, negative when the target
			// lies to the left, fed straight in as steering input.
			angle = getAngle(targetDir);

			carcontrol.inputHorz = angle;

			if(gameControllerScript.start && gameControllerScript.lvlScelto != 3)
			{
				// Speed below about 1.4 units per second (squared below 2) for more than 3 seconds
				// in a row triggers a respawn; moving or respawning resets the timer.
				if((rigidbody.velocity - Vector3.zero).sqrMagnitude<2 && !hlt.respawning)
				{
					spawnTime+=Time.deltaTime;
					if(spawnTime>3)
					{
						spawnTime = 0;
						goToLastWaypoint();
					}
				}else{
					spawnTime = 0;
				}
			}

			
		}
		
		// Packs lap, expected waypoint and distance into one number for ranking: lap 2, pp 5 and a
		// squared distance of 12.34 give 205001234. The digits stay separate only while
		// distanceFromPrev*100 is below 1000000.
		posUnix = lap*100000000 + pp*1000000 + ((int)(distanceFromPrev*100));

		if(finishGUIScript.finito == true && finished == false && gameControllerScript.lvlScelto != 3)
		{
			totalTime+= timing;

			// Estimates time for the rest of the race: with 3 laps, lap 1, 13 waypoint slots and
			// pp 5, lapRest is 1 and wayRest is 13-5+13 = 21.
			int lapRest = lapNum - (lap + 1);
			int wayRest = waypoints.Length - pp + lapRest*waypoints.Length;

			if(wayRest == 1)
			{
				totalTime+= Random.Range(0.5f,1.5f);
			}else{
			
				// The per-waypoint time comes from the best lap (65 s over 13 slots gives 5 s, so
				// 21 slots add 105 s). With no lap done yet, the average time over the waypoints
				// passed so far is used.
				float totT = bestLap/waypoints.Length;

				if(totT == 0)
				{
					int wayNum = waypoints.Length*lapNum;
					int wDone = wayNum - wayRest;
					totT = totalTime/(wDone);
				}
				

				totalTime+=wayRest*totT;
				
				
			}
			
			totalTimeStr = FormatSeconds(totalTime);
			
			
			finishGUIScript.SetPosition(nomeCar,
			                            totalTimeStr,
			                            iconTexture.name,
			                            totalTime,
			                            false);
			
			finished = true;
		}
		
		

		
	}
	
	public void MoveTargetWay(string currentName, bool end)
	{
		
		
		
		int ind = 0;
		// An unknown name leaves ind at 0.
		for(int i = 0; i < waypoints.Length;i++)
		{
			if(waypoints[i].name == currentName)
			{
			ind = i;
				break;
			}
		}
		
		// Only the expected waypoint counts, so skipped or repeated waypoints do not advance
		// progress.
		if(pp == ind)
		{
			pp ++;
		}
		
		
		if(mine){
			

			
			// Unlocks the achievement once, when the end line is crossed after the car has passed
			// every waypoint in descending order.
			if(!achievementsFirstTime && end && pr == waypointsLength)
			{
				achievementsFirstTime = true;
				gameControllerScript.achievementsScript.NewAchievement("maverick");
			}

			
			if(pr == ind)
			{
				pr--;
				if(pr == 0)
				{
					pr = waypointsLength;
				}
			}
			
			// Warns when the index goes down. The step from the last waypoint to way001 is the
			// normal forward wrap and does not warn, while way001 back to the last waypoint does.
			if(ind < oldWay || ind == waypointsLength && oldWay == 1)
			{
				if( ind!= 1 && oldWay!=waypointsLength)
				{
					StartCoroutine(guiCameraScript.WarningWrongWay());
				}else if(ind == 1 && oldWay == 2) {
					StartCoroutine(guiCameraScript.WarningWrongWay());
				}else if(ind == waypointsLength-1 && oldWay == waypointsLength)
				{
					StartCoroutine(guiCameraScript.WarningWrongWay());
				}
				
				
			}
			if(oldWay!= ind)
			{
				oldWay = ind;
			}
			
			
			
			
		}
		
		// A lap is complete only when the end line is crossed after pp has moved past the last
		// waypoint.
		if(end && pp == waypoints.Length)
		{
			pp = 1;
			pr = waypointsLength - 1;
			
			if(startLap && !finished)
			{
				
				// lap is used as the index before it is incremented, so lapTime is filled from 0
				// to lapNum-1.
				lapTime[lap] = timing;
				totalTime+= timing;
				if(bestLap > timing || bestLap == 0)
				{
					bestLap = timing;
				}
				
				lap++;
				
				lapFinished = true;
				
				if(lap < lapNum)
				{
					timing = 0;
					
					if(lap == lapNum-1 && mine)
					{
						//video
						video.VideoStart();
					}
				} else{
				
					
					
					EndRace();
				}
			}else{
				startLap = true;
				lap++;
			}
			
			
			for(int i =0 ;i<animPiloti.Length;i++)
			{
				animPiloti[i].animation.Play("Jumping",PlayMode.StopAll);
			}
						
			
			
			
		}

		
		
		if(!mine)
		{
			
			// Computer cars aim at the new expected waypoint after every waypoint event.
			rePatha();
		}
		
		
		
	}
	
	[RPC]
	void SetUsername(string username)
	{
		nomeCar = username;
	}

	// Il primo arrivato fa partire il conto alla rovescia per gli altri giocatori
	[RPC]
	void NetSetPosition(string name, string time, string icon, float tempo, bool mine)
	{
		finishGUIScript.SetPosition(name, time, icon, tempo, mine);
		NetworkManager netManager = GameObject.Find("GameManager").GetComponent<NetworkManager>();
		if(netManager.finishTimer > 0)
			netManager.startFinishTimer = true;
	}

	public void EndRace(bool forced=false)
	{

		// By precedence this means: the player in mode 3, or any car in mode 2.
		if(mine && gameControllerScript.lvlScelto == 3 || gameControllerScript.lvlScelto == 2)
		{
			finished = true;
		}
		
		weaponsObj.SetActive(false);
		shootScript.enabled = false;
		
		
		totalTimeStr = FormatSeconds(totalTime);
		
		
		if(mine)
		{
			video.VideoStop();
			
			
			
			for(int i =0 ;i<animPiloti.Length;i++)
			{
				animPiloti[i].animation.wrapMode = WrapMode.Loop;
				animPiloti[i].animation.Play("Jumping");
			}
			

			if(gameControllerScript.lvlScelto == 3)
			{

				if(forced)
				{
					// A forced end shows a blank time to every peer, and the buffered call reaches
					// late joiners too.
					networkView.RPC("NetSetPosition",RPCMode.AllBuffered,
					                gameControllerScript.nomeUtente,
					                "--:--:---",
					                iconTexture.name,
					                totalTime,
					                true	);

				}else{
					networkView.RPC("NetSetPosition",RPCMode.AllBuffered,
					                gameControllerScript.nomeUtente,
					                totalTimeStr,
					                iconTexture.name,
					                totalTime,
					                true	);

				}
			}else{


				
				int pos = finishGUIScript.SetPosition(gameControllerScript.nomeUtente,
				                                      totalTimeStr,
				                                      iconTexture.name,
				                                      totalTime,
				                                      true);

				if(renderMaterial.Length>1)
				{	

					// SetPosition returns a placing; places 1 to 4 keep the first pilot textures,
					// and lower places switch to the others.
					if(pos-1 <= 3 )
					{

					renderMaterial[0].renderer.material.mainTexture = pilotTextures[0];
					renderMaterial[1].renderer.material.mainTexture = pilotTextures[3];

					}else{	
						
						renderMaterial[0].renderer.material.mainTexture = pilotTextures[2];
						renderMaterial[1].renderer.material.mainTexture = pilotTextures[5];

					}

				}else{
					
					if(pos - 1 <= 3 )
					{
					renderMaterial[0].renderer.material.mainTexture = pilotTextures[0];
					}else{
						renderMaterial[0].renderer.material.mainTexture = pilotTextures[2];
				
					}

					
				}
				
			}
			
	


			finishGUIScript.EndRaceGUI(true);
			finishGUIScript.enabled = true;
			// After the finish the player's car keeps driving under computer control.
			activateAutoPilot();
			
			
			
		}else{
			finishGUIScript.SetPosition(nomeCar,
			                            totalTimeStr,
			                            iconTexture.name,
			                            totalTime,
			                            false);
		}
	}
	
	

	
	private void rePatha()
	{
		path.ClearCorners();
		// Area mask 1; corner 0 is the car's own position, so following starts at corner 1.
		NavMesh.CalculatePath(transform.position,waypoints[pp].position,1,path);
		pc = 1;
	}
	
	private float getAngle(Vector3 targetDir)
	{
		return Vector3.Angle(targetDir, Vector3.forward)*Mathf.Sign(Vector3.Dot(Vector3.right, targetDir));
	}
	
	
	private void goToLastWaypoint()
	{

		
		int ind =  pp - 1;
		
		// Index 0 is the parent transform, so the loop wraps to the last real waypoint.
		if(ind == 0)
		{
			ind = waypointsLength;
		}

		transform.position = waypoints[ind].position;
		
		// Faces the expected waypoint so the car resumes in the racing direction.
		transform.LookAt(waypoints[pp].position);

		if(!mine)
		{
			rePatha();
		}

	}

	private void activateAutoPilot()
	{
		mine = false;
		carcontrol.inputHorz = 1;
		rePatha();
		
	}
	
	
	private string FormatSeconds(float elapsed)
	{
		// Example: 83.456 s gives 8345 hundredths, so 1 minute, 23 seconds and 4 tenths, formatted
		// as "1:23:4"; minutes are not padded.
		int hundredths = (int)(elapsed*100.0f);
    	int minutes = hundredths / 6000;
    	int seconds = (hundredths%6000)/100;
		string secT = string.Empty + seconds;
		if(seconds<10)
		{
			secT = "0" + secT;
		}
		int decine = (hundredths%100)/10;
    	return string.Empty + minutes + ":" + secT + ":" + decine;  
	}
	
	
	//DEBUG
	void DebugSpherePath()
	{
		// Puts a sphere at every corner of the current path.
		Debug.Log(path.corners.Length);
		for(int i =0 ;i<path.corners.Length;i++)
		{
			GameObject forDebug = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			forDebug.transform.position = path.corners[i];
		}
	}
	
	
	
	void OnNetworkInstantiate(NetworkMessageInfo info)
	{
		if(Application.loadedLevelName != "NetworkRoom" && Application.loadedLevelName != "_Loader")
		{
			int emptyVect = 0;
			// Stores the car in the first empty slot of the controller's positions and startBlock
			// arrays, unless it is already listed.
			for(int i =0;i<gameControllerScript.positions.Length;i++)
			{
				if(gameControllerScript.positions[i] == this)
				{
					emptyVect = -1;
					break;
				}else if(gameControllerScript.positions[i] == null)
				{
					emptyVect = i;
					break;
				}
			}
			
			if(emptyVect != -1)
			{
				gameControllerScript.positions[emptyVect] = this;
				gameControllerScript.startBlock[emptyVect] = rigidbody;
			}
		}
		
	}
}
