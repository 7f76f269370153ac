using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Leveleditor
{
	/// <summary>
	/// One tile of the map: a lookup index per toolbox page (-1 = empty), the terrain's
	/// direction, the production list of a base, its place on the map and its selection.
	/// </summary>
	public class MapTile : Control
	{
		public enum Direction { Left, Up, Right, Down }

		private int[] indexLookupTable = { -1, -1, -1 };
		private Direction direction = Direction.Left;
		private List<string> basisData = new List<string>();
		private bool mustCapture = false;
		private bool selected = false;
		private Rectangle rect;

		public MapTile()
		{
		}

		public MapTile(Direction dir)
		{
			direction = dir;
		}

		public int GetIndexLookupTable(int page)
		{
			return indexLookupTable[page];
		}

		public void SetIndexLookupTable(int index, int page)
		{
			indexLookupTable[page] = index;
		}

		public Direction GetDirection()
		{
			return direction;
		}

		public void SetDirection(Direction dir)
		{
			direction = dir;
		}

		/// <summary>
		/// Turns the tile by the given number of quarter steps: Left, Up, Right, Down.
		/// </summary>
		public void Rotate(int steps)
		{
			direction = (Direction)(((int)direction + steps) % 4);
		}

		public List<string> GetBasisData()
		{
			return basisData;
		}

		/// <summary>
		/// Stores a copy of the given unit ids, so the caller may change its list later.
		/// </summary>
		public void SetBasisData(List<string> data)
		{
			basisData = new List<string>(data);
		}

		public void ClearBasisData()
		{
			basisData.Clear();
		}

		public void AddBasisData(string unitId)
		{
			basisData.Add(unitId);
		}

		public bool GetMustCaptureFlag()
		{
			return mustCapture;
		}

		public void SetMustCapture(bool flag)
		{
			mustCapture = flag;
		}

		public Rectangle GetRect()
		{
			return rect;
		}

		public void SetRect(Rectangle r)
		{
			rect = r;
		}

		/// <summary>
		/// Places the tile on the map; its content stays as it is.
		/// </summary>
		public void SetData(Rectangle r, bool isSelected, int tabIndex)
		{
			rect = r;
			selected = isSelected;
			TabIndex = tabIndex;
		}

		public void Select(bool isSelected)
		{
			selected = isSelected;
		}

		public bool IsSelected()
		{
			return selected;
		}
	}
}
