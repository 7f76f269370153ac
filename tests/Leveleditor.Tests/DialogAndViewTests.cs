/*
 * Checks the map property dialog, base production editing, zooming, the overview frame and the
 * help key on a fresh map. Dialogs are answered through OnDialog, which must be set up before the
 * call that opens them, because that call blocks until the dialog closes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Leveleditor.Tests
{
	public class DialogAndViewTests : EditorTest
	{
		public DialogAndViewTests()
		{
			NewMap();
		}

		[Fact]
		public void PropertiesStoreNameMoneyAndLimit()
		{
			// With no units placed, the limit of 7 is shown unchanged as player 2's remaining
			// count.
			OnDialog<MapPropertyWindow>(d => {
				d.mapName.Text = "Isle";
				d.moneyPlayer1.Value = 1234;
				d.moneyPlayer2.Value = 99;
				d.unitsCounter.Value = 7;
				d.DialogResult = DialogResult.OK;
			});
			Call("RunMapPropertyDialog", w, System.EventArgs.Empty);
			Assert.Equal("Isle", Info.mapName);
			Assert.Equal(1234, Info.moneyPlayer1);
			Assert.Equal(99, Info.moneyPlayer2);
			Assert.Equal(7, Info.maxUnitsPerPlayer);
			Assert.Equal("7", Field<Label>("unitsPlayer2Counter").Text);
		}

		[Fact]
		public void LimitBelowThePlacedUnitsIsRaisedToTheirCount()
		{
			// Places three units with page 2, button 1, so a limit of 1 is too low.
			Place(2, 1, 17, 18, 19);
			OnDialog<MapPropertyWindow>(d => {
				d.unitsCounter.Value = 1;
				d.DialogResult = DialogResult.OK;
			});
			// Answers the notice the editor shows when it raises the limit.
			OnDialog<FwMessageBox>(m => m.DialogResult = DialogResult.OK);
			Call("RunMapPropertyDialog", w, System.EventArgs.Empty);
			// The limit becomes 3, the number already placed, leaving 0 free, so that side's unit
			// button is disabled.
			Assert.Equal(3, Info.maxUnitsPerPlayer);
			Assert.Equal("0", Field<Label>("unitsPlayer2Counter").Text);
			Assert.False(Buttons(2)[1].Enabled);
		}

		[Fact]
		public void BaseProductionSetOnOneBaseIsAppliedToAllBasesAndShownOverThem()
		{
			// Places bases on tiles 2 and 3; Escape drops the tool so the double click edits
			// rather than places.
			Place(1, 4, 2, 3);     // two bases blue
			Key(Keys.Escape);
			OnDialog<EditBasisDialog>(d => {
				// Checked items 0 and 4 are stored as the ids "A" and "E".
				d.checkedListBox1.SetItemChecked(0, true);
				d.checkedListBox1.SetItemChecked(4, true);
				d.applyAllBases.Checked = true;
				d.DialogResult = DialogResult.OK;
			});
			Call("MapTileDoubleClick", Map, At(2, MouseButtons.Left));
			Assert.Equal(new[] { "A", "E" }, Tile(2).GetBasisData());
			Assert.Equal(new[] { "A", "E" }, Tile(3).GetBasisData());
			Assert.True(Declarations.applyAllBases);
			Assert.Equal("Can build: Guardian, Terrain Tank", Call("GetBasisProductsText", 3));
			// Resets static state so later tests start without a shared production list.
			Declarations.applyAllBases = false;
			Declarations.productList.Clear();
		}

		[Fact]
		public void ZoomStepsBetweenQuarterAndFullSize()
		{
			Button zoomIn = Field<Button>("zoomInButton"), zoomOut = Field<Button>("zoomOutButton");
			Assert.False(zoomIn.Enabled);
			// Each step takes 16 px off the 64 px tile: 75% gives 48, so tile 17 (column 1, row 1)
			// starts at 48,48.
			Call("ZoomOut", w, System.EventArgs.Empty);
			Assert.Equal("75%", Field<Label>("zoomLabel").Text);
			Assert.Equal(new Rectangle(48, 48, 48, 48), Tile(17).GetRect());
			Call("ZoomOut", w, System.EventArgs.Empty);
			Call("ZoomOut", w, System.EventArgs.Empty);
			// Three steps down reach the 16 px minimum, where zoom out is disabled and the 16-tile
			// map is 256 px wide.
			Assert.Equal(16, Field<int>("zoomTileSize"));
			Assert.False(zoomOut.Enabled);
			Assert.Equal(16 * 16, Map.Width);
			for (int i = 0; i < 3; i++)
				Call("ZoomIn", w, System.EventArgs.Empty);
			Assert.Equal("100%", Field<Label>("zoomLabel").Text);
			Assert.False(zoomIn.Enabled);
			Assert.True(zoomOut.Enabled);
		}

		[Fact]
		public void OverviewFrameFollowsTheScrolledMap()
		{
			Rectangle before = Field<Rectangle>("overviewRect");
			Call("MapScroll", w, new ScrollEventArgs(ScrollEventType.SmallIncrement, 0, 64, ScrollOrientation.HorizontalScroll));
			Call("MapScroll", w, new ScrollEventArgs(ScrollEventType.ThumbTrack, 64, 300, ScrollOrientation.VerticalScroll));
			// Only the horizontal scroll of 64 shows in the frame; the vertical thumb-track event
			// leaves its Y unchanged.
			Assert.Equal(new Point(before.X + 64, before.Y), Field<Rectangle>("overviewRect").Location);
		}

		[Fact]
		public void HelpWithoutItsFileSaysItIsNotFound()
		{
			File.Delete(GameFolder + Declarations.helpFile);
			Key(Keys.F1);
			Assert.Contains(MainWindow.nLocale("helpNotFound"), Messages());
		}
	}
}
