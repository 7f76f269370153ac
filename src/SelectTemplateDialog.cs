/*
 * Builds a fixed-size dialog with a single-selection list. The list holds the tooltip text of each
 * lookup-table entry whose category is Terrain, in table order. The caller reads the chosen item
 * from selectTerrainBox.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Leveleditor
{
	/// <summary>
	/// Chooses the terrain that Fill puts on the selected tiles.
	/// </summary>
	public class SelectTemplateDialog : Form
	{
		public ListView selectTerrainBox;

		public SelectTemplateDialog()
		{
			FwMessageBox.SetUpDialog(this, "Fill", new Size(300, 420));

			selectTerrainBox = new ListView();
			selectTerrainBox.View = View.List;
			selectTerrainBox.MultiSelect = false;
			selectTerrainBox.HideSelection = false;
			selectTerrainBox.SetBounds(12, 12, 276, 360);
			// Item positions count only Terrain entries, so item 0 is the first Terrain entry, not
			// lookup-table entry 0.
			for (int i = 0; i < MainWindow.lookupTable.Count; i++) {
				if (MainWindow.lookupTable[i].category == "Terrain")
					selectTerrainBox.Items.Add(MainWindow.lookupTable[i].tooltip);
			}
			Controls.Add(selectTerrainBox);

		}
	}
}
