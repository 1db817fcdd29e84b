/*
 * Runs the player creature in a Unity scene. Awake loads stored stats through the GameManager on
 * the same object, fills the HUD and upgrade bars, sets the level's mission text and places the
 * player at one of two start points. While the game state is Play, Update does the per-frame work:
 * it drains food, handles air, turns and moves the player from GameManager.JoyPos, counts down the
 * jump, eat and attack timers, and eats food touched by the PlayerTriggerCollider. It also
 * recruits nearby bears into bros and checks the mission counters to call WINWIN or gm.Lose. Shop
 * buttons call BuySkin and BuyXP, which spend gm.playerInfo.XP; only skin and hat purchases are
 * written back with gm.SavePlayerData.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Needs a GameManager on the same GameObject, because Awake fetches it with GetComponent. The
/// scene must also hold objects named BarOO, FadeRed, FadeRedOO, SingleJoyBack, GameMenu and every
/// sound name passed to SoundPlay.
/// </summary>
public class PlayerController : MonoBehaviour {
	public GameObject swimBtn;
	public GameObject goBarOO;
	public GameObject player;
	/// <summary>
	/// Filled once in Awake from objects tagged food. Destroyed entries stay in the array as nulls,
	/// which DetectFish skips.
	/// </summary>
	public GameObject[] foods;
	/// <summary>
	/// Searched by LookForBros for recruits. Update drops at most one destroyed entry per frame.
	/// </summary>
	public List<GameObject> dinos;
	/// <summary>
	/// Bots recruited by LookForBros. Their count is compared against playerInfo.Respect, and Swim
	/// moves them to the player's height under water.
	/// </summary>
	public List<GameObject> bros;
	public GameObject fishspawns;
	public GameObject FadeRed;
	public GameObject FadeRedOO;
	/// <summary>
	/// Recomputed every Play frame as energyCurrent / 10 + 8.5, so energy 50 gives 13.5.
	/// </summary>
	public float runSpeed;
	public float turnSpeed;
	public float attackSpeed;
	public float jumpSpeed;
	public Transform trJump;
	public Transform trForward;
	public Transform trCenter;
	public int healthMax;
	public int healthCurrent;
	public int energyMax;
	public int energyCurrent;
	public int foodMax;
	public int foodCurrent;
	public int airMax;
	public int airCurrent;
	public Bar barHealth;
	public Bar barEnergy;
	public Bar barFood;
	public Bar barOO;
	public GameObject fishArrow;
	public GameObject fishTable;
	/// <summary>
	/// The upgrade-screen bars. Their pcur holds the bought maximum for each stat; attack is stored
	/// as AttackDamage × 20 and party as Respect × 34.
	/// </summary>
	public Bar barHealthE;
	public Bar barEnergyE;
	public Bar barFoodE;
	public Bar barO2E;
	public Bar barATKE;
	public Bar barPartyE;
	public GameObject[] skinBtns;
	public GameObject[] hatBtns;
	public Text counterXP;
	public Text counterLEVEL;
	public Text counterRESPECT;
	public Text winXP;
	public Text evolveXP;
	/// <summary>
	/// Copy of the stored PLEVEL taken before Awake clamps it, so it can still hold a value below
	/// 1.
	/// </summary>
	public int PPL;
	public float jumptimer;
	/// <summary>
	/// Countdown in seconds; zero means no jump is running. A new jump, eat or attack starts only
	/// when jumpf, eatf and attackf are all zero.
	/// </summary>
	public float jumpf;
	/// <summary>
	/// Makes sure the jump impulse in AnimUpdate is applied only once per jump.
	/// </summary>
	public bool inair;
	public float eattimer;
	public float eatf;
	public float attacktimer;
	public float attackf;
	public PlayerTriggerCollider PTC;
	private int prevSkin;
	private int prevShapka;
	public Animation anim;
	/// <summary>
	/// Code that AnimUpdate maps to a clip: 0 idle, 1 run, 2 and 3 bite attacks, 4 claws attack, 5
	/// walk, 10 "NONE".
	/// </summary>
	public int animstate;
	public Text TEXTMISS;
	public Sprite[] SPRITEMISS;
	public GameObject textmission;
	public GameObject[] tutorials;
	public Transform L1TR;
	public Transform L2TR;
	private GameManager gm;
	/// <summary>
	/// Adds up play time toward the 6-second food drain in Update.
	/// </summary>
	private float t;
	private int lvl;
	private float tbtn;
	/// <summary>
	/// One-second timer that drives the trForward scale change in Update.
	/// </summary>
	private float trft;
	/// <summary>
	/// Target suffixes such as "/5", set by InitMissionText and appended to the mission counts.
	/// </summary>
	private string p1 = string.Empty;
	private string p2 = string.Empty;

	/// <summary>
	/// The two heights make three zones. Above 39.5 the player is on land; from 36 to 39.5 it
	/// counts as in water but not under it, so it turns at base speed and air still refills; at 36
	/// or below air drains.
	/// </summary>
	public bool isInWater() {
		return player.transform.position.y <= 39.5f;
	}

	bool isUnderWater() {
		return player.transform.position.y <= 36f;
	}

	/// <summary>
	/// Finds the sound object by name on every call. GameObject.Find returns null for a missing
	/// name, and the GetComponent call then throws.
	/// </summary>
	public void SoundPlay(string s){
		GameObject.Find(s).GetComponent<AudioSource>().Play();
	}
	void Awake(){
		goBarOO = GameObject.Find ("BarOO");
		barOO = goBarOO.GetComponent<Bar> ();
		dinos = new List <GameObject> ();
		bros = new List <GameObject> ();
		foods = GameObject.FindGameObjectsWithTag ("food");
		FadeRed = GameObject.Find ("FadeRed");
		FadeRedOO = GameObject.Find ("FadeRedOO");
		
		gm = GetComponent<GameManager> ();
		animstate = 0;
		jumptimer = 0.8f;
		eattimer = 1;
		attacktimer = 0.8f;
		
		// Must run before any playerInfo field is read below.
		gm.LoadPlayerData ();
		healthMax = gm.playerInfo.HpMax;
		energyMax = gm.playerInfo.EnergyMax;
		foodMax = gm.playerInfo.FoodMax;
		airMax = gm.playerInfo.O2Max;
		
		barHealth.SetMax (healthMax);
		barEnergy.SetMax (energyMax);
		barFood.SetMax (foodMax);
		barOO.SetMax (airMax);
		
		healthCurrent = gm.playerInfo.PHEALTH;
		energyCurrent = gm.playerInfo.PENERGY;
		foodCurrent = gm.playerInfo.PFOOD;
		airCurrent = gm.playerInfo.PO2;
		
		PPL = gm.playerInfo.PLEVEL;
		
		// Clamps PLEVEL to at least 1, after PPL has already copied the raw value.
		if (gm.playerInfo.PLEVEL <= 1) {
			gm.playerInfo.PLEVEL = 1;
		}
		
		barHealthE.SetCurrent (gm.playerInfo.HpMax);
		barEnergyE.SetCurrent (gm.playerInfo.EnergyMax);
		barFoodE.SetCurrent (gm.playerInfo.FoodMax);
		barO2E.SetCurrent (gm.playerInfo.O2Max);
		// Scaling matches BuyXP's step sizes of +20 and +34, so AttackDamage 2 shows as 40.
		barATKE.SetCurrent (gm.playerInfo.AttackDamage * 20);
		barPartyE.SetCurrent (gm.playerInfo.Respect * 34);
		
		// A stored health of 0 or less means the player died last session. Health, energy and food
		// come back at 25 while the stored O2 is kept, and PLEVEL drops by one with a floor of 1,
		// so 3 becomes 2.
		if (healthCurrent <= 0) {
			gm.playerInfo.PHEALTH = 25;
			gm.playerInfo.PENERGY = 25;
			gm.playerInfo.PFOOD = 25;
			healthCurrent = gm.playerInfo.PHEALTH;
			energyCurrent = gm.playerInfo.PENERGY;
			foodCurrent = gm.playerInfo.PFOOD;
			airCurrent = gm.playerInfo.PO2;
			gm.playerInfo.PLEVEL--;
			if (gm.playerInfo.PLEVEL <= 1) {
				gm.playerInfo.PLEVEL = 1;
			}
		}
		
		// Set after the revive block so the bars show the restored values.
		barHealth.SetCurrent (healthCurrent);
		barEnergy.SetCurrent (energyCurrent);
		barFood.SetCurrent (foodCurrent);
		barOO.SetCurrent (airCurrent);
		
		// Must be set before UpdateMissionText(true), which appends counts to this text. A
		// LevelCurrent outside 1..8 leaves the text unchanged.
		if (gm.playerInfo.LevelCurrent == 1) {
			textmission.GetComponent<Text>().text="Find and kill a wolf";
		} else if (gm.playerInfo.LevelCurrent == 2) {
			textmission.GetComponent<Text>().text="Find and kill 3 foxes";
		} else if (gm.playerInfo.LevelCurrent == 3) {
			textmission.GetComponent<Text>().text="Eat 5 fishes";
		} else if (gm.playerInfo.LevelCurrent == 4) {
			textmission.GetComponent<Text>().text="Kill 7 foxes";
		} else if (gm.playerInfo.LevelCurrent == 5) {
			textmission.GetComponent<Text>().text="Kill 5 wolves and 5 foxes";
		} else if (gm.playerInfo.LevelCurrent == 6) {
			textmission.GetComponent<Text>().text="Kill 4 stags and 5 wolfes";
		} else if (gm.playerInfo.LevelCurrent == 7) {
			textmission.GetComponent<Text>().text="Kill 5 stags and 13 foxes";
		} else if (gm.playerInfo.LevelCurrent == 8) {
			textmission.GetComponent<Text>().text="YOU MUST SURVIVE!";
		}
		
		UpdateMissionText (true);
		RefreshSkins();
		
		// Odd levels start at L1TR and even levels at L2TR: level 3 uses L1TR, level 6 uses L2TR.
		if (gm.playerInfo.LevelCurrent % 2 == 1) {
			player.transform.position = L1TR.transform.position;
		} else {
			player.transform.position =  L2TR.transform.position;
		}
	}

	void Start() {
		// On level 1 the game pauses and tutorials[8] is shown, so the tutorials array needs at
		// least nine entries.
		if (gm.playerInfo.LevelCurrent == 1) {
			gm.ChangeState("Pause");
			tutorials[8].SetActive (true);
		}
		Debug.Log("<color=green><b>Level "+gm.playerInfo.LevelCurrent+" was loaded...</b></color>");
	}

	/// <summary>
	/// Levels 5–7 track two targets and fill both p1 and p2. Level 8 fills neither because it has
	/// no counted goal.
	/// </summary>
	void InitMissionText() {
		if (gm.playerInfo.LevelCurrent == 1) {
			p1 = "/1";
		} else if (gm.playerInfo.LevelCurrent == 2) {
			p1 = "/3";
		} else if (gm.playerInfo.LevelCurrent == 3) {
			p1 = "/5";
		} else if (gm.playerInfo.LevelCurrent == 4) {
			p1 = "/7";
		} else if (gm.playerInfo.LevelCurrent == 5) {
			p1 = "/5";
			p2 = "/5";
		} else if (gm.playerInfo.LevelCurrent == 6) {
			p1 = "/4";
			p2 = "/5";
		} else if (gm.playerInfo.LevelCurrent == 7) {
			p1 = "/5";
			p2 = "/13";
		}
	}
	
	/// <summary>
	/// The initial call shows zero counts, for example "Kill 5 wolves and 5 foxes (0/5, 0/5)" on
	/// level 5. Later calls read the live counters, so counterWolf 2 and counterFox 4 give "(2/5,
	/// 4/5)". Level 8 is never updated after the initial call.
	/// </summary>
	void UpdateMissionText(bool isInitial) {
		if (isInitial) {
			InitMissionText();
			if (gm.playerInfo.LevelCurrent < 5) {
				TEXTMISS.text=textmission.GetComponent<Text>().text+" (0"+p1+")";
			} else if (gm.playerInfo.LevelCurrent < 8) {
				TEXTMISS.text=textmission.GetComponent<Text>().text+" (0"+p1+", 0"+p2+")";
			} else {
				TEXTMISS.text=textmission.GetComponent<Text>().text;
			}
		} else {
			if (gm.playerInfo.LevelCurrent == 1) {
				TEXTMISS.text=textmission.GetComponent<Text>().text+" ("+counterWolf+""+p1+")";
			} else if (gm.playerInfo.LevelCurrent == 2) {
				TEXTMISS.text=textmission.GetComponent<Text>().text+" ("+counterFox+""+p1+")";
			} else if (gm.playerInfo.LevelCurrent == 3) {
				TEXTMISS.text=textmission.GetComponent<Text>().text+" ("+counterFish+""+p1+")";
			} else if (gm.playerInfo.LevelCurrent == 4) {
				TEXTMISS.text=textmission.GetComponent<Text>().text+" ("+counterFox+""+p1+")";
			} else if (gm.playerInfo.LevelCurrent == 5) {
				TEXTMISS.text=textmission.GetComponent<Text>().text+" ("+counterWolf+""+p1+", "+counterFox+""+p2+")";
			} else if (gm.playerInfo.LevelCurrent == 6) {
				TEXTMISS.text=textmission.GetComponent<Text>().text+" ("+counterStag+""+p1+", "+counterWolf+""+p2+")";
			} else if (gm.playerInfo.LevelCurrent == 7) {
				TEXTMISS.text=textmission.GetComponent<Text>().text+" ("+counterStag+""+p1+", "+counterFox+""+p2+")";
			}
		}
	}

	public GameObject btnFood;
	/// <summary>
	/// Tallies read by the mission text and win checks. They are public, so other components can
	/// change them; within this class only counterFish is incremented, in DinoEvents.
	/// </summary>
	public int counter1Velociraptor = 0,
	counter2Ankylosaurus = 0,
	counter3Brontosaurus = 0,
	counter4Carnosaurus = 0,
	counter5Parasaurolophuses = 0,
	counter6Stegosaurus = 0,
	counter7Triceraptors = 0,
	counterStag = 0,
	counterFox = 0,
	counterPolarmen = 0,
	counterWolf = 0,
	counterFish = 0,
	counterRat = 0,
	counterRatEat = 0,
	counterCat = 0,
	counterDog = 0,
	counterBird = 0,
	counterCop = 0;

	// Update
	void Update () {
		// Removes at most one destroyed object and then breaks out. Changing a List inside its
		// foreach would make the next iteration throw InvalidOperationException. Unity's
		// overloaded == makes destroyed objects compare equal to null.
		foreach (GameObject dude in dinos) {
			if (dude == null) {
				dinos.Remove(dude);
				break;
			}
		}

		foreach (GameObject dude in bros) {
			if (dude == null) {
				bros.Remove(dude);
				break;
			}
		}
		
		DetectFish ();

		// The z scale is 0.4 on most frames and 0.01 on the frame where trft passes one second.
		trForward.localScale=new Vector3 (0.35f, 2.28f, 0.4f);
		trft+=Time.deltaTime;
		if (trft>1) {
			trft=0;
			trForward.localScale=new Vector3 (0.35f, 2.28f, 0.01f);
		}

		tbtn += Time.deltaTime;
		if (tbtn > 1) {
			tbtn = 0;
		}
		

		// Everything from here runs only in the Play state; the timers above run in every state.
		if (gm.gameState == GameManager.GameState.Play) {
			t+=Time.deltaTime;
			// Every 6 seconds of play food drops by 1. The tick that reaches 0, and every later
			// tick, also costs 1 health, so going from food 1 to 0 removes a health point straight
			// away.
			if (t>6) {
				t=0;
				foodCurrent -= 1;
				if (foodCurrent<=0) {
					healthCurrent-=1;
					foodCurrent=0;
				}
			}
			
			barHealth.SetCurrent(healthCurrent);
			barEnergy.SetCurrent(energyCurrent);
			barFood.SetCurrent(foodCurrent);

			// Whenever the player is above the underwater line, air is set straight to the stored
			// O2 maximum.
			if (!isUnderWater()){
				airCurrent = gm.playerInfo.O2Max;
			}
			barOO.SetCurrent(airCurrent);

			counterXP.text=gm.playerInfo.XP.ToString();
			evolveXP.text=gm.playerInfo.XP.ToString();

			// Shows recruited bros over the allowed Respect, for example "2/3".
			counterRESPECT.text=bros.Count+"/"+gm.playerInfo.Respect.ToString();

			

			AnimUpdate();
			DinoEvents();

			// Same single-removal pass as above, repeated before the bros count is compared.
			foreach (GameObject bro in bros) {
				if (bro == null) {
					bros.Remove(bro);
					break;
				}
			}
			// LookForBros adds at most one recruit per frame.
			if (bros.Count < gm.playerInfo.Respect) {
				LookForBros();
			}
			UpdateMissionText(false);

			// Both branches call RotatePlayer, so any nonzero sideways input turns the player.
			if (gm.JoyPos.x<0) {
				RotatePlayer();
			} else if (gm.JoyPos.x>0) {
				RotatePlayer();
			}

			// The joystick backdrop is invisible while the stick is centered and shows at alpha
			// 0.1 otherwise. It is looked up by name every frame.
			if (gm.JoyPos.x == 0 && gm.JoyPos.y == 0) {
				GameObject.Find("SingleJoyBack").GetComponent<GUITexture>().color = new Color(1,1,1,0);
			} else {
				GameObject.Find("SingleJoyBack").GetComponent<GUITexture>().color = new Color(1,1,1,0.1f);
			}
			
			if (gm.JoyPos.y>0.1f||gm.JoyPos.y<0.2f) {
				MovePlayer();
			}
			
			// Falls back to idle only when the stick is centered and no jump or eat is running.
			// AnimUpdate forces the attack state separately while attackf is above zero.
			if (gm.JoyPos.y==0 && gm.JoyPos.x==0 && eatf==0 && jumpf==0) {
				animstate=0;
			}
			
			// Random.Range with ints excludes its upper bound, so each frame at rest has a
			// 1-in-299 chance of +1 energy. Energy here is capped at a fixed 100.
			if (gm.JoyPos.y==0 && gm.JoyPos.x==0) {
				int rnd_energy_gen=Random.Range(1,300);
				if (rnd_energy_gen==7) {
					energyCurrent+=1;
				}
				if (energyCurrent>=100) {
					energyCurrent=100;
				}
			}

			runSpeed=((float)energyCurrent)/10+8.5f;

			// Death writes 25 into both the stored and live stats before gm.Lose, so the next load
			// starts from those values.
			if (healthCurrent<=0) {
				gm.playerInfo.PHEALTH=25;
				gm.playerInfo.PENERGY=25;
				gm.playerInfo.PFOOD=25;
				healthCurrent=25;
				foodCurrent=25;
				energyCurrent=25;
				SoundPlay("soundDie");
				gm.Lose ();
			}

			// The win conditions match the mission texts. Level 8 needs counter1Velociraptor to
			// reach 1000. WINWIN is called on every Play frame in which a condition holds.
			if (gm.playerInfo.LevelCurrent == 1 && counterWolf >= 1) {
				WINWIN();
			} else if (gm.playerInfo.LevelCurrent == 2 && counterFox >= 3) {
				WINWIN();
			} else if (gm.playerInfo.LevelCurrent == 3 && counterFish >= 5) {
				WINWIN();
			} else if (gm.playerInfo.LevelCurrent == 4 && counterFox >= 7) {
				WINWIN();
			} else if (gm.playerInfo.LevelCurrent == 5 && counterWolf >= 5 && counterFox >= 5) {
				WINWIN();
			} else if (gm.playerInfo.LevelCurrent == 6 && counterStag >= 4 && counterWolf >= 5) {
				WINWIN();
			} else if (gm.playerInfo.LevelCurrent == 7 && counterStag >= 5 && counterFox >= 13) {
				WINWIN();
			} else if (gm.playerInfo.LevelCurrent == 8 && counter1Velociraptor >= 1000) {
				WINWIN();
			}

			// Runs last, after the movement and eating for this frame.
			Swim ();
		}
	}

	// методы для шопа
	public void RefreshSkins(){
		// SkinAvailable and HatAvailable store ownership as decimal digits, one digit per item.
		// Child 0 of a button is its price label and stays active while the item is not owned. For
		// dskin = 101: 101 % 10 is 1, so Skin2 is owned; 101 % 100 is 1 (< 10), so Skin3 shows its
		// price; 101 % 1000 is 101 (≥ 100), so Skin4 is owned.
		int dskin = gm.playerInfo.SkinAvailable,
			dhat = gm.playerInfo.HatAvailable,
			cskin = gm.playerInfo.SkinActive,
			chat = gm.playerInfo.HatActive;

		// The first skin never shows a price, because SaveSkinPurchase never records it.
		skinBtns [0].transform.GetChild (0).gameObject.SetActive (false);
		skinBtns [1].transform.GetChild (0).gameObject.SetActive (dskin % 10 == 0);
		skinBtns [2].transform.GetChild (0).gameObject.SetActive (dskin % 100 < 10);
		skinBtns [3].transform.GetChild (0).gameObject.SetActive (dskin % 1000 < 100);

		hatBtns [0].transform.GetChild (0).gameObject.SetActive (dhat % 10 == 0);
		hatBtns [1].transform.GetChild (0).gameObject.SetActive (dhat % 100 < 10);
		hatBtns [2].transform.GetChild (0).gameObject.SetActive (dhat % 1000 < 100);
		hatBtns [3].transform.GetChild (0).gameObject.SetActive (dhat % 10000 < 1000);
		hatBtns [4].transform.GetChild (0).gameObject.SetActive (dhat % 100000 < 10000);

		// cskin is 0-based, so index 2 becomes "Skin3". EnableSkin then activates child 1 of this
		// button to mark it selected.
		EnableSkin ("Skin" + (cskin + 1), 
		            skinBtns [cskin].transform.GetChild (2).GetComponent<Text>(), 
		            skinBtns [cskin].transform.GetChild (1).GetComponent<Text>());
		
		// HatActive 5 means no hat. The same Text is passed twice so that EnableHat takes its
		// equal-text branch.
		if (chat == 5) {
			EnableHat (string.Empty, 
			           hatBtns [chat-1].transform.GetChild (2).GetComponent<Text>(), 
			           hatBtns [chat-1].transform.GetChild (2).GetComponent<Text>());	
		} else {
			EnableHat ("Hat" + (chat + 1), 
			           hatBtns [chat].transform.GetChild (2).GetComponent<Text>(), 
			           hatBtns [chat].transform.GetChild (chat == 5 ? 2 : 1).GetComponent<Text>());
		}
	}
	/// <summary>
	/// Each button's active child picks the action. Child 0 (a price) means buy, child 2 means
	/// select an owned item, and child 1 (already selected) means take off a hat. The name decides
	/// between skin and hat, and the two checks are separate ifs rather than else-if.
	/// </summary>
	public void BuySkin(GameObject btn){
		string bname = btn.name;
		Text on = btn.transform.GetChild (0).GetComponent<Text>(),
			off = btn.transform.GetChild (1).GetComponent<Text>(),
			cur = btn.transform.GetChild (2).GetComponent<Text>();

		if (on.gameObject.activeSelf) { 
		// has enought money and BUY this item

			if (gm.playerInfo.XP >= int.Parse(on.text)) {
				gm.playerInfo.XP -= int.Parse(on.text);
				evolveXP.text = gm.playerInfo.XP.ToString();
				on.gameObject.SetActive(false);

				if (bname.Contains ("Skin")) {
					LANRIDORFlurry.Instance.pSetEventKeyVal("Shop Buy Skin", bname);
					SaveSkinPurchase(bname);
					EnableSkin(bname, cur, off);
				} if (bname.Contains ("Hat")) {
					LANRIDORFlurry.Instance.pSetEventKeyVal("Shop Buy Hat", bname);
					SaveHatPurchase(bname);
					EnableHat(bname, cur, off);
				}
			} else {
				LANRIDORFlurry.Instance.pSetEventKeyVal("Shop Buy Attribute No Money", bname);
			}

		} else if (cur.gameObject.activeSelf) {
			// Turn knob is Skin 
			if (bname.Contains ("Skin")) {
				LANRIDORFlurry.Instance.pSetEventKeyVal("Shop Enable Skin", bname);
				EnableSkin(bname, cur, off);
			} if (bname.Contains ("Hat")) {
				LANRIDORFlurry.Instance.pSetEventKeyVal("Shop Enable Hat", bname);
				EnableHat(bname, cur, off);
			}
		} else if (off.gameObject.activeSelf) {
			// Same Hat
			if (bname.Contains ("Hat")) {
				LANRIDORFlurry.Instance.pSetEventKeyVal("Shop Disable All Hats Using", bname);
				// Passing cur for both arguments makes the texts equal, which EnableHat treats as
				// removing the hat.
				EnableHat(bname, cur, cur);
			}
		}
	}

	/// <summary>
	/// First marks every owned button as not selected (child 1 off, child 2 on), then flips the
	/// chosen one. sname must be "Skin" followed by a number: "Skin3" gives index 2, which is
	/// stored in gm.prevSkin and passed to gm.SetTexture.
	/// </summary>
	public void EnableSkin(string sname, Text off, Text on){
		foreach (GameObject btn in skinBtns) {
			if (!btn.transform.GetChild (0).gameObject.activeSelf) {
				btn.transform.GetChild (1).gameObject.SetActive (false);
				btn.transform.GetChild (2).gameObject.SetActive (true);
			}
		}
		
		off.gameObject.SetActive (false);
		on.gameObject.SetActive (true);

		gm.SetTexture (gm.prevSkin = int.Parse(sname.Substring(4)) - 1);
	}
	/// <summary>
	/// Follows the same pattern as EnableSkin. "Hat4" gives index 3, while equal Text contents
	/// select 5, which means no hat, and skip the parse.
	/// </summary>
	public void EnableHat(string sname, Text off, Text on){
		foreach (GameObject btn in hatBtns) {
			if (!btn.transform.GetChild (0).gameObject.activeSelf) {
				btn.transform.GetChild (1).gameObject.SetActive (false);
				btn.transform.GetChild (2).gameObject.SetActive (true);
			}
		}

		if (off.text.Equals (on.text)) {
			gm.SetShapka(prevShapka = 5) ;
		} else {
			
			off.gameObject.SetActive (false);
			on.gameObject.SetActive (true);

			gm.SetShapka(prevShapka = int.Parse(sname.Substring(3)) - 1);
		}
	}

	/// <summary>
	/// Skin2–Skin4 set the ones, tens and hundreds digits read by RefreshSkins. Skin1 adds nothing.
	/// </summary>
	public void SaveSkinPurchase(string s) {
		int skin = int.Parse (s.Substring (4)) - 1;
		if (skin == 1) {gm.playerInfo.SkinAvailable += 1;}
		if (skin == 2) {gm.playerInfo.SkinAvailable += 10;}
		if (skin == 3) {gm.playerInfo.SkinAvailable += 100;}

		gm.SavePlayerData ();
	}

	/// <summary>
	/// Hat1–Hat5 set the ones through ten-thousands digits, in the same order hatBtns is checked in
	/// RefreshSkins.
	/// </summary>
	public void SaveHatPurchase(string s) {
	int hat = int.Parse (s.Substring (3)) - 1;
		if(hat==0) {gm.playerInfo.HatAvailable+= 1;}
		if(hat==1) {gm.playerInfo.HatAvailable+= 10;}
		if(hat==2) {gm.playerInfo.HatAvailable+= 100;}
		if(hat==3) {gm.playerInfo.HatAvailable+= 1000;}
		if(hat==4) {gm.playerInfo.HatAvailable+= 10000;}

		gm.SavePlayerData ();
	}
	
	/// <summary>
	/// Logs the stat's current bar value before any change. The costs and steps are: health 150 XP
	/// for +5, energy 100 for +5, food 200 for +5, o2 250 for +5, attack 200 for +20, party 300 for
	/// +34. Nothing happens without enough XP or when the bar is already at pmax, and this method
	/// does not call SavePlayerData.
	/// </summary>
	public void BuyXP (string s) {
		LANRIDORFlurry.Instance.pSetEventKeyVal("Upgrade "+s, (s=="energy" ? barEnergyE : s=="food" ? barFoodE : s=="o2" ? barO2E
			: s=="attack" ? barATKE : s=="party" ? barPartyE : barHealthE).pcur.ToString());
		if (s=="health") {
			if (gm.playerInfo.XP>=150 && barHealthE.pcur!=barHealthE.pmax) {
				gm.playerInfo.XP-=150;
				barHealthE.SetCurrent (barHealthE.pcur+5);
				gm.playerInfo.HpMax=barHealthE.pcur;
				healthMax = gm.playerInfo.HpMax;
			}
		} else if (s=="energy") {
			if (gm.playerInfo.XP>=100 && barEnergyE.pcur != barEnergyE.pmax) {
				gm.playerInfo.XP-=100;
				barEnergyE.SetCurrent (barEnergyE.pcur+5);
				gm.playerInfo.EnergyMax=barEnergyE.pcur;
				energyMax = gm.playerInfo.EnergyMax;
			}
		} else if (s=="food") {
			if (gm.playerInfo.XP>=200 && barFoodE.pcur != barFoodE.pmax) {
				gm.playerInfo.XP-=200;
				barFoodE.SetCurrent (barFoodE.pcur+5);
				gm.playerInfo.FoodMax=barFoodE.pcur;
				foodMax = gm.playerInfo.FoodMax;
			}
		} else if (s=="o2") {
			if (gm.playerInfo.XP >= 250 && barO2E.pcur != barO2E.pmax) {
				gm.playerInfo.XP-=250;
				barO2E.SetCurrent (barO2E.pcur+5);
				gm.playerInfo.O2Max = barO2E.pcur;
				airMax = gm.playerInfo.O2Max;
			}
		} else if (s=="attack") {
			if (gm.playerInfo.XP>=200 && barATKE.pcur!=barATKE.pmax) {
				gm.playerInfo.XP-=200;
				barATKE.SetCurrent(barATKE.pcur+20);
				// Turns the bar value back into damage: a bar of 40 becomes 60, giving
				// AttackDamage 3.
				gm.playerInfo.AttackDamage = barATKE.pcur/ 20;
			}
		} else if (s=="party") {
			if (gm.playerInfo.XP >= 300 && barPartyE.pcur!=barPartyE.pmax) {
				gm.playerInfo.XP-=300;
				barPartyE.SetCurrent(barPartyE.pcur+34);
				gm.playerInfo.Respect=barPartyE.pcur/ 30;
			}
		}

		evolveXP.text=gm.playerInfo.XP.ToString();
		counterXP.text=gm.playerInfo.XP.ToString();
	}

	public int GetXP() {
		return gm.playerInfo.XP;
	}
	public void SetXP(int x) {
		gm.playerInfo.XP = x;
	}
	
	public int GetPLEVEL() {
		return gm.playerInfo.PLEVEL;
	}
	public void SetPLEVEL(int x) {
		gm.playerInfo.PLEVEL = x;
	}

	public void UpdateXP () {
	}

	/// <summary>
	/// With no action running and little forward input, a sideways push of 0.6 or more plays walk
	/// and a smaller one plays idle. Turning on land is twice the in-water rate.
	/// </summary>
	public void RotatePlayer() {
		if (jumpf==0 && eatf==0 && attackf==0 && Mathf.Abs(gm.JoyPos.y)<0.1f) {
			if (Mathf.Abs(gm.JoyPos.x)<0.6f) {
				animstate=0;
			} else {
				animstate=5;
			}
		}
		
		if (!isInWater()) {
			player.transform.Rotate(new Vector3(0, gm.JoyPos.x * (turnSpeed * 2), 0));
		} else {
			player.transform.Rotate(new Vector3(0, gm.JoyPos.x * turnSpeed, 0));
		}
		
	}

	// SWIM
	bool swimbool = false;
	public void SwimSet(bool b){
		swimbool = b;
	}
	
	/// <summary>
	/// Wraps to 0 every 0.75 s. The checks for oot == 0 in Swim fire only on the frame it wraps.
	/// </summary>
	float oot = 0;
	GameObject testObj;
	public float twt = 0;
	
	/// <summary>
	/// Under water each tick takes 2 air. Below 20 air both red fades start, and once air would go
	/// below 0 it is held at 0 and each tick costs 2 health instead. Starting from 100 air, health
	/// loss begins on the 51st tick, about 38 s in.
	/// </summary>
	public void Swim() {
		oot+=Time.deltaTime;
		if (oot>0.75f) {
			oot=0;
		}

		if (isUnderWater ()) {
			
			if (oot==0) {
				airCurrent-=2;
				if (airCurrent<20) {
					FadeRedOO.GetComponent<FadeRed>().StartFade();
					FadeRed.GetComponent<FadeRed>().StartFade();
				}
				if (airCurrent<0) {
					airCurrent=0;
					healthCurrent-=2;
				}
			}
			// Moves forward at runSpeed while the swim flag is set.
			if (swimbool == true && isUnderWater()) {
				player.transform.Translate (transform.forward * runSpeed * Time.deltaTime);
			} else {
				swimbool = false;
			}
			if (jumpf == 0 && eatf == 0 && attackf == 0) {
				animstate = 1;
			}

			// The button and fog distance change only on the frame the zone changes: fog distance
			// 100 under water, 140 above.
			if (swimBtn.activeSelf == false) {
				swimBtn.SetActive(true);
				RenderSettings.fogEndDistance = 100;
			}
			
			// Moves each bro to the player's height, keeping its x and z, so bros follow the
			// player down.
			foreach (GameObject bro in bros) {
				float xx = bro.transform.position.x;
				float zz = bro.transform.position.z;
				bro.transform.position = new Vector3(xx,player.transform.position.y,zz);
			}
			
		} else {
			if (oot==0) {
				airCurrent+=10;
				if (airCurrent>airMax) {
					airCurrent=airMax;
				}
			}
			if (swimBtn.activeSelf == true) {
				swimBtn.SetActive(false);
				RenderSettings.fogEndDistance = 140;
			}
		}
	}

	Transform fishTarget;
	
	/// <summary>
	/// Runs only on levels 3 and 8. It retargets when there is no target or the player is in water:
	/// the nearest food named "Fishes", or the nearest child of fishspawns if no fish is left.
	/// Anything 9999 units or farther away is never chosen.
	/// </summary>
	public void DetectFish() {
		if (gm.playerInfo.LevelCurrent == 3 || gm.playerInfo.LevelCurrent == 8) {
			fishArrow.SetActive (true);
			fishTable.SetActive (true);
			if (fishTarget == null || isInWater()) {
				float distance = 9999f;
				float newdist;
				List<GameObject> fishes = new List<GameObject> ();
				foreach (GameObject f in foods) {
					if (f != null && f.name == "Fishes") {
						fishes.Add(f);
					}
				}
				if (fishes.Count == 0) {
					foreach (Transform spawner in fishspawns.transform) {
						newdist = Vector3.Distance (player.transform.position, spawner.position);
						if (newdist < distance) {
							distance = newdist;
							fishTarget = spawner;
						}
					}
				} else {
					foreach (GameObject fish in fishes) {
						newdist = Vector3.Distance (player.transform.position, fish.transform.position);
						if (newdist < distance) {
							distance = newdist;
							fishTarget = fish.transform;
						}
					}
				}
			}

			// The facing direction is taken from the trigger collider's offset to the player, and
			// both vectors are compared in the XZ plane. DeltaAngle returns the signed difference
			// in −180..180; a fish straight ahead gives c = 0 and an arrow rotation of 90.
			Vector3 vVectorForward = PTC.transform.position - player.transform.position;	
			Vector3 vVectorToFish = fishTarget.position - player.transform.position;

			float a = Mathf.Atan2(vVectorForward.z, vVectorForward.x) * Mathf.Rad2Deg;
			float b = Mathf.Atan2(vVectorToFish.z, vVectorToFish.x) * Mathf.Rad2Deg;
			float c = Mathf.DeltaAngle (a,b);
	
			fishArrow.transform.localEulerAngles = new Vector3(0,0,c+90);
		} else {
			fishArrow.SetActive (false); 
			fishTable.SetActive (false);
		}
	}
	
	/// <summary>
	/// twt is set to 0.5 on every land frame and counts down in water, so stick-driven rising
	/// starts 0.5 s after entering water. On land, a backward stick moves at half speed with the
	/// walk clip. In water the player always moves forward at 5 × |y|, sinks at 2 units/s and has
	/// gravity off.
	/// </summary>
	public void MovePlayer () {
		twt-=Time.deltaTime;
		if (twt<0) {
			twt=0;
		}
		if (jumpf==0 && eatf==0 && attackf==0) {
			if (!isInWater()) {
				twt=0.5f;
				player.GetComponent<Rigidbody>().useGravity=true;
				if (gm.JoyPos.y>0.2f) {
					animstate=1;
				}
				if (gm.JoyPos.y>0) {
				player.transform.Translate(transform.forward * runSpeed * Time.deltaTime * gm.JoyPos.y);
				}
				else if (gm.JoyPos.y<0.2f) {
					animstate=5;
					player.transform.Translate(transform.forward * runSpeed * Time.deltaTime *gm.JoyPos.y/2);
				}
			} else {
				player.transform.Translate(transform.forward * Mathf.Abs(gm.JoyPos.y) * Time.deltaTime * 5);
				if (twt == 0) {
					player.transform.Translate(Vector3.up * runSpeed * gm.JoyPos.y * Time.deltaTime * 1);
				}
				player.transform.Translate(Vector3.down * Time.deltaTime * 2);
				player.GetComponent<Rigidbody>().useGravity=false;
			}
		}
	}
	
	/// <summary>
	/// attackf is set to attacktimer (0.8) before the &gt; 0.2 check, so a fresh attack on a "dino"
	/// hits for 4 + AttackDamage. Range(1,5) == 2 gives a 1-in-4 energy cost, and Range(1,4) == 2
	/// picks the heavier sound 1 time in 3.
	/// </summary>
	public void PlayerAttack() {
		if (jumpf==0 && eatf==0 && attackf==0) {
			SoundPlay ("soundPunch1");

			if (Random.Range(1,5)==2) {
				energyCurrent-=1;
			}
			if (energyCurrent<0) {
				energyCurrent=0;
			}

			attackf=attacktimer;

			Debug.Log(PTC.coltag+attackf);
			if (attackf>0.2 && PTC.coltag=="dino") {
				LANRIDORFlurry.Instance.pSetEventStr("Attack Target Success");
				if (PTC.colobj!=null) {
					PTC.colobj.GetComponent<BotController>().healthCurrent -=(4+gm.playerInfo.AttackDamage);
				}
				if (Random.Range(1,4)==2) {
					SoundPlay ("soundDamage3");
				} else {
					SoundPlay ("soundDamage2");
				}
			}
			
			animstate=4;
			player.GetComponent<Rigidbody>().velocity=player.transform.forward*attackSpeed;
		}
	}

	/// <summary>
	/// Only starts the eat timer. The eating itself happens in DinoEvents while eatf is above 0.2,
	/// so during the first 0.8 s of the 1 s timer.
	/// </summary>
	public void PlayerFood(){
				if (btnFood.activeSelf == true && jumpf==0 && eatf==0 && attackf==0) {
					animstate=3;
					eatf=eattimer;
					Debug.Log("FOOD+");
				}
	}
	
	public void PlayerJump() {
		if (jumpf==0 && eatf==0 && attackf==0) {
			animstate=1;
			SoundPlay ("soundJump");
			jumpf=jumptimer;
		}
	}
	
	/// <summary>
	/// Eating gives +5 health, +5 energy and +10 food. The maxima are re-read from playerInfo first
	/// so that BuyXP upgrades take effect. Food whose first child is named "fish_b" also adds 1 to
	/// counterFish and 50 XP.
	/// </summary>
	public void DinoEvents() {
		if (PTC.colobj!=null) {
			if (PTC.coltag=="food") {
				btnFood.SetActive(true);
				if (eatf>0.2f) {
					healthCurrent+=5;
					energyCurrent+=5;
					foodCurrent+=10;
					
					healthMax = gm.playerInfo.HpMax;
					energyMax = gm.playerInfo.EnergyMax;
					foodMax = gm.playerInfo.FoodMax;
					
					if (healthCurrent>healthMax) {
						healthCurrent=healthMax;
					}
					if (energyCurrent>energyMax) {
						energyCurrent=energyMax;
					}
					if (foodCurrent>foodMax) {
						foodCurrent=foodMax;
					}

					if (PTC.colobj.transform.childCount > 0) {
						if (PTC.colobj.transform.GetChild(0).name == "fish_b") {
							counterFish+=1;
							gm.playerInfo.XP+=50;
							Debug.Log("Fish eat");
						}
					}

					Destroy(PTC.colobj);
					btnFood.SetActive(false);
					SoundPlay ("soundEat");
				}
			} else {
				btnFood.SetActive(false);
			}
			
		} else {
			btnFood.SetActive(false);
		}
	}
	
	/// <summary>
	/// The jump impulse fires on the first frame jumpf is positive while inair is false. It sets
	/// velocity toward trJump scaled by jumpSpeed × 0.7, and inair resets only after the timer runs
	/// out. While attackf is above zero, animstate is forced to 4 whatever the input set.
	/// </summary>
	public void AnimUpdate() {
		jumpf-=Time.deltaTime;
		if (jumpf<0) {
			inair=false;
			jumpf=0;
		}
		if (inair==false && jumpf>0) {
			inair=true;
			player.GetComponent<Rigidbody>().velocity = (trJump.position-player.transform.position)*jumpSpeed*0.7f;
		}

		eatf-=Time.deltaTime;
		if (eatf<0) {
			eatf=0;
		}

		attackf-=Time.deltaTime;
		if (attackf<0) {
			attackf=0;
		} else {
			animstate=4;
		}

		if (animstate==0) {
			anim.CrossFade ("idle4Legs");
		} else if (animstate==1) {
			anim.CrossFade ("run");
		} else if (animstate==2) {
			anim.CrossFade ("2LegsBiteAttack");
		} else if (animstate==3) {
			anim.CrossFade ("4LegsBiteAttack");
		} else if (animstate==10) {
			anim.CrossFade ("NONE");
		} else if (animstate == 4) {
			anim.CrossFade ("4LegsClawsAttackL");
		} else if (animstate == 5) {
			anim.CrossFade ("walk");
		}
	}

	/// <summary>
	/// A bot qualifies if it still exists, is of kind BotBear, is not already a bro, is not dead
	/// and is not solo. It must also be closer to gm.PL than distToFollow − 1, so a distToFollow of
	/// 10 needs a distance under 9.
	/// </summary>
	private System.Predicate<GameObject> BroCandidate()
	{
		return dude => 
		{
			if (dude == null)
				return false;

			BotController dudeData = dude.GetComponent<BotController> ();
			if (!dudeData.IsKind("BotBear"))
				return false;

			if (dudeData.isBro || dudeData.isded || dudeData.solo)
				return false;

			float distance = Vector3.Distance (gm.PL.transform.position, dude.transform.position);
			return distance < dudeData.distToFollow - 1;
		};
	}

	/// <summary>
	/// Takes the first match in list order and marks it isBro, which stops BroCandidate from
	/// choosing it again.
	/// </summary>
	public void LookForBros(){
		GameObject bro = dinos.Find (BroCandidate ());
		
		if (bro != null) {
			bro.GetComponent<BotController>().isBro=true;
			bros.Add(bro);
		}
	}

	/// <summary>
	/// Copies the live HUD values into the upgrade bars and the stored stats, then adds 500 XP.
	/// GameMenu must be active, because GameObject.Find only finds active objects. gm.Win is called
	/// last, after the reward text and XP counters are updated.
	/// </summary>
	public void WINWIN() {
		barHealthE.SetCurrent (barHealth.pcur);
		barEnergyE.SetCurrent (barEnergy.pcur);
		barFoodE.SetCurrent (barFood.pcur);
		
		gm.playerInfo.PHEALTH = barHealth.pcur;
		gm.playerInfo.PENERGY = barEnergy.pcur;
		gm.playerInfo.PFOOD = barFood.pcur;
		gm.playerInfo.PO2 = barOO.pcur;
		gm.playerInfo.XP += 500;

		SoundPlay ("soundWin");
		
		GameObject.Find ("GameMenu").SetActive (false);
		winXP.text = "REWARD: 500 GOLD";
		evolveXP.text=GetXP ().ToString ();
		counterXP.text = GetXP ().ToString ();
		gm.Win ();
	}
}
