/*
 * Checks that choosing a locale changes what GetText returns, raises LanguageChange_Event exactly
 * once and still applies after Restart(). It also checks that sound and music switches turned off
 * stay off after Restart() and a new Init().
 */
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	[Fact]
	public void SetLocaleChangesTheTextsRaisesTheEventAndIsSaved()
	{
		int raised = 0;
		LocaleManager.LanguageChange_Event += () => raised++;
		Assert.Equal("Loading...", LocaleManager.GetText("Loading"));

		LocaleManager.SetLocale("fr");
		Assert.Equal(1, raised);
		Assert.Equal("Chargement...", LocaleManager.GetText("Loading"));
		Assert.Equal("Rate", LocaleManager.GetText("Rate.ok"));

		Restart();
		Assert.Equal("fr", LocaleManager.CurLang);
		Assert.Equal("Chargement...", LocaleManager.GetText("Loading"));
	}

	[Fact]
	public void SoundAndMusicSwitchesAreSaved()
	{
		// Completing world 0, level 0 makes StartGame open the menu instead of the opening cut
		// scene, as StartTests shows.
		PlayerProfile.CompleteLevel(0, 0, 3, 20f);
		StartGame();
		SoundManager.Init();
		Assert.True(SoundManager.CanPlaySounds);
		// A sound that ends after the sounds were cleared is still removed.
		EngineLoop.RegisterResource("Sounds/BudOff", new AudioClip { length = 0.1f });
		SoundManager.PlaySound("BudOff");
		SoundManager.ClearSounds();
		EngineLoop.RunFrames(10);
		Assert.Null(GameObject.Find("SoundObject"));
		SoundManager.SwitchSounds(false);
		SoundManager.SwitchMusic(false);

		Restart();
		StartGame();
		SoundManager.Init();
		Assert.False(SoundManager.CanPlaySounds);
		Assert.False(SoundManager.CanPlayMusic);
	}
}
