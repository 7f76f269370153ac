using System.Collections.Generic;
using System.Drawing;

namespace Leveleditor
{
	/// <summary>
	/// Constants, shared state and record types of the editor.
	/// </summary>
	public class Declarations
	{
		// toolbox pages
		public const int TerrainPageIndex = 0;
		public const int BuildingsPageIndex = 1;
		public const int UnitPageIndex = 2;

		// layers for copying and deleting; the combined values are the sums of their parts
		public const int GroundLayer = 1;
		public const int BuildingLayer = 2;
		public const int GroundBuildingsLayer = 3;
		public const int UnitsLayer = 4;
		public const int GroundUnitsLayer = 5;
		public const int BuildingsUnitsLayer = 6;
		public const int AllLayers = 7;

		public const int MapTileSize = 64;

		// indices of the lookup table, fixed by the order of the data tables
		public const int UrbanIndex = 4;
		public const int WaldIndex = 19;
		public const int SeeIndex = 20;
		public const int RandIndex = 25;
		public const int LastTerrainIndex = 25;
		public const int HQId = 32;

		// defaults of a new map
		public const int DefaultMapSizeX = 16;
		public const int DefaultMapSizeY = 16;
		public const int DefaultMaxUnitsPerPlayer = 20;
		public const int DefaultMoney = 5000;

		public const string MapExt = ".xml";
		public const string dataPath = "data/";
		public const string texturePath = "textures/";
		public const string mapPath = "maps/";
		public const string helpFile = "help/index.html";

		// base production handed to new bases or all bases
		public static List<string> productList = new List<string>();
		public static bool applyNewBases = false;
		public static bool applyAllBases = false;

		public class TileLookup
		{
			public string id;
			public string type;
			public string category;
			public string tooltip;
			public string templateTexture;
			public string mapTexture;
			public int owner;
		}

		public class LocaleInfo
		{
			public string id;
			public string textDe;
			public string textEn;
		}

		public class MapInfo
		{
			public string mapName = "";
			public int moneyPlayer1;
			public int moneyPlayer2;
			public int maxUnitsPerPlayer;
			public int numUnitsPlayer1;
			public int numUnitsPlayer2;
			public int sizeX;
			public int sizeY;
			public int terrain;
			public bool hasHQ1;
			public bool hasHQ2;
		}

		public class Preferences
		{
			public string projPath = "";
			public Color selectedTile = Color.Red;
			public Color unselectedTile = Color.DimGray;
			public Color toolboxHighlightColor = Color.Yellow;
			public Color rubberbandColor = Color.Blue;
			public bool drawDebugNumbers = false;
		}
	}
}
