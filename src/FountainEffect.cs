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

	void Awake(){
		timer = delay;
		currentIndex = 0;
	}

	/// <summary>
	/// Fires at the next point every 0.5 s. Once the list is used up, the first point fires, the
	/// wait becomes 4.5 s, and the cycle restarts. smallSplashes must not be empty.
	/// </summary>
	void SplashActivate(){
		timer = delay;
		if(currentIndex >= smallSplashes.Count){
			currentIndex = 0;
			timer = circleDoneDelay;
		}

		GameObject smallSplash = smallSplashes[currentIndex++];
		GameObject newSplash = Instantiate(splashPrefab) as GameObject;
		newSplash.transform.position = smallSplash.transform.position;
		newSplash.SetActive (true);
		newSplash.GetComponent<ParticleSystem>().Play();

		if(timer == circleDoneDelay)
			currentIndex = 0;
	}

	// Update is called once per frame
	void Update () {
		timer -= Time.deltaTime;
		if(timer <= 0){
			SplashActivate();
		}
	}
}
