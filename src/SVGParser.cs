/*
 * Builds a level from an SVG file. The root svg element supplies screen size, gravity and camera
 * settings for the physics and game nodes, and direct children of groups labelled physics:static
 * become bodies. A rect or image turns into a four-vertex polygon and an arc path into a radius
 * shape, each added to the PhysicNode as a shape at once. The body is added, and a game object
 * built around it by reflection, only when the element's game_data names a type that resolves;
 * that object goes onto the game screen at a class-dependent z-order and may receive a parameter
 * dictionary through setParameters. SVG pixels become physics units by dividing by 10 and flipping
 * Y.
 */
using System;
using Math = System.Math;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.HighLevel.GameEngine2D;
using Sce.PlayStation.HighLevel.GameEngine2D.Base;
using Sce.PlayStation.HighLevel.Physics2D;
using System.Globalization;
using Sce.PlayStation.Core;
using System.Xml.Linq;
using System.IO;
using System.Collections;
using System.Xml;

namespace RollInTheHole_Vita
{
    public class SVGParser
    {
		private static float PTMratio = 100;
		private Vector2 screenSize_;
		private string controls_;
		private Vector2 gravity_;
		private Vector2 cameraBounds_;
		private Vector2 cameraStartPos_;
		
		private int itemsCount;
		
		private PhysicNode _physicNode;
		private GameNode _gameNode;



		public SVGParser(String svgFileName, GameNode gameNode, PhysicNode physicNode)
        {
			_gameNode = gameNode;
			_physicNode = physicNode;


			// Level files are read whole from the application's levels folder; a missing file
			// makes File.Open throw.
			FileStream stream = File.Open ("/Application/data/levels/" + svgFileName, FileMode.Open, FileAccess.Read);
			StreamReader reader = new StreamReader (stream);
            string xmlData = reader.ReadToEnd();
			reader.Close();
			stream.Close();
         
            XDocument xdoc = XDocument.Parse(xmlData);
            // Elements() of the document yields only the root element, so this loop runs once.
            var nodes = xdoc.Elements().Select(el=> el);
            
			itemsCount = 0;
			
			XElement element = null;
			
            foreach (var n in nodes)
            {
				// Only a root named svg supplies screen size, gravity and camera settings; its
				// children are scanned either way.
				if(n.Name.LocalName == "svg")
				{
					parseSVGLine(n);
				}
				element = n;
				var children = element.Elements();
				foreach (var child in children)
				{
					// Only element children are visited; text and comments are skipped.
					element = child;
					if (element.Name.LocalName == "g") 
					{
						// Groups are matched by their label attribute in this namespace. Only
						// direct children of the root are checked, so nested groups are not
						// scanned.
						XName label = System.Xml.Linq.XName.Get("label","http://www.inkscape.org/namespaces/inkscape");
						
						XAttribute labelAttribute = element.Attribute(label);
						
						// A "g" element without an inkscape:label attribute is skipped.
						if(labelAttribute != null && labelAttribute.Value.Equals("physics:static"))
						{
							parseDataLines(element.Elements());
						}
					}
				}
            }
            


        }
		private void parseSVGLine(XElement line)
		{
			foreach (var atr in line.Attributes()) 
			{
				// The string converts to an XName with no namespace, so only unprefixed width and
				// height match; a failed parse leaves 0.
				if(atr.Name == "width")
				{
					float.TryParse(atr.Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out screenSize_.X);
				}
				if(atr.Name == "height")
				{
					float.TryParse(atr.Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out screenSize_.Y);
				}
				if(atr.Name == "game_config")
				{
					controls_ = atr.Value;
					
					// game_config is a comma list of key=value pairs, for example
					// gravity_y=10,camera_w=2000. Unknown keys are ignored, and Convert.ToSingle
					// throws on a value that is not a number.
					string[] options = atr.Value.Split(new char[] { ',' });
					// These defaults are reset only when game_config is present.
					gravity_ = new Vector2(0,-10);
					cameraBounds_ = new Vector2(0, 0);
					cameraStartPos_ = new Vector2 (0, 0);
					
					for (int j = 0; j < options.Count(); j++) 
					{
						int i=0;
						string[] cur_opt = options[j].Split(new char[]{'='});
						if(cur_opt[i] == "controls")
						{
							controls_ = cur_opt[i+1];
						
						}
						if(cur_opt[i] == "gravity_x")
						{
							gravity_.X = Convert.ToSingle(cur_opt[i+1], CultureInfo.InvariantCulture);
							
						}
						if(cur_opt[i] == "gravity_y")
						{
							// Negated because SVG Y grows downward while physics Y grows upward.
							gravity_.Y = -Convert.ToSingle(cur_opt[i+1], CultureInfo.InvariantCulture);
						}
						if(cur_opt[i] == "camera_h")
						{
							cameraBounds_.Y = Convert.ToSingle(cur_opt[i+1], CultureInfo.InvariantCulture);
						}
						if(cur_opt[i] == "camera_w")
						{
							cameraBounds_.X = Convert.ToSingle(cur_opt[i+1], CultureInfo.InvariantCulture);
						}
						if(cur_opt[i] == "camera_start_h")
						{
							cameraStartPos_.Y = Convert.ToSingle(cur_opt[i+1], CultureInfo.InvariantCulture);
						}
						if(cur_opt[i] == "camera_start_w")
						{
							cameraStartPos_.X = Convert.ToSingle(cur_opt[i+1], CultureInfo.InvariantCulture);
						}
						
						
					}
                    // Both components are tripled, so gravity_y=10 ends as -30 and the default
                    // (0,-10) becomes (0,-30).
                    gravity_.X*=3;
                    gravity_.Y*=3;
					_physicNode.Gravity = gravity_;
				}
			}
			// Runs after all attributes; without game_config the camera values are whatever the
			// fields already hold, which is zero for a new parser.
			_gameNode.levelSize=new Vector2 (cameraBounds_.X, cameraBounds_.Y);
			_gameNode.cameraStart = new Vector2 (cameraStartPos_.X, cameraStartPos_.Y);
			
		}
        
