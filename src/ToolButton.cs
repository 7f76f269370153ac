using System.Windows.Forms;

namespace Leveleditor
{
	/// <summary>
	/// A toolbox button standing for one entry of the lookup table.
	/// </summary>
	public class ToolButton : Button
	{
		private int indexLookupTable;

		public ToolButton(int index)
		{
			indexLookupTable = index;
			FlatStyle = FlatStyle.Flat;
		}

		public int GetIndexLookupTable()
		{
			return indexLookupTable;
		}
	}
}
