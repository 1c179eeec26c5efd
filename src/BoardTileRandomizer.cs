/*
 * On wake, shows each listed object with chance Likelyhood and scatters it at a random spot within
 * a one-unit tile.
 */
using System;
using UnityEngine;

public class BoardTileRandomizer : MonoBehaviour {
	private const float tileWidth = 1.0f;
	public GameObject[] RandomizableObjects;
	public float Likelyhood = 0.15f;

	void Awake() {
		for (var i = 0; i < RandomizableObjects.Length; i++) {
			var gameObj = RandomizableObjects[i];
			var appear = UnityEngine.Random.Range(0.0f, 1.0f);
			gameObj.SetActive(appear < Likelyhood);
			// Depth steps by 0.1 per index, so the third object sits at z -0.3, in front of the
			// first two.
			gameObj.transform.localPosition = new Vector3(UnityEngine.Random.Range(-tileWidth / 2,tileWidth /2), UnityEngine.Random.Range(-tileWidth/2,tileWidth/2), -0.1f * (i + 1));
		}
	}
}
