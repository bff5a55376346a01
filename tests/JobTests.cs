/*
 * Drives the built program as a separate process through the Game helpers. Each test builds a
 * device script of taps, waits, presses, sticks, tilts and show commands, and can seed the save
 * file first. It then checks the scene, sound, music and browser lines the program prints, the
 * positions listed by show, and the save file the program leaves behind. Because Run writes or
 * deletes /Documents/savedata.dat before each start, a test that passes Saved() into a second Run
 * carries the first run's progress forward.
 */
using System.Linq;
using Xunit;
using static RollInTheHole_Vita.Tests.Game;

namespace RollInTheHole_Vita.Tests
{
	/// <summary>One test for each thing the game offers a player, through the program itself.</summary>
	public class JobTests
	{
		[Fact]
		public void StartReachesTheMenuAndCreatesTheSave()
		{
			// With no save given, Run deletes the save file, so this start must create a fresh
			// one.
			string output = Run(ToMenu + "show\n");
			InOrder(output, "scene: IntroScene", "scene: Scene", "scene: LoadingScene", "scene: MenuScene");
			// After takes only the text printed by the last show, so the button must still be
			// listed when the menu has settled.
			Assert.Contains("BRINENEXButton (480, 242)", After(output, "show:"));
			// A fresh save marks only the first level as played: its score entry is 1, and the
			// second level's entry is 0.
			Assert.Equal(1u, Saved().scores[0]);
			Assert.Equal(0u, Saved().scores[1]);
		}

		[Fact]
		public void ArrowsSlideBetweenPlanets()
		{
			// Tapping 920,40 slides to the next planet and tapping 40,40 slides back, and each
			// slide plays the map sound once, so two are expected.
			string output = Run(ToMenu + "tap 480 242\nwait 60\ntap 920 40\nwait 60\nshow\ntap 40 40\nwait 60\nshow\n");
			Assert.Equal(2, Count(output, "sound: menu_map_change_v1.wav"));
			// Split("show:")[0] is the text before the first show, so [1] and [2] are the two
			// screens. The same label moves from x 382 to x 1342, exactly one 960-pixel screen
			// width.
			Assert.Contains("Label (382, 247) \"Collect 40\"", output.Split("show:")[1]);
			Assert.Contains("Label (1342, 247) \"Collect 40\"", output.Split("show:")[2]);
		}

		[Fact]
		public void FortyStarsUnlockTheSecondWorld()
		{
			var save = NewSave();
			// Fourteen levels with three stars each give 42 stars, which reaches the 40 asked for.
			for (int i = 0; i < 14; i++)
				save.starsCollected[i] = 3;
			// The longer wait of 300 lets the slide and the unlock finish before 480,272 opens the
			// second world's grid.
			string output = Run(ToMenu + "tap 480 242\nwait 60\ntap 920 40\nwait 300\ntap 480 272\nwait 120\n", save);
			Assert.Equal(2u, Saved().openedWorlds);
			// Index 24 is the 25th level, the first of the second world, since a world has 24
			// levels.
			Assert.Equal(1u, Saved().scores[24]);
			Assert.Contains("scene: LevelsMenuScene", output);
		}

		[Fact]
		public void LevelGridStartsOnlyUnlockedLevels()
		{
			string grid = ToGrid(1);
			// Icons sit at x = 205 + 110 × column, so level 3 is at 425 and level 2 at 315. The
			// tap on locked level 3 must start nothing, and only level 2 may start a GameNode.
			string output = Run(grid + "show\ntap 425 422\nwait 60\ntap 315 422\nwait 60\n", NewSave(unlockedLevels: 2));
			string shown = After(output, "show:");
			// Each number label sits 10 pixels left of and below its icon's centre.
			Assert.Contains("Label (195, 412) \"1\"", shown);
			Assert.Contains("Label (305, 412) \"2\"", shown);
			Assert.DoesNotContain("\"3\"", shown);
			Assert.Equal(1, Count(output, "scene: GameNode"));
			Assert.Contains("Label (0, 0) \" 1-2\"", Run(grid + "tap 315 422\nwait 60\nshow\n", NewSave(unlockedLevels: 2)));
		}

