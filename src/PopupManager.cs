/*
 * Scene singleton that spawns popups from prefabs named after PopupType values, reusing pooled
 * instances, and keeps a stack of active popups with the top at index 0. A new popup is placed
 * ZStep in front of the current top, and the old top is backgrounded and input-blocked. Dismissal
 * reverses this, then pools or destroys the popup. PopupPresented reports true when the stack goes
 * from empty to one, and false when it empties. Escape, which Android's back button raises, goes
 * to the top popup.
 */
using System;
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;

public class PopupManager: MonoBehaviour {
	
	public Camera UICamera;

	public GameObject[] popupPrefabs;
	public GameObject[] precreatePopupsForPool;

	/// <summary>
	/// Set at the end of Start; the static SpawnPopup and isSpawned dereference it without a null
	/// check.
	/// </summary>
	private static PopupManager inst;

	public event Action<bool> PopupPresented;
	
	/// <summary>
	/// Each new popup's z is the top's z plus this value: with a top at 0 the next is at -1, then
	/// -2.
	/// </summary>
	public float ZStep = -1;

	private List<SwfPopup> popups = new List<SwfPopup>();
	/// <summary>
	/// Keyed by the popup component's type name and holding one instance per key; Dictionary.Add
	/// throws if that key is already pooled.
	/// </summary>
	private Dictionary<String, SwfPopup> popupPool = new Dictionary<String, SwfPopup>();
	private List<SwfPopup> activePopupStack;

    public static bool PopupsArePresent {
        get {
            if (inst == null) {
                return false;
            }
            if (inst.activePopupStack == null) {
                return false;
            }
            return inst.activePopupStack.Count > 0;
        }
    }

	public void Start()
	{
        // A manager already registered has its popups killed and raises PopupPresented(false)
        // before this one takes over.
        if (inst != null)
        {
            inst.removeAllPopups();
        }

	    precreatePopups();
		inst = this;
	}

    void Update() {
        
        // On android, back button triggers escape
        if (Input.GetKeyUp(KeyCode.Escape)) {
            // Always dismiss the top
            if(PopupsArePresent) {
                activePopupStack[0].OnAndroidBack();
            }
        }

    }

    public static PopupManager GetInstance() {
        return inst;
    }


    public static SwfPopup SpawnPopup(PopupType popup, object parameter = null, Action<SwfPopup, Dictionary<string, string>> callback = null)
	{
		return inst.SpawnPopupInternal (popup, parameter, callback);
	}

    /// <summary>
    /// Matches the exact runtime type only, so a subclass of T does not count.
    /// </summary>
    public static bool isSpawned<T>() {
        if (inst.activePopupStack == null)
            return false;

        foreach (var activePopup in inst.activePopupStack)
        {
            if (activePopup.GetType() == typeof(T))
                return true;
        }
        return false;
    }

    SwfPopup SpawnPopupInternal(PopupType popup, object parameter = null, Action<SwfPopup, Dictionary<string, string>> callback = null)
	{		
		// The prefab name must equal the enum name, for example PopupType.BuyGoldPopup needs a
		// prefab named "BuyGoldPopup".
		GameObject popupPrefab = Array.Find (popupPrefabs, p => p != null && p.name == popup.ToString());

		if(popupPrefab == null)
		{
			Debug.LogError("Popup Name " + popup + " Not found in PopupInSceneManager");
			return null;
		}

		return SpawnPopupInternal(popupPrefab, parameter, callback);
	}

    private float calculateScaleFactor() {
        // With orthographic size 6.4 on a 10:16 screen the factor is 1; on 1080x1920 (ratio
        // 0.5625) it is 0.5625/0.625 = 0.9.
        float orthoScaleFactor = UICamera.orthographicSize/6.4f;
        float screenRatio = (float)Screen.width/Screen.height;
        float newResolutionRatio = 10.0f/16.0f;
        return screenRatio/newResolutionRatio * orthoScaleFactor; 
    }

