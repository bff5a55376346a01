/*
 * Ordinary platform: all construction, physics tuning and tile building come from PlatfromNode,
 * and its overrides only forward to the base.
 */
using Sce.PlayStation.HighLevel.Physics2D;
using System.Collections.Generic;

namespace RollInTheHole_Vita
{
	public class Platform : PlatfromNode
	{
		public Platform (PhysicsBody body, GameNode gameNode) : base (body, gameNode)
		{
		}

		public override void setParameters (Dictionary<string, string> parameters)
		{
			base.setParameters (parameters);
		}

		~Platform ()
		{
		}
	}
}
