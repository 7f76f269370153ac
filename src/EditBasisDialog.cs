/*
 * Builds the base production dialog: one checkable entry per unit name, and two check boxes for
 * handing the list to new bases or to all bases, above the OK and Cancel buttons from SetUpDialog.
 * The caller reads the public controls after the dialog closes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Leveleditor
{
	/// <summary>
	/// Chooses the units a base builds, and whether new bases or all bases get the same list.
	/// </summary>
	public class EditBasisDialog : Form
	{
		public CheckedListBox checkedListBox1;
		public CheckBox applyNewBases;
		public CheckBox applyAllBases;

		public EditBasisDialog(ref List<string> unitNames, ref List<int> checkedIndices, bool newBases, bool allBases)
		{
			FwMessageBox.SetUpDialog(this, MainWindow.nLocale("Base"), new Size(300, 380));

			checkedListBox1 = new CheckedListBox();
			checkedListBox1.CheckOnClick = true;
			checkedListBox1.SetBounds(12, 12, 276, 250);
			// Item i starts checked when its index is in checkedIndices, and CheckOnClick toggles
			// an item with a single click.
			for (int i = 0; i < unitNames.Count; i++)
				checkedListBox1.Items.Add(unitNames[i], checkedIndices.Contains(i));
			Controls.Add(checkedListBox1);

			applyNewBases = new CheckBox();
			applyNewBases.Text = "Apply to new bases";
			applyNewBases.Checked = newBases;
			applyNewBases.SetBounds(12, 272, 276, 24);
			applyAllBases = new CheckBox();
			applyAllBases.Text = "Apply to all bases";
			applyAllBases.Checked = allBases;
			applyAllBases.SetBounds(12, 300, 276, 24);
			Controls.Add(applyNewBases);
			Controls.Add(applyAllBases);

		}
	}
}
