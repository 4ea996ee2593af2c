/*
 * Spins while active. When any collider enters, it reports its value and that collider's transform
 * to the game controller, plays a sound, and hides its collider, mesh and shadow.
 */
using System.Collections;
using UnityEngine;

public class CoinScript : UnityEngine.MonoBehaviour
{
	private void Awake()
	{
		this.ombraMesh = base.transform.Find("Quad");
		this.suono = base.GetComponent<AudioSource>();
	}

	private void Start()
	{
		this.gameControllerScript = GameObject.Find("zGameControl").GetComponent<gameController>();
	}

	private void Update()
	{
		if (this.attivo)
		{
			base.transform.Rotate(Vector3.forward * Time.deltaTime * 400f);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (this.attivo)
		{
			this.gameControllerScript.RaccoltaMonete(other.transform, this.valore);
			this.suono.PlayOneShot(this.suonoMoneta);
			this.attivo = false;
			this.CoinStato();
			this.nPrese++;
			// With vite 2 the coin returns 15 s after the first and second pickups and stays
			// hidden after the third.
			if (this.nPrese <= this.vite)
			{
				base.StartCoroutine(this.CoinRepop());
			}
		}
	}

	private IEnumerator CoinRepop()
	{
		yield return new WaitForSeconds(15f);
		this.attivo = true;
		this.CoinStato();
	}

	private void CoinStato()
	{
		base.collider.enabled = this.attivo;
		base.renderer.enabled = this.attivo;
		this.ombraMesh.renderer.enabled = this.attivo;
	}

	private int monete;

	private bool attivo = true;

	private gameController gameControllerScript;

	private int nPrese;

	private Transform ombraMesh;

	public int vite;

	public int valore;

	public AudioClip suonoMoneta;

	private AudioSource suono;
}
