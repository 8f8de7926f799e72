/*
 * Plays splash particles at each point of smallSplashes in turn, every 0.5 seconds. Each new
 * splash is instantiated from splashPrefab at that point. After the last point it wraps to the
 * first and waits circleDoneDelay before continuing. Update destroys splashes whose particles have
 * finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class FountainEffect : MonoBehaviour {

	public List<GameObject> smallSplashes;
	public GameObject splashPrefab;
	public ParticleSystem centralSplash;

	const float delay = 0.5f;
	const float circleDoneDelay = 4.5f;
	int currentIndex;
	float timer;
	List<GameObject> splashes = new List<GameObject>();

	void Awake(){
		timer = delay;
		currentIndex = 0;
	}

	void SplashActivate(){
		timer = delay;
		// Assumes smallSplashes is non-empty; otherwise indexing fails after the wrap.
		if(currentIndex >= smallSplashes.Count){
			currentIndex = 0;
			timer = circleDoneDelay;
		}

		GameObject smallSplash = smallSplashes[currentIndex++];
		GameObject newSplash = Instantiate(splashPrefab);
		newSplash.transform.position = smallSplash.transform.position;
		splashes.Add (newSplash);
		newSplash.SetActive (true);
		newSplash.GetComponent<ParticleSystem>().Play();

		if(timer == circleDoneDelay)
			currentIndex = 0;
	}

	// Update is called once per frame
	void Update () {
		// Iterating backwards lets RemoveAt run without shifting the entries still to be checked.
		for(int i = splashes.Count - 1; i >= 0; i--){
			if(!splashes[i].GetComponent<ParticleSystem>().IsAlive()){
				Destroy(splashes[i]);
				splashes.RemoveAt(i);
			}
		}
		timer -= Time.deltaTime;
		if(timer <= 0){
			SplashActivate();
		}
	}
}
