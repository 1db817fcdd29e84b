/*
 * Rolls, at fixed intervals, whether to spawn creature prefabs from Resources at this marker's
 * position, but only while the player is between 70 and 180 units away. A marker whose parent is
 * tagged fishparent spawns Fishes when no food-tagged object lies within 8 units. Other markers
 * pick BotWolf, BotFox, BotStag, BotBear or BotPolar, but only while plc.dinos holds fewer than
 * seven bots and none is within 15 units. Spawned objects are parented under _PolarBearBots. Bots
 * subscribe DeathHandler to their Dying event, so plc.dinos, which all markers share, drops them
 * again.
 */
using UnityEngine;

public class SpawnBot : MonoBehaviour {
	private bool isFish;
	private PlayerController plc;
	private Transform pl;
	/// <summary>
	/// d holds the latest distance, md the nearest-neighbour distance, t the time since the last
	/// roll, and timer the roll interval.
	/// </summary>
	private float d, md, t, timer;
	private int max;
	private GameObject g;
	private int rnd;
	private float dhi, dlow;
	public bool isHuman;
	// Use this for initialization
	void Awake () {
		// max caps how many tracked bots may exist before this marker stops spawning.
		max = 7;
		timer = 0.5f;
		dhi = 180;
		dlow = 70;
		pl = GameObject.Find("Player").transform;
		plc = GameObject.Find("GameManager").GetComponent<PlayerController>();
		// Removing the mesh components hides the marker while its transform stays usable as a
		// spawn point.
		Destroy(GetComponent<MeshRenderer>());
		Destroy(GetComponent<MeshFilter>());
		if (transform.parent != null && transform.parent.tag == "fishparent"){
			isFish = true;
		}
	}
	
