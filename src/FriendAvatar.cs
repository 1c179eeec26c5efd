/*
 * Toggles a friend-picture frame animation when the player taps a collider. Each input press that
 * hits CollisionBox flips the expanded state and fires a press or unpress trigger chosen by
 * numberToDisplay, which getNumberToDisplay must set first; while that count is zero, taps do
 * nothing.
 */
using UnityEngine;

public class FriendAvatar : MonoBehaviour 
{
	public bool EnableInput;
	public Transform[] FriendAvatars = new Transform[2];
	public BoxCollider CollisionBox;
	public Camera InputCamera;
	public Animator Anim;

	private bool isExpanded;


	private int numberToDisplay;

	private int friendPress1	= Animator.StringToHash("FriendPress1");
	private int friendPress2	= Animator.StringToHash("FriendPress2");
	private int friendUnPress1	= Animator.StringToHash("FriendUnPress1");
	private int friendUnPress2	= Animator.StringToHash("FriendUnPress2");

	private void Start() 
	{
	}

	private void Update() 
	{
		if (EnableInput && M3InputManager.GetInstance().GetInputPressed())
		{
			// With nothing to display a tap changes nothing, so the next tap still expands.
			if (numberToDisplay != 0 && CheckColliderHitTest())
			{
				isExpanded = !isExpanded;
				if (isExpanded)
				{
					displayPictureFrame(true);
				}
				else
				{
					displayPictureFrame(false);
				}
			}
		}
	}

	private bool CheckColliderHitTest () 
	{
		Camera cam = InputCamera != null ? InputCamera : Camera.main;
		Ray ray = cam.ScreenPointToRay(M3InputManager.GetInstance().GetScreenInputPosition());
		RaycastHit hit;
		// Tests only CollisionBox, within 70 units along the ray; falls back to Camera.main when
		// no input camera is assigned.
		bool collides = CollisionBox.Raycast (ray, out hit, 70.0f);
		return collides;
	}

	private void displayPictureFrame(bool display)
	{
		// With nothing to display no trigger is fired.
		if (numberToDisplay == 0)
		{
			return;
		}

		if (display)
		{
			if (numberToDisplay == 2)
			{
				Anim.SetTrigger(friendPress2);
			}
			else
			{
				Anim.SetTrigger(friendPress1);
			}
		}
		else
		{
			if (numberToDisplay == 2)
			{
				Anim.SetTrigger(friendUnPress2);
			}
			else
			{
				Anim.SetTrigger(friendUnPress1);
			}
		}
	}

	/// <summary>
	/// Maps a count to the frames shown and stores it: 3 gives 2, 2 gives 1, and anything else
	/// gives 0, which disables toggling.
	/// </summary>
	public int getNumberToDisplay(int number)
	{
		if (number == 3 || number == 2)
		{
			return numberToDisplay = number - 1;
		}
		return numberToDisplay = 0;
	}
}