		private void parseDataLines(IEnumerable<XNode> nodes)
		{
			// _body is reset for each child, so an element that yields no shape makes no object.
			PhysicsBody _body = null;
			string game_attributes = null;
			
			foreach (var hc in nodes)
			{
                // The caller hands in element children only.
                var child = (XElement)hc;
				// Reset for each child so that a body from an earlier element is never reused.
				_body = null;
				if(child.Name.LocalName == "path")
				{
					_body = parsePath(child.Attributes());
				}
				else
				if(child.Name.LocalName == "rect")
				{
					_body = parseRect(child.Attributes());
				}
				else
				if(child.Name.LocalName == "image")
				{
					// Images are read like rects, from x, y, width, height and transform.
					_body = parseRect(child.Attributes());
				}
				
                game_attributes = parseGameAttributes(child.Attributes());
                
				// parseRect or parseElipse has already added a shape to the physics node, even if
				// no object is made here; the body itself is added only below.
				if(game_attributes!=null && game_attributes.Contains("object") && _body!=null)
				{
					//parse game object
					
					string tempString = parseGameDataLine(game_attributes, ("object"));
					//capitalize first letter
					string temp1 = tempString[0].ToString();
					// The object name is capitalised and qualified with the namespace, so star
					// becomes RollInTheHole_Vita.Star; a name that resolves to no type creates
					// nothing.
					string temp2 = temp1.ToUpper() + tempString.Remove(0,1);
					
					tempString = "RollInTheHole_Vita." +  temp2;
					Type gamedataType = Type.GetType(tempString);
					
					// The type needs a constructor taking (PhysicsBody, GameNode), as BodyNode
					// has, because the object is later cast to BodyNode.
					if(gamedataType!=null)
					{
						//create game object by type 
						
						var gamedataObject = Activator.CreateInstance(gamedataType, new object[]{_body, _gameNode});
						
						
						//by gamedata type parse additional params 
						
						float index = 0;

						_physicNode.addBody(_body);
                        // The z-order passed to AddChild is picked by class: Heroround 2, Star or
                        // BonusNode 3, Decoration 100000, PlatfromNode 39, Princessbox 1, Fly 34,
                        // Enemy 16, anything else 3. The is checks also match subclasses, so the
                        // first matching branch wins, while Heroround and Decoration need the
                        // exact type.
                        if (gamedataObject.GetType() == typeof(Heroround))//Если герой
                        {
                            index += 2;
                        }
                        else if (gamedataObject is Star || gamedataObject is BonusNode)//Если звезда или бонусный объект
                        {
                            index += 3;
                        }
                        else if (gamedataObject.GetType() == typeof(Decoration))
                        {
                            index += 100000;
                        }
                        else if (gamedataObject is PlatfromNode)
                        {
                            index += 39;          
                        }
                        else if (gamedataObject is Princessbox)
                        {
                            index += 1; 
                        }
                        else if (gamedataObject is Fly)
                        {
                            index += 34; 
                        }
                        else if (gamedataObject is Enemy)
                        {
                            index += 16; 
                        }
                        else
                        {
                            index += 3; 
                        }
						

						((BodyNode)gamedataObject).Position = (_body.position * 10f);
                        _gameNode.gameNodeScreen.AddChild((Node)gamedataObject, (int)index);
                        
						if(game_attributes.Contains("objectParams"))
						{
							// setParameters runs after the node has joined the screen and is found
							// by name through reflection, so a subclass override is the one
							// called.
							string tempString2 = parseGameDataLine(game_attributes, ("objectParams"));
							Dictionary<string, string> tempParams = setObjectParamsDict(tempString2);
							
							//initialize game object by additional params
							gamedataType.InvokeMember("setParameters", System.Reflection.BindingFlags.InvokeMethod, null, gamedataObject, new object[]{tempParams});
							
						}
					}
				}
				
                        
			}
        }
        
