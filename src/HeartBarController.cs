using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeartBarController : SwfScreen {

	#region Fields

	// Reference to the UserItem controller
	private UserItemController userItemController;

	// Cached time span
	private System.TimeSpan oldTimeSpan = System.TimeSpan.MaxValue;
	#endregion


	#region Initialization and Destruction

	protected override void Start() {
	
		// Call base start
		base.Start();

		// Get ref to the UIC
		userItemController = UserItemHandler.GetInstance().Controller;

		// Start the update
		StartCoroutine("UpdateUI");
	
	}

	private void OnDestroy() {
		StopCoroutine("UpdateUI");
	}

	#endregion



	#region Update Methods

	// Updates UI periodically
	private IEnumerator UpdateUI() {
		while (true) {
			
			// Find remaining time for user item
			if (userItemController != null) {
				System.TimeSpan ts = userItemController.GetTimeToNextHeartFulfilment();

				// Update only if timer has changed
				if (oldTimeSpan != ts) {
					// A zero span means no refill is pending.
					if (ts != System.TimeSpan.Zero) {
						// Only minutes and seconds are shown, so hours are dropped: 1h05m30s
						// displays as "05:30".
						SetTextField("txtTimer", string.Format("{0:d2}:{1:d2}", ts.Minutes, ts.Seconds), "Shadow");
					}
					else {
						SetTextField("txtTimer", "FULL", "Shadow");
					}
					// Starting from MaxValue makes the first pass always write the timer text.
					oldTimeSpan = ts;
				}

				// Update hearts
				renderHearts(userItemController.Hearts);
			}

			// About twenty refreshes a second.
			yield return new WaitForSeconds(0.05f);
		}
	}

	public void SetVisible(string movieClipName, bool visible) {
		pumpkin.display.MovieClip mc = GetMovieClip(movieClipName);
		mc.visible = visible;
	}


	#endregion


	#region Render

	private void renderHearts(int hearts) {
		// Icons are numbered 01 to 05; with 3 hearts the first three show, values above 5 show
		// all, zero or less show none.
		for (int i = 1; i <= 5; i++) {
			SetVisible("iconHeart0" + i, i <= hearts);
		}
	}

	#endregion


	#region Event Handling

	protected override void handleClick(string buttonName) {
		switch(buttonName) {
		}
	}
	#endregion

}
