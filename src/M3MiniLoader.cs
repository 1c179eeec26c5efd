/*
 * Each frame, keeps this object's X and Y scale at the main camera's orthographic size divided by
 * five, e.g. size 10 gives 2.
 */
using UnityEngine;

public class M3MiniLoader : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		if(Camera.main != null)
		{
			if(transform.localScale.x != Camera.main.orthographicSize / 5)
			{
				transform.localScale = new Vector3(Camera.main.orthographicSize / 5, Camera.main.orthographicSize / 5, 1);;
			}
		}
	}
}
