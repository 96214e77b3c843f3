/*
 * Each frame, moves the shadow to the target's world position, then overwrites the shadow's local
 * y with constantZ. The shadow therefore tracks the target while its height under its parent stays
 * fixed.
 */
using UnityEngine;

public class GachaShadowController : MonoBehaviour 
{
	public Transform target;
	public Transform shadow;

	public float constantZ;
	
	
	
	// Update is called once per frame
	void Update () 
	{
			
		if (null != target && null != shadow)
		{
			shadow.position = new Vector3( target.position.x , target.position.y , target.position.z ) ;
			
			shadow.localPosition = new Vector3( shadow.localPosition.x ,  constantZ , shadow.localPosition.z ) ;
		}
			
		
	}
		
		
}
