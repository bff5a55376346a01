// Stand-in for the handheld SDK's Director and the host's program loop. Director.Initialize
// provides the handheld's two file roots: /Application links to the running program's folder
// and /Documents to a Documents folder beside it (only symbolic links are ever replaced).
// RunWithScene runs frames of 1/60 s driven by the device script on standard input, one command
// a line, until the input ends or a "quit" line:
//   wait N | wait Ns        N frames, or N seconds
//   tap X Y | down X Y | up X Y    a finger at screen pixel X,Y (origin bottom-left)
//   press NAME [N] | stick X [N] | tilt X [N]    a button, the left stick or the tilt, held N frames
//   show                   prints the running scene's visible nodes
//   quit
// It prints "scene: TYPE" when a scene becomes current. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace Sce.PlayStation.HighLevel.GameEngine2D
{
	public class Director
	{
		public const float FrameTime = 1f / 60f;

		private static Director instance;
		private Scene current;
		private TransitionSolidFade transition;
		private Vector2? finger;

		public static Director Instance { get { return instance; } }

		public GraphicsContextAlpha GL { get; private set; }
		public DebugFlags DebugFlags { get; set; }
		public SpriteRenderer SpriteRenderer { get; private set; }

		public Scene CurrentScene { get { return (Scene)transition ?? current; } }

		public static void Initialize(int a, int b)
		{
			string home = AppContext.BaseDirectory.TrimEnd('/');
			string documents = Path.Combine(home, "Documents");
			Directory.CreateDirectory(documents);
			Link("/Application", home);
			Link("/Documents", documents);
			instance = new Director();
		}

		private Director()
		{
			GL = new GraphicsContextAlpha(new Sce.PlayStation.Core.Graphics.GraphicsContext());
			SpriteRenderer = new SpriteRenderer();
		}

		private static void Link(string link, string target)
		{
			FileInfo info = new FileInfo(link);
			if (info.LinkTarget == null && (info.Exists || Directory.Exists(link)))
				return;
			if (info.LinkTarget == target)
				return;
			if (info.LinkTarget != null)
				info.Delete();
			Directory.CreateSymbolicLink(link, target);
		}

		public void ReplaceScene(Scene scene)
		{
			TransitionSolidFade fade = scene as TransitionSolidFade;
			if (fade != null)
				transition = fade;
			else
				MakeCurrent(scene);
		}

		private void MakeCurrent(Scene scene)
		{
			transition = null;
			if (current != null && current.IsRunning)
				current.OnExit();
			current = scene;
			Host.Print("scene: " + scene.GetType().Name);
			if (!scene.IsRunning)
				scene.OnEnter();
		}

		public void RunWithScene(Scene scene, bool manualLoop)
		{
			MakeCurrent(scene);
			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				if (line == "quit")
					break;
				System.Action command;
				try
				{
					command = ReadCommand(line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
				}
				catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
				{
					Console.Error.WriteLine("cannot read: " + line);
					continue;
				}
				command();
			}
		}

		private static float Number(string s)
		{
			return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		private static int Count(string[] words, int index)
		{
			return words.Length > index ? int.Parse(words[index], CultureInfo.InvariantCulture) : 1;
		}

		/// <summary>Reads one line of the device script into what it does.</summary>
		private System.Action ReadCommand(string[] words)
		{
			switch (words[0])
			{
			case "wait":
				string n = words[1];
				int frames = n.EndsWith("s") ? (int)System.Math.Round(Number(n.TrimEnd('s')) * 60) : int.Parse(n, CultureInfo.InvariantCulture);
				return () => Frames(frames);
			case "tap":
				Vector2 at = new Vector2(Number(words[1]), Number(words[2]));
				return () =>
				{
					Finger(at, TouchStatus.Down);
					Frames(1);
					Finger(at, TouchStatus.Up);
				};
			case "down":
			case "up":
				Vector2 finger = new Vector2(Number(words[1]), Number(words[2]));
				TouchStatus status = words[0] == "down" ? TouchStatus.Down : TouchStatus.Up;
				return () => Finger(finger, status);
			case "press":
				GamePadButtons button = (GamePadButtons)Enum.Parse(typeof(GamePadButtons), words[1], true);
				return Hold(() => Host.Buttons = button, () => Host.Buttons = 0, Count(words, 2));
			case "stick":
				float x = Number(words[1]);
				return Hold(() => Host.StickX = x, () => Host.StickX = 0, Count(words, 2));
			case "tilt":
				float tilt = Number(words[1]);
				return Hold(() => Host.TiltX = tilt, () => Host.TiltX = 0, Count(words, 2));
			case "show":
				return () =>
				{
					Host.Print("show:");
					Show(current, 0);
				};
			default:
				throw new FormatException();
			}
		}

		/// <summary>Sets a device for the given frames, then lets it go.</summary>
		private System.Action Hold(System.Action set, System.Action release, int frames)
		{
			return () =>
			{
				set();
				Frames(frames);
				release();
			};
		}

		/// <summary>One frame with the finger put down, lifted or (while held) moved at a pixel.</summary>
		private void Finger(Vector2 at, TouchStatus status)
		{
			finger = status == TouchStatus.Up ? null : at;
			Host.Touches = new List<TouchData> { Touch(at, status) };
			Frame();
		}

		private static TouchData Touch(Vector2 at, TouchStatus status)
		{
			return new TouchData { X = at.X / Host.Width - 0.5f, Y = 0.5f - at.Y / Host.Height, Status = status };
		}

		private void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				Host.Touches = finger.HasValue ? new List<TouchData> { Touch(finger.Value, TouchStatus.Move) } : new List<TouchData>();
				Frame();
			}
		}

		/// <summary>Scheduled callbacks, then the engine's actions; while a fade runs, only the fade advances.</summary>
		private void Frame()
		{
			if (transition == null)
			{
				List<Node> nodes = new List<Node>();
				Collect(current, nodes);
				var entries = nodes.SelectMany(node => node.Schedules.Select(e => new { node, e })).OrderBy(p => p.e.Priority).ToList();
				foreach (var p in entries)
				{
					if (p.e.Removed || !p.node.IsRunning)
						continue;
					p.e.Elapsed += FrameTime;
					if (p.e.Elapsed + 1e-6f < p.e.Interval)
						continue;
					float dt = p.e.Interval > 0 ? p.e.Elapsed : FrameTime;
					p.e.Elapsed = 0;
					p.e.Func(dt);
				}
				foreach (Node node in nodes)
				{
					foreach (ActionBase action in node.Actions.ToArray())
					{
						if (action.Stopped || !node.IsRunning)
							continue;
						if (action.Step(node, FrameTime))
							node.Actions.Remove(action);
					}
				}
			}
			else
			{
				transition.Elapsed += FrameTime;
				if (transition.Elapsed + 1e-6f >= transition.Duration)
					MakeCurrent(transition.NextScene);
			}
		}

		private static void Collect(Node node, List<Node> into)
		{
			if (node == null)
				return;
			into.Add(node);
			foreach (Node child in node.Children)
				Collect(child, into);
		}

		private static void Show(Node node, int depth)
		{
			if (node == null || !node.Visible)
				return;
			Matrix3 world = node.GetWorldTransform();
			Vector2 at = world.TransformPoint(Vector2.Zero);
			string line = new string(' ', depth * 2) + node.GetType().Name + string.Format(CultureInfo.InvariantCulture, " ({0:0}, {1:0})", at.X, at.Y);
			SpriteBase sprite = node as SpriteBase;
			if (sprite != null)
			{
				Vector2 size = new Vector2(world.TransformVector(sprite.Quad.X).Length(), world.TransformVector(sprite.Quad.Y).Length());
				line += string.Format(CultureInfo.InvariantCulture, " {0:0}x{1:0}", size.X, size.Y);
			}
			Label label = node as Label;
			if (label != null)
				line += " \"" + label.Text + "\"";
			Host.Print(line);
			foreach (Node child in node.Children.ToArray())
				Show(child, depth + 1);
		}
	}
}
