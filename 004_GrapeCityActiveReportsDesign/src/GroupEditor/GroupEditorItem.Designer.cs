using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.GroupEditor
{
	internal partial class GroupEditorItem : UserControl
	{
		private nint _lastHandle = IntPtr.Zero;
		private int _imageSize = 16;
		private Color _fillColor = Color.WhiteSmoke;
		private Color _fillSubColor = Color.WhiteSmoke;
		private Color _fillSupColor = Color.WhiteSmoke;
		private Color _textColor = Color.WhiteSmoke;

		public GroupEditorItem(TxMemberDesigner member, int index, int level)
		{
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			AddContextMenu.Font = DefaultFontFactory.ApplicationDefaultFont;

			Member = member;
			Index = index;
			Level = level;

			MouseMove += OnMouseMove;
			AddButton.MouseEnter += OnMouseEnter;
			EditButton.MouseEnter += OnMouseEnter;
			DeleteButton.MouseEnter += OnMouseEnter;
			GroupNameLabel.MouseEnter += OnMouseEnter;

			AddButton.MouseLeave += OnMouseLeave;
			EditButton.MouseLeave += OnMouseLeave;
			DeleteButton.MouseLeave += OnMouseLeave;
			GroupNameLabel.MouseLeave += OnMouseLeave;

			UpdateElements();
			ShowButtons = false;

			DoubleBuffered = true;
		}

		private void UpdateElements()
		{
			BackColor = AddButton.BackColor = AddButton.MainColor = EditButton.BackColor = EditButton.MainColor = DeleteButton.BackColor = DeleteButton.MainColor = _fillColor;
			AddButton.MainClickColor = EditButton.MainClickColor = DeleteButton.MainClickColor = _fillSupColor;
			AddButton.MainHoverColor = EditButton.MainHoverColor = DeleteButton.MainHoverColor = _fillSubColor;
			GroupNameLabel.ForeColor = _textColor;
		}

		private void OnMouseMove(object sender, MouseEventArgs mouseEventArgs) => ShowButtons = true;
		private void OnMouseEnter(object sender, EventArgs e) => ShowButtons = true;
		private void OnMouseLeave(object sender, EventArgs e) => ShowButtons = false;
		private void AddButton_Click(object sender, EventArgs e) => AddContextMenu.Show(AddButton, new Point(0, 20));
		private void GroupNameLabel_Click(object sender, EventArgs e) => InvokeOnClick(this, e);

		#region Component Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			DeleteButton = new GrapeCity.ActiveReports.Design.GroupEditor.ImageButton();
			AddButton = new GrapeCity.ActiveReports.Design.GroupEditor.ImageButton();
			EditButton = new GrapeCity.ActiveReports.Design.GroupEditor.ImageButton();
			GroupNameLabel = new System.Windows.Forms.Label();
			AddContextMenu = new System.Windows.Forms.ContextMenuStrip(components);
			groupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			parentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			childToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			beforeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			afterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			totalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			beforToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			afterToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(DeleteButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(AddButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(EditButton)).BeginInit();
			AddContextMenu.SuspendLayout();
			SuspendLayout();
			// 
			// DeleteButton
			// 
			DeleteButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			DeleteButton.ImageLocation = "";
			DeleteButton.Location = new System.Drawing.Point(1445, 0);
			DeleteButton.MainClickColor = System.Drawing.Color.LightGray;
			DeleteButton.MainColor = System.Drawing.Color.WhiteSmoke;
			DeleteButton.MainHoverColor = System.Drawing.Color.White;
			DeleteButton.Margin = new System.Windows.Forms.Padding(0);
			DeleteButton.Name = "DeleteButton";
			DeleteButton.Size = new System.Drawing.Size(20, 20);
			DeleteButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			DeleteButton.TabIndex = 2;
			DeleteButton.TabStop = false;
			// 
			// AddButton
			// 
			AddButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			AddButton.ImageLocation = "";
			AddButton.Location = new System.Drawing.Point(1405, 0);
			AddButton.MainClickColor = System.Drawing.Color.LightGray;
			AddButton.MainColor = System.Drawing.Color.WhiteSmoke;
			AddButton.MainHoverColor = System.Drawing.Color.White;
			AddButton.Margin = new System.Windows.Forms.Padding(0);
			AddButton.Name = "AddButton";
			AddButton.Size = new System.Drawing.Size(20, 20);
			AddButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			AddButton.TabIndex = 3;
			AddButton.TabStop = false;
			AddButton.Click += AddButton_Click;
			// 
			// EditButton
			// 
			EditButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			EditButton.ImageLocation = "";
			EditButton.Location = new System.Drawing.Point(1425, 0);
			EditButton.MainClickColor = System.Drawing.Color.LightGray;
			EditButton.MainColor = System.Drawing.Color.WhiteSmoke;
			EditButton.MainHoverColor = System.Drawing.Color.White;
			EditButton.Margin = new System.Windows.Forms.Padding(0);
			EditButton.Name = "EditButton";
			EditButton.Size = new System.Drawing.Size(20, 20);
			EditButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			EditButton.TabIndex = 4;
			EditButton.TabStop = false;
			// 
			// GroupNameLabel
			// 
			GroupNameLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			GroupNameLabel.AutoEllipsis = true;
			GroupNameLabel.Location = new System.Drawing.Point(5, 0);
			GroupNameLabel.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
			GroupNameLabel.Name = "GroupNameLabel";
			GroupNameLabel.Size = new System.Drawing.Size(1393, 20);
			GroupNameLabel.TabIndex = 5;
			GroupNameLabel.Text = "This Is A Group Name";
			GroupNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			GroupNameLabel.Click += GroupNameLabel_Click;
			// 
			// AddContextMenu
			// 
			AddContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            groupToolStripMenuItem,
            toolStripMenuItem2,
            totalToolStripMenuItem});
			AddContextMenu.Name = "contextMenuStrip1";
			AddContextMenu.Size = new System.Drawing.Size(108, 54);
			// 
			// groupToolStripMenuItem
			// 
			groupToolStripMenuItem.BackColor = System.Drawing.SystemColors.Control;
			groupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            parentToolStripMenuItem,
            childToolStripMenuItem,
            toolStripMenuItem1,
            beforeToolStripMenuItem,
            afterToolStripMenuItem});
			groupToolStripMenuItem.Image = Design.Resources.GroupEditorIcons.Group.GetNearestImage(_imageSize);
			groupToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			groupToolStripMenuItem.Name = "groupToolStripMenuItem";
			groupToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
			groupToolStripMenuItem.Text = "Group";
			// 
			// parentToolStripMenuItem
			// 
			parentToolStripMenuItem.Image = Design.Win.Internal.CommandIcons.bmpidTablixColGroupAddParent.GetNearestImage(_imageSize);
			parentToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			parentToolStripMenuItem.Name = "parentToolStripMenuItem";
			parentToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
			parentToolStripMenuItem.Text = "Parent";
			// 
			// childToolStripMenuItem
			// 
			childToolStripMenuItem.Image = Design.Win.Internal.CommandIcons.bmpidTablixColGroupAddChild.GetNearestImage(_imageSize);
			childToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			childToolStripMenuItem.Name = "childToolStripMenuItem";
			childToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
			childToolStripMenuItem.Text = "Child";
			// 
			// toolStripMenuItem1
			// 
			toolStripMenuItem1.Name = "toolStripMenuItem1";
			toolStripMenuItem1.Size = new System.Drawing.Size(105, 6);
			// 
			// beforeToolStripMenuItem
			// 
			beforeToolStripMenuItem.Image = Design.Win.Internal.CommandIcons.bmpidTablixColGroupAddLeft.GetNearestImage(_imageSize);
			beforeToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			beforeToolStripMenuItem.Name = "beforeToolStripMenuItem";
			beforeToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
			beforeToolStripMenuItem.Text = "Before";
			// 
			// afterToolStripMenuItem
			// 
			afterToolStripMenuItem.Image = Design.Win.Internal.CommandIcons.bmpidTablixColGroupAddRight.GetNearestImage(_imageSize);
			afterToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			afterToolStripMenuItem.Name = "afterToolStripMenuItem";
			afterToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
			afterToolStripMenuItem.Text = "After";
			// 
			// toolStripMenuItem2
			// 
			toolStripMenuItem2.Name = "toolStripMenuItem2";
			toolStripMenuItem2.Size = new System.Drawing.Size(104, 6);
			// 
			// totalToolStripMenuItem
			// 
			totalToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            beforToolStripMenuItem,
            afterToolStripMenuItem2});
			totalToolStripMenuItem.Image = Design.Win.Internal.CommandIcons.CmdTablixTotal.GetNearestImage(_imageSize);
			totalToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			totalToolStripMenuItem.Name = "totalToolStripMenuItem";
			totalToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
			totalToolStripMenuItem.Text = "Total";
			// 
			// beforToolStripMenuItem
			// 
			beforToolStripMenuItem.Image = Design.Win.Internal.CommandIcons.bmpidTablixColTotalBefore.GetNearestImage(_imageSize);
			beforToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			beforToolStripMenuItem.Name = "beforToolStripMenuItem";
			beforToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
			beforToolStripMenuItem.Text = "Before";
			// 
			// afterToolStripMenuItem2
			// 
			afterToolStripMenuItem2.Image = Design.Win.Internal.CommandIcons.bmpidTablixColTotalAfter.GetNearestImage(_imageSize);
			afterToolStripMenuItem2.ImageTransparentColor = System.Drawing.Color.Lime;
			afterToolStripMenuItem2.Name = "afterToolStripMenuItem2";
			afterToolStripMenuItem2.Size = new System.Drawing.Size(108, 22);
			afterToolStripMenuItem2.Text = "After";
			// 
			// TxGroupEditorItem
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			Controls.Add(GroupNameLabel);
			Controls.Add(EditButton);
			Controls.Add(AddButton);
			Controls.Add(DeleteButton);
			Margin = new System.Windows.Forms.Padding(0);
			Name = "TxGroupEditorItem";
			Size = new System.Drawing.Size(1465, 20);
			((System.ComponentModel.ISupportInitialize)(DeleteButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(AddButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(EditButton)).EndInit();
			AddContextMenu.ResumeLayout(false);
			ResumeLayout(false);

		}

		#endregion Component Designer generated code

		#region Fields

		private ImageButton DeleteButton;
		private ImageButton AddButton;
		private ImageButton EditButton;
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

		#endregion Fields
	}
}
