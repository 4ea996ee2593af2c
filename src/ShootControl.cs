/*
 * Fires bullets from each shoot point while shooting input is held, and tracks a heat value from 0
 * to 100. Heat latches overheat at 100 and releases it below 33. Bullet stats come from a prefab
 * loaded from Resources/Bullets by zero-padded number. BulletMaker turns those stats into fire
 * rate, damage, speed and lifetime, and fills a pool of inactive bullets. Fire dequeues bullets
 * from the pool, and bullets come back through RePool. BulletMaker must run before Fire, because
 * it creates the pool, the container and the audio source.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShootControl : MonoBehaviour {
	
	GameObject bulletGO;
	bulletInfo info;
	public int bulletInt;
	GameObject singleBullet;
	bullet singleInfo;
	public Transform[] shootPoint;
	public float rateOfFire;
	public float damage;
	public float bulletSpeed;
	public float heatTime;
	public float heatQuantity;
	public bool inputShoot;
	public bool overHeat;
	
	
	float relativeDmg;
	float lastBulletTime;
	GameObject container;
	/// <summary>
	/// Set to 100 / heatTime, so holding fire fills the heat from 0 to 100 in heatTime seconds.
	/// </summary>
	float heatIncrement;
	Queue<GameObject> bulletPool;
	GameObject[]  bulletShooted;
	
	float newScale;
	health healthScript;
	gameController gameControl;
	AudioSource audioSrc;
	// **************** NET *****************
	GameManager gameControlNet;
	NetworkManager netManagerScript;

	void Awake () {
		gameControl=null;
		gameControlNet=null;
		healthScript=GetComponent<health>();
		if (Application.loadedLevelName!="NetworkRoom" && Application.loadedLevelName!="_Loader" && Application.loadedLevelName!="garege_ascensore"){//solo se non ci troviamo nella rete
			gameControl = GameObject.Find("zGameControl").GetComponent<gameController>();
			// The bullet number is padded to four digits: bulletInt 7 loads "Bullets/0007".
			bulletGO = Resources.Load("Bullets/" + bulletInt.ToString().PadLeft(4,'0')) as GameObject;
			info=bulletGO.GetComponent<bulletInfo>();
			singleBullet = bulletGO.transform.FindChild("Shooot").gameObject;
			singleInfo = singleBullet.GetComponent<bullet>();
		}
		// Gives 2 for one shoot point, 1 for two and 0.5 for four. Only values below 1 shorten the
		// BulletTrace mesh.
		newScale = 1f/(shootPoint.Length * .5f); // fixing bullet length on mesh display
		
		if (Application.loadedLevelName=="NetworkRoom" || Application.loadedLevelName=="_Loader")
		{
			gameControlNet=  GameObject.Find("GameManager").GetComponent<GameManager> ();
			netManagerScript =  GameObject.Find("GameManager").GetComponent<NetworkManager>();
			bulletGO = Resources.Load("Bullets/" + bulletInt.ToString().PadLeft(4,'0')) as GameObject;
			info=bulletGO.GetComponent<bulletInfo>();
			singleBullet = bulletGO.transform.FindChild("Shooot").gameObject;
			singleInfo = singleBullet.GetComponent<bullet>();
		}
	}
	void Update () {
		if (inputShoot && !healthScript.respawning)
		{
			if (heatQuantity < 100 && !overHeat)
			{
				heatQuantity += Time.deltaTime * heatIncrement;
			}
			else
			{
				if(!overHeat)
				{
					heatQuantity = 100;
				}
				// Once heat reaches 100, overHeat stays set and stops firing until the heat has
				// cooled below 33.
				overHeat = true;
			}
			if(!overHeat && lastBulletTime < Time.time - rateOfFire )
			{
				// A lvlScelto below 3 fires locally; any higher value sends a NetFire RPC to all
				// peers, unbuffered, so players who join later do not replay past shots.
				if (gameControl.lvlScelto<3)
				{
					Fire();
				}
				else
				{
					networkView.RPC("NetFire", RPCMode.All);

				}
				lastBulletTime = Time.time;
			}
		}
		if(!inputShoot || overHeat)
		{
			
			if (heatQuantity >0)
			{
				// Cools at 33 per second, so a full 100 drops below 33 in a little over two
				// seconds.
				heatQuantity -= Time.deltaTime * 33f;
			}
			else
			{
				heatQuantity = 0;
			}
		}
		if (heatQuantity <33f)
		{
			overHeat=false;
		}
	}
	[RPC]
	void NetFire(){
		Fire();
	}

	[RPC]
	void NetGetBullets(int netBullet){
		BulletMaker(netBullet);
	}

	public void Fire(){
		
		for(int i = 0; i < shootPoint.Length; i++)
		{
			GameObject firedBullet;
			// An empty pool does not block firing; an extra bullet is created and set up the same
			// way as the pooled ones.
			if(bulletPool.Count > 0 )
			{
				firedBullet = bulletPool.Dequeue();
			}
			else
			{
				firedBullet =  Instantiate(singleBullet,Vector3.zero,Quaternion.identity) as GameObject;
				firedBullet.transform.parent = container.transform;
				firedBullet.GetComponent<bullet>().shootControl = this;
				firedBullet.GetComponent<bullet>().mine = gameObject.GetComponent<AIkagnDrive>().mine;

				if(newScale < 1)
				{
					Transform meshOffset = firedBullet.transform.Find("BulletTrace").transform;
					meshOffset.localScale = new Vector3(meshOffset.localScale.x, meshOffset.localScale.y * newScale, meshOffset.localScale.z);
				}
				
				firedBullet.SetActive(false);
			}
			
			firedBullet.transform.position = shootPoint[i].position;
			firedBullet.transform.rotation = shootPoint[i].rotation;
			firedBullet.SetActive (true);
			// The force scales with the bulletSpeed computed in BulletMaker; RePool's zeroed
			// velocity means each reuse starts from rest.
			firedBullet.rigidbody.AddForce(shootPoint[i].forward * bulletSpeed * 1000);
		}
		audioSrc.Play();
	}
	
	/// <summary>
	/// Resets the bullet's transform and velocities before queuing it, so a reused bullet carries
	/// none of its previous motion.
	/// </summary>
	public void RePool(GameObject bulletShooted)
	{
		bulletShooted.SetActive(false); 
		bulletShooted.transform.position=Vector3.zero;
		bulletShooted.transform.rotation=Quaternion.identity;
		bulletShooted.rigidbody.angularVelocity=Vector3.zero;
		bulletShooted.rigidbody.velocity=Vector3.zero;
		bulletPool.Enqueue(bulletShooted);
	}

	public void BulletMaker (int myBullet=0)
	{
		int lvlScelto=0;
		if (Application.loadedLevelName=="NetworkRoom" || Application.loadedLevelName=="_Loader"){
			lvlScelto=gameControlNet.lvlScelto;
		}else
		{
			lvlScelto=gameControl.lvlScelto;
		}
		if (lvlScelto<3) {
			bulletGO = Resources.Load("Bullets/" + bulletInt.ToString().PadLeft(4,'0')) as GameObject;
		}
		else
		{
			bulletGO = Resources.Load("Bullets/" + myBullet.ToString().PadLeft(4,'0')) as GameObject;
		}
		info=bulletGO.GetComponent<bulletInfo>();
		singleBullet = bulletGO.transform.FindChild("Shooot").gameObject;
		singleInfo = singleBullet.GetComponent<bullet>();
		bool isMine = false;
		if (gameObject.GetComponent<AIkagnDrive>().mine)
		{
			isMine = true;
		}
		// A higher prefab rateOfFire gives a shorter interval: a value of 5 gives 0.33 - 0.15 =
		// 0.18 seconds between shots.
		rateOfFire = -info.rateOfFire*0.03f+0.33f; 
		damage = info.damage*10; 
		// A prefab speed of 10 gives 3, so lifeTime becomes 1/3 second.
		bulletSpeed=0.2f*info.bulletSpeed+1f; 
		heatTime = info.heatTime; 

		// Damage is split across the shoot points, so one volley from all points deals the full
		// damage.
		relativeDmg = damage/shootPoint.Length;
		float lifeTime = 1/bulletSpeed;
		// These values are written onto the prefab's bullet component, so every instance made from
		// it afterwards inherits them.
		singleInfo.relativeDamage = relativeDmg;
		singleInfo.lifeTime = lifeTime;
		singleInfo.shootControl = this;
		singleInfo.mine = isMine;

		bulletPool = new Queue<GameObject>();
		int bullettotal=1;
		if (Application.loadedLevelName!="_Loader" && Application.loadedLevelName!="NetworkRoom")
		{
			// Sizes the pool to roughly the number of bullets in flight: 16 × 0.18 × 2 points ×
			// 0.333 = 1.92, which rounds up to 2.
			bullettotal = Mathf.CeilToInt(
				16 *
				rateOfFire *
				shootPoint.Length *
				lifeTime
				); 
			container = new GameObject(name+"-BulletPool");
			container.transform.position = new Vector3(1000,1000,1000);
		}
			for (int i = 0; i < bullettotal; ++i)
		{
			GameObject tmpBullet = null;
			if (lvlScelto<3) {
			 		tmpBullet =  Instantiate(singleBullet ,Vector3.zero,Quaternion.identity) as GameObject;
			}else  
			{
			

				Vector3 positioner;
				Quaternion rotator;
				// In these two scenes, the whole prefab is placed just in front of the spawn zone
				// at index numJoined and parented to this object; elsewhere it is placed far below
				// the level.
				if (Application.loadedLevelName=="_Loader" || Application.loadedLevelName=="NetworkRoom")
				{
					positioner= new Vector3(netManagerScript.spawnZones[netManagerScript.numJoined].transform.position.x+0.12f,
					                        	netManagerScript.spawnZones[netManagerScript.numJoined].transform.position.y+0.15f,
				                            	netManagerScript.spawnZones[netManagerScript.numJoined].transform.position.z+2);
					netManagerScript.bulletname=bulletGO.GetComponent<bulletInfo>().nome;
					rotator= Quaternion.AngleAxis(90,Vector3.forward);

				}else
				{
					positioner=Vector3.up*-1000;
					rotator=Quaternion.identity;
				}

				GameObject tmp = Instantiate(bulletGO,positioner ,rotator) as GameObject;
				if (Application.loadedLevelName=="_Loader" || Application.loadedLevelName=="NetworkRoom")
				{
					tmp.transform.parent=gameObject.transform; 
				}
				tmpBullet=tmp.transform.FindChild("Shooot").gameObject;
			}
			
			// Only outside _Loader and NetworkRoom do bullets go into the container and the pool;
			// in those scenes they are just deactivated.
			if(Application.loadedLevelName!="_Loader" && Application.loadedLevelName!="NetworkRoom"){
				tmpBullet.transform.parent = container.transform;
				
				if(newScale < 1)
		{
			Transform meshOffset = tmpBullet.transform.Find("BulletTrace").transform;
			meshOffset.localScale = new Vector3(meshOffset.localScale.x, meshOffset.localScale.y * newScale, meshOffset.localScale.z);
		}
				
				tmpBullet.SetActive(false);
			bulletPool.Enqueue(tmpBullet);}
			else tmpBullet.SetActive(false);
			
		}
			
		lastBulletTime = Time.time;
		heatIncrement = 100f/heatTime;
		// The firing sound plays from the "Weapons" child, using the clip and pitch given by the
		// bullet prefab.
		audioSrc = transform.Find("Weapons").GetComponent<AudioSource>();
		audioSrc.clip = info.sciopo;
		audioSrc.pitch = info.pitch;
	}
}
