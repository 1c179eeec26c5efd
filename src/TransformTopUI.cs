using UnityEngine;

// ----------------------------------------------------------------------------------------------
// Board Dimesions
// ----------------------------------------------------------------------------------------------
// 
// 2280x1080				-> 0.53
// 2280x1080				-> 0.53
// 960x569					-> 0.59
// 2028x1440				-> 0.71
// 2048x1532				-> 0.745
// 2560x1600				-> 0.80
//
//
// ----------------------------------------------------------------------------------------------
// Notes
//
//   Z <- Forward
//   Y -> Up
//   X -> Right
//
//   orthographicSize => 1/2
//
// ---------------------------------------------------------------------------------------------

public class TransformTopUI : MonoBehaviour {
	public float ZDepth;
	public float ObjectWidth;
	public Vector2 WidestAspectRatio;
	public Camera UICamera;
	
	// Serialized scene
	[SerializeField] private FarmGameScene farmGameScene;
	
	/// <summary>
	/// fitBoardHeight must run first, because it sets UICamera.orthographicSize, which the scale
	/// and position below read.
	/// </summary>
	public void SetTopUITransform () {
		// Correction
		float objectAspect = WidestAspectRatio.x / WidestAspectRatio.y;
		
		// Iterative solution for  boardHeightUnit = top.position.y - bot.position.y
		fitBoardHeight(7, 8, 5.0f, 15.0f, 0.01f);
		
		// Scaling factor is biggest when aspects are the mismatch,
		// e,g, when object is wider, screen is taller...
		if (objectAspect >= screenAspectRatio()) {
			// Set Width relative to screen
			transform.localScale = relativeWidthScale(ObjectWidth);
		}
		else {
			// Calculate width that should fit, and use height to calculate scale
			float objectOriginalWidth = ObjectWidth / objectAspect;
			
			// Set Height relative to screen
			transform.localScale = relativeHeightScale(objectOriginalWidth);
		}
		
		// Set Position of top
		transform.localPosition = positionOfTop();
	}
	
	// Transformation ------------------------------------
	// Transform: Length relative to width of camera frustum
	private Vector3 relativeWidthScale(float width) {
		// 0.5*orthographicSize : width = scaleRatio : 1
		float scaleRatio = cameraWidth() / width;
		
		Vector3 scaleVector = Vector3.one * scaleRatio;
		return scaleVector;
	}
	
	// Transform: Length relative to height of camera frustum
	private Vector3 relativeHeightScale(float height) {
		// 0.5*orthographicSize : height = scaleRatio : 1
		float scaleRatio = cameraHeight() / height;
		
		Vector3 scaleVector = Vector3.one * scaleRatio;
		return scaleVector;
	}
	
	private Vector3 positionOfTop() {
		// Subtracting ZDepth * back moves the object ZDepth units forward. It sits at the top edge
		// of the camera view.
		Vector3 position = UICamera.transform.position
						 + UICamera.orthographicSize * Vector3.up
						 - ZDepth * Vector3.back;
		
		return position;
	}
	
	// Properties of camera frustum and screen
	private float cameraHeight() {
		float height = 2.0f * UICamera.orthographicSize;
		return height;
	}
	
	private float cameraWidth() {
		// Frustum width is 2 * orthographicSize * screen aspect.
		float width = cameraHeight() * screenAspectRatio();
		return width;
	}
	
	private float screenAspectRatio() {
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		return aspectRatio;
	}
	
	//<<< NOTE: Utility/TopUICamera.cs must NOT being used together with this
	
	//<<< Camera Viewport>>>
	//The supported screen resolution for FFP are 2280x1080 (2.111),1920x1080(1.778),1136x640(1.775),1280x800(1.6), 960x640(1.5)

/*=============== UI LAYOUT CHANGES (FIT WIDTH) ============= 
	User Interface:
	The Height of the device screen is Device::fullResolution.y. 
	The Width of the device is Device::fullResolution.x,which needs recalculating(in following scenes).
	The whole screen(Width * Height) should be form by the following elements:
	1.The matrix(Width * Now it's 7 and 5.5 lines)
	2.Left top corner(Energy and Friend point)
	3.Right top corner(3 main buttons)
	4.Shop and Diary Popups(also a small command bar)
	5.GOLD EGG please.
*///==============================================================
	
	
	
	
	bool fitBoardHeight(int boardWidthUnit,int boardHeightUnit,float marginWidth=0.0f,float marginHeight=0.0f,float threshold=0.01f){
		
		float Width=(float)Screen.width - (marginWidth*2);
		// Makes boardWidthUnit world units span the width minus both pixel margins. Example:
		// 1920x1080 with margin 5 gives 1080*7/(1910*2) ≈ 1.98.
		float orthographicSizeX=((float)Screen.height*(float)boardWidthUnit)/(Width*2);
		
		ScreenPosition screenPosition=new ScreenPosition(UICamera);
		// Pixels per world unit at this camera size.
		float unitToScreenRatio=(float)Screen.height/(orthographicSizeX*2);
		
		float topGUIHeight=235*screenPosition.GetStretchRatio(transform.FindChild("TopGUI"),orthographicSizeX)/100;

		float boardHeight=(float)boardHeightUnit;
		float boardMarginHeight = marginHeight*2/unitToScreenRatio;
		boardHeight+=boardMarginHeight;
		float screenHeight=(float)Screen.height/unitToScreenRatio;
		float height=screenHeight-topGUIHeight;


		// Runs only when the board plus margins is taller than the space below the top GUI. Top
		// GUI height and margin both depend on the camera size, so they are recomputed until the
		// height changes by no more than threshold.
		while(height < boardHeight){
			float newHeight=boardHeight;
			newHeight=newHeight+topGUIHeight;
			// Orthographic size is half the visible height, so board plus top GUI exactly fills
			// the screen.
			orthographicSizeX=newHeight/2;
			unitToScreenRatio=(float)Screen.height/(orthographicSizeX*2);
			
			topGUIHeight=235*screenPosition.GetStretchRatio(transform.FindChild("TopGUI"),orthographicSizeX)/100;
			
			boardHeight=(float)boardHeightUnit;
			boardMarginHeight = marginHeight*2/unitToScreenRatio;
			boardHeight+=boardMarginHeight;
			screenHeight=(float)Screen.height/unitToScreenRatio;
			float NewHeight = screenHeight-topGUIHeight;
			
			if(Mathf.Abs(height-NewHeight)<=threshold) {
				break;	
			} else {
				height = NewHeight;
			}
		}
		
		// Both cameras get the same size so UI and board stay aligned.
		farmGameScene.MainCamera.orthographicSize=orthographicSizeX;
		UICamera.orthographicSize=orthographicSizeX;
		// The y expression reduces to -3.5 + topGUIHeight/2, which moves the board centre halfway
		// between the top GUI and the screen bottom.
		farmGameScene.MainCamera.transform.position = new Vector3(3,-3.5f-(screenHeight/2-topGUIHeight-boardHeight/2-(screenHeight-topGUIHeight-boardHeight)/2),farmGameScene.MainCamera.transform.position.z);
		return false;
	}

	// Fit Width for All Resolutions
	void fitBoardWidth(int BoardWidthUnit,float MarginWidth=0.0f){//The 'Ratio' here refers to the Width/Height ratio(550/960)

		float Width=(float)Screen.width - (MarginWidth*2);
		float orthogonicSizeX=((float)Screen.height*(float)BoardWidthUnit)/(Width*2);//Flexible CameraSize
		
		farmGameScene.MainCamera.orthographicSize=orthogonicSizeX;
		UICamera.orthographicSize=orthogonicSizeX;
	}
}
