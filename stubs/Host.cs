// Stand-in for the handheld host: its touch panel, buttons, motion sensor, speaker, browser and
// language setting. There is no real device: the devices are driven by the device script that
// Director.RunWithScene reads from standard input, and what the player would see or hear is
// printed as lines on standard output. Sound and music files are never opened; nothing is heard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Sce.PlayStation.Core
{
	/// <summary>The device state for the current frame, set by the device script.</summary>
	internal static class Host
	{
		public const int Width = 960;
		public const int Height = 544;

		public static List<Sce.PlayStation.Core.Input.TouchData> Touches = new List<Sce.PlayStation.Core.Input.TouchData>();
		public static Sce.PlayStation.Core.Input.GamePadButtons Buttons;
		public static float StickX;
		public static float TiltX;

		public static void Print(string line)
		{
			Console.Out.WriteLine(line);
			Console.Out.Flush();
		}

		public static string FileName(string path)
		{
			return Path.GetFileName(path);
		}
	}
}

namespace Sce.PlayStation.Core.Input
{
	public enum TouchStatus { None, Down, Up, Move }

	public struct TouchData
	{
		public float X;
		public float Y;
		public TouchStatus Status;
	}

	public static class Touch
	{
		public static List<TouchData> GetData(int deviceIndex)
		{
			return new List<TouchData>(Host.Touches);
		}
	}

	[Flags]
	public enum GamePadButtons { L = 1, R = 2, Back = 4 }

	public struct GamePadData
	{
		public GamePadButtons Buttons;
		public float AnalogLeftX;
		public float AnalogRightX;
	}

	public static class GamePad
	{
		public static GamePadData GetData(int deviceIndex)
		{
			return new GamePadData { Buttons = Host.Buttons, AnalogLeftX = Host.StickX };
		}
	}

	public struct MotionData
	{
		public Vector3 Acceleration;
	}

	public static class Motion
	{
		public static MotionData GetData(int deviceIndex)
		{
			return new MotionData { Acceleration = new Vector3(Host.TiltX, 0, -1) };
		}
	}
}

namespace Sce.PlayStation.Core.Audio
{
	public class Bgm
	{
		internal string File;
		public Bgm(string path) { File = Host.FileName(path); }
		public BgmPlayer CreatePlayer() { return new BgmPlayer(File); }
	}

	/// <summary>Prints "music: play FILE" and "music: stop"; nothing is heard.</summary>
	public class BgmPlayer : IDisposable
	{
		private readonly string file;
		private bool playing;
		public bool Loop { get; set; }
		public float Volume { get; set; }

		internal BgmPlayer(string file) { this.file = file; Volume = 1; }

		public void Play()
		{
			playing = true;
			Host.Print("music: play " + file + (Volume == 0 ? " (volume 0)" : ""));
		}

		public void Stop()
		{
			if (playing)
				Host.Print("music: stop");
			playing = false;
		}

		public void Dispose() { }
	}

	public class Sound
	{
		internal string File;
		public Sound(string path) { File = Host.FileName(path); }
		public SoundPlayer CreatePlayer() { return new SoundPlayer(File); }
	}

	/// <summary>Prints "sound: FILE" when played; nothing is heard.</summary>
	public class SoundPlayer
	{
		private readonly string file;
		public bool Loop { get; set; }
		public float Volume { get; set; }

		internal SoundPlayer(string file) { this.file = file; Volume = 1; }

		public void Play() { Host.Print("sound: " + file + (Volume == 0 ? " (volume 0)" : "")); }
		public void Stop() { }
	}
}

namespace Sce.PlayStation.Core.Environment
{
	/// <summary>Opening a page prints "browser: URL".</summary>
	public static class Shell
	{
		public struct Action
		{
			internal string Url;
			public static Action BrowserAction(string url) { return new Action { Url = url }; }
		}

		public static void Execute(ref Action action)
		{
			Host.Print("browser: " + action.Url);
		}
	}

	public static class SystemParameters
	{
		public static string Language { get { return CultureInfo.CurrentCulture.Name; } }
	}
}
