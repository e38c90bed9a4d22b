using UnityEngine;

public class ParticleDestructor : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Removes the object on the first frame its particle system is not playing.
		if(!particleSystem.isPlaying)
		{
			Destroy(gameObject);
		}
	}
}
