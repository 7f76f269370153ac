/*
 * Holds the editor's map state and drives loading, saving, drawing, the toolbox and selection.
 * Creating or opening a map resets the state and reads the file. ShowMap then sizes the picture
 * box, makes a new map bitmap, updates the counters, paints every tile into that bitmap and
 * redraws the overview. Tiles are drawn into one off-screen bitmap, which the picture box shows
 * once it is invalidated. Toolbox pages are rebuilt from the lookup table, and a chosen tool's
 * cursor is made from its texture until InvalidateTooltipCursor drops it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Leveleditor
{
	public partial class MainWindow : Form
	{
		#region State
		/// <summary>
		/// Tiles are stored in row order: the tile at column x and row y has index y * sizeX + x,
		/// and the neighbour arithmetic in RedrawAdjacent depends on this.
		/// </summary>
		private List<MapTile> mapTiles = new List<MapTile>();
		private List<MapTile> clipboard = new List<MapTile>();
		private List<MapTile> backupMovedTiles = new List<MapTile>();
		public static List<Declarations.TileLookup> lookupTable = new List<Declarations.TileLookup>();
		private static List<Declarations.LocaleInfo> messageBoxTexts;
		public static bool isEnglish = true;
		private Declarations.MapInfo mapInfo = new Declarations.MapInfo();
		private Declarations.Preferences preferences = new Declarations.Preferences();
		/// <summary>
		/// Holds indices into mapTiles; UndoSelection and SelectAllMapTiles keep it in step with
		/// each tile's own selected flag.
		/// </summary>
		private List<int> selectedTiles = new List<int>();
		private List<int> tilesWithUnitsPlayer1 = new List<int>();
		private List<int> tilesWithUnitsPlayer2 = new List<int>();
		/// <summary>
		/// One button list per toolbox page, indexed by TerrainPageIndex, BuildingsPageIndex and
		/// UnitPageIndex.
		/// </summary>
		private List<ToolButton>[] toolboxTiles = { new List<ToolButton>(), new List<ToolButton>(), new List<ToolButton>() };
		private Stack<Cursor> pictureBoxCursors = new Stack<Cursor>();
		private RubberBand selectionRect = new RubberBand();
		/// <summary>
		/// Loaded images keyed by path and direction, so each file is read only once per rotation.
		/// </summary>
		private Dictionary<string, Image> textures = new Dictionary<string, Image>();
		private int dragOriginIndex = -1;
		private int targetIndexForPaste = -1;
		private int toolButtonSelected = -1;
		private int zoomTileSize = Declarations.MapTileSize;
		private int pageIndex = Declarations.TerrainPageIndex;
		private int layerForCopying = 0;
		private bool deleteAfterPaste = false;
		private bool drawingBox = false;
		private bool beginMousePaint = false;
		private bool beginDrag = false;
		private bool applyBasisSetup = false;
		private string pictureTooltipImage = null;
		private string mapVersion = "";
		private string userSettingsFilename;
		private Point oldScrollPosition;
		private Rectangle overviewRect;
		private Bitmap gridImage;
		private Graphics gridGraphics;
		private Graphics mapGraphics;
		#endregion

		public MainWindow()
		{
			InitializeComponent();
			// Any UI language other than German gives English texts.
			isEnglish = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName != "de";
			PrepareLocaleTexts();
			userSettingsFilename = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Leveleditor"), "preferences.xml");
			if (File.Exists(userSettingsFilename)) {
				ReadSettingsFromFile();
			}
			else {
				// On a first run the project path defaults to the program directory with a
				// trailing separator, because other paths are built by plain concatenation, such
				// as projPath + "maps/".
				preferences.projPath = Application.StartupPath + Path.DirectorySeparatorChar;
				SetProjectDirectory();
				WriteSettingsToFile();
			}
			// The zoom starts at MapTileSize, 64 pixels per tile, with the zoom-in button disabled
			// and greyed.
			zoomInButton.Enabled = false;
			zoomInButton.ForeColor = Color.LightGray;
			// With no map loaded, sizeX and sizeY are 0, so this makes the 1 by 1 placeholder
			// bitmap.
			InitializeMapGraphic();
		}

		private string GetUserDataPath()
		{
			return preferences.projPath;
		}

		#region Map files
		private void NewMap(object sender, EventArgs e)
		{
			// Only a map that has tiles prompts: Cancel keeps it, Yes runs the save dialog first
			// and No drops it.
			if (mapTiles.Count > 0) {
				FwMessageBox question = new FwMessageBox(nLocale("overwriteUnsavedMap"), nLocale("Attention"), MessageBoxButtons.YesNoCancel);
				DialogResult answer = question.ShowDialog();
				if (answer == DialogResult.Cancel)
					return;
				if (answer == DialogResult.Yes)
					SaveMap(sender, e);
			}
			InvalidateTooltipCursor();
			ResetMap();
			mapInfo.sizeX = Declarations.DefaultMapSizeX;
			mapInfo.sizeY = Declarations.DefaultMapSizeY;
			mapInfo.terrain = Declarations.UrbanIndex;
			mapInfo.maxUnitsPerPlayer = Declarations.DefaultMaxUnitsPerPlayer;
			mapInfo.moneyPlayer1 = mapInfo.moneyPlayer2 = Declarations.DefaultMoney;
			mapInfo.mapName = nLocale("neueKarteName");
			string newMap = GetUserDataPath() + Declarations.mapPath + "newMap";
			// The maps directory is created for the write. The && skips reading when writing
			// returns false, so the map is shown only when both calls return true.
			ShowMapOrFail(delegate {
				Directory.CreateDirectory(GetUserDataPath() + Declarations.mapPath);
				return WriteMapToFile(newMap, false) && ReadMapFromFile(newMap + Declarations.MapExt);
			}, "newMapCreationFailed");
		}

		private void OpenMap(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.Title = nLocale("OpenMap");
			dialog.InitialDirectory = Path.GetFullPath(GetUserDataPath() + Declarations.mapPath);
			dialog.Filter = "*" + Declarations.MapExt + "|*" + Declarations.MapExt;
			if (dialog.ShowDialog() == DialogResult.OK)
				LoadMap(dialog.FileName);
		}

		private void LoadMap(string filename)
		{
			InvalidateTooltipCursor();
			ResetMap();
			ShowMapOrFail(delegate { return ReadMapFromFile(filename); }, "Load");
		}

		/// <summary>
		/// Shows the map when reading it succeeds; else an empty map and the failure message.
		/// </summary>
		private void ShowMapOrFail(Func<bool> readMap, string failureId)
		{
			// An exception from the delegate counts as a failed read, so a broken file ends in an
			// empty map and a modeless error box rather than an unhandled exception.
			bool read;
			try {
				read = readMap();
			}
			catch (Exception) {
				read = false;
			}
			if (read) {
				ShowMap();
			}
			else {
				ShowEmptyMap();
				new FwMessageBox(nLocale(failureId), nLocale("Error")).Show();
			}
		}

		private void SaveMap(object sender, EventArgs e)
		{
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.Title = nLocale("SaveMap");
			// Created before the dialog opens, so the initial directory exists even on a first
			// save.
			Directory.CreateDirectory(GetUserDataPath() + Declarations.mapPath);
			dialog.InitialDirectory = Path.GetFullPath(GetUserDataPath() + Declarations.mapPath);
			dialog.Filter = "*" + Declarations.MapExt + "|*" + Declarations.MapExt;
			if (dialog.ShowDialog() != DialogResult.OK)
				return;
			bool saved;
			try {
				saved = WriteMapToFile(dialog.FileName, true);
			}
			catch (Exception) {
				saved = false;
			}
			if (!saved)
				new FwMessageBox(nLocale("Save"), nLocale("Error")).Show();
		}

		private void ShowMap()
		{
			// The order matters: the picture box size and the bitmap are derived from mapInfo and
			// zoomTileSize, the tiles are painted into that bitmap, and PreviewMapPaint then
			// scales the finished bitmap.
			SetMapTileRectangles();
			ResizeMap();
			InitializeMapGraphic();
			UpdateHQCounter();
			UpdateUnitCounter();
			PaintNow();
			PreviewMapPaint();
		}

		private void ShowEmptyMap()
		{
			ResetMap();
			// Zero sizes leave a 1 by 1 bitmap, while all three toolbox pages are still rebuilt
			// from the lookup table.
			mapInfo.sizeX = mapInfo.sizeY = 0;
			SetupToolbox("Terrain", Declarations.TerrainPageIndex);
			SetupToolbox("Building", Declarations.BuildingsPageIndex);
			SetupToolbox("Unit", Declarations.UnitPageIndex);
			ShowMap();
		}

		private void OpenHelp(object sender, EventArgs e)
		{
			string helpFile = GetUserDataPath() + Declarations.helpFile;
			// Process.Start opens the file with its associated program. Both a missing file and a
			// Win32Exception, which means no such program exists, end in the help-not-found
			// message.
			try {
				if (File.Exists(helpFile)) {
					Process.Start(helpFile);
					return;
				}
			}
			catch (System.ComponentModel.Win32Exception) {
				// no viewer for the help file on this system
			}
			new FwMessageBox(nLocale("helpNotFound"), nLocale("Error")).Show();
		}
		#endregion

		#region Drawing
		private void InitializeMapGraphic()
		{
			// Both Graphics fields point to one object, so disposing gridGraphics also ends
			// mapGraphics, and then both are replaced.
			if (gridGraphics != null)
				gridGraphics.Dispose();
			Bitmap oldImage = gridImage;
			// Each side is at least 1 pixel, because a Bitmap cannot have a zero size; for
			// example, a 16 by 16 map at 64 pixels per tile gives 1024 by 1024.
			gridImage = new Bitmap(Math.Max(1, mapInfo.sizeX * zoomTileSize), Math.Max(1, mapInfo.sizeY * zoomTileSize));
			// textures (mapGraphics) and borders (gridGraphics) are drawn on the one map bitmap
			gridGraphics = mapGraphics = Graphics.FromImage(gridImage);
			pictureBox.Image = gridImage;
			// The old bitmap is disposed only after the picture box has been switched to the new
			// one.
			if (oldImage != null)
				oldImage.Dispose();
		}

		private void ResizeMap()
		{
			pictureBox.Size = new Size(mapInfo.sizeX * zoomTileSize, mapInfo.sizeY * zoomTileSize);
			// AutoScrollPosition is negative when the panel is scrolled, so negating it gives the
			// visible area in map pixels: scrolled 128 pixels right, X is -128 and the rectangle
			// starts at 128.
			overviewRect = new Rectangle(-mapPanel.AutoScrollPosition.X, -mapPanel.AutoScrollPosition.Y,
				mapPanel.ClientSize.Width, mapPanel.ClientSize.Height);
			oldScrollPosition = overviewRect.Location;
		}

		/// <summary>
		/// Loads a texture once; terrain is turned a quarter step clockwise per direction step.
		/// </summary>
		private Image GetTexture(string path, MapTile.Direction direction)
		{
			// Each direction is cached separately because RotateFlip changes the loaded image
			// itself.
			string key = path + "|" + direction;
			Image image;
			if (!textures.TryGetValue(key, out image)) {
				image = Image.FromFile(path);
				// Left is the unrotated texture, while Up turns it 90, Right 180 and Down 270
				// degrees clockwise.
				if (direction == MapTile.Direction.Up)
					image.RotateFlip(RotateFlipType.Rotate90FlipNone);
				else if (direction == MapTile.Direction.Right)
					image.RotateFlip(RotateFlipType.Rotate180FlipNone);
				else if (direction == MapTile.Direction.Down)
					image.RotateFlip(RotateFlipType.Rotate270FlipNone);
				textures[key] = image;
			}
			return image;
		}

		private void DrawTile(int index)
		{
			MapTile tile = mapTiles[index];
			Rectangle rect = tile.GetRect();
			// Pages run terrain, buildings, units, so a building is drawn over its terrain and a
			// unit over both. A value of -1 means the layer is empty, and only terrain takes the
			// tile's direction.
			for (int page = Declarations.TerrainPageIndex; page <= Declarations.UnitPageIndex; page++) {
				int lookupIndex = tile.GetIndexLookupTable(page);
				if (lookupIndex != -1) {
					MapTile.Direction direction = page == Declarations.TerrainPageIndex ? tile.GetDirection() : MapTile.Direction.Left;
					mapGraphics.DrawImage(GetTexture(lookupTable[lookupIndex].mapTexture, direction), rect);
				}
			}
			if (preferences.drawDebugNumbers)
				mapGraphics.DrawString(Convert.ToString(index), new Font("Verdana", 8), Brushes.Silver, rect.Location);
			// The border is drawn last so no texture covers it, in the selected or unselected
			// colour according to the tile's own flag.
			UpdateBorderForTile(index, tile.IsSelected() ? preferences.selectedTile : preferences.unselectedTile);
		}

		private void ShowMapImage()
		{
			pictureBox.Image = gridImage;
			pictureBox.Invalidate();
		}

		private void PaintNow()
		{
			for (int i = 0; i < mapTiles.Count; i++)
				DrawTile(i);
			ShowMapImage();
		}

		private void RefreshMapTile(int index)
		{
			DrawTile(index);
			ShowMapImage();
		}

		/// <summary>
		/// Redraws the tile and its four neighbours.
		/// </summary>
		private void RedrawAdjacent(int index)
		{
			// x is the column. The left and right checks stop index ± 1 from wrapping into the
			// next or previous row: with sizeX 16, tile 16 has x 0, so tile 15 is not drawn as its
			// left neighbour. The row checks keep indices inside the list.
			int x = index % mapInfo.sizeX;
			if (x > 0)
				DrawTile(index - 1);
			if (x < mapInfo.sizeX - 1)
				DrawTile(index + 1);
			if (index - mapInfo.sizeX >= 0)
				DrawTile(index - mapInfo.sizeX);
			if (index + mapInfo.sizeX < mapTiles.Count)
				DrawTile(index + mapInfo.sizeX);
			DrawTile(index);
			ShowMapImage();
		}

		private void UpdateBorderForTile(int index, Color color)
		{
			Rectangle rect = mapTiles[index].GetRect();
			// A rectangle drawn with width w covers w + 1 pixels, so the -1 keeps the border
			// inside the tile's own rectangle.
			using (Pen pen = new Pen(color, 1f))
				gridGraphics.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
		}

		private void RedrawSelectedTiles(Color color)
		{
			for (int i = 0; i < selectedTiles.Count; i++)
				UpdateBorderForTile(selectedTiles[i], color);
			ShowMapImage();
		}

		/// <summary>
		/// Draws the whole map small, with the part shown in the map panel framed.
		/// </summary>
		private void PreviewMapPaint()
		{
			Bitmap preview = new Bitmap(overviewPictureBox.ClientSize.Width, overviewPictureBox.ClientSize.Height);
			using (Graphics g = Graphics.FromImage(preview)) {
				g.Clear(Color.Black);
				// One scale for both axes keeps the map's proportions: a 1024 by 1024 map in a 160
				// by 160 box gives a scale of 0.15625.
				float scale = Math.Min((float)preview.Width / gridImage.Width, (float)preview.Height / gridImage.Height);
				g.DrawImage(gridImage, 0, 0, gridImage.Width * scale, gridImage.Height * scale);
				// The frame marks the visible area, clipped to the map's size when the panel is
				// larger than the map.
				g.DrawRectangle(Pens.Yellow, overviewRect.X * scale, overviewRect.Y * scale,
					Math.Min(overviewRect.Width, gridImage.Width) * scale - 1, Math.Min(overviewRect.Height, gridImage.Height) * scale - 1);
			}
			// The previous preview image is disposed after it has been replaced.
			Image oldPreview = overviewPictureBox.Image;
			overviewPictureBox.Image = preview;
			if (oldPreview != null)
				oldPreview.Dispose();
		}
		#endregion

		#region Toolbox
		private void ToolboxPageChanged(object sender, EventArgs e)
		{
			InvalidateTooltipCursor();
			// The tab index serves as the page index, since the tabs are added in the order
			// terrain, buildings, units, matching the page constants; changing page drops the
			// current tool.
			pageIndex = tabControl1.SelectedIndex;
		}

		/// <summary>
		/// Rebuilds one toolbox page with a button for each lookup entry of the category.
		/// </summary>
		private bool SetupToolbox(string category, int page)
		{
			FlowLayoutPanel[] panels = { layoutPanelTiles, layoutPanelBuildings, layoutPanelUnits };
			// Both the tracking list and the panel are cleared first, so rebuilding a page does
			// not duplicate buttons.
			toolboxTiles[page].Clear();
			panels[page].Controls.Clear();
			for (int i = 0; i < lookupTable.Count; i++) {
				if (lookupTable[i].category != category)
					continue;
				// A missing template file stops the rebuild with a message and a return of false,
				// leaving only the buttons added before it.
				if (!File.Exists(lookupTable[i].templateTexture)) {
					new FwMessageBox(nLocale("File not found a") + lookupTable[i].templateTexture + nLocale("File not found b"), nLocale("Error")).Show();
					return false;
				}
				// The button keeps lookup index i, which SetStateUnitToolbuttons and
				// SetStateHQToolbuttons read back.
				ToolButton button = new ToolButton(i);
				button.Size = new Size(70, 70);
				button.Image = GetTexture(lookupTable[i].templateTexture, MapTile.Direction.Left);
				button.FlatAppearance.BorderColor = preferences.unselectedTile;
				button.FlatAppearance.MouseOverBackColor = preferences.toolboxHighlightColor;
				button.MouseClick += ToolboxClick;
				toolTip1.SetToolTip(button, lookupTable[i].tooltip);
				toolboxTiles[page].Add(button);
				panels[page].Controls.Add(button);
			}
			return true;
		}

		/// <summary>
		/// Makes the map cursor from the texture and remembers the texture as the current tool image.
		/// </summary>
		private Cursor CreateCursor(string texture)
		{
			// The texture is scaled to 32 by 32 pixels for the cursor, and each cursor is pushed
			// onto pictureBoxCursors, which InvalidateTooltipCursor clears.
			Cursor cursor = new Cursor(CursorFile(new Bitmap(GetTexture(texture, MapTile.Direction.Left), 32, 32)));
			pictureBoxCursors.Push(cursor);
			pictureTooltipImage = texture;
			return cursor;
		}

		/// <summary>
		/// The bitmap as a 32 bit cursor file with its hot spot in the middle (Mono's X11 cursors
		/// come from cursor files, not from icon handles).
		/// </summary>
		private static MemoryStream CursorFile(Bitmap bitmap)
		{
			int size = bitmap.Width;
			// Bytes per row of the 1-bit mask, padded to whole 4-byte words: (32 + 31) / 32 * 4 =
			// 4 for a 32 pixel cursor.
			int maskRow = (size + 31) / 32 * 4;
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			// file header and the one image entry: type 2 = cursor, hot spot, data size, data offset
			writer.Write((short)0); writer.Write((short)2); writer.Write((short)1);
			// Width and height are single bytes, so only sizes up to 255 fit. The short writes the
			// colour count and the reserved byte as 0.
			writer.Write((byte)size); writer.Write((byte)size); writer.Write((short)0);
			// The hot spot is the middle, 16,16 for a 32 pixel cursor.
			writer.Write((short)(size / 2)); writer.Write((short)(size / 2));
			// The data size is the 40-byte header, plus 4 bytes per pixel, plus the mask: 40 +
			// 4096 + 128 = 4264 at 32 pixels. The data starts at offset 22, after the 6-byte file
			// header and the 16-byte entry.
			writer.Write(40 + size * size * 4 + maskRow * size); writer.Write(22);
			// bitmap header (double height: colours, then the mask), pixels bottom up, empty mask
			writer.Write(40); writer.Write(size); writer.Write(size * 2); writer.Write((short)1); writer.Write((short)32);
			// Compression, image size, resolutions and colour counts are all written as zero.
			writer.Write(new byte[24]);
			// Rows are written bottom up, as bitmap data expects, and ToArgb gives each pixel as
			// 32 bits including alpha.
			for (int y = size - 1; y >= 0; y--) {
				for (int x = 0; x < size; x++)
					writer.Write(bitmap.GetPixel(x, y).ToArgb());
			}
			writer.Write(new byte[maskRow * size]);
			// The stream is rewound so the Cursor constructor reads from the first byte.
			stream.Position = 0;
			return stream;
		}

		/// <summary>
		/// Drops the current tool.
		/// </summary>
		private void InvalidateTooltipCursor()
		{
			pictureTooltipImage = null;
			pictureBoxCursors.Clear();
			// A cross cursor is kept; any other cursor becomes the hand again.
			if (pictureBox.Cursor != Cursors.Cross)
				pictureBox.Cursor = Cursors.Hand;
			for (int page = 0; page < toolboxTiles.Length; page++) {
				for (int i = 0; i < toolboxTiles[page].Count; i++)
					toolboxTiles[page][i].FlatAppearance.BorderColor = preferences.unselectedTile;
			}
			// A value of -1 means no tool button is selected.
			toolButtonSelected = -1;
		}

		private void SetStateUnitToolbuttons()
		{
			for (int i = 0; i < toolboxTiles[Declarations.UnitPageIndex].Count; i++) {
				ToolButton button = toolboxTiles[Declarations.UnitPageIndex][i];
				// Owner 1 is checked against player 1's count and every other owner against player
				// 2's. A button stays enabled while the count is below the limit, so 20 units with
				// a limit of 20 disables it.
				if (lookupTable[button.GetIndexLookupTable()].owner == 1)
					button.Enabled = mapInfo.numUnitsPlayer1 < mapInfo.maxUnitsPerPlayer;
				else
					button.Enabled = mapInfo.numUnitsPlayer2 < mapInfo.maxUnitsPerPlayer;
			}
		}

		private void SetStateHQToolbuttons()
		{
			for (int i = 0; i < toolboxTiles[Declarations.BuildingsPageIndex].Count; i++) {
				ToolButton button = toolboxTiles[Declarations.BuildingsPageIndex][i];
				Declarations.TileLookup building = lookupTable[button.GetIndexLookupTable()];
				// Only headquarters buttons change: each is enabled while its side has no
				// headquarters yet, and other buildings keep their state.
				if (building.type == "Headquarters")
					button.Enabled = building.owner == 1 ? !mapInfo.hasHQ1 : !mapInfo.hasHQ2;
			}
		}
		#endregion

		#region Selection and copying
		private void SetNoTilesSelectedState()
		{
			selectedTiles.Clear();
			statusLabel.Text = "";
		}

		private void UndoSelection()
		{
			// Borders are redrawn before the list is cleared, because the list names the tiles to
			// redraw.
			RedrawSelectedTiles(preferences.unselectedTile);
			for (int i = 0; i < selectedTiles.Count; i++)
				mapTiles[selectedTiles[i]].Select(false);
			SetNoTilesSelectedState();
		}

		private void SelectAllMapTiles(object sender, EventArgs e)
		{
			// Cleared first so that no index is added twice.
			selectedTiles.Clear();
			for (int i = 0; i < mapTiles.Count; i++) {
				mapTiles[i].Select(true);
				selectedTiles.Add(i);
			}
			RedrawSelectedTiles(preferences.selectedTile);
		}

		private void DeselectAllButton(object sender, EventArgs e)
		{
			UndoSelection();
		}

		/// <summary>
		/// True when copying the layers from origin to target leaves the target as the placing
		/// rules allow: terrain is not changed under a building that stays, and a unit stands
		/// only on terrain it may stand on.
		/// </summary>
		private bool SimulateCopying(MapTile origin, MapTile target, int layer)
		{
			int terrain = target.GetIndexLookupTable(Declarations.TerrainPageIndex);
			int building = target.GetIndexLookupTable(Declarations.BuildingsPageIndex);
			int unit = target.GetIndexLookupTable(Declarations.UnitPageIndex);
			// layer is a bit mask of GroundLayer 1, BuildingLayer 2 and UnitsLayer 4, so 5 copies
			// ground and units. Terrain, building and unit start as the target's values and take
			// the origin's value for each copied layer.
			if ((layer & Declarations.GroundLayer) != 0)
				terrain = origin.GetIndexLookupTable(Declarations.TerrainPageIndex);
			if ((layer & Declarations.BuildingLayer) != 0) {
				building = origin.GetIndexLookupTable(Declarations.BuildingsPageIndex);
				// A copied building forces urban terrain under it, whatever ground was copied.
				if (building != -1)
					terrain = Declarations.UrbanIndex;
			}
			else if (building != -1 && terrain != target.GetIndexLookupTable(Declarations.TerrainPageIndex)) {
				// A building that stays on the target may not get new terrain. For example,
				// copying only the ground (1) from a tile with different terrain onto a tile with
				// a building fails.
				return false;
			}
			if ((layer & Declarations.UnitsLayer) != 0)
				unit = origin.GetIndexLookupTable(Declarations.UnitPageIndex);
			// Tiles without a unit or without terrain pass; otherwise UnitOnTerrainAllowed
			// decides.
			return unit == -1 || terrain == -1 || UnitOnTerrainAllowed(unit, terrain);
		}

		/// <summary>
		/// Clears the given layers of a tile: the ground goes back to the map's default terrain.
		/// </summary>
		private void DeleteInOriginalPosition(int index, int layer)
		{
			MapTile tile = mapTiles[index];
			// The ground goes back to mapInfo.terrain, unrotated.
			if ((layer & Declarations.GroundLayer) != 0) {
				tile.SetIndexLookupTable(mapInfo.terrain, Declarations.TerrainPageIndex);
				tile.SetDirection(MapTile.Direction.Left);
			}
			// The building index is read before it is cleared, so the headquarters counter learns
			// which building was removed; a tile without a building is left untouched.
			int building = tile.GetIndexLookupTable(Declarations.BuildingsPageIndex);
			if ((layer & Declarations.BuildingLayer) != 0 && building != -1) {
				tile.SetIndexLookupTable(-1, Declarations.BuildingsPageIndex);
				tile.ClearBasisData();
				UpdateHQCounter(building, -1, "Remove");
			}
			int unit = tile.GetIndexLookupTable(Declarations.UnitPageIndex);
			if ((layer & Declarations.UnitsLayer) != 0 && unit != -1) {
				tile.SetIndexLookupTable(-1, Declarations.UnitPageIndex);
				UpdateUnitCounter(unit, index, -1, index, "Remove");
			}
		}
		#endregion
	}
}
