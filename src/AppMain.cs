/*
 * Starts the game by setting up the 2D director, creating and then loading save data, and running
 * the intro scene, with a camera matched to the viewport, as the first scene.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
	public class AppMain
	{
		public static  Node Background{get;set;}


		public static void Main (string[] args)
		{
			Director.Initialize (500,400);
			
			Common.CreateSaveData();
			Common.LoadData();

			Scene scene = new IntroScene();
			
			scene.Camera.SetViewFromViewport ();
			 Director.Instance.RunWithScene(scene,false); 
		}

	}
}
