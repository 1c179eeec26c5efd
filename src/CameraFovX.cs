using UnityEngine;

public class CameraFovX : MonoBehaviour
{
	public float fovX;

	void Start()
	{
	}

	void Update()
	{
		// Keeps the horizontal angle at fovX by deriving vertical FOV from the aspect; e.g. 90 at
		// aspect 1.5 gives 60.
		gameObject.camera.fieldOfView = fovX / gameObject.camera.aspect;
	}
}
