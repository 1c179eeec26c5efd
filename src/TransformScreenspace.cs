/*
 * Scales the object by the ratio of the screen's aspect to a reference aspect and computes a
 * vertical offset for shifting it up or down. Start must run before the Constrain methods, because
 * it records the start position and offset.
 */
using UnityEngine;

public class TransformScreenspace : MonoBehaviour {
	public Vector2 defaultAspect;
	public float defaultScaleFactor;

	private Vector3 startPosition;
	private float yOffset;

	// Use this for initialization
	void Start () {
		startPosition = transform.localPosition;
		ScaleToScreenspace();
	}

	void ScaleToScreenspace() {
		float objectAspect = defaultAspect.x / defaultAspect.y;
		float screenAspect = (float)Screen.width / (float)Screen.height;
		// For example, a 16:9 reference (1.778) on a 2.111 screen gives 1.19, so the scale is 1.19
		// times defaultScaleFactor.
		float aspectRatioDifference = screenAspect / objectAspect;
		Vector3 scaleVector = Vector3.one * aspectRatioDifference * defaultScaleFactor;
		transform.localScale = scaleVector;
		yOffset = (1.0f / screenAspect - 1.0f / objectAspect) * screenAspect * Camera.main.orthographicSize;
	}

	public void ConstrainCenter() {
		transform.localPosition = startPosition;
	}

	public void ConstrainTop() {
		transform.localPosition = startPosition + Vector3.up * yOffset;
	}

	public void ConstrainBottom() {
		transform.localPosition = startPosition + Vector3.down * yOffset;
	}
}
