/*
 * Ties a physics body to a scene-graph node. The constructor stores the body and the game node,
 * looks up the body's shape in the game node's physics shape table by the body's shape index, and
 * sets the body's filters. Subclasses override the empty hooks for joints, parameters and touches.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;
using Sce.PlayStation.Core;

namespace RollInTheHole_Vita
{
	public class BodyNode : Node
	{
		
		public uint _bodyID = 0;
		
		/// <summary>
		/// Pixels per physics unit.
		/// </summary>
		protected const float OPENGLSCALE_TRANSLATE = 10;
		
		public int objectId_ { get; set; }
		
		/// <summary>
		/// Each member is a single bit, so flags can be OR'd together into a mask; BN_CONTACT_ALL
		/// (0xf) is all four combined.
		/// </summary>
		public enum bn_contact
		{
			BN_CONTACT_NONE = 0x0,
			BN_CONTACT_BEGIN = 0x1,
			BN_CONTACT_END = 0x2,
			BN_CONTACT_PRESOLVE = 0x4,
			BN_CONTACT_POSTSOLVE = 0x8,
			BN_CONTACT_ALL = 0xf
		}
		
		~BodyNode()
		{
			_gameNode = null;
			Body = null;
			_shape = null;
			_sprite = null;
		}
		
		private PhysicsShape _shape;
		private PhysicsBody _body;
		
		public PhysicsShape Shape
		{
			get
			{
				return this._shape;
			}
			set
			{
				this._shape = value;
			}
		}

		public PhysicsBody Body
		{
			get
			{
				return _body;
			}
			
			set
			{
				_body = value;
			}
		}
		
		protected GameNode _gameNode;
		public GameNode GameNode
		{
			get
			{
				return _gameNode;
			}
			
			set
			{
				_gameNode = value;
			}
		}

		
		protected SpriteUV _sprite;
		
		public short reportContacts;
		
		public virtual void createJoints()
		{
		}


		public BodyNode(PhysicsBody body, GameNode gameNode)
		{
			
			_body = body;
			_gameNode = gameNode;
			
			// body.shapeIndex must already point at a filled slot in the shape table, so the shape
			// has to be added before the body node is built.
			_shape = gameNode._physicNode.SceneShapes[body.shapeIndex];			
			
			Body.GroupFilter = 1;
			Body.CollisionFilter = 2;

			reportContacts = 0;
			
		}
		
		public override void Update(float dt)
		{
			base.Update(dt);
		}
			
		
		
		/// <summary>
		/// A missing object_id key leaves objectId_ at -1, and Int32.Parse throws on text that is
		/// not an integer.
		/// </summary>
		public virtual void setParameters(Dictionary<string, string> parameters)
		{
			
			string objectId;
			
			if(parameters.TryGetValue("object_id", out objectId))
			{
				objectId_=Int32.Parse(objectId);
			}
			else
			{
				objectId_=-1;
			}
		}
		
		
		public virtual void touchedByHero()
		{
		}
		
		public virtual void touchedByEnemy()
		{
		}
	}
}
