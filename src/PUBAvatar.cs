/*
 * Shows the child named after the active PUB's type, and picks it again whenever the UI controller
 * raises RestartPUBUI.
 */
using UnityEngine;

public class PUBAvatar : MonoBehaviour {
		
	[SerializeField]
	private PUBUIController pubUIController;

	// Use this for initialization
	void Start () {
		selectPUBAvartar();
	
		pubUIController.RestartPUBUI += HandleRestartPUBUI;
	}

	void HandleRestartPUBUI ()
	{
		// Hiding every child first leaves only the newly active PUB's child visible.
		deactivateAllPUB();

		selectPUBAvartar();
	}

	private void selectPUBAvartar()
	{
		PUB selectedPUB = FarmCubes.getInstance().PubCenterController.GetActivePUB();

		if(selectedPUB != null)
		{
			// Each PUB type needs a child whose name equals the type's ToString text.
			transform.FindChild(selectedPUB.Type.ToString()).gameObject.SetActive(true);
		}
	}

	private void deactivateAllPUB()
	{
		for(int count = 0; count < transform.childCount; count ++)
		{
			transform.GetChild(count).gameObject.SetActive(false);
		}
	}
	
	void OnDestroy()
	{
		if(pubUIController != null)
		{
			pubUIController.RestartPUBUI -= HandleRestartPUBUI;
		}
	}
}
