using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Leveleditor {
	public partial class MainWindow :Form {
		private void DropTile(object sender, MouseEventArgs e, DragDropEffects effect) {
			// sorting, eg a tile droped on another tile witch was not selected. Bail out!
			int[] indexLookup = new int[3];
			// No drag origin means no drag is pending. Clear the flag and the selection.
			if(dragOriginIndex == -1) {
				beginDrag = false;
				UndoSelection();
				return;
			}

			// invert xy values
			pictureBox.PointToClient(new Point(e.X, e.Y));

			// we drop something, calculate the maptile mouse points
			Rectangle rect = TargetSquare(e.X, e.Y);

			// the layers checked for copying
			int layer = GetLayerSelection();

			// the target to evaluate
			int underMouse = GetMapIndexForRect(rect);

			// collect the layers of the dragged maptile
			indexLookup[Declarations.TerrainPageIndex] = mapTiles[dragOriginIndex].GetIndexLookupTable(Declarations.TerrainPageIndex);
			indexLookup[Declarations.BuildingsPageIndex] = mapTiles[dragOriginIndex].GetIndexLookupTable(Declarations.BuildingsPageIndex);
			indexLookup[Declarations.UnitPageIndex] = mapTiles[dragOriginIndex].GetIndexLookupTable(Declarations.UnitPageIndex);
			// && binds tighter than ||. This bails out if all three layers are empty, or the
			// target is off the map, or the effect is None.
			if(indexLookup[Declarations.TerrainPageIndex] == -1 && 
				indexLookup[Declarations.BuildingsPageIndex] == -1 &&
				indexLookup[Declarations.UnitPageIndex] == -1 ||
				underMouse == -1 || effect == DragDropEffects.None ) {
				return;															// drag and drop without selected buttons which can be copied/moved
			}
			// can only move headquarters, not copy them
			if(indexLookup[Declarations.BuildingsPageIndex] != -1 && lookupTable[indexLookup[Declarations.BuildingsPageIndex]].type == "Headquarters" && effect == DragDropEffects.Copy) {
				effect = DragDropEffects.Move;
				FwMessageBox hqNotCopied = new FwMessageBox(nLocale("Headquarters not copied"), nLocale("Info"));
				hqNotCopied.Show();
			}
			selectedTiles.Clear();
			deleteAfterPaste = effect == DragDropEffects.Move;

			// determine type then perform ram copy
			if(SimulateCopying(mapTiles[dragOriginIndex], mapTiles[underMouse], layer)) {
				CopyToClipboard();
				// Offsets from drag origin to drop target. With sizeX 10, origin 12 and target 35:
				// diff 23, diffX 5-2 = 3 (column difference), diffY 3-1 = 2 (row
				// difference).
				int diff = underMouse - dragOriginIndex;
				int diffX = (underMouse % mapInfo.sizeX) - (dragOriginIndex % mapInfo.sizeX);
				int diffY = (underMouse / mapInfo.sizeX) - (dragOriginIndex / mapInfo.sizeX);
				CopySelectedTiles(diff, diffX, diffY, layer);
				UpdateHQCounter();
				UpdateUnitCounter();
			}
			else {
				FwMessageBox cannotCopy = new FwMessageBox(nLocale("Cant copy") + dragOriginIndex.ToString(), nLocale("Info"));
				cannotCopy.Show();
			}

			RefreshMapTile(dragOriginIndex);
			// Reset so a later mouse-up without a new drag bails out above.
			dragOriginIndex = -1;

			UndoSelection();
			RefreshMapTile(underMouse);
		}

		// all mapTiles are on each other, same size
		private Rectangle TargetSquare(int x, int y) {
			// Integer division snaps the point to the tile grid. With zoomTileSize 32, x 70 gives
			// 64.
			return new Rectangle((x / zoomTileSize) * zoomTileSize, (y / zoomTileSize) * zoomTileSize, zoomTileSize, zoomTileSize);
		}

		private int GetMapIndexForRect(Rectangle rc) {
			for(int i = 0; i<mapTiles.Count; i++) {
				// Exact rectangle equality. Returns -1 for any point outside the map, which every
				// caller checks.
				if(rc == mapTiles[i].GetRect() ) {
					return i;
				}
			}
			return -1;
		}

		private void FindTilesWithinRect(int firstMapIndex, int lastMapIndex) {
			int sortedFirstMapIndex;
			int sortedSecondMapIndex;
			SortCorners(ref firstMapIndex, ref lastMapIndex, out sortedFirstMapIndex, out sortedSecondMapIndex);

			// Selection width minus one in columns. With sizeX 10, first 12 and last 35: stride 3,
			// so rows starting at 12, 22 and 32 each add four tiles, ending at 35.
			int stride = (sortedSecondMapIndex % mapInfo.sizeX) - (sortedFirstMapIndex % mapInfo.sizeX);
			int index = sortedFirstMapIndex;
			int rowStart;
		
			int times = 0;
			while(index < sortedSecondMapIndex) {
				index = sortedFirstMapIndex + (times * mapInfo.sizeX);				// true row position in array
				// index runs across the row and rowStart holds the row start. The outer loop stops
				// once index has passed the last corner.
				for(rowStart = index; index <= rowStart + stride; index++) {
					selectedTiles.Add(index);
					mapTiles[index].Select(true);
				}
				times++;
			}
		}

		/// <summary>
		/// The user is performing a rubberband selection by holding his
		/// mousebutton down whilst moving. The user can move up and down
		/// on both sides (x and y) to everywhere he/she like. So instead of
		/// having a static foundation of markers in terms how much the user
		/// itializes the client rect, we have to reevaluate the coresspondended
		/// client rect in which all mapTiles are embedded. After all we
		/// have to perform a sorting, e.g the first click is -not- the top-left
		/// origin.
		/// </summary>
		private void SortCorners(ref int start, ref int end, out int first, out int last) {
			// Rows and columns are swapped independently, so a drag from any corner gives top-left
			// and bottom-right. With sizeX 10, start 15 and end 32: first 12, last 35.
			int startColumn = start % mapInfo.sizeX;
			int startRow = start / mapInfo.sizeX;
			int endColumn = end % mapInfo.sizeX;
			int endRow = end / mapInfo.sizeX;
			int tempIndex;
			if(startRow > endRow) {
				tempIndex = startRow;
				startRow = endRow;
				endRow = tempIndex;
			}
			if(startColumn > endColumn) {
				tempIndex = startColumn;
				startColumn = endColumn;
				endColumn = tempIndex;
			}
			first = (startRow * mapInfo.sizeX) + startColumn;		// start does not start allways at corner (0,0) of clientrect
			last = (endRow * mapInfo.sizeX) + endColumn;
		}

		private void MapScroll(object sender, ScrollEventArgs e) {
			switch(e.Type) {
				// The position was already applied by earlier events. ThumbTrack falls to default,
				// so dragging the thumb only moves the view on release.
				case ScrollEventType.EndScroll:
					// do nothing
					return;
				case ScrollEventType.SmallDecrement:
				case ScrollEventType.SmallIncrement:
				case ScrollEventType.LargeDecrement:
				case ScrollEventType.LargeIncrement:
				case ScrollEventType.ThumbPosition:
					switch(e.ScrollOrientation) {
						case ScrollOrientation.HorizontalScroll:
							overviewRect.X += e.NewValue - oldScrollPosition.X;
							// Must follow the add above so the next delta is measured from this
							// position.
							oldScrollPosition.X = e.NewValue;	// asing x coor
							break;
						case ScrollOrientation.VerticalScroll:
							overviewRect.Y += e.NewValue - oldScrollPosition.Y;
							oldScrollPosition.Y = e.NewValue;	// assign y coor
							break;
					}
					PreviewMapPaint();
					return;
				default:
					return;
			}
		}

		private void pictureBox_MouseWheel(object sender, MouseEventArgs e) {
			// Zoom only while the middle button is held. A positive delta zooms in.
			if(e.Button == MouseButtons.Middle) {
				if(e.Delta > 0) {
					ZoomIn(sender, e);
					return;
				}
				else {
					ZoomOut(sender, e);
				}
			}
		}

		private void ToolboxClick(object sender, MouseEventArgs e) {
			// Ignored while a copy or cut is pending (Cross cursor).
			if(e.Button == MouseButtons.Left && pictureBox.Cursor != Cursors.Cross) {
				if(toolButtonSelected != -1) {
					InvalidateTooltipCursor();
				}
				ToolButton toolbutton = (ToolButton)sender;
				toolButtonSelected = FindToolButtonIndex(toolbutton, pageIndex);
				toolbutton.FlatAppearance.BorderColor = preferences.selectedTile;

				// buttons should not load image from location, rrom lookupTable index
				int index = toolboxTiles[pageIndex][toolButtonSelected].GetIndexLookupTable();
				pictureBox.Cursor = CreateCursor(lookupTable[index].mapTexture);
			}
		}

		/// <summary>
		/// We got an event witch maptile was the first receiver of the drag action
		/// and the current button. We replace replace the image of the receiving
		/// map tile since each button can build up the receiving mapTile from on the unlimited
		/// state to that. Actually that kind of drop just performs a left click.
		/// Nevertheless, the maptile itself knows its state before and the the button is able
		/// to be the indicator what to build().
		/// </summary>
		private void DropFromToolbox(int index) {
			// set index where mouse is moving
			int selectedItemIndex = toolboxTiles[pageIndex][toolButtonSelected].GetIndexLookupTable();
			string imageTexture = pictureTooltipImage;

			// only movement in terrain and unit layer can affect tooltip cursor image
			switch(pageIndex) {
				case Declarations.TerrainPageIndex:
					// Terrain may only change under a unit if the unit can stand on the new
					// terrain. A building on the tile blocks terrain changes entirely.
					if(mapTiles[index].GetIndexLookupTable(Declarations.UnitPageIndex) != -1) {
						if(!CanChangeTerrain(mapTiles[index].GetIndexLookupTable(Declarations.UnitPageIndex), selectedItemIndex)) {
							return;
						}
					}
					if(mapTiles[index].GetIndexLookupTable(Declarations.BuildingsPageIndex) != -1) {
						// no terrain building above a red/blue tile
						return;
					}
					// rotate the urbans correct way for roadmaps etc
					if(imageTexture.Contains("90")) {
						mapTiles[index].SetDirection(MapTile.Direction.Up);
					}
					else if(imageTexture.Contains("180")) {
						mapTiles[index].SetDirection(MapTile.Direction.Right);
					}
					else if(imageTexture.Contains("270")) {
						mapTiles[index].SetDirection(MapTile.Direction.Down);
					}
					else {
						mapTiles[index].SetDirection(MapTile.Direction.Left);
					}
					break;
				case Declarations.BuildingsPageIndex:
					mapTiles[index].ClearBasisData();
					// The counter gets the old building index before it is overwritten below.
					// Reordering would lose the replaced building.
					UpdateHQCounter(selectedItemIndex, mapTiles[index].GetIndexLookupTable(pageIndex), "Toolbox");
					// urban base _has_ to be builded above an urban
					mapTiles[index].SetIndexLookupTable(Declarations.UrbanIndex, Declarations.TerrainPageIndex);
					break;
				case Declarations.UnitPageIndex:
					// As above, the old unit index is read before it is overwritten.
					UpdateUnitCounter(selectedItemIndex, 0, mapTiles[index].GetIndexLookupTable(pageIndex), index, "Toolbox");
					break;
			}
			mapTiles[index].SetIndexLookupTable(selectedItemIndex, pageIndex);
			toolTip1.SetToolTip(mapTiles[index], lookupTable[selectedItemIndex].tooltip);
			// Base data is only filled when the tile now holds a Base and the setup option is on.
			if(IsBasis(mapTiles[index]) && this.applyBasisSetup) {
				mapTiles[index].SetBasisData(Declarations.productList);
			}
			RefreshMapTile(index);
		}

		/// <summary>
		/// Performs the live preview of different layers, depending on current
		/// pageIndex of the toolbox. Each layer has its own image.
		/// </summary>
		private void MouseOver(object sender, MouseEventArgs e) {
			Rectangle rect = TargetSquare(e.X, e.Y);

			// ignore mousover evenets around the corners
			int underMouse = GetMapIndexForRect(rect);
			if(underMouse == -1) {
				return;
			}

			// units are layers already. Units could move above terrain to terrain. If a unit moves
			// even above an occupied urban, the tooltip changes but the image does not have to.
			if(pictureTooltipImage != null) {
				// With a unit tool, the cursor shows No where the unit may not stand. MapTileClick
				// then refuses the drop.
				if(pageIndex == Declarations.UnitPageIndex) {
					int indexUnitTable = toolboxTiles[pageIndex][toolButtonSelected].GetIndexLookupTable();
					int indexTerrainTable = mapTiles[underMouse].GetIndexLookupTable(Declarations.TerrainPageIndex);

					if(!UnitOnTerrainAllowed(indexUnitTable, indexTerrainTable)) {
						pictureBox.Cursor = Cursors.No;
					}
					else {
						// The top of the cursor stack is the selected tool's cursor.
						pictureBox.Cursor = pictureBoxCursors.Peek();
					}
				}

				// While the button stays down, each move paints the tile under the mouse.
				if(beginMousePaint) {
					MapTileClick(sender, e);
					return;
				}
			}
			else {
				// with no tool button selected, given maptile is responsible to user mouseover tooltips
				int index = mapTiles[underMouse].GetIndexLookupTable(pageIndex);
				if(index != -1) {
					string text = lookupTable[index].tooltip;

					// if the current mousover is above a base, re-evaluate map and update tooltip
					if(pageIndex == Declarations.BuildingsPageIndex && IsBasis(mapTiles[underMouse])) {
						text = text + "\n" + GetBasisProductsText(underMouse);
					}

					// without evaluation of changement te tooltip will jump all over the picture
					// and cant be read anymore
					if(text != toolTip1.GetToolTip(pictureBox)) {
						toolTip1.Show(text, pictureBox, rect.Location, 4000);
					}
				}
				else {
					toolTip1.Hide(pictureBox);
				}
			}
		}

		/// <summary>
		/// This event fires up when the user wants to edit the units
		/// produced by a base.
		/// </summary>
		private void MapTileDoubleClick(object sender, MouseEventArgs e) {
			// we have to avoid calls in copy and paste or similar in history
			if(e.Button == MouseButtons.Left && pictureBox.Cursor != Cursors.Cross) {
				Rectangle rect = TargetSquare(e.X, e.Y);
				int underMouse = GetMapIndexForRect(rect);
				if(underMouse == -1) {
					return;
				}
				// The base dialog opens only on the buildings page over a Base.
				if(pageIndex == Declarations.BuildingsPageIndex && IsBasis(mapTiles[underMouse])) {
					RunEditBasisDialog(underMouse);
				}
			}
		}

		private void MapMouseUp(object sender, MouseEventArgs e) {
			Rectangle rect = TargetSquare(e.X, e.Y);
			int underMouse = GetMapIndexForRect(rect);
			// A paint stroke ended, so the preview is redrawn once.
			if(beginMousePaint) {
				beginMousePaint = false;
				PreviewMapPaint();
			}

			// sorting, eg a tile droped on another tile witch was not selected. Bail out!
			if(beginDrag) {
				// Releasing on the tile where the drag began counts as a plain click.
				if(underMouse == dragOriginIndex) {
					MapTileClick(sender, e);
				}
				else if(selectedTiles.Count > 0 && underMouse > -1) {
					// Several tiles are selected and dropped on another tile, so the whole
					// selection is pasted there. Ctrl alone copies; anything else moves.
					if(dragOriginIndex == -1) {
						UndoSelection();
						return;
					}
					if(mapTiles[dragOriginIndex].IsSelected()) {
						targetIndexForPaste = underMouse;
						deleteAfterPaste = true;
						// Exact comparison, so Ctrl together with Shift or Alt does not copy.
						if(ModifierKeys == Keys.Control) {
							deleteAfterPaste = false;
						}
						CopyToClipboard();
						PasteSelection();
					}
				}
				else {
					if(ModifierKeys == Keys.Control) {
						DropTile(sender, e, DragDropEffects.Copy);
					}
					else {
						DropTile(sender, e, DragDropEffects.Move);
					}
				}
				beginDrag = false;
				return;
			}
			if(e.Button == MouseButtons.Left && drawingBox) {
				rect = TargetSquare(selectionRect.leftUp.X, selectionRect.leftUp.Y);
				int first = GetMapIndexForRect(rect);
				rect = TargetSquare(e.X, e.Y);
				int last = GetMapIndexForRect(rect);

				// rubberband selection out of bounds
				if(last == -1 && first == -1) {
					return;
				}

				// The release point is outside the map, so the end corner is taken from the map
				// edge on the side where the mouse left.
				if(last == -1) {
					if(e.Y < 0 && e.X < 0) {
						last = 0;
					}
					else if(e.X < pictureBox.Width && e.Y < 0) {
						last = Clamp(e.X / zoomTileSize, 0, mapInfo.sizeX);
					}
					else if(e.X > pictureBox.Width && e.Y < 0) {
						last = mapInfo.sizeX - 1;												//corner hit
					}
					else if(e.X > pictureBox.Width && e.Y < pictureBox.Height) {
						int mapRowY = Clamp(e.Y / zoomTileSize, 0, mapInfo.sizeY);
						last = ((mapRowY + 1) * mapInfo.sizeX) - 1;									// end of map last corner
					}
					else if(e.Y > pictureBox.Height && e.X > pictureBox.Width) {
						last = mapTiles.Count - 1;													// last corner reached
					}
					else if(e.Y > pictureBox.Height && e.X < 0 ||
						e.X < 0 && e.Y < pictureBox.Width ||
						e.Y > pictureBox.Height && e.X < pictureBox.Width) {
						int mapRowX = Clamp(e.X / zoomTileSize, 0, mapInfo.sizeX);
						int mapRowY = Clamp(e.Y / zoomTileSize, 0, mapInfo.sizeY - 1);
						last = (mapRowY * mapInfo.sizeX) + mapRowX;
					}
				}
				// too much preselections, cut it
				DeselectAllButton(sender, e);

				// sorting, toowards normal selection
				if(first < last) {
					FindTilesWithinRect(first, last);
				}
				else {
					FindTilesWithinRect(last, first);
				}
				RedrawSelectedTiles(preferences.selectedTile);

				drawingBox = false;
			}
		}

		public static int Clamp(int value, int min, int max) {
			// Both bounds are inclusive.
			return value < min ? min : (value > max ? max : value);
		}

		private void MapTileClick(object sender, MouseEventArgs e) {
			if(e.Button == MouseButtons.Middle) {
				return;
			}
			if(e.Button == MouseButtons.Left) {
				if(pictureTooltipImage != null) {
					if(pictureBox.Cursor != Cursors.No) {
						Rectangle rect = TargetSquare(e.X, e.Y);
						int underMouse = GetMapIndexForRect(rect);
						if(underMouse != -1) {
							DropFromToolbox(underMouse);
						}
					}
				}
				else {
					Rectangle rect = TargetSquare(e.X, e.Y);
					int underMouse = GetMapIndexForRect(rect);
					if(underMouse != -1) {
						UpdateMapTileUnderMouse(underMouse);
					}
				}
			}
		}
		
		/// <summary>
		/// Selects or deselects the map tile the mouse is clicked on
		/// </summary>

		private void UpdateMapTileUnderMouse(int index) {
			Pen pen = new Pen(preferences.selectedTile, 1f);

			// just colorize pen is correct way
			if(mapTiles[index].IsSelected()) {
				pen.Color = preferences.unselectedTile;
				selectedTiles.Remove(index);
			}
			else {
				pen.Color = preferences.selectedTile;
				selectedTiles.Add(index);
			}
			// Toggle after updating selectedTiles, which still used the old state above.
			mapTiles[index].Select(!mapTiles[index].IsSelected());
			gridGraphics.DrawRectangle(pen, mapTiles[index].GetRect());
			pen.Dispose();
			RedrawAdjacent(index);
			// Reassigning the image shows the outline drawn on gridGraphics.
			pictureBox.Image = gridImage;

			// Removing the last selected tile leaves the no-selection state.
			if(selectedTiles.Count == 0) {
				SetNoTilesSelectedState();
			}
		}

		private void MapTileRightClick(object sender, MouseEventArgs e) {
			if(e.Button == MouseButtons.Right) {
				// right click mouse event is used to rotate left mouse click image
				if(pictureTooltipImage == null && pageIndex == Declarations.TerrainPageIndex) {
					Rectangle rect = TargetSquare(e.X, e.Y);
					int underMouse = GetMapIndexForRect(rect);
					if(underMouse != -1) {
						RotateImage(underMouse);
					}
				}
				else if(toolButtonSelected != -1 && pageIndex == Declarations.TerrainPageIndex && 
					toolButtonSelected <= Declarations.LastTerrainIndex) {
						// rotate the cursor image of the selected tool button
						pictureBox.Cursor = CreateCursor(GetRotatedImage(pictureTooltipImage));
				}
			}
		}

		private string GetRotatedImage(string texture) {
			string trim, path;
			// The texture must contain a "." or Remove throws. Trailing rotation digits are
			// stripped, and the result always ends in ".jpg".
			int length = texture.IndexOf(".");
			trim = texture.Remove(length);
			char[] charsToTrim = {'0', '1', '2', '7', '8', '9'};
			trim = trim.TrimEnd(charsToTrim);
			path = trim;											// direction facing left
			
			// Cycles none, 90, 180, 270, none. For example "road90.jpg" becomes "road180.jpg" and
			// "road270.jpg" becomes "road.jpg".
			if(texture.Contains("90")) {
				path = trim + "180.jpg";
			}
			else if(texture.Contains("180")) {
				path = trim + "270.jpg";
			}
			else if(texture.Contains("270")) {
				path = trim + ".jpg";
			}
			else {
				path = trim + "90.jpg";
			}
			return path;
		}

		private void RotateImage(int underMouse) {
			int direction = 1;
			mapTiles[underMouse].Rotate(direction);

			RefreshMapTile(underMouse);
		}

		private void MainWindow_KeyUp(object sender, KeyEventArgs e) {
			if(selectedTiles.Count > 0) {
				// key Delete or Ctrl+C, x, or v was pressed
				if(e.KeyCode == Keys.Delete && pictureBox.Cursor != Cursors.Cross) {
					DeleteSelectedTiles(GetLayerSelection());
				}
				else if(e.KeyCode == Keys.C && ModifierKeys == Keys.Control) {
					deleteAfterPaste = false;
					pictureBox.Cursor = Cursors.Cross;
					statusLabel.Text = nLocale("copy in progress");
					CopyToClipboard();
				}
				else if(e.KeyCode == Keys.X && ModifierKeys == Keys.Control) {
					deleteAfterPaste = true;
					pictureBox.Cursor = Cursors.Cross;
					statusLabel.Text = nLocale("cut in progress");
					CopyToClipboard();
				}
				else if(e.KeyCode == Keys.V && ModifierKeys == Keys.Control) {
					statusLabel.Text = nLocale("paste in progress");
					// Sorted so the lowest index, the top-left tile, becomes the paste origin.
					selectedTiles.Sort();
					dragOriginIndex = selectedTiles[0];					// start copy from origin
					PasteSelection();
					pictureBox.Cursor = Cursors.Hand;
					statusLabel.Text = "";
					// The origin is only valid during this paste.
					dragOriginIndex = -1;
				}
				else if(e.KeyCode == Keys.Escape) {
					AbortCopying();
				}
			}
			if(e.KeyCode == Keys.Escape && toolButtonSelected != -1) {
				InvalidateTooltipCursor();
			}
			if(e.Control && e.KeyCode == Keys.N) {
				NewMap(sender, new EventArgs());
			}
			if(e.Control && e.KeyCode == Keys.O) {
				OpenMap(sender, new EventArgs());
			}
			if(e.Control && e.KeyCode == Keys.S) {
				SaveMap(sender, new EventArgs());
			}
			if(e.Control && e.KeyCode == Keys.A) {
				SelectAllMapTiles(sender, new EventArgs());
			}
			if(e.KeyCode == Keys.F1) {
				OpenHelp(sender, new EventArgs());
			}
		}

		private void AbortCopying() {
			statusLabel.Text = "";
			deleteAfterPaste = false;
			// Only the paste target is deselected. The copied selection itself stays.
			if(targetIndexForPaste != -1) {
				mapTiles[targetIndexForPaste].Select(false);
				selectedTiles.Remove(targetIndexForPaste);
				RefreshMapTile(targetIndexForPaste);
				targetIndexForPaste = -1;
			}
			pictureBox.Cursor = Cursors.Hand;
		}

		private bool IsBasis(MapTile m) {
			int indexBuilding = m.GetIndexLookupTable(Declarations.BuildingsPageIndex);
			// Case-sensitive match on the lookup type.
			if(indexBuilding > -1 && lookupTable[indexBuilding].type == "Base") {
				return true;
			}
			return false;
		}

		private bool HasBuilding(MapTile m) {
			int indexBuilding = m.GetIndexLookupTable(Declarations.BuildingsPageIndex);
			if(indexBuilding > -1) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds the text listing the unit types the base
		/// produces, for visual help.
		/// </summary>
		private string GetBasisProductsText(int index) {
			string text = nLocale("Current base type");
			List<string> products = mapTiles[index].GetBasisData();
			// An empty product list returns the heading alone. Otherwise names are joined with ",
			// ".
			for(int i = 0; i < products.Count; i++) {
				if(i > 0) {
					text += ", ";
				}
				text += nLocale(FindUnitTypeById(products[i]));
			}
			return text;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
