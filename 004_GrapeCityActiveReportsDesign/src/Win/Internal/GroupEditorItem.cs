/*
 * Draws one row of a group editor for a tablix member designer: a name label plus add, edit and
 * delete buttons that show only while the pointer is over the row. Row colors depend on whether
 * the member is dynamic and whether the row is selected. The Member and IsSelected setters compute
 * the background, hover, pressed and text colors, and UpdateElements pushes them to the row and
 * its buttons. The Add button opens a menu with Group (parent, child, before, after) and Total
 * (before, after) entries. A click on the label is raised as a click on the whole row.
 */
using CommonCommandImages = GrapeCity.ActiveReports.Design.Win.Internal.CommandIcons;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class GroupEditorItem : UserControl
	{
		/// <summary>
		/// OnHandleCreated compares against this handle so that it rescales only when the handle
		/// changes.
		/// </summary>
		private IntPtr _lastHandle = IntPtr.Zero;

		/// <summary>
		/// Pixel size passed to GetNearestImage when choosing menu icons; a scale factor of 1.5
		/// gives 24.
		/// </summary>
		private int _imageSize = 16;
		private bool _showButtons;
		private bool _isSelected;

		/// <summary>
		/// UpdateElements uses _fillColor for the background and idle buttons, _fillSubColor for
		/// hover and _fillSupColor for pressed buttons.
		/// </summary>
		private Color _fillColor = Color.WhiteSmoke;
		private Color _fillSubColor = Color.WhiteSmoke;
		private Color _fillSupColor = Color.WhiteSmoke;
		private Color _textColor = Color.WhiteSmoke;

		private TxMemberDesigner _member;

		private IContainer components;
		private HoverColorBox DeleteButton;
		private HoverColorBox AddButton;
		private HoverColorBox EditButton;
		private Label GroupNameLabel;
		private ContextMenuStrip AddContextMenu;
		private ToolStripMenuItem groupToolStripMenuItem;
		private ToolStripMenuItem parentToolStripMenuItem;
		private ToolStripMenuItem childToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem1;
		private ToolStripMenuItem beforeToolStripMenuItem;
		private ToolStripMenuItem afterToolStripMenuItem;
		private ToolStripSeparator toolStripMenuItem2;
		private ToolStripMenuItem totalToolStripMenuItem;
		private ToolStripMenuItem beforToolStripMenuItem;
		private ToolStripMenuItem afterToolStripMenuItem2;

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);

			if (Handle == _lastHandle)
				return;

			_lastHandle = Handle;

			// The DPI factor is read only at run time, so the designer keeps 16.
			if (!DesignMode)
				_imageSize = (int)(16 * DpiScaling.GetScaleFactor(this));
		}

		public bool ShowButtons
		{
			get { return _showButtons; }
			set
			{
				// One chained assignment sets the field and the visibility of all three buttons.
				DeleteButton.Visible = AddButton.Visible = EditButton.Visible = _showButtons = value;
			}
		}

		public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				if (_isSelected)
				{
					// Selection moves each color role one shade darker; for a dynamic member the
					// idle color goes from AccentColor to SupAccentColor. Member must already be
					// set, because every branch reads Member.IsDynamic.
					_fillColor = Member.IsDynamic ? TxColors.SupAccentColor : Color.Gainsboro;
					_fillSubColor = Member.IsDynamic ? TxColors.AccentColor : Color.WhiteSmoke;
					_fillSupColor = Member.IsDynamic ? Color.FromArgb(33, 70, 131) : Color.DarkGray;
				}
				else
				{
					_fillColor = Member.IsDynamic ? TxColors.AccentColor : Color.WhiteSmoke;
					_fillSubColor = Member.IsDynamic ? TxColors.SubAccentColor : Color.White;
					_fillSupColor = Member.IsDynamic ? TxColors.SupAccentColor : Color.Gainsboro;
				}
				_textColor = Member.IsDynamic ? Color.White : Color.FromArgb(60, 60, 60);
				UpdateElements();
			}
		}

		public TxMemberDesigner Member
		{
			get { return _member; }
			// Set only by the constructor, and the value must not be null. Dynamic members get
			// light icons because they are drawn on darker accent colors.
			private set
			{
				_member = value;
				_fillColor = _member.IsDynamic ? TxColors.AccentColor : Color.WhiteSmoke;
				_fillSubColor = _member.IsDynamic ? TxColors.SubAccentColor : Color.White;
				_fillSupColor = _member.IsDynamic ? TxColors.SupAccentColor : Color.Gainsboro;
				_textColor = _member.IsDynamic ? Color.White : Color.FromArgb(30, 30, 30);
				GroupNameLabel.Text = Member.Label;

				AddButton.Image = _member.IsDynamic ? GroupEditorResources.AddGroupLight: GroupEditorResources.AddGroup;
				EditButton.Image = _member.IsDynamic ? GroupEditorResources.EditGroupLight : GroupEditorResources.EditGroup;
				DeleteButton.Image = _member.IsDynamic ? GroupEditorResources.DeleteGroupLight : GroupEditorResources.DeleteGroup;
			}
		}

		/// <summary>
		/// Write-only; it replaces the text taken from Member.Label.
		/// </summary>
		public string Label
		{
			set { GroupNameLabel.Text = value; }
		}

		public int Index { get; private set; }

		public int Level { get; private set; }

		/// <summary>
		/// InitializeComponent has to run before Member is assigned, because the Member setter
		/// writes to the label and buttons that it creates.
		/// </summary>
		public GroupEditorItem(TxMemberDesigner member, int index, int level)
		{
			InitializeComponent();

			this.Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
			AddContextMenu.Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;

			Member = member;
			Index = index;
			Level = level;

			// Moving over the row or entering a child shows the buttons, and leaving any child
			// hides them.
			MouseMove += OnMouseMove;
			AddButton.MouseEnter += OnMouseEnter;
			EditButton.MouseEnter += OnMouseEnter;
			DeleteButton.MouseEnter += OnMouseEnter;
			GroupNameLabel.MouseEnter += OnMouseEnter;
			AddButton.MouseLeave += OnMouseLeave;
			EditButton.MouseLeave += OnMouseLeave;
			DeleteButton.MouseLeave += OnMouseLeave;
			GroupNameLabel.MouseLeave += OnMouseLeave;

			// Applies the colors that the Member setter computed, then starts with the buttons
			// hidden.
			UpdateElements();
			ShowButtons = false;

			DoubleBuffered = true;
		}

		private void UpdateElements()
		{
			BackColor = AddButton.BackColor =EditButton.BackColor = DeleteButton.BackColor = DeleteButton.MainColor = EditButton.MainColor = AddButton.MainColor = _fillColor;
			AddButton.MainClickColor = EditButton.MainClickColor = DeleteButton.MainClickColor = _fillSupColor;
			AddButton.MainHoverColor = EditButton.MainHoverColor = DeleteButton.MainHoverColor = _fillSubColor;

			GroupNameLabel.ForeColor = _textColor;
		}

		private void OnMouseMove(object sender, MouseEventArgs mouseEventArgs)
		{
			ShowButtons = true;
		}

		private void OnMouseEnter(object sender, EventArgs e)
		{
			ShowButtons = true;
		}

		private void OnMouseLeave(object sender, EventArgs e)
		{
			ShowButtons = false;
		}

		private void AddButton_Click(object sender, EventArgs e)
		{
			// Opens the menu 20 px below the button's top-left corner, which is just under the 20
			// px button.
			AddContextMenu.Show(AddButton, new Point(0, 20));
		}

		private void GroupNameLabel_Click(object sender, EventArgs e)
		{
			// Lets whoever handles the row's Click also react to clicks on the name.
			InvokeOnClick(this,e);
		}

		protected override void Dispose(bool disposing)
		{
			// components owns AddContextMenu, so disposing it also releases the menu.
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// The buttons are anchored right at x 1405, 1425 and 1445, each 20 px wide, and the label
		/// stretches across the rest. Menu icons are picked with the current _imageSize.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			DeleteButton = new HoverColorBox();
			AddButton = new HoverColorBox();
			EditButton = new HoverColorBox();
			GroupNameLabel = new Label();
			AddContextMenu = new ContextMenuStrip(components);
			groupToolStripMenuItem = new ToolStripMenuItem();
			parentToolStripMenuItem = new ToolStripMenuItem();
			childToolStripMenuItem = new ToolStripMenuItem();
			toolStripMenuItem1 = new ToolStripSeparator();
			beforeToolStripMenuItem = new ToolStripMenuItem();
			afterToolStripMenuItem = new ToolStripMenuItem();
			toolStripMenuItem2 = new ToolStripSeparator();
			totalToolStripMenuItem = new ToolStripMenuItem();
			beforToolStripMenuItem = new ToolStripMenuItem();
			afterToolStripMenuItem2 = new ToolStripMenuItem();
			((ISupportInitialize)DeleteButton).BeginInit();
			((ISupportInitialize)AddButton).BeginInit();
			((ISupportInitialize)EditButton).BeginInit();
			AddContextMenu.SuspendLayout();
			SuspendLayout();

			DeleteButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			DeleteButton.ImageLocation = "";
			DeleteButton.Location = new Point(1445, 0);
			DeleteButton.MainClickColor = Color.LightGray;
			DeleteButton.MainColor = Color.WhiteSmoke;
			DeleteButton.MainHoverColor = Color.White;
			DeleteButton.Margin = new Padding(0);
			DeleteButton.Name = "DeleteButton";
			DeleteButton.Size = new Size(20, 20);
			DeleteButton.SizeMode = PictureBoxSizeMode.CenterImage;
			DeleteButton.TabIndex = 2;
			DeleteButton.TabStop = false;

			AddButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			AddButton.ImageLocation = "";
			AddButton.Location = new Point(1405, 0);
			AddButton.MainClickColor = Color.LightGray;
			AddButton.MainColor = Color.WhiteSmoke;
			AddButton.MainHoverColor = Color.White;
			AddButton.Margin = new Padding(0);
			AddButton.Name = "AddButton";
			AddButton.Size = new Size(20, 20);
			AddButton.SizeMode = PictureBoxSizeMode.CenterImage;
			AddButton.TabIndex = 3;
			AddButton.TabStop = false;
			AddButton.Click += AddButton_Click;

			EditButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			EditButton.ImageLocation = "";
			EditButton.Location = new Point(1425, 0);
			EditButton.MainClickColor = Color.LightGray;
			EditButton.MainColor = Color.WhiteSmoke;
			EditButton.MainHoverColor = Color.White;
			EditButton.Margin = new Padding(0);
			EditButton.Name = "EditButton";
			EditButton.Size = new Size(20, 20);
			EditButton.SizeMode = PictureBoxSizeMode.CenterImage;
			EditButton.TabIndex = 4;
			EditButton.TabStop = false;

			GroupNameLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			GroupNameLabel.AutoEllipsis = true;
			GroupNameLabel.Location = new Point(5, 0);
			GroupNameLabel.Margin = new Padding(6, 0, 6, 0);
			GroupNameLabel.Name = "GroupNameLabel";
			GroupNameLabel.Size = new Size(1393, 20);
			GroupNameLabel.TabIndex = 5;
			GroupNameLabel.Text = "This Is A Group Name";
			GroupNameLabel.TextAlign = ContentAlignment.MiddleLeft;
			GroupNameLabel.Click += GroupNameLabel_Click;

			AddContextMenu.Items.AddRange(new ToolStripItem[] { groupToolStripMenuItem, toolStripMenuItem2, totalToolStripMenuItem });
			AddContextMenu.Name = "contextMenuStrip1";
			AddContextMenu.Size = new Size(108, 54);

			groupToolStripMenuItem.BackColor = SystemColors.Control;
			groupToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { parentToolStripMenuItem, childToolStripMenuItem, toolStripMenuItem1, beforeToolStripMenuItem, afterToolStripMenuItem });
			groupToolStripMenuItem.Image = GroupEditorIcons.Group.GetNearestImage(_imageSize);
			groupToolStripMenuItem.ImageTransparentColor = Color.Lime;
			groupToolStripMenuItem.Name = "groupToolStripMenuItem";
			groupToolStripMenuItem.Size = new Size(107, 22);
			groupToolStripMenuItem.Text = "Group";

			parentToolStripMenuItem.Image = CommonCommandImages.bmpidTablixColGroupAddParent.GetNearestImage(_imageSize);
			parentToolStripMenuItem.ImageTransparentColor = Color.Lime;
			parentToolStripMenuItem.Name = "parentToolStripMenuItem";
			parentToolStripMenuItem.Size = new Size(108, 22);
			parentToolStripMenuItem.Text = "Parent";

			childToolStripMenuItem.Image = CommonCommandImages.bmpidTablixColGroupAddChild.GetNearestImage(_imageSize);
			childToolStripMenuItem.ImageTransparentColor = Color.Lime;
			childToolStripMenuItem.Name = "childToolStripMenuItem";
			childToolStripMenuItem.Size = new Size(108, 22);
			childToolStripMenuItem.Text = "Child";

			toolStripMenuItem1.Name = "toolStripMenuItem1";
			toolStripMenuItem1.Size = new Size(105, 6);

			beforeToolStripMenuItem.Image = CommonCommandImages.bmpidTablixColGroupAddLeft.GetNearestImage(_imageSize);
			beforeToolStripMenuItem.ImageTransparentColor = Color.Lime;
			beforeToolStripMenuItem.Name = "beforeToolStripMenuItem";
			beforeToolStripMenuItem.Size = new Size(108, 22);
			beforeToolStripMenuItem.Text = "Before";

			afterToolStripMenuItem.Image = CommonCommandImages.bmpidTablixColGroupAddRight.GetNearestImage(_imageSize);
			afterToolStripMenuItem.ImageTransparentColor = Color.Lime;
			afterToolStripMenuItem.Name = "afterToolStripMenuItem";
			afterToolStripMenuItem.Size = new Size(108, 22);
			afterToolStripMenuItem.Text = "After";

			toolStripMenuItem2.Name = "toolStripMenuItem2";
			toolStripMenuItem2.Size = new Size(104, 6);

			totalToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { beforToolStripMenuItem, afterToolStripMenuItem2 });
			totalToolStripMenuItem.Image = CommonCommandImages.CmdTablixTotal.GetNearestImage(_imageSize);
			totalToolStripMenuItem.ImageTransparentColor = Color.Lime;
			totalToolStripMenuItem.Name = "totalToolStripMenuItem";
			totalToolStripMenuItem.Size = new Size(107, 22);
			totalToolStripMenuItem.Text = "Total";

			beforToolStripMenuItem.Image = CommonCommandImages.bmpidTablixColTotalBefore.GetNearestImage(_imageSize);
			beforToolStripMenuItem.ImageTransparentColor = Color.Lime;
			beforToolStripMenuItem.Name = "beforToolStripMenuItem";
			beforToolStripMenuItem.Size = new Size(108, 22);
			beforToolStripMenuItem.Text = "Before";

			afterToolStripMenuItem2.Image = CommonCommandImages.bmpidTablixColTotalAfter.GetNearestImage(_imageSize);
			afterToolStripMenuItem2.ImageTransparentColor = Color.Lime;
			afterToolStripMenuItem2.Name = "afterToolStripMenuItem2";
			afterToolStripMenuItem2.Size = new Size(108, 22);
			afterToolStripMenuItem2.Text = "After";

			AutoScaleDimensions = new SizeF(96F, 96F);
			AutoScaleMode = AutoScaleMode.Dpi;
			Controls.Add(GroupNameLabel);
			Controls.Add(EditButton);
			Controls.Add(AddButton);
			Controls.Add(DeleteButton);
			Margin = new Padding(0);
			Name = "TxGroupEditorItem";
			Size = new Size(1465, 20);
			((ISupportInitialize)DeleteButton).EndInit();
			((ISupportInitialize)AddButton).EndInit();
			((ISupportInitialize)EditButton).EndInit();
			AddContextMenu.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
