/*
 * Exercises parts of the program inside the test process rather than as a child process.
 * InProcess.Start performs the program's one-time start-up, and the Start guard keeps it from
 * running twice. ActionRuntimeTests feeds fixed time steps to the shared Scheduler and checks what
 * ActionManager does to sprite scale, angle and position and to a callback log. GameRuleTests
 * writes short-lived level and strings files, builds GameNode scenes from them, and runs those
 * scenes for a counted number of frames by replacing the console input the program reads its
 * script from. It also drives buttons by setting the static touch list before calling Update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Xunit;

namespace RollInTheHole_Vita.Tests
{
	/// <summary>The program's start-up, done once in this process: file roots, sheets, strings and sounds.</summary>
	public static class InProcess
	{
		/// <summary>
		/// Director, the sprite sheets, strings and sounds are static, and several test classes
		/// call Start, so this flag makes the set-up happen only once per process.
		/// </summary>
		private static bool started;

		public static void Start()
		{
			if (started)
				return;
			started = true;
			Director.Initialize(500, 400);
			Common.CreateSaveData();
			foreach (string sheet in new[] { "menu_buttons", "decoration", "sprites", "platforms" })
				SpriteLoader.PreloadSpriteSheet(sheet + ".png", sheet + ".xml");
			Strings.InitStrings("");
			SoundSystem.isMute = true;
			SoundSystem.Init();
		}
	}

	public class ActionRuntimeTests
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own target sprite and
		/// an empty log.
		/// </summary>
		private readonly SpriteUV target = new SpriteUV();
		private readonly List<string> log = new List<string>();

		public ActionRuntimeTests()
		{
			// ActionManager is a singleton shared by all tests. Clearing it stops actions left
			// from an earlier test from running on this test's ticks.
			ActionManager.Instance.Clear();
		}

		/// <summary>
		/// Each tick advances every scheduled action by dt seconds, so Tick(0.5f, 2) moves one
		/// second forward in two steps.
		/// </summary>
		private static void Tick(float dt, int times)
		{
			for (int i = 0; i < times; i++)
				Scheduler.Instance.OnTick(dt);
		}

		[Fact]
		public void SequenceRunsItsActionsInOrderOnTheTargetAndFiresZeroLengthOnes()
		{
			ActionManager.Instance.AddAction(Sequence.Construct(
				new CallFunc(() => log.Add("first")),
				new ScaleTo(1, 3),
				new DelayTime(0),
				new CallFuncN(sender => log.Add(sender == target ? "target" : "other")),
				new DelayTime(1),
				new CallFunc(() => log.Add("last"))), target);
			// First half second: "first" fires at once and ScaleTo is half done, so the scale goes
			// from 1 to 2.
			Tick(0.5f, 1);
			Assert.Equal(new[] { "first" }, log);
			Assert.Equal(2, target.Scale.X, 3);
			// Second half second: ScaleTo reaches 3. DelayTime(0) ends in the same tick, and
			// CallFuncN fires with the target as sender.
			Tick(0.5f, 1);
			Assert.Equal(new[] { "first", "target" }, log);
			Assert.Equal(3, target.Scale.X, 3);
			// DelayTime(1) needs both of these half seconds before "last" can fire.
			Tick(0.5f, 2);
			Assert.Equal(new[] { "first", "target", "last" }, log);
		}

		[Fact]
		public void ASequenceOfLessThanTwoActionsIsRejected()
		{
			// Construct with a single action must throw instead of building a one-step sequence.
			Assert.Throws<ArgumentException>(() => Sequence.Construct(new DelayTime(1)));
		}

		[Fact]
		public void SpawnRunsBothActionsAtOnce()
		{
			ActionManager.Instance.AddAction(new Sequence(
				new Spawn(new ScaleTo(2, 4), new Sequence(new DelayTime(1), new CallFunc(() => log.Add("half")))),
				new CallFunc(() => log.Add("end"))), target);
			// After 1 s the inner delay has ended and "half" fired, while ScaleTo(2, 4) is half
			// way: 1 + (4 − 1) × 0.5 = 2.5.
			Tick(0.5f, 2);
			Assert.Equal(new[] { "half" }, log);
			Assert.Equal(2.5f, target.Scale.X, 3);
			// At 2 s the Spawn ends with its longer child, and only then does "end" run.
			Tick(0.5f, 2);
			Assert.Equal(new[] { "half", "end" }, log);
			Assert.Equal(4, target.Scale.X, 3);
		}

		[Fact]
		public void RepeatForeverRestartsItsActionAndIsNeverDone()
		{
			RepeatForever repeat = new RepeatForever(new Sequence(new DelayTime(1), new CallFunc(() => log.Add("tick"))));
			ActionManager.Instance.AddAction(repeat, target);
			// Seven half-second ticks make 3.5 s, and the inner sequence completes once per
			// second, so it logs three times.
			Tick(0.5f, 7);
			Assert.Equal(3, log.Count);
			Assert.False(repeat.IsDone);
			ActionManager.Instance.RemoveAction(repeat);
			// Once removed, the repeat must not run again, so the count stays at three.
			Tick(0.5f, 4);
			Assert.Equal(3, log.Count);
		}

		[Fact]
		public void CallFuncNDPassesTheTargetAndItsData()
		{
			object seen = null, data = null;
			// One tick of a full second ends the delay, and the callback receives the target and
			// the data value 7.
			ActionManager.Instance.AddAction(new Sequence(new DelayTime(1), new CallFuncND((sender, d) => { seen = sender; data = d; }, 7)), target);
			Tick(1, 1);
			Assert.Same(target, seen);
			Assert.Equal(7, data);
		}

		[Fact]
		public void ActionsOfATargetCanBeReplacedFromInsideARunningCallback()
		{
			SpriteUV other = new SpriteUV();
			ActionManager.Instance.AddAction(new Sequence(new DelayTime(1), new CallFunc(() => log.Add("dropped"))), target);
			ActionManager.Instance.AddAction(new Sequence(new DelayTime(1), new CallFunc(() => log.Add("other"))), other);
			// At 0.5 s this callback removes every action of the target, including the pending
			// "dropped" sequence and the one it runs in, and then adds a new one.
			ActionManager.Instance.AddAction(new Sequence(new DelayTime(0.5f), new CallFunc(() =>
			{
				ActionManager.Instance.RemoveAllActionsForTarget(target);
				ActionManager.Instance.AddAction(new Sequence(new DelayTime(1), new CallFunc(() => log.Add("new"))), target);
			})), target);
			// Over 2 s, "other" fires at 1 s and the new sequence completes before the ticks end,
			// while "dropped" never fires.
			Tick(0.5f, 4);
			Assert.Equal(new[] { "other", "new" }, log);
		}

		[Fact]
		public void EasedActionsFollowTheirCurves()
		{
			IntervalAction[] eased = { new EaseExponentialIn(new ScaleTo(1, 2)), new EaseExponentialOut(new ScaleTo(1, 2)), new EaseSineIn(new ScaleTo(1, 2)) };
			SpriteUV[] targets = { new SpriteUV(), new SpriteUV(), new SpriteUV() };
			for (int i = 0; i < 3; i++)
				ActionManager.Instance.AddAction(eased[i], targets[i]);
			// At half time the curves give 1.03 (exponential in, 2^−5 ≈ 0.03 of the way), 1.97
			// (exponential out) and 1.29 (sine in, 1 − cos(π/4) ≈ 0.29).
			Tick(0.5f, 1);
			Assert.Equal(1.03f, targets[0].Scale.X, 2);
			Assert.Equal(1.97f, targets[1].Scale.X, 2);
			Assert.Equal(1.29f, targets[2].Scale.X, 2);
			Tick(0.5f, 1);
			Assert.All(targets, t => Assert.Equal(2, t.Scale.X, 2));
		}

		[Fact]
		public void AClonedMoveGoesToTheEndPoint()
		{
			MoveTo move = new MoveTo(1, new Vector2(10, 20));
			target.Position = new Vector2(4, 4);
			// Only the clone is run. It must still carry the end point and move the target from
			// (4, 4) to (10, 20) in one second.
			ActionManager.Instance.AddAction(move.Clone(), target);
			Tick(1, 1);
			Assert.Equal(new Vector2(10, 20), target.Position);
		}

		[Fact]
		public void RotationsTurnEvenlyAndEndOnTheirTarget()
		{
			// RotateTo2 turns toward the direction (0, 1), which is π/2, over 1 s, and the second
			// repetition must stay there.
			ActionManager.Instance.AddAction(new Repeat(new RotateTo2(1, new Vector2(0, 1)), 2), target);
			Tick(0.5f, 1);
			Assert.Equal(System.Math.PI / 4, target.Angle, 3);
			Tick(0.5f, 3);
			Assert.Equal(System.Math.PI / 2, target.Angle, 3);
			SpriteUV other = new SpriteUV();
			// This RotateBy passes π/4 half way and ends at π/2 after its one second.
			ActionManager.Instance.AddAction(new RotateBy(1, new Vector2(-1, 1)), other);
			Tick(0.5f, 1);
			Assert.Equal(System.Math.PI / 4, other.Angle, 3);
			Tick(0.5f, 1);
			Assert.Equal(System.Math.PI / 2, other.Angle, 3);
		}

		[Fact]
		public void AParticleBurstSpawnsWithinItsCountAndDiesAfterItsLifetime()
		{
			InProcess.Start();
			// The particle system needs the loaded sheets, so start-up runs first.
			BRINENEXGrassParticle grass = new BRINENEXGrassParticle(3);
			grass.AddParticles(Vector2.Zero);
			int live = grass.Children[0].Children.Count;
			// One burst adds five or six live particles under the first child.
			Assert.InRange(live, 5, 6);
			// 70 frames of 1/60 s, about 1.17 s, kill none of them, while 80 frames, about 1.33 s,
			// remove them all.
			for (int i = 0; i < 70; i++)
				grass.Update(1 / 60f);
			Assert.Equal(live, grass.Children[0].Children.Count);
			for (int i = 0; i < 10; i++)
				grass.Update(1 / 60f);
			Assert.Empty(grass.Children[0].Children);
		}
	}

	public class GameRuleTests
	{
		public GameRuleTests()
		{
			// This runs for every test, but the guard in Start limits start-up to the first call.
			InProcess.Start();
		}

		[Fact]
		public void SavingKeepsTheBestScoreAndStarsAndOpensTheNextLevelAndWorlds()
		{
			// Deleting the file first lets CreateSaveData start from a fresh save, with only the
			// first level unlocked.
			File.Delete(Game.SaveFile);
			Common.CreateSaveData();
			// The arguments are score, level number counted from 1, and stars, so level 2 is
			// stored at index 1.
			Common.SaveScoreAndIceOnLevel(900, 2, 2);
			// A lower score with fewer stars must not replace 900 and 2.
			Common.SaveScoreAndIceOnLevel(500, 2, 1);
			Common.SavaGameData saved = Game.Saved();
			Assert.Equal(900u, saved.scores[1]);
			Assert.Equal(2u, saved.starsCollected[1]);
			Assert.Equal(1u, saved.scores[2]);
			Assert.Equal(1u, saved.openedWorlds);
			// Saving level 25, the first of the second world, opens world 2, and level 49 opens
			// world 3.
			Common.SaveScoreAndIceOnLevel(100, 25, 0);
			Assert.Equal(2u, Game.Saved().openedWorlds);
			Common.SaveScoreAndIceOnLevel(100, 49, 0);
			Assert.Equal(3u, Game.Saved().openedWorlds);
			// Saving a world-2 level again must not lower the count of opened worlds from 3.
			Common.SaveScoreAndIceOnLevel(100, 25, 0);
			Assert.Equal(3u, Game.Saved().openedWorlds);
		}

		/// <summary>
		/// Wraps the body in a 960 × 544 SVG root that carries the level settings, inside one group
		/// labelled as static physics.
		/// </summary>
		private static string Level(string config, string body)
		{
			return "<svg xmlns:inkscape=\"http://www.inkscape.org/namespaces/inkscape\" width=\"960\" height=\"544\" game_config=\"" + config + "\">"
				+ "<g inkscape:label=\"physics:static\">" + body + "</g></svg>";
		}

		private static GameNode Parse(string level)
		{
			// The file goes where the parser looks for levels and is deleted in finally, so a
			// parse failure leaves no stray level behind.
			GameNode game = new GameNode(1, 2);
			string path = "/Application/data/levels/test.svg";
			File.WriteAllText(path, level);
			try
			{
				new SVGParser("test.svg", game, game._physicNode);
			}
			finally
			{
				File.Delete(path);
			}
			return game;
		}

		[Fact]
		public void LevelFilesBuildTheirObjectsGravityAndCamera()
		{
			// The level height is 544, so y is flipped: the rect at y 300 lands at 544 − 300 =
			// 244, and the star at cy 200 lands at 344.
			GameNode game = Parse(Level("gravity_x=2,gravity_y=-5,camera_w=600,camera_h=100,camera_start_w=300,camera_start_h=50",
				"<rect x=\"100\" y=\"300\" width=\"320\" height=\"32\" game_data=\"object=platform,objectParams=platform:ice;object_id:7\"/>"
				+ "<path type=\"arc\" cx=\"500\" cy=\"200\" rx=\"14\" ry=\"14\" transform=\"matrix(1,0,0,1,0,0)\" game_data=\"object=star\"/>"
				+ "<path type=\"arc\" cx=\"500\" cy=\"200\" rx=\"14\" ry=\"14\" transform=\"matrix(1,0,0,1,0,0)\" game_data=\"object=nothing\"/>"));
			Platform platform = game.gameNodeScreen.Children.OfType<Platform>().Single(p => p.objectId_ == 7);
			Assert.Equal("ice", platform.type);
			Assert.Equal(new Vector2(100, 244), platform.Position);
			// Single fails if the element with the unknown object kind also put a node at that
			// spot.
			Assert.IsType<Star>(game.gameNodeScreen.Children.Single(n => n.Position.Equals(new Vector2(500, 344))));
			// Gravity is scaled by 3 and its y is negated: (2, −5) becomes (6, 15).
			Assert.Equal(new Vector2(6, 15), game._physicNode.Gravity);
			Assert.Equal(new Vector2(600, 100), game.levelSize);
			Assert.Equal(new Vector2(300, 50), game.cameraStart);
		}

		/// <summary>A device script of single frames that calls back after each one.</summary>
		private class Frames : TextReader
		{
			private int left;
			private bool started;
			private readonly System.Action each;

			public Frames(int frames, System.Action each)
			{
				left = frames;
				this.each = each;
			}

			/// <summary>
			/// The first call only starts the script. Every later call first runs the callback for
			/// the frame just played, so with frames = 600 the callback runs exactly 600 times
			/// before null ends the script.
			/// </summary>
			public override string ReadLine()
			{
				if (started)
					each();
				started = true;
				return left-- > 0 ? "wait 1" : null;
			}
		}

		/// <summary>Runs the scene in the program's loop for the given frames.</summary>
		private static void Play(Scene scene, int frames, System.Action each)
		{
			// The program reads its device script from Console.In, so this reader drives the loop,
			// and RunWithScene returns once the reader gives null.
			Console.SetIn(new Frames(frames, each));
			Director.Instance.RunWithScene(scene, false);
		}

		private const string Config = "gravity_x=0,gravity_y=10,camera_w=0,camera_h=0,camera_start_w=0,camera_start_h=0";

		[Fact]
		public void SpinnersAndSwingingPlatformsTurnAsTheirLevelSettingsSay()
		{
			GameNode game = Parse(Level(Config,
				"<rect x=\"400\" y=\"100\" width=\"64\" height=\"64\" game_data=\"object=spinner,objectParams=speed:-1;locked:false\"/>"
				+ "<rect x=\"100\" y=\"200\" width=\"128\" height=\"32\" game_data=\"object=swingingplatform,objectParams=platform:grass;velocity:0.3;locked:false\"/>"
				+ "<rect x=\"600\" y=\"200\" width=\"128\" height=\"32\" game_data=\"object=swingingplatform,objectParams=platform:grass;max_angle:0.05;locked:false\"/>"));
			Node cross = game.gameNodeScreen.Children.OfType<Spinner>().Single().Children[0].Children[0];
			Swingingplatform[] swings = game.gameNodeScreen.Children.OfType<Swingingplatform>().ToArray();
			List<float> free = new List<float>(), held = new List<float>();
			float turned = 0;
			// swings[0] is the swing set by velocity and swings[1] the one limited by max_angle,
			// in the order the file lists them.
			Play(game, 600, () =>
			{
				free.Add(swings[0].Angle);
				held.Add(swings[1].Angle);
				if (free.Count == 60)
					turned = cross.Angle;
			});
			// After 60 frames a spinner with speed −1 must have turned its cross by about −0.5.
			Assert.InRange(turned, -0.53f, -0.47f);
			Assert.True(free.Min() < 0 && free.Max() > 0);
			// The max_angle of 0.05 must bound the swing's angle on every frame, with only float
			// rounding allowed beyond it.
			Assert.True(held.Max(System.Math.Abs) <= 0.05f + 1e-5f);
		}

		[Fact]
		public void AOneWayShipStopsAfterItsFirstTripAndDecorationsRideTheirPlatform()
		{
			GameNode game = Parse(Level(Config,
				"<path type=\"arc\" cx=\"480\" cy=\"60\" rx=\"20\" ry=\"20\" transform=\"matrix(1,0,0,1,0,0)\" game_data=\"object=spaceship,objectParams=duration:1;translation:230;one_way:true\"/>"
				+ "<rect x=\"100\" y=\"150\" width=\"160\" height=\"32\" game_data=\"object=movingplatform,objectParams=platform:grass;locked:true;object_id:5\"/>"
				+ "<rect x=\"150\" y=\"170\" width=\"20\" height=\"20\" game_data=\"object=decoration,objectParams=decoration:ozdobnik_star1.png\"/>"));
			Spaceship ship = game.gameNodeScreen.Children.OfType<Spaceship>().Single();
			Decoration decoration = game.gameNodeScreen.Children.OfType<Decoration>().Single();
			// Joints are created here by hand, tying the decoration to the platform it overlaps.
			decoration.createJoints();
			List<float> shipX = new List<float>();
			Play(game, 150, () => shipX.Add(ship.Position.X));
			// With a duration of 1 and a translation of 230, the ship must cover more than 100
			// pixels in the first 60 frames. Being one-way, it must stand still from frame 100 on.
			Assert.True(shipX[60] > shipX[0] + 100);
			Assert.Equal(shipX[100], shipX[149], 1);
			// The drawn decoration is placed at its body position × 10, offset to the screen
			// centre (480, 272).
			Assert.Equal(decoration.Body.Position * 10 + new Vector2(480, 272), game.decorationsBatch.Children.Last().Position);
		}

		[Fact]
		public void LevelFilesApplyEachKindOfTransformAndSkipUnlabelledGroups()
		{
			// The closing tag inside the body ends the labelled group early, so a second group
			// with no label follows it.
			GameNode game = Parse(Level(Config,
				"<path type=\"arc\" cx=\"300\" cy=\"200\" rx=\"14\" ry=\"14\" game_data=\"object=star\"/>"
				+ "<rect x=\"100\" y=\"300\" width=\"320\" height=\"32\" transform=\"translate(50,20)\" game_data=\"object=platform,objectParams=platform:ice;object_id:8\"/>"
				+ "<rect x=\"100\" y=\"300\" width=\"320\" height=\"32\" transform=\"rotate(90,100,300)\" game_data=\"object=platform,objectParams=platform:ice;object_id:9\"/>"
				+ "</g><g><rect x=\"0\" y=\"0\" width=\"10\" height=\"10\"/>"));
			Assert.IsType<Star>(game.gameNodeScreen.Children.Single(n => n.Position.Equals(new Vector2(300, 344))));
			Platform[] platforms = game.gameNodeScreen.Children.OfType<Platform>().ToArray();
			// translate(50, 20) moves the flipped (100, 244) by +50 in x and by −20 in y, giving
			// (150, 224).
			Assert.Equal(new Vector2(150, 224), platforms.Single(p => p.objectId_ == 8).Position);
			Platform turned = platforms.Single(p => p.objectId_ == 9);
			// Rotating 90° about the rect's own corner (100, 300) leaves its position unchanged,
			// but turns its body by −π/2 because of the flipped y axis.
			Assert.Equal(new Vector2(100, 244), turned.Position);
			Assert.Equal(-System.Math.PI / 2, turned.Body.Rotation, 3);
		}

		[Fact]
		public void ALevelOptionWithoutAValueIsRejected()
		{
			// A setting with no "=value" has no second part to read, so parsing fails with an
			// index error.
			Assert.Throws<IndexOutOfRangeException>(() => Parse(Level("gravity_x", "")));
		}

		[Fact]
		public void AStringsFileWithADuplicateNameIsRejected()
		{
			string path = "/Application/data/Strings/Strings_pl-PL.xml";
			// Two entries with the same name make loading the Polish table throw.
			File.WriteAllText(path, "<root><data name=\"Score\"><value>a</value></data><data name=\"Score\"><value>b</value></data></root>");
			try
			{
				Assert.Throws<ArgumentException>(() => Strings.LoadStrings("pl"));
			}
			finally
			{
				File.Delete(path);
				// Reloading English restores the table that later tests and screens read.
				Strings.LoadStrings("en");
			}
		}

		[Fact]
		public void AButtonClicksOnlyWhenReleasedInsideIt()
		{
			// The parent's (100, 50) plus the button's (380, 222) put the button at the screen
			// centre (480, 272).
			Node parent = new Node { Position = new Vector2(100, 50) };
			BRINENEXButton button = new BRINENEXButton("back") { Position = new Vector2(380, 222) };
			parent.AddChild(button);
			int clicks = 0;
			button.Clicked += (sender, e) => clicks++;
			System.Action<float, float, TouchStatus> touch = (x, y, status) =>
			{
				// Pixels are turned into touch coordinates from −0.5 to 0.5, with y flipped to
				// point up.
				BRINENEXButton._touchData = new List<TouchData> { new TouchData { X = x / 960 - 0.5f, Y = 0.5f - y / 544, Status = status } };
				button.Update(1 / 60f);
			};
			touch(480, 272, TouchStatus.Down);
			touch(480, 272, TouchStatus.Move);
			Assert.Equal(0, clicks);
			// A release 30 pixels to the right falls outside the button, so it must not click, and
			// the button's colour returns to white.
			touch(510, 272, TouchStatus.Up);
			Assert.Equal(0, clicks);
			Assert.Equal(new Vector4(1, 1, 1, 1), button._sprite.Color);
			// A release 20 pixels right and 18 down is still inside, and it clicks even though no
			// new Down came first.
			touch(500, 290, TouchStatus.Up);
			Assert.Equal(1, clicks);
		}

		[Fact]
		public void TheTutorialToggleMarksTheChosenControl()
		{
			// With no save file, the level starts with the default controls, so the tap below must
			// change them to tilt.
			File.Delete(Game.SaveFile);
			GameNode game = new GameNode(1, 1);
			// The toggle is a HUD grandchild found by its position (−100, −200). The tap at screen
			// (380, 72) is the same spot the full-program tutorial test taps.
			BRINENEXButton toggle = game._hud.Children.SelectMany(n => n.Children).OfType<BRINENEXButton>().First(b => b.Position.Equals(new Vector2(-100, -200)));
			BRINENEXButton._touchData = new List<TouchData> { new TouchData { X = 380f / 960 - 0.5f, Y = 0.5f - 72f / 544, Status = TouchStatus.Up } };
			toggle.Update(1 / 60f);
			Assert.Equal(Hud.ControlType.TILT, Common.ControlsType());
			// The chosen control's sprite, child 2, turns white, while the other option, child 1,
			// does not.
			Assert.Equal(new Vector4(1, 1, 1, 1), ((SpriteUV)toggle.Children[2]).Color);
			Assert.NotEqual(new Vector4(1, 1, 1, 1), ((SpriteUV)toggle.Children[1]).Color);
		}
	}
}
