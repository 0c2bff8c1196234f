/*
 * Moves the camera toward a fixed offset from the object tagged FIRE each frame, after other
 * updates, easing both its position and its rotation.
 */
using UnityEngine;

public class LookAtFire : MonoBehaviour {
	public Transform target;
	public float distance = 20f;
	public float height = 3f;
	public float damping = 3f;
	public bool smoothRotation = true;
	public float rotationDamping = 10f;

	void Start () {
		target = GameObject.FindGameObjectWithTag("FIRE").transform;
	}

	void LateUpdate () 
	{
		// This is a point in the target's local space, so the offset turns with the fire's
		// transform.
		var wantedPosition = target.TransformPoint(-distance, height, 0);
		transform.position = Vector3.Lerp (transform.position, wantedPosition, Time.deltaTime * damping);		
		if (smoothRotation) 
		{
			var wantedRotation = Quaternion.LookRotation(target.position - transform.position, target.up);
			transform.rotation = Quaternion.Slerp (transform.rotation, wantedRotation, Time.deltaTime * rotationDamping);
		}
		
		else 
		{
			transform.LookAt (target, target.up);
		}
	}
}
