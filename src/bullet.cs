/*
 * Pooled projectile. OnEnable sets an expiry lifeTime seconds ahead, and Update returns the bullet
 * to shootControl's pool once that time passes. A trigger hit on anything other than the shooter
 * also returns it. If the hit object is tagged Player, the bullet applies relativeDamage with the
 * mine flag to that object's health component.
 */
using UnityEngine;

public class bullet : MonoBehaviour
{
    public bool mine;
    public float relativeDamage;
    public float lifeTime;
    
    public ShootControl shootControl;
    private float deathTime;
    private GameManager gameControlNet;
    void Awake()
    {
        gameControlNet = null;
        
        GameObject tmpObj = GameObject.Find("GameManager");
        
        if (tmpObj != null)
        {
            gameControlNet = tmpObj.GetComponent<GameManager>();
            // Only when lvlScelto is 3 does the bullet get a NetworkView that syncs its transform.
            if (gameControlNet.lvlScelto == 3)
            {

                gameObject.AddComponent<NetworkView>();

                networkView.observed = transform;
                
            }
        }
    }
    void OnNetworkInstantiate(NetworkMessageInfo info)
    {

        // Copies created by network instantiation start inactive.
        gameObject.SetActive(false);
        
    }

    void OnEnable()
    {
        // Runs on every reuse from the pool, so each shot gets a fresh lifetime.
        deathTime = Time.time + lifeTime;
    }

    void Update()
    {
        if (deathTime < Time.time)
        {
            shootControl.RePool(gameObject);
        }
    }
    void OnTriggerEnter(Collider other)
    {
        
        // Ignoring the shooter's own object stops a bullet from being consumed the moment it
        // leaves the gun.
        if (other.gameObject != shootControl.gameObject)
        {
            shootControl.RePool(gameObject);

            if (other.tag == "Player")
            {
                other.GetComponent<health>().ApplyDamage(relativeDamage, mine);
                
            }
        }
    }

    
}