		[Fact]
		public void IntroPlaysBeforeTheFirstLevelAndATouchSkipsIt()
		{
			// A default save leaves the intro unplayed, so the first level shows the video first.
			// The tap at 480,272 skips it.
			string output = Run(ToLevel(1, 1) + "show\ntap 480 272\nwait 60\n", NewSave());
			Assert.Contains("scene: VideoScene\n", output);
			Assert.Contains("music: play intro -.mp3", output);
			Assert.Contains("SpriteUV", After(output, "show:"));
			Assert.Contains("scene: GameNode", After(output, "scene: VideoScene"));
		}

		[Fact]
		public void ControlsTutorialSwitchesToTiltAndContinueStartsPlay()
		{
			// After the intro is skipped, 380,72 picks tilt on the tutorial panel and 580,72
			// continues into play.
			string script = ToLevel(1, 1) + "tap 480 272\nwait 60\nshow\ntap 380 72\nwait 10\nshow\ntap 580 72\nwait 10\nshow\n";
			string output = Run(script, NewSave());
			string[] shows = output.Split("show:");
			Assert.Contains("\"Touch the right or left side of the screen to roll\"", shows[1]);
			Assert.Contains("\"Tilt the console to roll\"", shows[2]);
			Assert.DoesNotContain("Tilt the console", shows[3]);
			Assert.Equal(0u, Saved().touchOn);
		}

		[Fact]
		public void PlayingCollectsAStarAndAGravitySwitchFlipsTheBall()
		{
			// Level 7 with 360 frames of rolling right must pass a star and a gravity switch
			// before reaching the hole.
			string output = Run(ToLevel(1, 7) + Roll(true, 360) + "show\n", NewSave(unlockedLevels: 7));
			Assert.Contains("sound: star.wav", output);
			Assert.Contains("sound: gravity_change.wav", output);
			Assert.Contains("sound: level_complete_hole_v2.wav", After(output, "sound: gravity_change.wav"));
		}

		[Fact]
		public void ShouldersSticksAndTiltRollTheBall()
		{
			string level = ToLevel(1, 2) + "wait 30\n";
			// The starting x is below 100, and each input must move the ball past 150 within 120
			// frames.
			Assert.True(HeroX(Run(level + "press R 120\nshow\n", NewSave(unlockedLevels: 2))) > 150);
			Assert.True(HeroX(Run(level + "stick 1 120\nshow\n", NewSave(unlockedLevels: 2))) > 150);
			// touchOn 0 selects tilt control. A tilt of 0.6 after a first tilt of 0.1 rolls the
			// ball right, while a tilt of 0.2 after 0.1 leaves it below 100.
			Assert.True(HeroX(Run(level + "tilt 0.1 2\ntilt 0.6 120\nshow\n", NewSave(unlockedLevels: 2, touchOn: 0))) > 150);
			Assert.True(HeroX(Run(level + "tilt 0.1 2\ntilt 0.2 120\nshow\n", NewSave(unlockedLevels: 2, touchOn: 0))) < 100);
		}

		[Fact]
		public void FinishingALevelShowsTheSummaryAndSavesIt()
		{
			// The 600-frame wait covers the summary's score count-up and medal before the final
			// show.
			string output = Run(ToLevel(1, 2) + Roll(true, 200) + "wait 600\nshow\n", NewSave(unlockedLevels: 2));
			InOrder(output, "sound: level_complete_hole_v2.wav", "sound: score.wav");
			Assert.Contains("\"Final score\"", After(output, "show:"));
			Assert.Contains("sound: pucharek -.wav", output);
			Assert.Equal(3u, Saved().starsCollected[1]);
			// The saved score is checked against a floor rather than an exact value, so small
			// timing changes in the roll still pass.
			Assert.True(Saved().scores[1] > 2100);
			Assert.Equal(1u, Saved().scores[2]);
		}

