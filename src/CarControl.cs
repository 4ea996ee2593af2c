/*
 * Drives one car. Awake links it to the scene controller, audio and skid trails, and GetWheels
 * derives speed, torque and drift grip from the chosen wheel. FixedUpdate applies torque, switches
 * sideways friction between grip and slide, lays skid marks and times drifts for achievements,
 * while Update steers and sets engine pitch.
 */
using System;
using UnityEngine;

public class CarControl : MonoBehaviour
{
	private void Awake()
	{
		this.gameControl = null;
		this.gameControlNet = null;
		// Outside the garage and network-lobby scenes the car is set up for a race, with a random
		// base engine pitch between 0.6 and 0.8.
		if (Application.loadedLevelName != "garege_ascensore" && Application.loadedLevelName != "NetworkRoom" && Application.loadedLevelName != "_Loader")
		{
			this.gameControl = GameObject.Find("zGameControl").GetComponent<gameController>();
			this.prefScript = this.gameControl.prefScript;
			this.pitchIncrement = UnityEngine.Random.Range(0.6f, 0.8f);
			this.pitcher = this.pitchIncrement;
			base.audio.pitch = this.pitcher;
			this.aiScript = base.GetComponent<AIkagnDrive>();
			this.skidAudio = base.transform.Find("CarModel").GetComponent<AudioSource>();
			// Only the locally owned car is handed to the GUI camera and the main camera.
			if (base.networkView.isMine)
			{
				GUIcamera guicamera = GameObject.Find("GUI Camera").GetComponent<GUIcamera>();
				guicamera.carControlScript = base.gameObject.GetComponent<CarControl>();
				Camera.main.GetComponent<cameraScript>().carPosition = base.transform;
			}
			// Trails 0 and 1 already sit under rear colliders 2 and 3, while 2 to 5 are copies
			// parked at (1000, 1000, 1000), and all start disabled.
			this.skidder = new TrailRenderer[6];
			this.skidder[0] = this.wheelsColliders[2].GetComponentInChildren<TrailRenderer>();
			this.skidder[0].enabled = false;
			this.skidder[1] = this.wheelsColliders[3].GetComponentInChildren<TrailRenderer>();
			this.skidder[1].enabled = false;
			for (int i = 2; i < this.skidder.Length; i++)
			{
				GameObject trailCopy = UnityEngine.Object.Instantiate(this.wheelsColliders[2].transform.GetChild(0).gameObject, Vector3.one * 1000f, Quaternion.identity) as GameObject;
				this.skidder[i] = trailCopy.GetComponent<TrailRenderer>();
				this.skidder[i].enabled = false;
			}
		}
		if (Application.loadedLevelName == "NetworkRoom" || Application.loadedLevelName == "_Loader")
		{
			this.gameControlNet = GameObject.Find("GameManager").GetComponent<GameManager>();
			this.prefScript = GameObject.Find("GameManager").GetComponent<PrefController>();
		}
	}

	private void Start()
	{
		if (this.aiScript.mine)
		{
			this.skidX = this.gameControl.prefScript.GetBool("ninja_drift");
			this.skidXXV = this.gameControl.prefScript.GetBool("doctor_drift");
			this.skidC = this.gameControl.prefScript.GetBool("mr_drift");
			this.skidCons = this.gameControl.prefScript.GetBool("vehi_clones_gone_in_10_seconds");
			// Drift time is counted only while the 10-second or the 6000-second drift achievement
			// is still missing.
			if (this.skidCons && this.skidC)
			{
				this.daContareSkid = false;
			}
			else
			{
				this.daContareSkid = true;
			}
		}
	}

