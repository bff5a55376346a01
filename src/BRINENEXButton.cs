/*
 * Turns a sprite into a touch button. handleInput copies the current touches into a static list
 * that all buttons share, and each button's scheduled Update scans that list and tests each touch
 * against its sprite's box. A press inside darkens the sprite through MouseOver. A release inside
 * fires Clicked and then restores the colour. A release outside after a press only restores it.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;

namespace RollInTheHole_Vita
{
	public class BRINENEXButton : Node
	{
		private enum ButtonState
		{
		    MouseOver,
		    MouseUp,
		    MouseDown,
		    MouseLeave,
		    NONE
		    
		}
		
		public SpriteUV _sprite;
		
		public int TAG{ get; set; }
		private string name;
		
		private ButtonState _buttonState;
		private static float WIDTH;
		private static float HEIGHT;
	
		public event OnClickEventHandler Clicked;
		public event OnMouseOverEventHandler      MouseOver;
		public event OnMouseLeaveEventHandler      MouseLeave;
		
		protected virtual void OnClicked (System.EventArgs e)
		{
		    if (Clicked != null)
		        Clicked (this, e);
		}
		
		protected virtual void OnMouseOver (System.EventArgs e)
		{
		    if (MouseOver != null)
		        MouseOver (this, e);
		}
		
		protected virtual void OnMouseLeave (System.EventArgs e)
		{
		    if (MouseLeave != null)
		        MouseLeave (this, e);
		}
		
		public Vector2 ContentSize{get {return _sprite.Quad.S;}}
		
		private string fileName;
		
		public BRINENEXButton (string fileName)
		{
			Schedule (Update);
			
			this.fileName = fileName;
			_sprite = SpriteLoader.Create (fileName);
			_sprite.CenterSprite ();
			AddChild (_sprite);
			
			
			
			WIDTH = Director.Instance.GL.Context.GetViewport ().Width;
			HEIGHT = Director.Instance.GL.Context.GetViewport ().Height;
			
			
			_buttonState = ButtonState.NONE;
			
			// A press inside tints the sprite below full brightness, and the MouseLeave handler
			// below sets the colour back to plain white.
			MouseOver += delegate(object sender, System.EventArgs e) {
							_sprite.Color = new Vector4(0.7058823529411765f,0.7058823529411765f,0.7058823529411765f,1f);
					};
			MouseLeave += delegate(object sender, System.EventArgs e) {
							_sprite.Color = new Vector4(1,1,1,1f);
					};
			
			name = fileName;
		}
		
		public override void Update (float dt)
		{
			Vector2 point = Vector2.Zero;
			readInput (ref point);
			base.Update (dt);
		}
		
		/// <summary>
		/// If handleInput is not called, every Update scans the same touches again.
		/// </summary>
		public static List<TouchData> _touchData = new List<TouchData> ();
		
		[System.Security.SecuritySafeCritical]
		public static void handleInput ()
		{
			_touchData = Touch.GetData (0);
		}
		
		protected void readInput (ref Vector2 point)
		{
			
			// Touch X and Y span -0.5 to 0.5. X maps to 0..WIDTH and Y is flipped so it grows
			// upward, so touch.Y of -0.5 gives HEIGHT.
			foreach (TouchData touch in _touchData) {
				
				point.X = (touch.X + 0.5f) * WIDTH;
				point.Y = HEIGHT - (touch.Y + 0.5f) * HEIGHT;
				
				Vector2 size = _sprite.Quad.S;
				Vector2 pos = _sprite.Position;
				
				// With no parent the box cannot be placed, and returning here also skips any
				// remaining touches this frame.
				if (m_parent == null) {
					return;
				}
				
				// Only the button's own position and its direct parent's position are added. The
				// box is Quad.S wide and high, centred there, with scale ignored.
				pos.X += Position.X + m_parent.Position.X;
				pos.Y += Position.Y + m_parent.Position.Y;
				
				// A release inside the box clicks whether or not this button saw the press. The
				// click sound is skipped for hidden buttons and for names containing btn-.
				if (touch.Status == TouchStatus.Up && point.X >= pos.X - (size.X * 0.5f) && point.X <= pos.X + (size.X * 0.5f) && point.Y >= pos.Y - (size.Y * 0.5f) && point.Y <= pos.Y + (size.Y * 0.5f)) {
			
					//Coordinates 
					//has been clicked
					_buttonState = ButtonState.MouseDown;
					
					OnClicked (EventArgs.Empty);
					if(Visible && !fileName.Contains("btn-")){
					SoundSystem.PlaySound ("menu_clik", 1, false);
					}
					OnMouseLeave (EventArgs.Empty);
					
				}				
				else if (touch.Status == TouchStatus.Down) {
					if (point.X >= pos.X - (size.X * 0.5f) && point.X <= pos.X + (size.X * 0.5f) && point.Y >= pos.Y - (size.Y * 0.5f) && point.Y <= pos.Y + (size.Y * 0.5f)) {
						
						if (!fileName.Contains ("planet"))
							OnMouseOver (EventArgs.Empty);
						
						_buttonState = ButtonState.MouseDown;
					}
				} else {
					if ((_buttonState == ButtonState.MouseDown) || (_buttonState == ButtonState.MouseOver)) {

						// A release outside the bounds lands here and lets the press go unclicked.
						if (touch.Status == TouchStatus.Up) {
							_buttonState = ButtonState.MouseLeave;
							OnMouseLeave (EventArgs.Empty);
							
						}
					}
				}
			}
			
			
		}
	}
}
