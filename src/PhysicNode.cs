/*
 * Extends the physics scene with append-only bookkeeping and debug drawing. Bodies, shapes and
 * joints go into the base arrays at the slot their counter names; each counter then steps up, and
 * for bodies and joints it is copied into the base count. Every shape also owns a closed
 * line-strip vertex buffer at the same index in vertices, which DrawAllBody binds to draw each
 * body that uses that shape. InitScene, run from the constructor, adds four shapes and one body.
 * Their buffers are built later in the constructor, because addShape builds a buffer only from the
 * fifth shape on.
 */
using System;
using Math = System.Math;
using Sce.PlayStation.Core;
using Sce.PlayStation.HighLevel.Physics2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.Core.Graphics;


namespace RollInTheHole_Vita
{
	public class PhysicNode : PhysicsScene
	{
		/// <summary>
		/// Count of shapes added, which is also the next free slot in sceneShapes and vertices; the
		/// same index links a shape to its buffer.
		/// </summary>
		public uint _shapeIndex = 0;
		
		public uint _bodyIndex = 0;
		
		public uint _jointIndex = 0;
				
		/// <summary>
		/// Static, so each new PhysicNode replaces the shader used by every instance; the draw
		/// methods use this one rather than the program passed in.
		/// </summary>
		private static ShaderProgram program;
		
		private VertexBuffer jointVert;
		
		/// <summary>
		/// One buffer per shape index; the fixed length of 100 bounds how many shapes can have a
		/// buffer.
		/// </summary>
		private VertexBuffer[] vertices = new VertexBuffer[100];
		
		public void removeLastBody()
		{
			// The body count points one past the last body, so it is stepped back before the
			// last body's slot is cleared; the shape is treated the same way.
			_bodyIndex--;
			sceneBodies[_bodyIndex] = null;
			numBody = (int)_bodyIndex;
			removeLastShape();
		}
		
		
		private void removeLastShape()
		{
			_shapeIndex--;
			sceneShapes[_shapeIndex] = null;
			vertices[_shapeIndex].Dispose();
		}

		
		public void addShape(PhysicsShape _shape)
		{
			sceneShapes[_shapeIndex] = _shape;
			_shapeIndex++;
			
			// _shapeIndex is already incremented here, so this is true from the fifth shape on;
			// the first four get their buffers in the constructor.
			if (_shapeIndex > 4) 
			{
				if(sceneShapes[_shapeIndex-1].numVert == 0)
				{
					// A radius shape (numVert 0) is drawn as 36 points at 10-degree steps plus a
					// closing copy of the first, 37 in all; a polygon needs numVert+1, for example
					// 5 for a quad.
					vertices[_shapeIndex-1] = new VertexBuffer(37,VertexFormat.Float3);	
				}
				else
				{
					vertices[_shapeIndex-1] = new VertexBuffer(sceneShapes[_shapeIndex-1].numVert+1,VertexFormat.Float3);	
				}
				MakeLineListConvex(sceneShapes[_shapeIndex-1], vertices[_shapeIndex-1]);
			}
			
		}
		
       	/// <summary>
       	/// Swaps the shape in an existing slot without touching the counters; shapeIndex must be
       	/// below _shapeIndex.
       	/// </summary>
       	public void replaceShape(PhysicsShape _shape, uint shapeIndex)
		{
			sceneShapes[shapeIndex] = _shape;
						
			// A shape that already has a buffer gets a new one; buffers for the four built-in
			// shapes are made by the constructor.
			if (vertices[shapeIndex] != null) 
			{
				vertices[shapeIndex].Dispose();
				if(sceneShapes[shapeIndex].numVert == 0)
				{
					vertices[shapeIndex] = new VertexBuffer(37,VertexFormat.Float3);	
				}
				else
				{
					vertices[shapeIndex] = new VertexBuffer(sceneShapes[shapeIndex].numVert+1,VertexFormat.Float3);	
				}
				MakeLineListConvex(sceneShapes[shapeIndex], vertices[shapeIndex]);
			}
			
		}
		
