/*
 * Tracks a kart's hit points, shows pilot shaking and smoke as health falls, and runs the
 * explosion and respawn. Awake and Start gather child parts and are skipped in the garage and
 * network lobby scenes. ApplyDamage lowers health and, at zero, explodes the kart: directly for
 * levels below 3, otherwise through a buffered NetExplode RPC. It then counts a death or a kill on
 * the game controller. Explode hides the body, borrows a pooled explosion effect and starts
 * Respawn, which restores everything. The respawning flag blocks damage until Respawn finishes.
 */
using UnityEngine;
using System.Collections;

public class health : MonoBehaviour {
	public float maxHp = 100;
	public float currentHp;
	
	public Vector3 centerOfMass;

	private float percHp;
	private GameObject[] smokes;
	private GameObject colliderCar;
	/// <summary>
	/// Off-scene spot where the borrowed explosion effect is parked when Respawn ends.
	/// </summary>
	Vector3 poolPos = new Vector3(1000,1000,1000);
	Vector3 spawnPos;
	private Transform pilota;
	AIshoot aishoot;
	private Animation[] animPiloti;
	private Vector3 pilotaPos;

	
	private Transform explosionEffect;
	private GameObject ruote;
	public AudioClip explosion;
	public bool respawning = false;
	private GameObject carrozzeria;
	private gameController gController;
	private AudioSource explAudio;
	private bool mine;
	private AIkagnDrive aikagnScript;
	
	/// <summary>
	///  SETUP INIZIALE = prendo riferimenti oggetti figli
	/// </summary>
	void Awake () {
		// In these scenes none of the lookups below run, so every reference stays null.
		if (Application.loadedLevelName != "garege_ascensore" && Application.loadedLevelName != "NetworkRoom" && Application.loadedLevelName != "_Loader") {
			pilota = transform.Find("Pilots");
	
			Transform ruoteTemp = transform.Find("WheelModels");
			
			// non nascondo le ruote per le auto che non ce le hanno
			if (ruoteTemp != null) {
				ruote = ruoteTemp.gameObject;
			}
	
			carrozzeria = transform.Find("CarModel").gameObject;
	
			gController = GameObject.Find("zGameControl").GetComponent<gameController>();
	
			animPiloti = new Animation[pilota.childCount];
			for (int i = 0;i<pilota.childCount;i++) {
				animPiloti[i] = pilota.GetChild(i).animation;
			}
			
			StartCoroutine(StartAnim());
	
			GameObject smokesTemp = transform.Find("Smoke").gameObject;
			
			// Five slots, because ApplyDamage addresses smokes[0] to smokes[4] directly.
			smokes = new GameObject[5];
			var childs = smokesTemp.transform.childCount;
			for (int i = 0;i<childs;i++) {
				smokes[i] = smokesTemp.transform.GetChild(i).gameObject;
				smokes[i].SetActive(false);
			}
	
			colliderCar = transform.Find("Colliders").gameObject;
			
			centerOfMass = transform.Find("CenterOfMass").transform.localPosition;
			rigidbody.centerOfMass = centerOfMass;
			
			currentHp = maxHp;
			aishoot = transform.Find("Weapons").GetComponent<AIshoot>();
	
			explAudio = transform.GetComponent<AudioSource>();
	
			pilotaPos = pilota.localPosition;
	
			aikagnScript = GetComponent<AIkagnDrive>();
	
		}
	}

	void Start() {
		if (Application.loadedLevelName != "garege_ascensore" && Application.loadedLevelName != "NetworkRoom" && Application.loadedLevelName != "_Loader") {
			mine = GetComponent<AIkagnDrive>().mine;

		}
	}

