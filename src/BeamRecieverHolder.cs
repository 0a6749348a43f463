/*
 * Links a collider's GameObject to the receiver that beams hitting it notify.
 */
using UnityEngine;

public class BeamRecieverHolder : MonoBehaviour
{
	public BeamReciever reciever;
}
