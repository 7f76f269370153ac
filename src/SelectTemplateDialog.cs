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
			Text = "Fill";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 420);

			selectTerrainBox = new ListView();
			selectTerrainBox.View = View.List;
			selectTerrainBox.MultiSelect = false;
			selectTerrainBox.HideSelection = false;
			selectTerrainBox.SetBounds(12, 12, 276, 360);
			for (int i = 0; i < MainWindow.lookupTable.Count; i++) {
				if (MainWindow.lookupTable[i].category == "Terrain")
					selectTerrainBox.Items.Add(MainWindow.lookupTable[i].tooltip);
			}
			Controls.Add(selectTerrainBox);

			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(112, 384, 80, 26);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(208, 384, 80, 26);
			Controls.Add(ok);
			Controls.Add(cancel);
			AcceptButton = ok;
			CancelButton = cancel;
		}
	}
}