	public void ApplyDamage(float dmg, bool bulletMine) {
		// Damage is ignored once the AI drive script reports the race finished.
		if (!aikagnScript.finished) {
		
			// diminuisce vita, se vita < 0 esplode
			if (!respawning) {
				
				currentHp -= dmg;
				percHp = currentHp/maxHp;
				
				// GESTIONE ANIMAZIONE
				
				if (percHp < 0.2f) {
	
					for (int i = 0;i<animPiloti.Length;i++) {
						animPiloti[i].animation.Play("Shaking", PlayMode.StopAll);
					}
					
					smokes[0].SetActive(true);
				}else if (percHp < 0.4f) {
					
					for (int i = 0;i<animPiloti.Length;i++) {
						animPiloti[i].animation.Play("Shaking", PlayMode.StopAll);
					}
					
					smokes[1].SetActive(true);
				} else if (percHp < 0.6f) {
					
					for (int i = 0;i<animPiloti.Length;i++) {
						animPiloti[i].animation.Play("Shaking", PlayMode.StopAll);
					}
					
					smokes[2].SetActive(true);
				} else if (percHp < 0.8f) {
					
					for (int i = 0;i<animPiloti.Length;i++) {
						animPiloti[i].animation.Play("Shaking", PlayMode.StopAll);
					}
					
					smokes[3].SetActive(true);
					smokes[4].SetActive(true);
				} 
			}
			// Respawning is checked again so a kart that is already exploding is not exploded or
			// counted a second time.
			if (currentHp <= 0 && !respawning) {
				// Levels below 3 explode locally. From level 3 on, only the owning instance sends
				// the RPC, buffered so that clients joining later also replay it.
				if (gController.lvlScelto < 3) {
					Explode();
				}else {
					if (networkView.isMine) {
						networkView.RPC("NetExplode", RPCMode.AllBuffered);
					}
				}
				
				// mine marks the local player's kart. Its death takes priority, and a kill is
				// counted only when the local player's bullet destroyed another kart.
				if (mine) {// se gameobject k e' stato colpito mine
					gController.MortiCount();
				} else if (bulletMine) {// se il proiettile mine
					gController.UccisioniCount();
				}
			}
		}
		
	}
	
	[RPC]
	void NetExplode() {
		Explode();
	}

	public void Explode() {
		respawning = true;
		explAudio.pitch = 1f;
		explAudio.PlayOneShot(explosion);

		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		
		rigidbody.useGravity = false;
		// Kinematic with gravity off, the hidden kart stays frozen at the blast point until
		// Respawn re-enables physics.
		rigidbody.isKinematic = true;
			
		colliderCar.SetActive(false);

		Vector3 tempRot = transform.eulerAngles;
		transform.eulerAngles = new Vector3(0,tempRot.y,0);
		
		for (int i =0; i< smokes.Length;i++) {
			smokes[i].SetActive(false);
		}
		
		carrozzeria.SetActive(false);
		if (ruote != null) {
			ruote.SetActive(false);
		}
		
		explosionEffect = gController.GetExplosionEffect();

		explosionEffect.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
		explosionEffect.particleSystem.Play();
		
		// The kart reappears 1.5 units above the point where it exploded.
		spawnPos = new Vector3(transform.position.x, transform.position.y + 1.5f, transform.position.z);
		StartCoroutine(Respawn());

	}
	
	IEnumerator Respawn() {
		// MUSICA
		aishoot.audio.PlayOneShot(aishoot.death);
	

		// MOVIMENTO
		for (int i = 0;i<30;i++) {
			// Over 30 steps of 0.05 s, about 1.5 s in all, the pilot rises just over one unit per
			// step while keeping its original x and z.
			pilota.localPosition = new Vector3(pilotaPos.x,pilota.localPosition.y+1f+Time.deltaTime,pilotaPos.z);
			yield return new WaitForSeconds(0.05f);
		}

		// RIVIVO
		transform.position = spawnPos;


		// ANIMAZIONE E  BOOL
		explosionEffect.particleSystem.Stop();
		explosionEffect.position = poolPos;
		carrozzeria.SetActive(true);
		
		if (ruote != null) {
			ruote.SetActive(true);
		}
		
		rigidbody.isKinematic = false;
		pilota.localPosition = pilotaPos;
		pilota.localRotation = Quaternion.identity;
		currentHp = maxHp;
		
		rigidbody.useGravity = true;
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		colliderCar.SetActive(true);
		rigidbody.centerOfMass = centerOfMass;
		// Cleared last, so ApplyDamage accepts hits only after the kart is fully restored.
		respawning = false;
		

	}
	
	IEnumerator StartAnim() {
		for (int j = 0; j < 3; j++) {
			for (int i = 0;i<animPiloti.Length;i++) {
				// Integer Random.Range excludes its upper bound, so caso is 1 or 2 and each pilot
				// waits one or two seconds; 2 plays the other order.
				int caso = Random.Range(1,3);
				if (caso > 1) {
					animPiloti[i].animation.Play("Jumping", PlayMode.StopSameLayer);
					animPiloti[i].animation.Play("Looking", PlayMode.StopSameLayer);
				} else {
					animPiloti[i].animation.Play("Looking", PlayMode.StopSameLayer);
					animPiloti[i].animation.Play("Jumping", PlayMode.StopSameLayer);
				}
				yield return new WaitForSeconds(caso);
			}
		}
	}
	

}
