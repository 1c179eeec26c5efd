/*
 * Base for scene-holder components: the scene manager calls Init after loading and AboutToDestroy
 * before removal.
 */
using UnityEngine;

public class M3BaseScene : MonoBehaviour {

	public Camera MainCamera;
	
	public virtual void Init(string param = null)
	{
	
	}
	
	public virtual void AboutToDestroy()
	{
	
	}
}