		[Fact]
		public void NoMedalWhenThisLevelsRecordStands()
		{
			var save = NewSave(unlockedLevels: 2);
			// 99999 is above anything the run can earn, so the stored best must stay and no medal
			// sound may play.
			save.scores[1] = 99999;
			string output = Run(ToLevel(1, 2) + Roll(true, 200) + "wait 600\n", save);
			Assert.Contains("sound: score.wav", output);
			Assert.DoesNotContain("sound: pucharek -.wav", output);
			Assert.Equal(99999u, Saved().scores[1]);
		}

		[Fact]
		public void SpikesPoisonTheBeamAndTheRestartButtonRestartTheLevel()
		{
			string spikes = Run(ToLevel(1, 10) + Roll(false, 240), NewSave(unlockedLevels: 11));
			Assert.Contains("sound: player_injury_04.wav", spikes);
			// Two GameNode lines mean the level was built a second time, which is the restart
			// after the spikes.
			Assert.Equal(2, Count(spikes, "scene: GameNode"));
			Assert.Equal(2, Count(Run(ToLevel(1, 11) + Roll(false, 240) + "wait 60\n", NewSave(unlockedLevels: 11)), "scene: GameNode"));
			// 930,514 is the restart button in the top-right corner. The 150-frame wait lets the
			// level finish starting first.
			Assert.Equal(2, Count(Run(ToLevel(1, 2) + "wait 150\ntap 930 514\nwait 60\n", NewSave(unlockedLevels: 2)), "scene: GameNode"));
			// Level 3-7 is the 55th level (48 + 7), so 55 unlocked levels make it playable. "6s"
			// waits six seconds for the beam to take the ball.
			string ufo = Run(ToLevel(3, 7) + "wait 6s\n", NewSave(openedWorlds: 3, unlockedLevels: 55));
			InOrder(ufo, "scene: GameNode", "sound: ufo_beam_suck.wav", "scene: GameNode");
		}

		[Fact]
		public void PauseMenuContinuesAndLeavesToTheLevelGrid()
		{
			// 30,514 is the pause button in the top-left corner.
			string paused = ToLevel(1, 2) + "tap 30 514\nwait 30\n";
			// 480,382 is the pause menu's continue button. After it, the roll must still move the
			// ball.
			string output = Run(paused + "show\ntap 480 382\nwait 30\n" + Roll(true, 60) + "show\n", NewSave(unlockedLevels: 2));
			Assert.Contains("BRINENEXButton (480, 157)", output.Split("show:")[1]);
			Assert.DoesNotContain("BRINENEXButton (480, 157)", output.Split("show:")[2]);
			Assert.True(HeroX(output) > 100);
			Assert.Contains("scene: LevelsMenuScene", After(Run(paused + "tap 480 157\nwait 60\n", NewSave(unlockedLevels: 2)), "scene: GameNode"));
		}

		[Fact]
		public void NextLevelAfterTheLastOfAWorldOpensTheMapAndTheGameEndsWithTheOutro()
		{
			// 480,137 is the summary's next-level button. After level 24, the last of the first
			// world, it leads to the world map instead of a level.
			string world1 = Run(ToLevel(1, 24) + Roll(false, 200) + "wait 500\ntap 480 137\nwait 60\n", NewSave(unlockedLevels: 24));
			Assert.Contains("scene: SubMenuScene", After(world1, "scene: GameNode"));
			// 72 unlocked levels cover all three worlds of 24 levels each.
			var save = NewSave(openedWorlds: 3, unlockedLevels: 72);
			// The 16-second wait lets the outro play out and return to the main menu.
			string end = Run(ToLevel(3, 24) + Roll(false, 200) + "wait 500\ntap 480 137\nwait 60\nwait 16s\n", save);
			Assert.Contains("scene: Outro\n", end);
			Assert.Contains("scene: MenuScene", After(end, "scene: Outro"));
		}

