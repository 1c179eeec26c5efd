/*
 * Draws m_SplashLogo translucent in the screen's bottom-right corner, inset by padding pixels,
 * from OnGUI.
 */
using UnityEngine;

public class UniSWFWaterMarkLogo : MonoBehaviour {

	public Texture m_SplashLogo;

	protected float m_LastLogoClick = 0.0f;

	public float padding = 10;

	void OnGUI() {
		Rect pos = new Rect(
			(Screen.width - m_SplashLogo.width - padding),
			(Screen.height - m_SplashLogo.height - padding), 
			m_SplashLogo.width,
			m_SplashLogo.height);
		
		
		// OnGUI runs for several event types each frame; drawing only on Repaint draws the logo
		// once per frame.
		if (Event.current.type.Equals (EventType.Repaint)) {
			Graphics.DrawTexture(
				pos,
				m_SplashLogo,
				new Rect(0,0,1,1),
				0,0,0,0,
				new Color(0.5f, 0.5f, 0.5f, 0.25f));
		}
	}
	
}
