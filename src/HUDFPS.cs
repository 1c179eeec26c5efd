/*
 * Averages the frame rate over fixed intervals and, in debug builds only, draws it in a
 * bottom-edge text field with a version label and CYROTOBundleData.CoreVersion.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
	public float updateInterval = 0.5F;

	private float accum;
	
	private int frames;

	private float timeleft;

    string fpsText = " ";

    public GameObject versionText;

	private void Start()
	{
		timeleft = updateInterval;
        versionText.GetComponent<TextMesh>().text = "Version: 1.17.09";
    }

	private void Update()
	{
		if (Debug.isDebugBuild) {
			timeleft -= Time.deltaTime;
			// Adds each frame's rate scaled by timeScale: at timeScale 1 and 0.02 s frames, each
			// frame adds 50.
			accum += Time.timeScale / Time.deltaTime;
			frames++;

			// Interval ended - update GUI text and start new interval
			if( timeleft <= 0.0 )
			{
				// frames is at least 1 here, since it was incremented just above.
				float fps = accum/frames;
				fpsText = fps.ToString() + " FPS";

				timeleft = updateInterval;
				accum = 0.0F;
				frames = 0;
			}
		}
	}

    void OnGUI() {
    	if (Debug.isDebugBuild) {
            GUI.TextField(new Rect(0, Screen.height - 20, 300, 20), "1.17.09" + " -- " + this.fpsText + " -- " + "CYROTO: " + CYROTOBundleData.CoreVersion);
        }
    }
}