        private PhysicsBody parsePath(IEnumerable<XAttribute> atributes)
        {
            foreach (XAttribute atr in atributes)
            {
                // Only a path with an attribute named type equal to arc becomes a body, read as an
                // ellipse; every other path returns null.
                if (atr.Name.LocalName == "type" && atr.Value =="arc")
                {
                    return parseElipse(atributes);
                }
            }
            return null;
        }
        private PhysicsBody parseRect(IEnumerable<XAttribute> atributes)
        {
			float rectW = 0;
			float rectH = 0;
			Vector2 pos = new Vector2(0,0);
			string transform;
			
			float[] transformMatrix = null;
			
			// Missing attributes leave width, height and position at 0.
			foreach (XAttribute atr in atributes)
            {
					if(atr.Name == "width")
					{
						float.TryParse(atr.Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out rectW);
					}
					if(atr.Name == "height")
					{
						float.TryParse(atr.Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out rectH);
					}
					if(atr.Name == "x")
					{
						float.TryParse(atr.Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out pos.X);
					}
					if(atr.Name == "y")
					{
						float.TryParse(atr.Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out pos.Y);
					}
					
					if(atr.Name == "transform")
					{
						transform = atr.Value.ToString();
						transformMatrix = parseTransformAttribs(transform);
					}
            }
			Vector2 rotpos = pos;
			float rotAngle = 0;
			
			//Affine transforms and angles
			if(transformMatrix!=null)
			{
				rotpos = pointApplyAffineTransform(pos, transformMatrix);	
				
				// For rotate(θ) the matrix holds a=cos θ and c=-sin θ, so this recovers θ; for
				// example, rotate(30) gives atan2(0.5, 0.866), which is 30 degrees in radians. The
				// body gets -θ because Y is flipped.
				rotAngle = (float)Math.Atan2(-transformMatrix[2], transformMatrix[0]);
			}
			
			// Convert position to physical world space
			Vector2 p = convertToBox2dLocal(rotpos);
			
			//Create physics object and then a node with texture
			
			Vector2 size = new Vector2(rectW/10f, rectH/10f);

			
			// Creating physics body
			
			PhysicsShape geometry = new PhysicsShape(new Vector2[]{new Vector2(0, 0), new Vector2(size.X, 0), new Vector2(size.X, size.Y), new Vector2(0, size.Y)}, 4);
			// Vertices run from (0,0) to the size, so the transformed x, y corner becomes the body
			// origin; a 200 by 50 rect becomes a 20 by 5 polygon. The shape is added before the
			// body is made, so _shapeIndex - 1 below names it.
			_physicNode.addShape(geometry);
			
			PhysicsBody objectBody = new PhysicsBody(geometry , 10)
			{
				Position = p,
				shapeIndex = _physicNode._shapeIndex -1,
				Rotation = -rotAngle
			};

            return objectBody;
        }
		
