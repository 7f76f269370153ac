/*
 * Checks selection and block editing on a fresh map. Covers click toggling, rubber-band and
 * select-all, copy, cut and paste, dragging a unit, layer-limited delete and fill. Copy and paste
 * go through the CopySelection and PasteAt helpers, which set the fields the key handlers would.
 */
using System.Windows.Forms;
using Xunit;

namespace Leveleditor.Tests
{
	public class SelectionTests : EditorTest
	{
		public SelectionTests()
		{
			NewMap();
		}

		private int Unit(int tile) { return Tile(tile).GetIndexLookupTable(Declarations.UnitPageIndex); }
		private int Building(int tile) { return Tile(tile).GetIndexLookupTable(Declarations.BuildingsPageIndex); }
		private int Terrain(int tile) { return Tile(tile).GetIndexLookupTable(Declarations.TerrainPageIndex); }

		[Fact]
		public void ClickTogglesRubberBandSelectsARectangleAndCtrlASelectsAll()
		{
			Click(5);
			Assert.True(Tile(5).IsSelected());
			Click(5);
			Assert.False(Tile(5).IsSelected());
			Assert.Empty(Selected);

			SetField("drawingBox", true);
			// Drawing a box from tile 35 (column 3, row 2) to tile 17 (column 1, row 1) selects
			// columns 1 to 3 of rows 1 and 2.
			Field<RubberBand>("selectionRect").leftUp = At(35, MouseButtons.Left).Location;
			Call("MapMouseUp", Map, At(17, MouseButtons.Left));
			Assert.Equal(new[] { 17, 18, 19, 33, 34, 35 }, Selected.ToArray());
			SetField("drawingBox", true);
			Field<RubberBand>("selectionRect").leftUp = At(2, MouseButtons.Left).Location;
			// An x of -100 lies left of the map, so the box is cut at column 0 and selects tiles 0
			// to 2.
			Call("MapMouseUp", Map, new MouseEventArgs(MouseButtons.Left, 1, -100, 5, 0));
			Assert.Equal(new[] { 0, 1, 2 }, Selected.ToArray());

			Key(Keys.Control | Keys.A);
			// Ctrl+A selects all 256 tiles of the 16 by 16 map.
			Assert.Equal(256, Selected.Count);
			Call("DeselectAllButton", w, System.EventArgs.Empty);
			Assert.Empty(Selected);
			Assert.False(Tile(35).IsSelected());
		}

		[Fact]
		public void PastedBlockKeepsItsShapeAndLayers()
		{
			Place(2, 0, 17);
			Place(1, 1, 18);
			Place(0, 0, 33);
			Key(Keys.Escape);
			Click(17); Click(18); Click(33); Click(34);
			CopySelection(false);
			// The block 17, 18, 33, 34 is moved by 100 - 17 = 83 to 100, 101, 116, 117, keeping
			// its shape. The source keeps its unit, and the side now has 2 units.
			PasteAt(100);
			Assert.Equal(34, Unit(100));
			Assert.Equal(27, Building(101));
			Assert.Equal(0, Terrain(116));
			Assert.Equal(Declarations.UrbanIndex, Terrain(117));
			Assert.Equal(34, Unit(17));
			Assert.Equal(2, Info.numUnitsPlayer1);
			Assert.Empty(Selected);
		}

		[Fact]
		public void HeadquartersAreMovedNotCopied()
		{
			Place(1, 6, 17);
			Key(Keys.Escape);
			Click(17);
			CopySelection(false);
			// Pasting moves the headquarters from 17 to 40 with a notice, so the side still has
			// exactly one.
			PasteAt(40);
			Assert.Equal(Declarations.HQId, Building(40));
			Assert.Equal(-1, Building(17));
			Assert.Contains(MainWindow.nLocale("Headquarters not copied"), Messages());
			Assert.True(Info.hasHQ1);
			Click(40);
			CopySelection(false);
			// Copying the headquarters again and then pressing Escape clears the side's
			// headquarters flag.
			Key(Keys.Escape);
			Assert.False(Info.hasHQ1);
		}

		[Fact]
		public void CopyPastTheUnitLimitIsRefused()
		{
			Info.maxUnitsPerPlayer = 2;
			Place(2, 0, 17);
			Place(2, 2, 18);
			Key(Keys.Escape);
			Click(17); Click(18);
			CopySelection(false);
			// Copying two more units with a limit of 2 is refused as a whole: nothing lands on 60
			// or 61.
			PasteAt(60);
			Assert.Contains(MainWindow.nLocale("Copying to many units"), Messages());
			Assert.Equal(-1, Unit(60));
			Assert.Equal(-1, Unit(61));
			Assert.Empty(Selected);
		}

