/*
 * Counts lifeTime down by game time and destroys its GameObject at zero.
 */
using UnityEngine;

public class Bomb : MonoBehaviour
{
	public float lifeTime;

	void Update()
	{
		lifeTime -= M3Time.deltaTime;
		if( lifeTime <= 0 )
		{
			GameObject.Destroy(this.gameObject);	
		}
	}

}