		private string parseGameAttributes(IEnumerable<XAttribute> atributes)
        {
			
			foreach (XAttribute atr in atributes)
            {
				if(atr.Name == "game_data")
				{
					// The first game_data attribute wins; the result is null when there is none.
					return atr.Value;
				}
			}
			
			return null;
		}
		
		private string parseGameDataLine(string attribs, string type)
		{
			string retString = null;
			// Entries are split on commas, and the value is the text after the first '=' of the
			// first matching entry. For example, object=star,objectParams=object_id:5;speed:2
			// gives star and object_id:5;speed:2. Text after a second '=' is dropped, and no match
			// returns null.
			string[] splittedData = attribs.Split(new char[]{','});
			
			foreach(string _splittedData in splittedData)
			{
				if(_splittedData.Contains("object=") && type == "object")
				{
					string[] splittedData2 = _splittedData.Split(new char[]{'='}); 
					retString = splittedData2[1].ToString();
					
					return retString;
				}
				
				if(_splittedData.Contains("objectParams=") && type == "objectParams")
				{
					string[] splittedData2 = _splittedData.Split(new char[]{'='}); 
					retString = splittedData2[1].ToString();
					
					return retString;
				}
				
			}
			
			
			
			return retString;
		}
		
		private Dictionary<string, string> setObjectParamsDict(string objectparams)
		{
			Dictionary<string, string> tempDict = new Dictionary<string,string>();
			
			// Entries are split on ';' and each entry on ':', so object_id:5;speed:2 maps
			// object_id to 5 and speed to 2. An entry without ':' throws IndexOutOfRangeException,
			// and a repeated key makes Add throw ArgumentException.
			string[] Params = objectparams.Split(new char[]{';'});
			
			for(int i=0; i < Params.Count(); i++)
			{
				string[] _params = Params[i].Split(new char[]{':'});
				tempDict.Add(_params[0], _params[1]);
			}

			return tempDict;
		}
		
