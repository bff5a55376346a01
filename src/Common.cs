/*
 * Keeps the player's progress and settings in one static SavaGameData object and stores it as XML
 * at a fixed path. CreateSaveData or LoadData has to run first to set saveData, because every
 * getter and Save method reads that shared object. Each Save method changes the object in memory
 * and then rewrites the whole file. The class also holds the current game state and a shared
 * random generator.
 */
using System;
using System.Xml.Serialization;


namespace RollInTheHole_Vita
{
	public class Common
	{
		/// <summary>
		/// Null until CreateSaveData builds a new record or LoadData reads one from the file.
		/// </summary>
		public static Common.SavaGameData saveData = null;	
		/// <summary>
		/// One generator shared by the Random property and RandomBetween.
		/// </summary>
		private static Random random = new Random();
		
		public enum GameState
		{
			Playing = 1,
			Paused,
			GameOver
		}
		
		/// <summary>
		/// XmlSerializer writes its public fields as elements. The per-level arrays are indexed by
		/// level minus one.
		/// </summary>
		public class SavaGameData{
			public uint openedWorlds;// first world by default available
			public uint unlockedLevels;// 1 - one level at X world        10 - ten levels untill world is opened
			public uint[] starsCollected;// ice collected on levels
			/// <summary>
			/// The code writes 1 into an entry to mark that level available before it has a real
			/// score.
			/// </summary>
			public uint[] scores;// scores collected on levels please be (large enuff) 
			public uint musicOn;//1 - on     0 - off
			public uint touchOn;//1 - touch  0 - tilt
			public uint creditsStars = 0;// number of levels passed throug credits
				
		}
		
		public static GameState GameNodeState;
		private const String SAVE_FILE = "/Documents/savedata.dat";
		private const String TEMP_FILE = "temp.dat";
		
		public static Random Random
		{
			get{ return random; }
		}
		
		public static bool DoSaveExist(){												
			return System.IO.File.Exists(SAVE_FILE);
		}

		public static void CreateSaveData(){
			Console.WriteLine("==CreateSaveData()==");
			// When a file already exists this returns without loading it, so saveData stays
			// unchanged and LoadData must be called instead.
			if(DoSaveExist())
				return;
			Common.SavaGameData temp = new Common.SavaGameData();
			temp.unlockedLevels = 0;
			
			// 73 slots for each array, the same count that TotalStars and SaveScoreOnLevel use.
			temp.starsCollected = new uint[73];
			temp.scores = new uint[73];
			// Makes the first level available.
			temp.scores[0] = 1;
			
			temp.musicOn = 1;
			temp.touchOn = 1;
			
			temp.openedWorlds = 1;// first world by default available
			temp.creditsStars = 0;
						
			// FileMode.Create truncates an existing file, so each save replaces the whole record.
			System.IO.Stream file = new System.IO.FileStream(SAVE_FILE, System.IO.FileMode.Create);
			XmlSerializer serializer = new XmlSerializer(typeof(Common.SavaGameData));
			serializer.Serialize(file, temp);		
			file.Close();	
			
			saveData = temp;
		}
		
		public static void SaveOpenWorld(int world){
			if(world > saveData.openedWorlds){
				saveData.openedWorlds = (uint)world;
				// Marks the new world's first level available. For example, world 2 with 24 levels
				// per world sets scores[24], which is the entry for level 25.
				saveData.scores[(world-1)*GameConstants.LEVELS_PER_WORLD] = 1;
				System.IO.Stream file = new System.IO.FileStream(SAVE_FILE, System.IO.FileMode.Create);
				XmlSerializer serializer = new XmlSerializer(typeof(Common.SavaGameData));
				serializer.Serialize(file, saveData);		
				file.Close();
			}
		}
		
		public static void SaveCreditsStars(uint stars){
			// Only a higher count is kept, but the file is written in either case.
			if(stars > saveData.creditsStars){
				saveData.creditsStars = stars;
			}
			
			System.IO.Stream file = new System.IO.FileStream(SAVE_FILE, System.IO.FileMode.Create);
			XmlSerializer serializer = new XmlSerializer(typeof(Common.SavaGameData));
			serializer.Serialize(file, saveData);		
			file.Close();
		}
		
