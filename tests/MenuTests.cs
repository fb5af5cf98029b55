using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	[Fact]
	public void StartShowsTheMainMenuWithAnAdAndTheTitleSlidesIn()
	{
		string screen = Screen;
		Assert.StartsWith("MainPage", screen);
		foreach (string button in new[] { "PlayButton", "InfoButton", "SoundOnButton", "ChangeCharacterButton", "LeaderboardButton", "FacebookButton", "TwitterButton", "StoreButton", "BlankRectangleButton \"More\"" })
			Assert.Contains("button " + button, screen);
		Assert.Contains("label \"0\"", screen);
		Assert.Contains("[ads] interstitial at Main menu", Printed);
		Assert.Contains(Nodes, node => node is FSprite && ((FSprite)node).elementName.StartsWith("Cloud_"));
		Assert.InRange(Bird.x, Futile.screen.halfWidth - 10, Futile.screen.halfWidth + 10);

		// The title starts past the right edge of the screen. One second of frames later it rests
		// at the middle of the screen, within a hundredth.
		FSprite title = Nodes.OfType<FSprite>().Single(sprite => sprite.elementName == "Title2");
		Assert.True(title.x > Futile.screen.width);
		Device.Wait(1);
		Assert.InRange(title.x, Futile.screen.halfWidth - 0.01f, Futile.screen.halfWidth + 0.01f);
	}

	[Fact]
	public void SoundTurnsOffAndOnInTheMainAndPauseMenus()
	{
		Press("SoundOnButton");
		Assert.Equal(0, Pref("SoundEnabled"));
		Assert.Contains("[music] stopped", Printed);
		Assert.DoesNotContain("SoundOnButton", Screen);

		StartRun();
		// StartRun taps once, which flaps. With sound off, no UpFlap line may be printed.
		Assert.DoesNotContain("UpFlap", Printed);
		Press("PauseButton");
		Press("SoundOffButton");
		Assert.Equal(1, Pref("SoundEnabled"));
		Assert.Contains("[music] ThemeMusic", Printed);
		Assert.Contains("button SoundOnButton", Screen);
	}

	[Fact]
	public void CreditsOpenAndGoBack()
	{
		Press("InfoButton");
		Assert.StartsWith("InfoPage", Screen);
		Assert.Contains("label \"Credits\"", Screen);
		Press("BackButton");
		Assert.StartsWith("MainPage", Screen);
	}

	[Fact]
	public void MoreFacebookAndTwitterOpenTheirPages()
	{
		Press("More");
		Press("FacebookButton");
		Press("TwitterButton");
		Assert.Contains("[url] https://play.google.com/store/apps/developer?id=Example+Studio", Printed);
		Assert.Contains("[url] http://www.facebook.com/weltania", Printed);
		Assert.Contains("[url] http://twitter.com/weltania", Printed);
	}

	[Fact]
	public void LeaderboardShowsFromTheMenuAndAtGameOver()
	{
		Press("LeaderboardButton");
		Die();
		Press("LeaderboardButton");
		// Splitting on the line gives one more piece than the number of times it occurs. Two
		// occurrences mean it was shown once from the menu and once at game over.
		Assert.Equal(2, Printed.Split("[leaderboard] YOUR_LEADERBOARD_ID shown").Length - 1);
	}

	[Fact]
	public void BackKeyAsksToExitNoClosesYesQuits()
	{
		Device.Back();
		Assert.Contains("label \"Do you want to exit?\"", Screen);
		Press("No");
		Assert.DoesNotContain("Do you want to exit?", Screen);
		Device.Back();
		Press("Yes");
		Assert.Contains("[app] quit", Printed);
		Assert.True(Engine.hasQuit);
	}

	[Fact]
	public void ADialogTakesTheTouchesMeantForButtonsUnderIt()
	{
		// The back key opens the exit dialog over the menu. Press still finds PlayButton, so it
		// does not fail, yet the game stays on the main page because the dialog takes the touch.
		Device.Back();
		Press("PlayButton");
		Assert.StartsWith("MainPage", Screen);
	}
}
