/*
 * Shows the map's properties. The name, both sides' money and the unit limit are editable fields
 * that the caller reads back after OK. The terrain name and a table of building and unit counts
 * per side are for display only.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Leveleditor
{
	/// <summary>
	/// Map properties: name, money of both sides and unit limit, with the default terrain and
	/// what each side holds on the map.
	/// </summary>
	public class MapPropertyWindow : Form
	{
		public TextBox mapName;
		public NumericUpDown moneyPlayer1;
		public NumericUpDown moneyPlayer2;
		public NumericUpDown unitsCounter;

		/// <summary>
		/// These are the table's rows in order, and the count arrays passed in line up with them by
		/// index. So buildings1 and buildings2 need at least 5 entries, and units1 and units2 at
		/// least 13. Empty strings make spacer rows.
		/// </summary>
		private static readonly string[] buildingRows = { "City", "Base", "Headquarters", "", "Buildings" };
		private static readonly string[] unitRows = { "Soldier", "Bazooka", "Scout", "Troop carrier", "Tank", "Super tank",
			"Combat helicopter", "Cargo helicopter", "Flak", "Cannon", "Rocket launcher", "", "Units" };

		public MapPropertyWindow(string name, int money1, int money2, string terrainName, int maxUnits,
			string[] buildings1, string[] buildings2, string[] units1, string[] units2)
		{
			FwMessageBox.SetUpDialog(this, "Map properties", new Size(440, 600));

			mapName = new TextBox();
			mapName.Text = name;
			moneyPlayer1 = NewNumber(money1, 10000000);
			moneyPlayer2 = NewNumber(money2, 10000000);
			unitsCounter = NewNumber(maxUnits, 1000);
			Label terrain = new Label();
			terrain.Text = terrainName;
			AddRow(0, "Name", mapName);
			AddRow(1, MainWindow.nLocale("Spieler1").Trim() + " $", moneyPlayer1);
			AddRow(2, MainWindow.nLocale("Spieler2").Trim() + " $", moneyPlayer2);
			AddRow(3, "Max. units", unitsCounter);
			AddRow(4, "Terrain", terrain);

			ListView counts = new ListView();
			counts.View = View.Details;
			counts.SetBounds(12, 160, 416, 390);
			counts.Columns.Add("", 180);
			counts.Columns.Add(MainWindow.nLocale("Spieler1").Trim(), 110);
			counts.Columns.Add(MainWindow.nLocale("Spieler2").Trim(), 110);
			AddCounts(counts, buildingRows, buildings1, buildings2);
			AddCounts(counts, unitRows, units1, units2);
			Controls.Add(counts);

		}

		private NumericUpDown NewNumber(int value, int maximum)
		{
			NumericUpDown number = new NumericUpDown();
			// Maximum is set before Value because a Value above the current Maximum, which is 100
			// by default, throws; money of 5000 would otherwise fail. Values must also be at least
			// 0.
			number.Maximum = maximum;
			number.Value = value;
			return number;
		}

		private void AddRow(int row, string caption, Control control)
		{
			Label label = new Label();
			label.Text = caption;
			// Rows are 28 pixels apart, with the control 2 pixels above its label, so row 4 puts
			// the label at 124.
			label.SetBounds(12, 12 + row * 28, 150, 22);
			control.SetBounds(170, 10 + row * 28, 258, 22);
			Controls.Add(label);
			Controls.Add(control);
		}

		private void AddCounts(ListView counts, string[] rows, string[] side1, string[] side2)
		{
			for (int i = 0; i < rows.Length; i++) {
				// Spacer and heading rows are shown as written, while every other caption is
				// translated; a null count shows as empty.
				string caption = rows[i] == "" || rows[i] == "Buildings" || rows[i] == "Units" ? rows[i] : MainWindow.nLocale(rows[i]);
				ListViewItem item = new ListViewItem(caption);
				item.SubItems.Add(side1[i] ?? "");
				item.SubItems.Add(side2[i] ?? "");
				counts.Items.Add(item);
			}
		}
	}
}