		public static void SaveScoreOnLevel(uint score, uint level){
			Console.WriteLine("==SaveScoreOnLevel()==");
			
			// Puts the placeholder 1 only into an empty entry, so an existing real score is left
			// as it is.
			if(level < 73 && saveData.scores[level-1] < 1)
				saveData.scores[level-1] = 1;
			

			
			System.IO.Stream file = new System.IO.FileStream(SAVE_FILE, System.IO.FileMode.Create);
			XmlSerializer serializer = new XmlSerializer(typeof(Common.SavaGameData));
			serializer.Serialize(file, saveData);		
			file.Close();
			
		}
		
		public static void SaveScoreAndIceOnLevel(uint score, uint level, uint ice){
			Console.WriteLine("==SaveScoreAndIceOnLevel()==");
			
			// Keeps the best score and the best ice count for each level.
			if(score > saveData.scores[level-1])
				saveData.scores[level-1] = score;
			if(ice > saveData.starsCollected[level-1])
				saveData.starsCollected[level-1] = ice;
			
			// scores[level] is the entry for the next level, so this unlocks it. Finishing level 5
			// sets scores[5], which is level 6.
			if(saveData.scores[level] < 1) saveData.scores[level] = 1;
			
			// Finishing level 25 raises openedWorlds to 2 if it is lower. Finishing level 49 sets
			// it to 3 whatever its value was.
			if(level == 25 && saveData.openedWorlds < 2)
				saveData.openedWorlds = 2;
			else if(level == 49)
				saveData.openedWorlds = 3;
			
			System.IO.Stream file = new System.IO.FileStream(SAVE_FILE, System.IO.FileMode.Create);
			XmlSerializer serializer = new XmlSerializer(typeof(Common.SavaGameData));
			serializer.Serialize(file, saveData);		
			file.Close();
		}
		
		public static Common.SavaGameData LoadData(){
			Console.WriteLine("==LoadData()==");
			// FileMode.Open throws when the file is missing, so check DoSaveExist first.
			System.IO.Stream file = new System.IO.FileStream(SAVE_FILE, System.IO.FileMode.Open);
			XmlSerializer serializer = new XmlSerializer(typeof(Common.SavaGameData));
			// Replaces the shared object with the file's contents, so earlier references no longer
			// match it.
			saveData = (Common.SavaGameData)serializer.Deserialize(file);		
			file.Close();
			
			return saveData;

		}
		
		public static void SaveControls(Hud.ControlType controls){
			Console.WriteLine("==SaveControls()==");
			if(controls == Hud.ControlType.TOUCH){
				saveData.touchOn = 1;
			}
			else{
				saveData.touchOn = 0;
			}
			
			System.IO.Stream file = new System.IO.FileStream(SAVE_FILE, System.IO.FileMode.Create);
			XmlSerializer serializer = new XmlSerializer(typeof(Common.SavaGameData));
			serializer.Serialize(file, saveData);		
			file.Close();
		}
		
		public static Hud.ControlType ControlsType(){
			// Any value other than 1 counts as tilt.
			if(saveData.touchOn == 1){
				return Hud.ControlType.TOUCH;
			}
			else{
				return Hud.ControlType.TILT;
			}
		}
		
		public static bool IsMusicOn(){
			// Only 1 counts as on.
			if(saveData.musicOn == 1){
				return true;
			}
			else{
				return false;
			}
		}
		
		public static uint TotalStars(){
			uint stars = 0;
			// Adds up all 73 ice counts into a uint.
			for(int i = 0; i < 73; i++){
				stars += saveData.starsCollected[i];	
			}
			return stars;
		}
		
		public static void SaveMusic(bool isOn){
			if(isOn == true){
				saveData.musicOn = 1;
			}
			else{
				saveData.musicOn = 0;
			}
			
			System.IO.Stream file = new System.IO.FileStream(SAVE_FILE, System.IO.FileMode.Create);
			XmlSerializer serializer = new XmlSerializer(typeof(Common.SavaGameData));
			serializer.Serialize(file, saveData);		
			file.Close();
			
		}
		
		public static float RandomBetween(
				float min,
				float max) {
			// Scales NextDouble from [0,1) into [min,max). For example, min 2, max 6 and a draw of
			// 0.25 give 2 + 0.25 × 4 = 3.
			return min + (float)random.NextDouble() * (max - min);
		}
	}
}
