using UnityEngine;

public class appendHighlightParticles : MonoBehaviour {

	// Use this for initialization
	void Awake () {
        // Scales the rate by 0.5 to 1.5, so a rate of 10 becomes 5 to 15.
        particleSystem.emissionRate *= Random.Range(0.5f, 1.5f);
	}
}
