/*
 * Reads mouse input in the editor and the first touch on devices, reporting press, release, hold
 * and position. A singleton is created on first request. It must receive a camera through Init
 * before GetInputPosition is used. The scene manager passes it each newly loaded scene's camera.
 */
using UnityEngine;


public class M3InputManager : MonoBehaviour
{
	/// <summary>
	/// True once Init has received a non-null camera.
	/// </summary>
	public bool IsInited
	{
		get
		{
			return mainCamera != null;
		}
	}
	
	private Camera mainCamera;
	
    #region Singleton
	private static M3InputManager instance;
	
	/// <summary>
	/// On the first call it creates a new GameObject that carries the component, so no scene setup
	/// is needed.
	/// </summary>
	public static M3InputManager GetInstance()
	{
		if(instance == null)
		{
			GameObject managerObject = new GameObject("M3InputManager");
			instance = managerObject.AddComponent<M3InputManager>();
		}
		
		return instance;
	}
	#endregion
	
	public void Init(Camera mainCamera)
	{
		this.mainCamera = mainCamera;
	}
	
	/// <summary>
	/// Written only by GetInputPressed and GetInputHold, so on devices it stays at the last
	/// position those calls saw.
	/// </summary>
	private Vector2 lastTouchPosition;
	public Vector2 GetInputPosition()
	{
		Vector2 screenInputPosition = GetScreenInputPosition();
		// Keeps only the X and Y of the ray's origin and drops the ray's direction and depth.
		Ray ray = mainCamera.ScreenPointToRay(screenInputPosition);
		Vector2 worldClickPosition = new Vector2(ray.origin.x, ray.origin.y);
		
		return worldClickPosition;
	}
	
	public Vector2 GetScreenInputPosition()
	{
		Vector2 touchPosition = Vector2.zero;
		
		if(Application.isEditor == true)
		{
			touchPosition = Input.mousePosition;
		}
		else
		{
			if(Input.touches.Length > 0)
			{
				touchPosition = Input.touches[0].position;
			}
			else
			{
				// With no active touch, the position recorded during an earlier press or hold is
				// returned instead of zero.
				touchPosition = lastTouchPosition;
			}
		}
		
		return touchPosition;
	}
	
	public bool GetInputPressed()
	{
		if(Application.isEditor == true)
		{
			return Input.GetMouseButtonDown(0);
		}
		
		if(Input.touches.Length == 0)
		{
			return false;
		}
		
		
		lastTouchPosition = Input.touches[0].position;
		return (Input.touches[0].phase == TouchPhase.Began);
	}
	
	public bool GetInputReleased()
	{
		if(Application.isEditor == true)
		{
			return Input.GetMouseButtonUp(0);
		}
		
		if(Input.touches.Length == 0)
		{
			return false;
		}
		
		return (Input.touches[0].phase == TouchPhase.Ended);
	}
	
	public bool GetInputHold()
	{
		if(Application.isEditor == true)
		{
			return Input.GetMouseButton(0);			
		}
		
		if(Input.touches.Length == 0)
		{
			return false;
		}
		
		lastTouchPosition = Input.touches[0].position;
		// True for any phase except Ended, including Began, Moved, Stationary and Canceled.
		return !(Input.touches[0].phase == TouchPhase.Ended);
	}
}
