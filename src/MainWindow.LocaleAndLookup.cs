/*
 * Builds the editor's two static lookup lists: the bilingual message texts and the tile table that
 * drives the toolbox. PrepareLocaleTexts fills messageBoxTexts, and nLocale searches it, picking
 * the German or English text by MainWindow.isEnglish. FillLookupTable must run after that, because
 * the Create*Content methods build tooltips through nLocale. It reads three data tables from an
 * XML reader in fixed order (terrain, buildings, units) and turns every row into one or more
 * TileLookup entries, adding per-owner copies for buildings and units. The Find* and GetAllUnits
 * helpers then scan lookupTable linearly, each returning the first match.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Diagnostics;
using System.IO;

using Microsoft.Win32;		// for reading registry key

namespace Leveleditor
{
	/// <summary>
	/// Hier wird der Editor definiert.
	/// </summary>
	public partial class MainWindow : System.Windows.Forms.Form
	{
		/// <summary>
		/// Stores localized texts in member array.
		/// </summary>
		private void PrepareLocaleTexts() {
			// Assigning a new list replaces any earlier contents, so calling this again rebuilds
			// the table rather than appending duplicates. It must run before the first nLocale
			// call, since nLocale reads this list directly.
			messageBoxTexts = new List<Declarations.LocaleInfo>();
			
			// Each entry starts from a new LocaleInfo before its id and both texts are set. The id
			// is the key callers pass to nLocale. Order of additions only matters when an id
			// repeats, since nLocale returns the first entry it finds.
			Declarations.LocaleInfo tmp = new Declarations.LocaleInfo();
			tmp.id = "Error";
			tmp.textDe = "Fehler";
			tmp.textEn = "Error";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Info";
			tmp.textDe = "Hinweis";
			tmp.textEn = "Information";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Attention";
			tmp.textDe = "Warnung";
			tmp.textEn = "Attention";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "No target set";
			tmp.textDe = "Kein Ziel für den Kopiervorgang gesetzt! Bitte ein Feld anklicken.";
			tmp.textEn = "No target for copying set! Please select target tile via click.";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Save";
			tmp.textDe = "Speichern war nicht erfolgreich!";
			tmp.textEn = "Error while saving map!";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Load";
			tmp.textDe = "Beim Einlesen der Karte ist ein Fehler aufgetreten!";
			tmp.textEn = "Error while loading map!";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "cut in progress";
			tmp.textDe = "Markierter Bereich wird ausgeschnitten ... (Esc bricht den Vorgang ab)";
			tmp.textEn = "Cutting selected tiles ... (press Esc to abort)";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "copy in progress";
			tmp.textDe = "Markierter Bereich wird kopiert ... (Esc bricht den Vorgang ab)";
			tmp.textEn = "Copying selected tiles ... (press Esc to abort)";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "paste in progress";
			tmp.textDe = "Markierter Bereich wird eingefügt ...";
			tmp.textEn = "Pasting selected tiles ...";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Update";
			tmp.textDe = "SVN Update auf Future Wars machen!";
			tmp.textEn = "Do SVN update on future wars project!";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "newMapCreationFailed";
			tmp.textDe = "Fehler beim Erstellen der neuen Karte!";
			tmp.textEn = "Error during map creation!";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Terrain not found";
			tmp.textDe = "Das ausgewählte Terrain konnte nicht zugeordnet werden!";
			tmp.textEn = "No associated template for terrain found!";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Wrong layer";
			tmp.textDe = "Nur in der Terrainebene möglich!";
			tmp.textEn = "Feature only supported in terrain layer!";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "No tiles selected";
			tmp.textDe = "Es sind keine Felder in der Karte selektiert!";
			tmp.textEn = "No selected tiles!";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Negative map size";
			tmp.textDe = "Die neue Kartengröße ware nicht größer als 0! Der Vorgang wird abgebrochen.";
			tmp.textEn = "New map size is negative or zero! Aborting resizing request.";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			// This entry and the next are sentence fragments with leading or trailing spaces
			// rather than full messages, so they read correctly only when joined around inserted
			// text.
			tmp.id = "File not found a";
			tmp.textDe = "Die Datei ";
			tmp.textEn = "Could not load file ";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "File not found b";
			tmp.textDe = " konnte nicht gefunden werden!";
			tmp.textEn = " !";
			MainWindow.messageBoxTexts.Add(tmp);
						
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Headquarters not copied";
			tmp.textDe = "Hauptquartiere können nicht kopiert werden, da sie nur einmal pro Karte vorkommen dürfen! Das Hauptquartier wurde verschoben.";
			tmp.textEn = "You can not copy headquarters! HQ was moved instead.";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Validating failed";
			tmp.textDe = "Die Karte hat die Validierung nicht bestanden! Jeder Spieler muss ein Hauptquartier und mind. eine Einheit besitzen, damit die Karte im Spiel ausgewählt werden kann.";
			tmp.textEn = "Map couldn't be validated! You can only use maps in the game where every player has a headquarter and at least one unit.";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Map size wrong";
			tmp.textDe = "Anzahl der Kartenfelder stimmt nicht mit der Kartengröße überein!";
			tmp.textEn = "Number of map tiles doesn't match map size!";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "User settings currupt";
			tmp.textDe = "Die Benutzereinstellungen sind kaputt. Es werden die Standardwerte benutzt!";
			tmp.textEn = "Broken user preferences. Fallback to default values!";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Crop map warning";
			tmp.textDe = "Das Verkleinern der Karte kann zum Verlust von Levelinformationen führen. Wirklich fortfahren?";
			tmp.textEn = "You may loose some parts of the map. Continue?";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Current base type";
			tmp.textDe = "Produzierte Einheiten: ";
			tmp.textEn = "Can build: ";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Must capture status";
			tmp.textDe = "Siegbedingung: ";
			tmp.textEn = "Must caputer to win: ";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "MaxSizeReached";
			tmp.textDe = "Die angegebene Größenänderung vergrößert die Karte auf über 32*32 Felder. Der Vorgang wird abgebrochen.";
			tmp.textEn = "Resulting map size is bigger than 32*32 tiles. The map size will remain unchanged.";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "unit counter warning";
			tmp.textDe = "Der gewünschte Wert für die Einheitenanzahl kann nicht übernommen werden, da bereits mehr Einheiten gesetzt sind. Der neue Wert beträgt ";
			tmp.textEn = "Your selected unit count could not be set, because there are already more units in your map. The new value is ";
			MainWindow.messageBoxTexts.Add(tmp);
			
			tmp = new Declarations.LocaleInfo();
			tmp.id = "Below min map size";
			tmp.textDe = "Die minimale Kartengröße wäre unterschritten. Der Vorgang wird abgebrochen.";
			tmp.textEn = "Process will be aborted because resulting map size would be below minimum size.";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			// Entries from here on include plain UI labels, not just message box texts. The same
			// list serves every localized string the editor needs.
			tmp.id = "Speichern";
			tmp.textDe = "Speichern";
			tmp.textEn = "Save";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Open";
			tmp.textDe = "Öffnen";
			tmp.textEn = "Open";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "OpenMap";
			tmp.textDe = "Karte öffnen";
			tmp.textEn = "Open map";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "SaveMap";
			tmp.textDe = "Karte speichern";
			tmp.textEn = "Save map";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "No maps found";
			tmp.textDe = "Es existieren noch keine Karten!";
			tmp.textEn = "No maps existing!";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "DeleteMap";
			tmp.textDe = "Karte löschen";
			tmp.textEn = "Delete map";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Delete";
			tmp.textDe = "Löschen";
			tmp.textEn = "Delete";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "MapIsOpen";
			tmp.textDe = "Die Karte wird gerade benutzt und kann daher nicht gelöscht werden!";
			tmp.textEn = "You can't delete a map that is in use!";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Copying to many units";
			tmp.textDe = "Das Kopieren dieser Einheiten überschreitet die zulässige Maximalanzahl an Einheiten! Bitte triff eine andere Auswahl.";
			tmp.textEn = "Copying these units would produce too many units for this map! Please adjust your selection.";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "NoMoreUnits";
			tmp.textDe = "Keine weiteren Einheiten verfügbar!";
			tmp.textEn = "No more units available!";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			// These suffixes start with a space because the Create*Content methods append them
			// directly to a localized name. For example, "Base" plus "Spieler1" yields "Fabrik
			// (Alpha Patrol)" in German. MyReplace later swaps one suffix for another to derive
			// the owner variants.
			tmp.id = "neutral";
			tmp.textDe = " (neutral)";
			tmp.textEn = " (neutral)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Spieler1";
			tmp.textDe = " (Alpha Patrol)";
			tmp.textEn = " (Alpha Patrol)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Spieler2";
			tmp.textDe = " (Mecha Force)";
			tmp.textEn = " (Mecha Force)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			// From here the ids match names found in the data tables' Tooltip column. This lets
			// CreateTerrainContent, CreateBuildingContent and CreateUnitContent translate a cell
			// value straight into a display name.
			tmp.id = "Urban";
			tmp.textDe = "Grasland";
			tmp.textEn = "Grassland";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Gravel";
			tmp.textDe = "Geröllwüste";
			tmp.textEn = "Rocks";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Wood";
			tmp.textDe = "Wald";
			tmp.textEn = "Woods";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Lake";
			tmp.textDe = "See";
			tmp.textEn = "Lake";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "MapBorder";
			tmp.textDe = "Kartenrand";
			tmp.textEn = "Map border";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Soldier";
			tmp.textDe = "Guardian";
			tmp.textEn = "Guardian";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Bazooka";
			tmp.textDe = "Trooper";
			tmp.textEn = "Trooper";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Scout";
			tmp.textDe = "Patrol";
			tmp.textEn = "Patrol";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Troop carrier";
			tmp.textDe = "Hopper";
			tmp.textEn = "Hopper";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Tank";
			tmp.textDe = "Terrain Tank";
			tmp.textEn = "Terrain Tank";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Super tank";
			tmp.textDe = "Brute Tank";
			tmp.textEn = "Brute Tank";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Combat helicopter";
			tmp.textDe = "Raptor";
			tmp.textEn = "Raptor";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Cargo helicopter";
			tmp.textDe = "Drop Ship";
			tmp.textEn = "Drop Ship";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Flak";
			tmp.textDe = "Stormraiser";
			tmp.textEn = "Stormraiser";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Cannon";
			tmp.textDe = "Atomizer";
			tmp.textEn = "Atomizer";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Rocket launcher";
			tmp.textDe = "Launcher";
			tmp.textEn = "Launcher";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "City";
			tmp.textDe = "Stadt";
			tmp.textEn = "City";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Base";
			tmp.textDe = "Fabrik";
			tmp.textEn = "Factory";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Headquarters";
			tmp.textDe = "Hauptquartier";
			tmp.textEn = "Headquarters";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Gravel_Corner";
			tmp.textDe = "Geröllwüste (Ecke)";
			tmp.textEn = "Rocks (corner)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Gravel_small_Corner";
			tmp.textDe = "Geröllwüste (Ecke aussen)";
			tmp.textEn = "Rocks (small corner)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Gravel_Border";
			tmp.textDe = "Geröllwüste (Rand)";
			tmp.textEn = "Rocks (border)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "River_Branch";
			tmp.textDe = "Fluss (Abzweig)";
			tmp.textEn = "River (branch)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "River_End";
			tmp.textDe = "Fluss (Ende)";
			tmp.textEn = "End of river";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "River";
			tmp.textDe = "Fluss";
			tmp.textEn = "River";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "River_Turn";
			tmp.textDe = "Fluss (Kurve)";
			tmp.textEn = "Bend (river)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "River_Intersection";
			tmp.textDe = "Fluss (Kreuzung)";
			tmp.textEn = "Crossing (river)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Road_Branch";
			tmp.textDe = "Straße (Abzweig)";
			tmp.textEn = "Road branch";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Road_Bridge";
			tmp.textDe = "Brücke";
			tmp.textEn = "Bridge";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Road_End";
			tmp.textDe = "Straße (Ende)";
			tmp.textEn = "End of road";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Road";
			tmp.textDe = "Straße";
			tmp.textEn = "Road";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Road_Intersection";
			tmp.textDe = "Straße (Kreuzung)";
			tmp.textEn = "Crossing (road)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Road_Turn";
			tmp.textDe = "Straße (Kurve)";
			tmp.textEn = "Bend (road)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Wood_Corner";
			tmp.textDe = "Wald (Ecke)";
			tmp.textEn = "Wood (corner)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Wood_small_Corner";
			tmp.textDe = "Wald (Ecke aussen)";
			tmp.textEn = "Woods (small corner)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Wood_Border";
			tmp.textDe = "Wald (Rand)";
			tmp.textEn = "Woods (border)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Lake_Corner";
			tmp.textDe = "See (Ecke)";
			tmp.textEn = "Lake (corner)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Lake_small_Corner";
			tmp.textDe = "See (Ecke aussen)";
			tmp.textEn = "Lake (small corner)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Lake_Border";
			tmp.textDe = "See (Rand)";
			tmp.textEn = "Lake (border)";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "MapBorder";
			tmp.textDe = "Kartenrand";
			tmp.textEn = "Map border";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Lake_River";
			tmp.textDe = "Fluss in See";
			tmp.textEn = "River into lake";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "Cant copy";
			tmp.textDe = "Es konnten nicht alle Felder eingefügt werden.";
			tmp.textEn = "Can't paste all selected tiles.";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "confirmDeleteMap";
			tmp.textDe = "Willst du die Karte wirklich löschen? Die Daten gehen unwiderruflich verloren.";
			tmp.textEn = "Map will be lost and can not be restored! Continue?";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "overwriteUnsavedMap";
			tmp.textDe = "Soll die vorhandene Karte gespeichert werden, bevor sie von der neuen Karte überschrieben wird?";
			tmp.textEn = "New map will overwrite the current one. Save current map before new map creation?";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "errorReadingRegistryKey";
			tmp.textDe = "Das Installationsverzeichnis für Future Wars konnte nicht gefunden werden. Daher wird der Standard-Installationspfad gesetzt. Bitte im Optionsmenü überprüfen, ob der korrekte Pfad gesetzt ist.";
			tmp.textEn = "Installer directory for Future Wars not found! Falling back to default install path. Use options to set up the correct path.";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			// Both values end in a backslash, so they read as a folder name ready to be joined
			// with further path parts.
			tmp.id = "ApplicationName";
			tmp.textDe = "Leveleditor\\";
			tmp.textEn = "MapEditor\\";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "helpNotFound";
			tmp.textDe = "Die Hilfedatei zu Future Wars konnte nicht gefunden werden. Bitte überprüfe im Optionsmenü, ob der korrekte Installationspfad gesetzt ist.";
			tmp.textEn = "Help file for Future Wars not found! Check installation path in options dialog.";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "confirmOverwrite";
			tmp.textDe = "Vorhandene Karte überschreiben?";
			tmp.textEn = "Map already exists! Overwrite?";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			// The default file name differs by language. Under German settings a new map is called
			// neue_Karte, under English userMap.
			tmp.id = "neueKarteName";
			tmp.textDe = "neue_Karte";
			tmp.textEn = "userMap";
			MainWindow.messageBoxTexts.Add(tmp);

			tmp = new Declarations.LocaleInfo();
			tmp.id = "emptyFilename";
			tmp.textDe = "Bitte gib einen Dateinamen zum Speichern der Karte an!";
			tmp.textEn = "Please enter a file name to save the map!";
			MainWindow.messageBoxTexts.Add(tmp);			
		}
		
		
		/// <summary>
		/// Returns matching localized text from the stored locale texts
		/// </summary>
		/// <param name="id">Specifies the requested message element</param>
		/// <returns>string containing the localized text</returns>
		public static string nLocale(string id) {
			// iterate through locale entries
			for (int i=0; i < MainWindow.messageBoxTexts.Count; i++) {
				// The ids are compared with == on strings, which is an exact, case-sensitive
				// match. The scan is linear over the whole list on every call.
				if (MainWindow.messageBoxTexts[i].id == id) {
					
					// The language is read at call time, not at fill time. Switching isEnglish
					// therefore changes later results without rebuilding the list, but strings
					// built earlier, such as tooltips, keep their old language.
					if (MainWindow.isEnglish) {
						return MainWindow.messageBoxTexts[i].textEn;
					}
					
					return MainWindow.messageBoxTexts[i].textDe;
				}
			}
			
			// error handling
			if (MainWindow.isEnglish) {
				// An unknown id never yields null. It yields a readable error text containing the
				// id, in the current language. Such a text can end up as a tooltip and then fail
				// to match later lookups by tooltip.
				return "Error: LocaleId " + id + " could not be found.";
			}
			return "Fehler: Die LocaleId " + id + " konnte nicht gefunden werden.";
		}
		
		/// <summary>
		/// Refills lookupTable from three consecutive tables in the reader, in the fixed order
		/// TableTerrain, TableBuildings, TableUnit. Returns true only when all three toolbox pages
		/// could be set up afterwards.
		/// </summary>
		private bool FillLookupTable(ref XmlTextReader reader) {
			// Clearing first matters because the three Create*Content methods only append. Without
			// it, a second load would leave stale and duplicate tiles ahead of the new ones, and
			// the first-match Find* methods would return the old entries.
			lookupTable.Clear();
			
			int rowCount;
						
			// parse <TableTerrain>
			reader.Read();
			// The reader is advanced once before each table, so the three tables are expected back
			// to back in this order. The row count returned through the out parameter is not used.
			List<String> data =  ReadDataTable(ref reader, out rowCount, true, "TableTerrain");
			// The list is expected to carry the header row at index 0. An empty list makes data[0]
			// throw inside CreateTerrainContent.
			CreateTerrainContent(data);
			
			// parse <TableBuildings>
			reader.Read();
			data =  ReadDataTable(ref reader, out rowCount, true, "TableBuildings");
			CreateBuildingContent(data);
			
			// parse <TableUnit>
			reader.Read();
			data =  ReadDataTable(ref reader, out rowCount, true, "TableUnit");
			CreateUnitContent(data);
			
			// The && chain stops at the first setup that fails, so later pages are not set up in
			// that case. The page order matches the order the tables were read.
			if (SetupToolbox("Terrain", Declarations.TerrainPageIndex)
			    && SetupToolbox("Building", Declarations.BuildingsPageIndex)
			    && SetupToolbox("Unit", Declarations.UnitPageIndex)) {
				
				this.Cursor = Cursors.Default;
				return true;
			}
			
			// The cursor is reset on the failure path as well, so the form never stays stuck with
			// a different cursor after a failed load.
			this.Cursor = Cursors.Default;
			return false;
		}
		
		/// <summary>
		/// Stores terrain specific data in tileLookup object. Expects first entry to be dash separated list of important columns.
		/// </summary>
		/// <param name="data">string list that hold data rows with dash separated entries</param>
		private void CreateTerrainContent(List<String> data) {
			// prepare data
			string[] columns = data[0].Split('-');
			// Every index starts at -1, which no loop index can equal. A column missing from the
			// header therefore leaves the matching TileLookup field unset instead of reading a
			// wrong cell.
			int iTerrainMap = -1;
			int iTerrainName = -1;
			int iTemplateTexture = -1;
			int iTerrainId = -1;
			int iTerrainType = -1;
			
			// determine field indices
			for (int i = 0; i < columns.Length; i++) {
				// Header names are matched exactly. A column with any other name, or one spelled
				// differently, is ignored.
				switch (columns[i]) {
					case "MapTexture":
						iTerrainMap = i;
						break;
					case "ToolboxTexture":
						iTemplateTexture = i;
						break;
					case "Tooltip":
						iTerrainName = i;
						break;
					case "TerrainId":
						iTerrainId = i;
						break;
					case "TerrainName":
						iTerrainType = i;
						break;
				}
			}
			
			// fill tile lookup table
			for (int i = 3; i < data.Count; i++) {
				// Rows start at index 3, so the entries at 1 and 2 are skipped along with the
				// header at 0. Cells are split on '-', so a value containing a dash would shift
				// the cells that follow it.
				string[] tileData = data[i].Split('-');
				
				// store tile-entry in tileLookup table
				Declarations.TileLookup tile = new Declarations.TileLookup();
				// Category is the key that FindLookupIndexById, FindUnitIdByType and
				// FindUnitTypeById filter on. It must stay exactly "Terrain", "Building" or
				// "Unit".
				tile.category = "Terrain";
				
				// A row with fewer cells than the header simply leaves the later fields unset. No
				// error is raised.
				for (int s = 0; s < tileData.Length; ++s) {
					if (s == iTerrainId) {
						tile.id = tileData[s];
					}
					else if (s == iTerrainName) {
						// The Tooltip cell holds a locale id, not display text. Terrain tooltips
						// get no owner suffix, so FindLookupIndexByTooltip(nLocale("Urban"))
						// matches the terrain row whose cell is "Urban".
						tile.tooltip = MainWindow.nLocale(tileData[s]);
					}
					else if (s == iTemplateTexture) {
						// The path is plain string concatenation of the user data path,
						// Declarations.texturePath and the cell value. Any separators must already
						// be part of those pieces.
						tile.templateTexture = this.GetUserDataPath() + Declarations.texturePath + tileData[s];
					}
					else if (s == iTerrainMap) {
						tile.mapTexture = this.GetUserDataPath() + Declarations.texturePath + tileData[s];
					}
					else if (s == iTerrainType) {
						tile.type = tileData[s];	// terrain name in client data
					}
				}
				
				// Terrain adds exactly one entry per row. Buildings and units add several entries
				// per row, one for each owner.
				MainWindow.lookupTable.Add(tile);
			}
			
			
			// error in case of absent content
			if (MainWindow.lookupTable.Count == 0) {
				// The count covers the whole table, which at this point holds only terrain entries
				// because FillLookupTable cleared it just before. The box is shown non-modally, so
				// loading continues.
				FwMessageBox emptyTable = new FwMessageBox("No terrain tiles could be added to lookup table!", MainWindow.nLocale("Info"));
				emptyTable.Show();
			}
		}
		
		/// <summary>
		/// Stores building specific data in tileLookup object. Expects first entry to be dash separated list of important columns.
		/// </summary>
		/// <param name="data">string list that hold data rows with dash separated entries</param>
		private void CreateBuildingContent(List<String> data) {
			// prepare data
			string[] columns = data[0].Split('-');
			// Building columns are located the same way as terrain columns. Only the id and type
			// column names differ: BuildingId and BuildingName.
			int iBuildingMap = -1;
			int iBuildingName = -1;
			int iTemplateTexture = -1;
			int iBuildingId = -1;
			int iBuildingType = -1;
			
			// determine field indices
			for (int i = 0; i < columns.Length; i++) {
				switch (columns[i]) {
					case "MapTexture":
						iBuildingMap = i;
						break;
					case "ToolboxTexture":
						iTemplateTexture = i;
						break;
					case "Tooltip":
						iBuildingName = i;
						break;
					case "BuildingId":
						iBuildingId = i;
						break;
					case "BuildingName":
						iBuildingType = i;
						break;
				}
			}
			
			// fill tile lookup table
			for (int i = 3; i < data.Count; i++) {
				// As with terrain, the data rows begin at index 3 and cells are separated by '-'.
				string[] tileData = data[i].Split('-');
				
				// store tile-entry in tileLookup table
				Declarations.TileLookup tile = new Declarations.TileLookup();
				tile.category = "Building";
				
				for (int s = 0; s < tileData.Length; ++s) {
					if (s == iBuildingId) {
						tile.id = tileData[s];	// building id
					}
					else if (s == iBuildingName) {
						// The owner suffix depends on tile.type as filled so far in this row. It
						// is therefore decided by whether the BuildingName column comes before the
						// Tooltip column in the header. A headquarters gets " (Alpha Patrol)" with
						// owner 1, everything else " (neutral)" with owner 0.
						tile.tooltip = MainWindow.nLocale(tileData[s]);	// building name
						
						if (tile.type == "Headquarters") {
							tile.tooltip += MainWindow.nLocale("Spieler1");
							tile.owner = 1;
						}
						else {
							tile.tooltip += MainWindow.nLocale("neutral");
							tile.owner = 0;
						}
					}
					else if (s == iTemplateTexture) {
						tile.templateTexture = this.GetUserDataPath() + Declarations.texturePath + tileData[s];
					}
					else if (s == iBuildingMap) {
						tile.mapTexture = this.GetUserDataPath() + Declarations.texturePath + tileData[s];
					}
					else if (s == iBuildingType) {
						tile.type = tileData[s];	// building type
					}
				}
				
				// create player specific copies for our table
				MainWindow.lookupTable.Add(tile);
				
				// The decision made here uses the fully parsed type. A headquarters yields two
				// entries (blue owner 1, then red owner 2). Any other building yields three:
				// neutral, blue and red. All copies share id and type, so id-based lookups return
				// the first one added.
				if (tile.type == "Headquarters") {
					// add red headquarters only
					Declarations.TileLookup HQRed = new Declarations.TileLookup();
					HQRed.category = "Building";
					HQRed.id = tile.id;
					HQRed.type = tile.type;
					HQRed.owner = 2;
					HQRed.tooltip = tile.tooltip;
						// This turns the " (Alpha Patrol)" suffix into " (Mecha Force)". MyReplace
						// cuts everything after the match, so this only works because the suffix
						// sits at the end of the tooltip.
						HQRed.tooltip = this.MyReplace(HQRed.tooltip, MainWindow.nLocale("Spieler1"), MainWindow.nLocale("Spieler2"));
					HQRed.templateTexture = tile.templateTexture;
						// The headquarters texture is expected to already end in "blue.png", for
						// example hq_blue.png, which becomes hq_red.png. Without a match the red
						// copy keeps the blue texture unchanged.
						HQRed.templateTexture = this.MyReplace(HQRed.templateTexture, "blue.png", "red.png");
					HQRed.mapTexture = tile.mapTexture;
						HQRed.mapTexture = this.MyReplace(HQRed.mapTexture, "blue.jpg", "red.jpg");
					
					MainWindow.lookupTable.Add(HQRed);
				}
				else {
					// add red and blue tiles for normal buildings, clone neutral
					Declarations.TileLookup LookupBlue = new Declarations.TileLookup();
					// The blue copy is derived from the neutral entry's strings. This relies on
					// the neutral suffix and plain ".png" and ".jpg" endings added for
					// non-headquarters rows.
					LookupBlue.category = "Building";
					LookupBlue.id = tile.id;
					LookupBlue.type = tile.type;
					LookupBlue.owner = 1;
					LookupBlue.tooltip = tile.tooltip;
						// The neutral suffix is replaced by " (Alpha Patrol)". For example,
						// "Fabrik (neutral)" becomes "Fabrik (Alpha Patrol)", which is the tooltip
						// the toolbox and FindLookupIndexByTooltip compare against.
						LookupBlue.tooltip = this.MyReplace(LookupBlue.tooltip, MainWindow.nLocale("neutral"), MainWindow.nLocale("Spieler1"));
					LookupBlue.templateTexture = tile.templateTexture;
						// MyReplace acts on the first ".png" in the path, and everything after it
						// is dropped. For example, ...\city.png becomes ...\city_blue.png. A path
						// with ".png" earlier in it, such as in a folder name, would be cut at
						// that point.
						LookupBlue.templateTexture = this.MyReplace(LookupBlue.templateTexture, ".png", "_blue.png");
					LookupBlue.mapTexture = tile.mapTexture;
						LookupBlue.mapTexture = this.MyReplace(LookupBlue.mapTexture, ".jpg", "_blue.jpg");
						
					MainWindow.lookupTable.Add(LookupBlue);
					
					// The red copy is built from the neutral entry again, not from the blue one.
					// That way each replacement still finds the original " (neutral)", ".png" and
					// ".jpg".
					Declarations.TileLookup LookupRed = new Declarations.TileLookup();
					LookupRed.category = "Building";
					LookupRed.id = tile.id;
					LookupRed.owner = 2;
					LookupRed.type = tile.type;
					LookupRed.tooltip = tile.tooltip;
						LookupRed.tooltip = this.MyReplace(LookupRed.tooltip, MainWindow.nLocale("neutral"), MainWindow.nLocale("Spieler2"));
					LookupRed.templateTexture = tile.templateTexture;
						LookupRed.templateTexture = this.MyReplace(LookupRed.templateTexture, ".png", "_red.png");
					LookupRed.mapTexture = tile.mapTexture;
						LookupRed.mapTexture = this.MyReplace(LookupRed.mapTexture, ".jpg", "_red.jpg");
						
					MainWindow.lookupTable.Add(LookupRed);
				}
			}
			
			
			// error in case of absent content
			if (MainWindow.lookupTable.Count == 0) {
				// The table already holds the terrain entries here, so this box only appears if no
				// terrain and no building entries were added at all.
				FwMessageBox emptyTable = new FwMessageBox("No terrain tiles could be added to lookup table!", MainWindow.nLocale("Info"));
				emptyTable.Show();
			}
		}
		
		/// <summary>
		/// Replaces first match of given search string with another one.
		/// The string is expected to end with the search string!
		/// </summary>
		/// <param name="s">origin string</param>
		/// <param name="searchFor">sub string to replace</param>
		/// <param name="replaceWith">replacement sub string</param>
		/// <returns>String in which each request replacement is done one time, only</returns>
		private string MyReplace(string s, string searchFor, string replaceWith) {
			// Assigning i inside the condition both finds the first occurrence and keeps its
			// position for the cut below.
			int i;
			// Without a match the string comes back unchanged. The derived owner copies then share
			// the base texture or tooltip without any error.
			if ((i = s.IndexOf(searchFor)) == -1) return s;
			
			// Remove(i) drops everything from the match to the end, not just the matched text, and
			// then the replacement is appended. For example, "a_blue.png_x" with "blue.png"
			// replaced by "red.png" gives "a_red.png", so the trailing "_x" is lost.
			s = s.Remove(i);	// delete sub-text to replace
			s += replaceWith;	// apend replacement
			
			return s;
		}
		
		/// <summary>
		/// Stores unit specific data in tileLookup object. Expects first entry to be dash separated list of important columns.
		/// Units are not owner specific but with challenges etc. we will store red variants in the table.
		/// </summary>
		/// <param name="data">string list that hold data rows with dash separated entries</param>
		private void CreateUnitContent(List<String> data) {
			// prepare data
			string[] columns = data[0].Split('-');
			// Unit columns are located the same way as terrain and buildings, keyed by UnitId and
			// UnitName.
			int iUnitMap = -1;
			int iUnitName = -1;
			int iTemplateTexture = -1;
			int iUnitId = -1;
			int iUnitType = -1;
			
			// determine field indices
			for (int i = 0; i < columns.Length; i++) {
				switch (columns[i]) {
					case "MapTexture":
						iUnitMap = i;
						break;
					case "ToolboxTexture":
						iTemplateTexture = i;
						break;
					case "Tooltip":
						iUnitName = i;
						break;
					case "UnitId":
						iUnitId = i;
						break;
					case "UnitName":
						iUnitType = i;
						break;
				}
			}
			
			// fill tile lookup table
			for (int i = 3; i < data.Count; i++) {
				// Data rows again begin at index 3 and are split on '-'.
				string[] tileData = data[i].Split('-');
				
				// store tile-entry in tileLookup table
				Declarations.TileLookup tile = new Declarations.TileLookup();
				tile.category = "Unit";
				// The base unit entry is always the blue one, owner 1. There is no neutral unit
				// variant, so each row produces exactly two entries.
				tile.owner = 1;	// blue units are default
				
				for (int s = 0; s < tileData.Length; ++s) {
					if (s == iUnitId) {
						tile.id = tileData[s];	// unit id
					}
					else if (s == iUnitName) {
						// Unlike buildings, the suffix here does not depend on the type, so column
						// order does not matter. Every base unit tooltip ends in " (Alpha
						// Patrol)".
						tile.tooltip = MainWindow.nLocale(tileData[s]) + MainWindow.nLocale("Spieler1");
					}
					else if (s == iTemplateTexture) {
						tile.templateTexture = this.GetUserDataPath() + Declarations.texturePath + tileData[s];
					}
					else if (s == iUnitMap) {
						tile.mapTexture = this.GetUserDataPath() + Declarations.texturePath + tileData[s];
					}
					else if (s == iUnitType) {
						tile.type = tileData[s];	// unit type
					}
				}
				
				// store blue tile in table
				MainWindow.lookupTable.Add(tile);
				
				// store red tile in table based on blue tile with modified texture paths
				Declarations.TileLookup tileRed = new Declarations.TileLookup();
				// The red copy shares id and type with the blue entry. FindUnitIdByType,
				// FindUnitTypeById and FindLookupIndexById therefore hit the blue entry first,
				// since it was added before.
				tileRed.category = "Unit";
				tileRed.id = tile.id;
				tileRed.type = tile.type;
				tileRed.owner = 2;
				tileRed.tooltip = tile.tooltip;
					// This swaps the trailing owner suffix, for example "Raptor (Alpha Patrol)"
					// becomes "Raptor (Mecha Force)", which keeps the two tooltips distinct for
					// tooltip lookups.
					tileRed.tooltip = MyReplace(tile.tooltip, MainWindow.nLocale("Spieler1"), MainWindow.nLocale("Spieler2"));
				tileRed.templateTexture = tile.templateTexture;
					tileRed.templateTexture = MyReplace(tileRed.templateTexture, "blue.png", "red.png");
				tileRed.mapTexture = tile.mapTexture;
					// Both texture paths are expected to end in "blue.png". For example,
					// ..._blue.png becomes ..._red.png. Without that substring the red copy uses
					// the same file as the blue one.
					tileRed.mapTexture = MyReplace(tileRed.mapTexture, "blue.png", "red.png");
					
				MainWindow.lookupTable.Add(tileRed);
			}
			
			
			// error in case of absent content
			if (MainWindow.lookupTable.Count == 0) {
				// The table already holds terrain and building entries at this point, so this box
				// only appears when all three tables yielded nothing.
				FwMessageBox emptyTable = new FwMessageBox("No terrain tiles could be added to lookup table!", MainWindow.nLocale("Info"));
				emptyTable.Show();
			}
		}
		
		/// <summary>
		/// Returns tile index in tileLookup object by looking up given text in tile details. Use full designated text as tooltip.
		/// <example>
		/// this.FindLookupIndexByTooltip(MainWindow.nLocale("Urban"))
		/// </example>
		/// </summary>
		/// <param name="tooltipText">localized text to find</param>
		/// <returns>index to retrieve tile object.</returns>
		private int FindLookupIndexByTooltip(string tooltipText) {
			// Tooltips include the owner suffix where one exists, so callers must pass the full
			// text, for example nLocale("Base") + nLocale("Spieler2"). Returns the first index
			// whose tooltip matches exactly, or -1.
			for (int i=0; i < MainWindow.lookupTable.Count; i++) {
				if (MainWindow.lookupTable[i].tooltip == tooltipText) {
					return i;
				}
			}
			return -1;
		}
		
		
		/// <summary>
		/// Returns unit identifier for given unit type.
		/// </summary>
		/// <param name="type">unit type name</param>
		private string FindUnitIdByType(string type) {
			// Blue and red unit entries share the type, so the first match is normally the blue
			// entry. Both copies carry the same id anyway.
			for (int i=0; i < MainWindow.lookupTable.Count; i++) {
				if (
				    (MainWindow.lookupTable[i].category == "Unit")
					&& (MainWindow.lookupTable[i].type == type)
				   ) {
					return MainWindow.lookupTable[i].id;
				}
			}
			
			// The empty string doubles as the not-found result, so callers cannot tell it apart
			// from an entry whose id is empty.
			return "";	// error case
		}
		
		/// <summary>
		/// Returns unit type for given unit identifier.
		/// </summary>
		/// <param name="id">unit id</param>
		private string FindUnitTypeById(string id) {
			// Searches by id with the same first-match rule. The type is identical across a unit's
			// owner copies, so which copy matches does not change the result.
			for (int i=0; i < MainWindow.lookupTable.Count; i++) {
				if (
				    (MainWindow.lookupTable[i].category == "Unit")
					&& (MainWindow.lookupTable[i].id == id)
				   ) {
					return MainWindow.lookupTable[i].type;
				}
			}
			
			return "";	// error case
		}
		
		/// <summary>
		/// Returns index of the tile with given id and category in tileLookup object.
		/// <example>
		/// this.FindLookupIndexById(MainWindow.nLocale("Urban"), "Terrain");
		/// </example>
		/// </summary>
		/// <param name="id">tile id contained in def-file</param>
		/// <param name="type">Specifies which types are considered: Terrain, Building, Unit</param>
		/// <returns>index if match found or -1 if there is no match</returns>
		private int FindLookupIndexById(string id, string type) {
			// Building copies share one id, so a lookup in the "Building" category returns the
			// first copy added. That is the neutral entry for ordinary buildings and the blue
			// entry for headquarters. Callers needing another owner must pick the right index from
			// there.
			for (int i=0; i < MainWindow.lookupTable.Count; i++) {
				if (
				    (MainWindow.lookupTable[i].id == id)
				    && (MainWindow.lookupTable[i].category == type)
				   ) {
					return i;
				}
			}
			return -1;
		}
		
		
		
		/// <summary>
		/// Finds position of given ToolButton in second dimension of toolboxTiles-list.
		/// </summary>
		/// <param name="t">ToolButton Pointer to find</param>
		/// <param name="page">first dimension of toolboxTiles list (selected category)</param>
		/// <returns>Index if match found or -1 in erraneous case</returns>
		private int FindToolButtonIndex(ToolButton t, int page) {
			// The list for the given page is scanned with == against the passed button. A page
			// index outside toolboxTiles throws instead of returning -1.
			for (int i=0; i < this.toolboxTiles[page].Count; i++) {
				if (this.toolboxTiles[page][i] == t) {
					return i;
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Reads all unit names and ids contained in tileLookup object.
		/// <references href="cref:List[T]">
		/// http://msdn.microsoft.com/en-us/library/27b47ht3%28v=vs.80%29.aspx
		/// </references>
		/// </summary>
		/// <param name="names">unit id (distinct) list</param>
		private void GetAllUnits(ref List<string> names) {
			// The caller's list is emptied first, so its previous contents are discarded, not
			// merged.
			names.Clear();
			
			// collect all names
			for (int i=0; i < MainWindow.lookupTable.Count; i++) {
				// Values are collected from the type field, not the id. The Contains check keeps
				// each type once, in order of first appearance, so the blue and red copies of a
				// unit yield a single name.
				if ((MainWindow.lookupTable[i].category == "Unit") && (!names.Contains(MainWindow.lookupTable[i].type))) {
					names.Add(MainWindow.lookupTable[i].type);
				}
			}
			
		}
		
		
	}
}
