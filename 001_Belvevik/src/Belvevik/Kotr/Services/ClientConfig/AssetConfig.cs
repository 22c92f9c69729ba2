/*
 * Describes one drawable asset of an upgrade: its type, layer, names, placement rectangle, depth,
 * outline vertices and optional animation clips. FromJson builds an instance from a JSON node,
 * fills in defaults for the optional fields, and passes everything to the constructor. After that,
 * outside callers can only read the values, except ShowInPopup, which is a public field.
 */
#define DEBUG
using System.Collections;
using UnityEngine;
namespace Belvevik.Kotr.Services.ClientConfig
{
	public class AssetConfig
	{
		protected string _assetType;				//type
		protected string _assetName;				//asset_name
		
		/// <summary>
		/// Outline points in the same coordinate space as the top-left rectangle. FromJson either
		/// reads them from the JSON or derives them from the rectangle.
		/// </summary>
		protected Vector2[] _vertices2D;		//vertices
		
		protected int _topLeftX;				//top_left_x
		protected int _topLeftY;				//top_left_y
		protected int _width;					//width
		protected int _height;					//height
		/// <summary>
		/// Frame rate and frame offset for the clips; both stay 0 when the JSON has no clips.
		/// </summary>
		protected int _fps;
		protected int _frameOffset;
		protected double _zPos;					//z_pos
		/// <summary>
		/// Defaults to true, but the constructor always overwrites it with the value passed in.
		/// </summary>
		public bool ShowInPopup = true;

		public AssetConfig(string type, string layerName, string assetName, string upgradeName, string meshName, Vector2[] vertices2D, int topLeftX, int topLeftY, int width, int height, double zPos, ClipConfig[] clips, int fps, int frameOffset, bool showInPopup)
		{
			this._vertices2D = vertices2D;
			this._assetType = type;
			this.LayerName = layerName;
			this._assetName = assetName;
			this.UpgradeName = upgradeName;
			this.MeshName = meshName;
			this._topLeftX = topLeftX;
			this._topLeftY = topLeftY;
			this._width = width;
			this._height = height;
			this._zPos = zPos;
			this.Clips = clips;
			this._fps = fps;
			this._frameOffset = frameOffset;
			this.ShowInPopup = showInPopup;
		}

		public string AssetType
		{
			get { return this._assetType; }
		}
		
		public string LayerName { get; protected set; }
		
		public string AssetName
		{
			get { return this._assetName; }
		}
		
		public string MeshName { get; protected set; }
		
		public string UpgradeName { get; protected set; }

		public Vector2[] Vertices2D
		{
			get { return _vertices2D; }
		}

		public int TopLeftX
		{
			get { return _topLeftX; }
		}

		public int TopLeftY
		{
			get { return _topLeftY; }
		}

		public int Width
		{
			get { return _width; }
		}

		public int Height
		{
			get { return _height; }
		}

		public int FPS
		{
			get { return _fps; }
		}

		public int FrameOffset
		{
			get { return _frameOffset; }
		}

		public double ZPos
		{
			get { return _zPos; }
		}
		public ClipConfig[] Clips { get; protected set; }

		/// <summary>
		/// parentUpgrade is not read from the JSON; it is the owning upgrade's name and ends up in
		/// UpgradeName. type, asset_name and mesh_name are checked for null, and the rectangle and
		/// z_pos fields are checked for presence, through Utilities.Assert.
		/// </summary>
		public static AssetConfig FromJson(JsonNode json, string parentUpgrade)
		{
			string assetType = json.GetField("type").str;
			Belvevik.Shared.Utility.Utilities.Assert(assetType != null);

			string assetName = string.Empty;
			string assetLayer = string.Empty;
			// An empty clip array rather than null, so Clips is never null for an asset without
			// animation.
			ClipConfig[] cStuff = new ClipConfig[0];

			assetLayer = json.GetField("layer_name").str;
			Belvevik.Shared.Utility.Utilities.Assert(assetName != null);

			assetName = json.GetField("asset_name").str;
			Belvevik.Shared.Utility.Utilities.Assert(assetName != null);

			int fps = 0;
			int frameOffset = 0;
			if(json.HasField("clips"))
			{
				ArrayList clips = json.GetField("clips").list;
				cStuff = new ClipConfig[clips.Count];
				int i = 0;
				foreach(JsonNode node in clips)
				{
					cStuff[i] = ClipConfig.FromJson(node);
					i++;
				}

				// fps and frame_offset are read only inside the clips branch, so they are needed
				// only when clips exist.
				fps = json.GetField("fps").i;
				frameOffset = json.GetField("frame_offset").i;
			}

			string meshName = json.GetField("mesh_name").str;
			Belvevik.Shared.Utility.Utilities.Assert(meshName != null);

			Belvevik.Shared.Utility.Utilities.Assert(json.HasField("top_left_x"));
			// Numeric fields are read as n and truncated by the int cast, so 12.9 becomes 12.
			int tlx = (int)json.GetField("top_left_x").n;
			Belvevik.Shared.Utility.Utilities.Assert(json.HasField("top_left_y"));
			int tly = (int)json.GetField("top_left_y").n;
			Belvevik.Shared.Utility.Utilities.Assert(json.HasField("width"));
			int width = (int)json.GetField("width").n;
			Belvevik.Shared.Utility.Utilities.Assert(json.HasField("height"));
			int height = (int)json.GetField("height").n;
			Belvevik.Shared.Utility.Utilities.Assert(json.HasField("z_pos"));
			double zPos = json.GetField("z_pos").n;

			Vector2[] verts;
			if(json.HasField("vertices"))
			{
				ArrayList vertices = json.GetField("vertices").list;
				verts = new Vector2[vertices.Count];
				int count = 0;
				foreach(JsonNode vert in vertices)
				{
					// Each vertex is a two-element [x, y] array. Vector2 is a struct, so writing
					// .x and .y on the array element updates it in place.
					verts[count].x = (float)((JsonNode)vert.list[0]).n;
					verts[count].y = (float)((JsonNode)vert.list[1]).n;
					count ++;
				}
			}
			else
			{
				// Without vertices, the outline is the rectangle's four corners in order: top_left
				// (10, 20), width 100 and height 50 give (10,20), (110,20), (110,70), (10,70).
				verts = new Vector2[4];
				verts[0] = new Vector2(tlx, tly);
				verts[1] = new Vector2(tlx+width, tly);
				verts[2] = new Vector2(tlx+width, tly+height);
				verts[3] = new Vector2(tlx, tly+height);
			}

			// show_in_popup is optional and defaults to true.
			bool showInPopup = true;
			if(json.HasField("show_in_popup"))
			{
				showInPopup = json.GetField("show_in_popup").b;
			}
			AssetConfig result = new AssetConfig(assetType, assetLayer, assetName, parentUpgrade, meshName, verts, tlx, tly, width, height, zPos, cStuff, fps, frameOffset, showInPopup);
			
			return result;
		}
	}
}
