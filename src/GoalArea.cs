/*
 * Hides the fire-control UI when the scene loads and shows it when a vehicle enters this trigger.
 * On that entry it swaps which UI children are active, marks the level completed and stops
 * acceleration in the game manager. It also freezes the vehicle's rigidbody and hands the main
 * camera from the follow script to the fire-facing script.
 */
using System.Collections;
using UnityEngine;

public class GoalArea : MonoBehaviour {

	Camera mainCamera;
	GameObject uiroot;
	ArrayList disabledArray = new ArrayList();

	void Awake () 
	{
		mainCamera = GameObject.FindGameObjectWithTag("MainCamera").camera;
		uiroot = GameObject.FindGameObjectWithTag("UIROOT");

		// Only direct children of the UI root are visited; deeper descendants keep their own
		// active state.
		foreach (Transform child in uiroot.transform)
		{
			if (child.gameObject.name == "ControlFire" || child.gameObject.name == "ControlFire" || child.gameObject.name == "Water")
			{
				child.gameObject.SetActive(false);
			}
		}
	}

	void Start () {
	
	}

	void OnTriggerEnter (Collider other) {

		if (other.gameObject.tag == "VEHICLE")
		{
			foreach (Transform child in uiroot.transform)
			{
				// Every child is turned off first, so after the loop only the named ones are left
				// active.
				child.gameObject.SetActive(false);
				
				if (child.gameObject.name == "Camera" || child.gameObject.name == "ControlFire" || child.gameObject.name == "ControlFire" || child.gameObject.name == "Water")
				{
					child.gameObject.SetActive(true);
				}
			}
			Singleton<GameManager>.Instance.levelCompleted = true;
			Singleton<GameManager>.Instance.accelerating = false;
			other.gameObject.rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
			
			LookAtFire 	lookFire = mainCamera.GetComponent<LookAtFire>();
			SmoothFollow  smoothFollow = mainCamera.GetComponent<SmoothFollow>();
			
			smoothFollow.enabled = false;
			lookFire.enabled = true;
		}
	}
}
