/*
 * Plays runs through Device's touch and frame calls, and checks flight, scoring, coins, powerups,
 * pausing, ads and tweeting. The helpers in this class read the score and coin labels, count
 * printed lines, and start a run with one invisible boost in stock. Another helper pins the gaps
 * of obsticals still off screen to mid-screen, so the shooting test does not depend on random
 * heights.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	// The score, then the coin count, at the top of the game page.
	private List<FLabel> CountLabels
	{
		get { return Nodes.OfType<FLabel>().Where(label => label.container == Main.instance.CurrentPage).Take(2).ToList(); }
	}

	private int Count(string printed)
	{
		// There is one more piece than there are matches. For example, "x A y A" split on "A"
		// gives three pieces, which counts 2.
		return Printed.Split(printed).Length - 1;
	}

	private void StartInvisible()
	{
		// With one boost in stock, PowerupInvisible2 spends it instead of opening the "All out!"
		// dialog.
		PlayerPrefs.SetInt("InvisiblePowerups", 1);
		Press("PlayButton");
		Press("PowerupInvisible2");
	}

	[Fact]
	public void ATapStartsTheRunAndFlapsGravityPullsAndTheGroundEndsIt()
	{
		Press("PlayButton");
		Assert.Contains("label \"Get Ready!\"", Screen);
		float startY = Bird.y;
		Device.Tap(10, 10);
		Assert.True(Bird.y > startY);
		Device.Wait(0.5f);
		Assert.True(Bird.y < startY);
		Assert.DoesNotContain("Get Ready!", Screen);

		Device.Wait(3);
		string screen = Screen;
		Assert.Contains("label \"Game Over!\"", screen);
		Assert.Contains("label \"Score\"", screen);
		Assert.Contains("label \"Best\"", screen);
		Assert.Contains("[sound] Crash", Printed);
		Assert.Contains("[score] 0 submitted to YOUR_LEADERBOARD_ID", Printed);
	}

	[Fact]
	public void PassingObsticalsScoresCoinsCountUpIntoTheTotalAndABetterScoreIsKept()
	{
		// Doubled, the coins are enough for the count-up to run alongside the score's.
		PlayerPrefs.SetInt("CoinDoubler", 1);
		StartInvisible();
		Fly(9);
		Device.Wait(9);
		Assert.Contains("label \"Game Over!\"", Screen);
		int score = int.Parse(CountLabels[0].text);
		Assert.True(score >= 1, "no obstical passed");
		Assert.Contains("[score] " + score + " submitted", Printed);
		Assert.Equal(score, Pref("HighScore"));
		Assert.True(Pref("Coins") >= 4, "too few coins collected");
		Assert.Contains("label \"" + Pref("Coins") + "\"", Screen);
	}

	// Sets the gap of each obstical still off screen at mid-screen, so that runs do not rest on the dice.
	private void PinGaps()
	{
		// Only columns past the right edge are changed, so no gap already in view moves under the
		// bird. Subtracting column.y turns the mid-screen stage height into the obstical's
		// position inside its column.
		foreach (Column column in Nodes.OfType<Column>().Where(column => column.x > Futile.screen.width))
			column.Obstical.y = Main.instance.halfHeight - column.y;
	}

	[Fact]
	public void ABulletAndAnObsticalEachEndTheRun()
	{
		// Flapping every half second, the bird is where it was half a second before, give or take a
		// little: the shot, which takes that long, hits it while the column is still far off.
		StartRun();
		// 28 frames at 60 per second is about 0.47 s between taps, close to the half second the
		// shot takes.
		while (Bird.state != CharacterState.CharacterStateDeath)
		{
			PinGaps();
			Device.Tap(10, 10);
			Device.Wait(28 * Engine.kFrameTime);
		}
		// The nearest visible column is still more than 128 units ahead of the bird, so the column
		// did not end the run.
		Assert.True(Nodes.OfType<Column>().Where(column => column.Obstical.isVisible).Min(column => column.x) - Bird.x > 128);

		// Dropping away from the shot, then flying high, it runs into the top stack.
		Device.Start(null);
		StartRun();
		Column shooter = null;
		// dropSteps counts two-frame waits after a new shot. Because the test post-decrements,
		// setting it to 12 lets 12 waits (24 frames, 0.4 s) pass before taps resume. Tracking
		// shooter keeps one column's shot from restarting the count.
		int dropSteps = 0;
		while (Bird.state != CharacterState.CharacterStateDeath)
		{
			PinGaps();
			Column fired = Nodes.OfType<Column>().FirstOrDefault(column => column.ShotFired && column != shooter);
			if (fired != null)
			{
				shooter = fired;
				dropSteps = 12;
			}
			if (dropSteps-- <= 0 && Bird.y < 280)
				Device.Tap(10, 10);
			else
				Device.Wait(2 * Engine.kFrameTime);
		}
		// The bird died no more than 64 units before the shooting column and above 200, so it
		// struck that column's upper part.
		Assert.InRange(shooter.x - Bird.x, 0, 64);
		Assert.True(Bird.y > 200);
	}

	[Fact]
	public void AWorseScoreLeavesTheHighScore()
	{
		PlayerPrefs.SetInt("HighScore", 5);
		Die();
		Assert.Equal(5, Pref("HighScore"));
		Assert.Contains("[score] 0 submitted", Printed);
	}

	[Theory]
	[InlineData(0, "1")]
	[InlineData(1, "2")]
	public void ACoinCountsTwiceOnlyWithTheDoubler(int doubler, string counted)
	{
		PlayerPrefs.SetInt("CoinDoubler", doubler);
		StartInvisible();
		// Flies at most 100 steps of a tenth of a second each, ten seconds in all, stopping at the
		// first coin sound. The coin label then reads 1, or 2 with the doubler.
		for (int step = 0; step < 100 && !Printed.Contains("[sound] Coin"); step++)
			Fly(0.1f);
		Assert.Equal(counted, CountLabels[1].text);
	}

	[Fact]
	public void AnObsticalComesOnTheFirstAndThenEveryFifthRecycledColumn()
	{
		StartInvisible();
		List<Column> columns = Nodes.OfType<Column>().ToList();
		Dictionary<Column, float> lastX = columns.ToDictionary(column => column, column => column.x);
		List<bool> obsticals = new List<bool>();
		while (obsticals.Count < 11)
		{
			Engine.RunFrame();
			foreach (Column column in columns)
			{
				// A column's x only grows when it is moved back to the right for reuse, so each
				// rise records one recycled column. The expected list marks obsticals on the 1st,
				// 6th and 11th.
				if (column.x > lastX[column])
					obsticals.Add(column.Obstical.isVisible);
				lastX[column] = column.x;
			}
		}
		Assert.Equal(new[] { true, false, false, false, false, true, false, false, false, false, true }, obsticals);
	}

	[Fact]
	public void AnAdShowsAtEveryFourthGameOver()
	{
		Die();
		for (int gameOver = 2; gameOver <= 8; gameOver++)
		{
			// At this point gameOver - 1 game overs have happened. Integer division by four gives
			// 0 for the first three and 1 from the fourth on; for example, gameOver 5 has seen
			// four game overs and expects one ad. After the eighth game over, two ads are
			// expected.
			Assert.Equal((gameOver - 1) / 4, Count("[ads] interstitial at Game dialog"));
			Press("RestartButton");
			Device.Tap(10, 10);
			Device.Wait(3);
		}
		Assert.Equal(2, Count("[ads] interstitial at Game dialog"));
	}

	[Fact]
	public void PauseStopsTheRunUntilResumedAndOffersRestartAndTheMenu()
	{
		StartRun();
		Press("PauseButton");
		Assert.Contains("label \"Paused\"", Screen);
		float y = Bird.y;
		Device.Wait(1);
		// While paused, a whole second of frames leaves the bird where it was. A tenth of a second
		// after resuming, it has moved.
		Assert.Equal(y, Bird.y);
		Press("SmallPlayButton");
		Device.Wait(0.1f);
		Assert.NotEqual(y, Bird.y);

		// Suspending the app during a run opens the same pause dialog.
		Device.Suspend();
		Assert.Contains("label \"Paused\"", Screen);
		Press("RestartButton");
		Assert.Contains("label \"Get Ready!\"", Screen);
		Press("PauseButton");
		Press("LevelsButton");
		Assert.StartsWith("MainPage", Screen);
	}

	[Fact]
	public void TheInvisibleBoostSpendsOneAndLastsItsTime()
	{
		StartInvisible();
		Assert.Equal(0, Pref("InvisiblePowerups"));
		Assert.True(Bird.isInvisible);
		Assert.Contains("[achievement] YOUR_ACHIEVEMENT_ID_1 unlocked", Printed);
		// The bird is still invisible at 9.5 s and visible again by 13.5 s, so the boost lasts
		// somewhere between those two times.
		Device.Wait(9.5f);
		Assert.True(Bird.isInvisible);
		Device.Wait(4);
		Assert.False(Bird.isInvisible);
	}

	[Fact]
	public void AReviveSpendsOneAndPlayGoesOn()
	{
		PlayerPrefs.SetInt("RevivePowerups", 1);
		Die();
		Press("PowerupTiny2");
		Assert.Equal(0, Pref("RevivePowerups"));
		Assert.Contains("[achievement] YOUR_ACHIEVEMENT_ID_5 unlocked", Printed);
		Assert.DoesNotContain("Game Over!", Screen);
		float y = Bird.y;
		Device.Wait(0.1f);
		Assert.NotEqual(y, Bird.y);
	}

	[Fact]
	public void WithNoPowerupsLeftTheyOfferTheStore()
	{
		Press("PlayButton");
		Press("PowerupInvisible2");
		Assert.Contains("label \"All out!\"", Screen);
		Press("No");
		Assert.DoesNotContain("All out!", Screen);
		Press("SmallPlayButton");
		Device.Tap(10, 10);
		Device.Wait(3);
		// With no revive in stock, the game-over revive offers the store the same way. Yes opens
		// the store, and neither powerup count changes.
		Press("PowerupTiny2");
		Press("Yes");
		Assert.StartsWith("StorePage", Screen);
		Assert.Equal(0, Pref("InvisiblePowerups"));
		Assert.Equal(0, Pref("RevivePowerups"));
	}

	[Fact]
	public void TweetingTheScoreSignsInPostsAndSaysSo()
	{
		Die();
		Press("TweetButton");
		Assert.Contains("[twitter] signed in as player", Printed);
		Assert.Contains("[tweet] I just scored 0 in " + Main.kAppName + "!", Printed);
		// The notice appears within 0.6 s and is gone by 3.1 s.
		Device.Wait(0.6f);
		Assert.Contains("label \"Your score has been tweeted!\"", Screen);
		Device.Wait(2.5f);
		Assert.DoesNotContain("tweeted", Screen);
	}
}
