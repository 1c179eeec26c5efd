using UnityEngine;

public class CameraFovX : MonoBehaviour
{
	public float fovX;

	void Start()
	{
	}

	void Update()
	{
		// Keeps the horizontal angle at fovX by deriving vertical FOV from the aspect through the
		// tangents of the half angles; e.g. 90 at aspect 1.5 gives about 67.4.
		gameObject.camera.fieldOfView = (float)(2 * System.Math.Atan(System.Math.Tan(fovX * System.Math.PI / 360) / gameObject.camera.aspect) * 180 / System.Math.PI);
	}
}
