/*
 * Base class for the editor tests. Each test gets a fresh copy of the game folder, a settings file
 * pointing at it and a shown MainWindow. Reflection lets tests call the window's private handlers
 * and read or set its fields by name. The helpers replay mouse and key input in the order the
 * window would receive it. Modal dialogs are answered by a UI timer registered before the call
 * that opens them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Leveleditor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Leveleditor.Tests
{
	/// <summary>
	/// Starts the editor on a copy of the stand-in game folder (a path with no dot and no
	/// rotation digits) and drives it through its own handlers.
	/// </summary>
	public abstract class EditorTest : IDisposable
	{
		protected const string GameFolder = "/tmp/leveleditortestgame/";
		protected static readonly string SettingsFile = "/tmp/leveleditortestconfig/Leveleditor/preferences.xml";
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
		protected MainWindow w;

		protected EditorTest()
		{
			// Points the settings lookup at the test folder, where the constructor writes
			// preferences.xml.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", "/tmp/leveleditortestconfig");
			// Deleting first means files changed by an earlier test never carry over.
			if (Directory.Exists(GameFolder))
				Directory.Delete(GameFolder, true);
			CopyFolder(FindStubGame(), GameFolder);
			Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
			File.WriteAllText(SettingsFile, "<Settings><Path><ProjPath path=\"" + GameFolder + "\"/></Path></Settings>");
			w = new MainWindow();
			w.Show();
		}

		public void Dispose()
		{
			// ToList copies the collection first, because disposing a form removes it from
			// OpenForms during the loop.
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				form.Dispose();
			w.Dispose();
		}

		/// <summary>
		/// Walks up from the build output folder to the first folder containing stubs/game; if none
		/// exists, the walk reaches the root and throws.
		/// </summary>
		private static string FindStubGame()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "stubs/game")))
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			return Path.Combine(dir, "stubs/game");
		}

		private static void CopyFolder(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from))
				File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
			foreach (string dir in Directory.GetDirectories(from))
				CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
		}

		protected object Call(string name, params object[] args)
		{
			// Picks the first method with that name and argument count, so overloads with equal
			// counts cannot be told apart.
			MethodInfo method = typeof(MainWindow).GetMethods(Members).First(m => m.Name == name && m.GetParameters().Length == args.Length);
			try {
				return method.Invoke(w, args);
			}
			catch (TargetInvocationException e) {
				// Rethrows the handler's own exception with its stack, so test failures show the
				// real error rather than the reflection wrapper; the following throw is never
				// reached.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		protected T Field<T>(string name)
		{
			return (T)typeof(MainWindow).GetField(name, Members).GetValue(w);
		}

		protected void SetField(string name, object value)
		{
			typeof(MainWindow).GetField(name, Members).SetValue(w, value);
		}

		protected Declarations.MapInfo Info { get { return Field<Declarations.MapInfo>("mapInfo"); } }
		protected MapTile Tile(int index) { return Field<List<MapTile>>("mapTiles")[index]; }
		protected List<ToolButton> Buttons(int page) { return Field<List<ToolButton>[]>("toolboxTiles")[page]; }
		protected List<int> Selected { get { return Field<List<int>>("selectedTiles"); } }
		protected PictureBox Map { get { return Field<PictureBox>("pictureBox"); } }

		protected void NewMap()
		{
			Call("NewMap", w, EventArgs.Empty);
		}

		protected MouseEventArgs At(int tile, MouseButtons button)
		{
			int size = Field<int>("zoomTileSize");
			// Aims 5 px inside the tile's top-left corner. Example at 64 px: tile 17 on the
			// 16-wide map is column 1, row 1, giving 69,69.
			return new MouseEventArgs(button, 1, (tile % Info.sizeX) * size + 5, (tile / Info.sizeX) * size + 5, 0);
		}

		/// <summary>Mouse moves onto the tile, presses, releases and clicks, as the window sends it.</summary>
		protected void Click(int tile, MouseButtons button = MouseButtons.Left)
		{
			Call("MouseOver", Map, At(tile, MouseButtons.None));
			Call("BeginDragMap", Map, At(tile, button));
			Call("MapMouseUp", Map, At(tile, button));
			// The right-click handler is called for either button, as the window receives it after
			// every click.
			Call("MapTileRightClick", Map, At(tile, button));
		}

		protected void Drag(int from, int to)
		{
			Call("MouseOver", Map, At(from, MouseButtons.None));
			Call("BeginDragMap", Map, At(from, MouseButtons.Left));
			Call("MouseOver", Map, At(to, MouseButtons.Left));
			Call("MapMouseUp", Map, At(to, MouseButtons.Left));
		}

		protected void ShowPage(int page)
		{
			Field<TabControl>("tabControl1").SelectedIndex = page;
		}

		/// <summary>Picks the tool button of the page and clicks it on each tile.</summary>
		protected void Place(int page, int button, params int[] tiles)
		{
			// The page must be shown before its tool button is clicked.
			ShowPage(page);
			Call("ToolboxClick", Buttons(page)[button], new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
			foreach (int tile in tiles)
				Click(tile);
		}

		protected void Key(Keys keys)
		{
			Call("MainWindow_KeyUp", w, new KeyEventArgs(keys));
		}

		/// <summary>What the Ctrl+C (or Ctrl+X) key does; Control.ModifierKeys can't be pressed here.</summary>
		protected void CopySelection(bool cut)
		{
			SetField("deleteAfterPaste", cut);
			Map.Cursor = Cursors.Cross;
			Call("CopyToClipboard");
		}

		/// <summary>What the Ctrl+V key does.</summary>
		protected void PasteAt(int target)
		{
			Click(target);
			// Sorting makes the lowest selected index the paste origin.
			Selected.Sort();
			SetField("dragOriginIndex", Selected[0]);
			Call("PasteSelection");
			Map.Cursor = Cursors.Hand;
			SetField("dragOriginIndex", -1);
		}

		/// <summary>Answers the next modal dialog of type T while the editor waits for it.</summary>
		protected void OnDialog<T>(Action<T> answer) where T : Form
		{
			// A WinForms timer ticks on the UI thread, so it still fires inside the modal loop of
			// the dialog it waits for.
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += (s, e) => {
				T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal);
				if (dialog != null) {
					// Stopped before answering, so each call answers one dialog only.
					timer.Stop();
					answer(dialog);
				}
			};
			timer.Start();
		}

		protected List<string> Messages()
		{
			// Collects the text of every message box still open, so tests can check what was
			// reported.
			return Application.OpenForms.OfType<FwMessageBox>().Select(m => m.message.Text).ToList();
		}

		protected string SaveTo(string name)
		{
			// The path is given without an extension; the file written ends in .xml.
			Assert.True((bool)Call("WriteMapToFile", GameFolder + "maps/" + name, true));
			return GameFolder + "maps/" + name + ".xml";
		}

		protected static string MapAttribute(string file, string name)
		{
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.Load(file);
			return doc.SelectSingleNode("//Map").Attributes[name].Value;
		}
	}
}
