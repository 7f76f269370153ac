using System.Drawing;
using System.Windows.Forms;

namespace Leveleditor
{
	public partial class MainWindow : Form
	{
		private System.ComponentModel.IContainer components = null;

		private FlowLayoutPanel buttonBar;
		private Button newMapButton;
		private Button openMapButton;
		private Button saveMapButton;
		private Button propertiesButton;
		private Button fillButton;
		private Button deselectAllButton;
		private Button zoomOutButton;
		private Label zoomLabel;
		private Button zoomInButton;
		private Button levelPreviewButton;
		private Button viewMapButton;
		private Button helpButton;
		private Panel mapPanel;
		private PictureBox pictureBox;
		private Panel sidePanel;
		private PictureBox overviewPictureBox;
		private Label unitsPlayer1Caption;
		private Label unitsPlayer1Counter;
		private Label unitsPlayer2Caption;
		private Label unitsPlayer2Counter;
		private CheckBox allLayersCheckbox;
		private CheckBox groundLayerCheckbox;
		private CheckBox buildingsLayerCheckbox;
		private CheckBox unitsLayerCheckbox;
		private TabControl tabControl1;
		private FlowLayoutPanel layoutPanelTiles;
		private FlowLayoutPanel layoutPanelBuildings;
		private FlowLayoutPanel layoutPanelUnits;
		private Label statusLabel;
		private ToolTip toolTip1;

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			toolTip1 = new ToolTip(components);

			buttonBar = new FlowLayoutPanel();
			buttonBar.Dock = DockStyle.Top;
			buttonBar.Height = 36;
			newMapButton = AddBarButton("New", NewMap);
			openMapButton = AddBarButton("Open", OpenMap);
			saveMapButton = AddBarButton("Save", SaveMap);
			propertiesButton = AddBarButton("Properties", RunMapPropertyDialog);
			fillButton = AddBarButton("Fill", FillSelectedTiles);
			deselectAllButton = AddBarButton("Deselect all", DeselectAllButton);
			zoomOutButton = AddBarButton("Zoom -", ZoomOut);
			zoomLabel = new Label();
			zoomLabel.Text = "100%";
			zoomLabel.TextAlign = ContentAlignment.MiddleCenter;
			zoomLabel.Size = new Size(50, 28);
			buttonBar.Controls.Add(zoomLabel);
			zoomInButton = AddBarButton("Zoom +", ZoomIn);
			levelPreviewButton = AddBarButton("Level preview", null);
			levelPreviewButton.Enabled = false;
			viewMapButton = AddBarButton("View map", null);
			viewMapButton.Enabled = false;
			helpButton = AddBarButton("Help", OpenHelp);

			pictureBox = new PictureBox();
			pictureBox.Location = new Point(0, 0);
			pictureBox.Size = new Size(1, 1);
			pictureBox.Cursor = Cursors.Hand;
			pictureBox.AllowDrop = true;
			pictureBox.MouseDown += BeginDragMap;
			pictureBox.MouseMove += MouseOver;
			pictureBox.MouseUp += MapMouseUp;
			pictureBox.MouseDoubleClick += MapTileDoubleClick;
			pictureBox.MouseClick += MapTileRightClick;
			pictureBox.MouseWheel += pictureBox_MouseWheel;
			pictureBox.DragEnter += DropEnter;
			mapPanel = new Panel();
			mapPanel.Dock = DockStyle.Fill;
			mapPanel.AutoScroll = true;
			mapPanel.BackColor = Color.Black;
			mapPanel.Controls.Add(pictureBox);
			mapPanel.Scroll += MapScroll;

			sidePanel = new Panel();
			sidePanel.Dock = DockStyle.Right;
			sidePanel.Width = 340;
			overviewPictureBox = new PictureBox();
			overviewPictureBox.SetBounds(10, 10, 160, 160);
			overviewPictureBox.BorderStyle = BorderStyle.FixedSingle;
			unitsPlayer1Caption = AddSideLabel("Units player 1:", 180, 10, 110);
			unitsPlayer1Counter = AddSideLabel("0", 290, 10, 40);
			unitsPlayer2Caption = AddSideLabel("Units player 2:", 180, 34, 110);
			unitsPlayer2Counter = AddSideLabel("0", 290, 34, 40);
			allLayersCheckbox = AddLayerCheckbox("All layers", 70);
			allLayersCheckbox.Checked = true;
			groundLayerCheckbox = AddLayerCheckbox("Ground", 94);
			buildingsLayerCheckbox = AddLayerCheckbox("Buildings", 118);
			unitsLayerCheckbox = AddLayerCheckbox("Units", 142);
			sidePanel.Controls.Add(overviewPictureBox);

			tabControl1 = new TabControl();
			tabControl1.SetBounds(10, 180, 320, 600);
			tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			layoutPanelTiles = AddToolboxPage("Terrain");
			layoutPanelBuildings = AddToolboxPage("Buildings");
			layoutPanelUnits = AddToolboxPage("Units");
			tabControl1.SelectedIndexChanged += ToolboxPageChanged;
			sidePanel.Controls.Add(tabControl1);

			statusLabel = new Label();
			statusLabel.Dock = DockStyle.Bottom;
			statusLabel.Height = 22;
			statusLabel.BorderStyle = BorderStyle.Fixed3D;

			Controls.Add(mapPanel);
			Controls.Add(sidePanel);
			Controls.Add(statusLabel);
			Controls.Add(buttonBar);
			ClientSize = new Size(1200, 860);
			KeyPreview = true;
			KeyUp += MainWindow_KeyUp;
			Text = "Leveleditor";
			tabControl1.Height = sidePanel.ClientSize.Height - 190;
		}

		private Button AddBarButton(string text, System.EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.AutoSize = true;
			if (click != null)
				button.Click += click;
			buttonBar.Controls.Add(button);
			return button;
		}

		private Label AddSideLabel(string text, int x, int y, int width)
		{
			Label label = new Label();
			label.Text = text;
			label.SetBounds(x, y, width, 22);
			sidePanel.Controls.Add(label);
			return label;
		}

		private CheckBox AddLayerCheckbox(string text, int y)
		{
			CheckBox box = new CheckBox();
			box.Text = text;
			box.SetBounds(180, y, 150, 22);
			sidePanel.Controls.Add(box);
			return box;
		}

		private FlowLayoutPanel AddToolboxPage(string text)
		{
			TabPage page = new TabPage(text);
			FlowLayoutPanel panel = new FlowLayoutPanel();
			panel.Dock = DockStyle.Fill;
			panel.AutoScroll = true;
			page.Controls.Add(panel);
			tabControl1.TabPages.Add(page);
			return panel;
		}
	}
}
