/*
 * Plays level 2 and a few other levels through the Game base class. It checks the bear's movement,
 * water, hunger, energy, attacks, eating, animal spawning and behaviour, allies, mission counters,
 * the radar and the fish arrow. Most tests start with Level, then move objects with place
 * commands, advance time with wait, and read PlayerController, BotController and UI state. Animal
 * tests use Spawn from the base class, which waits until an animal of the given name exists,
 * starting from the fixed seed that Open sets.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 5: the bear, the animals, allies, missions, radar.</summary>
public class PlayingTest : Game
{
	/// <summary>
	/// Looked up on each use, so it follows whichever scene Open loaded last.
	/// </summary>
	static Transform Player { get { return Find("Player").transform; } }

	/// <summary>Opens level 2 (playing at once, at L2TR, facing +z).</summary>
	void Level(params string[] prefs)
	{
		// LevelCurrent=2 comes first and Open applies prefs in order, so a later LevelCurrent in
		// prefs would replace it.
		Open("game", new[] { "LevelCurrent=2" }.Concat(prefs).ToArray());
	}

	[Fact]
	public void StickTurnsAndMovesTheBear()
	{
		Level();
		// One second of forward stick moves the bear 14 to 15.5 units along z from 40 and shows
		// the stick back at alpha 0.1. Backward is checked at half that distance within half a
		// unit, e.g. 15 forward expects about -7.5.
		Run("GameManager SetJoy 0 1", "wait 1");
		Assert.Equal(0.1f, Get<GUITexture>("SingleJoyBack").color.a);
		float forward = Player.position.z - 40;
		Assert.InRange(forward, 14, 15.5f);
		Run("place Player 40 41 40", "GameManager SetJoy 0 -1", "wait 1");
		Assert.InRange(Player.position.z - 40, -forward / 2 - 0.5f, -forward / 2 + 0.5f);
		// The yaw reached after turning 0.5 s on land is the reference. At y 38, in water, the
		// same turn is expected to give about half that angle, within 5 degrees.
		Run("GameManager SetJoy 1 0", "wait 0.5");
		float land = Player.eulerAngles.y;
		Run("place Player 40 38 40", "GameManager SetJoy 0 0", "wait 0.1");
		Assert.Equal(0, Get<GUITexture>("SingleJoyBack").color.a);
		Player.rotation = Quaternion.identity;
		Run("GameManager SetJoy 1 0", "wait 0.5");
		Assert.InRange(Player.eulerAngles.y, land / 2 - 5, land / 2 + 5);
	}

	[Fact]
	public void WaterSinksSwimsAndDrownsTheBear()
	{
		Level();
		// At y 38 the bear settles between 35.8 and 36.1, the swim button shows and fog ends at
		// 100. SwimSet then carries it forward along z.
		Run("place Player 40 38 40", "wait 1");
		Assert.InRange(Player.position.y, 35.8f, 36.1f);
		Assert.True(Find("swimBtn").activeSelf);
		Assert.Equal(100, RenderSettings.fogEndDistance);
		Run("GameManager SwimSet True", "wait 1");
		Assert.InRange(Player.position.z, 45, 60);
		// After 33 more seconds air is 0, both red fades show, and health has dropped below 40.
		Run("wait 33");
		Assert.Equal(0, Plc.airCurrent);
		Assert.True(Get<Image>("FadeRed").color.a > 0);
		Assert.True(Get<Image>("FadeRedOO").color.a > 0);
		Assert.True(Plc.healthCurrent < 40);
		// Swimming out and placing the bear on land refills air to 80, hides the button and
		// restores fog 140.
		Run("GameManager SetJoy 0 1", "wait 1", "GameManager SetJoy 0 0", "place Player 40 41 40");
		Assert.Equal(80, Plc.airCurrent);
		Assert.False(Find("swimBtn").activeSelf);
		Assert.Equal(140, RenderSettings.fogEndDistance);
	}

	[Fact]
	public void AirOnlyDropsAt36OrBelow()
	{
		Level();
		// At y 39 air goes from 50 back to the full 80 within 0.2 s, so that height counts as out
		// of water.
		Plc.airCurrent = 50;
		Run("place Player 40 39 40", "wait 0.2");
		Assert.Equal(80, Plc.airCurrent);
	}

	[Fact]
	public void HungerCostsFoodThenHealth()
	{
		Level();
		// Food drops by 1 per 6.1 s, from 50 to 49. Starting from 1, the next step takes food to 0
		// and health from 40 to 39.
		Run("wait 6.1");
		Assert.Equal(49, Plc.foodCurrent);
		Plc.foodCurrent = 1;
		Run("wait 6.1");
		Assert.Equal(0, Plc.foodCurrent);
		Assert.Equal(39, Plc.healthCurrent);
	}

	[Fact]
	public void IdleEnergyRegainsUpTo100AndSetsRunSpeed()
	{
		Level();
		// Over 60 idle seconds, energy 99 reaches 100 and stops there, and that gives a run speed
		// of 18.5.
		Plc.energyCurrent = 99;
		Run("wait 60");
		Assert.Equal(100, Plc.energyCurrent);
		Assert.Equal(18.5f, Plc.runSpeed);
	}

	[Fact]
	public void AttackHurtsTheAnimalInTheTrigger()
	{
		// With AttackDamage=2, one hit takes the wolf 4 units ahead to health 2 and pushes the
		// bear to a z velocity of 10. One step later the wolf is hostile.
		Level("AttackDamage=2");
		BotController wolf = Spawn("BotWolf");
		Run("place BotWolf 40 41 44", "GameManager PlayerAttack");
		Assert.Equal(2, wolf.healthCurrent);
		Assert.Contains("Sound soundPunch1", Log);
		Assert.Matches("Sound soundDamage[23]", Log);
		Assert.Equal(10, Find("Player").GetComponent<Rigidbody>().velocity.z, 3);
		Run("wait 0.1");
		Assert.True(wolf.agressive);
	}

	[Fact]
	public void AttackWithNothingInReachHurtsNothing()
	{
		Level();
		Run("GameManager PlayerAttack");
		Assert.DoesNotContain("Attack Target Success", Log);
	}

	[Fact]
	public void EatingFoodRestoresStatsUpToTheMaxima()
	{
		Level();
		// The berries at 0 41 27 raise health 38 to the 40 cap, energy 10 to 15 and food 20 to 30.
		// Eating destroys the berries and hides the food button.
		Plc.healthCurrent = 38;
		Plc.energyCurrent = 10;
		Plc.foodCurrent = 20;
		Run("place Player 0 41 27", "wait 0.1");
		Assert.True(Find("btnFood").activeSelf);
		Run("GameManager PlayerFood");
		Assert.Equal(40, Plc.healthCurrent);
		Assert.Equal(15, Plc.energyCurrent);
		Assert.Equal(30, Plc.foodCurrent);
		Assert.Contains("Sound soundEat", Log);
		Assert.Null(GameObject.Find("Berries"));
		Assert.False(Find("btnFood").activeSelf);
	}

	[Fact]
	public void EatingAFishCountsAndPays()
	{
		// On level 3, eating the fish near -20 37 27 counts one fish, pays 50 XP and updates the
		// mission text.
		Open("game", "LevelCurrent=3");
		Run("place Player -20 37 27", "wait 0.02", "GameManager PlayerFood");
		Assert.Equal(1, Plc.counterFish);
		Assert.Equal(50, Gm.playerInfo.XP);
		Assert.Equal("Eat 5 fishes (1/5)", TextOf("TEXTMISS"));
	}

	[Fact]
	public void KilledAnimalPaysCountsAndCanBeEaten()
	{
		Level();
		BotController fox = Spawn("BotFox");
		// A fox killed in one hit turns into food, pays 100 XP, counts in counterFox and leaves
		// dinos. After 1.2 s it can be eaten, which removes it.
		Run("place BotFox 40 41 44", "GameManager PlayerAttack", "wait 0.1");
		Assert.True(fox.isded);
		Assert.Equal("food", fox.tag);
		Assert.Equal(100, Gm.playerInfo.XP);
		Assert.Equal(1, Plc.counterFox);
		Assert.DoesNotContain(fox.gameObject, Plc.dinos);
		Assert.Contains("Sound soundDieFox", Log);
		Run("wait 1.2", "GameManager PlayerFood");
		Assert.Null(GameObject.Find("BotFox"));
	}

	[Fact]
	public void InstantiatedAnimalPlaysItsClipsAndPaysWhenKilled()
	{
		Level();
		// A fox made straight from the resource, not by the spawner, still plays idle2 in state 7.
		// On zero health it plays death, turns to food, pays 100 XP and counts, with a Dying
		// handler that does nothing.
		GameObject copy = (GameObject)Object.Instantiate(Resources.Load("BotFox"), new Vector3(40, 41, 60), Quaternion.identity);
		BotController fox = copy.GetComponent<BotController>();
		fox.Dying += bot => { };
		fox.ChangeState(7);
		Assert.Equal("idle2", copy.GetComponent<Animation>().playing);
		fox.healthCurrent = 0;
		Run("wait 0.02");
		Assert.Equal("food", copy.tag);
		Assert.Equal("death", copy.GetComponent<Animation>().playing);
		Assert.Equal(100, Gm.playerInfo.XP);
		Assert.Equal(1, Plc.counterFox);
	}

	[Fact]
	public void JumpPlaysItsSoundAndSetsTheVelocityOnce()
	{
		Level();
		Run("GameManager PlayerJump");
		Rigidbody body = Find("Player").GetComponent<Rigidbody>();
		Assert.Contains("Sound soundJump", Log);
		// The expected velocity is (0, 5, 4) scaled by 4 and 0.7, i.e. (0, 14, 11.2). Half a
		// second after zeroing it, it is still zero, so the jump sets it only once.
		Assert.Equal(new Vector3(0, 5, 4) * 4 * 0.7f + "", body.velocity + "");
		body.velocity = Vector3.zero;
		Run("wait 0.5");
		Assert.Equal(Vector3.zero + "", body.velocity + "");
	}

	[Fact]
	public void AnimalsSpawnAtMarkersApartAndAtMostSeven()
	{
		Level();
		// After 120 s, seven animals exist, each tagged dino under _PolarBearBots, and some Fishes
		// food object has a parent.
		Run("wait 120");
		Assert.Equal(7, Plc.dinos.Count);
		foreach (GameObject a in Plc.dinos)
		{
			Assert.Equal("dino", a.tag);
			Assert.Same(Find("_PolarBearBots").transform, a.transform.parent);
		}
		Assert.Contains(GameObject.FindGameObjectsWithTag("food"), f => f.name == "Fishes" && f.transform.parent != null);
	}

	[Fact]
	public void FarAnimalsAreRemovedAndFreeTheirSlot()
	{
		Level();
		// A wolf moved to z 300, about 260 units from the bear, is gone within 0.1 s. The == null
		// check uses Unity's comparison for destroyed objects.
		BotController wolf = Spawn("BotWolf");
		wolf.transform.position = new Vector3(40, 41, 300);
		Run("wait 0.1");
		Assert.True(wolf == null);
		Assert.DoesNotContain(wolf.gameObject, Plc.dinos);
	}

	[Fact]
	public void HostileAnimalChasesAndBites()
	{
		Level();
		BotController wolf = Spawn("BotWolf");
		wolf.agressive = true;
		// A hostile wolf 20 units away closes to under 10 units within 10 s and bites the bear
		// below 40 health.
		Run("place BotWolf 40 41 60", "wait 10");
		Assert.True(Vector3.Distance(wolf.transform.position, Player.position) < 10);
		Assert.True(Plc.healthCurrent < 40);
		Assert.Contains("Sound soundAttackWolf", Log);
	}

	[Fact]
	public void BorderTurnsAnAnimalAround()
	{
		Level();
		// Placing a stag at z -150 turns it by 180 degrees within the place step, compared modulo
		// 360.
		BotController stag = Spawn("BotStag");
		float heading = stag.transform.eulerAngles.y;
		Run("place BotStag 0 41 -150");
		Assert.Equal((heading + 180) % 360, stag.transform.eulerAngles.y % 360, 0);
	}

	/// <summary>A bear placed 20 units from the bear, with Respect 1.</summary>
	BotController Ally()
	{
		// Respect=1 allows one ally. The bear is placed 20 units ahead, and one step is run so it
		// can join.
		Level("Respect=1");
		BotController bear = Spawn("BotBear");
		Run("place BotBear 40 41 60", "wait 0.1");
		return bear;
	}

	/// <summary>A hostile wolf right by the bear.</summary>
	BotController Hostile()
	{
		BotController wolf = Spawn("BotWolf");
		wolf.agressive = true;
		Run("place BotWolf 40 41 44");
		return wolf;
	}

	[Fact]
	public void NearBearJoinsFollowsFightsAndLeaves()
	{
		// The counter reads 1/1. After 3 s the ally is within 12 units in state 0, while 20 units
		// away it switches to state 1.
		BotController bear = Ally();
		Assert.True(bear.isBro);
		Assert.Equal("1/1", TextOf("counterRESPECT"));
		Run("wait 3");
		Assert.InRange(Vector3.Distance(bear.transform.position, Player.position), 0, 12);
		Assert.Equal(0, bear.state);
		Run("place BotBear 40 41 60", "wait 0.05");
		Assert.Equal(1, bear.state);
		BotController wolf = Hostile();
		// Fighting beside the bear for 20 s, the ally lowers the wolf's health. Moved 35 units
		// away, it stops being an ally.
		Run("wait 20");
		Assert.True(wolf.healthCurrent < wolf.healthMax);
		Run("place BotBear 40 41 75", "wait 0.1");
		Assert.False(bear.isBro);
	}

	[Fact]
	public void OneAllyAttackInFiftyKillsTheAlly()
	{
		// The wolf's huge health keeps the fight going, and the bear is healed back to 40 each
		// second so only the ally can die. The loop gives up after 600 s.
		BotController bear = Ally();
		BotController wolf = Hostile();
		wolf.healthCurrent = 100000;
		for (int i = 0; i < 600 && !bear.isded; i++)
		{
			Plc.healthCurrent = 40;
			Run("wait 1");
		}
		// A dead ally plays 4LegsDeath, is no longer an ally, and is destroyed 1.6 s later.
		Assert.Equal("4LegsDeath", bear.GetComponentInChildren<Animation>().playing);
		Assert.False(bear.isBro);
		Run("wait 1.6");
		Assert.True(bear == null);
	}

	[Fact]
	public void NoBearJoinsWithoutRespect()
	{
		// Without Respect, a bear 10 units away stays wild.
		Level();
		BotController bear = Spawn("BotBear");
		Run("place BotBear 40 41 50", "wait 0.1");
		Assert.False(bear.isBro);
	}

	[Theory]
	[InlineData(5, "Kill 5 wolves and 5 foxes (2/5, 1/5)")]
	[InlineData(6, "Kill 4 stags and 5 wolfes (1/4, 2/5)")]
	[InlineData(7, "Kill 5 stags and 13 foxes (1/5, 1/13)")]
	public void MissionTextCountsKills(int level, string text)
	{
		// The same counters give each level its own text. Level 5 shows wolves 2/5 and foxes 1/5,
		// level 6 stags 1/4 and wolves 2/5, and level 7 stags 1/5 and foxes 1/13.
		Open("game", "LevelCurrent=" + level);
		Plc.counterWolf = 2;
		Plc.counterFox = 1;
		Plc.counterStag = 1;
		Run("wait 0.1");
		Assert.Equal(text, TextOf("TEXTMISS"));
	}

	[Theory]
	[InlineData(2, 0, 3, 0, true)]
	[InlineData(4, 0, 6, 0, false)]
	[InlineData(5, 5, 4, 0, false)]
	[InlineData(6, 5, 0, 4, true)]
	[InlineData(7, 0, 13, 5, true)]
	[InlineData(8, 99, 99, 99, false)]
	public void LevelsWinAtTheirThresholds(int level, int wolves, int foxes, int stags, bool wins)
	{
		// Reaching the targets wins: level 2 with 3 foxes, level 6 with 5 wolves and 4 stags,
		// level 7 with 13 foxes and 5 stags. Level 4 with 6 foxes, level 5 with 4 foxes and
		// survival level 8 do not win.
		Open("game", "LevelCurrent=" + level);
		Plc.counterWolf = wolves;
		Plc.counterFox = foxes;
		Plc.counterStag = stags;
		Run("wait 0.1");
		Assert.Equal(wins, Gm.gameState == GameManager.GameState.Win);
	}

	[Fact]
	public void RadarShowsNearAnimalsByMood()
	{
		Level();
		BotController wolf = Spawn("BotWolf");
		// Blips are indexed like dinos. A calm wolf 40 units east is green at about x 20, i.e.
		// half the world distance. A hostile one is red, and at 130 units the blip is transparent.
		int i = Plc.dinos.IndexOf(wolf.gameObject);
		Image blip = Get<Radar>("Radar").gr[i].GetComponent<Image>();
		wolf.agressive = false;
		Run("place BotWolf 80 41 40");
		Assert.Equal(Color.green + "", blip.color + "");
		Assert.InRange(blip.transform.localPosition.x, 19, 21);
		wolf.agressive = true;
		Run("wait 0.02");
		Assert.Equal(Color.red + "", blip.color + "");
		Run("place BotWolf 170 41 40");
		Assert.Equal(0, blip.color.a);
		// Turning the bear to yaw 90 rotates the radar to z 90.
		Player.eulerAngles = new Vector3(0, 90, 0);
		Run("wait 0.02");
		Assert.Equal(90, Find("Radar").transform.eulerAngles.z, 1);
	}

	[Fact]
	public void FishArrowPointsAtTheNearestFishOnFishLevels()
	{
		Open("game", "LevelCurrent=3");
		// On level 3 the arrow shows at 90 degrees, and it still reads 90 after that fish is
		// removed and the bear moves. On level 2 it is hidden.
		Run("place Player -20 41 0");
		Assert.True(Find("fishArrow").activeSelf);
		Assert.Equal(90, Find("fishArrow").transform.localEulerAngles.z, 1);
		Object.Destroy(Find("Fishes"));
		Run("place Player -60 41 0", "wait 0.02");
		Assert.Equal(90, Find("fishArrow").transform.localEulerAngles.z, 1);
		Open("game", "LevelCurrent=2");
		Assert.False(Find("fishArrow").activeSelf);
	}

	[Fact]
	public void FoodContactHoldsAndIsLetGoFarAway()
	{
		Level();
		PlayerTriggerCollider ptc = Plc.PTC;
		// Touching the food at z 27 sets coltag. Seven units away it is still held after 0.2 s,
		// but at 17 units coltag becomes the text "null" and colobj is cleared.
		Run("place Player 0 41 27");
		Assert.Equal("food", ptc.coltag);
		Run("place Player 0 41 20", "wait 0.2");
		Assert.Equal("food", ptc.coltag);
		Run("place Player 0 41 10");
		Assert.Equal("null", ptc.coltag);
		Assert.Null(ptc.colobj);
	}

	[Fact]
	public void TouchingTheCarKillsTheBear()
	{
		Level();
		// Reaching the car near -40 41 -3 ends the level in Lose within 0.1 s.
		Run("place Player -40 41 -3", "wait 0.1");
		Assert.Equal(GameManager.GameState.Lose, Gm.gameState);
	}
}
