/*
 * Builds the editor's own dialogs with plain Windows Forms. One part is a message box whose button
 * row is chosen from MessageBoxButtons. The other is a helper that gives any form a fixed frame
 * with OK and Cancel. Each message box button carries its own DialogResult; clicking it sets that
 * result on the form, which ends ShowDialog, and also closes a box that was opened with Show.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Leveleditor
{
	/// <summary>
	/// The editor's message box: Show() leaves it open beside the editor, ShowDialog() returns
	/// the DialogResult of the pressed button.
	/// </summary>
	public class FwMessageBox : Form
	{
		public Label message;

		public FwMessageBox(string text, string caption) : this(text, caption, MessageBoxButtons.OK)
		{
		}

		public FwMessageBox(string text, string caption, MessageBoxButtons buttons)
		{
			Text = caption;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			// The box is centred on the screen and kept above other windows, so a box opened with
			// Show stays visible beside the editor.
			TopMost = true;
			ClientSize = new Size(420, 150);

			message = new Label();
			message.Text = text;
			message.SetBounds(12, 12, 396, 90);
			Controls.Add(message);

			DialogResult[] results;
			// Any value other than OKCancel, YesNo and YesNoCancel gets a single OK button, and
			// the first button becomes the accept button for Enter.
			switch (buttons) {
				case MessageBoxButtons.OKCancel: results = new DialogResult[] { DialogResult.OK, DialogResult.Cancel }; break;
				case MessageBoxButtons.YesNo: results = new DialogResult[] { DialogResult.Yes, DialogResult.No }; break;
				case MessageBoxButtons.YesNoCancel: results = new DialogResult[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }; break;
				default: results = new DialogResult[] { DialogResult.OK }; break;
			}
			for (int i = 0; i < results.Length; i++) {
				Button button = new Button();
				button.Text = results[i].ToString();
				button.DialogResult = results[i];
				// Buttons are right aligned 90 pixels apart: three buttons in the 420 pixel width
				// start at 150, 240 and 330, and the last one ends 10 pixels from the edge.
				button.SetBounds(ClientSize.Width - (results.Length - i) * 90, 112, 80, 26);
				button.Click += ButtonClick;
				Controls.Add(button);
				if (i == 0)
					AcceptButton = button;
			}
		}

		/// <summary>
		/// Makes the form a fixed dialog of the given size with OK and Cancel at its bottom right.
		/// </summary>
		internal static void SetUpDialog(Form dialog, string caption, Size size)
		{
			dialog.Text = caption;
			dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
			dialog.MaximizeBox = dialog.MinimizeBox = dialog.ShowInTaskbar = false;
			dialog.StartPosition = FormStartPosition.CenterParent;
			dialog.ClientSize = size;
			// Both buttons sit 38 pixels above the bottom and end 12 pixels from the right edge:
			// at a width of 300, OK spans 112 to 192 and Cancel spans 208 to 288.
			int top = size.Height - 38;
			Button ok = new Button();
			ok.Text = "OK";
			ok.DialogResult = DialogResult.OK;
			ok.SetBounds(dialog.ClientSize.Width - 188, top, 80, 26);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(dialog.ClientSize.Width - 92, top, 80, 26);
			dialog.Controls.Add(ok);
			dialog.Controls.Add(cancel);
			dialog.AcceptButton = ok;
			dialog.CancelButton = cancel;
		}

		private void ButtonClick(object sender, System.EventArgs e)
		{
			DialogResult = ((Button)sender).DialogResult;
			// On a modal box, setting DialogResult already ends ShowDialog, so only a modeless box
			// has to be closed here.
			if (!Modal)
				Close();
		}
	}
}
