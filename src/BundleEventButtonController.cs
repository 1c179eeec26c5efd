/*
 * Shows and hides this object's child buttons for bundle offers. A started bundle event or the
 * map's display request activates the matching button. A purchase or the map's dismiss request
 * hides it. Handlers are subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;

public class BundleEventButtonController : MonoBehaviour {

	public FarmCubesMapScene FarmCubeMap;
	
	// Use this for initialization
	void Start ()
	{
	    BundlePackageManager.BundleEventStarted += OnBundleEventStart;
	    BundlePackageManager.BundlePurchased += OnBundlePurchased;
		FarmCubeMap.DisplayBundleButton += OnBundleEventStart;
		FarmCubeMap.DismissBundleButton += OnBundleDismiss;
	}

    private void OnBundlePurchased(BundleEventData.BundleType type)
    {
            transform.FindChild(type + "Button").gameObject.SetActive(false);
    }


    void OnBundleEventStart(BundleEventData.BundleType bundleType)
    {		
		transform.FindChild(bundleType + "Button").gameObject.SetActive(true);
	}

	void OnBundleDismiss(string popupName){
		transform.FindChild(convertPopupNameToBunttonName(popupName)).gameObject.SetActive(false);
	}

	string convertPopupNameToBunttonName(string popupName){
		// Keeps the text before the first "Popup", so "HeartPackPopup" becomes "HeartPackButton".
		// A name without "Popup" gives IndexOf -1, and Remove then throws.
		string replacememt=	popupName.Remove(popupName.IndexOf("Popup"));	
		return replacememt+"Button";
	}

	void OnDestroy()
	{
	    BundlePackageManager.BundleEventStarted -= OnBundleEventStart;
	    BundlePackageManager.BundlePurchased -= OnBundlePurchased;
		FarmCubeMap.DisplayBundleButton -= OnBundleEventStart;
		FarmCubeMap.DismissBundleButton -= OnBundleDismiss;
	}
}