	private void FixedUpdate()
	{
		int wheelsOnGround = 0;
		for (int i = 0; i < this.wheelsColliders.Length; i++)
		{
			if (this.wheelsColliders[i].isGrounded)
			{
				wheelsOnGround++;
			}
		}
		// Speed is round(0.36 × radius × rpm) of the first collider, e.g. radius 0.5 and rpm 500
		// give 90.
		this.currentSpeed = Mathf.Round(6f * this.wheelsColliders[0].radius * this.wheelsColliders[0].rpm * 0.06f);
		// Torque is applied only at or below topSpeed with at least three wheels grounded, and
		// only to colliders before the last two; otherwise all torque is zeroed and the car
		// coasts.
		if (this.currentSpeed <= this.topSpeed && wheelsOnGround >= 3)
		{
			for (int j = 0; j < this.wheelsColliders.Length - 2; j++)
			{
				if (this.wheelsColliders[j].isGrounded)
				{
					this.wheelsColliders[j].motorTorque = (float)this.topAccel * this.inputVert;
				}
				else
				{
					this.wheelsColliders[j].motorTorque = 0f;
				}
			}
		}
		else
		{
			for (int k = 0; k < this.wheelsColliders.Length; k++)
			{
				this.wheelsColliders[k].motorTorque = 0f;
			}
		}
		if (this.currentSpeed > 1f)
		{
			for (int l = 0; l < this.wheelsModels.Length; l++)
			{
				if (this.wheelsModels[l] != null)
				{
					this.wheelsModels[l].transform.Rotate(this.currentSpeed, 0f, 0f);
				}
			}
		}
		WheelFrictionCurve friction = default(WheelFrictionCurve);
		WheelHit wheelHit = default(WheelHit);
		// Collider 2's sideways slip alone picks the friction mode for every wheel; while rigido
		// is still 0, any nonzero slip counts as a skid.
		this.wheelsColliders[2].GetGroundHit(out wheelHit);
		// Low extremum and asymptote with stiffness aderenza let the car slide, and the else
		// branch restores high values with stiffness 1 for grip.
		if (Mathf.Abs(wheelHit.sidewaysSlip) > this.rigido)
		{
			for (int m = 0; m < this.wheelsColliders.Length; m++)
			{
				friction = this.wheelsColliders[m].sidewaysFriction;
				friction.extremumValue = 128f;
				friction.asymptoteValue = 64f;
				friction.stiffness = this.aderenza;
				this.wheelsColliders[m].sidewaysFriction = friction;
			}
			if (!this.skidding)
			{
				this.skidder[this.skidCounterIndex * 2].time = 1f;
				this.skidder[this.skidCounterIndex * 2 + 1].time = 1f;
				this.skidder[this.skidCounterIndex * 2].enabled = true;
				this.skidder[this.skidCounterIndex * 2 + 1].enabled = true;
			}
			// The skid sound starts only on the first skidding step and only if it is not already
			// playing.
			if (!this.skidding && !this.skidAudio.isPlaying)
			{
				this.skidAudio.PlayOneShot(this.skid);
			}
			this.skidding = true;
		}
		else
		{
			for (int n = 0; n < this.wheelsColliders.Length; n++)
			{
				friction = this.wheelsColliders[n].sidewaysFriction;
				friction.extremumValue = 20480f;
				friction.asymptoteValue = 10240f;
				friction.stiffness = 1f;
				this.wheelsColliders[n].sidewaysFriction = friction;
			}
			// When a skid ends, the drawing pair is detached so its marks stay where they were
			// drawn, the index flips pairs, and the other pair moves onto the rear wheels at that
			// spot, reset and disabled until the next skid.
			if (this.skidding)
			{
				Vector3 firstTrailPos = this.skidder[this.skidCounterIndex * 2].transform.position;
				Vector3 secondTrailPos = this.skidder[this.skidCounterIndex * 2 + 1].transform.position;
				this.skidder[this.skidCounterIndex * 2].transform.parent = null;
				this.skidder[this.skidCounterIndex * 2 + 1].transform.parent = null;
				this.skidCounterIndex++;
				if (this.skidCounterIndex > 1)
				{
					this.skidCounterIndex = 0;
				}
				this.skidder[this.skidCounterIndex * 2].transform.parent = this.wheelsColliders[2].transform;
				this.skidder[this.skidCounterIndex * 2 + 1].transform.parent = this.wheelsColliders[3].transform;
				this.skidder[this.skidCounterIndex * 2].transform.position = firstTrailPos;
				this.skidder[this.skidCounterIndex * 2 + 1].transform.position = secondTrailPos;
				this.skidder[this.skidCounterIndex * 2].time = -1f;
				this.skidder[this.skidCounterIndex * 2 + 1].time = -1f;
				this.skidder[this.skidCounterIndex * 2].enabled = false;
				this.skidder[this.skidCounterIndex * 2 + 1].enabled = false;
			}
			this.skidding = false;
		}
		// skidTimeCons measures one unbroken drift and resets when skidding stops, while
		// skidTimeTot sums every drift of this car instance.
		if (this.daContareSkid && this.skidding)
		{
			this.skidTimeCons += Time.deltaTime;
			this.skidTimeTot += Time.deltaTime;
			this.ControlloTrofeiSkid();
		}
		else
		{
			this.skidTimeCons = 0f;
		}
	}