		[Fact]
		public void SettingsToggleSoundAndControlsAndKeepThem()
		{
			// 480,142 opens settings, 220,292 toggles music and 220,212 toggles controls, and both
			// choices must be written to the save.
			string output = Run(ToMenu + "tap 480 142\nwait 60\ntap 220 292\nwait 10\ntap 220 212\nwait 10\n");
			Assert.Contains("music: stop", After(output, "scene: SettingsScene"));
			Assert.Equal(0u, Saved().musicOn);
			Assert.Equal(0u, Saved().touchOn);
			// Starting from the saved file begins this run with music off. The tap turns it back
			// on before Back and the world map.
			string again = Run(ToMenu + "tap 480 142\nwait 60\ntap 220 292\nwait 10\npress Back\nwait 60\ntap 480 242\nwait 60\n", Saved());
			// The expected menu track is swapped for "on", so this check fails only if some other
			// track starts after returning to the menu.
			Assert.DoesNotContain("music: play", After(again, "scene: MenuScene").Replace("music: play lost_lollipop_03.mp3", "on"));
			Assert.Contains("music: play lost_lollipop_03.mp3", After(again, "scene: SettingsScene"));
			InOrder(After(again, "scene: SettingsScene"), "music: play lost_lollipop_03.mp3", "music: stop", "music: play lost_lollipop_03.mp3");
			Assert.Equal(1u, Saved().musicOn);
		}

		[Fact]
		public void LinksOpenTheBrowser()
		{
			string settings = "tap 480 142\nwait 60\ntap 380 132\nwait 5\ntap 220 132\nwait 5\ntap 300 52\nwait 5\ntap 380 212\nwait 5\n";
			string output = Run(ToMenu + "tap 40 40\nwait 5\ntap 104 40\nwait 5\n" + settings);
			// Only lines starting with "browser: " are kept, and they must come in tap order: the
			// two menu links first, then the four settings links.
			string[] pages = output.Split('\n').Where(l => l.StartsWith("browser: ")).ToArray();
			Assert.Equal(new[] {
				"browser: http://www.social-page.example/studio", "browser: http://www.microblog.example/studio",
				"browser: http://www.studio.example/tos", "browser: http://www.studio.example/eula",
				"browser: http://www.studio.example/privacy", "browser: http://www.studio.example" }, pages);
		}

		[Fact]
		public void CreditsLevelReturnsToSettingsAndCountsItsStars()
		{
			// 380,292 in settings starts the credits level. Rolling right collects its three stars
			// and finishes it, which must lead back to settings.
			string output = Run(ToMenu + "tap 480 142\nwait 60\ntap 380 292\nwait 60\n" + Roll(true, 200) + "wait 200\n");
			Assert.Contains("scene: SettingsScene", After(output, "scene: GameNode"));
			Assert.Equal(3u, Saved().creditsStars);
			// The same top-left tap that pauses a normal level returns straight to settings from
			// the credits level.
			string back = Run(ToMenu + "tap 480 142\nwait 60\ntap 380 292\nwait 60\ntap 30 514\nwait 60\n");
			Assert.Contains("scene: SettingsScene", After(back, "scene: GameNode"));
		}

		[Fact]
		public void BackWalksBackThroughTheMenus()
		{
			// 40,504 is the level grid's back button, which leads to the world map (SubMenuScene).
			// Back from there returns to the main menu.
			string output = Run(ToMenu + "tap 480 142\nwait 60\npress Back\nwait 60\ntap 480 242\nwait 60\ntap 480 272\nwait 120\n"
				+ "tap 40 504\nwait 60\npress Back\nwait 60\n", NewSave());
			InOrder(output, "scene: SettingsScene", "scene: MenuScene", "scene: LevelsMenuScene", "scene: SubMenuScene", "scene: MenuScene");
			// Back inside a level opens the pause menu, whose button at 480,157 then appears in
			// the show.
			string level = Run(ToLevel(1, 2) + "press Back\nwait 30\nshow\n", NewSave(unlockedLevels: 2));
			Assert.Contains("BRINENEXButton (480, 157)", After(level, "show:"));
		}

		[Fact]
		public void ProgressIsKeptBetweenStarts()
		{
			Run(ToLevel(1, 2) + Roll(true, 200) + "wait 200\n", NewSave(unlockedLevels: 2));
			// The second run starts from the save the first run wrote, so level 2's finish must
			// have unlocked level 3's icon, shown at 425 minus 10 pixels.
			string output = Run(ToGrid(1) + "show\n", Saved());
			Assert.Contains("Label (415, 412) \"3\"", After(output, "show:"));
		}
	}
}