	/// <summary>
	/// Runs through a bot's Dying event; removing the bot frees a slot under the seven-bot cap.
	/// </summary>
	void DeathHandler(GameObject bot) 
	{
		if(bot == null)
		{
			return;
		}
		plc.dinos.Remove(bot);
		
	}
	void Update () {
		t += Time.deltaTime;
		// One roll every half second; t resets so leftover time is not carried over.
		if (t > timer){
			t = 0;
			if (isFish){
				// The integer Range excludes its max, giving 1 to 37, so each roll spawns with a 1
				// in 37 chance.
				rnd = Random.Range(1, 38);
				if (rnd == 2){
					d = Vector3.Distance(pl.position, transform.position);
					// Example: a player 100 units away passes; one at 50 or 200 units does not.
					if (d < dhi  && d > dlow){
						md = 99999;
						plc.foods = null;
						// Rebuilds the shared foods array from the current food-tagged objects.
						plc.foods = GameObject.FindGameObjectsWithTag("food");
						for (int i = 0; i < plc.foods.Length; i++){
							if (plc.foods[i] != null){
								d = Vector3.Distance(plc.foods[i].transform.position, transform.position);
								// The 0.001 floor ignores an object sitting exactly on this
								// marker.
								if (d > 0.001f && d < md){
									md = d;
								}
							}
						}
						// With no food in the scene md stays 99999, so fish always spawn.
						if (md > 8){
							g = Instantiate(Resources.Load("Fishes"), transform.position + new Vector3(0, Random.Range(-1.1f, 1.1f),0), Quaternion.Euler(new Vector3(0, Random.Range(0, 359), 0))) as GameObject;
							g.transform.SetParent(GameObject.Find("_PolarBearBots").transform);
							g.name = "Fishes";
							plc.foods = null;
							// Rescans so plc.foods matches the scene after the spawn.
							plc.foods = GameObject.FindGameObjectsWithTag("food");
						}
					}
				}
			}
			else{
				// Gives 1 to 59; values 2, 3, 4 and 6 each pick a bot with a 1 in 59 chance.
				rnd = Random.Range(1,60);
				if (rnd == 2){
					d = Vector3.Distance(pl.position, transform.position);
					if (d < dhi  && d > dlow && plc.dinos.Count >= 0 && plc.dinos.Count < max)
					{
						md = 99999;
						for (int i = 0; i < plc.dinos.Count; i++){
							if (plc.dinos[i] != null){
								d = Vector3.Distance(plc.dinos[i].transform.position, transform.position);
								if (d > 0.001f && d < md){
									md = d;
								}
							}
						}
						// A bot spawns only if the nearest tracked bot is over 15 units away; an
						// empty list keeps md at 99999.
						if (md > 15){
							g = Instantiate(Resources.Load("BotWolf"), transform.position + new Vector3(0, 1.5f, 0), Quaternion.Euler(new Vector3(0, Random.Range(0, 359), 0))) as GameObject;
							g.transform.SetParent(GameObject.Find("_PolarBearBots").transform);
							g.name = "BotWolf";
							// Without this subscription, dead bots would keep counting against the
							// cap.
							g.GetComponent<BotController>().Dying += new BotDeadEvent(DeathHandler);
							plc.dinos.Add(g);
						}
					}
				}
				else if (rnd == 3){
					d = Vector3.Distance(pl.position, transform.position);
					if (d < dhi  && d > dlow  && plc.dinos.Count >= 0 && plc.dinos.Count < max){
						md = 99999;
						for (int i = 0; i < plc.dinos.Count; i++){
							if (plc.dinos[i] != null){
								d = Vector3.Distance(plc.dinos[i].transform.position, transform.position);
								if (d > 0.001f && d < md){
									md = d;
								}
							}
						}
						if (md > 15){
							g = Instantiate(Resources.Load("BotFox"), transform.position + new Vector3(0, 1.5f, 0), Quaternion.Euler(new Vector3(0, Random.Range(0, 359), 0))) as GameObject;
							g.transform.SetParent(GameObject.Find("_PolarBearBots").transform);
							g.name = "BotFox";
							g.GetComponent<BotController>().Dying += new BotDeadEvent(DeathHandler);
							plc.dinos.Add(g);
						}
					}
				}
				else if (rnd == 4){
					d = Vector3.Distance(pl.position, transform.position);
					if (d < dhi  && d > dlow && plc.dinos.Count >= 0 && plc.dinos.Count < max){
						md = 99999;
						for (int i = 0; i < plc.dinos.Count; i++){
							if (plc.dinos[i] != null){
								d = Vector3.Distance(plc.dinos[i].transform.position, transform.position);
								if (d > 0.001f && d < md){
									md = d;
								}
							}
						}
						if (md > 15){
							g = Instantiate(Resources.Load("BotStag"), transform.position + new Vector3(0, 2, 0), Quaternion.Euler(new Vector3(0, Random.Range(0, 359), 0))) as GameObject;
							g.transform.SetParent(GameObject.Find("_PolarBearBots").transform);
							g.name = "BotStag";
							g.GetComponent<BotController>().Dying += new BotDeadEvent(DeathHandler);
							plc.dinos.Add(g);
						}
					}
				}
				else if (rnd == 6){
					d = Vector3.Distance(pl.position, transform.position);
					if (d < dhi  && d > dlow && plc.dinos.Count >= 0 && plc.dinos.Count < max){
						md = 99999;
						for (int i = 0; i < plc.dinos.Count; i++){
							if (plc.dinos[i] != null){
								d = Vector3.Distance(plc.dinos[i].transform.position, transform.position);
								if (d > 0.001f && d < md){
									md = d;
								}
							}
						}
						if (md > 15){
							g = Instantiate(Resources.Load("BotBear"), transform.position + new Vector3(0, 2, 0), Quaternion.Euler(new Vector3(0, Random.Range(0, 359), 0))) as GameObject;
							g.transform.SetParent(GameObject.Find("_PolarBearBots").transform);
							g.name = "BotBear";
							g.GetComponent<BotController>().Dying += new BotDeadEvent(DeathHandler);
							plc.dinos.Add(g);
							// Only a bear spawn triggers SetTexture on the GameManager component.
							plc.GetComponent<GameManager>().SetTexture();
						}
					}
				}
				else if (rnd == 5 && Random.Range(1,5) == 2){
					d = Vector3.Distance(pl.position, transform.position);
					if (d < dhi  && d > dlow && plc.dinos.Count >= 0 && plc.dinos.Count < max){
						md = 99999;
						for (int i = 0; i < plc.dinos.Count; i++){
							if (plc.dinos[i] != null){
								d = Vector3.Distance(plc.dinos[i].transform.position, transform.position);
								if (d > 0.001f && d < md){
									md = d;
								}
							}
						}
						if (md > 15){
							g = Instantiate(Resources.Load("BotPolar"), transform.position + new Vector3(0, 2, 0), Quaternion.Euler(new Vector3(0, Random.Range(0, 359), 0))) as GameObject;
							g.transform.SetParent(GameObject.Find("_PolarBearBots").transform);
							g.name = "BotPolar";
							g.GetComponent<BotController>().Dying += new BotDeadEvent(DeathHandler);
							plc.dinos.Add(g);
						}
					}
				}
			}
		}
	}
}
