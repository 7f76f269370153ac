/*
 * Checks startup and map files. Covers reading or rebuilding the settings file, locale texts in
 * both languages, new-map creation and its failure on a missing texture, saving and reloading a
 * map, refusing a map whose tile count does not match its size, and validation on save. Except
 * where a test calls NewMap itself, tests start from the window as it was constructed.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Leveleditor.Tests
{
	public class StartAndMapFileTests : EditorTest
	{
		[Fact]
		public void StartReadsTheSettingsAndAnswersLocaleTexts()
		{
			Assert.Equal(GameFolder, Call("GetUserDataPath"));
			Assert.Equal("Grassland", MainWindow.nLocale("Urban"));
			// An unknown id gives an error text naming it rather than throwing.
			Assert.Equal("Error: LocaleId nothing could not be found.", MainWindow.nLocale("nothing"));
			// isEnglish is static, so it is set back to true at the end for later tests.
			MainWindow.isEnglish = false;
			Assert.Equal("Grasland", MainWindow.nLocale("Urban"));
			Assert.Equal("Fehler: Die LocaleId nothing konnte nicht gefunden werden.", MainWindow.nLocale("nothing"));
			MainWindow.isEnglish = true;
		}

		[Fact]
		public void FirstStartInGermanFallsBackToTheProgramFolderAndWritesTheSettings()
		{
			// Without a settings file, the window is rebuilt under a German UI culture.
			File.Delete(SettingsFile);
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
			try {
				w.Dispose();
				w = new MainWindow();
			}
			finally {
				// Restored in finally, so a failing constructor does not leave the thread German.
				Thread.CurrentThread.CurrentUICulture = culture;
			}
			Assert.False(MainWindow.isEnglish);
			Assert.Contains(MainWindow.nLocale("errorReadingRegistryKey"), Messages());
			Assert.Contains("Das Installationsverzeichnis", MainWindow.nLocale("errorReadingRegistryKey"));
			// The program folder is written back as the data path, with a trailing slash.
			Assert.Contains("path=\"" + Application.StartupPath + "/\"", File.ReadAllText(SettingsFile));
			MainWindow.isEnglish = true;
		}

		[Fact]
		public void BrokenSettingsFileIsReported()
		{
			// The Settings element is left unclosed; the error is reported, yet the path "/x/" is
			// still read.
			File.WriteAllText(SettingsFile, "<Settings><Path><ProjPath path=\"/x/\"/></Path>");
			w.Dispose();
			w = new MainWindow();
			Assert.Contains(MainWindow.nLocale("User settings currupt"), Messages());
			Assert.Equal("/x/", Call("GetUserDataPath"));
		}

		[Fact]
		public void NewMapFailsWhenAToolboxImageIsMissing()
		{
			File.Delete(GameFolder + "textures/base_red.png");
			NewMap();
			Assert.Contains("Could not load file " + GameFolder + "textures/base_red.png !", Messages());
			Assert.Contains(MainWindow.nLocale("newMapCreationFailed"), Messages());
			// The failed creation leaves the building page without buttons.
			Assert.Empty(Buttons(1));
		}

		[Fact]
		public void NewMapIsGrasslandWithAllToolboxPagesFilled()
		{
			// Ctrl+N builds the same 16 by 16 grassland as NewMap, with 26, 8 and 22 buttons on
			// the three pages.
			Key(Keys.Control | Keys.N);
			Assert.Equal(16 * 16, Field<System.Collections.Generic.List<MapTile>>("mapTiles").Count);
			for (int i = 0; i < 256; i++)
				Assert.Equal(Declarations.UrbanIndex, Tile(i).GetIndexLookupTable(Declarations.TerrainPageIndex));
			Assert.Equal(26, Buttons(0).Count);
			Assert.Equal(8, Buttons(1).Count);
			Assert.Equal(22, Buttons(2).Count);
			Assert.Equal("userMap", Info.mapName);
			Assert.Equal("20", Field<Label>("unitsPlayer1Counter").Text);
		}

		[Fact]
		public void SavedMapOpensWithTheSameContent()
		{
			NewMap();
			Place(1, 6, 0);        // headquarters blue
			Place(1, 7, 1);        // headquarters red
			Place(1, 4, 2);        // base blue
			Place(2, 0, 17);       // soldier blue
			Place(2, 9, 18);       // tank red
			Key(Keys.Escape);
			ShowPage(0);
			// With no tool and the terrain page shown, the right click turns tile 20 one step, to
			// Up.
			Click(20, MouseButtons.Right);
			Tile(2).SetBasisData(new System.Collections.Generic.List<string> { "A", "E" });
			Tile(2).SetMustCapture(true);
			Info.moneyPlayer1 = 1234;
			Info.mapName = "Isle";
			string file = SaveTo("roundtrip");
			// The map has both headquarters, so it is saved as validated.
			Assert.Equal("true", MapAttribute(file, "validated"));

			Call("LoadMap", file);
			Assert.Equal(Declarations.HQId, Tile(0).GetIndexLookupTable(Declarations.BuildingsPageIndex));
			Assert.Equal(Declarations.HQId + 1, Tile(1).GetIndexLookupTable(Declarations.BuildingsPageIndex));
			Assert.Equal(30, Tile(2).GetIndexLookupTable(Declarations.BuildingsPageIndex));
			Assert.Equal(new[] { "A", "E" }, Tile(2).GetBasisData());
			Assert.True(Tile(2).GetMustCaptureFlag());
			Assert.Equal(34, Tile(17).GetIndexLookupTable(Declarations.UnitPageIndex));
			Assert.Equal(43, Tile(18).GetIndexLookupTable(Declarations.UnitPageIndex));
			Assert.Equal(MapTile.Direction.Up, Tile(20).GetDirection());
			Assert.Equal(1234, Info.moneyPlayer1);
			Assert.Equal("Isle", Info.mapName);
			Assert.True(Info.hasHQ1 && Info.hasHQ2);
			// One red unit against the default limit of 20 leaves 19.
			Assert.Equal("19", Field<Label>("unitsPlayer2Counter").Text);
			Assert.False(Buttons(1)[6].Enabled);
		}

		[Fact]
		public void MapWhoseTilesDoNotMatchItsSizeIsRefused()
		{
			NewMap();
			string file = SaveTo("broken");
			// A 16 by 15 size expects 240 tiles, but the file still holds 256.
			File.WriteAllText(file, File.ReadAllText(file).Replace("MapSize=\"16 16\"", "MapSize=\"16 15\""));
			Call("LoadMap", file);
			Assert.Contains("Error while loading map!", Messages());
			// The refused load leaves no tiles and no unit buttons.
			Assert.Empty(Field<System.Collections.Generic.List<MapTile>>("mapTiles"));
			Assert.Empty(Buttons(2));
		}

		[Fact]
		public void MapWithoutHeadquartersIsSavedUnvalidated()
		{
			NewMap();
			// Units on both sides but no headquarters: the map is saved with validated="false" and
			// a notice.
			Place(2, 0, 17);
			Place(2, 1, 18);
			string file = SaveTo("novalid");
			Assert.Equal("false", MapAttribute(file, "validated"));
			Assert.Contains(MainWindow.nLocale("Validating failed"), Messages());
		}
	}
}