	private void Update()
	{
		// Steering slerps toward an absolute yaw of inputHorz degrees, only while the AI script is
		// enabled.
		if (this.inputHorz != 0f && this.aiScript.enabled)
		{
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, Quaternion.Euler(Vector3.up * this.inputHorz), 3f * Time.deltaTime);
		}
		// Pitch is speed over topSpeed plus the base, e.g. 90 / 150 + 0.7 = 1.3.
		this.pitcher = this.currentSpeed / this.topSpeed + this.pitchIncrement;
		base.audio.pitch = this.pitcher;
		if (!this.marcia)
		{
			if (this.pitcher > 1.8f)
			{
				this.pitcher = 0.8f;
				this.marcia = true;
			}
		}
		else if (this.pitcher < 1f)
		{
			this.pitcher = 1.5f;
			this.marcia = false;
		}
	}

	[RPC]
	private void NetGetWheels(int netwheel)
	{
		this.GetWheels(netwheel);
	}

	public void GetWheels(int netwheel = 0)
	{
		int lvlScelto = 0;
		// In the network lobby Awake skipped the AI script, so it is fetched here.
		if (Application.loadedLevelName == "NetworkRoom" || Application.loadedLevelName == "_Loader")
		{
			lvlScelto = this.gameControlNet.lvlScelto;
			this.aiScript = base.transform.GetComponent<AIkagnDrive>();
		}
		else
		{
			lvlScelto = this.gameControl.lvlScelto;
		}
		GameObject wheelPrefab;
		// Below level 3, other cars use topRuotaStat clamped to the car_0000_Wheels string and the
		// player's car reads its choice by object name; otherwise netwheel is used. E.g. 7 loads
		// Wheels/0007.
		if (lvlScelto < 3)
		{
			int wheelNum = 0;
			if (!this.aiScript.mine)
			{
				wheelNum = this.topRuotaStat;
				string wheelsPref = this.prefScript.GetString("car_0000_Wheels");
				if (wheelNum > wheelsPref.Length - 1)
				{
					wheelNum = wheelsPref.Length - 1;
				}
			}
			else
			{
				wheelNum = this.prefScript.CarsChosenWheelRead(base.gameObject.name);
			}
			wheelPrefab = (Resources.Load("Wheels/" + wheelNum.ToString().PadLeft(4, '0')) as GameObject);
		}
		else
		{
			wheelPrefab = (Resources.Load("Wheels/" + netwheel.ToString().PadLeft(4, '0')) as GameObject);
		}
		Wheel_Stats wheelStats = wheelPrefab.GetComponent<Wheel_Stats>();
		// E.g. speedCar 10 and wheel vel 2 give 12 × 3.5 + 35 = 77.
		this.topSpeed = (this.speedCar + wheelStats.vel) * 3.5f + 35f;
		this.topAccel = (int)(this.accelCar + wheelStats.acc) * 10;
		// stiff is increased, not set, so every call adds ten × 0.05 again.
		this.stiff = this.stiff + wheelStats.ten * 0.05f;
		float torque = 150f + this.accelCar * 5f + wheelStats.acc;
		// E.g. stiff 1.1 gives rigido 1.017 and aderenza 1.056.
		this.rigido = (this.stiff + 5f) / 6f;
		this.aderenza = (this.stiff + 0.8f) / 1.8f;
		// The final torque is ceil(150 + accelCar × 5 + acc), e.g. accelCar 4 and acc 1.5 give
		// 172.
		this.topAccel = Mathf.CeilToInt(torque);
		// Each wheel model gets a copy of the prefab's first child at zero local offset, and
		// repeated calls add more copies.
		for (int i = 0; i < this.wheelsModels.Length; i++)
		{
			if (this.wheelsModels[i] != null)
			{
				GameObject wheelCopy = (UnityEngine.Object.Instantiate(wheelPrefab.transform.GetChild(0).gameObject, Vector3.zero, Quaternion.identity) as GameObject);
				wheelCopy.transform.parent = this.wheelsModels[i].transform;
				wheelCopy.transform.localPosition = Vector3.zero;
				wheelCopy.transform.localEulerAngles = Vector3.zero;
				wheelCopy.transform.localScale = Vector3.one;
			}
		}
	}

	private void ControlloTrofeiSkid()
	{
		// Each achievement is granted once, guarded by its flag: 10 s in one drift, or 600, 1500
		// and 6000 s in total.
		if (this.skidTimeCons >= 10f && !this.skidCons)
		{
			this.skidCons = true;
			this.gameControl.achievementsScript.NewAchievement("vehi_clones_gone_in_10_seconds");
		}
		if (this.skidTimeTot >= 600f && !this.skidX)
		{
			this.skidX = true;
			this.gameControl.achievementsScript.NewAchievement("ninja_drift");
		}
		if (this.skidTimeTot >= 1500f && !this.skidXXV)
		{
			this.skidXXV = true;
			this.gameControl.achievementsScript.NewAchievement("doctor_drift");
		}
		if (this.skidTimeTot >= 6000f && !this.skidC)
		{
			this.skidC = true;
			this.gameControl.achievementsScript.NewAchievement("mr_drift");
		}
		if (this.skidCons && this.skidC)
		{
			this.daContareSkid = false;
		}
	}

	[HideInInspector]
	public Transform[] wheelsModels;

	[HideInInspector]
	public float currentSpeed;

	[HideInInspector]
	public float inputVert;

	[HideInInspector]
	public float inputHorz;

	public int topRuotaStat;

	public WheelCollider[] wheelsColliders;

	public float topSpeed;

	public int topAccel;

	public int prezzo;

	public AudioClip skid;

	public bool razzi;

	public float speedCar;

	public float accelCar;

	public float stiff;

	public GameObject lowShadow;

	/// <summary>
	/// Slip above which collider 2 counts as skidding.
	/// </summary>
	private float rigido;

	/// <summary>
	/// Sideways stiffness used while skidding.
	/// </summary>
	private float aderenza;

	private TrailRenderer[] skidder;

	/// <summary>
	/// 0 or 1, selecting trail pair 0–1 or 2–3.
	/// </summary>
	private int skidCounterIndex;

	private bool skidding;

	private float pitcher;

	private float pitchIncrement;

	private AudioSource skidAudio;

	private AIkagnDrive aiScript;

	private gameController gameControl;

	private GameManager gameControlNet;

	private bool marcia;

	private float skidTimeCons;

	private float skidTimeTot;

	private bool daContareSkid;

	private bool skidX;

	private bool skidXXV;

	private bool skidC;

	private bool skidCons;

	private PrefController prefScript;
}