        private PhysicsBody parseElipse(IEnumerable<XAttribute> atributes)
        {
			Vector2 c = new Vector2(0,0);
			Vector2 r = new Vector2(0,0);
			
			string transform;
			
			// Without a transform attribute this stays the identity.
			float[] transformMatrix = new float[] { 1, 0, 0, 1, 0, 0 };
			
			foreach (XAttribute atr in atributes)
            {
				// LocalName matches cx, cy, rx and ry in any namespace, while transform is
				// compared with no namespace.
				if(atr.Name.LocalName == "cx")
				{
					float.TryParse(atr.Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out c.X);
				}
				if(atr.Name.LocalName == "cy")
				{
					float.TryParse(atr.Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out c.Y);
				}
				if(atr.Name.LocalName == "rx")
				{
					float.TryParse(atr.Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out r.X);
				}
				if(atr.Name.LocalName == "ry")
				{
					float.TryParse(atr.Value, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out r.Y);
				}
				
				if(atr.Name == "transform")
				{
					transform = atr.Value.ToString();
					transformMatrix = parseTransformAttribs(transform);
				}
			}
			
			// Apply transformation first
			Vector2 rotc = pointApplyAffineTransform(c, transformMatrix);
			
			// Affine transforms don't account for shape radii
			Vector2 rotr = new Vector2(transformMatrix[0], transformMatrix[3]);
			
			// Convert center to physical space so rotations about it do not revolve
			Vector2 center = convertToBox2dLocal(rotc);
			
			/*
			 * The radius is corrected for pre-existing transforms using a less-than-perfect matrix 
			 * multiplication. Ideally radii should be roughly equal, but if not, a better method 
			 * is needed. More likely, this should be applied to the base point before the pre-transform.
			 * 
			 * NOTE: This is more of a polygon approximation for just circles. Needs a correct 
			 * r.x and r.y scaling right now
			 */
			float rad = (r.X * rotr.X + r.Y * rotr.Y) / 2 / 7f; // divide by 2 for radius, not diameter
			// rad averages the two radii scaled by the matrix diagonal and then divides by 7; for
			// example, rx = ry = 14 with no transform gives (14 + 14) / 2 / 7 = 2.
			Vector2 rad2 = new Vector2(rad, rad) ;
			
			
			PhysicsShape geometry = new PhysicsShape(rad2.X);
			_physicNode.addShape(geometry);
			
			
							
			// The body starts awake, with both sleep flags and both sleep counters cleared.
			PhysicsBody objectBody = new PhysicsBody(geometry , 10)
			{
				Position = center,
				shapeIndex = _physicNode._shapeIndex -1,
				Sleep = false,
				sleep = false,
				SleepCount = 0,
				sleepCount = 0
			};

            return objectBody;
        }
		
		
		private float[] parseTransformAttribs(string atribs)
		{
			float[] transform_matrix = new float[] { 1, 0, 0, 1, 0, 0 };
			// matrix(a,b,c,d,e,f), translate(x[,y]), scale(x[,y]) and rotate(angle[,cx,cy]) are
			// understood; any other transform leaves the identity.
			string[]  Tdata =  atribs.Split(new char[]{'(',',',' ', ')'}, StringSplitOptions.RemoveEmptyEntries) ;
			// For matrix(a,b,c,d,e,f), token 0 is the word matrix, so token j fills slot j-1.
			if(atribs.StartsWith("matrix"))
			{
				int j=0;
				foreach (string v in Tdata)
				{
					if(j>0)
					{
						if(v!="")
						{
							// Empty tokens are dropped by the split, so commas followed by
							// spaces keep every value in its slot.
							float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out transform_matrix[j-1]);
						}
					}
					j++;
				}
				
			}
			else
			{
				// Up to three numbers are read after the name; any that are unparsed or absent
				// stay 0.
				float[] v = new float[3];
				for (int k = 1; k < Tdata.Length && k <= 3; k++)
					float.TryParse(Tdata[k], NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out v[k-1]);
				if(atribs.StartsWith("translate"))
				{
					// translate(5) leaves y at 0, while translate(5,7) gives e=5 and f=7.
					transform_matrix[4] = v[0];
					transform_matrix[5] = v[1];
				}
				else if(atribs.StartsWith("scale"))
				{
					transform_matrix[0] = v[0];
					// scale(2) has only two tokens, so both axes get 2.
					transform_matrix[3] = Tdata.Length > 2 ? v[1] : v[0];
				}
				else if(atribs.StartsWith("rotate"))
				{
					// A turn about (cx, cy): x' = cx + cos*(x-cx) - sin*(y-cy), and so on.
					float cos = (float)Math.Cos(v[0] * Math.PI / 180), sin = (float)Math.Sin(v[0] * Math.PI / 180);
					transform_matrix = new float[] { cos, sin, -sin, cos, v[1] - cos * v[1] + sin * v[2], v[2] - sin * v[1] - cos * v[2] };
				}
			}
			return transform_matrix;
		}

		private Vector2 pointApplyAffineTransform(Vector2 point, float[] matrix)
		{
			// SVG matrix order is [a b c d e f], with x' = a x + c y + e and y' = b x + d y + f;
			// for example, translate(5,7) moves (1,1) to (6,8).
			Vector2 resultPoint = new Vector2((float)(matrix[0] * point.X + matrix[2] * point.Y + matrix[4]),
				                            (float)(matrix[1] * point.X + matrix[3] * point.Y + matrix[5]));
						
			return resultPoint; 
		}
		
		//Converting from svg coordinates to physics world coords.
		private Vector2 convertToBox2dLocal(Vector2 point)
		{
			// Divides by 10 pixels per unit and flips Y against the current viewport height, so
			// the director's GL context must exist while parsing; with height 500, (100, 100)
			// becomes (10, 40).
			Vector2 p = new Vector2(point.X/10f,
					(Sce.PlayStation.HighLevel.GameEngine2D.Director.Instance.GL.Context.GetViewport().Height - point.Y)/10f);
			return p;
		}
    }
}
