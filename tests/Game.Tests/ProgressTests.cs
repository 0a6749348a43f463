/*
 * Checks that PlayerProfile keeps the best result of each level, opens the next level and the next
 * world by play, and that all of it is still there after Restart.
 */
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
	[Fact]
	public void CompletingALevelKeepsTheBestResultOpensTheNextAndSurvivesARestart()
	{
		Assert.Equal(LevelState.CLOSED, PlayerProfile.GetAllLevelsForWorld(0)[1].levelState);
		// The second run has fewer stars but a shorter time; the record after Restart holds the 2
		// stars of the first run and the 30 of the second.
		PlayerProfile.CompleteLevel(0, 0, 2, 40f);
		PlayerProfile.CompleteLevel(0, 0, 1, 30f);
		PlayerProfile.HarvestFly(0, 10);

		Restart();
		LevelStates first = PlayerProfile.GetAllLevelsForWorld(0)[0];
		Assert.Equal(LevelState.COMPLETED, first.levelState);
		Assert.Equal(2, first.gotStars);
		Assert.Equal(30f, first.time);
		Assert.Equal(LevelState.OPENED, PlayerProfile.GetAllLevelsForWorld(0)[1].levelState);
		Assert.True(PlayerProfile.GetAllLevelsForWorld(0)[10].flyHarvested);
		Assert.False(PlayerProfile.GetAllLevelsForWorld(0)[11].flyHarvested);
	}

	[Fact]
	public void AWorldOpensByPlayOnlyWhenThePreviousIsFull()
	{
		for (int level = 0; level < 24; level++) PlayerProfile.CompleteLevel(0, level, 3, 10f);
		Assert.False(PlayerProfile.IsWorldAvailable(1));

		PlayerProfile.CompleteLevel(0, 24, 1, 10f);
		// 24 levels at 3 stars plus one at 1 star: 72 + 1 = 73.
		Assert.Equal(73, PlayerProfile.starsAmount);
		Assert.True(PlayerProfile.IsWorldAvailable(1));
		Assert.Equal(1, PlayerProfile.lastAvailWorld);

		// With saved progress wiped, 25 levels at 2 stars give only 50 stars: the world counts as
		// completed but the next one stays closed.
		PlayerPrefs.DeleteAll();
		Restart();
		for (int level = 0; level < 25; level++) PlayerProfile.CompleteLevel(0, level, 2, 10f);
		Assert.True(PlayerProfile.IsWorldComplited(0));
		Assert.False(PlayerProfile.IsWorldAvailable(1));
	}
}
