/*
 * Builds the main menu: a background scaled to cover the viewport, a play button and a second
 * button whose text sprites are picked by system language, and two small browser-link buttons in
 * the corner. The buttons read touches from BRINENEXButton's shared list, which this scene
 * refreshes through handleInput once in the constructor and then on every Update that
 * ScheduleUpdate enables. The play and second buttons replace the scene with a half-second fade
 * only when no transition is already running.
 */
using System;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;


using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
    public class MenuScene : Scene
    {
       	public override void OnEnter ()
		{
			base.OnEnter ();

			RegisterDisposeOnExitRecursive ();
        }

	
    public MenuScene()
	{
		// Forces a garbage collection before the menu's textures are loaded.
		GC.Collect();

		int _width = Director.Instance.GL.Context.GetViewport().Width;
		int _height = Director.Instance.GL.Context.GetViewport().Height;

		var bg = Support.SpriteFromFile("Application/data/Backgrounds/main_menu_bg.png");
		bg.Position = new Vector2(_width / 2f, _height / 2f);
		bg.CenterSprite();
		// Taking the larger ratio lets the background cover the whole viewport and crop the other
		// axis. For an 800x480 image on a 960x544 viewport, max(1.2, 1.133) gives 1.2.
		float scale = FMath.Max(_width / bg.Quad.X.X, _height / bg.Quad.Y.Y);
		bg.Scale = new Vector2(scale, scale);
		base.AddChild (bg);

		
		Camera.SetViewFromViewport ();

		
		BRINENEXButton buttonPlay = new BRINENEXButton("przycisk-play");
		buttonPlay.Position=new Vector2(_width/2f,_height/2f-30);
		buttonPlay.Clicked+=delegate(object sender, System.EventArgs e) {				
								ReplaceScene();
		};
		
		this.AddChild(buttonPlay);

		// The English names are the fallback. The checks run in order, and the first language code
		// found anywhere in the string wins.
		String playText = "graj-en";
		String helpText = "pomocopcje-en";
		
		Console.WriteLine ("PSV_CUL_LANG: " + SystemParameters.Language);
		if(SystemParameters.Language.Contains("it")) {
			playText = "graj-it";
			helpText = "pomocopcje-it";
		}else if(SystemParameters.Language.Contains("pl")){
			playText = "graj-pl";
			helpText = "pomocopcje-pl";
		}else if(SystemParameters.Language.Contains("de")){
			playText = "graj-de";
			helpText = "pomocopcje-de";
		}else if(SystemParameters.Language.Contains("es")){
			playText = "graj-es";
			helpText = "pomocopcje-es";
		}else if(SystemParameters.Language.Contains("fr")){
			playText = "graj-fr";
			helpText = "pomocopcje-fr";
		}else if(SystemParameters.Language.Contains("ja")){
			playText = "graj-japanese";
			helpText = "pomocopcje-japanese";
		}
		
		var spriteGraj = SpriteLoader.Create(playText);
		spriteGraj.CenterSprite();
		
		buttonPlay.AddChild(spriteGraj);
		 
		
		BRINENEXButton buttonMenu = new BRINENEXButton("przycisk-reszta");
		// Placed below the play button, offset by that button's height.
		buttonMenu.Position=new Vector2(_width/2f,_height/2f-buttonPlay.ContentSize.Y);
		buttonMenu.Clicked+=delegate(object sender, EventArgs e) {	
					if(!Director.Instance.CurrentScene.IsTransitionScene())                  
					Director.Instance.ReplaceScene(new TransitionSolidFade(new SettingsScene()) 
			                               { Duration = 0.5f, Tween = (x) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear( x) 
			                               });
		};
		this.AddChild(buttonMenu);

		var spriteHelp = SpriteLoader.Create(helpText);
		spriteHelp.CenterSprite();
		
		buttonMenu.AddChild(spriteHelp);
		
		BRINENEXButton buttonFB = new BRINENEXButton("btn-facebook");
		buttonFB.Position=new Vector2(40,40);
		buttonFB.Clicked+=delegate(object sender, EventArgs e) {
			Shell.Action newAction = Shell.Action.BrowserAction("http://www.social-page.example/studio");
			Shell.Execute(ref newAction);
		};
		this.AddChild(buttonFB);

		BRINENEXButton buttonTwitter = new BRINENEXButton("btn-tweeter");
		// Sits to the right of the first corner button, offset by its width.
		buttonTwitter.Position=new Vector2(40+buttonFB.ContentSize.X,40);
		buttonTwitter.Clicked+=delegate(object sender, EventArgs e) {
			Shell.Action newAction = Shell.Action.BrowserAction("http://www.microblog.example/studio");
			Shell.Execute(ref newAction);
		};
		this.AddChild(buttonTwitter);

		
		// Without this scheduled update the touch list would never be refreshed after
		// construction.
		ScheduleUpdate(0);

		BRINENEXButton.handleInput ();
    }
	
	public override void Update (float dt)
	{
		base.Update (dt);
		
		BRINENEXButton.handleInput();
	}
		
		public void ReplaceScene()
		{
			// Skipping while a transition runs stops repeated taps from starting another
			// transition. A skipped tap is only logged.
			if(!Director.Instance.CurrentScene.IsTransitionScene()){
			Director.Instance.ReplaceScene(new TransitionSolidFade(new SubMenuScene(0)) 
		                               { Duration = 0.5f, Tween = (x) => Sce.PlayStation.HighLevel.GameEngine2D.Base.Math.Linear( x) 
		                               });
            }else{
            	System.Console.WriteLine("Replace Lock");
            }
		}
    }

}
