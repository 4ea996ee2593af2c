/*
 * Hides every renderer under theObject while something is inside this trigger. Each exit shows
 * them again, without counting how many colliders are still inside.
 */
using UnityEngine;

public class DisableObjects : MonoBehaviour {
	
	public GameObject theObject;
	
	private Renderer[] renders;
	
	
	// Use this for initialization
	void Start () {
		
		
		// The renderers are collected once, so renderers added later are not affected.
		Component[] a =  theObject.transform.GetComponentsInChildren(typeof(Renderer));
		renders = new Renderer[a.Length];
		for(int i =0;i<a.Length;i++)
		{
			renders[i]  = (Renderer) a[i];
		}
		if(renders == null) {
			renders = new Renderer[0];
		}
		
	}
	
	void OnTriggerEnter()
	{
		foreach(Renderer a in renders)
		{
			a.enabled = false;
		}
	}
	
	void OnTriggerExit()
	{
		foreach(Renderer a in renders)
		{
			a.enabled = true;
		}
	}
}