    SwfPopup SpawnPopupInternal(GameObject prefab, object parameter = null, Action<SwfPopup, Dictionary<string,string>> callback = null)
	{

        Debug.Log("Spawning: "+prefab.name);

		GameObject objPopup = GetPopupFromPool(prefab);
		
		if (objPopup == null)
			objPopup = createPopup(prefab);

		SwfPopup popupClass = objPopup.GetComponent<SwfPopup> ();

        // Init runs before the stack changes, so the popup has its parameter before any lifecycle
        // call.
        popupClass.Init(parameter);
		if (activePopupStack == null) {
			activePopupStack = new List<SwfPopup>();
		}
		if (activePopupStack.Count > 0) {

			// Move the new popup in front of the top popup in the render order
			setObjectZ(objPopup.gameObject, activePopupStack[0].transform.position.z + ZStep);

			// Do animations on top popup
			activePopupStack[0].DidMoveToBackground();
			activePopupStack[0].BlockInput(true);
		}

		// Prepare new popup
		activePopupStack.Insert(0, popupClass);
		// Raised only when this is the first popup on a previously empty stack.
		if (activePopupStack.Count == 1 && PopupPresented != null) {
			PopupPresented(true);
			
		}
		popupClass.DidBecomeActive ();
		popupClass.DidMoveToForeground();

		// Popup bookkeeping is registered before the caller's callback is added.
		popupClass.ListenForDismiss ((dyingPopup, returnDict) =>
		                             {
					// Check if the dying popup is the top one
					if(activePopupStack[0] == dyingPopup)
					{
						// Do animations on top popup
						dyingPopup.DidMoveToBackground();

						// Index 1 is still the next popup because the dying one has not been
						// removed yet.
						if (activePopupStack.Count > 1)
							activePopupStack[1].DidMoveToForeground();
					}

					// Remove from stack
                activePopupStack.Remove(dyingPopup);

					// If it was the last one, no popups remain
					if(activePopupStack.Count == 0)
					{
						// The last popup was dismissed
						dyingPopup.DidBecomeDeactive();

						if (dyingPopup.ShouldBePooled)
							putBackInPool(dyingPopup);
						else
							Destroy(dyingPopup.gameObject);

						// Inform everyone that there are no popups
						if (PopupPresented != null)
							PopupPresented(false);
					}
					else
					{
						// There are more popups, change input blocking
						setInputBlocking();

						// Finish dying
						dyingPopup.DidBecomeDeactive();

						if (dyingPopup.ShouldBePooled)
							putBackInPool(dyingPopup);
						else
							Destroy(dyingPopup.gameObject);
					}
		});

        popupClass.ListenForDismiss(callback);

        // The top popup takes input and every popup beneath it is blocked.
        setInputBlocking();
		return popupClass;
	}

	void setInputBlocking()
	{
		// Assumes a non-empty stack; both callers run it only while at least one popup remains.
		activePopupStack [0].BlockInput (false);
		for(int n = 1; n < activePopupStack.Count; n++)
		{
			activePopupStack[n].BlockInput(true);
		}
	}

	private void precreatePopups()
	{
        foreach (GameObject popup in precreatePopupsForPool)
        {
            GameObject precreated = createPopup(popup);
            SwfPopup popupClass = precreated.GetComponent<SwfPopup> ();
			
			// Cache down there
			putBackInPool(popupClass);
        }
	}


    private GameObject createPopup (UnityEngine.Object popup)
	{
        // Spawned at the manager's position, parented to it, and scaled in x and y for the current
        // screen.
        GameObject objPopup = Instantiate (popup, gameObject.transform.position, Quaternion.identity) as GameObject;
        objPopup.transform.parent = gameObject.transform;
        float scaleFactor = calculateScaleFactor();
        objPopup.transform.localScale = new Vector3(scaleFactor, scaleFactor, 1);
        return objPopup;
	}
	
	void setObjectZ(GameObject popup, float z)
	{
		popup.transform.position = new Vector3 (
			popup.transform.position.x,
			popup.transform.position.y,
			z);
	}

	private GameObject GetPopupFromPool (GameObject prefab)
	{
		GameObject objPopup = null;
		
		SwfPopup popupClass = prefab.GetComponent<SwfPopup>();
		// The key comes from the component's class, so prefabs sharing a popup class share one
		// pool slot.
		String type = popupClass.GetType().ToString();
		
		// If Popup exists in Pool, use it.
		if(popupPool.ContainsKey(type))
		{
			objPopup = popupPool[type].gameObject;
			objPopup.SetActive(true);
			// Taking the instance out of the pool means a second spawn of the same type while it
			// is active builds a new instance.
			popupPool.Remove(type);
		}
		
		return objPopup;
	}
	
	private void putBackInPool (SwfPopup popup)
	{
		popup.gameObject.SetActive (false);
		popupPool.Add (popup.GetType ().ToString (), popup);
	}

	private void removeAllPopups()
	{
		// Clearing inst makes PopupsArePresent report false from here on.
		inst = null;

        popups.RemoveAll(x =>
        {
            x.Kill();
            return true;
        });

		popups = null;

		if (PopupPresented != null)
			PopupPresented (false);
	}
}
