/*
 * Spawns a splash particle effect where any collider enters the trigger. It overrides the base
 * class's stay and exit handling, and on exit it runs the base class's enter handler. Update
 * destroys splashes whose particles have stopped.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeaTrigger : BallOutsideBounds {

	public GameObject splashPrefab;

	List<GameObject> splashes = new List<GameObject>();

	protected override void OnTriggerEnter(Collider other){
		GameObject newSplash = Instantiate(splashPrefab);
		newSplash.transform.position = other.transform.position;
		splashes.Add (newSplash);
		newSplash.SetActive (true);
		newSplash.GetComponent<ParticleSystem>().Play();
	}

	/// <summary>
	/// Left empty so the base class's stay handling does not run.
	/// </summary>
	protected override void OnTriggerStay (Collider other)
	{
	}

	protected override void OnTriggerExit (Collider other)
	{
		base.OnTriggerEnter(other);
	}


	void Update(){
		if(splashes.Count == 0)
			return;

		for(int i=0; i<splashes.Count; i++){
			if(!splashes[i].GetComponent<ParticleSystem>().IsAlive()){
				Destroy(splashes[i]);
				splashes.RemoveAt(i);
			}
		}
	}
}
