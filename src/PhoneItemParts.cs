/*
 * Common base so PhoneItem can fill either bubble half alike.
 */
using UnityEngine;

public abstract class PhoneItemParts : MonoBehaviour
{
	public abstract void Set( TalkCommand cmd );
}
