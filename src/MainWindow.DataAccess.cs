/*
 * Holds the map editor's data side: placement rules and per-player counts drawn from the map,
 * saving and loading maps as XML, reading and writing user preferences, finding the project folder
 * in the registry, and starting drags on the map. All of it works on state shared across the form:
 * mapTiles (one entry per field, with a lookup index per layer), lookupTable (rows giving type,
 * owner, id and tooltip), mapInfo, the per-player unit tile lists and preferences. A saved map is
 * an XML document with a header, player data, copies of the source data tables and a Map element
 * whose attributes pack every field into dash-separated strings. On loading, Data_Tables must come
 * before Map, because decoding the Map element looks up ids in lookupTable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

namespace Leveleditor
{
	public partial class MainWindow : Form
	{
		#region Map info
		/// <summary>
		/// Fills two parallel lists with one entry per non-HQ building, in field order. Each label
		/// reads "type (Feld i)", for example "City (Feld 12)", and the matching bool is that
		/// field's must-capture flag. Both lists are cleared first, so entry k in one always
		/// matches entry k in the other.
		/// </summary>
		private void FindAllBuildings(ref List<string> allBuildings, ref List<bool> checkedState)
		{
			int indexLookup;
			string building = "";
			allBuildings.Clear();
			checkedState.Clear();
			for (int i = 0; i < mapTiles.Count; i++) {
				indexLookup = mapTiles[i].GetIndexLookupTable(Declarations.BuildingsPageIndex);
				// Headquarters are left out of the list, and -1 marks a field with no building.
				if (indexLookup != -1 && lookupTable[indexLookup].type != "Headquarters") {
					building = lookupTable[indexLookup].type;
					building += " (Feld " + System.Convert.ToString(i) + ")";
					allBuildings.Add(building);
					checkedState.Add(mapTiles[i].GetMustCaptureFlag());
				}
			}
		}

		/// <summary>
		/// Searches the unit page of the toolbox for the entry whose lookup index equals tileId and
		/// returns that entry's Enabled state.
		/// </summary>
		private bool CanCreateNewUnit(int tileId)
		{
			for (int i = 0; i < toolboxTiles[Declarations.UnitPageIndex].Count; i++) {
				if (toolboxTiles[Declarations.UnitPageIndex][i].GetIndexLookupTable() == tileId)
					return toolboxTiles[Declarations.UnitPageIndex][i].Enabled;
			}
			// Returns false when tileId is not on the unit page at all.
			return false;
		}

		/// <summary>
		/// Searches only the toolbox page that is currently open (pageIndex). When tileId is there,
		/// the terrain rules decide, using the terrain of the field under the mouse. If tileId is
		/// not on that page, the answer is false.
		/// </summary>
		private bool CanCreateTileHere(int tileId, int tileUnderMouse)
		{
			for (int i = 0; i < toolboxTiles[pageIndex].Count; i++) {
				if (toolboxTiles[pageIndex][i].GetIndexLookupTable() == tileId)
					return UnitOnTerrainAllowed(toolboxTiles[pageIndex][i].GetIndexLookupTable(),
					                            mapTiles[tileUnderMouse].GetIndexLookupTable(Declarations.TerrainPageIndex));
			}
			return false;
		}

		/// <summary>
		/// Decides by terrain type: Urban, Road, Woods and any type not named here allow every
		/// unit; Gravel and River keep out the listed ground vehicles; Lake takes only helicopters;
		/// MapBorder takes nothing.
		/// </summary>
		private bool UnitOnTerrainAllowed(int unitLookupIndex, int terrainIndex)
		{
			switch (lookupTable[terrainIndex].type) {
				// break drops through to the final return true.
				case "Urban":
				case "Road":
				case "Woods":
					break;
				// Any unit type not in the inner list, for example "Soldier", is allowed on Gravel
				// or River.
				case "Gravel":
				case "River":
					switch (lookupTable[unitLookupIndex].type) {
						case "Scout":
						case "Tank":
						case "Super tank":
						case "Troop carrier":
						case "Flak":
						case "Cannon":
						case "Rocket launcher":
							return false;
						default:
							return true;
					}
				// Only the two helicopter types may stand on a Lake field.
				case "Lake":
					return lookupTable[unitLookupIndex].type == "Combat helicopter"
						|| lookupTable[unitLookupIndex].type == "Cargo helicopter";
				case "MapBorder":
					return false;
			}
			return true;
		}

		/// <summary>
		/// Uses the same terrain and unit rules as UnitOnTerrainAllowed, but first returns false
		/// when the field has no terrain.
		/// </summary>
		private bool CanChangeTerrain(int unitLookupIndex, int terrainLookupIndex)
		{
			// -1 is the lookup value for an empty layer and would not index lookupTable.
			if (terrainLookupIndex == -1)
				return false;

			switch (lookupTable[terrainLookupIndex].type) {
				case "Urban":
				case "Road":
				case "Woods":
					break;
				case "Gravel":
				case "River":
					switch (lookupTable[unitLookupIndex].type) {
						case "Scout":
						case "Tank":
						case "Super tank":
						case "Troop carrier":
						case "Flak":
						case "Cannon":
						case "Rocket launcher":
							return false;
						default:
							return true;
					}
				case "Lake":
					return lookupTable[unitLookupIndex].type == "Combat helicopter"
						|| lookupTable[unitLookupIndex].type == "Cargo helicopter";
				case "MapBorder":
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns counts as strings: slot 0 holds cities, slot 1 bases, slot 2 the HQ (0 or 1) and
		/// slot 4 their sum. For example, 3 cities, 1 base and an HQ give "3", "1", "1" and total
		/// "5". Any owner other than 1 is counted as player 2.
		/// </summary>
		private string[] BuildingInfo(int owner)
		{
			string[] info = new string[5];
			int total = 0;
			int count;
			if (owner == 1) {
				count = GetNumberInMap(1, "City", Declarations.BuildingsPageIndex);
				total = count;
				info[0] = count.ToString();
				count = GetNumberInMap(1, "Base", Declarations.BuildingsPageIndex);
				total += count;
				info[1] = count.ToString();
				// The HQ count comes from the mapInfo flag, not from a scan of the map.
				count = mapInfo.hasHQ1 ? 1 : 0;
				total += count;
				info[2] = count.ToString();
				info[4] = total.ToString();
			}
			else {
				count = GetNumberInMap(2, "City", Declarations.BuildingsPageIndex);
				total = count;
				info[0] = count.ToString();
				count = GetNumberInMap(2, "Base", Declarations.BuildingsPageIndex);
				total += count;
				info[1] = count.ToString();
				count = mapInfo.hasHQ2 ? 1 : 0;
				total += count;
				info[2] = count.ToString();
				info[4] = total.ToString();
			}
			return info;
		}

		/// <summary>
		/// Slots 0 to 10 hold the count of each unit type for this owner, in the listed order. Slot
		/// 12 holds the unit total stored in mapInfo.
		/// </summary>
		private string[] UnitInfo(int owner)
		{
			string[] info = new string[13];
			info[0] = GetNumberInMap(owner, "Soldier", Declarations.UnitPageIndex).ToString();
			info[1] = GetNumberInMap(owner, "Bazooka", Declarations.UnitPageIndex).ToString();
			info[2] = GetNumberInMap(owner, "Scout", Declarations.UnitPageIndex).ToString();
			info[3] = GetNumberInMap(owner, "Troop carrier", Declarations.UnitPageIndex).ToString();
			info[4] = GetNumberInMap(owner, "Tank", Declarations.UnitPageIndex).ToString();
			info[5] = GetNumberInMap(owner, "Super tank", Declarations.UnitPageIndex).ToString();
			info[6] = GetNumberInMap(owner, "Combat helicopter", Declarations.UnitPageIndex).ToString();
			info[7] = GetNumberInMap(owner, "Cargo helicopter", Declarations.UnitPageIndex).ToString();
			info[8] = GetNumberInMap(owner, "Flak", Declarations.UnitPageIndex).ToString();
			info[9] = GetNumberInMap(owner, "Cannon", Declarations.UnitPageIndex).ToString();
			info[10] = GetNumberInMap(owner, "Rocket launcher", Declarations.UnitPageIndex).ToString();
			// Any owner other than 1 reads player 2's total.
			if (owner == 1)
				info[12] = mapInfo.numUnitsPlayer1.ToString();
			else
				info[12] = mapInfo.numUnitsPlayer2.ToString();
			return info;
		}

		/// <summary>
		/// Counts fields on the given layer whose entry has the given owner and type.
		/// </summary>
		private int GetNumberInMap(int owner, string type, int layer)
		{
			int count = 0;
			int indexLookup = -1;
			// For units, the count covers only the tiles recorded in that player's unit list, and
			// ownership is implied by which list is used. Each listed tile is expected to carry a
			// unit, because the index is not checked for -1 here.
			if (layer == Declarations.UnitPageIndex) {
				if (owner == 1) {
					for (int i = 0; i < tilesWithUnitsPlayer1.Count; i++) {
						indexLookup = mapTiles[tilesWithUnitsPlayer1[i]].GetIndexLookupTable(Declarations.UnitPageIndex);
						if (lookupTable[indexLookup].type == type)
							count++;
					}
				}
				else {
					for (int i = 0; i < tilesWithUnitsPlayer2.Count; i++) {
						indexLookup = mapTiles[tilesWithUnitsPlayer2[i]].GetIndexLookupTable(Declarations.UnitPageIndex);
						if (lookupTable[indexLookup].type == type)
							count++;
					}
				}
			}
			else {
				// Other layers scan every field and match both owner and type against the lookup
				// row.
				for (int i = 0; i < mapTiles.Count; i++) {
					indexLookup = mapTiles[i].GetIndexLookupTable(layer);
					if (indexLookup != -1 && lookupTable[indexLookup].owner == owner && lookupTable[indexLookup].type == type)
						count++;
				}
			}
			return count;
		}
		#endregion

		#region Datenzugriff
		/// <summary>
		/// Returns false only when the output file cannot be created. Once created, the file is
		/// always written completely and true is returned, even when validation fails.
		/// </summary>
		private bool WriteMapToFile(string saveAsName, bool validate)
		{
			// Methode liest ausgewählte Speicherpfad aus saveAsName und Start erstmal mit
			// dem Speichervorgang (war ziemlich analog zu den Einlese-Methoden). Zunächst
			// versuche ich die Datei anzulegen. Klappte das, beginne ich den Header zu
			// schreiben. Wichtig ist die Angabe korrekter Versionsinformationen, sonst
			// könnte die Assemblersteuerung der Karten Schwierigkeiten haben. Danach erst
			// schreibe ich die Terraintypen, die Gebäude und die Einheiten mittels eines
			// Unterprogrammes in die Datei.

			// set writer settings
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.Encoding = Encoding.UTF8;
			settings.IndentChars = "    ";

			// writing map info
			XmlWriter writer = null;
			try {
				// Drops everything from the first dot after the last path separator, then appends
				// MapExt. For example, "maps\a.b.xml" becomes "maps\a" plus the extension, while a
				// dot in a folder name is kept.
				int nameStart = saveAsName.LastIndexOfAny(new char[] { '\\', '/' }) + 1;
				if (saveAsName.IndexOf(".", nameStart) != -1) {
					saveAsName = saveAsName.Remove(saveAsName.IndexOf(".", nameStart));
				}
				writer = XmlWriter.Create(saveAsName + Declarations.MapExt, settings);
			} catch (Exception e) {
				// A file that cannot be created is reported only on the console.
				Console.WriteLine("Fehler beim Speichern: " + e.Message);
				return false;
			}

			writer.WriteStartElement("MapProtocol");
			writer.WriteAttributeString("version", "01");

			//writing player info
			writer.WriteStartElement("List_of_players");
			writer.WriteStartElement("Player");
			// Format "playerNo-money-maxUnits". For example, money 500 and max 20 give
			// "01-500-20". ReadPlayerElement takes the money back from field 1.
			string metaData = "01-";
			metaData += System.Convert.ToString(mapInfo.moneyPlayer1) + "-";
			metaData += System.Convert.ToString(mapInfo.maxUnitsPerPlayer);
			writer.WriteAttributeString("data", metaData);
			writer.WriteEndElement();           
			writer.WriteStartElement("Player");
			metaData = "02-";
			metaData += System.Convert.ToString(mapInfo.moneyPlayer2) + "-";
			metaData += System.Convert.ToString(mapInfo.maxUnitsPerPlayer);
			writer.WriteAttributeString("data", metaData);    
			writer.WriteEndElement();
			writer.WriteEndElement();

			// writing lookup tables
			writer.WriteStartElement("Data_Tables");
			// Copies of the terrain, building and unit source tables are written in this order as
			// TableTerrain, TableBuildings and TableUnit.
			WriteTableContent("Terrain", ref writer);
			WriteTableContent("Buildings", ref writer); 
			WriteTableContent("Unit", ref writer);
			writer.WriteEndElement();

			// writing the map itself
			writer.WriteStartElement("Map");
			// All map content goes into attributes of this one element, so every attribute must be
			// written before WriteEndElement closes it.
			writer.WriteAttributeString("MapDescription", mapInfo.mapName);
			writer.WriteAttributeString("MaxUnitsPerPlayer", mapInfo.maxUnitsPerPlayer.ToString());
			writer.WriteAttributeString("MapSize", System.Convert.ToString(mapInfo.sizeX) 
										+ " " 
										+ System.Convert.ToString(mapInfo.sizeY));
			writer.WriteAttributeString("DefaultTerrain", System.Convert.ToString(mapInfo.terrain));
			writer.WriteAttributeString("HasHQ1", mapInfo.hasHQ1.ToString().ToLower());
			writer.WriteAttributeString("HasHQ2", mapInfo.hasHQ2.ToString().ToLower());

			// validation
			FwMessageBox messageBox;
			// The validated attribute is written only when validation was asked for. A failed
			// check shows a message but does not stop the save.
			if (validate) {
				validate = ValidateWrittenFile();
				writer.WriteAttributeString("validated", validate.ToString().ToLower());
				if (!validate) {
					messageBox = new FwMessageBox(nLocale("Validating failed"), nLocale("Info"));
					messageBox.Show();
				}

			}

			string captureBuildings = "";
			// A map without tiles, or one saved under the default new-map path, gets generated
			// default fields instead of the real tile data.
			if (mapTiles != null && saveAsName != GetUserDataPath() + Declarations.mapPath + "newMap") {
				string tile = "";
				for (int i = 0; i < mapTiles.Count; i++) {
					// Each helper returns a self-contained dash-terminated entry, so the entries
					// can simply be joined.
					tile += WriteMapTile(ref writer, i);
				}
				writer.WriteAttributeString("Tile", tile);

				string building = "";
				for (int i = 0; i < mapTiles.Count; i++) {
					// The building pass also collects the must-capture field indices into
					// captureBuildings.
					building += WriteBuildingTile(ref writer, i, ref captureBuildings);
				}
				writer.WriteAttributeString("Building", building);
				writer.WriteAttributeString("CaptureBuildings", captureBuildings);

				string unit = "";
				for (int i = 0; i < mapTiles.Count; i++) {
					unit += WriteUnitTile(ref writer, i);
				}
				writer.WriteAttributeString("Unit", unit);

				string basis = "";
				for (int i = 0; i < mapTiles.Count; i++) {
					// WriteBasisInfo clears basis data from every field whose building is not a
					// Base, so saving changes mapTiles.
					basis += WriteBasisInfo(ref writer, i);
				}
				writer.WriteAttributeString("Basis", basis);
			}
			else {
				string tile = "";
				// Every field gets the default terrain letter plus direction "A". For example, a
				// 3x2 map with terrain 0 gives "AA-" six times.
				for (int i = 0; i < mapInfo.sizeX * mapInfo.sizeY; i++) {
					string tileInfo = "";
					int terrainType = mapInfo.terrain;
					if (terrainType == 0)
						tileInfo += "A";
					else if (terrainType == Declarations.UrbanIndex)
						tileInfo += "E";
					else if (terrainType == Declarations.WaldIndex)
						tileInfo += "T";
					else if (terrainType == Declarations.SeeIndex)
						tileInfo += "U";
					tileInfo += "A-";
					tile += tileInfo;
				}
				writer.WriteAttributeString("Tile", tile);
				writer.WriteAttributeString("Building", "");
				writer.WriteAttributeString("Unit", "");
				writer.WriteAttributeString("Basis", "");
			}
			
			writer.WriteEndElement();
			
			// The writer is flushed and closed only on this path. No using block guards it.
			writer.Flush();
			writer.Close();
			return true;
		}


		/// <summary>
		/// A map counts as valid only when both players have an HQ and at least one unit each.
		/// </summary>
		private bool ValidateWrittenFile()
		{
			if (!mapInfo.hasHQ1 
				|| !mapInfo.hasHQ2
				|| mapInfo.numUnitsPlayer1 < 1
				|| mapInfo.numUnitsPlayer2 < 1)
				return false;

			return true;
		}


		/// <summary>
		/// Reads the matching source table from the project data folder, then writes it row by row.
		/// Each row becomes a Row element whose Value attribute joins the row's cells with "-".
		/// </summary>
		private void WriteTableContent(string id, ref XmlWriter writer)
		{
			// Hier müssen zunächst die entsprechenden Daten aus den Dateien
			// buildings.xml, terrain.xml und units.xml ausgelesen werden. Ich
			// entschied mich diese Daten tabellenartig im Speicher zu halten.
			string filename = "";
			switch (id) {
				case "Terrain": filename = preferences.projPath + Declarations.dataPath + "terrain.xml"; break;
				case "Buildings": filename = preferences.projPath + Declarations.dataPath + "buildings.xml"; break;
				case "Unit": filename = preferences.projPath + Declarations.dataPath + "units.xml"; break;
			}
			
			int nColumns = -1;
			// Skips forward to the first Table element, because ReadDataTable expects the reader
			// to stand on it.
			XmlTextReader reader = new XmlTextReader(filename);
			reader.XmlResolver = null;
			while (reader.Read()) {
				if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == "Table") {
					break;
				}
			}
			// The table is returned as one flat list, with nColumns taken from the first row.
			List<string> data = ReadDataTable(ref reader, out nColumns, false, "Table");
			reader.Close();

			writer.WriteStartElement("Table" + id);

			string content = "";
			int row = 0, nextRow = 1, i;
			// Cuts the flat list into rows of nColumns cells. With 3 columns and cells a to f, the
			// first pass covers i=0..2 and writes "a-b-c"; the next pass covers i=3..5 and writes
			// "d-e-f".
			while (row < data.Count) {
				writer.WriteStartElement("Row");
				for (i = row; i < nextRow * nColumns; i++) {
					if (i > row)
						content += "-";
					content += data[i];
				}
				writer.WriteAttributeString("Value", content);
				writer.WriteEndElement();
				content = "";
				row = i;
				nextRow++;
			}
			writer.WriteEndElement();
		}

		/// <summary>
		/// Encodes a field's terrain as its lookup id followed by a direction letter and a dash.
		/// For example, id "3" facing Up gives "3B-".
		/// </summary>
		private string WriteMapTile(ref XmlWriter writer, int index)
		{
			// Hier bestimme ich den Terraintype und die Richtung und schreibe diese
			// Werte in die Datei.
			string tileType = "";
			int indexLookup = mapTiles[index].GetIndexLookupTable(Declarations.TerrainPageIndex);
			tileType += lookupTable[indexLookup].id;
			string direction = "A-"; // always left
			switch (mapTiles[index].GetDirection()) {
				case MapTile.Direction.Up: direction = "B-"; break;
				case MapTile.Direction.Right: direction = "C-"; break;
				case MapTile.Direction.Down: direction = "D-"; break;
			}

			tileType += direction;

			return tileType;
		}

		/// <summary>
		/// Encodes a building as field index, building id and owner digit (1, 2, or 0 for any other
		/// owner), ending with a dash. For example, field 45 holding id "C" of player 1 gives
		/// "45C1-". A field without a building gives "".
		/// </summary>
		private string WriteBuildingTile(ref XmlWriter writer, int index, ref string captureBuildings)
		{
			// Hier bestimme ich die Datei auf ein eventuell vorhandenes Gebäude in einem
			// Feld, falls es existiert, wird es in die Datei geschrieben.
			int indexLookup = mapTiles[index].GetIndexLookupTable(Declarations.BuildingsPageIndex);
			if (indexLookup != -1) {
				// Headquarters are always recorded as must-capture, whatever their flag says.
				if (mapTiles[index].GetMustCaptureFlag() || lookupTable[indexLookup].type == "Headquarters")
					captureBuildings += System.Convert.ToString(index) + "-";
				if (lookupTable[indexLookup].owner == 1)
					return System.Convert.ToString(index) + lookupTable[indexLookup].id + "1-";
				else if (lookupTable[indexLookup].owner == 2)
					return  System.Convert.ToString(index) + lookupTable[indexLookup].id + "2-";
				return System.Convert.ToString(index) + lookupTable[indexLookup].id + "0-";
			}
			return "";
		}

		/// <summary>
		/// Uses the same index, id, owner-digit encoding as WriteBuildingTile, applied to the unit
		/// layer.
		/// </summary>
		private string WriteUnitTile(ref XmlWriter writer, int index)
		{
			// Hier bestimme ich die Datei auf eine eventuell vorhandene Einheit
			// in einem Feld, falls sie existiert, wird sie in die Datei geschrieben.
			int indexLookup = mapTiles[index].GetIndexLookupTable(Declarations.UnitPageIndex);
			if (indexLookup != -1) {
				if (lookupTable[indexLookup].owner == 1) return System.Convert.ToString(index) + lookupTable[indexLookup].id + "1-";
				if (lookupTable[indexLookup].owner == 2) return System.Convert.ToString(index) + lookupTable[indexLookup].id + "2-";
				return System.Convert.ToString(index) + lookupTable[indexLookup].id + "0-";
			}
			return "";
		}

		/// <summary>
		/// Writes "index*data-" only for fields whose building is a Base and that hold basis data.
		/// Basis data on any other field is cleared instead.
		/// </summary>
		private string WriteBasisInfo(ref XmlWriter writer, int index)
		{
			List<string> basisData = mapTiles[index].GetBasisData();
			string content = "";
			if (basisData.Count > 0) {
				// Karteninhalt Basis wird nur geschrieben, wenn es die Standardbasis ist!
				bool isBase = false;
				int indexLookup = mapTiles[index].GetIndexLookupTable(Declarations.BuildingsPageIndex);
				if (indexLookup != -1)
					isBase = (lookupTable[indexLookup].type == "Base");
				if (isBase) {
					content += System.Convert.ToString(index);
					content += "*";
					// The pieces are joined with no separator, and ReadMapElement splits them back
					// into single characters. Data therefore comes back unchanged only when each
					// piece is one character long.
					for (int i = 0; i < basisData.Count; i++)
						content += basisData[i];
					content += "-";
				}
				else
					mapTiles[index].ClearBasisData();
			}
			return content;
		}

		/// <summary>
		/// Expects the reader to be positioned on the start element "name", and returns an empty
		/// list otherwise. It collects values until that element's end tag.
		/// </summary>
		private List<string> ReadDataTable(ref XmlTextReader reader, out int colCount, bool fromMapFile, string name)
		{
			// Die Methode ist nur ein Einlessalgorithmus, der die Datei per
			// XMLTextReader einliest und die darin stehenden Informationen extrahiert.
			List<string> data = new List<string>();
			bool isEndOfFirstRow = false;
			colCount = 0;
			// Source data files are always read from a Table element, whatever name was passed.
			if (!fromMapFile) name = "Table";
			if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == name) {
				while (reader.Read()) {
					if (!fromMapFile) {
						if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == "Data") {
							// Read moves from the Data element onto its text node, whose Value is
							// the cell.
							reader.Read();
							data.Add(reader.Value);
						}
					}
					else {
						if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == "Row") {
							// Map-file rows store their content in the Value attribute instead of
							// child elements.
							reader.MoveToAttribute("Value");
							data.Add(reader.Value);  
						}
					}
					// colCount is the number of values collected before the first Row end tag,
					// which is the column count of the first row.
					if (!isEndOfFirstRow && reader.MoveToContent() == XmlNodeType.EndElement && reader.Name == "Row") {
						colCount = data.Count;
						isEndOfFirstRow = true;
					}
					// Reading stops at the end tag of the wrapping element, so later siblings stay
					// unread for the caller.
					if (reader.MoveToContent() == XmlNodeType.EndElement && reader.Name == name)
						break;            
				}
			}   
			return data;
		}

		/// <summary>
		/// Scans the whole document and hands each known top-level element to its reader. Returns
		/// false when the data tables fail to load or when the number of fields does not match the
		/// map size.
		/// </summary>
		public bool ReadMapFromFile(string filename)
		{
			XmlTextReader reader = new XmlTextReader(filename);
			reader.XmlResolver = null;
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
						case "MapProtocol":
							// If the element has no version attribute, the reader stays on the
							// element, and Value is read from there.
							mapVersion = "0.1";
							reader.MoveToAttribute("version");
							mapVersion = reader.Value;
						break;
						case "List_of_players":
							ReadPlayerElement(ref reader);
						break;
						case "Data_Tables":
							// Without lookup tables the map cannot be decoded, so loading stops
							// here.
							if (!FillLookupTable(ref reader)) {
								reader.Close();
								return false;
							}
						break;
						case "Map":
							ReadMapElement(ref reader);
						break;
					}
				}
			}
			reader.Close();

			// The unit totals are rebuilt from the tile lists filled while the Map element was
			// decoded.
			mapInfo.numUnitsPlayer1 = tilesWithUnitsPlayer1.Count;
			mapInfo.numUnitsPlayer2 = tilesWithUnitsPlayer2.Count;

			// For example, a 10x8 map must have produced exactly 80 fields.
			if (mapTiles.Count != mapInfo.sizeX * mapInfo.sizeY)
				return false;

			return true;
		}

		/// <summary>
		/// Rebuilds mapTiles from the attribute strings written by WriteMapToFile. Terrain comes
		/// first and creates the fields; buildings, capture flags, units and basis data then fill
		/// in fields by index.
		/// </summary>
		private void ReadMapElement(ref XmlTextReader reader)
		{           
			// Wenn die Methode erreicht wird, wurden die Daten der Lookup-Tabellen
			// bereits vollständig eingelesen. Diese Methode liest nun die Informationen
			// über den Karteninhalt aus und dekodiert diese.
			mapTiles = new List<MapTile>();
			string terrainId, code;
			List<string> basisData = new List<string>();
			MapTile.Direction dir = MapTile.Direction.Left;
			terrainId = code = "";

			// Einlessen der Basisinformationen (Name der Karte, Anzahl der Einheiten pro Spieler und
			// der Kartengröße)
			reader.MoveToAttribute("MapDescription");
			mapInfo.mapName = reader.Value;
			reader.MoveToAttribute("MaxUnitsPerPlayer");
			mapInfo.maxUnitsPerPlayer = System.Convert.ToInt32(reader.Value);
			reader.MoveToAttribute("MapSize");
			string size = reader.Value;
			// "MapSize" is "x y". The second part keeps its leading space, which Convert.ToInt32
			// accepts. For example, "20 15" gives sizeX 20 and sizeY 15.
			int position = size.IndexOf(" ");
			mapInfo.sizeX = System.Convert.ToInt32(size.Substring(0, position));
			mapInfo.sizeY = System.Convert.ToInt32(size.Substring(position));

			reader.MoveToAttribute("DefaultTerrain");
			mapInfo.terrain = System.Convert.ToInt32(reader.Value);
			reader.MoveToAttribute("HasHQ1");
			// TryParse accepts the lowercase "true" or "false" that is written, and yields false
			// when the text cannot be parsed.
			bool.TryParse(reader.Value, out mapInfo.hasHQ1);
			reader.MoveToAttribute("HasHQ2");
			bool.TryParse(reader.Value, out mapInfo.hasHQ2);

			// Einlessen der Terraininfos je Karteneintrag
			reader.MoveToAttribute("Tile");
			// Each entry is the terrain id followed by one direction letter. The trailing dash
			// leaves an empty last element, which the loop skips. For example, "12B-" gives id
			// "12" facing Up.
			string[] tileInfo = reader.Value.Split('-');
			for(int i = 0; i < tileInfo.Length - 1; i++) {
				terrainId = tileInfo[i].Substring(0, tileInfo[i].Length - 1);
				code = tileInfo[i].Substring(tileInfo[i].Length - 1, 1);
				// dir is declared outside the loop, so an unknown letter reuses the previous
				// field's direction.
				switch (code) {
					case "A": dir = MapTile.Direction.Left; break;
					case "B": dir = MapTile.Direction.Up; break;
					case "C": dir = MapTile.Direction.Right; break;
					case "D": dir = MapTile.Direction.Down; break;
				}

				MapTile mapTile = new MapTile(dir);
				mapTile.SetIndexLookupTable(FindLookupIndexById(terrainId, "Terrain"), Declarations.TerrainPageIndex);
				mapTiles.Add(mapTile);
			}

			// Gebäude
			reader.MoveToAttribute("Building");
			string[] buildingInfo = reader.Value.Split('-');
			for (int i = 0; i < buildingInfo.Length -1; i++) {
				// Building entries take the last two characters as a one-character id and a
				// one-digit owner, and everything before them as the field index. For example,
				// "45C1-" gives field 45, id "C" and owner 1. This split works only with
				// one-character building ids.
				code = buildingInfo[i].Substring(buildingInfo[i].Length - 2, 1);
				int tileIndex = System.Convert.ToInt32(buildingInfo[i].Substring(0, buildingInfo[i].Length - 2));
				int owner = System.Convert.ToInt32(buildingInfo[i].Substring(buildingInfo[i].Length - 1, 1));
				int indexLookup = FindLookupIndexById(code, "Building");
				// A building's row for a given owner sits that many rows after the id's first row.
				// Headquarters rows start with owner 1, so one is subtracted.
				if (lookupTable[indexLookup].type != "Headquarters")
					mapTiles[tileIndex].SetIndexLookupTable(indexLookup + owner, Declarations.BuildingsPageIndex);
				else
					mapTiles[tileIndex].SetIndexLookupTable(indexLookup + owner - 1, Declarations.BuildingsPageIndex);
				// Every building read from the file starts with its must-capture flag cleared;
				// CaptureBuildings below sets it again.
				mapTiles[tileIndex].SetMustCapture(false);
			}
			reader.MoveToAttribute("CaptureBuildings");
			// If the attribute is missing, MoveToAttribute leaves the reader on the element, so
			// the name check prevents reading the wrong value.
			if (reader.Name == "CaptureBuildings") {
				string[] capture = reader.Value.Split('-');
				for (int i = 0; i < capture.Length - 1; i++)
					mapTiles[System.Convert.ToInt32(capture[i])].SetMustCapture(true);
			}
			//Einheiten
			reader.MoveToAttribute("Unit");
			string[] unitInfo = reader.Value.Split('-');
			for (int i = 0; i < unitInfo.Length - 1; i++) {
				// Unit entries are split the same way as buildings, so unit ids must also be one
				// character.
				code = unitInfo[i].Substring(unitInfo[i].Length - 2, 1);
				int tileIndex = System.Convert.ToInt32(unitInfo[i].Substring(0, unitInfo[i].Length - 2));
				int owner = System.Convert.ToInt32(unitInfo[i].Substring(unitInfo[i].Length - 1, 1));
				// Unit rows start with player 1, so owner 1 selects the id's first row.
				int indexLookup = FindLookupIndexById(code, "Unit") + owner - 1;
				mapTiles[tileIndex].SetIndexLookupTable(indexLookup, Declarations.UnitPageIndex);
				// The player list a unit joins is chosen by its localized tooltip text, not by the
				// owner digit.
				if (lookupTable[indexLookup].tooltip.Contains(nLocale("Spieler1")))
					tilesWithUnitsPlayer1.Add(tileIndex);
				else if (lookupTable[indexLookup].tooltip.Contains(nLocale("Spieler2")))
					tilesWithUnitsPlayer2.Add(tileIndex);
			}

			// Basis: Basisinformationen
			reader.MoveToAttribute("Basis");
			// The same name check as above lets files without basis data load.
			if (reader.Name == "Basis") {
				string[] basisInfo = reader.Value.Split('-');
				basisData.Clear();
				for (int i = 0; i < basisInfo.Length - 1; i++) {
					// Each entry is "index*chars". Every character is stored as its own piece, so
					// "17*xyz" adds "x", "y" and "z" to field 17.
					string[] basisEntry = basisInfo[i].Split('*');
					int index = System.Convert.ToInt32(basisEntry[0]);
					for (int j = 0; j < basisEntry[1].Length; j++) {
						mapTiles[index].AddBasisData(basisEntry[1].Substring(j, 1));
					}
				}
			}
		}

		/// <summary>
		/// Expects the reader to be on List_of_players. It reads the first two child Player
		/// elements, and from each one only the money field of "no-money-max".
		/// </summary>
		private void ReadPlayerElement(ref XmlTextReader reader)
		{
			reader.Read();
			string[] data1, data2;
			if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == "Player") {
				reader.MoveToAttribute("data");
				data1 = reader.Value.Split('-');
				// For example, "01-500-20" splits into three parts, and part 1 gives money 500.
				mapInfo.moneyPlayer1 = System.Convert.ToInt32(data1[1]);
			}
			reader.Read();
			if (reader.MoveToContent() == XmlNodeType.Element && reader.Name == "Player") {
				reader.MoveToAttribute("data");
				data2 = reader.Value.Split('-');
				mapInfo.moneyPlayer2 = System.Convert.ToInt32(data2[1]);
			}
		}
		#endregion

		#region Preferences
		/// <summary>
		/// Rewrites the settings file from scratch, creating its folder first when the file is
		/// missing. CreateDirectory does nothing to a folder that already exists.
		/// </summary>
		private void WriteSettingsToFile()
		{
			// preferences.xml wird neugeschrieben! zunächst wird geprüft,
			// ob die Datei existiert, ist dies nicht der Fall, wird das
			// Verzeichnis angelegt.
			if (!File.Exists(userSettingsFilename)
				&& !File.Exists(Path.GetDirectoryName(userSettingsFilename)))
				Directory.CreateDirectory(Path.GetDirectoryName(userSettingsFilename));
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			settings.IndentChars = "    ";
			settings.Encoding = Encoding.UTF8;
			using (XmlWriter writer = XmlWriter.Create(userSettingsFilename, settings)) {
				writer.WriteStartElement("Settings");
				writer.WriteStartElement("Path");
				// An empty project path is left out, so reading it back keeps the current value.
				if (!string.IsNullOrEmpty(preferences.projPath)) {
					writer.WriteStartElement("ProjPath");
					writer.WriteAttributeString("path", preferences.projPath);
					writer.WriteEndElement();
				}
 				writer.WriteStartElement("SelectedTileColor");
				// Colors are stored as signed ARGB integers. For example, opaque red is
				// 0xFFFF0000, stored as -65536, and Color.FromArgb restores it on reading.
				writer.WriteAttributeString("color", System.Convert.ToString(preferences.selectedTile.ToArgb()));
				writer.WriteEndElement();
				writer.WriteStartElement("UnselectedTileColor");
				writer.WriteAttributeString("color", System.Convert.ToString(preferences.unselectedTile.ToArgb()));
				writer.WriteEndElement();
				writer.WriteStartElement("HighlightToolboxColor");
				writer.WriteAttributeString("color", System.Convert.ToString(preferences.toolboxHighlightColor.ToArgb()));				
				writer.WriteEndElement();
				writer.WriteStartElement("RubberbandColor");
				writer.WriteAttributeString("color", System.Convert.ToString(preferences.rubberbandColor.ToArgb()));
				writer.WriteEndElement();
				writer.WriteStartElement("ShowDebugNumbers");
				writer.WriteAttributeString("flag", preferences.drawDebugNumbers.ToString().ToLower());
				writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Applies each known element's attribute to preferences as it is met. Empty values are
		/// skipped, so the existing defaults stay in place.
		/// </summary>
		private void ReadSettingsFromFile()
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			XmlTextReader filereader = new XmlTextReader(userSettingsFilename);
			filereader.XmlResolver = null;
			using (XmlReader reader = XmlReader.Create(filereader, settings)) {
				try {
					while (reader.Read()) {
						if (reader.NodeType == XmlNodeType.Element) {
							switch (reader.Name) {
								case "ProjPath":
									// The attribute loop checks names, so extra or reordered
									// attributes are tolerated.
									while (reader.MoveToNextAttribute()) {
										if (reader.Name == "path" && !string.IsNullOrEmpty(reader.Value))
											preferences.projPath = reader.Value;
									}
								break;
								case "SelectedTileColor":
									while (reader.MoveToNextAttribute()) {
										if (reader.Name == "color" && !string.IsNullOrEmpty(reader.Value))
											preferences.selectedTile = Color.FromArgb(System.Convert.ToInt32(reader.Value));
									}
								break;
								case "UnselectedTileColor":
									while (reader.MoveToNextAttribute()) {
										if (reader.Name == "color" && !string.IsNullOrEmpty(reader.Value))
											preferences.unselectedTile = Color.FromArgb(System.Convert.ToInt32(reader.Value));
									}
								break;
								case "HighlightToolboxColor":
									while (reader.MoveToNextAttribute()) {
										if (reader.Name == "color" && !string.IsNullOrEmpty(reader.Value))
											preferences.toolboxHighlightColor = Color.FromArgb(System.Convert.ToInt32(reader.Value));
									}
								break;
								case "RubberbandColor":
									while (reader.MoveToNextAttribute()) {
										if (reader.Name == "color" && !string.IsNullOrEmpty(reader.Value))
											preferences.rubberbandColor = Color.FromArgb(System.Convert.ToInt32(reader.Value));
									}
								break;
								case "ShowDebugNumbers":
									while (reader.MoveToNextAttribute()) {
										if (reader.Name == "flag" && !string.IsNullOrEmpty(reader.Value)) {
											// A flag that cannot be parsed turns the debug numbers
											// on.
											if (!bool.TryParse(reader.Value, out preferences.drawDebugNumbers)) {
												preferences.drawDebugNumbers = true;
											}
										}
									}
								break;
							}
						}
					}
				}
				catch (XmlException) {
					// A malformed file shows a notice, and settings read before the error stay
					// applied.
					FwMessageBox message = new FwMessageBox(nLocale("User settings currupt"), nLocale("Info"));
					message.Show();
				}
			}
			filereader.Close();
		}
		#endregion

		#region from DefaultConfig
		/// <summary>
		/// Hier wird das Pfad zum obersten Verzeichnis der Editor-Suite erhalten.
		/// Es wird aus der Registry gelesen.
		/// </summary>
		private void SetProjectDirectory()
		{
			// Reads the default value of this key under LocalMachine, which holds an icon path.
			// The project path is that value with the icon's relative path removed.
			const string userRoot = @"Software\Classes\FutureWars.Session\DefaultIcon";
			RegistryKey fwKey = Registry.LocalMachine.OpenSubKey(userRoot);
			if (fwKey != null) {
				try {
					string rootDir = fwKey.GetValue("").ToString();
					// For example, "D:\Suite\bin\win32\fw.ico" becomes "D:\Suite\". If the marker
					// is missing, IndexOf gives -1, Remove throws, and the catch below reports the
					// error.
					int position = rootDir.IndexOf("bin\\win32\\fw.ico");
					preferences.projPath = rootDir.Remove(position);
				}
				catch (Exception) {
					FwMessageBox messageBox = new FwMessageBox(nLocale("errorReadingRegistryKey"), nLocale("Error"));
					messageBox.Show();
				}
				fwKey.Close();
			}
			else {
				FwMessageBox messageBox = new FwMessageBox(nLocale("errorReadingRegistryKey"), nLocale("Error"));
				messageBox.Show();
			}
		}
		#endregion
		
		#region Events
		/// <summary>
		/// Handles a left-button press on the map, taking the first matching mode: Shift starts a
		/// rubber-band selection; an attached toolbox image paints; a cross cursor picks a paste
		/// target; otherwise a drag begins from the field under the mouse.
		/// </summary>
		private void BeginDragMap(Object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;

			Keys key = Control.ModifierKeys;
			Rectangle current = TargetSquare(e.X, e.Y);
			int sourceIndex = GetMapIndexForRect(current);
			// The test is exact equality, so Shift held together with another modifier does not
			// start a selection.
			if (key == Keys.Shift) {
				selectionRect.Start(sender, e, preferences.rubberbandColor);
				drawingBox = true;
				return;
			}
			// beginMousePaint lets later mouse moves keep painting after this first click.
			if (pictureTooltipImage != null) {                
				beginMousePaint = true;
				MapTileClick(sender, e);
				return;
			}
			// A press outside any field does nothing in paste mode.
			if (pictureBox.Cursor == Cursors.Cross) {                
				if (sourceIndex != -1) {
					SelectTargetForPasting(sourceIndex);
				}                
				return;
			}			
			// dragOriginIndex stays -1 off the map, which DropEnter reads as a drag coming from
			// the toolbox.
			dragOriginIndex = sourceIndex;			
			if (dragOriginIndex != -1) {
				beginDrag = true;
			}
		}

		/// <summary>
		/// Accepts only text data. Drags from the toolbox (origin -1) always copy. Drags within the
		/// map copy while Ctrl is held (KeyState bit 8) and move otherwise.
		/// </summary>
		private void DropEnter(object sender, DragEventArgs e)
		{
			// Wird benötigt um eine Grafik (aus der Toolbox) auf den Graphen zu ziehen. 
			if (e.Data.GetDataPresent(DataFormats.Text) && dragOriginIndex == -1)
				e.Effect = DragDropEffects.Copy;
			else if (e.Data.GetDataPresent(DataFormats.Text))
				if ((e.KeyState & 8) == 8) //8 = strg key
					e.Effect = DragDropEffects.Copy;
				else
					e.Effect = DragDropEffects.Move;
			else
				e.Effect = DragDropEffects.None;
		}
		#endregion
	}
}
