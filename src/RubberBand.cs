/*
 * Draws a selection frame on a control during a mouse drag. Start records the control, the colour
 * and the corner point, and hooks MouseMove, MouseUp and Paint. Each move stores the pointer and
 * repaints the frame. Mouse up unhooks all three handlers and repaints once more, so the frame
 * disappears.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Leveleditor
{
	/// <summary>
	/// Frame drawn on a control while the mouse moves with the button down; it stops on button up.
	/// </summary>
	public class RubberBand
	{
		/// <summary>
		/// Public so the selection code can read the starting corner; tests also set it directly.
		/// </summary>
		public Point leftUp;
		private Point current;
		private Control control;
		private Color color;

		public void Start(object sender, MouseEventArgs e, Color frameColor)
		{
			control = (Control)sender;
			color = frameColor;
			leftUp = current = e.Location;
			control.MouseMove += Move;
			control.MouseUp += Stop;
			control.Paint += Draw;
		}

		private void Move(object sender, MouseEventArgs e)
		{
			current = e.Location;
			control.Invalidate();
		}

		private void Stop(object sender, MouseEventArgs e)
		{
			control.MouseMove -= Move;
			control.MouseUp -= Stop;
			control.Paint -= Draw;
			control.Invalidate();
		}

		private void Draw(object sender, PaintEventArgs e)
		{
			// Min and Max order the corners, so dragging up or left still gives a positive width
			// and height.
			Rectangle frame = Rectangle.FromLTRB(System.Math.Min(leftUp.X, current.X), System.Math.Min(leftUp.Y, current.Y),
				System.Math.Max(leftUp.X, current.X), System.Math.Max(leftUp.Y, current.Y));
			using (Pen pen = new Pen(color, 2f))
				e.Graphics.DrawRectangle(pen, frame);
		}
	}
}
