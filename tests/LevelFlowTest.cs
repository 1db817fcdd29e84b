/*
 * Drives the menu and game scenes through the Game base class to check level locking, level
 * loading, pausing, winning, losing, restarting and saving. Each test opens a scene with Open.
 * Open resets PlayerPrefs, the random seed, time and the error list, applies "key=value" prefs and
 * loads the scene. Later steps go through Run, which fails the test if the engine recorded errors.
 * Results are read back from UI components, PlayerPrefs, GameManager and PlayerController fields,
 * and from the captured console log, where sounds, ads and events appear as text lines.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 4: menu, level flow, saving, win and lose.</summary>
public class LevelFlowTest : Game
{
	/// <summary>
	/// Reads the sprite name of a named Image. The menu tests tell an open level ("level") from a
	/// locked one ("blocked") by it.
	/// </summary>
	static string Sprite(string name) { return Get<Image>(name).sprite.name; }

	[Fact]
	public void MenuLocksLevelsPastLevelEnded()
	{
		// With LevelEnded=2, level 3 is open and level 4 shows the blocked sprite with its label
		// hidden. The level menu sits off screen at x 10000 while the main menu is at 0.
		Open("menu", "LevelEnded=2");
		Assert.Equal(0, Get<RectTransform>("MainMenu").anchoredPosition.x);
		Assert.Equal(10000, Get<RectTransform>("LevelMenu").anchoredPosition.x);
		Assert.Equal("level", Sprite("Level3"));
		Assert.Equal("blocked", Sprite("Level4"));
		Assert.False(Find("Level4").transform.Find("Text").GetComponent<Text>().enabled);
	}

	[Fact]
	public void MenuLocksLevelsPastLevelMax()
	{
		// A LevelEnded of 9 leaves level 7 open, yet LoadLevel still refuses level 8, as the log
		// line shows.
		Open("menu", "LevelEnded=9");
		Assert.Equal("level", Sprite("Level7"));
		Run("MenuManager LoadLevel 8");
		Assert.Contains("Tap Closed Level: Level 8", Log);
	}

	[Fact]
	public void BackFromTheGameShowsTheLevelListOnce()
	{
		// Leaving the game lands on the level list rather than the main menu, and param_level then
		// reads 0.
		Open("game", "LevelCurrent=2", "LevelEnded=1");
		Run("GameManager LoadMenulLevel");
		Assert.Equal("menu", Engine.scene);
		Assert.Equal(0, Get<RectTransform>("LevelMenu").anchoredPosition.x);
		Assert.Equal(10000, Get<RectTransform>("MainMenu").anchoredPosition.x);
		Assert.Equal(0, PlayerPrefs.GetInt("param_level"));
	}

	[Fact]
	public void OpenLevelLoadsTheGameAtThatLevel()
	{
		Open("menu", "LevelEnded=2");
		// SetGameMode stores its argument under GAMEMODE. Level 3 opens because it is LevelEnded 2
		// plus one, with the fish mission text and the bear at the L1TR marker.
		Run("MenuManager SetGameMode 1", "MenuManager LoadLevel 3");
		Assert.Contains("Tap Opened Level: Level 3", Log);
		Assert.Equal("game", Engine.scene);
		Assert.Equal(1, PlayerPrefs.GetInt("GAMEMODE"));
		Assert.Equal("Eat 5 fishes (0/5)", TextOf("TEXTMISS"));
		// Positions are compared as strings, so Vector3's rounded text form decides equality
		// instead of exact floats.
		Assert.Equal(Find("L1TR").transform.position.ToString(), Find("Player").transform.position.ToString());
	}

	[Fact]
	public void EvenLevelsStartAtL2TR()
	{
		// Level 2 starts at L2TR, while level 3 above starts at L1TR.
		Open("menu", "LevelEnded=1");
		Run("MenuManager LoadLevel 2");
		Assert.Equal(Find("L2TR").transform.position.ToString(), Find("Player").transform.position.ToString());
	}

	[Fact]
	public void LockedLevelStaysInTheMenu()
	{
		Open("menu", "LevelEnded=2");
		// Level 4 is one past the open range for LevelEnded=2. It is logged as closed, the scene
		// stays menu and the Loading text stays disabled.
		Run("MenuManager LoadLevel 4");
		Assert.Contains("Tap Closed Level: Level 4", Log);
		Assert.Equal("menu", Engine.scene);
		Assert.False(Get<Text>("Loading").enabled);
	}

	[Fact]
	public void SurvivalStartsLevel8()
	{
		// Even with empty prefs, LoadSurvival sets LevelCurrent to 8 and shows the survival
		// mission text.
		Open("menu");
		Run("MenuManager LoadSurvival");
		Assert.Equal(8, Gm.playerInfo.LevelCurrent);
		Assert.Equal("YOU MUST SURVIVE!", TextOf("TEXTMISS"));
	}

	[Fact]
	public void FirstLevelStartsPausedWithDefaultsAndMedKits()
	{
		// Level 1 with empty prefs starts paused with time scale 0 and the tutorial shown. The
		// bars default to 40 health and 80 on barOO. The four med kit spawn children put the first
		// and third at the same spot.
		Open("game");
		Assert.Equal(GameManager.GameState.Pause, Gm.gameState);
		Assert.Equal(0, Time.timeScale);
		Assert.True(Find("Tutorial8").activeSelf);
		Assert.Equal(40, Plc.barHealth.pmax);
		Assert.Equal(80, Plc.barOO.pmax);
		Transform kits = Find("MedKitSpawnZone").transform;
		Assert.Equal(4, kits.childCount);
		Assert.Equal(kits.GetChild(0).position.ToString(), kits.GetChild(2).position.ToString());
	}

	[Fact]
	public void LevelStartWearsSavedSkinAndHatAndUsesSavedMaxima()
	{
		// The saved HpMax of 45 sets both the bar maximum and current health. SkinActive picks the
		// bear material, and the hat instance hangs under the spine bone. Unlike level 1, level 2
		// starts in Play.
		Open("game", "LevelCurrent=2", "HpMax=45", "SkinAvailable=1", "SkinActive=1", "HatAvailable=100", "HatActive=2");
		Assert.Equal(GameManager.GameState.Play, Gm.gameState);
		Assert.Equal(45, Plc.barHealth.pmax);
		Assert.Equal(45, Plc.healthCurrent);
		Assert.Equal("BEAR_diff_spec", Find("BEAR").GetComponent<SkinnedMeshRenderer>().material.name);
		Assert.Equal("BEAR_ Spine1", Find("cviter(Clone)").transform.parent.name);
	}

	[Fact]
	public void PauseStopsTimeAndEveryThirdPauseShowsAnAd()
	{
		Open("game", "LevelCurrent=2");
		// Food stays at 50 through 7 s of pause and drops to 49 after 7 s of play.
		Run("GameManager ChangeState Pause", "wait 7");
		Assert.Equal(50, Plc.foodCurrent);
		Run("GameManager ChangeState Play", "wait 7");
		Assert.Equal(49, Plc.foodCurrent);
		// Two PauseCounter calls log no ad. After five calls, Split yields two pieces, meaning
		// exactly one ad, which points to the third call.
		Run("GameManager PauseCounter", "GameManager PauseCounter");
		Assert.DoesNotContain("Ad:", Log);
		Run("GameManager PauseCounter", "GameManager PauseCounter", "GameManager PauseCounter");
		Assert.Equal(2, Log.Split("Ad:").Length);
		// An unknown state only logs STATE NOT FOUND and leaves no engine error for Run to fail
		// on.
		Run("GameManager ChangeState Nope");
		Assert.Contains("STATE NOT FOUND!", Log);
	}

	[Fact]
	public void KillingTheWolfWinsLevel1AndOpensLevel2()
	{
		Open("game");
		// Level 1 opens paused behind the tutorial, so both are cleared by hand first. The wolf is
		// put back at the same point before each of the two hits.
		Run("Tutorial8 SetActive False", "GameManager ChangeState Play");
		Spawn("BotWolf");
		Run("place BotWolf 0 41 4", "GameManager PlayerAttack", "wait 1", "place BotWolf 0 41 4", "GameManager PlayerAttack", "wait 1");
		Assert.Equal(GameManager.GameState.Win, Gm.gameState);
		// After the win, XP reads 650 while the reward text says 500. The three-star sprite
		// matches the lvl1 pref of 3.
		Assert.Equal(650, Gm.playerInfo.XP);
		Assert.Equal("REWARD: 500 GOLD", TextOf("winXP"));
		Assert.False(Find("GameMenu").activeSelf);
		Assert.Equal("stars3", Find("WinMenu").transform.Find("Image").GetComponent<Image>().sprite.name);
		Assert.Equal(3, PlayerPrefs.GetInt("lvl1"));
		Assert.Equal(1, Gm.playerInfo.LevelEnded);
		Assert.Contains("Event Win Level: 1", Log);
		// Back in the menu, LevelEnded 1 opens level 2 and still blocks level 3.
		Run("GameManager LoadMenu");
		Assert.Equal("level", Sprite("Level2"));
		Assert.Equal("blocked", Sprite("Level3"));
	}

	[Fact]
	public void WinNeverLowersLevelEnded()
	{
		// WINWIN on level 2 keeps a LevelEnded of 5 instead of writing 2.
		Open("game", "LevelCurrent=2", "LevelEnded=5");
		Plc.WINWIN();
		Assert.Equal(5, Gm.playerInfo.LevelEnded);
	}

	[Fact]
	public void HealthAtZeroLosesAndDeletesSavedData()
	{
		// Setting health to 0 is enough. Within 0.1 s the death sound, a Lose line, an ad and the
		// lose menu follow, and lvl1 and LevelEnded are deleted.
		Open("game", "LevelCurrent=2", "LevelEnded=1", "lvl1=3");
		Plc.healthCurrent = 0;
		Run("wait 0.1");
		Assert.Contains("Sound soundDie", Log);
		Assert.Contains("\nLose", Log);
		Assert.Contains("Ad:", Log);
		Assert.True(Find("LoseMenu").activeSelf);
		Assert.False(Find("GameMenu").activeSelf);
		Assert.False(PlayerPrefs.HasKey("lvl1"));
		Assert.False(PlayerPrefs.HasKey("LevelEnded"));
	}

	[Fact]
	public void LevelNextSavesAndLoadsTheNextLevel()
	{
		// Health 30 and food 44 set before the win, and XP changed after it, all reappear in level
		// 3, so LevelNext keeps the current state across the load.
		Open("game", "LevelCurrent=2");
		Plc.healthCurrent = 30;
		Plc.foodCurrent = 44;
		Run("wait 0.02");
		Plc.WINWIN();
		Gm.playerInfo.XP = 77;
		Run("GameManager LevelNext");
		Assert.Equal(3, PlayerPrefs.GetInt("LevelCurrent"));
		Assert.Equal(3, Gm.playerInfo.LevelCurrent);
		Assert.Equal(77, Gm.playerInfo.XP);
		Assert.Equal(30, Plc.healthCurrent);
		Assert.Equal(44, Plc.foodCurrent);
	}

	[Fact]
	public void RestartKeepsDataOutsideSurvival()
	{
		Open("game", "LevelCurrent=2");
		Gm.playerInfo.XP = 77;
		// Key G restarts the level. Outside survival, XP and LevelCurrent survive it.
		Run("key G", "wait 0.05");
		Assert.Equal(77, Gm.playerInfo.XP);
		Assert.Equal(2, Gm.playerInfo.LevelCurrent);
	}

	[Fact]
	public void SurvivalRestartKeepsOnlyLevelFieldsAndPLEVEL()
	{
		// A survival restart keeps LevelCurrent 8, LevelEnded and PLEVEL, but XP goes to 0 and
		// HpMax back to 40.
		Open("game", "LevelCurrent=8", "LevelEnded=3", "PLEVEL=4", "XP=900", "HpMax=60");
		Run("GameManager LevelRestart");
		Assert.Equal(8, Gm.playerInfo.LevelCurrent);
		Assert.Equal(3, PlayerPrefs.GetInt("LevelEnded"));
		Assert.Equal(4, PlayerPrefs.GetInt("PLEVEL"));
		Assert.Equal(0, Gm.playerInfo.XP);
		Assert.Equal(40, Gm.playerInfo.HpMax);
	}

	[Theory]
	[InlineData(3, 1)]
	[InlineData(8, 8)]
	public void LoseRestartGoesBackToLevel1OrSurvival(int level, int next)
	{
		// Losing on level 3 restarts at level 1, while losing in survival stays at level 8. XP
		// resets to 0 in both cases.
		Open("game", "LevelCurrent=" + level, "XP=900");
		Run("GameManager LevelLoseRestart");
		Assert.Equal(next, Gm.playerInfo.LevelCurrent);
		Assert.Equal(0, Gm.playerInfo.XP);
	}

	[Fact]
	public void MenuButtonsLoadTheMenu()
	{
		// Even with param_level=1, LoadMenu shows the main menu. Then a survival game left through
		// LoadMenuLose returns to the menu with time scale 1.
		Open("game", "LevelCurrent=2", "param_level=1");
		Run("GameManager LoadMenu");
		Assert.Equal(0, Get<RectTransform>("MainMenu").anchoredPosition.x);
		Run("MenuManager LoadSurvival", "GameManager LoadMenuLose");
		Assert.Equal("menu", Engine.scene);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void SaveStoresEveryFieldAndLowStatsAsFull()
	{
		// Health 19 and food 5 are saved as the full 40 and 50, energy 20 is saved as is, and
		// PLEVEL defaults to 1.
		Open("game", "LevelCurrent=2");
		Gm.playerInfo.PHEALTH = 19;
		Gm.playerInfo.PENERGY = 20;
		Gm.playerInfo.PFOOD = 5;
		Gm.playerInfo.Respect = 2;
		Gm.SavePlayerData();
		Assert.Equal(40, PlayerPrefs.GetInt("PHEALTH"));
		Assert.Equal(20, PlayerPrefs.GetInt("PENERGY"));
		Assert.Equal(50, PlayerPrefs.GetInt("PFOOD"));
		Assert.Equal(2, PlayerPrefs.GetInt("Respect"));
		Assert.Equal(1, PlayerPrefs.GetInt("PLEVEL"));
	}

	[Fact]
	public void ProgressSurvivesARestart()
	{
		// The file is attached only after Open, since Open calls UseFile(null) itself. Detaching
		// and reattaching it before Host.Open means XP 321 can only come back through what
		// LoadMenu stored.
		string file = Path.GetTempFileName();
		Open("game", "LevelCurrent=2");
		PlayerPrefs.UseFile(file);
		Gm.playerInfo.XP = 321;
		Run("GameManager LoadMenu");
		PlayerPrefs.UseFile(null);
		PlayerPrefs.UseFile(file);
		Host.Open("game");
		Assert.Equal(321, Gm.playerInfo.XP);
		Assert.Equal(2, Gm.playerInfo.LevelCurrent);
		PlayerPrefs.UseFile(null);
		File.Delete(file);
	}

	[Fact]
	public void OpenGameURLIsHandedOn()
	{
		// Both URLs are found because Log is one writer per test instance, and it keeps growing
		// across the two Open calls.
		Open("menu");
		Run("MenuManager OpenGameURL https://example.com/a");
		Open("game");
		Run("GameManager OpenGameURL https://example.com/b");
		Assert.Contains("Open URL https://example.com/a", Log);
		Assert.Contains("Open URL https://example.com/b", Log);
	}
}
