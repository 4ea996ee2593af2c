/*
 * Runs a minimal lobby with the legacy networking API. One button starts a server and registers it
 * with the master server under a fixed game type; another requests the host list for that type.
 * Update polls until hosts arrive and stores them for OnGUI, which draws one join button per host.
 * Once hosting or connected, the player prefab is network-instantiated at the spawn object and the
 * lobby buttons disappear.
 */
using UnityEngine;

public class networkServer : MonoBehaviour {

	public GameObject playerPrefab;
	public Transform spawnObject;

	private bool refreshing;
	private HostData[] hostData;

	private float btnX;
	private float btnY;
	private float btnW;
	private float btnH;

	private string gameName = "BeldeDor_Crazy_Racing";

	// Use this for initialization
	void Start () {
		// All button offsets and sizes scale with screen width. Example: 1000 px wide gives 100 by
		// 50 buttons.
		btnX= Screen.width * 0.02f;
		btnY = Screen.width * 0.06f;
		btnW = Screen.width * 0.1f;
		btnH= Screen.width * 0.05f;
	
	}
	
	// Update is called once per frame
	void Update () {
		// Polling stops at the first non-empty result, so hosts registered later need another
		// refresh.
		if (refreshing)
			if (MasterServer.PollHostList().Length > 0){
			refreshing = false;
			Debug.Log (MasterServer.PollHostList().Length);
			hostData = MasterServer.PollHostList();
			Debug.Log (hostData);
		
			}
		
	}

	private void startServer() {
		// Up to 5 connections on port 25001. NAT punchthrough is requested only when the machine
		// has no public address.
		Network.InitializeServer(5, 25001, !Network.HavePublicAddress());
		MasterServer.RegisterHost(gameName, "BeldeDor Test");
	}

	private void refreshHostKist() {
		MasterServer.RequestHostList(gameName);
		refreshing = true;
	}

	private void spawnPlayer() {
		Network.Instantiate(playerPrefab, spawnObject.position, spawnObject.rotation, 0);
	}

	void OnServerInitialized() {
		Debug.Log("Server Initilized!");
		spawnPlayer();
	}

	void OnConnectedToServer() {
		spawnPlayer();
	}

	void OnMasterServerEvent(MasterServerEvent mse) {
		if (mse == MasterServerEvent.RegistrationSucceeded) {
			Debug.Log ("Registrated Server!");
		}

	}



	void OnGUI() {
		if (!Network.isClient && !Network.isServer) {
			if (GUI.Button(new Rect(btnX, btnY, btnW, btnH), "Start Server")) {
				Debug.Log ("Starting Server");
				startServer();
			}

			if(GUI.Button(new Rect(btnX, btnH + btnY*1.2f, btnW, btnH), "Refresh HostList")) {
				Debug.Log ("Refreshing");
				refreshHostKist();
			} 

			
			if (hostData != null) {
				for(int i = 0; i< hostData.Length; i++){
					// Host buttons sit to the right of the lobby buttons, one button height apart.
					if (GUI.Button(new Rect(btnX*1.5f + btnW, btnH*i + btnY*1.2f, btnW*3, btnH), hostData[i].gameName)){
						Network.Connect(hostData[i]);
					}
				}
			}
		}
	}

}
