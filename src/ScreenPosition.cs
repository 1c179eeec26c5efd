/*
 * Places transforms at screen edges, corners or centre in world units for an orthographic camera,
 * and scales objects against an 800-pixel-wide baseline. The screen extents are computed once, at
 * construction.
 */
using UnityEngine;


public class ScreenPosition{
	private const float _CONST_PIXEL_TO_UNIT = 100f;
	private const float _CONST_BASELINE_DEVICE_WIDTH = 800f;
	
	public enum Constraint{	TOP, BOTTOM, LEFT, RIGHT, TOPLEFT, TOPRIGHT, 
							BOTTOMLEFT, BOTTOMRIGHT, CENTER }
	private float OthographicSize;
	private float ScreenAspectRatio;
								
	private float top			= 0;
	private float bottom		= 0;
	private float left			= 0;
	private float right			= 0;
	private float center		= 0;

	private static ScreenPosition instance;
	
	public ScreenPosition(Camera desiredCamera){		
		SetupAttribute(desiredCamera);						
	}
	
	private void SetupAttribute(Camera desiredCamera){				
		// Half height in world units equals orthographicSize, and half width is that times the
		// aspect ratio. E.g. 1600×900 with size 5 gives left −8.89, right 8.89, top 5, bottom −5.
		ScreenAspectRatio = (float) Screen.width / Screen.height;
		OthographicSize = desiredCamera.orthographicSize;
		top = OthographicSize;
		bottom = -OthographicSize;
		left = -ScreenAspectRatio * OthographicSize;
		right = ScreenAspectRatio * OthographicSize;
	}
	
	public Vector3 SetPosition(Transform obj, Constraint constraint){
		return SetPosition(obj, constraint, Vector3.zero);
	}
	
	public Vector3 SetPosition(Transform obj, Constraint constraint, float offsetX, float offsetY){
		return SetPosition(obj, constraint, new Vector3(offsetX, offsetY, 0));
	}

	public Vector3 SetPosition(Transform obj, Constraint constraint, Vector3 offset){
		Vector3 newPos = Vector3.zero;
		
		// Keeps the object's depth and changes only x and y.
		newPos.z = obj.position.z;
		
		switch (constraint) {
		case Constraint.TOP:
			newPos.x = 0;
			newPos.y = top;
			break;
		case Constraint.BOTTOM:
			newPos.x = 0;
			newPos.y = bottom;
			break;
		case Constraint.LEFT:
			newPos.x = left;
			newPos.y = 0;
			break;
		case Constraint.RIGHT:
			newPos.x = right;
			newPos.y = 0;
			break;
		case Constraint.TOPLEFT:
			newPos.x = left;
			newPos.y = top;
			break;
		case Constraint.TOPRIGHT:
			newPos.x = right;
			newPos.y = top;
			break;
		case Constraint.BOTTOMLEFT:
			newPos.x = left;
			newPos.y = bottom;
			break;
		case Constraint.BOTTOMRIGHT:
			newPos.x = right;
			newPos.y = bottom;
			break;
		case Constraint.CENTER:
			newPos.x = 0;
			newPos.y = 0;
			break;
		default:
			break;
		}
		
		newPos = newPos + offset;
		// Anchors are relative to Camera.main's x and y, while the extents come from the camera
		// given to the constructor.
		newPos += new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0);
		obj.position = newPos;		
		
		return newPos;
	}

	public float GetStretchRatio(Transform obj, float otho) {
		// E.g. width 1600, height 900, otho 4.5: 1600 / 800 = 2, then 900 / 2 / 100 = 4.5, so 4.5
		// / 4.5 = 1 and the ratio is 2.
		return (float)Screen.width / _CONST_BASELINE_DEVICE_WIDTH * (otho / ((float)Screen.height / 2f / _CONST_PIXEL_TO_UNIT));
    }

    public float StretchImage(Transform obj) {
		
		float newRatio = this.GetStretchRatio(obj, Camera.main.orthographicSize);
		// Scale is uniform in x and y; z stays at 1.
		obj.localScale = new Vector3(newRatio, newRatio, 1);
		
		return newRatio;		
    }
}
