/*
 * Keeps the map editor's per-player unit lists and headquarters flags in mapInfo in step with the
 * tiles, handles zoom and the map-property and base-production dialogs, and implements layer-aware
 * copy, cut and paste of selected tiles. mapTiles is laid out row by row, so a tile at column x
 * and row y has index y * sizeX + x, and each layer of a tile holds an index into lookupTable or
 * -1 when empty. A paste runs in this order: CopyToClipboard fills clipboard from the sorted
 * selectedTiles, then SelectTargetForPasting sets targetIndexForPaste, then PasteSelection
 * computes the offset and calls CopySelectedTiles. When deleteAfterPaste is set, CopyToClipboard
 * also fills backupMovedTiles and clears the originals, so clipboard and backupMovedTiles entries
 * line up with selectedTiles by position. After a paste, both counters are rebuilt from the tiles.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Leveleditor
{
	public partial class MainWindow : Form
	{
		// Methods
		private void UpdateUnitCounter()
		{
			//count units player 1
			tilesWithUnitsPlayer1.Clear();
			// Rebuilds both players' unit lists by scanning every tile's unit layer. Ownership
			// comes from whether the lookup entry's tooltip contains the localized text for
			// Spieler1 or Spieler2. The player 1 test runs first, so a tooltip matching both is
			// counted for player 1 only.
			tilesWithUnitsPlayer2.Clear();
			int lookupIndex;
			for (int i = 0; i < mapTiles.Count; ++i)
			{
				lookupIndex = mapTiles[i].GetIndexLookupTable(Declarations.UnitPageIndex);
				if (lookupIndex != -1)
				{
					if (lookupTable[lookupIndex].tooltip.Contains(nLocale("Spieler1")))
					{
						tilesWithUnitsPlayer1.Add(i);
					}
					else
					{
						if (lookupTable[lookupIndex].tooltip.Contains(nLocale("Spieler2")))
						{
							tilesWithUnitsPlayer2.Add(i);
						}
					}
				}
			}

			// The labels show remaining capacity, not the count: with maxUnitsPerPlayer 20 and 5
			// listed tiles the label reads 15.
			mapInfo.numUnitsPlayer1 = tilesWithUnitsPlayer1.Count;
			unitsPlayer1Counter.Text = Convert.ToString(mapInfo.maxUnitsPerPlayer-mapInfo.numUnitsPlayer1);
			mapInfo.numUnitsPlayer2 = tilesWithUnitsPlayer2.Count;
			unitsPlayer2Counter.Text = Convert.ToString(mapInfo.maxUnitsPerPlayer - mapInfo.numUnitsPlayer2);
			// Called after the mapInfo counts are written, so it runs with the new numbers.
			SetStateUnitToolbuttons();
		}

		/// <summary>
		/// Full rescan of headquarters flags: both are cleared, then set again by any
		/// building-layer entry of type "Headquarters" owned by player 1 or 2; a second HQ for the
		/// same owner just leaves the flag true.
		/// </summary>
		private void UpdateHQCounter()
		{
			mapInfo.hasHQ1 = mapInfo.hasHQ2 = false;
			int lookupIndex;
			for (int i = 0; i < mapTiles.Count; ++i)
			{
				lookupIndex = mapTiles[i].GetIndexLookupTable(Declarations.BuildingsPageIndex);
				if (lookupIndex != -1)
				{
					if (lookupTable[lookupIndex].type == "Headquarters" && lookupTable[lookupIndex].owner == 1)
					{
						mapInfo.hasHQ1 = true;
					}
					if (lookupTable[lookupIndex].type == "Headquarters" && lookupTable[lookupIndex].owner == 2)
					{
						mapInfo.hasHQ2 = true;
					}
				}
			}
			SetStateHQToolbuttons();
		}

        /// <summary>
        /// Incremental headquarters update for a single edit, with no map scan. The source entry
        /// decides the branch. An owner-1 or owner-2 HQ source clears its flag on "Remove", and
        /// sets it on "Toolbox" or "Move". A "Toolbox" or "Move" also clears the other player's
        /// flag when the target held that player's HQ, since the HQ there is overwritten.
        /// </summary>
        private void UpdateHQCounter(int startLookupIndex, int targetLookupIndex, string operation)
		{
			// An index of -1 (empty layer) becomes 0, so lookupTable[0] is what gets examined for
			// an empty source or target.
			if (targetLookupIndex == -1)
				targetLookupIndex++;
			if (startLookupIndex == -1)
				startLookupIndex++;

            Declarations.TileLookup tileLookup = lookupTable[startLookupIndex];
            Declarations.TileLookup targetTileLookup = lookupTable[targetLookupIndex];

			if (tileLookup.type == "Headquarters" && tileLookup.owner == 1)
			{
				switch (operation)
				{
		            case "Remove":
						mapInfo.hasHQ1 = false;
					    break;
				    
                    case "Toolbox":
				    case "Move":
						mapInfo.hasHQ1 = true;
                        if (targetTileLookup.type == "Headquarters" && targetTileLookup.owner == 2)
						{
							mapInfo.hasHQ2 = false;
						}
					    break;

				    default:
					    break;
				}
				// The tooltip cursor is refreshed only while a tooltip image exists and player 1
				// now has a headquarters.
				if (pictureTooltipImage != null)
				{
					if (mapInfo.hasHQ1)
					{
						InvalidateTooltipCursor();
					}
				}
			}
			else if (tileLookup.type == "Headquarters" && tileLookup.owner == 2)
			{
				switch (operation)
				{
					case "Remove":
						mapInfo.hasHQ2 = false;
						break;

					case "Toolbox":
					case "Move":
						mapInfo.hasHQ2 = true;
                        if (targetTileLookup.type == "Headquarters" && targetTileLookup.owner == 1)
						{
							mapInfo.hasHQ1 = false;
						}
						break;

					default:
						break;
				}
				if (pictureTooltipImage != null)
				{
					if (mapInfo.hasHQ2)
					{
						InvalidateTooltipCursor();
					}
				}
			}
             else
            {
                // The source is not a headquarters: placing or moving something onto a tile
                // holding a headquarters removes that owner's flag.
                if (targetTileLookup.type == "Headquarters")
                {
                    if (operation == "Move" || operation == "Toolbox")
                    {
                        if (targetTileLookup.owner == 1)
                        {
                            mapInfo.hasHQ1 = false;
                        }
                        else if (targetTileLookup.owner == 2)
                        {
                            mapInfo.hasHQ2 = false;
                        }
                    }
                }
            }

			SetStateHQToolbuttons();
		}

		/// <summary>
		/// Incremental unit update for a single edit, keyed on lookupTable owner, whereas the full
		/// rescan goes by tooltip text. Only targetLookupIndex is adjusted for -1, so
		/// startLookupIndex must already be a valid index. The Contains checks keep each list free
		/// of duplicates, and a unit placed on a tile drops that tile from the other player's list.
		/// </summary>
		private void UpdateUnitCounter(int startLookupIndex, int startMapIndex, int targetLookupIndex, int targetMapIndex, string operation)
		{
			if (targetLookupIndex == -1)
				targetLookupIndex = 0;

            Declarations.TileLookup tileLookup = lookupTable[startLookupIndex];
            Declarations.TileLookup targetTileLookup = lookupTable[targetLookupIndex];

            if (tileLookup.owner == 1)
			{
				switch (operation)
				{
					case "Remove":
						// IndexOf returns -1 for a tile that was never listed, so removing an
						// uncounted tile changes nothing.
						int index =	 this.tilesWithUnitsPlayer1.IndexOf(startMapIndex);
						if (index != -1)
							this.tilesWithUnitsPlayer1.RemoveAt(index);
						break; 

					case "Toolbox":
					case "Copy":
						// Toolbox placement and copy add the target once; if player 2 had a unit
						// there it is overwritten and its entry is dropped.
						if (!this.tilesWithUnitsPlayer1.Contains(targetMapIndex))
							this.tilesWithUnitsPlayer1.Add(targetMapIndex);
						if (this.tilesWithUnitsPlayer2.Contains(targetMapIndex))
						{
							int indexOfOtherUnit = this.tilesWithUnitsPlayer2.IndexOf(targetMapIndex);
							this.tilesWithUnitsPlayer2.RemoveAt(indexOfOtherUnit);
						}
						break;

					case "Move":
						// Move drops the start tile, then adds the target; when start and target
						// are the same tile it ends up listed exactly once.
						if (this.tilesWithUnitsPlayer1.Contains(startMapIndex))
						{
							int indexOfUnit = this.tilesWithUnitsPlayer1.IndexOf(startMapIndex);
							this.tilesWithUnitsPlayer1.RemoveAt(indexOfUnit);
						}
						if (!this.tilesWithUnitsPlayer1.Contains(targetMapIndex))
							this.tilesWithUnitsPlayer1.Add(targetMapIndex);
						if (this.tilesWithUnitsPlayer2.Contains(targetMapIndex))
						{
							int indexOfOtherUnit = this.tilesWithUnitsPlayer2.IndexOf(targetMapIndex);
							this.tilesWithUnitsPlayer2.RemoveAt(indexOfOtherUnit);
						}
						break;

					default:
						break;
				}
			}
			else
			{
				if (tileLookup.owner == 2)
				{
					switch (operation)
					{
						case "Remove":
							int index = this.tilesWithUnitsPlayer2.IndexOf(startMapIndex);
							if (index != -1)
								this.tilesWithUnitsPlayer2.RemoveAt(index);
							break;

						case "Toolbox":
						case "Copy":
							if (!this.tilesWithUnitsPlayer2.Contains(targetMapIndex))
								this.tilesWithUnitsPlayer2.Add(targetMapIndex);
							if (this.tilesWithUnitsPlayer1.Contains(targetMapIndex))
							{
								int indexOfOtherUnit = this.tilesWithUnitsPlayer1.IndexOf(targetMapIndex);
								this.tilesWithUnitsPlayer1.RemoveAt(indexOfOtherUnit);
							}
							break;

						case "Move":
							if (this.tilesWithUnitsPlayer2.Contains(startMapIndex))
							{
								int indexOfUnit = this.tilesWithUnitsPlayer2.IndexOf(startMapIndex);
								this.tilesWithUnitsPlayer2.RemoveAt(indexOfUnit);
							}
							if (!this.tilesWithUnitsPlayer2.Contains(targetMapIndex))
								this.tilesWithUnitsPlayer2.Add(targetMapIndex);
							if (this.tilesWithUnitsPlayer1.Contains(targetMapIndex))
							{
								int indexOfOtherUnit = this.tilesWithUnitsPlayer1.IndexOf(targetMapIndex);
								this.tilesWithUnitsPlayer1.RemoveAt(indexOfOtherUnit);
							}
							break;

						default:
							break;
					}
				}
			}
			// Counts and labels are recomputed from the list sizes after every operation,
			// including the default case.
			mapInfo.numUnitsPlayer1 = this.tilesWithUnitsPlayer1.Count;
			this.unitsPlayer1Counter.Text = System.Convert.ToString(mapInfo.maxUnitsPerPlayer - mapInfo.numUnitsPlayer1);
			mapInfo.numUnitsPlayer2 = this.tilesWithUnitsPlayer2.Count;			
			this.unitsPlayer2Counter.Text = System.Convert.ToString(mapInfo.maxUnitsPerPlayer - mapInfo.numUnitsPlayer2);

			// The tooltip cursor is refreshed only when the acting owner's count has reached
			// exactly maxUnitsPerPlayer.
			if (pictureTooltipImage != null)
			{
				if ((tileLookup.owner == 1 && mapInfo.numUnitsPlayer1 == mapInfo.maxUnitsPerPlayer) ||
					(tileLookup.owner == 2 && mapInfo.numUnitsPlayer2 == mapInfo.maxUnitsPerPlayer))
				{
					InvalidateTooltipCursor();
				}
			}
			SetStateUnitToolbuttons();
		}

		/// <summary>
		/// Shrinks tiles by one 16-pixel step, e.g. 48 becomes 32, and a step from 32 reaches 16,
		/// which disables the button.
		/// </summary>
		private void ZoomOut(object sender, System.EventArgs e)
		{
			InvalidateTooltipCursor();
			// Steps are 16 pixels. Zoom is clamped at 16 at the low end; at the high end it caps
			// at MapTileSize.
			zoomTileSize -= 16;//zoom 25%
			// After shrinking there is always room to grow again, so zoom-in is re-enabled if the
			// maximum had disabled it.
			if (zoomInButton.Enabled == false)
			{
				zoomInButton.Enabled = true;
				zoomInButton.ForeColor = SystemColors.ControlText;
			}

			if (zoomTileSize <= 16)
			{
				zoomTileSize = 16;
				zoomOutButton.ForeColor = Color.LightGray;
				zoomOutButton.Enabled = false;
			}
			ResizeAfterZoom();
		}

		/// <summary>
		/// Mirror of ZoomOut: grows by 16 pixels, re-enables zoom-out, and at
		/// Declarations.MapTileSize clamps and disables zoom-in.
		/// </summary>
		private void ZoomIn(object sender, System.EventArgs e)
		{
			InvalidateTooltipCursor();
			zoomTileSize += 16;//zoom 25%
			if (zoomOutButton.Enabled == false)
			{
				zoomOutButton.ForeColor = SystemColors.ControlText;
				zoomOutButton.Enabled = true;
			}
			if (zoomTileSize >= Declarations.MapTileSize)
			{
				zoomTileSize = Declarations.MapTileSize;
				zoomInButton.Enabled = false;
				zoomInButton.ForeColor = Color.LightGray;
			}
			ResizeAfterZoom();
		}

		/// <summary>
		/// Recomputes every tile rectangle for the current zoomTileSize in row-major order, then
		/// rebuilds the map image and the zoom label.
		/// </summary>
		private void ResizeAfterZoom()
		{
			// The busy cursor covers the rebuild and is reset to Default at the end.
			Cursor = Cursors.AppStarting;
			Rectangle rect;
			int mapIndex = 0;
			for (int y = 0; y < mapInfo.sizeY; ++y)
			{
				for (int x = 0; x < mapInfo.sizeX; ++x)
				{
					rect = mapTiles[mapIndex].GetRect();
					rect.Width = rect.Height = zoomTileSize;
					// Position is column or row times tile size: at size 32, tile x=3, y=2 sits at
					// (96, 64).
					rect.X = x * zoomTileSize;
                    rect.Y = y * zoomTileSize;
					mapTiles[mapIndex].SetRect(rect);
					++mapIndex;
				}
			}
			ResizeMap();
			InitializeMapGraphic();
			// The division is integer, so any remainder is dropped before the value becomes a
			// float; the label always shows a whole percentage.
			float percentage = zoomTileSize * 100 /  Declarations.MapTileSize;
			zoomLabel.Text = Convert.ToString(percentage) + "%";
			PaintNow();
			Cursor = Cursors.Default;
		}

		/// <summary>
		/// Shows the map properties and, on OK, writes money, name and unit limit back to mapInfo.
		/// </summary>
		private void RunMapPropertyDialog(object sender, System.EventArgs e)
		{
			InvalidateTooltipCursor();
			// Terrain values not matching any branch leave the displayed terrain name empty.
			string basisType = "";
			if (mapInfo.terrain == 0)
			{
				basisType = nLocale("Gravel");
			}
			else if (mapInfo.terrain == Declarations.UrbanIndex)
			{
				basisType = nLocale("Urban");
			}
			else if (mapInfo.terrain == Declarations.WaldIndex)
			{
				basisType = nLocale("Wood");
			}
			else if (mapInfo.terrain == Declarations.SeeIndex)
			{
				basisType = nLocale("Lake");
			}
			else if (mapInfo.terrain == Declarations.RandIndex)
			{
				basisType = nLocale("MapBorder");
			}

			MapPropertyWindow mapProperties = new MapPropertyWindow(mapInfo.mapName, mapInfo.moneyPlayer1, mapInfo.moneyPlayer2, basisType, mapInfo.maxUnitsPerPlayer, BuildingInfo(1), BuildingInfo(2), UnitInfo(1), UnitInfo(2));
			if (mapProperties.ShowDialog() == DialogResult.OK)
			{
				mapInfo.moneyPlayer1 = (int)mapProperties.moneyPlayer1.Value;
				mapInfo.moneyPlayer2 = (int)mapProperties.moneyPlayer2.Value;
				mapInfo.mapName = mapProperties.mapName.Text;
				// A limit below either player's current count is not applied as given. The warning
				// offers to raise it to the larger count, e.g. counts 7 and 9 with a requested 5
				// give 9. Cancel returns before maxUnitsPerPlayer changes, though money and name
				// are already stored.
				if (mapProperties.unitsCounter.Value < tilesWithUnitsPlayer1.Count || mapProperties.unitsCounter.Value < tilesWithUnitsPlayer2.Count)
				{
					int max = (tilesWithUnitsPlayer1.Count > tilesWithUnitsPlayer2.Count) ? tilesWithUnitsPlayer1.Count : tilesWithUnitsPlayer2.Count;
					FwMessageBox fwmb = new FwMessageBox(nLocale("unit counter warning") + max + ".", nLocale("Info"), MessageBoxButtons.OKCancel);
					if (fwmb.ShowDialog() == DialogResult.Cancel)
					{
						return;
					}
					mapInfo.maxUnitsPerPlayer = max;
				}
				else
				{
					mapInfo.maxUnitsPerPlayer = (int)mapProperties.unitsCounter.Value;
				}
				// Recounts so the labels reflect the new limit.
				UpdateUnitCounter();
			}
		}

		/// <summary>
		/// Edits which units a base tile can produce. Stored unit IDs are turned into unit types
		/// and then into positions in unitList, and those positions become the checked indices.
		/// </summary>
		private void RunEditBasisDialog(int mapTileIndex)
		{
			List<string> unitList = new List<string>();
			List<int> checkedIndices = new List<int>();
			List<string> basisIds = mapTiles[mapTileIndex].GetBasisData();
			GetAllUnits(ref unitList);
			string unitType;
			int lookupIndex;
			//map unit IDs to their names
			for (int i = 0; i < basisIds.Count; ++i)
			{
				unitType = FindUnitTypeById(basisIds[i]);
				if (unitList.Contains(unitType))
				{
					lookupIndex = unitList.IndexOf(unitType);
					checkedIndices.Add(lookupIndex);
				}
			}
			// The dialog gets localized names in the same order as unitList, so item i in its list
			// maps back to unitList[i].
			List<string> unitListLocale = new List<string>();
			for (int i = 0; i < unitList.Count; ++i)
			{
				unitListLocale.Add(nLocale(unitList[i]));
			}
			EditBasisDialog editBasis = new EditBasisDialog(ref unitListLocale, ref checkedIndices, Declarations.applyNewBases, Declarations.applyAllBases);
			if (editBasis.ShowDialog() == DialogResult.OK)
			{
				// applyBasisSetup is cleared at the start of OK handling and set again only in the
				// final branch.
				this.applyBasisSetup = false;
				mapTiles[mapTileIndex].ClearBasisData();
				string unitName = "";
				List<string> idList = new List<string>();
				// Relies on the checked list box keeping the order of unitList; a checked item
				// whose type has no ID is skipped.
				for (int i = 0; i < editBasis.checkedListBox1.Items.Count; ++i)
				{
					if (editBasis.checkedListBox1.CheckedItems.Contains(editBasis.checkedListBox1.Items[i]))
					{	
						unitName = unitList[i];
						string unitId = FindUnitIdByType(unitName);
						if (unitId != "")
						{
							idList.Add(unitId);
						}
					}
				}
				mapTiles[mapTileIndex].SetBasisData(idList);
				Declarations.applyNewBases = editBasis.applyNewBases.Checked;
				Declarations.applyAllBases = editBasis.applyAllBases.Checked;
				// With neither option ticked, the shared productList is emptied and only this tile
				// is changed.
				if (!editBasis.applyNewBases.Checked && !editBasis.applyAllBases.Checked)
				{
					Declarations.productList.Clear();
					mapTiles[mapTileIndex].SetBasisData(idList);
				}
				else if (editBasis.applyAllBases.Checked)
				{
					// Apply-to-all copies the IDs into a new productList and gives that list to
					// every tile that passes IsBasis.
					Declarations.productList = new List<string>();
					for (int i = 0; i < idList.Count; ++i)
					{
						Declarations.productList.Add(idList[i]);
					}
					//set all bases to the same base-configuration 
					for (int i = 0; i < mapTiles.Count; ++i)
					{
						// Only tiles passing IsBasis receive the shared configuration.
						if (IsBasis(mapTiles[i]))
						{
							mapTiles[i].SetBasisData(Declarations.productList);
						}
					}
				}
				else
				{
					// Apply-to-new keeps the IDs in productList and sets applyBasisSetup.
					Declarations.productList = idList;
					this.applyBasisSetup = true;
				}
			}
			// The dialog is disposed on both OK and cancel.
			editBasis.Dispose();
			GC.Collect();
		}

		/// <summary>
		/// Lays out every tile's rectangle row by row at the current zoom. Rectangle is a struct,
		/// so each SetData call receives its own copy of rect.
		/// </summary>
		private void SetMapTileRectangles()
		{
			int index = 0;
			Rectangle rect = new Rectangle();
			rect.Width = rect.Height = zoomTileSize;

			//set rectangles
			for (int y = 0; y < mapInfo.sizeY; ++y)
			{
				for (int x = 0; x < mapInfo.sizeX; ++x)
				{
					rect.X = x * zoomTileSize;
					rect.Y = y * zoomTileSize;
					mapTiles[index].SetData(rect, false, 0);
					++index;
				}
			}
		}

		/// <summary>
		/// Converts both indices to column and row, and accepts the move only if the real offset
		/// equals the intended one. This catches wrapping across a row edge: with sizeX 10, index 9
		/// moved by +1 gives 10, which is column 0 of the next row. The column difference is then
		/// -9, not 1, so the move is rejected.
		/// </summary>
		private Boolean IsInsideMap(int newIndex, int oldIndex, int colOffset, int rowOffset)
		{
			int col_new = newIndex % mapInfo.sizeX;
			int row_new = newIndex / mapInfo.sizeX;
			int col_old = oldIndex % mapInfo.sizeX;
			int row_old = oldIndex / mapInfo.sizeX;

			if (row_new - row_old == rowOffset && col_new - col_old == colOffset)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Deletes the given layer on each selected tile, unmarks it, then clears the selection
		/// state and repaints.
		/// </summary>
		private void DeleteSelectedTiles(int layer)
		{
			for (int i = 0; i < selectedTiles.Count; i++)
			{
				DeleteInOriginalPosition(selectedTiles[i], layer);
				mapTiles[selectedTiles[i]].Select(false);
			}
			SetNoTilesSelectedState();
			PaintNow();
		}

		/// <summary>
		/// Empties the map, the terrain page of the toolbox, the tile controls, both unit lists and
		/// lookupTable. It also resets the drag, copy and HQ state, and disables the preview and
		/// view buttons until a map is loaded.
		/// </summary>
		private void ResetMap()
		{
			if (mapTiles != null)
			{
				mapTiles.Clear();
			}
			if (toolboxTiles != null)
			{
				toolboxTiles[Declarations.TerrainPageIndex].Clear();
			}
			layoutPanelTiles.Controls.Clear();
			tilesWithUnitsPlayer1.Clear();
			tilesWithUnitsPlayer2.Clear();
			SetNoTilesSelectedState();
			drawingBox = false;
			dragOriginIndex = -1;		
			layerForCopying = 0;

			if (lookupTable == null)
			{
				lookupTable = new List<Declarations.TileLookup>();
			}
			else
			{
				lookupTable.Clear();
			}

			mapInfo.numUnitsPlayer2 = mapInfo.numUnitsPlayer1 = 0;
			mapInfo.hasHQ1 = mapInfo.hasHQ2 = false;

			levelPreviewButton.Enabled = false;
			viewMapButton.Enabled = false;
		}

		/// <summary>
		/// Fills every selected tile with one terrain chosen in a dialog; it works only on the
		/// terrain page and with a non-empty selection.
		/// </summary>
		private void FillSelectedTiles(object sender, System.EventArgs e)
		{
			if (selectedTiles.Count > 0)
			{
				if (pageIndex == Declarations.TerrainPageIndex)
				{
					SelectTemplateDialog selectTerrain = new SelectTemplateDialog();
					if (selectTerrain.ShowDialog() == DialogResult.OK)
					{
						Cursor = Cursors.WaitCursor;
						ListView.SelectedListViewItemCollection selectedTerrain = selectTerrain.selectTerrainBox.SelectedItems;
						if (selectedTerrain.Count > 0)
						{
							// The chosen item is matched back to a lookup entry through its
							// tooltip text; no match aborts the whole fill.
							int lookupIndex = FindLookupIndexByTooltip(selectedTerrain[0].Text);
							if (lookupIndex == -1)
							{
								Cursor = Cursors.Default;
								MessageBox.Show(nLocale("Terrain not found"), nLocale("Info"));
								return;
							}
							for (int i = 0; i < selectedTiles.Count; ++i)
							{
								// A tile with a unit gets the terrain only if CanChangeTerrain
								// allows it. A tile with a building is never changed.
								int unitIndex = mapTiles[selectedTiles[i]].GetIndexLookupTable(Declarations.UnitPageIndex);
								if (unitIndex != -1)
								{
									if (CanChangeTerrain(unitIndex, lookupIndex) && !HasBuilding(mapTiles[selectedTiles[i]]))
									{
										mapTiles[selectedTiles[i]].SetIndexLookupTable(lookupIndex, Declarations.TerrainPageIndex);
									}
								}
								else
								{
									int buildingIndex = mapTiles[selectedTiles[i]].GetIndexLookupTable(Declarations.BuildingsPageIndex);
									// A tile without a unit takes the terrain only when it has no
									// building.
									if (buildingIndex == -1)
									{
										mapTiles[selectedTiles[i]].SetIndexLookupTable(lookupIndex, Declarations.TerrainPageIndex);
									}
								}
							}
							UndoSelection();
							PaintNow();
						}
						Cursor = Cursors.Default;
					}
				}
				else
				{
					FwMessageBox fwmnb = new FwMessageBox(nLocale("Wrong layer"), nLocale("Info"));
					fwmnb.Show();
				}
			}
			else
			{
				FwMessageBox fwmnb = new FwMessageBox(nLocale("No tiles selected"), nLocale("Info"));
				fwmnb.Show();
			}
		}

		// GUI-Functions
		private void CopyToClipboard()
		{
			// Starts a fresh copy or cut: the clipboard and move backup are emptied, so only the
			// latest selection can be pasted.
			clipboard.Clear();
			backupMovedTiles.Clear();
			int[] indices = new int[3];

			//get selected layer(s) for copy
			layerForCopying = GetLayerSelection();

			// With nothing selected, the tile where the drag started is copied alone. Sorting
			// keeps clipboard and backup positions in ascending tile order.
			if (selectedTiles.Count == 0)
				selectedTiles.Add(dragOriginIndex);

			// sort list for future operations
			selectedTiles.Sort();

            // insert in clipboard with respect to layer  
            for (int i = 0; i < selectedTiles.Count; ++i)
			{
				indices[Declarations.TerrainPageIndex] = mapTiles[selectedTiles[i]].GetIndexLookupTable(Declarations.TerrainPageIndex);
				indices[Declarations.BuildingsPageIndex] = mapTiles[selectedTiles[i]].GetIndexLookupTable(Declarations.BuildingsPageIndex);
				indices[Declarations.UnitPageIndex] = mapTiles[selectedTiles[i]].GetIndexLookupTable(Declarations.UnitPageIndex);
				
				MapTile mapTile = new MapTile();
				// Each clipboard tile receives only the layers that match the chosen combination;
				// other layers stay at whatever a new MapTile holds.
				if (layerForCopying == Declarations.GroundLayer ||  //copy ground only
					layerForCopying == Declarations.GroundBuildingsLayer || //copy ground and buildings
					layerForCopying == Declarations.GroundUnitsLayer || //copy ground and units
					layerForCopying == Declarations.AllLayers) //copy all layers 
				{
					mapTile.SetIndexLookupTable(indices[Declarations.TerrainPageIndex], Declarations.TerrainPageIndex);
					mapTile.SetDirection(mapTiles[selectedTiles[i]].GetDirection());
				}

				if (layerForCopying == Declarations.BuildingLayer || //copy buildings only
					layerForCopying == Declarations.GroundBuildingsLayer || //copy ground and buildings
					layerForCopying == Declarations.BuildingsUnitsLayer || //copy buildings and units
					layerForCopying == Declarations.AllLayers) //copy all layers
				{
					mapTile.SetIndexLookupTable(indices[Declarations.BuildingsPageIndex], Declarations.BuildingsPageIndex);
					mapTile.SetBasisData(mapTiles[selectedTiles[i]].GetBasisData());
				}

				if (layerForCopying == Declarations.UnitsLayer || //copy units only
					layerForCopying == Declarations.GroundUnitsLayer || // copy ground and unit
					layerForCopying == Declarations.BuildingsUnitsLayer || // copy buildings and units
					layerForCopying == Declarations.AllLayers) // copy all layers
				{
					mapTile.SetIndexLookupTable(indices[Declarations.UnitPageIndex], Declarations.UnitPageIndex);
				}

				if (!deleteAfterPaste)
				{
					// sort out copy of HQs
					if (indices[Declarations.BuildingsPageIndex] == Declarations.HQId || indices[Declarations.BuildingsPageIndex] == Declarations.HQId+1)
					{
						FwMessageBox fwmb = new FwMessageBox(nLocale("Headquarters not copied"), nLocale("Info"));
						fwmb.Show();
						mapTiles[selectedTiles[i]].SetIndexLookupTable(-1, Declarations.BuildingsPageIndex);
						UpdateHQCounter();
					}
				}

				// For a cut, the whole tile is backed up before its chosen layers are deleted, so
				// a failed paste can restore it.
				if (deleteAfterPaste)
				{
					BackupTile(selectedTiles[i]);
					DeleteInOriginalPosition(selectedTiles[i], layerForCopying);
				}

				clipboard.Add(mapTile);
			}
		}

		/// <summary>
		/// Saves all three layers, direction and base data regardless of the layer selection, so a
		/// restore brings back the complete tile.
		/// </summary>
		private void BackupTile(int index)
		{
			MapTile mapTile = new MapTile();
			mapTile.SetIndexLookupTable(mapTiles[index].GetIndexLookupTable(Declarations.TerrainPageIndex), Declarations.TerrainPageIndex);
			mapTile.SetIndexLookupTable(mapTiles[index].GetIndexLookupTable(Declarations.BuildingsPageIndex), Declarations.BuildingsPageIndex);
			mapTile.SetIndexLookupTable(mapTiles[index].GetIndexLookupTable(Declarations.UnitPageIndex), Declarations.UnitPageIndex);
			mapTile.SetDirection(mapTiles[index].GetDirection());
			mapTile.SetBasisData(mapTiles[index].GetBasisData());
			backupMovedTiles.Add(mapTile);
		}

		/// <summary>
		/// Writes a backup entry back to a map tile, then rescans both counters, since the restored
		/// tile may hold a headquarters or units again.
		/// </summary>
		private void RestoreFromBackup(int to, int backupIndex)
		{
			mapTiles[to].SetIndexLookupTable(backupMovedTiles[backupIndex].GetIndexLookupTable(Declarations.TerrainPageIndex), Declarations.TerrainPageIndex);
			mapTiles[to].SetIndexLookupTable(backupMovedTiles[backupIndex].GetIndexLookupTable(Declarations.BuildingsPageIndex), Declarations.BuildingsPageIndex);
			mapTiles[to].SetIndexLookupTable(backupMovedTiles[backupIndex].GetIndexLookupTable(Declarations.UnitPageIndex), Declarations.UnitPageIndex);
			mapTiles[to].SetDirection(backupMovedTiles[backupIndex].GetDirection());
			mapTiles[to].SetBasisData(backupMovedTiles[backupIndex].GetBasisData());
			UpdateHQCounter();
			UpdateUnitCounter();
		}

		/// <summary>
		/// Adds the value of each checked layer box. The all-layers box overrides the others, and
		/// with no box checked the result is 0.
		/// </summary>
		private int GetLayerSelection()
		{
			int layer = 0;
			if (allLayersCheckbox.Checked)
			{
				layer = Declarations.AllLayers;
			}
			else
			{
				if (groundLayerCheckbox.Checked ||
					buildingsLayerCheckbox.Checked ||
					unitsLayerCheckbox.Checked)
				{
					if (groundLayerCheckbox.Checked)
					{
						layer += Declarations.GroundLayer;
					}
					if (buildingsLayerCheckbox.Checked)
					{
						layer += Declarations.BuildingLayer;
					}
					if (unitsLayerCheckbox.Checked)
					{
						layer += Declarations.UnitsLayer;
					}
				}
			}

			return layer;
		}
		
		/// <summary>
		/// Moves the paste-target marker. The previous target gets its selected border back if it
		/// is part of the selection, otherwise it is unselected and gets the plain border.
		/// </summary>
		private void SelectTargetForPasting(int mapIndex)
		{
			if (targetIndexForPaste != -1)
			{
				if (!selectedTiles.Contains(targetIndexForPaste))
				{
					mapTiles[targetIndexForPaste].Select(false);
					UpdateBorderForTile(targetIndexForPaste, preferences.unselectedTile);
				}
				else
				{
					UpdateBorderForTile(targetIndexForPaste, preferences.selectedTile);
				}
				RedrawAdjacent(targetIndexForPaste);
			}

			mapTiles[mapIndex].Select(true);
			targetIndexForPaste = mapIndex;

			// Outlines the new target in aqua on the grid image and shows that image. With debug
			// numbers on, it writes the index of each non-empty layer at the tile corner.
			Pen pen = new Pen(Color.Aqua, 1.0F);
			for (int i = 0; i < this.tabControl1.TabPages.Count; i++)
			{
				int lookUpIndex = mapTiles[mapIndex].GetIndexLookupTable(i);
				if (lookUpIndex > -1)
				{
					if (preferences.drawDebugNumbers)
						mapGraphics.DrawString(Convert.ToString(i), new Font("Verdana", 8), Brushes.Silver, mapTiles[mapIndex].GetRect().Location);
				}
			}
			gridGraphics.DrawRectangle(pen, mapTiles[mapIndex].GetRect());
			pen.Dispose();
			pictureBox.Image = gridImage;
		}

		/// <summary>
		/// Counts tiles among the given indices whose unit-layer entry belongs to owner.
		/// </summary>
		private int CountUnits(List<int> tiles, int owner)
		{
			int unitCounter = 0;
			int unitIndex;
			for (int i = 0; i < tiles.Count; ++i)
			{
				unitIndex = mapTiles[tiles[i]].GetIndexLookupTable(Declarations.UnitPageIndex);
				if (unitIndex != -1)
				{
                    if (lookupTable[unitIndex].owner == owner)
					{	
						unitCounter++;
					}
				}				
			}
			return unitCounter;
		}

		/// <summary>
		/// Only copies are checked, since a move does not change how many units exist. It runs only
		/// when units take part: all layers, the units box, or the unit page. Example: limit 10,
		/// player 1 has 8, the selection holds 3 of theirs; 11 exceeds 10, so the paste is refused
		/// and the selection undone.
		/// </summary>
		private Boolean UnitCounterExceeded()
		{
			if (!deleteAfterPaste)
			{
				if (allLayersCheckbox.Checked ||
					unitsLayerCheckbox.Checked ||
					pageIndex == Declarations.UnitPageIndex)
				{
					int unitCounterPlayer1 = CountUnits(selectedTiles, 1);
					int unitCounterPlayer2 = CountUnits(selectedTiles, 2);
					if ((unitCounterPlayer1 + mapInfo.numUnitsPlayer1) > mapInfo.maxUnitsPerPlayer
						|| (unitCounterPlayer2 + mapInfo.numUnitsPlayer2) > mapInfo.maxUnitsPerPlayer)
					{
						FwMessageBox fwmb = new FwMessageBox(nLocale("Copying to many units"), nLocale("Info"));
						fwmb.Show();
						UndoSelection();
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Needs a target from SelectTargetForPasting. The offset is measured from the drag origin:
		/// with sizeX 10, origin 12 (column 2, row 1) and target 35 (column 5, row 3), diff is 23,
		/// diffX 3 and diffY 2.
		/// </summary>
		private void PasteSelection()
		{
			if (targetIndexForPaste == -1)
			{
				FwMessageBox fwmb = new FwMessageBox(nLocale("No target set"), nLocale("Info"));
				fwmb.Show();
				return;
			}

			if (UnitCounterExceeded())
				return;

			int diff = targetIndexForPaste - dragOriginIndex;
			int diffX = (targetIndexForPaste % mapInfo.sizeX) - (dragOriginIndex % mapInfo.sizeX);
			int diffY = (targetIndexForPaste / mapInfo.sizeX) - (dragOriginIndex / mapInfo.sizeX);

			CopySelectedTiles(diff, diffX, diffY, layerForCopying);
			// Both counters are rebuilt by full scans after the copy, then cut mode, the target,
			// the selection and the layer choice are reset.
			UpdateHQCounter();
			UpdateUnitCounter();

			deleteAfterPaste = false;

			mapTiles[targetIndexForPaste].Select(false);
			targetIndexForPaste = -1;
			UndoSelection();
			PaintNow();
			layerForCopying = 0;
			GC.Collect();
		}

		/// <summary>
		/// Applies the offset to each selected tile, where position index selects the matching
		/// clipboard and backup entries. Targets outside the tile list or wrapped across a row edge
		/// are skipped.
		/// </summary>
		private void CopySelectedTiles(int diff, int diffX, int diffY, int layer)
		{
			int originIndex;
			int targetIndex;
			Boolean inconsistency = false;
			for(int index = 0; index < selectedTiles.Count; ++index)
			{
				originIndex = selectedTiles[index];
				targetIndex = selectedTiles[index] + diff;
				if (targetIndex >= 0 && targetIndex < mapTiles.Count &&
					IsInsideMap(targetIndex, originIndex, diffX, diffY))
				{
					Boolean copyPossible = false;
					if (deleteAfterPaste)
					{
						// For a cut the original has already been cleared, so feasibility is
						// checked against the backed-up tile.
						copyPossible = SimulateCopying(backupMovedTiles[index], mapTiles[targetIndex], layer); 
					}
					else
					{
						copyPossible = SimulateCopying(mapTiles[originIndex], mapTiles[targetIndex], layer);
					}
										
						
					if (copyPossible)
					{
						// Base data of the target is cleared only when the building layer is
						// copied.
						if ((layer & Declarations.BuildingLayer) != 0)
							mapTiles[targetIndex].ClearBasisData();
						//copy units
						if (layer == Declarations.UnitsLayer ||
							layer == Declarations.GroundUnitsLayer || 
							layer == Declarations.BuildingsUnitsLayer || 
							layer == Declarations.AllLayers)
						{
								// Units are written first and the unit lists are rescanned after
								// each tile.
								mapTiles[targetIndex].SetIndexLookupTable(clipboard[index].GetIndexLookupTable(Declarations.UnitPageIndex), Declarations.UnitPageIndex);
							UpdateUnitCounter();
						}

						//copy terrain
						if (layer == Declarations.GroundLayer ||
							layer == Declarations.GroundBuildingsLayer || 
							layer == Declarations.GroundUnitsLayer || 
							layer == Declarations.AllLayers)
						{
							mapTiles[targetIndex].SetIndexLookupTable(clipboard[index].GetIndexLookupTable(Declarations.TerrainPageIndex), Declarations.TerrainPageIndex);
							mapTiles[targetIndex].SetDirection(clipboard[index].GetDirection());
						}

						//copy building
						if (layer == Declarations.BuildingLayer ||
							layer == Declarations.GroundBuildingsLayer || 
							layer == Declarations.BuildingsUnitsLayer ||
							layer == Declarations.AllLayers)
						{
							mapTiles[targetIndex].SetIndexLookupTable(clipboard[index].GetIndexLookupTable(Declarations.BuildingsPageIndex), Declarations.BuildingsPageIndex);
							// A pasted building forces the target terrain to UrbanIndex,
							// overriding terrain copied just before, and brings its base data with
							// it.
							if (clipboard[index].GetIndexLookupTable(Declarations.BuildingsPageIndex) != -1)
							{
								mapTiles[targetIndex].SetIndexLookupTable(Declarations.UrbanIndex, Declarations.TerrainPageIndex);
								mapTiles[targetIndex].SetBasisData(clipboard[index].GetBasisData());
								UpdateHQCounter();
							}
						}
					}
					else
					{
						// A refused move puts the original tile back; any refusal unmarks the tile
						// and triggers one message after the loop.
						if (deleteAfterPaste)
						{
							RestoreFromBackup(originIndex, index);
						}
						inconsistency = true;
						mapTiles[selectedTiles[index]].Select(false);
					}
				}
				else if (deleteAfterPaste && !(selectedTiles.Contains(originIndex - diff) && IsInsideMap(originIndex, originIndex - diff, diffX, diffY)))
				{
					// A moved tile that lands outside the map stays where it was, unless another
					// moved tile lands there.
					RestoreFromBackup(originIndex, index);
				}
			}
			if (inconsistency)
			{
				FwMessageBox fwmb = new FwMessageBox(nLocale("Cant copy"), nLocale("Info"));
				fwmb.Show();
			}
		}
	}
}
