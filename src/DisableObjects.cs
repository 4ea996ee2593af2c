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
		Component[] childRenderers =  theObject.transform.GetComponentsInChildren(typeof(Renderer));
		renders = new Renderer[childRenderers.Length];
		for(int i =0;i<childRenderers.Length;i++)
		{
			renders[i]  = (Renderer) childRenderers[i];
		}
		if(renders == null) {
			renders = new Renderer[0];
		}
		
	}
	
	void OnTriggerEnter()
	{
		foreach(Renderer rend in renders)
		{
			rend.enabled = false;
		}
	}
	
	void OnTriggerExit()
	{
		foreach(Renderer rend in renders)
		{
			rend.enabled = true;
		}
	}
}