		[Fact]
		public void CutTilesThatBreakTheRulesAreRestored()
		{
			Place(0, Declarations.SeeIndex, 61);
			Place(2, 8, 17);       // tank blue
			Place(2, 0, 18);       // soldier blue
			Key(Keys.Escape);
			Click(17); Click(18);
			// With only the units layer checked, the cut takes the units and leaves buildings and
			// terrain.
			Field<CheckBox>("allLayersCheckbox").Checked = false;
			Field<CheckBox>("unitsLayerCheckbox").Checked = true;
			CopySelection(true);
			Assert.Equal(-1, Unit(17));
			// 17 and 18 land on 61 and 62. Tile 61 is sea, so the tank goes back to 17, while the
			// soldier moves to 62 and leaves 18.
			PasteAt(61);
			Assert.Equal(42, Unit(17));
			Assert.Equal(-1, Unit(61));
			Assert.Equal(34, Unit(62));
			Assert.Equal(-1, Unit(18));
			Assert.Contains(MainWindow.nLocale("Cant copy"), Messages());
			Assert.Equal(2, Info.numUnitsPlayer1);
		}

		[Fact]
		public void CutTilesLandingOutsideTheMapStayWhereTheyWere()
		{
			Place(2, 0, 5, 6);     // soldiers blue
			Key(Keys.Escape);
			Click(5); Click(6);
			CopySelection(true);
			// Tile 5 lands on 15, but tile 6 would land on 16, which is column 0 of the next row,
			// so it stays at 6.
			PasteAt(15);
			Assert.Equal(34, Unit(15));
			Assert.Equal(-1, Unit(5));
			Assert.Equal(34, Unit(6));
			Assert.Equal(-1, Unit(16));
		}

		[Fact]
		public void DraggedUnitMovesToAFreeTile()
		{
			Place(2, 1, 17);       // soldier red
			Key(Keys.Escape);
			Drag(17, 40);
			Assert.Equal(35, Unit(40));
			Assert.Equal(-1, Unit(17));
			// The dragged unit's tile is also updated in that side's tile list.
			Assert.Equal(new[] { 40 }, Field<System.Collections.Generic.List<int>>("tilesWithUnitsPlayer2").ToArray());
		}

		[Fact]
		public void DeleteClearsOnlyTheCheckedLayers()
		{
			Place(1, 1, 20);
			Place(2, 0, 20);
			Place(1, 6, 21);
			Key(Keys.Escape);
			Click(20); Click(21);
			Field<CheckBox>("allLayersCheckbox").Checked = false;
			Field<CheckBox>("unitsLayerCheckbox").Checked = true;
			// Only the unit on 20 goes; the building stays, and player 1's free count returns to
			// 20.
			Key(Keys.Delete);
			Assert.Equal(-1, Unit(20));
			Assert.Equal(27, Building(20));
			Assert.Equal("20", Field<Label>("unitsPlayer1Counter").Text);
			Click(21);
			Field<CheckBox>("buildingsLayerCheckbox").Checked = true;
			// With buildings checked too, the headquarters on 21 is removed, freeing its flag and
			// button.
			Key(Keys.Delete);
			Assert.Equal(-1, Building(21));
			Assert.False(Info.hasHQ1);
			Assert.True(Buttons(1)[6].Enabled);
		}

		[Fact]
		public void FillSkipsTilesWithABuildingAndNeedsTheTerrainPage()
		{
			Place(1, 0, 30);
			Place(2, 0, 30);       // soldier blue, who may stand on the fill terrain
			Key(Keys.Escape);
			// Fill first refuses an empty selection, then a page other than terrain.
			Call("FillSelectedTiles", w, System.EventArgs.Empty);
			Assert.Contains(MainWindow.nLocale("No tiles selected"), Messages());
			Click(30); Click(31);
			Call("FillSelectedTiles", w, System.EventArgs.Empty);
			Assert.Contains(MainWindow.nLocale("Wrong layer"), Messages());
			ShowPage(0);
			OnDialog<SelectTemplateDialog>(d => {
				d.selectTerrainBox.Items[0].Selected = true;
				d.DialogResult = DialogResult.OK;
			});
			Call("FillSelectedTiles", w, System.EventArgs.Empty);
			Assert.Equal(Declarations.UrbanIndex, Terrain(30));
			// Tile 30 holds a building and keeps urban terrain; tile 31 gets the first terrain
			// entry.
			Assert.Equal(0, Terrain(31));
		}
	}
}
