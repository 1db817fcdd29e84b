/*
 * On the first trigger entry by a playercat-tagged collider, the Rigidbody is launched upward and
 * spun, once only.
 */
using UnityEngine;

public class RotateOnTriggerEnter : MonoBehaviour {
	private bool x;
	void OnTriggerEnter(Collider col){
		if (x == false && col.tag == "playercat"){
			x = true;
			GetComponent<Rigidbody>().AddForce(new Vector3(0, 1400, 0));
			GetComponent<Rigidbody>().AddTorque(new Vector3(30000, 0, 0));
		}
	}
}
