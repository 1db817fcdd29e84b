/*
 * Animates three bears: the first stays in place and repeats a claw attack at random intervals,
 * while the second and third walk back and forth along their local z axis. Each walker walks
 * forward until z passes its end value, turns 180 degrees in place, walks back until z drops below
 * zero, then turns back to 0. The turning flags carry each walker's phase between frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BearController : MonoBehaviour
{
    public Transform bear1;
    public Transform bear2;
    public Transform bear3;

    private Animation anim1;
    private Animation anim2;
    private Animation anim3;
    /// <summary>
    /// Far turning point for bear2 and bear3 in local z, set in Awake; the near turning point is 0.
    /// </summary>
    private float endZ2;
    private float endZ3;

    /// <summary>
    /// At most one flag of each pair is set, and while one is set that bear rotates in place
    /// without moving.
    /// </summary>
    private bool turningBack2;
    private bool turningForward2;
    private bool turningBack3;
    private bool turningForward3;

    /// <summary>
    /// Walking speed in units per second and turning speed in degrees per second, so a half turn
    /// takes about one second.
    /// </summary>
    private float speed = 1.5f;
    private float speedRot = 180f;

    void Awake ()
    {
        anim1 = bear1.GetComponent<Animation>();
        anim1["4LegsClawsAttackL"].wrapMode = WrapMode.Once;
        anim1["4LegsClawsAttackL"].speed = 0.7f;
        anim1["4LegsGetHit"].wrapMode = WrapMode.Once;

        anim2 = bear2.GetComponent<Animation>();
        endZ2 = 10f;

        anim3 = bear3.GetComponent<Animation>();
        endZ3 = 5.25f;
    }

    // Use this for initialization
    void Start ()
    {
        StartCoroutine("Bear1Routine");

        anim2.Play("walk");

        anim3.Play("walk");

	}

    /// <summary>
    /// A bear counts as facing backward only when the y component of its local rotation quaternion
    /// is exactly 1 or -1, as a pure 180-degree yaw gives; any angle in between counts as forward,
    /// so the turn code snaps to exactly 0 or 180.
    /// </summary>
    private bool goesForward(Transform bear)
    {
        float y = bear.localRotation.y;
        if (y < 1.0f && y > -1.0f)
            return true;

        return false;
    }

    // Update is called once per frame
    void Update ()
    {
        float endpoint2 = bear2.localPosition.z;
        float endpoint3 = bear3.localPosition.z;

        float currentSpeed2 = Time.deltaTime * speed;
        float currentSpeed3 = Time.deltaTime * speed;

        float currentRot2 = bear2.localEulerAngles.y;
        float currentRot3 = bear3.localEulerAngles.y;

        float currentRotSpeed = Time.deltaTime * speedRot;

        if (turningBack2)
        {
            if (currentRot2 < 180f)
                bear2.Rotate(0, currentRotSpeed, 0, Space.Self);
            else
            {
                bear2.localEulerAngles = new Vector3(0, 180, 0);
                turningBack2 = false;
            }
        }else if (turningForward2)
        {
            // Stops one step early instead of crossing 0, where eulerAngles would wrap to near 360
            // and this test would never end.
            if (currentRot2 - currentRotSpeed > 0)
                bear2.Rotate(0, -currentRotSpeed, 0, Space.Self);
            else
            {
                bear2.localEulerAngles = new Vector3(0, 0, 0);
                turningForward2 = false;
            }
        }
        else
        {
            // x and y are forced to 0, so the path lies on the parent's z axis whatever the bear's
            // starting x or y.
            bear2.localPosition = new Vector3(0, 0, goesForward(bear2) ? endpoint2 + currentSpeed2 : endpoint2 - currentSpeed2);

                turningBack2 = goesForward(bear2) && endpoint2 > endZ2;
                turningForward2 = !goesForward(bear2) && endpoint2 < 0;
        }

        if (turningBack3)
        {
            if (currentRot3 < 180f)
                bear3.Rotate(0, currentRotSpeed, 0, Space.Self);
            else
            {
                bear3.localEulerAngles = new Vector3(0, 180, 0);
                turningBack3 = false;
            }
        }
        else if (turningForward3)
        {
            if (currentRot3 - currentRotSpeed > 0)
                bear3.Rotate(0, -currentRotSpeed, 0, Space.Self);
            else
            {
                bear3.localEulerAngles = new Vector3(0, 0, 0);
                turningForward3 = false;
            }
        }
        else
        {
            bear3.localPosition = new Vector3(0, 0, goesForward(bear3) ? endpoint3 + currentSpeed3 : endpoint3 - currentSpeed3);

            turningBack3 = goesForward(bear3) && endpoint3 > endZ3;
            turningForward3 = !goesForward(bear3) && endpoint3 < 0;
        }



    }

    /// <summary>
    /// Loops for the object's lifetime, replaying the attack and then waiting a random 1.5 to 6
    /// seconds.
    /// </summary>
    IEnumerator Bear1Routine()
    {
        while (true)
        {
            anim1.Play("4LegsClawsAttackL");
            yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 6f));
        }
    }
}
