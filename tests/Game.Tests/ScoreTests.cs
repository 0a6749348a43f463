using System.Collections.Generic;
using Xunit;

public class ScoreTests : GameTest
{
	[Fact]
	public void ScoreIsStarsTimesHundredPlusTheTimeBonusCappedAt300()
	{
		NonScriptableSingleton<ScoreManager>.instance.Load();
		var level = new KeyValuePair<int, int>(1, 3);
		// The reference time of world 2, level 4 is 31 s: matching it gives 200.
		Assert.Equal(500, ScoreManager.GetScoreForLevel(3, 31f, level));
		Assert.Equal(600, ScoreManager.GetScoreForLevel(3, 31f / 4f, level));
		Assert.Equal(200 + 100, ScoreManager.GetScoreForLevel(2, 31f * 4f, level));
	}
}
