/*
 * Drives AchManager in a started game: progress is raised until an achievement is done, which
 * shows the achievement HUD, and the HUD then slides in and out over frames. Completing every
 * other achievement makes AchEverything follow, and the done list survives a Restart.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
	[Fact]
	public void CountingUpToDoneShowsTheHudWhichSlidesInAndOut()
	{
		StartGame();
		AchManager ach = AchManager.instance;
		Assert.Equal(20, ach.allAchievments.Length);
		Transform hud = ach.achievmentGui.transform;

		// Nine updates leave it undone and the HUD hidden; the tenth finishes it.
		for (int i = 0; i < 9; i++) ach.UpdateAchievement("AchSPOTLIGHT_ICE");
		Assert.False(ach.IsAchievementDone("AchSPOTLIGHT_ICE"));
		Assert.False(hud.gameObject.activeSelf);

		ach.UpdateAchievement("AchSPOTLIGHT_ICE");
		Assert.True(ach.IsAchievementDone("AchSPOTLIGHT_ICE"));
		Assert.True(hud.gameObject.activeSelf);
		Assert.Equal("Ice light", ach.achievmentGui.title.text);

		EngineLoop.RunFrames(20);
		// The HUD holds at z -450 from frame 20 through frame 90 and is back at 0 by frame 120.
		Assert.Equal(-450f, hud.localPosition.z, 3);
		EngineLoop.RunFrames(70);
		Assert.Equal(-450f, hud.localPosition.z, 3);
		EngineLoop.RunFrames(30);
		Assert.Equal(0f, hud.localPosition.z, 3);
	}

	[Fact]
	public void EverythingFollowsTheLastOtherAchievementAndProgressSurvivesARestart()
	{
		StartGame();
		AchManager ach = AchManager.instance;
		ach.UpdateAchievement(3, "AchSPOTLIGHT_DARK");
		foreach (var itm in ach.allAchievments.Where(x => x.name != "AchEverything" && x.name != "AchSPOTLIGHT_DARK"))
		{
			ach.AchievementDone(itm.name);
		}
		Assert.False(ach.IsAchievementDone("AchEverything"));
		ach.AchievementDone("AchSPOTLIGHT_DARK");
		Assert.True(ach.IsAchievementDone("AchEverything"));

		Restart();
		StartGame();
		Assert.Equal(20, AchManager.instance.doneAchievements.Length);
	}
}
