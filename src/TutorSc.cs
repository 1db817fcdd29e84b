/*
 * Waits six seconds, then moves the object up 230 local units per second.
 */
using UnityEngine;
public class TutorSc : MonoBehaviour {
    float t;
    void Update() {
        t += Time.deltaTime;
        if (t > 6f )
        {
            transform.localPosition += new Vector3(0,230 * Time.deltaTime,0);
        }
    }
}
