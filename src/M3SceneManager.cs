/*
 * Switches scenes by loading each one additively and destroying the previous scene's camera and
 * scene holder, which it finds by name. LoadScene records the previous name, then starts a
 * coroutine. The coroutine shows a loader, calls AboutToDestroy on the old holder, destroys the
 * old objects and loads the new scene. It then gives the new camera to M3InputManager and calls
 * Init with the parameter. The instance is set in Awake, so GetInstance throws before then.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class M3SceneManager : MonoBehaviour
{
	public string CameraName = "Camera";
	public string SceneHolderName = "SceneHolder";
	public Transform MiniLoaderPerfab;
	private string currentSceneName;
	private string prevSceneName;
	private Transform miniLoader;

	/// <summary>
	/// Supplies the world number appended to "AdvScene" when no level is selected.
	/// </summary>
	public delegate int GetLastUnlocedkWorldIdDelegate();
	private GetLastUnlocedkWorldIdDelegate getLastUnlocedkWorldIdDelegate; 

	public void SetGetLastUnlockedWorldIdCallback(GetLastUnlocedkWorldIdDelegate getLastUnlockedWorldId)
	{
		getLastUnlocedkWorldIdDelegate = getLastUnlockedWorldId;
	}

	public bool removeUnusedAssetsWhenSwitchingScenes = true;

	private enum State
	{
		Normal,
		Loading,
		WaitingForUserResponse
	}

	/// <summary>
	/// Any state other than Normal makes LoadScene ignore the call.
	/// </summary>
	private State state;
	// Use this for initialization
	void Awake ()
	{
		instance = this;
	}

	#region Singleton
	private static M3SceneManager instance;

	public static M3SceneManager GetInstance()
	{
		if(instance == null)
		{
			throw new UnityEngine.MissingReferenceException("M3SceneManager instance does not exist");
		}
		
		return instance;
	}
	
	public static bool HasInstance()
	{
		return (instance != null);
	}
	#endregion

	public void LoadPreviousScene(string parameter = null)
	{
		if(string.IsNullOrEmpty(prevSceneName))
		{
			// A level the game opened at start-up has no previous scene: the map is the way out.
			LoadScene("AdvScene", parameter);
			return;
		}

		LoadScene(prevSceneName, parameter);
	}

	public void LoadScene(string sceneName, string param = null)
	{
		// Requests made during a load are dropped; the coroutine restores Normal only at its very
		// end.
		if(state != State.Normal)
		{
			return;
		}

		state = State.Loading;
		// The stored name is the suffixed one, so LoadPreviousScene later passes e.g. "AdvScene2",
		// which is not suffixed again.
		prevSceneName = currentSceneName;
		currentSceneName = sceneName;

		// Note! We automatically append a world id number whenever the AdvScene is specified.
		// This is just hotfix for now
		if (currentSceneName == "AdvScene")
		{
			// For example, a selected level in world 2 turns "AdvScene" into "AdvScene2".
			if (LevelDataManager.GetSelectedLevelData () != null)
			{
				currentSceneName += LevelDataManager.GetWorldIdByLevelId (LevelDataManager.GetSelectedLevelData ().id);
			}
			else
			{
				currentSceneName += getLastUnlocedkWorldIdDelegate ();
			}
		}

		StartCoroutine(loadSceneCoroutine(currentSceneName, param));	
	}

	private IEnumerator loadSceneCoroutine(string targetSceneName, string param = null)
	{
		GameObject camera = GameObject.Find(CameraName);
		GameObject sceneHolder = GameObject.Find(SceneHolderName);

		// The "Prev" prefix lets the Find calls after loading match only the new scene's objects,
		// because Destroy takes effect only at the end of the frame.
		if(camera)
		{
			camera.name = "Prev" + CameraName;
		}

		if(sceneHolder)
		{
			sceneHolder.name = "Prev" + SceneHolderName;
		}
		
		instantiateMiniLoader(camera.transform.position);
		
		// Yields one frame after the loader is created, before the old scene is torn down.
		yield return 0;
		
		if(sceneHolder)
		{
			sceneHolder.GetComponent<M3BaseScene>().AboutToDestroy();
		}

		deleteObjectsAndUnloadResuoruce(camera, sceneHolder);

		// Both branches add the new scene to the loaded ones; the asynchronous one also waits
		// until loading completes.
		if (Application.HasProLicense ())
		{
			AsyncOperation async =Application.LoadLevelAdditiveAsync (targetSceneName);
			yield return async;
		}
		else
		{
			Application.LoadLevelAdditive (targetSceneName);
			yield return 0;
		}

		GameObject scene = GameObject.Find(SceneHolderName);
		M3BaseScene baseScene = scene.GetComponent<M3BaseScene>();
		
		baseScene.MainCamera.gameObject.SetActive(true);
		M3InputManager.GetInstance().Init(baseScene.MainCamera);
		
		
		yield return 0;
		
		// Init runs one frame after the camera is activated; three more frames pass before the
		// loader is removed.
		baseScene.Init(param);
		yield return 0;
		yield return 0;
		yield return 0;
		
		removeMiniLoader();
		
		state = State.Normal;
	}

	private void deleteObjectsAndUnloadResuoruce(params GameObject[] destroyObjects)
	{
		foreach(var destroyObject in destroyObjects)
		{
			if(destroyObject == null)
			{
				continue;
			}

			foreach(Transform child in destroyObject.transform)
			{
				Destroy(child.gameObject);
			}

			Destroy(destroyObject);
		}

		if(removeUnusedAssetsWhenSwitchingScenes)
		{
			Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}
	}

	private void instantiateMiniLoader(Vector3 cameraPosition)
	{
		Vector3 startPosition = new Vector3(cameraPosition.x, cameraPosition.y, 0);

		miniLoader = Instantiate(MiniLoaderPerfab, startPosition, Quaternion.identity) as Transform;
	}

	private void removeMiniLoader()
	{
		Destroy(miniLoader.gameObject);
	}

	private void setMiniLoaderPosition(Vector3 postion, float scale)
	{
		Vector3 newPosition = new Vector3(postion.x, postion.y, 0);

		miniLoader.position = newPosition;
		miniLoader.localScale = new Vector3(scale, scale, 1);
	}

	private void resetMiniLoaderLocalPosition()
	{
		miniLoader.localPosition = new Vector3(0, 0, 10);
	}
}