		/// <summary>
		/// Для реплейса величины шейпа у него в индексе шейпа size
		/// </summary>
		public void changeShapeSize(Vector2 size, uint shapeIndex)
		{
			//размер всегда индекс 0
			sceneShapes[shapeIndex].vertList[0] = size;
			
			// Rewrites the existing buffer in place. Its vertex count stays valid because only
			// vertList[0] changed, and for a radius shape that entry's X is the radius that gets
			// drawn.
			MakeLineListConvex(sceneShapes[shapeIndex], vertices[shapeIndex]);

		}
		
		
		public void addBody(PhysicsBody _body)
		{
			sceneBodies[_bodyIndex] = _body;
			_bodyIndex++;
			numBody = (int)_bodyIndex;
		}
		
		
		public void addJoint(PhysicsJoint _joint)
		{
			sceneJoints[_jointIndex] = _joint;
			_jointIndex++;
			numJoint = (int)_jointIndex;
		}
		
		public override void UpdateFuncAfterSim() 
		{
			base.UpdateFuncAfterSim();
		}
		
		
		public PhysicNode()
			:base()
	  	{

			InitScene();
			
			
			program = new ShaderProgram("/Application/shaders/debug.cgx");
			program.SetUniformBinding(0, "u_WorldMatrix");
			program.SetUniformBinding(1, "u_Color");

			// Runs after InitScene, so it builds buffers for the shapes added there, which
			// addShape skipped.
			for(int i=0; i < _shapeIndex; i++)
			{
				if(sceneShapes[i].numVert == 0)
				{
					vertices[i] = new VertexBuffer(37,VertexFormat.Float3);	
				}
				else
				{
					vertices[i] = new VertexBuffer(sceneShapes[i].numVert+1,VertexFormat.Float3);	
				}
				MakeLineListConvex(sceneShapes[i], vertices[i]);
			}
			
			
			
			jointVert = new VertexBuffer (2, VertexFormat.Float3);
			float[] jointVertData = {0,0,0,0,0,0};
			jointVert.SetVertices (0, jointVertData);
		}
		
		public override void InitScene()
		{
			base.InitScene();
			sceneName = "Panda Physic";

			restitutionCoeff = 0.8f;
			

			Vector2 bsize = new Vector2(50,8);
			PhysicsShape bGeo = new PhysicsShape(bsize);
			addShape(bGeo);
			
			Vector2 bsize2 = new Vector2(8,30);
			bGeo = new PhysicsShape(bsize2);
			addShape(bGeo);
				

			Vector2 bsize4 = new Vector2(2,2);
			bGeo = new PhysicsShape(bsize4);
			addShape(bGeo);
				  
				
			
			float crad = 2;
			bGeo = new PhysicsShape(crad);
			addShape(bGeo);
			
			// shapeIndex 3 selects the radius-2 shape added just above, and DrawAllBody uses the
			// same index to pick the buffer this body is drawn with.
			PhysicsBody tempBody = new PhysicsBody(sceneShapes[3], 1.0e+37f);
			tempBody.position = new Vector2(-444 , 27.2f);
			tempBody.rotation = PhysicsUtility.GetRadian(30);
			tempBody.shapeIndex = 3;
			addBody(tempBody);

		}

		private void MakeLineListConvex(PhysicsShape con, VertexBuffer vertices)
		{
			if (con.numVert == 0) // Замкнутая линия (сфера. себя пересечь не может)
			{
				// to close the line, we must add one more vertice
				// that equals to first
				float[] data = new float [111];
			    
				
				int c = 0;
				
				float rad = con.vertList [0].X;


				// Angles 0, 10, ..., 350 give 36 points and leave c at 36, so the closing copy
				// fills floats 108 to 110 of the 111. For example, with radius 2, point 9 sits at
				// 90 degrees, at (0, 2).
				for (float i = 0; i < 360; i += 10) 
				{
					float Xangle = (i / 180) * (float)Math.PI;
					float pX = rad * (float)Math.Cos (Xangle);
					float pY = rad * (float)Math.Sin (Xangle);
					data [3 * c] = pX;
					data [3 * c + 1] = pY;
					data [3 * c + 2] = 0;

					c++;
				}
				
				data [3 * c] = data [0];
				data [3 * c + 1] = data [1];
				data [3 * c + 2] = data [2];
				vertices.SetVertices (0, data);
			} 
			else
			{
				// numVert points plus one closing copy of the first, three floats each, matching
				// the buffer size chosen in addShape.
				float[] data = new float [3 * (con.numVert+1)];

				for(int i = 0; i < con.numVert; i++)
				{
					Vector2 tempVert = con.vertList[i];
					data[3*i] = tempVert.X;
					data[3*i+1] = tempVert.Y;
					data[3*i+2] = 0;
					
				}
			
				// close the shape, we must add one more vertice
				// that equals to first	
				data[3*con.numVert] = data[0];
				data[3*con.numVert + 1] = data[1];
				data[3*con.numVert+2] = data[2];			
				
				vertices.SetVertices(0, data);

			}
		}
		
