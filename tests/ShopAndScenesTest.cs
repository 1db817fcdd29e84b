/*
 * Drives the menu and game scenes by opening them with saved preference values and sending
 * console-style commands through Run. It then checks shop buttons, stored preferences, player data
 * fields and scene objects. The two helpers read state back: Shown tells whether a named child of
 * a button is active, and Skin gives the bear renderer's material name. Skin and hat preferences
 * given to Open are numbered from zero while the buttons are numbered from one, so SkinActive=3
 * marks Skin4 as in use and HatActive=4 marks Hat5. Time-based checks step the game with wait
 * commands and compare ranges, since frame timing shifts positions and alpha slightly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Issue 6: shop, upgrades and the scene scripts.</summary>
public class ShopAndScenesTest : Game
{
	/// <summary>
	/// Reports the child's own active flag, not whether it is visible through its parents.
	/// </summary>
	static bool Shown(string button, string label) { return Find(button).transform.Find(label).gameObject.activeSelf; }
	static string Skin { get { return Find("BEAR").GetComponent<SkinnedMeshRenderer>().material.name; } }

	[Fact]
	public void ShopShowsPricesOfWhatIsNotOwnedAndMarksWhatIsWorn()
	{
		Open("game", "LevelCurrent=2", "SkinAvailable=101", "HatAvailable=10010", "SkinActive=3", "HatActive=4");
		Assert.False(Shown("Skin1", "price"));
		Assert.False(Shown("Skin2", "price"));
		Assert.True(Shown("Skin3", "price"));
		Assert.False(Shown("Skin4", "price"));
		Assert.True(Shown("Skin4", "inUse"));
		Assert.True(Shown("Skin2", "choose"));
		// Checks Hat1 to Hat5 in order, and only Hat2 and Hat5 are expected to show no price.
		Assert.Equal(new[] { true, false, true, true, false }, new[] { 1, 2, 3, 4, 5 }.Select(i => Shown("Hat" + i, "price")));
		Assert.True(Shown("Hat5", "inUse"));
		Assert.True(Shown("Hat2", "choose"));
	}

	[Fact]
	public void BuyingASkinTakesThePriceSavesAndWearsIt()
	{
		Open("game", "LevelCurrent=2", "XP=200");
		// After the cheat command XP still reads 200, and buying Skin2 stores 1 in both
		// SkinAvailable and SkinActive.
		Run("GameManager TestCheat", "GameManager BuySkin Skin2");
		Assert.Equal(200, Gm.playerInfo.XP);
		Assert.Equal(1, PlayerPrefs.GetInt("SkinAvailable"));
		Assert.Equal(1, PlayerPrefs.GetInt("SkinActive"));
		Assert.Equal("BEAR_diff_spec", Skin);
		Assert.True(Shown("Skin2", "inUse"));
		Assert.True(Shown("Skin1", "choose"));
		// Pressing Skin1 switches the renderer back to the plain material and makes Skin2
		// choosable again.
		Run("GameManager BuySkin Skin1");
		Assert.Equal("BEAR_diff", Skin);
		Assert.True(Shown("Skin2", "choose"));
	}

	[Fact]
	public void NothingIsBoughtWithoutEnoughGold()
	{
		// With 1499 XP Skin3 stays unbought, so XP, ownership and material are unchanged.
		Open("game", "LevelCurrent=2", "XP=1499");
		Run("GameManager BuySkin Skin3");
		Assert.Equal(1499, Gm.playerInfo.XP);
		Assert.True(Shown("Skin3", "price"));
		Assert.Equal(0, Gm.playerInfo.SkinAvailable);
		Assert.Equal("BEAR_diff", Skin);
	}

	[Fact]
	public void BuyingAHatWearsItAndPressingItAgainTakesItOff()
	{
		Open("game", "LevelCurrent=2", "XP=600");
		// Hat4 costs exactly the 600 XP held, leaving zero, and its model is instantiated as a
		// clone under the spine bone.
		Run("GameManager BuySkin Hat4");
		Assert.Equal(0, Gm.playerInfo.XP);
		Assert.Equal(1000, PlayerPrefs.GetInt("HatAvailable"));
		Assert.Equal("BEAR_ Spine", Find("balalaika(Clone)").transform.parent.name);
		// A second press on the worn hat destroys its clone.
		Run("GameManager BuySkin Hat4");
		Assert.Null(GameObject.Find("balalaika(Clone)"));
	}

	[Theory]
	[InlineData(1, "sharv", "BEAR_ Neck1")]
	[InlineData(4, "kid", "BEAR_ Spine1")]
	public void HatsSitOnTheirBones(int hat, string name, string bone)
	{
		Open("game", "LevelCurrent=2", "HatAvailable=11111", "HatActive=" + hat);
		Assert.Equal(bone, Find(name + "(Clone)").transform.parent.name);
	}

	[Fact]
	public void UpgradeTakesGoldAndRaisesBarAndMaximum()
	{
		Open("game", "LevelCurrent=2", "XP=1000");
		// Health costs 150 (1000 to 850), and the new maximum of 45 must show in the bar, the
		// saved data and the controller, with the XP label updated too.
		Run("GameManager BuyXP health");
		Assert.Equal(850, Gm.playerInfo.XP);
		Assert.Equal(45, Plc.barHealthE.pcur);
		Assert.Equal(45, Gm.playerInfo.HpMax);
		Assert.Equal(45, Plc.healthMax);
		Assert.Equal("850", TextOf("evolveXP"));
	}

	[Theory]
	[InlineData("energy", 100, "EnergyMax", 65)]
	[InlineData("food", 200, "FoodMax", 55)]
	[InlineData("o2", 250, "O2Max", 85)]
	[InlineData("attack", 200, "AttackDamage", 1)]
	[InlineData("party", 300, "Respect", 1)]
	public void EachUpgradeHasItsPriceAndStep(string kind, int price, string field, int value)
	{
		Open("game", "LevelCurrent=2", "XP=1000");
		Run("GameManager BuyXP " + kind);
		Assert.Equal(1000 - price, Gm.playerInfo.XP);
		// Reads the named PlayerData field by reflection, so one test covers every upgrade kind.
		Assert.Equal(value, typeof(GameManager.PlayerData).GetField(field).GetValue(Gm.playerInfo));
	}

	[Fact]
	public void UpgradesStopAtTheCapAndWithoutGold()
	{
		// At Respect=3 a party upgrade is refused and nothing is charged.
		Open("game", "LevelCurrent=2", "XP=1000", "Respect=3");
		Run("GameManager BuyXP party");
		Assert.Equal(1000, Gm.playerInfo.XP);
		// 99 is one below the energy price of 100, so EnergyMax stays at 60 instead of the 65 one
		// step gives.
		Gm.playerInfo.XP = 99;
		Run("GameManager BuyXP energy");
		Assert.Equal(60, Gm.playerInfo.EnergyMax);
	}

	[Fact]
	public void MenuBearsWalkTheirTracksAndTurn()
	{
		Open("menu");
		Transform bear2 = Find("Bear2").transform, bear3 = Find("Bear3").transform;
		Animation bear1 = Find("Bear1").GetComponent<Animation>();
		// The attack clip plays once at 0.7 speed, so the scene has to start it again later.
		Assert.Equal(WrapMode.Once, bear1["4LegsClawsAttackL"].wrapMode);
		Assert.Equal(0.7f, bear1["4LegsClawsAttackL"].speed);
		// Bear3 has turned round by 5 s, Bear2 turns at 7.9 s, and Bear2 faces forward again near
		// z 0 at 15.6 s.
		Run("wait 5");
		Assert.Equal(180, bear3.localEulerAngles.y, 1);
		Assert.InRange(bear3.localPosition.z, 3.5f, 5);
		Run("wait 2.9");
		Assert.Equal(180, bear2.localEulerAngles.y, 1);
		Assert.InRange(bear2.localPosition.z, 9.5f, 10.1f);
		Run("wait 7.7");
		Assert.Equal(0, bear2.localEulerAngles.y, 1);
		Assert.InRange(bear2.localPosition.z, -0.1f, 0.6f);
		// Clearing the playing clip shows that the scene restarts the attack within the next 6.1
		// s.
		bear1.playing = null;
		Run("wait 6.1");
		Assert.Equal("4LegsClawsAttackL", bear1.playing);
	}

	[Fact]
	public void ShopTabsHighlightOneTab()
	{
		Open("game", "LevelCurrent=2");
		Run("ShopButtons highlightBtn 2");
		// Colors are compared as strings, so float differences below the printed precision are
		// ignored.
		Assert.Equal(Color.white + "", Get<Image>("TabUpgrades").color + "");
		Assert.Equal(new Color(1, 0.8f, 0) + "", Get<Image>("TabSkins").color + "");
	}

	[Fact]
	public void ShowHideShowsButtonsWhileAMenuIsActive()
	{
		Open("menu");
		// BtnRate stays shown while LevelMenu is still active, and both buttons hide only when
		// neither menu is active.
		Run("MainMenu SetActive False");
		Assert.True(Find("BtnRate").activeSelf);
		Run("LevelMenu SetActive False");
		Assert.False(Find("BtnRate").activeSelf);
		Assert.False(Find("BtnMore").activeSelf);
		Run("LevelMenu SetActive True");
		Assert.True(Find("BtnMore").activeSelf);
	}

	[Fact]
	public void FadeRedFadesOnlyWhilePlaying()
	{
		Open("game", "LevelCurrent=2");
		Run("FadeRed StartFade");
		Image image = Get<Image>("FadeRed");
		// StartFade sets alpha near 0.5. Pausing freezes it, and each 0.5 s of play removes about
		// a quarter, so 1.1 s of play ends at zero and switches the fade off.
		Assert.InRange(image.color.a, 0.49f, 0.5f);
		Run("GameManager ChangeState Pause", "wait 1");
		Assert.InRange(image.color.a, 0.49f, 0.5f);
		Run("GameManager ChangeState Play", "wait 0.5");
		Assert.InRange(image.color.a, 0.2f, 0.26f);
		Run("wait 0.6");
		Assert.Equal(0, image.color.a);
		Assert.False(Get<FadeRed>("FadeRed").on);
	}

	class FogProbe : MonoBehaviour
	{
		public bool fog;
		/// <summary>
		/// OnPreRender runs just before this camera renders, so it captures the fog setting in
		/// force for that camera.
		/// </summary>
		void OnPreRender() { fog = RenderSettings.fog; }
	}

	[Fact]
	public void RemoveFogSetsFogOnlyForItsCamera()
	{
		Open("game", "LevelCurrent=2");
		// Fog is cleared first, so a true reading can only come from the camera's own switch, and
		// the false reading afterwards shows it was restored.
		RenderSettings.fog = false;
		FogProbe probe = Find("Main Camera").AddComponent<FogProbe>();
		Run("wait 0.02");
		Assert.True(probe.fog);
		Assert.False(RenderSettings.fog);
	}

	[Fact]
	public void FollowKeepsItsObjectOnTheBearAboveWater()
	{
		Open("game", "LevelCurrent=2");
		// At y 41 the shadow sits on the bear, while at y 38 it is parked at y -1000.
		Run("place Player 10 41 10");
		Assert.Equal("(10.0, 41.0, 10.0)", Find("Shadow").transform.position + "");
		Run("place Player 10 38 10");
		Assert.Equal("(0.0, -1000.0, 0.0)", Find("Shadow").transform.position + "");
	}

	[Fact]
	public void TutorialScrollsUpAfterSixSeconds()
	{
		Open("game", "LevelCurrent=2");
		// At 5.9 s the panel still rests at -300, and by 6.9 s it has risen roughly 230, with 0.8
		// to 1.1 of that allowed.
		Run("wait 5.9");
		Assert.Equal(-300, Find("TutorPanel").transform.localPosition.y);
		Run("wait 1");
		Assert.InRange(Find("TutorPanel").transform.localPosition.y, -300 + 230 * 0.8f, -300 + 230 * 1.1f);
	}

	[Fact]
	public void OptimizeLODTurnsFarDinoObjectsOffAndNearOnesOn()
	{
		Open("game", "LevelCurrent=2");
		// A tenth of a second lets the distance check run: Skeleton2, far from the spawn, stays
		// off until the player moves to z -100.
		Run("wait 0.1");
		Assert.False(Find("Skeleton2").activeSelf);
		Assert.True(Find("Skeleton1").activeSelf);
		Run("place Player 0 41 -100", "wait 0.1");
		Assert.True(Find("Skeleton2").activeSelf);
	}

	[Fact]
	public void CratePushedOnceByTheBear()
	{
		Open("game", "LevelCurrent=2");
		Rigidbody body = Get<Rigidbody>("Crate");
		// Placing the bear beside the crate gives it an upward velocity of 28 and a spin of 600
		// about x, and leaving and returning leaves the velocity unchanged, so the push happens
		// once.
		Run("place Player 20 41 -3");
		Assert.Equal("(0.0, 28.0, 0.0)", body.velocity + "");
		Assert.Equal("(600.0, 0.0, 0.0)", body.angularVelocity + "");
		Run("place Player 20 41 -30", "place Player 20 41 -3");
		Assert.Equal("(0.0, 28.0, 0.0)", body.velocity + "");
	}
}
