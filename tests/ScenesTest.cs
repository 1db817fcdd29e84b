/*
 * Opens the menu and then the game scene, runs the screen command and five seconds in each, and
 * checks the logged bear animation, mission text, fog and player spawn.
 */
using UnityEngine;
using Xunit;

public class ScenesTest : Game
{
	[Fact]
	public void MenuAndGameStartAndRun()
	{
		Open("menu");
		Run("screen", "wait 5");
		Assert.Contains("Level1 image level", Log);
		Assert.Contains("  Bear1 at (-5.0, 0.0, 20.0) heading 0 playing 4LegsClawsAttackL", Log);
		Open("game");
		Run("screen", "wait 5");
		Assert.Equal("game", Engine.scene);
		Assert.Contains("TEXTMISS \"Find and kill a wolf (0/1)\"", Log);
		Assert.Contains("scene game, fog on, end 140", Log);
		Assert.Contains("  Player at (0.0, 41.0, 0.0) heading 0", Log);
	}
}
