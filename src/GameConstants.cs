/*
 * World and level counts used to index save data, plus a shared sprite scale.
 */
using Sce.PlayStation.Core;

namespace RollInTheHole_Vita
{
    public class GameConstants
    {	
		public static int MAX_WORLDS = 3;
		public static int LEVELS_PER_WORLD = 24;
		
		/// <summary>
		/// Global scale.
		/// </summary>
		public static Vector2 GLOBAL_SCALE = new Vector2(0.85f, 0.85f);
	}
}
