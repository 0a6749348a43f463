/*
 * Checks that StartGame opens the cut scene on a fresh save and the menu once the first level is
 * completed.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void FreshSaveOpensTheCutSceneAndACompletedFirstLevelTheMenu()
	{
		Assert.Equal("CSOpening", StartGame());
		Assert.Equal("Loading...", Program.preloader.loadingText.text);

		PlayerProfile.CompleteLevel(0, 0, 3, 25f);
		Restart();
		Assert.Equal("MenuScene", StartGame());
	}
}