		public override void DrawAllBody(ref GraphicsContext graphics, ref ShaderProgram program1, Matrix4 renderMatrix, int click_index)
		{
			

			// Each shape's buffer is bound once, then every body using that shape is drawn from
			// it, so the work grows as shapes times bodies.
			for (int i = 0; i < _shapeIndex; i++) 
			{
				
				graphics.SetVertexBuffer(0, vertices[i]);
				
				for (int j = 0; j < numBody; j++) 
				{
					uint shapeIndex = sceneBodies[j].shapeIndex;
					if(i == shapeIndex)
					{
						Matrix4 rotateMatr = Matrix4.RotationZ(sceneBodies[j].rotation);
						Matrix4 translateMatr = Matrix4.Translation(new Vector3(sceneBodies[j].position.X, sceneBodies[j].position.Y, 0.0f));
						Matrix4 localRotMatr = Matrix4.RotationZ(sceneBodies[j].localRotation);
						Matrix4 localTranslateMatr = Matrix4.Translation(new Vector3(sceneBodies[j].localPosition.X, sceneBodies[j].localPosition.Y, 0.0f));
						// Read right to left: the local rotation and offset apply first, then the
						// body rotation, then its position, then the render matrix.
						Matrix4 viewMatr = renderMatrix * translateMatr * rotateMatr * localTranslateMatr * localRotMatr;
		
						graphics.SetShaderProgram(program);
						program.SetUniformValue(0, ref viewMatr);
						// The body at click_index is drawn red and all others cyan.
						if(j == click_index)
						{
							Vector3 color = new Vector3(1,0,0);
							program.SetUniformValue(1, ref color);						
						}
						else
						{
							Vector3 color = new Vector3(0,1,1);
							program.SetUniformValue(1, ref color);
						}
						if(sceneShapes[shapeIndex].numVert == 0)
						{
							graphics.DrawArrays(DrawMode.LineStrip, 0, 37);
						}
						else
						{
							graphics.DrawArrays(DrawMode.LineStrip, 0, sceneShapes[shapeIndex].numVert+1);
						}
					}
				}
			}
		}
		
		public override void DrawAdditionalInfo(ref GraphicsContext graphics, ref ShaderProgram program1, Matrix4 renderMatrix)
		{
			
			// joints drawing   
			graphics.SetVertexBuffer (0, jointVert);
			
			for (uint jt = 0; jt < numJoint; jt++) 
			{
				PhysicsJoint currJoint = sceneJoints[jt];
				
				PhysicsBody body1 = sceneBodies[PhysicsUtility.UnpackIdx1(sceneJoints[jt].totalIndex)];
				PhysicsBody body2 = sceneBodies[PhysicsUtility.UnpackIdx2(sceneJoints[jt].totalIndex)];
				
				float angle1 = body1.rotation;
				float angle2 = body2.rotation;
				
				Vector2 anchor1 = currJoint.localAnchor1;
				Vector2 anchor2 = currJoint.localAnchor2;

				
				
				// A world anchor is the body position plus the anchor rotated by the body angle;
				// for example, angle 90 degrees and anchor (1, 0) give an offset of (0, 1).
				Vector2 p1 = new Vector2(body1.position.X + (float)Math.Cos(angle1) * anchor1.X - (float)Math.Sin(angle1) * anchor1.Y 
				                , body1.position.Y + (float)Math.Sin(angle1) * anchor1.X + (float)Math.Cos(angle1) * anchor1.Y);
				
				Vector2 p2 = new Vector2(body2.position.X + (float)Math.Cos(angle2) * anchor2.X - (float)Math.Sin(angle2) * anchor2.Y 
				                , body2.position.Y + (float)Math.Sin(angle2) * anchor2.X + (float)Math.Cos(angle2) * anchor2.Y);
				
				
				float[] jointVertData = {p1.X, p1.Y, 0, p2.X, p2.Y, 0};
				jointVert.SetVertices (0, jointVertData);
				
				
				// The points are already in world units, so only the render matrix is applied.
				Matrix4 viewMatr = renderMatrix ;
				program.SetUniformValue (0, ref viewMatr);
				
				
				Vector3 color2 = new Vector3 (1, 1, 0);
				program.SetUniformValue (1, ref color2);
				graphics.DrawArrays (DrawMode.Points, 0, 2);
				graphics.DrawArrays (DrawMode.Lines, 0, 2);
			}
			
			
		}
	}
}
