using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using RollInTheHole_Vita;
using Xunit;

// Every test shares /Application, /Documents and the game's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RollInTheHole_Vita.Tests
{
	/// <summary>Starts the built program with a device script and reads what it prints and saves.</summary>
	public static class Game
	{
		public const string SaveFile = "/Documents/savedata.dat";

		/// <summary>From start-up to the main menu.</summary>
		public const string ToMenu = "wait 420\n";

		public static string Folder { get { return AppContext.BaseDirectory; } }

		/// <summary>Runs the program on the script, after writing the given save (or removing it); returns standard output.</summary>
		public static string Run(string script, Common.SavaGameData save = null)
		{
			Directory.CreateDirectory("/Documents");
			if (save == null)
				File.Delete(SaveFile);
			else
				Write(save);
			ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(Folder, "RollInTheHole_Vita.dll"))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			using (Process process = Process.Start(info))
			{
				var error = process.StandardError.ReadToEndAsync();
				process.StandardInput.Write(script);
				process.StandardInput.Close();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				Assert.True(process.ExitCode == 0, output + error.Result);
				return output;
			}
		}

		public static Common.SavaGameData NewSave(uint openedWorlds = 1, uint unlockedLevels = 1, uint musicOn = 1, uint touchOn = 1)
		{
			Common.SavaGameData save = new Common.SavaGameData();
			save.openedWorlds = openedWorlds;
			save.starsCollected = new uint[73];
			save.scores = new uint[73];
			for (int i = 0; i < unlockedLevels; i++)
				save.scores[i] = 1;
			save.musicOn = musicOn;
			save.touchOn = touchOn;
			return save;
		}

		public static void Write(Common.SavaGameData save)
		{
			using (FileStream file = new FileStream(SaveFile, FileMode.Create))
				new XmlSerializer(typeof(Common.SavaGameData)).Serialize(file, save);
		}

		public static Common.SavaGameData Saved()
		{
			using (FileStream file = new FileStream(SaveFile, FileMode.Open))
				return (Common.SavaGameData)new XmlSerializer(typeof(Common.SavaGameData)).Deserialize(file);
		}

		/// <summary>From start-up to the level grid of a world, through the world map.</summary>
		public static string ToGrid(int world)
		{
			string script = ToMenu + "tap 480 242\nwait 60\n";
			for (int i = 1; i < world; i++)
				script += "tap 920 40\nwait 60\n";
			return script + "tap 480 272\nwait 120\n";
		}

		/// <summary>The level grid's icon of a level.</summary>
		public static string TapIcon(int level)
		{
			int row = (level - 1) / 6, column = (level - 1) % 6;
			return string.Format("tap {0} {1}\nwait 60\n", 205 + 110 * column, 422 - 100 * row);
		}

		public static string ToLevel(int world, int level)
		{
			return ToGrid(world) + TapIcon(level);
		}

		/// <summary>Holds a finger on the right or left half for the given frames.</summary>
		public static string Roll(bool right, int frames)
		{
			return string.Format("down {0} 300\nwait {1}\nup {0} 300\n", right ? 800 : 160, frames);
		}

		public static int Count(string output, string line)
		{
			return output.Split('\n').Count(l => l.Trim() == line);
		}

		/// <summary>Asserts that the lines were printed in this order.</summary>
		public static void InOrder(string output, params string[] lines)
		{
			int at = 0;
			foreach (string line in lines)
			{
				at = output.IndexOf(line + "\n", at, StringComparison.Ordinal);
				Assert.True(at >= 0, "missing in order: " + line + "\n" + output);
			}
		}

		/// <summary>The lines printed after the last occurrence of the given line.</summary>
		public static string After(string output, string line)
		{
			int at = output.LastIndexOf(line + "\n", StringComparison.Ordinal);
			Assert.True(at >= 0, "missing: " + line + "\n" + output);
			return output.Substring(at + line.Length);
		}

		/// <summary>The screen X of the hero in the last show.</summary>
		public static float HeroX(string output)
		{
			string line = After(output, "show:").Split('\n').First(l => l.Trim().StartsWith("Heroround"));
			return float.Parse(line.Split('(')[1].Split(',')[0]);
		}
	}
}
