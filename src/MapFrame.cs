/*
 * Defines a Width by Height rectangle centred on this object. Start adds two child markers at the
 * upper-right and lower-left corners, and Left, Bottom, Right and Top read their world positions,
 * so the edges follow the object when it moves. These edge properties work only after Start has
 * run. OnDrawGizmos draws the same rectangle in the editor.
 */
using UnityEngine;

public class MapFrame : MonoBehaviour
{
	// Take in width
	public float Width;
	public float Height;

	public float MaxWidth;
	public float MaxHeight;

	Transform UpperRight;
	Transform LowerLeft;

	public float Left { get { return LowerLeft.position.x; } }
	public float Bottom { get { return LowerLeft.position.y; } }
	
	public float Right { get { return UpperRight.position.x; } }
	public float Top { get { return UpperRight.position.y; } }

	void Start()
	{
		UpperRight = new GameObject( "UR" ).transform;
		UpperRight.parent = this.transform;
		UpperRight.localPosition = new Vector3(Width/2, Height/2, 0);

		LowerLeft = new GameObject( "LL" ).transform;
		LowerLeft.parent = this.transform;
		LowerLeft.localPosition = new Vector3(-Width/2, -Height/2, 0);
	}

	void OnDrawGizmos()
	{
		Vector3 pos = this.transform.position;
		
		// With Width 10 and the object at x = 0, the lines run from x = -5 to x = 5.
		float halfWidth	= Width / 2;
		float halfheight = Height / 2;
		
		Vector3[] plotPoints = new Vector3[4];
		plotPoints[0] = new Vector3( pos.x-halfWidth, pos.y-halfheight, pos.z );
		plotPoints[1] = new Vector3( pos.x+halfWidth, pos.y-halfheight, pos.z );
		plotPoints[2] = new Vector3( pos.x+halfWidth, pos.y+halfheight, pos.z );
		plotPoints[3] = new Vector3( pos.x-halfWidth, pos.y+halfheight, pos.z );
		
		Gizmos.DrawLine( plotPoints[0], plotPoints[1] );
		Gizmos.DrawLine( plotPoints[1], plotPoints[2] );
		Gizmos.DrawLine( plotPoints[2], plotPoints[3] );
		Gizmos.DrawLine( plotPoints[3], plotPoints[0] );
	}
	
}
