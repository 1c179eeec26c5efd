/*
 * Component that spawns a copy of the loader prefab on request and destroys that copy when asked
 * to hide it; instance is assigned only in Start.
 */
using UnityEngine;

public class ExtraMiniLoaderHelper : MonoBehaviour {

	public static ExtraMiniLoaderHelper instance;

	public Transform MiniLoaderPerfab;

	private Transform extraMiniLoader; 
	// Use this for initialization
	void Start () {
		instance = this;

	
	}// Start

	public void ShowExtraMiniLoader(bool show) {
		if (show) {
			extraMiniLoader = Instantiate(MiniLoaderPerfab) as Transform;
		} else {
			Destroy(extraMiniLoader.gameObject);
		}

	}
	
}
