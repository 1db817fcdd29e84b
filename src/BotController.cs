/*
 * Drives one animal, telling its species by object name and its behaviour by the integer state
 * that ChangeState sets along with a matching clip. In the Play state, Update runs companion logic
 * when isBro is set: it follows the player, picks an aggressive animal from the PlayerController's
 * dinos list as an enemy, and leaves the bros list when too far away. Otherwise it runs wild
 * logic: random wandering, chasing and biting the player once aggressive, and on death paying XP
 * and becoming food. Random rolls on every tenth or twelfth frame pace these decisions, and the
 * Dying event reports deaths and despawns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raised with the dying or despawning animal's own GameObject.
/// </summary>
public delegate void BotDeadEvent(GameObject botObject);

public class BotController : MonoBehaviour {

	/// <summary>
	/// Distances in world units: distToFollow limits chasing and following, and distToAttack scales
	/// the strike, walk and run thresholds.
	/// </summary>
	public float distToFollow;
	public float distToAttack;
	/// <summary>
	/// Base movement speed, copied into runSpeed for wild animals.
	/// </summary>
	public float speedDino;
	public int healthCurrent;
	public int healthMax;
	/// <summary>
	/// Set on any wild animal whose health drops below healthMax and never cleared here; companions
	/// pick only aggressive animals as enemies.
	/// </summary>
	public bool agressive;
	/// <summary>
	/// ChangeState also uses 7 for the attack clip.
	/// </summary>
	public int state;

    //    0 - стоять
    //    1 - бежать
    //    2 - идти

    public event BotDeadEvent Dying;

    /// <summary>
    /// Reference point for reach checks: strikes land only when the target is close to this object.
    /// </summary>
    public GameObject heddog;
    /// <summary>
    /// Reverses walking direction and, in a wild chase, makes the animal face away from the player.
    /// </summary>
    public bool moveback;

    /// <summary>
    /// isBro selects companion logic, isded stops all wild logic once set, and solo is raised for
    /// ten seconds after leaving the companions.
    /// </summary>
    public bool isBro;
    public bool isded;
    public bool solo;

    /// <summary>
    /// Set while a companion idles near the player with no enemy, and keeps it standing until it
    /// should run again.
    /// </summary>
    private bool isStaying;

    private BotController broEnemy;

	/// <summary>
	/// Speed used by movement, rewritten in Update for each mode; turnSpeed is the yaw drift in
	/// degrees per second chosen on entering state 1 and kept by state 2.
	/// </summary>
	private float runSpeed;
	private float turnSpeed;
	private Animation anim;
    private float dedtimer;
    private bool rt;

	private GameManager gm;
	private PlayerController plc;

	/// <summary>
	/// Holds the last computed facing so its yaw can be reused with the tilt dropped.
	/// </summary>
	private Vector3 tv;
	private Quaternion tq;
	private bool fly;

	/// <summary>
	/// Bears keep their Animation on a child and fish on a child named Fish, so the lookup differs
	/// by species, and polar bears use walk1 instead of walk. The GameManager object is found by
	/// name and also carries the PlayerController.
	/// </summary>
	void Awake () {
		dedtimer = 30;
		healthCurrent = healthMax;
		if (!IsKind("BotFish")) {
			if (IsKind("BotBear")){
				
				anim = base.GetComponentInChildren<Animation> ();
			} else {
				anim = base.GetComponent<Animation> ();
			}
			if (IsKind("BotPolar")) {
				anim.Play ("walk1");
			} else {
				anim.Play ("walk");
			}
		} else {
			anim = base.transform.FindChild ("Fish").gameObject.GetComponentInChildren<Animation> ();
		}
		gm = GameObject.Find ("GameManager").GetComponent<GameManager> ();
		plc = gm.GetComponent<PlayerController> ();
	}

    /// <summary>
    /// Also called for animals that are not companions, as from a border trigger, where Remove just
    /// reports false.
    /// </summary>
    private void NoBroAnymore()
    {
        var removed = plc.bros.Remove(base.gameObject);
        Debug.Log("Not BRO ANYMORE = " + removed);
        isBro = false;
        StartCoroutine("ImmuneToBro");
    }

    IEnumerator ImmuneToBro()
    {
        solo = true;
        yield return new WaitForSeconds(10);
        solo = false;
    }

    /// <summary>
    /// Plays the four-legged death clip whatever the species and destroys the object after 1.5
    /// seconds.
    /// </summary>
    IEnumerator BearDead()
    {
        anim.Play("4LegsDeath");
        yield return new WaitForSeconds(1.5f);
        Destroy(gameObject);
    }

	/// <summary>
	/// Unity runs OnEnable after Awake, so anim is already found; each activation resets to
	/// walking, while fish keep their clip.
	/// </summary>
	private void OnEnable()
	{
		state = 2;
		if (!IsKind("BotFish")) {
			if (IsKind("BotPolar")) {
				anim.Play ("walk1");
			} else {
				anim.Play ("walk");
			}
		}
	}

	/// <summary>
	/// True for the named species, whether placed in the scene or instantiated as "(Clone)".
	/// </summary>
	public bool IsKind(string kind)
	{
		return base.name == kind || base.name == kind + "(Clone)";
	}

	/// <summary>
	/// Sets the state and plays that species' clip; a name matching no species changes only the
	/// number, and values other than 0, 1, 2 and 7 play nothing.
	/// </summary>
	public void ChangeState(int a)
	{
		state = a;
        if (a == 0)
        {
            if (IsKind("BotStag"))
            {
                anim.Play("idle");
            }
            else if (IsKind("BotFox"))
            {
                anim.Play("idle1");
            }
            else if (IsKind("BotWolf"))
            {
                anim.Play("idleNormal");
            }
            else if (IsKind("BotFish"))
            {
                anim.Play("swim");
            }
            else if (IsKind("BotPolar"))
            {
                anim.Play("idle");
            }
            else if (IsKind("BotBear"))
            {
                // A bear's idle shows running while the player is in water.
                if (plc.isInWater())
                {
                    anim.Play("run");
                }
                else
                {
                    anim.Play("idle4Legs");
                }
            }
        }
        else if (a == 1)
        {
            // A new drift for each run, so a running animal curves left or right by up to 65
            // degrees per second.
            turnSpeed = UnityEngine.Random.Range(-65f, 65f);
            if (IsKind("BotStag"))
            {
                anim.Play("run");
            }
            else if (IsKind("BotFox"))
            {
                anim.Play("walk");
            }
            else if (IsKind("BotWolf"))
            {
                anim.Play("run");
            }
            else if (IsKind("BotFish"))
            {
                anim.Play("swim");
            }
            else if (IsKind("BotPolar"))
            {
                anim.Play("run");
            }
            else if (IsKind("BotBear"))
            {
                anim.Play("run");
            }
        }
        else if (a == 2)
        {
            if (IsKind("BotStag"))
            {
                anim.Play("walk");
            }
            else if (IsKind("BotFox"))
            {
                anim.Play("walk");
            }
            else if (IsKind("BotWolf"))
            {
                anim.Play("walk");
            }
            else if (IsKind("BotFish"))
            {
                anim.Play("swim");
            }
            else if (IsKind("BotPolar"))
            {
                anim.Play("walk1");
            }
            else if (IsKind("BotBear"))
            {
                anim.Play("walk");
            }
        }
        else if (a == 7)
        {
            if (IsKind("BotStag"))
            {
                anim.Play("hornAttack1");
            }
            else if (IsKind("BotFox"))
            {
                anim.Play("idle2");
            }
            else if (IsKind("BotWolf"))
            {
                anim.Play("standBite");
            }
            else if (IsKind("BotFish"))
            {
                anim.Play("swim");
            }
            else if (IsKind("BotPolar"))
            {
                anim.Play("punch");
            }
            else if (IsKind("BotBear"))
            {
                anim.Play("4LegsClawsAttackL");
            }
        }
    }

	private void Update ()
	{
        // Nothing moves or decides outside the Play state.
        if (gm.gameState == GameManager.GameState.Play)
        {
            float pldist = Vector3.Distance(gm.PL.transform.position, base.transform.position);
            // Animals other than fish are removed beyond 200 units; fish use 480 below. Destroy
            // takes effect after the frame, so the rest of Update still runs once.
            if (!IsKind("BotFish") && pldist > 200)
            {
                if (isBro)
                {
                    NoBroAnymore();
                }
                Destroy(base.gameObject);
            }
            if (isBro)
            {
                // Companions run one unit faster than the player so they can keep up.
                runSpeed = plc.runSpeed + 1;
                
                // With distToAttack 5, an idle companion stays put within 10 units and starts
                // running only past 15 or once it has an enemy; the gap keeps it from switching
                // every frame.
                if (broEnemy == null && pldist < distToAttack * 2)
                {
                    ChangeState(0); // idle
                    isStaying = true;
                }else if (isStaying)
                {
                    if (pldist > distToAttack * 3 || broEnemy != null)
                    {
                        isStaying = false;
                        ChangeState(1);
                    }
                    
                }else if(state == 1)
                {
                    // Runs at twice runSpeed along a drifting heading; when an enemy is set the
                    // facing is overwritten below, so the drift shows only without one.
                    base.transform.rotation = Quaternion.Euler(new Vector3(0, base.transform.rotation.eulerAngles.y + turnSpeed * Time.deltaTime, 0));
                    if (!moveback)
                    {
                        base.transform.position += base.transform.forward * runSpeed * 2f * Time.deltaTime;
                    }
                    else
                    {
                        base.transform.position -= base.transform.forward * runSpeed * 2f * Time.deltaTime;
                    }

                }else if(state == 2)
                {
                    base.transform.rotation = Quaternion.Euler(new Vector3(0, base.transform.rotation.eulerAngles.y + turnSpeed * Time.deltaTime, 0));
                    if (!moveback)
                    {
                        base.transform.position += base.transform.forward * runSpeed * 1.5f * Time.deltaTime;
                    }
                    else
                    {
                        base.transform.position -= base.transform.forward * runSpeed * 1.5f * Time.deltaTime;
                    }
                }

                if (broEnemy != null)
                {
                    // не слежу за своим врагом, пусть дуреет от бремени выбора
                    if (plc.dinos.Find(danger => danger != null && danger.GetComponent<BotController>().agressive 
                        && Vector3.Distance(transform.position, danger.transform.position) < distToAttack * 3) == null)
                    {
                        // The enemy is kept while any aggressive animal, not only broEnemy, is
                        // within three times distToAttack of this companion; Find returns null
                        // only when none is.
                        Debug.Log("ENEMY LOST!");
                        broEnemy = null;
                    }
                    else
                    {
                        float fDino = Vector3.Distance(broEnemy.transform.position, base.transform.position);
                        // Faces the enemy, then keeps only the yaw so the body stays upright when
                        // heights differ.
                        base.transform.rotation = Quaternion.LookRotation(broEnemy.transform.position - base.transform.position, Vector3.up);
                        tq = base.transform.rotation;
                        base.transform.rotation = Quaternion.Euler(new Vector3(0f, tq.eulerAngles.y, 0f));
                        // At 60 frames per second this is six checks a second, each with a one in
                        // ten chance of a strike attempt.
                        if (Time.frameCount % 10 == 0)
                        {
                            int roll = UnityEngine.Random.Range(0, 10);
                            if (roll == 0 && Vector3.Distance(broEnemy.transform.position, heddog.transform.position) < distToAttack)
                            {
                                // One attempt in fifty kills the companion itself: it leaves the
                                // bros, is marked dead so neither branch acts again, and BearDead
                                // destroys it.
                                if (UnityEngine.Random.Range(0, 50) == 0)
                                {
                                    NoBroAnymore();
                                    isded = true;
                                    StartCoroutine("BearDead");
                                }
                                else
                                {
                                    // A landed strike removes one health; the enemy's own Update
                                    // then makes it aggressive, or kills it at zero.
                                    broEnemy.healthCurrent--;
                                    plc.SoundPlay("soundPunch1");
                                    ChangeState(7);
                                }
                            }
                            else if (roll == 1 && fDino < distToAttack * 2f)
                            {
                                ChangeState(2);
                            }
                            
                            // Checked after the roll, so a distant enemy always ends in running
                            // even if walking was just chosen.
                            if (fDino > distToAttack * 2)
                            {
                                ChangeState(1);
                            }
                        }
                    }

                }else if(pldist > distToFollow)
                {
                    // With no enemy, straying beyond distToFollow ends the companionship.
                    NoBroAnymore();
                }else
                {
                    base.transform.rotation = Quaternion.LookRotation(gm.PL.transform.position - base.transform.position, Vector3.up);
                    tq = base.transform.rotation;
                    base.transform.rotation = Quaternion.Euler(new Vector3(0f, tq.eulerAngles.y, 0f));

                    // Only aggressive animals within distToAttack of the player qualify, and Find
                    // takes the first in list order.
                    GameObject agdino = plc.dinos.Find(danger => danger != null && danger.GetComponent<BotController>().agressive && Vector3.Distance(gm.PL.transform.position, danger.transform.position) < distToAttack);

                    if (agdino != null)
                    {
                        broEnemy = agdino.GetComponent<BotController>();
                    }
                }

            }
            else
            {
                // не бро
                
                if (!isded)
                {
                    if (healthCurrent > 0)
                    {
                        // Any damage makes the animal aggressive for the rest of its life.
                        if (healthCurrent < healthMax)
                        {
                            agressive = true;
                        }

                        if (state == 1)
                        {
                            base.transform.rotation = Quaternion.Euler(new Vector3(0, base.transform.rotation.eulerAngles.y + turnSpeed * Time.deltaTime, 0));

                            if (!moveback)
                            {
                                // Wild animals move at five times runSpeed when running and three
                                // times when walking.
                                base.transform.position += base.transform.forward * runSpeed * 5f * Time.deltaTime;
                            }
                            else
                            {
                                base.transform.position -= base.transform.forward * runSpeed * 5f * Time.deltaTime;
                            }
                        }
                        else if (state == 2)
                        {
                            base.transform.rotation = Quaternion.Euler(new Vector3(0, base.transform.rotation.eulerAngles.y + turnSpeed * Time.deltaTime, 0));

                            if (!moveback)
                            {
                                base.transform.position += base.transform.forward * runSpeed * 3f * Time.deltaTime;
                            }
                            else
                            {
                                base.transform.position -= base.transform.forward * runSpeed * 3f * Time.deltaTime;
                            }
                        }

                        // Values 0, 1 and 2 out of 80 pick idle, run or walk, and the other 77
                        // keep the current state, so a change comes about once every 27 checks.
                        if (Time.frameCount % 12 == 0)
                        {
                            int roll = UnityEngine.Random.Range(0, 80);

                            if (roll == 0)
                            {
                                ChangeState(0); // idle
                            }

                            if (roll == 1)
                            {
                                ChangeState(1);
                            }

                            if (roll == 2)
                            {
                                ChangeState(2);
                            }

                        }
                        if (IsKind("BotBear"))
                        {
                            runSpeed = speedDino;
                        }
                        // Only objects tagged dino chase the player.
                        if (base.gameObject.tag == "dino")
                        {
                            float fPlayer = Vector3.Distance(gm.PL.transform.position, base.transform.position);

                            if (fPlayer > 200)
                            {

                                // Listeners are told before the object is destroyed.
                                Dying(this.gameObject);
                                Destroy(base.gameObject);
                            }
                            // The chase needs both range and aggression, so an animal never made
                            // aggressive does not attack.
                            if (fPlayer < distToFollow && agressive)
                            {
                                runSpeed = 5f;

                                base.transform.rotation = Quaternion.Euler(new Vector3(0f, tq.eulerAngles.y, 0f));

                                base.transform.rotation = Quaternion.LookRotation(gm.PL.transform.position - base.transform.position, Vector3.up);
                                tq = base.transform.rotation;
                                if (!moveback)
                                {
                                    base.transform.rotation = Quaternion.Euler(new Vector3(0f, tq.eulerAngles.y, 0f));
                                }
                                else
                                {
                                    base.transform.rotation = Quaternion.Euler(new Vector3(0f, tq.eulerAngles.y + 180f, 0f));
                                }

                                if (Time.frameCount % 10 == 0)
                                {
                                    int roll = UnityEngine.Random.Range(0, 8);
                                    // A bite needs roll 0 of 8 and the player within 7 units of
                                    // heddog, and costs the player 2 health.
                                    if (roll == 0 && Vector3.Distance(gm.PL.transform.position, heddog.transform.position) < 7f)
                                    {
                                        plc.healthCurrent -= 2;
                                        plc.SoundPlay("soundDamage");
                                        if (IsKind("BotStag"))
                                        {
                                            plc.SoundPlay("soundAttackStag");
                                        }
                                        else if (IsKind("BotWolf"))
                                        {
                                            plc.SoundPlay("soundAttackWolf");

                                        }
                                        else if (IsKind("BotFox"))
                                        {
                                            plc.SoundPlay("soundAttackFox");
                                        }
                                        ChangeState(7);
                                    }
                                    else if (roll == 1 && fPlayer < distToAttack * 2f)
                                    {
                                        ChangeState(2);
                                    }

                                    // As with companions, running overrides a walk chosen in the
                                    // same check when the player is beyond twice distToAttack.
                                    if (fPlayer > distToAttack * 2)
                                    {
                                        ChangeState(1);
                                    }
                                }
                                // Example with speedDino 4 and distToAttack 8: inside 6 units
                                // runSpeed becomes 1, so a running animal moves at 5 units a
                                // second instead of 20.
                                if (fPlayer < distToAttack * 0.75f)
                                {
                                    runSpeed = speedDino / 4f;
                                }
                                else
                                {
                                    runSpeed = speedDino;
                                }
                            }
                            else
                            {
                                runSpeed = speedDino;
                            }
                        }
                        // Fish ignore the player, move at runSpeed 1, and are removed only beyond
                        // 480 units.
                        if (IsKind("BotFish"))
                        {
                            float fPlayer = Vector3.Distance(gm.PL.transform.position, base.transform.position);
                            if (fPlayer > 480)
                            {
                                Destroy(base.gameObject);
                            }
                            runSpeed = 1f;
                        }
                    }
                    else
                    {
                        // Set first so the payout runs once. Dying fires for every species, but XP
                        // and the food tag apply only to stag, fox, wolf and polar bear, and a
                        // kill counter only to the first three.
                        isded = true;
                        Dying(this.gameObject);
                        if (IsKind("BotStag"))
                        {
                            gm.playerInfo.XP += 200;
                            plc.counterStag++;
                            anim.Play("death");
                            base.gameObject.tag = "food";
                            plc.SoundPlay("soundDieStag");
                        }
                        else if (IsKind("BotFox"))
                        {
                            base.gameObject.tag = "food";
                            gm.playerInfo.XP += 100;
                            plc.counterFox++;
                            anim.Play("death");
                            plc.SoundPlay("soundDieFox");
                        }
                        else if (IsKind("BotWolf"))
                        {
                            base.gameObject.tag = "food";
                            gm.playerInfo.XP += 150;
                            plc.counterWolf++;
                            anim.Play("death");
                            plc.SoundPlay("soundDieWolf");
                        }
                        else if (IsKind("BotPolar"))
                        {
                            base.gameObject.tag = "food";
                            gm.playerInfo.XP += 150;
                            anim.Play("die");
                            plc.SoundPlay("soundDiePolar");
                        }
                    }
                }
            }
        }
	}

    /// <summary>
    /// Touching a botBorder trigger turns the animal around and drops it from the companions.
    /// </summary>
    private void OnTriggerEnter(Collider col)
    {

        if (col.tag == "botBorder")
        {
            NoBroAnymore();
            tq = base.transform.rotation;
            base.transform.rotation = Quaternion.Euler(new Vector3(0f, tq.eulerAngles.y + 180f, 0f));
        }
    }
}
