/*
 * Displays one tablix member as a single-row item: its label on the left and add, edit and delete
 * image buttons anchored to the right edge. The buttons appear only while the pointer is over the
 * item. The palette and button images depend on whether the member is dynamic. Setting Member
 * picks the base colors and images, IsSelected swaps in a darker set of colors, and UpdateElements
 * copies the current colors onto the row, the buttons and the label. The Add button opens a menu
 * with Group (Parent, Child, Before, After) and Total (Before, After) entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class GroupEditorItem : UserControl
	{
		public bool ShowButtons
		{
			get
			{
				return _showButtons;
			}
			set
			{
				// The chained assignment stores the flag and applies it to all three buttons at
				// once, so the getter always matches what is visible.
				AddButton.Visible =
				EditButton.Visible =
				DeleteButton.Visible =
					_showButtons = value;
			}
		}

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				// Selection shifts each color role one tone darker. For example, a non-dynamic
				// member goes from WhiteSmoke/White/Gainsboro to Gainsboro/WhiteSmoke/DarkGray.
				// This setter reads Member, so Member must already be assigned, as the constructor
				// does.
				_isSelected = value;
				if (_isSelected)
				{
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
				UpdateElements();//forces colors update
			}
		}

		public TxMemberDesigner Member
		{
			get
			{
				return _member;
			}
			private set
			{
				// Only fields and images are set here; the colors reach the controls when
				// UpdateElements runs, which the constructor does right after this assignment.
				_member = value;
				_fillColor = _member.IsDynamic ? TxColors.AccentColor : Color.WhiteSmoke;
				_fillSubColor = _member.IsDynamic ? TxColors.SubAccentColor : Color.White;
				_fillSupColor = _member.IsDynamic ? TxColors.SupAccentColor : Color.Gainsboro;
				_textColor = _member.IsDynamic ? Color.White : Color.FromArgb(30, 30, 30);
				GroupNameLabel.Text = Member.Label;
				AddButton.Image = _member.IsDynamic ? GroupEditorResources.AddGroupLight : GroupEditorResources.AddGroup;
				EditButton.Image = _member.IsDynamic ? GroupEditorResources.EditGroupLight : GroupEditorResources.EditGroup;
				DeleteButton.Image = _member.IsDynamic ? GroupEditorResources.DeleteGroupLight : GroupEditorResources.DeleteGroup;
			}
		}

		public string Label
		{
			set
			{
				// Changes only the displayed text; Member.Label is not updated.
				GroupNameLabel.Text = value;
			}
		}

		public int Index
		{
			get;
			private set;
		}

		public int Level
		{
			get;
			private set;
		}

		private bool _showButtons;
		private bool _isSelected;
		private Color _fillColor = Color.WhiteSmoke;
		private Color _fillSubColor = Color.WhiteSmoke;
		private Color _fillSupColor = Color.WhiteSmoke;
		private Color _textColor = Color.WhiteSmoke;
		private TxMemberDesigner _member;

		public GroupEditorItem(TxMemberDesigner file, int index, int level)
		{
			InitializeComponent();

			Member = file;
			Index = index;
			Level = level;

			// Moving over the control's own surface or entering any child shows the buttons, and
			// leaving any child hides them.
			MouseMove +=
				(OnMouseMove);

			AddButton.MouseEnter +=
				(OnMouseEnter);
			EditButton.MouseEnter +=
				(OnMouseEnter);
			DeleteButton.MouseEnter +=
				(OnMouseEnter);
			GroupNameLabel.MouseEnter +=
				(OnMouseEnter);

			AddButton.MouseLeave +=
				(OnMouseLeave);
			EditButton.MouseLeave +=
				(OnMouseLeave);
			DeleteButton.MouseLeave +=
				(OnMouseLeave);
			GroupNameLabel.MouseLeave +=
				(OnMouseLeave);

			// This must come after the Member assignment so the member-based colors are applied.
			// Buttons then start hidden until the pointer arrives.
			UpdateElements();
			ShowButtons = false;
			DoubleBuffered = true;
		}

		private void UpdateElements()
		{
			// The fill color is used for the background and the buttons' resting color. The darker
			// color is used for pressed, and the lighter one for hover.
			BackColor =
				AddButton.BackColor =
				AddButton.MainColor =
				EditButton.BackColor =
				EditButton.MainColor =
				DeleteButton.BackColor =
				DeleteButton.MainColor = _fillColor;
			AddButton.MainClickColor =
				EditButton.MainClickColor =
				DeleteButton.MainClickColor = _fillSupColor;
			AddButton.MainHoverColor =
				EditButton.MainHoverColor =
				DeleteButton.MainHoverColor= _fillSubColor;
			GroupNameLabel.ForeColor = _textColor;
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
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
			// AddButton is 20 pixels tall, so the offset (0, 20) opens the menu just below its
			// left edge.
			AddContextMenu.Show(AddButton, new Point(0, 20));
		}

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components;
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

		private void GroupNameLabel_Click(object sender, EventArgs e)
		{
			// Raises the click as this control's own Click event, so clicking the label, which
			// spans most of the row, counts as clicking the item.
			InvokeOnClick(this, e);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.DeleteButton = new GrapeCity.ActiveReports.Design.Win.Internal.HoverColorBox();
			this.AddButton = new GrapeCity.ActiveReports.Design.Win.Internal.HoverColorBox();
			this.EditButton = new GrapeCity.ActiveReports.Design.Win.Internal.HoverColorBox();
			this.GroupNameLabel = new System.Windows.Forms.Label();
			this.AddContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.groupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.parentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.childToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.beforeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.afterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.totalToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.beforToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.afterToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.DeleteButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.AddButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.EditButton)).BeginInit();
			this.AddContextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// DeleteButton
			// 
			this.DeleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.DeleteButton.ImageLocation = "";
			this.DeleteButton.Location = new System.Drawing.Point(1445, 0);
			this.DeleteButton.MainClickColor = System.Drawing.Color.LightGray;
			this.DeleteButton.MainColor = System.Drawing.Color.WhiteSmoke;
			this.DeleteButton.MainHoverColor = System.Drawing.Color.White;
			this.DeleteButton.Margin = new System.Windows.Forms.Padding(0);
			this.DeleteButton.Name = "DeleteButton";
			this.DeleteButton.Size = new System.Drawing.Size(20, 20);
			this.DeleteButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.DeleteButton.TabIndex = 2;
			this.DeleteButton.TabStop = false;
			// 
			// AddButton
			// 
			this.AddButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.AddButton.ImageLocation = "";
			this.AddButton.Location = new System.Drawing.Point(1405, 0);
			this.AddButton.MainClickColor = System.Drawing.Color.LightGray;
			this.AddButton.MainColor = System.Drawing.Color.WhiteSmoke;
			this.AddButton.MainHoverColor = System.Drawing.Color.White;
			this.AddButton.Margin = new System.Windows.Forms.Padding(0);
			this.AddButton.Name = "AddButton";
			this.AddButton.Size = new System.Drawing.Size(20, 20);
			this.AddButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.AddButton.TabIndex = 3;
			this.AddButton.TabStop = false;
			this.AddButton.Click += new System.EventHandler(this.AddButton_Click);
			// 
			// EditButton
			// 
			this.EditButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.EditButton.ImageLocation = "";
			this.EditButton.Location = new System.Drawing.Point(1425, 0);
			this.EditButton.MainClickColor = System.Drawing.Color.LightGray;
			this.EditButton.MainColor = System.Drawing.Color.WhiteSmoke;
			this.EditButton.MainHoverColor = System.Drawing.Color.White;
			this.EditButton.Margin = new System.Windows.Forms.Padding(0);
			this.EditButton.Name = "EditButton";
			this.EditButton.Size = new System.Drawing.Size(20, 20);
			this.EditButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.EditButton.TabIndex = 4;
			this.EditButton.TabStop = false;
			// 
			// GroupNameLabel
			// 
			this.GroupNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.GroupNameLabel.AutoEllipsis = true;
			this.GroupNameLabel.Location = new System.Drawing.Point(5, 0);
			this.GroupNameLabel.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
			this.GroupNameLabel.Name = "GroupNameLabel";
			this.GroupNameLabel.Size = new System.Drawing.Size(1393, 20);
			this.GroupNameLabel.TabIndex = 5;
			this.GroupNameLabel.Text = "This Is A Group Name";
			this.GroupNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.GroupNameLabel.Click += new System.EventHandler(this.GroupNameLabel_Click);
			// 
			// AddContextMenu
			// 
			this.AddContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.groupToolStripMenuItem,
									this.toolStripMenuItem2,
									this.totalToolStripMenuItem});
			this.AddContextMenu.Name = "contextMenuStrip1";
			this.AddContextMenu.Size = new System.Drawing.Size(108, 54);
			// 
			// groupToolStripMenuItem
			// 
			this.groupToolStripMenuItem.BackColor = System.Drawing.SystemColors.Control;
			this.groupToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.parentToolStripMenuItem,
									this.childToolStripMenuItem,
									this.toolStripMenuItem1,
									this.beforeToolStripMenuItem,
									this.afterToolStripMenuItem});
			this.groupToolStripMenuItem.Image = GrapeCity.ActiveReports.Design.Resources.GroupEditorResources.Group;
			this.groupToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			this.groupToolStripMenuItem.Name = "groupToolStripMenuItem";
			this.groupToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
			this.groupToolStripMenuItem.Text = "Group";
			// 
			// parentToolStripMenuItem
			// 
			this.parentToolStripMenuItem.Image = GrapeCity.ActiveReports.Design.Resources.GroupEditorResources.GroupParent;
			this.parentToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			this.parentToolStripMenuItem.Name = "parentToolStripMenuItem";
			this.parentToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
			this.parentToolStripMenuItem.Text = "Parent";
			// 
			// childToolStripMenuItem
			// 
			this.childToolStripMenuItem.Image = GrapeCity.ActiveReports.Design.Resources.GroupEditorResources.GroupChild;
			this.childToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			this.childToolStripMenuItem.Name = "childToolStripMenuItem";
			this.childToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
			this.childToolStripMenuItem.Text = "Child";
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(105, 6);
			// 
			// beforeToolStripMenuItem
			// 
			this.beforeToolStripMenuItem.Image = GrapeCity.ActiveReports.Design.Resources.GroupEditorResources.GroupBefore;
			this.beforeToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			this.beforeToolStripMenuItem.Name = "beforeToolStripMenuItem";
			this.beforeToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
			this.beforeToolStripMenuItem.Text = "Before";
			// 
			// afterToolStripMenuItem
			// 
			this.afterToolStripMenuItem.Image = GrapeCity.ActiveReports.Design.Resources.GroupEditorResources.GroupAfter;
			this.afterToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			this.afterToolStripMenuItem.Name = "afterToolStripMenuItem";
			this.afterToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
			this.afterToolStripMenuItem.Text = "After";
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(104, 6);
			// 
			// totalToolStripMenuItem
			// 
			this.totalToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
									this.beforToolStripMenuItem,
									this.afterToolStripMenuItem2});
			this.totalToolStripMenuItem.Image = GrapeCity.ActiveReports.Design.Resources.GroupEditorResources.Total;
			this.totalToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			this.totalToolStripMenuItem.Name = "totalToolStripMenuItem";
			this.totalToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
			this.totalToolStripMenuItem.Text = "Total";
			// 
			// beforToolStripMenuItem
			// 
			this.beforToolStripMenuItem.Image = GrapeCity.ActiveReports.Design.Resources.GroupEditorResources.TotalBefore;
			this.beforToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Lime;
			this.beforToolStripMenuItem.Name = "beforToolStripMenuItem";
			this.beforToolStripMenuItem.Size = new System.Drawing.Size(108, 22);
			this.beforToolStripMenuItem.Text = "Before";
			// 
			// afterToolStripMenuItem2
			// 
			this.afterToolStripMenuItem2.Image = GrapeCity.ActiveReports.Design.Resources.GroupEditorResources.TotalAfter;
			this.afterToolStripMenuItem2.ImageTransparentColor = System.Drawing.Color.Lime;
			this.afterToolStripMenuItem2.Name = "afterToolStripMenuItem2";
			this.afterToolStripMenuItem2.Size = new System.Drawing.Size(108, 22);
			this.afterToolStripMenuItem2.Text = "After";
			// 
			// TxGroupEditorItem
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.GroupNameLabel);
			this.Controls.Add(this.EditButton);
			this.Controls.Add(this.AddButton);
			this.Controls.Add(this.DeleteButton);
			this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "TxGroupEditorItem";
			this.Size = new System.Drawing.Size(1465, 20);
			((System.ComponentModel.ISupportInitialize)(this.DeleteButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.AddButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.EditButton)).EndInit();
			this.AddContextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
	}
}
