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
		Open("game");
		Run("screen", "wait 5");
		Assert.Equal("game", Engine.scene);
		Assert.Contains("TEXTMISS \"Find and kill a wolf (0/1)\"", Log);
	}
}
