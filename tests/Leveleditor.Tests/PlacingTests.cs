/*
 * Checks what placing with the toolbox does on a fresh map. Covers which terrain a unit may stand
 * on, keeping terrain under buildings and units, the unit limit, headquarters, drag painting and
 * turning terrain.
 */
using System.Windows.Forms;
using Xunit;

namespace Leveleditor.Tests
{
	public class PlacingTests : EditorTest
	{
		public PlacingTests()
		{
			NewMap();
		}

		[Fact]
		public void UnitIsPlacedOnlyOnTerrainItMayStandOn()
		{
			// Tile 5 becomes sea first, so the test can check a unit refused there and one
			// accepted.
			Place(0, Declarations.SeeIndex, 5);
			Place(2, 8, 5);        // tank blue
			Assert.Equal(Cursors.No, Map.Cursor);
			Assert.Equal(-1, Tile(5).GetIndexLookupTable(Declarations.UnitPageIndex));
			Place(2, 12, 5);       // combat helicopter blue
			Assert.Equal(46, Tile(5).GetIndexLookupTable(Declarations.UnitPageIndex));
			// One unit placed against the default limit of 20 leaves 19.
			Assert.Equal("19", Field<Label>("unitsPlayer1Counter").Text);
		}

		[Fact]
		public void TerrainIsNotChangedUnderABuildingOrUnderAUnitThatMayNotStandOnIt()
		{
			Place(1, 1, 3);        // city blue
			Place(2, 8, 4);        // tank blue
			Place(0, Declarations.SeeIndex, 3, 4);
			Assert.Equal(Declarations.UrbanIndex, Tile(3).GetIndexLookupTable(Declarations.TerrainPageIndex));
			Assert.Equal(Declarations.UrbanIndex, Tile(4).GetIndexLookupTable(Declarations.TerrainPageIndex));
			// Even a unit that may stand on gravel does not let gravel replace the urban tile
			// under the building.
			Place(2, 0, 3);        // soldier blue, who may stand on gravel
			Place(0, 0, 3);        // gravel
			Assert.Equal(Declarations.UrbanIndex, Tile(3).GetIndexLookupTable(Declarations.TerrainPageIndex));
		}

		[Fact]
		public void SideReachingTheUnitLimitHasItsUnitButtonsDisabled()
		{
			// A limit of 2 is reached by the two soldiers, disabling that side's unit buttons (0
			// and 8) but not the other side's (1).
			Info.maxUnitsPerPlayer = 2;
			Place(2, 0, 17, 18);   // two soldiers blue
			Assert.Equal("0", Field<Label>("unitsPlayer1Counter").Text);
			Assert.False(Buttons(2)[0].Enabled);
			Assert.False(Buttons(2)[8].Enabled);
			Assert.True(Buttons(2)[1].Enabled);
			Assert.Null(Field<string>("pictureTooltipImage"));
		}

		[Fact]
		public void HeadquartersOfOneSideOverTheOthersClearsTheOthersFlag()
		{
			Place(1, 6, 3);
			Assert.True(Info.hasHQ1);
			Assert.False(Buttons(1)[6].Enabled);
			// The red headquarters on the same tile replaces the blue one, so the blue flag and
			// button are freed.
			Place(1, 7, 3);
			Assert.False(Info.hasHQ1);
			Assert.True(Info.hasHQ2);
			Assert.True(Buttons(1)[6].Enabled);
			Assert.False(Buttons(1)[7].Enabled);
		}

		[Fact]
		public void BuildingTurnsItsTileToUrban()
		{
			Place(0, 0, 9);        // gravel
			Place(1, 3, 9);        // base neutral
			Assert.Equal(Declarations.UrbanIndex, Tile(9).GetIndexLookupTable(Declarations.TerrainPageIndex));
			Assert.Equal(29, Tile(9).GetIndexLookupTable(Declarations.BuildingsPageIndex));
		}

		[Fact]
		public void DragPaintSetsEveryTilePassed()
		{
			// No tiles are given, so this only picks the gravel tool.
			Place(0, 0);
			Call("BeginDragMap", Map, At(1, MouseButtons.Left));
			Call("MouseOver", Map, At(2, MouseButtons.Left));
			Call("MouseOver", Map, At(3, MouseButtons.Left));
			Call("MapMouseUp", Map, At(3, MouseButtons.Left));
			// Moving with no button held paints nothing, so tile 4 keeps the urban terrain of a
			// new map.
			Call("MouseOver", Map, At(4, MouseButtons.None));
			for (int i = 1; i <= 4; i++)
				Assert.Equal(i < 4 ? 0 : Declarations.UrbanIndex, Tile(i).GetIndexLookupTable(Declarations.TerrainPageIndex));
		}

		[Fact]
		public void RightClickTurnsTheTerrainToolAndTheTileIsSavedWithThatDirection()
		{
			Place(0, 10);          // road
			// Two right clicks turn the road tool two quarter steps, Left to Up to Right.
			Click(6, MouseButtons.Right);
			Click(6, MouseButtons.Right);
			Click(6);
			Assert.Equal(MapTile.Direction.Right, Tile(6).GetDirection());
			Key(Keys.Escape);
			Assert.Equal(-1, Field<int>("toolButtonSelected"));
			// With no tool, a right click turns the tile itself one step, Left to Up.
			Click(7, MouseButtons.Right);
			Assert.Equal(MapTile.Direction.Up, Tile(7).GetDirection());
			string[] tiles = MapAttribute(SaveTo("turned"), "Tile").Split('-');
			Assert.Equal("KC", tiles[6]);
			Assert.Equal("EB", tiles[7]);
		}
	}
}
