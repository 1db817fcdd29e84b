/*
 * Copies tr's position each frame, but moves far below whenever tr is under height 40.5.
 */
using UnityEngine;

public class follow : MonoBehaviour {
	public Transform tr;
	void Update () {
		transform.position = tr.position;
		if (transform.position.y < 40.5){
			transform.position = new Vector3(0, -1000, 0);
		}
	}
}
