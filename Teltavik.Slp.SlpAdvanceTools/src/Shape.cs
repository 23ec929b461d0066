/*
 * Turns one label element into an on-screen control on a PanelDesign surface. It paints the
 * element at the grid zoom, draws a selection frame with grab handles, and turns mouse drags into
 * move and resize commands on the panel's undo stack. Arrow keys nudge or resize every selected
 * shape by editing the unit rectangles directly. Drag state is shared between handlers: MouseMove
 * picks a cursor, MouseDown reads that cursor to choose move or resize mode and stores ptOld,
 * MouseMove draws an XOR preview frame, and MouseUp commits. Barcode units get a child
 * SlpBarCodeCtrl whose mouse and key events are forwarded back into these same handlers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;

using AdvanceSoftware.VBBarCode;
using Teltavik.Slp.UI.Menus;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Orientation = Teltavik.Slp.ScaleDb.Orientation;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// Summary description for Shape.
	/// </summary>
	public class Shape : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Size in pixels of a grab handle; also the hit distance around each handle and half the
		/// smallest size a drag resize allows (2*MIN_X by 2*MIN_Y).
		/// </summary>
		public const int MIN_X = 6;
		public const int MIN_Y = 6;

		/// <summary>
		/// Owning design surface; supplies the shape list, the label format with zoom and clipping,
		/// selection rectangles and the undo/redo stacks.
		/// </summary>
		PanelDesign		panelDesign;
        int				shapeId;
		/// <summary>
		/// Stays null after construction until LabelUnit is set; SelectFlag, painting and the mouse
		/// handlers all dereference it.
		/// </summary>
		SlpLabelUnit	labelUnit;
        /// <summary>
        /// Mouse-down point in this control's client coordinates; every drag delta and the choice
        /// of resize handle are measured from it.
        /// </summary>
        Point			ptOld;
		/// <summary>
		/// Target location and size computed by DrawChangeSizeRectangle during a resize drag and
		/// committed by Shape_MouseUp.
		/// </summary>
		Point			newLocation;
		Size			newSize;
		bool			selectFlag;
		/// <summary>
		/// Drag mode chosen in Shape_MouseDown from the current cursor and cleared again in
		/// Shape_MouseUp.
		/// </summary>
		bool			changeSizeFlag;
		bool			moveFlag;
		bool			rotateFlag;
		/// <summary>
		/// Mouse-down point in panel coordinates, used by GetShapes to find every shape lying under
		/// the click.
		/// </summary>
		Point			currentLocation;
		/// <summary>
		/// Shared by all shapes: holds the ShapeId of the shape most recently pressed.
		/// </summary>
		public static	int	nSelectShape;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container componentSet = null;

		#region Windows Form Designer generated code
		private System.Windows.Forms.ContextMenu menuShape;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuCopy;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuCut;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuItem2;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuBringFront;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuItem1;
		public System.Windows.Forms.ImageList imageList;
		private System.ComponentModel.IContainer components;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuEdit;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuDisableField;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuPaste;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuDelete;
		private Teltavik.Slp.UI.Menus.MenuItemEx menuSendBack;

		/// <summary>
		/// Screen rectangle of the reversible frame drawn last; Rectangle.Empty means no frame is
		/// on screen yet, so there is nothing to erase.
		/// </summary>
		private System.Drawing.Rectangle oldRect = Rectangle.Empty;
		#endregion Windows Form Designer generated code

		#region Public_Method
		/// <summary>
		/// Each new shape takes the next CurrentShapeId of the layout as its id and is added to
		/// ShapeList at once, before any unit is attached; LabelUnit must be set before ShowSelf or
		/// SelectFlag is used.
		/// </summary>
		public Shape(PanelDesign panel_design):base()
		{
			InitializeComponent();

			// Set feature
			panelDesign                         = panel_design;
			panelDesign.DesignLayout.CurrentShapeId++;
            shapeId                             = panelDesign.DesignLayout.CurrentShapeId;
			panelDesign.ShapeList.Add(this);

			ResourceManage.ChangeMenuText(this.menuShape.MenuItems);

			// Set menu icon
			SetMenuIcon();
		}

		/// <summary>
		/// Builds a second shape on the same panel, so it gets a new id and is registered in
		/// ShapeList, then attaches the given unit; the caller still has to call ShowSelf to place
		/// and show it.
		/// </summary>
		public Shape DeSerial(SlpLabelUnit labelUnit)
		{
			Shape shape = new Shape(this.panelDesign);
			shape.LabelUnit = labelUnit;
			return shape;
		}
 
		/// <summary>
		/// Sizes the control from the unit before making it visible and adding it to the panel, so
		/// it never appears at its designer size; selecting it also marks the unit as selected.
		/// </summary>
		public virtual void ShowSelf()
		{
			SetShapeSize();
			this.Visible = true;
			SelectFlag = true;
			panelDesign.Controls.Add(this);
		}

		/// <summary>
		/// Hides and detaches the control and removes its unit from the label format's unit list;
		/// ShapeList is not changed here.
		/// </summary>
		public virtual void DeleteSelf()
		{
			this.Visible = false;
			SelectFlag = false;
			panelDesign.Controls.Remove(this);
			((ArrayList)panelDesign.LabelFormat.m_aUnits).Remove(labelUnit);
		}
		#endregion Public_Method
	
        #region properties
        /// <summary>
        /// Keeps the control's flag and the unit's m_bSelected in step, so the panel and the label
        /// data agree on what is selected.
        /// </summary>
        public bool SelectFlag
		{
			get{return selectFlag;}
			set
			{
				selectFlag = value;
				labelUnit.m_bSelected = value;
			}
		}

		/// <summary>
		/// Commands such as CommandMoveShape and CommandChangeSize receive lists of these ids
		/// rather than Shape references.
		/// </summary>
		public int ShapeId
		{
			get
			{
				return shapeId;
			}
			set
			{
				shapeId = value;
			}
		}

		public SlpLabelUnit LabelUnit
		{
			get{return labelUnit;}
			set{labelUnit = value;}
		}

		public ContextMenu ShapeMenu
		{
			get{return menuShape;}
		}

		#endregion properties

        #region Private_Method
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (componentSet != null)
					componentSet.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the ten-item context menu (two of them "-" separators) in the order given by each
		/// Index, loads the image strip from resources and wires the mouse, paint and load
		/// handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Shape));
			this.menuShape = new System.Windows.Forms.ContextMenu();
			this.menuCut = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.menuCopy = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.menuPaste = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.menuItem2 = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.menuBringFront = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.menuSendBack = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.menuItem1 = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.menuEdit = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.menuDelete = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.menuDisableField = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			// 
			// menuShape
			// 
			this.menuShape.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuCut,
																					  this.menuCopy,
																					  this.menuPaste,
																					  this.menuItem2,
																					  this.menuBringFront,
																					  this.menuSendBack,
																					  this.menuItem1,
																					  this.menuEdit,
																					  this.menuDelete,
																					  this.menuDisableField});
			this.menuShape.Popup += new System.EventHandler(this.menuShape_Popup);
			// 
			// menuCut
			// 
			this.menuCut.ClickHandler = null;
			this.menuCut.Icon = null;
			this.menuCut.IconTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.menuCut.ImageIndex = -1;
			this.menuCut.ImageList = null;
			this.menuCut.Index = 0;
			this.menuCut.Operation = null;
			this.menuCut.OwnerDraw = true;
			this.menuCut.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.menuCut.ShortcutText = "";
			this.menuCut.Text = "Cu&t";
			this.menuCut.Click += new System.EventHandler(this.menuCut_Click);
			// 
			// menuCopy
			// 
			this.menuCopy.ClickHandler = null;
			this.menuCopy.Icon = null;
			this.menuCopy.IconTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.menuCopy.ImageIndex = -1;
			this.menuCopy.ImageList = null;
			this.menuCopy.Index = 1;
			this.menuCopy.Operation = null;
			this.menuCopy.OwnerDraw = true;
			this.menuCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuCopy.ShortcutText = "";
			this.menuCopy.Text = "&Copy";
			this.menuCopy.Click += new System.EventHandler(this.menuCopy_Click);
			// 
			// menuPaste
			// 
			this.menuPaste.ClickHandler = null;
			this.menuPaste.Icon = null;
			this.menuPaste.IconTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.menuPaste.ImageIndex = -1;
			this.menuPaste.ImageList = null;
			this.menuPaste.Index = 2;
			this.menuPaste.Operation = null;
			this.menuPaste.OwnerDraw = true;
			this.menuPaste.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.menuPaste.ShortcutText = "";
			this.menuPaste.Text = "&Paste";
			this.menuPaste.Click += new System.EventHandler(this.menuPaste_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.ClickHandler = null;
			this.menuItem2.Icon = null;
			this.menuItem2.IconTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.menuItem2.ImageIndex = -1;
			this.menuItem2.ImageList = null;
			this.menuItem2.Index = 3;
			this.menuItem2.Operation = null;
			this.menuItem2.OwnerDraw = true;
			this.menuItem2.ShortcutText = "";
			this.menuItem2.Text = "-";
			// 
			// menuBringFront
			// 
			this.menuBringFront.ClickHandler = null;
			this.menuBringFront.Icon = null;
			this.menuBringFront.IconTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.menuBringFront.ImageIndex = -1;
			this.menuBringFront.ImageList = null;
			this.menuBringFront.Index = 4;
			this.menuBringFront.Operation = null;
			this.menuBringFront.OwnerDraw = true;
			this.menuBringFront.ShortcutText = "";
			this.menuBringFront.Text = "Bring To &Front";
			this.menuBringFront.Click += new System.EventHandler(this.menuBringFront_Click);
			// 
			// menuSendBack
			// 
			this.menuSendBack.ClickHandler = null;
			this.menuSendBack.Icon = null;
			this.menuSendBack.IconTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.menuSendBack.ImageIndex = -1;
			this.menuSendBack.ImageList = null;
			this.menuSendBack.Index = 5;
			this.menuSendBack.Operation = null;
			this.menuSendBack.OwnerDraw = true;
			this.menuSendBack.ShortcutText = "";
			this.menuSendBack.Text = "Send To &Back";
			this.menuSendBack.Click += new System.EventHandler(this.menuSendBack_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.ClickHandler = null;
			this.menuItem1.Icon = null;
			this.menuItem1.IconTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.menuItem1.ImageIndex = -1;
			this.menuItem1.ImageList = null;
			this.menuItem1.Index = 6;
			this.menuItem1.Operation = null;
			this.menuItem1.OwnerDraw = true;
			this.menuItem1.ShortcutText = "";
			this.menuItem1.Text = "-";
			// 
			// menuEdit
			// 
			this.menuEdit.ClickHandler = null;
			this.menuEdit.Icon = null;
			this.menuEdit.IconTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.menuEdit.ImageIndex = 5;
			this.menuEdit.ImageList = this.imageList;
			this.menuEdit.Index = 7;
			this.menuEdit.Operation = null;
			this.menuEdit.OwnerDraw = true;
			this.menuEdit.ShortcutText = "";
			this.menuEdit.Text = "&Edit...";
			this.menuEdit.Click += new System.EventHandler(this.menuEdit_Click);
			// 
			// menuDelete
			// 
			this.menuDelete.ClickHandler = null;
			this.menuDelete.Icon = null;
			this.menuDelete.IconTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.menuDelete.ImageIndex = 6;
			this.menuDelete.ImageList = this.imageList;
			this.menuDelete.Index = 8;
			this.menuDelete.Operation = null;
			this.menuDelete.OwnerDraw = true;
			this.menuDelete.ShortcutText = "";
			this.menuDelete.Text = "&Delete";
			this.menuDelete.Click += new System.EventHandler(this.menuDelete_Click);
			// 
			// menuDisableField
			// 
			this.menuDisableField.ClickHandler = null;
			this.menuDisableField.Icon = null;
			this.menuDisableField.IconTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.menuDisableField.ImageIndex = 7;
			this.menuDisableField.ImageList = this.imageList;
			this.menuDisableField.Index = 9;
			this.menuDisableField.Operation = null;
			this.menuDisableField.OwnerDraw = true;
			this.menuDisableField.ShortcutText = "";
			this.menuDisableField.Text = "Di&sable Field";
			this.menuDisableField.Click += new System.EventHandler(this.menuDisableField_Click);
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// Shape
			// 
			this.BackColor = System.Drawing.Color.White;
			this.ContextMenu = this.menuShape;
			this.Name = "Shape";
			this.Size = new System.Drawing.Size(117, -19);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Shape_MouseUp);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Shape_Paint);
			this.DoubleClick += new System.EventHandler(this.Shape_DoubleClick);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Shape_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Shape_MouseDown);
			this.Load += new System.EventHandler(this.Shape_Load);

		}
		
		/// <summary>
		/// Ctrl+letter dispatch for the focused shape; returns true when the key was handled so
		/// OnKeyDown stops there. B and F reorder only this control in the panel's z-order, while
		/// C, D, V and X act on whatever the panel has selected. Ctrl with an arrow key matches no
		/// case, so it falls through to the move code in OnKeyDown.
		/// </summary>
		private bool OnShortCutKey(KeyEventArgs e)
		{
			if (e.Control)
			{
				switch (e.KeyCode)
				{
					case Keys.B :
						SendToBack();
						return true;
					case Keys.C :
						panelDesign.CopyShape();
						return true;
					case Keys.D :
						panelDesign.DeleteShape();
						return true;
					case Keys.E :
						panelDesign.SetShapeProperty(this);
						return true;
					case Keys.F :
						BringToFront();
						return true;					
					case Keys.V :
						panelDesign.PasteShape();
						return true;
					case Keys.S :
						panelDesign.DisableField(this);
						return true;
					case Keys.X :
						panelDesign.CutShape();
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Does nothing while the panel's m_bCanUpdate is false. Handles keys in a fixed order:
		/// Ctrl shortcuts, Enter opens the property editor, Delete removes the selection, and
		/// arrows resize (Shift) or move (Ctrl) every selected shape.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
			if (!panelDesign.m_bCanUpdate)
				return;
			if (OnShortCutKey(e))
			{
				return;
			}
			if (e.KeyCode == Keys.Return)
			{
				panelDesign.SetShapeProperty(this);
				return;
			}
			if (e.KeyCode == Keys.Delete)
			{
				panelDesign.DeleteSelectObject();
				return;
			}
			if (e.KeyCode == Keys.Left   ||e.KeyCode == Keys.Right ||
				e.KeyCode == Keys.Up     ||e.KeyCode == Keys.Down)
			{
				// Both rectangles are taken once, before any shape changes, so all selected shapes
				// in one key press are limited by the same bounds.
				Rectangle rectMin = panelDesign.GetMinRectangle();
				Rectangle rectSelect = panelDesign.GetSelectRectangle();
				// Smallest height Shift+Down may shrink to, scaled by the vertical zoom: at
				// m_nZoomY 200 the limit is 25*2 = 50 pixels, so shrinking stops once
				// rectMin.Height is 50 or less.
				int nMinHeight = 25;
				foreach (Shape shape in panelDesign.ShapeList)
				{
					if (shape.SelectFlag)
					{
						// The resizable and line tests read this control's unit, not the looped
						// shape's, so the focused shape decides whether Shift resizing applies to
						// the whole selection.
						if (e.Shift && labelUnit.IsResizable() && !labelUnit.IsVertLine && !labelUnit.IsHorizLine)
						{
							// Each allowed press changes the unit rectangle by one unit: Left
							// narrows, Right widens, Up adds to the height and Down takes from it;
							// the bounds are checked in panel pixels.
							if (e.KeyCode == Keys.Left && rectMin.Width>MIN_X)
							{
								shape.LabelUnit.m_Rect.Size	=new Size(shape.LabelUnit.m_Rect.Size.Width-1,shape.LabelUnit.m_Rect.Size.Height);
							}
							if (e.KeyCode == Keys.Right &&rectSelect.Right < panelDesign.Width)
							{
								shape.LabelUnit.m_Rect.Size	=new Size(shape.LabelUnit.m_Rect.Size.Width+1,shape.LabelUnit.m_Rect.Size.Height);
							}
							if (e.KeyCode == Keys.Up    && rectMin.Height > MIN_Y)
							{
								shape.LabelUnit.m_Rect.Size	=new Size(shape.LabelUnit.m_Rect.Size.Width,shape.LabelUnit.m_Rect.Size.Height+1);
							}
							if (e.KeyCode == Keys.Down  && rectSelect.Bottom < panelDesign.Height && rectMin.Height > nMinHeight*(panelDesign.LabelFormat.m_Grid.m_nZoomY / 100f))
							{
								shape.LabelUnit.m_Rect.Size	=new Size(shape.LabelUnit.m_Rect.Size.Width,shape.LabelUnit.m_Rect.Size.Height-1);
							}
						}
						// Ctrl moves the unit by one: Left and Right change X by -1 and +1, Up and
						// Down change Y by +1 and -1 in the unit's own coordinates, which
						// SetShapeSize maps to the screen through LabPToLP. If Shift is also held,
						// both resize and move apply.
						if (e.Control)
						{
							if (e.KeyCode == Keys.Left && rectSelect.Left>0)
							{
								shape.LabelUnit.m_Rect.Location =new Point(shape.LabelUnit.m_Rect.Location.X-1,shape.LabelUnit.m_Rect.Location.Y);
							}
							if (e.KeyCode == Keys.Right &&rectSelect.Right < panelDesign.Width)
							{
								shape.LabelUnit.m_Rect.Location =new Point(shape.LabelUnit.m_Rect.Location.X+1,shape.LabelUnit.m_Rect.Location.Y);
							}
							if (e.KeyCode == Keys.Up    && rectSelect.Top > 0)
							{
								shape.LabelUnit.m_Rect.Location =new Point(shape.LabelUnit.m_Rect.Location.X,shape.LabelUnit.m_Rect.Location.Y+1);
							}
							if (e.KeyCode == Keys.Down  && rectSelect.Bottom < panelDesign.Height)
							{
								shape.LabelUnit.m_Rect.Location =new Point(shape.LabelUnit.m_Rect.Location.X,shape.LabelUnit.m_Rect.Location.Y-1);
							}
						}
					
						// Runs for every selected shape even when no bound allowed a change,
						// re-placing the control from the unit rectangle before the rectangle is
						// checked against the label header size.
						shape.SetShapeSize();
                        shape.Invalidate();
						shape.LabelUnit.CheckRect(new Size(panelDesign.LabelFormat.m_Header.m_nWidth,panelDesign.LabelFormat.m_Header.m_nHeight));
						shape.LabelUnit.ResetRect();
					}
				}

				// These keyboard edits bypass CommandUndoStack, unlike mouse moves and resizes;
				// the panel is only flagged as modified.
				panelDesign.m_bIsModified=true;

			}
		}


		/// <summary>
		/// The image index is the item's position in this array, so the array order must match the
		/// order of images in imageList; this replaces the -1 indexes the designer gave the first
		/// five items.
		/// </summary>
		private void SetMenuIcon()
		{
			// MenuItemEx draws ImageList[ImageIndex], leaving out IconTransparentColor.
			MenuItemEx[] aMenus = { menuCopy, menuCut, menuPaste, menuBringFront, menuSendBack, menuEdit, menuDelete, menuDisableField };
			for (int i = 0; i < aMenus.Length; i++)
			{
				aMenus[i].ImageList = imageList;
				aMenus[i].ImageIndex = i;
			}
		}

		/// <summary>
		/// Clears the control and draws the unit at the grid zoom, for example m_nZoomX 150 gives a
		/// factor of 1.5. Barcode units are not drawn here; their child SlpBarCodeCtrl paints them.
		/// Lines get no frame. Otherwise a selected shape gets a dashed frame and handles, and an
		/// unselected one a solid frame.
		/// </summary>
		private void DisplaySelf(Graphics g)
		{
			g.Clear(BackColor);

			// The active text id list is fetched again on every paint, so the drawn text follows
			// the current label format.
			labelUnit.m_aEmzTitles = panelDesign.GetActiveTextIdList(panelDesign.LabelFormat);
			// Image units pick up the logo list and recompute their rectangle on each paint, and
			// the control is then resized to match.
			if (labelUnit is SlpImageUnit)
			{
				labelUnit.m_aLogoList =  panelDesign.LabelFormat.m_cfgDataSet.m_aLogos;
				labelUnit.RefreshRect();
				SetShapeSize();
			}
			else if (labelUnit is SlpLabelCombineUnit)
			{
				labelUnit.m_aLabelFormatList = panelDesign.LabelFormat.m_cfgDataSet.m_aLabelFormats;
			}
			float fZoomX = panelDesign.LabelFormat.m_Grid.m_nZoomX / 100.0f;
			float fZoomY = panelDesign.LabelFormat.m_Grid.m_nZoomY / 100.0f;
			if (labelUnit.m_nUnitType != (int)SlpUnitType.unitTypeBarcode)
			{
				labelUnit.WinFormDraw(g, labelUnit.GetDrawString(), fZoomX, fZoomY, panelDesign.LabelFormat.m_Header.m_nHeight);
			}
		
			if (labelUnit.IsHorizLine || labelUnit.IsVertLine)
				return;
			using (Pen pen = new Pen(Color.Black))
			{
				// Show rectangle and Handle
				g.ResetTransform();
				if (SelectFlag)
				{
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
					g.DrawRectangle(pen, 0, 0, Width-1, Height-1);
					// Eight handles, each placed by its top-left corner: for a 100x40 control the
					// middle ones sit at x 50 and y 20, and the right and bottom ones at x 94 and
					// y 34, so they stay inside the control.
					if (labelUnit.IsResizable())
					{
						g.FillEllipse(Brushes.Black, 0, 0, MIN_X, MIN_Y);
						g.FillEllipse(Brushes.Black, 0, Height/2, MIN_X, MIN_Y);
						g.FillEllipse(Brushes.Black, 0, Height-MIN_Y, MIN_X, MIN_Y);
						g.FillEllipse(Brushes.Black, Width/2, 0, MIN_X, MIN_Y);
						g.FillEllipse(Brushes.Black, Width/2, Height-MIN_Y, MIN_X, MIN_Y);
						g.FillEllipse(Brushes.Black, Width-MIN_X, 0, MIN_X, MIN_Y);
						g.FillEllipse(Brushes.Black,Width-MIN_X,Height/2,MIN_X, MIN_Y);
						g.FillEllipse(Brushes.Black, Width-MIN_X, Height-MIN_Y, MIN_X, MIN_Y);
					}
					else if(labelUnit is SlpBarcodeUnit)
					{
						if (((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeEAN13
							|| ((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeJAN13)
						{
							g.FillEllipse(Brushes.Black, Width/2, 0, MIN_X, MIN_Y);
							g.FillEllipse(Brushes.Black, Width/2, Height-MIN_Y, MIN_X, MIN_Y);
							g.FillEllipse(Brushes.Black, 0, Height/2, MIN_X, MIN_Y);
							g.FillEllipse(Brushes.Black, Width-MIN_X, Height/2, MIN_X, MIN_Y);
						}
						else
						{
							switch (labelUnit.m_nOrientation)
							{
								case Orientation.OrientNormal :
								case Orientation.Orient180 :
									g.FillEllipse(Brushes.Black, Width/2, 0, MIN_X, MIN_Y);
									g.FillEllipse(Brushes.Black, Width/2, Height-MIN_Y, MIN_X, MIN_Y);
									break;
								case Orientation.Orient90 :
								case Orientation.Orient270 :
									g.FillEllipse(Brushes.Black, 0, Height/2, MIN_X, MIN_Y);
									g.FillEllipse(Brushes.Black, Width-MIN_X, Height/2, MIN_X, MIN_Y);
									break;
							}
						}
					}
				}
				else
				{
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
					g.DrawRectangle(pen, 0, 0, Width-1, Height-1);
				}
			}
		}

		/// <summary>
		/// Previews a move: the selection rectangle is shifted by the drag delta, kept at 0 or
		/// more, passed through ClipPoint, then pulled back so it fits inside the panel. Example:
		/// selection at (50,30) sized 80x20, ptOld (10,5), mouse at (40,-20) gives (80,5); with a
		/// panel 100 wide, 80+80 &gt; 100, so X becomes 20, provided ClipPoint returns the point
		/// unchanged.
		/// </summary>
		void DrawMoveRectangle(Point pt_current)
		{
			Rectangle rectSelect=panelDesign.GetSelectRectangle();
			int nX = Math.Max(0, rectSelect.X + pt_current.X - ptOld.X);
			int nY = Math.Max(0, rectSelect.Y + pt_current.Y - ptOld.Y);
			Point pt = panelDesign.LabelFormat.ClipPoint(new Point(nX, nY), panelDesign.ClientRectangle);
			nX = pt.X;
			nY = pt.Y;
			
			if (nX+panelDesign.GetSelectRectangle().Width  > panelDesign.Width)
			{
				nX = panelDesign.Width	-  panelDesign.GetSelectRectangle().Width;
			}
			if (nY+panelDesign.GetSelectRectangle().Height > panelDesign.Height)
			{
				nY = panelDesign.Height -  panelDesign.GetSelectRectangle().Height;
			}

			// DrawReversibleFrame inverts pixels, so drawing the previous frame again erases it;
			// lines use the same one-pixel frame here as when drawn, so the erase matches exactly.
			if (oldRect != Rectangle.Empty)
			{
				if (labelUnit.IsHorizLine)
					ControlPaint.DrawReversibleFrame(new Rectangle(oldRect.Location, new Size(oldRect.Width, 1)), Color.DarkRed, FrameStyle.Dashed);
				else if(labelUnit.IsVertLine)
					ControlPaint.DrawReversibleFrame(new Rectangle(oldRect.Location, new Size(1, oldRect.Height)), Color.DarkRed, FrameStyle.Dashed);
				else
					ControlPaint.DrawReversibleFrame(oldRect, Color.DarkRed, FrameStyle.Dashed);
			}
			// The target is in panel coordinates; subtracting this control's Location gives client
			// coordinates, which PointToScreen turns into the screen rectangle DrawReversibleFrame
			// needs.
			Rectangle rectDraw = new Rectangle(this.PointToScreen(new Point(nX - this.Location.X, nY - this.Location.Y)), panelDesign.GetSelectRectangle().Size);
			oldRect = rectDraw;
			if (labelUnit.IsHorizLine)
				ControlPaint.DrawReversibleFrame(new Rectangle(rectDraw.Location, new Size(rectDraw.Width, 1)), Color.DarkRed, FrameStyle.Dashed);
            else if (labelUnit.IsVertLine)
				ControlPaint.DrawReversibleFrame(new Rectangle(rectDraw.Location, new Size(1, rectDraw.Height)), Color.DarkRed, FrameStyle.Dashed);
			else
				ControlPaint.DrawReversibleFrame(rectDraw, Color.DarkRed, FrameStyle.Dashed);
		}

		/// <summary>
		/// Previews a resize from the handle under ptOld. The eight handle zones are tested in
		/// order and the first match wins. Each branch clips the moved edge with ClipValue (true
		/// for X, false for Y), converts it back to a client point, keeps the edge inside the panel
		/// and the size at least 2*MIN_X by 2*MIN_Y, and then sets newLocation and newSize. If no
		/// zone matches, both keep their MouseDown values, so a zero newSize makes MouseUp skip the
		/// commit.
		/// </summary>
		void DrawChangeSizeRectangle(Point pt_current)
		{
			int _x = pt_current.X - ptOld.X;
			int _y = pt_current.Y - ptOld.Y;

			// (0,0)
			if (ptOld.X < MIN_X && ptOld.Y < MIN_Y)
			{
				// Example with ClipValue returning its input: Location (100,50), size 80x40, ptOld
				// (2,3), mouse at (-8,-7). No limit applies, so newLocation is (100-8-2, 50-7-3) =
				// (90,40) and newSize is (80+2+8, 40+3+7) = (90,50).
				int nX = panelDesign.LabelFormat.ClipValue(Left + _x, true);
				pt_current.X = nX - Left + ptOld.X;
				int nY = panelDesign.LabelFormat.ClipValue(Top + _y, false);
				pt_current.Y = nY - Top + ptOld.Y;

				if (Location.X + pt_current.X < 0)
				{
					pt_current.X=0-Location.X;
				}
				if (pt_current.X + 2*MIN_X > Width)
				{
					pt_current.X=Width-2*MIN_X;
				}
				if (Location.Y + pt_current.Y < 0)
				{
					pt_current.Y =0-Location.Y;
				}
				if (pt_current.Y + 2*MIN_Y > Height)
				{
					pt_current.Y= Height-2*MIN_Y;
				}
				newLocation=new Point(Location.X+pt_current.X-ptOld.X,Location.Y+pt_current.Y-ptOld.Y);
				newSize=new Size(Width+ptOld.X-pt_current.X,Height+ptOld.Y-pt_current.Y);
			}
			else if (ptOld.X < MIN_X && Math.Abs((int)Height/2 - ptOld.Y) < MIN_Y)
			{
				int nX = panelDesign.LabelFormat.ClipValue(Left + _x, true);
				pt_current.X = nX - Left + ptOld.X;
				if (Location.X + pt_current.X < 0)
				{
					pt_current.X=0-Location.X;
				}
				if (pt_current.X + 2*MIN_X > Width)
				{
					pt_current.X=Width-2*MIN_X;
				}
				newLocation=new Point(Location.X+pt_current.X-ptOld.X,Location.Y);
				// EAN13 and JAN13 barcodes stay square: both sides take the new width. The top and
				// bottom middle handles below use the new height instead.
				if (labelUnit is SlpBarcodeUnit && ((((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeEAN13
					|| ((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeJAN13)))
				{
					newSize=new Size(Width+ptOld.X-pt_current.X,Width+ptOld.X-pt_current.X);
				}
				else
				{
					newSize=new Size(Width+ptOld.X-pt_current.X,Height);
				}
			}
			// (0,Height)
			else if (ptOld.X < MIN_X && Height - ptOld.Y < MIN_Y)
			{
				int nX = panelDesign.LabelFormat.ClipValue(Left + _x, true);
				pt_current.X = nX - Left + ptOld.X;
				int nY = panelDesign.LabelFormat.ClipValue(Bottom + _y, false);
				pt_current.Y = nY - Bottom + ptOld.Y;
				if (Location.X + pt_current.X < 0)
				{
					pt_current.X=0-Location.X;
				}
				if (pt_current.X + 2*MIN_X > Width)
				{
					pt_current.X=Width-2*MIN_X;
				}
				if (Location.Y + pt_current.Y > panelDesign.Height)
				{
					pt_current.Y =panelDesign.Height-Location.Y;
				}
				// In the bottom zones pt_current.Y is the new bottom edge in client coordinates,
				// so forcing it to at least 2*MIN_Y keeps the new height at 12 pixels or more.
				if ( pt_current.Y < 2*MIN_Y)
				{
					pt_current.Y = 2*MIN_Y;  
				}
				newLocation=new Point(Location.X+pt_current.X-ptOld.X,Location.Y);
				newSize=new Size(Width+ptOld.X-pt_current.X,Height-ptOld.Y+pt_current.Y);
			}
			else if (Math.Abs((int)Width/2 - ptOld.X) < MIN_X && ptOld.Y < MIN_Y)
			{
				int nY = panelDesign.LabelFormat.ClipValue(Top + _y, false);
				pt_current.Y = nY - Top + ptOld.Y;
				if (Location.Y + pt_current.Y < 0)
				{
					pt_current.Y =0-Location.Y;
				}
				if (pt_current.Y + 2*MIN_Y  > Height)
				{
					pt_current.Y=Height-2*MIN_Y;
				}
				newLocation=new Point(Location.X,Location.Y+pt_current.Y-ptOld.Y);
				if (labelUnit is SlpBarcodeUnit && ((((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeEAN13
					|| ((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeJAN13)))
				{
					newSize=new Size(Height+ptOld.Y-pt_current.Y,Height+ptOld.Y-pt_current.Y);
				}
				else
				{
					newSize=new Size(Width,Height+ptOld.Y-pt_current.Y);
				}
			}
			else if (Math.Abs((int)Width/2 - ptOld.X) < MIN_X && Height - ptOld.Y < MIN_Y)
			{
				int nY = panelDesign.LabelFormat.ClipValue(Bottom + _y, false);
				pt_current.Y = nY - Bottom + ptOld.Y;
				if (Location.Y + pt_current.Y > panelDesign.Height)
				{
					pt_current.Y =panelDesign.Height-Location.Y;
				}
				if (pt_current.Y < 2 * MIN_Y) 
				{
					pt_current.Y =  2 * MIN_Y;
				}
				newLocation=Location;
				if (labelUnit is SlpBarcodeUnit && ((((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeEAN13
					|| ((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeJAN13)))
				{
					newSize=new Size(Height-ptOld.Y+pt_current.Y,Height-ptOld.Y+pt_current.Y);
				}
				else
				{
					newSize=new Size(Width,Height-ptOld.Y+pt_current.Y);
				}
			}
			// (Width, 0)
			else if (Width - ptOld.X < MIN_X && ptOld.Y < MIN_Y)
			{
				int nX = panelDesign.LabelFormat.ClipValue(Right + _x, true);
				pt_current.X = nX - Right + ptOld.X;
				int nY = panelDesign.LabelFormat.ClipValue(Top + _y, false);
				pt_current.Y = nY - Top + ptOld.Y;
				if (Location.X + pt_current.X > panelDesign.Width)
				{
					pt_current.X=panelDesign.Width-Location.X;
				}
				// In the right-hand zones pt_current.X is the new right edge in client
				// coordinates, so the minimum width is enforced by keeping it at 2*MIN_X or more.
				if (pt_current.X < 2*MIN_X)
				{
					pt_current.X = 2*MIN_X;
				}
				if (Location.Y + pt_current.Y < 0)
				{
					pt_current.Y= 0-Location.Y;
				}
				if (pt_current.Y + 2*MIN_Y > Height)
				{
					pt_current.Y = Height-2*MIN_Y;
				}
				newLocation=new Point(Location.X,Location.Y+pt_current.Y-ptOld.Y);
				newSize=new Size(Width+pt_current.X-ptOld.X,Height+ptOld.Y-pt_current.Y);
			}
			else if (Width - ptOld.X < MIN_X && Math.Abs((int)Height/2 - ptOld.Y) < MIN_Y)
			{
				int nX = panelDesign.LabelFormat.ClipValue(Right + _x, true);
				pt_current.X = nX - Right + ptOld.X;
				if (Location.X + pt_current.X > panelDesign.Width)
				{
					pt_current.X=panelDesign.Width-Location.X;
				}
				if (pt_current.X < 2*MIN_X)
				{
					pt_current.X = 2*MIN_X;
				}
				newLocation=Location;
				if (labelUnit is SlpBarcodeUnit && ((((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeEAN13
					|| ((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeJAN13)))
				{
					newSize=new Size(Width+pt_current.X-ptOld.X,Width+pt_current.X-ptOld.X);
				}
				else
				{
					newSize=new Size(Width+pt_current.X-ptOld.X,Height);
				}
			}
			else if (Width - ptOld.X < MIN_X  && Height - ptOld.Y < MIN_Y)
			{
				int nX = panelDesign.LabelFormat.ClipValue(Right + _x, true);
				pt_current.X = nX - Right + ptOld.X;
				int nY = panelDesign.LabelFormat.ClipValue(Bottom + _y, false);
				pt_current.Y = nY - Bottom + ptOld.Y;
				if (Location.X + pt_current.X > panelDesign.Width)
				{
					pt_current.X=panelDesign.Width-Location.X;
				}
				if (pt_current.X < 2*MIN_X)
				{
					pt_current.X = 2*MIN_X;
				}
				if (Location.Y + pt_current.Y > panelDesign.Height)
				{
					pt_current.Y = panelDesign.Height-Location.Y;
				}
				if (pt_current.Y < 2*MIN_Y)
				{
					pt_current.Y = 2*MIN_Y;
				}
				newLocation=Location;
				newSize=new Size(Width+pt_current.X-ptOld.X,Height+pt_current.Y-ptOld.Y);
			}
			Pen pen = new Pen(Color.DarkRed, 1);
			pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;

			// Erases the previous preview before drawing the new one, and stores the new one so
			// the next call or the next drag can erase it.
			if (oldRect != Rectangle.Empty)
			{
				ControlPaint.DrawReversibleFrame(oldRect, Color.DarkRed, FrameStyle.Dashed);
			}
			Rectangle rect=new Rectangle( this.PointToScreen(new Point(newLocation.X - this.Location.X, newLocation.Y - this.Location.Y)), newSize);
			oldRect = rect;
			ControlPaint.DrawReversibleFrame(rect, Color.DarkRed, FrameStyle.Dashed);
		}

		/// <summary>
		/// Returning true for every key makes arrows, Enter and Tab reach OnKeyDown and OnKeyUp
		/// instead of being used for focus movement.
		/// </summary>
		protected override bool IsInputKey(Keys key_data)
		{
			return true;
		}

		/// <summary>
		/// Commits a left-button drag. A move is clipped and then clamped so the whole selection
		/// stays inside the panel. Example: selection (20,10) sized 50x30, panel 200x100, delta
		/// (-30,80): X becomes max(-20, min(130,-30)) = -20 and Y becomes min(60,80) = 60. Each
		/// committed command is run, pushed on the undo stack, and the redo stack is cleared
		/// because a new action replaces any undone ones.
		/// </summary>
		private void Shape_MouseUp(object sender, MouseEventArgs e)
		{
			int nDistanceX = e.X - ptOld.X;
			int nDistanceY = e.Y - ptOld.Y;
			
			if (e.Button != MouseButtons.Left)
				return;
			if (moveFlag)
			{
				Rectangle rect = panelDesign.GetSelectRectangle();
				Point pt = panelDesign.LabelFormat.ClipPoint(new Point(rect.X + nDistanceX, rect.Y + nDistanceY), panelDesign.ClientRectangle);
				nDistanceX = pt.X - rect.X;
				nDistanceY = pt.Y - rect.Y;
                nDistanceX = Math.Min((panelDesign.Width - (rect.X + rect.Width)), nDistanceX);
                nDistanceY = Math.Min((panelDesign.Height - (rect.Y + rect.Height)), nDistanceY);
				nDistanceX = Math.Max(0 - rect.X, nDistanceX);
				nDistanceY = Math.Max(0 - rect.Y, nDistanceY);
				Command moveShape = new CommandMoveShape(panelDesign, panelDesign.GetSelectIdList(), nDistanceX, nDistanceY);
				moveShape.Do();
				panelDesign.CommandUndoStack.Push(moveShape);
				panelDesign.CommandRedoStack.Clear();
			}
			if (changeSizeFlag)
			{
				// newSize is still Size.Empty when no resize frame was drawn since MouseDown, so
				// nothing is committed; the return leaves the flags set until the next MouseDown
				// resets them.
				if (newSize.Height == 0 && newSize.Width == 0)
				{
					return;
				}
				// A resize always applies to this shape alone, unlike a move, which takes the
				// panel's whole selection id list.
				ArrayList shapeIdList = new ArrayList();
				shapeIdList.Add(shapeId);
				Command changeSize = new CommandChangeSize(panelDesign, shapeIdList, newLocation, newSize);
				changeSize.Do();
				panelDesign.CommandUndoStack.Push(changeSize);
				panelDesign.CommandRedoStack.Clear();
				
				// Barcode shapes rebuild their child control so it matches the new size.
				if (labelUnit.GetSlpItemType(labelUnit.m_nUnitType) == (int)SlpUnitType.unitTypeBarcode)
				{
					UpdateShape();
				}
			}

			rotateFlag = false;
			changeSizeFlag = false;
			moveFlag = false;
		}

		/// <summary>
		/// While the left button is held in a drag mode this only redraws the preview frame.
		/// Otherwise it sets the cursor from the handle zone under the mouse, using the same zones
		/// as DrawChangeSizeRectangle; that cursor is what Shape_MouseDown later reads to choose
		/// move or resize.
		/// </summary>
		private void Shape_MouseMove(object sender, MouseEventArgs e)
		{
			if ((e.Button == MouseButtons.Left) && moveFlag)
			{
				DrawMoveRectangle(new Point(e.X, e.Y));
				return;
			}
			if (e.Button == MouseButtons.Left && changeSizeFlag)
			{
				DrawChangeSizeRectangle(new Point(e.X, e.Y));
				return;
			}
			if (labelUnit is SlpBarcodeUnit)
			{
				RefreshBarcodeCursor(e);
			}
			else if(labelUnit.IsHorizLine || labelUnit.IsVertLine)
			{
				Cursor = Cursors.SizeAll;
			}
			else if (!labelUnit.IsResizable())
			{
				Cursor = Cursors.SizeAll;
			}
			else if (Math.Abs(e.X) < MIN_X && Math.Abs(e.Y) < MIN_Y)
			{
				Cursor = Cursors.SizeNWSE;
			}
			else if (Math.Abs(e.X) < MIN_X && Math.Abs((int)Height/2 - e.Y) < MIN_Y)
			{
                Cursor = Cursors.SizeWE;
			}
			else if (Math.Abs(e.X) < MIN_X && Math.Abs(Height - e.Y) < MIN_Y)
			{
				Cursor = Cursors.SizeNESW;
			}
			else if (Math.Abs((int)Width/2 - e.X) < MIN_X && Math.Abs(e.Y) < MIN_Y)
			{
				Cursor = Cursors.SizeNS;
			}
			else if (Math.Abs((int)Width/2 - e.X) < MIN_X && Math.Abs(Height - e.Y) < MIN_Y)
			{
				Cursor = Cursors.SizeNS;
			}
			else if (Math.Abs(Width - e.X) < MIN_X && Math.Abs(e.Y) < MIN_Y)
			{
				 Cursor = Cursors.SizeNESW;
			}
			else if (Math.Abs(Width - e.X) < MIN_X && Math.Abs((int)Height/2 - e.Y) < MIN_Y)
			{
				Cursor = Cursors.SizeWE;
			}
			else if (Math.Abs(Width - e.X) < MIN_X && Math.Abs(Height - e.Y) < MIN_Y)
			{
				Cursor = Cursors.SizeNWSE;
			}
			else
			{
				Cursor = Cursors.SizeAll;
			}
		}

		/// <summary>
		/// Ctrl alone (an exact match, so Ctrl+Shift does not count) toggles this shape in the
		/// selection. Otherwise other shapes are cleared only when this one was not yet selected,
		/// so pressing an already selected shape keeps the group selected and a drag moves the
		/// whole group.
		/// </summary>
		void RefreshSelectFlag()
		{
			if (ModifierKeys == Keys.Control)
			{
				SelectFlag = ! SelectFlag;
			}
			else
			{
				if (! SelectFlag)
				{
					panelDesign.DeSelectAll();
				}
				SelectFlag = true;
			}
			Invalidate();
			panelDesign.Invalidate();
		}

		private void Shape_MouseDown(object sender, MouseEventArgs e)
		{
			// Stored in panel coordinates because GetShapes compares it with other shapes'
			// Locations when the context menu opens.
			currentLocation = new Point(Location.X + e.X, Location.Y + e.Y);
			panelDesign.RefreshStatusBar(this);	
			nSelectShape=shapeId;
			// A right click, or any click while the panel cannot be edited, only changes the
			// selection; no drag mode is armed.
			if (e.Button == MouseButtons.Right || ! panelDesign.m_bCanUpdate)
			{
				RefreshSelectFlag();
				return;
			}
			if (e.Button != MouseButtons.Left)
				return;

			moveFlag = false;
			changeSizeFlag = false;
			rotateFlag = false;
			ptOld.X = e.X;
			ptOld.Y = e.Y;
            // Clearing oldRect and newSize stops a frame or size from an earlier drag from being
            // erased or committed by this one.
            oldRect = Rectangle.Empty;
			newSize = Size.Empty;
			RefreshSelectFlag();

			// The mode comes from the cursor the last MouseMove set: SizeAll starts a move, No
			// sets the rotate flag, and a resize cursor starts a resize only if the unit or
			// barcode axis allows it.
			if (Cursor == Cursors.SizeAll)
			{
				moveFlag = true;
			}
			else if(Cursor == Cursors.No)
			{
				rotateFlag = true;
			}
			else if (labelUnit.IsResizable() || IsBarcodeResizable())
			{
				changeSizeFlag = true;
			}
		}

		/// <summary>
		/// Decides by the current cursor: EAN13 and JAN13 accept both the vertical and horizontal
		/// resize cursors; other barcodes accept only the one matching their orientation, SizeNS
		/// for normal and 180, SizeWE for 90 and 270.
		/// </summary>
		bool IsBarcodeResizable()
		{
			if (labelUnit is SlpBarcodeUnit)
			{
				if (((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeEAN13
					|| ((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeJAN13)
				{
					if (Cursor == Cursors.SizeNS || Cursor == Cursors.SizeWE)
					{
						return true;
					}
				}
				else
				{
					switch (labelUnit.m_nOrientation)
					{
						case Orientation.OrientNormal :
						case Orientation.Orient180 :
							if (Cursor == Cursors.SizeNS)
								return true;
							break;
						case Orientation.Orient90 :
						case Orientation.Orient270 :
							if (Cursor == Cursors.SizeWE)
								return true;
							break;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Starts from SizeAll, so anywhere except an allowed middle handle means move. Example: a
		/// barcode at orientation 90 gets SizeWE only within MIN_X of the left or right edge and
		/// within MIN_Y of the vertical middle.
		/// </summary>
		void RefreshBarcodeCursor(MouseEventArgs e)
		{
			if (!(labelUnit is SlpBarcodeUnit))
				return;
			Cursor cursor = Cursors.SizeAll;

			if (((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeEAN13
				|| ((SlpBarcodeUnit)labelUnit).m_BarcodeType == SlpBarcodeUnit.BarcodeType.BarcodeTypeJAN13)
			{
				if (Math.Abs((int)Width/2 - e.X) < MIN_X && Math.Abs(e.Y) < MIN_Y
					|| Math.Abs((int)Width/2 - e.X) < MIN_X && Math.Abs((int)Height - e.Y) < MIN_Y)
				{
					cursor = Cursors.SizeNS;
				}
				else if (Math.Abs((int)e.X) < MIN_X && Math.Abs((int)Height/2 - e.Y) < MIN_Y
					|| Math.Abs((int)Width - e.X) < MIN_X && Math.Abs((int)Height/2 - e.Y) < MIN_Y)
				{
					cursor = Cursors.SizeWE;
				}
			}
			else
			{
				switch (labelUnit.m_nOrientation)
				{
					case Orientation.OrientNormal :
					case Orientation.Orient180 :
						if (Math.Abs((int)Width/2 - e.X) < MIN_X && Math.Abs(e.Y) < MIN_Y
							|| Math.Abs((int)Width/2 - e.X) < MIN_X && Math.Abs((int)Height - e.Y) < MIN_Y)
						{
							cursor = Cursors.SizeNS;
						}
						break;
					case Orientation.Orient90 :
					case Orientation.Orient270 :
						if (Math.Abs((int)e.X) < MIN_X && Math.Abs((int)Height/2 - e.Y) < MIN_Y
							|| Math.Abs((int)Width - e.X) < MIN_X && Math.Abs((int)Height/2 - e.Y) < MIN_Y)
						{
							cursor = Cursors.SizeWE;
						}
						break;
				}
			}
			Cursor = cursor;
		}

		/// <summary>
		/// base.OnPaint raises the Paint event first, so Shape_Paint refreshes a barcode's child
		/// before DisplaySelf draws. A selected shape takes focus so the arrow and shortcut keys
		/// reach it.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			DisplaySelf(e.Graphics);
			if (SelectFlag)
			{
				Focus();
			}
		}

		/// <summary>
		/// Makes this the only selected shape before copying so the panel copies exactly it;
		/// submenu entries built in RefreshContextMenu call this on the overlapping shape they
		/// name.
		/// </summary>
		private void menuCopy_Click(object sender, System.EventArgs e)
		{
			foreach (Shape _shape in panelDesign.ShapeList)
			{
				_shape.SelectFlag = false;
			}
			SelectFlag = true;
			this.BringToFront();
			panelDesign.CopyShape();
			panelDesign.Invalidate();
		}

		private void menuBringFront_Click(object sender, System.EventArgs e)
		{
			this.BringToFront();
		}

		private void menuSendBack_Click(object sender, System.EventArgs e)
		{
			this.SendToBack();
		}

		private void menuCut_Click(object sender, System.EventArgs e)
		{
			foreach (Shape _shape in panelDesign.ShapeList)
			{
				_shape.SelectFlag = false;
			}
			SelectFlag = true;
			panelDesign.CutShape();
			panelDesign.Invalidate();
		}

		private void menuEdit_Click(object sender, System.EventArgs e)
		{
			panelDesign.SetShapeProperty(this);
		}

		/// <summary>
		/// The menu is rebuilt before this shape becomes the sole selection; the shape list it
		/// builds comes from currentLocation, not from the selection.
		/// </summary>
		private void menuShape_Popup(object sender, System.EventArgs e)
		{
			RefreshContextMenu();

			foreach (Shape _shape in panelDesign.ShapeList)
			{
				_shape.SelectFlag = false;
			}
			SelectFlag = true;
			Invalidate();
		}

		private void menuDelete_Click(object sender, System.EventArgs e)
		{
			foreach (Shape _shape in panelDesign.ShapeList)
			{
				_shape.SelectFlag = false;
			}
			SelectFlag = true;
			panelDesign.DeleteShape();
			panelDesign.Invalidate();
		}

		/// <summary>
		/// Clears the old submenus and sets which items are enabled. With fewer than two shapes
		/// under the click the top-level items act directly on this shape. With two or more, Copy,
		/// Cut, Delete, Disable Field and Edit each get one sub-entry per overlapping shape,
		/// labelled with its draw string and wired to that shape's handler, so the top-level item
		/// opens a submenu instead. Edit entries are added even when the panel cannot be edited.
		/// </summary>
		void RefreshContextMenu()
		{
			menuCopy.MenuItems.Clear();
			menuCut.MenuItems.Clear();
            menuDelete.MenuItems.Clear();
			menuEdit.MenuItems.Clear();
			menuDisableField.MenuItems.Clear();
			DisableUpdateMenu();

			ArrayList shapes = GetShapes();
			if (shapes != null && shapes.Count < 2)
				return;

			foreach (Shape _shape in shapes)
			{
				string sDrawString = _shape.LabelUnit.GetDrawString();

				if (panelDesign.m_bCanUpdate)
                {
					MenuItemEx menuCopyItem			=new MenuItemEx(sDrawString, new EventHandler(_shape.menuCopy_Click));
					MenuItemEx menuCutItem			=new MenuItemEx(sDrawString, new EventHandler(_shape.menuCut_Click));
					MenuItemEx menuDeleteItem		=new MenuItemEx(sDrawString, new EventHandler(_shape.menuDelete_Click));
					MenuItemEx menuDisableFieldItem =new MenuItemEx(sDrawString, new EventHandler(_shape.menuDisableField_Click));
					menuCopy.MenuItems.Add(menuCopyItem);
					menuCut.MenuItems.Add(menuCutItem);
					menuDelete.MenuItems.Add(menuDeleteItem );
					menuDisableField.MenuItems.Add(menuDisableFieldItem );
                }

				MenuItemEx menuEditItem			=new MenuItemEx(sDrawString, new EventHandler(_shape.menuEdit_Click));
				menuEdit.MenuItems.Add(menuEditItem);
			}
		}

		/// <summary>
		/// Collects, in ShapeList order, each visible shape whose bounds contain the last
		/// mouse-down point, edges included: a shape at (10,10) sized 20x20 matches X and Y from 10
		/// to 30.
		/// </summary>
		ArrayList GetShapes()
		{
			ArrayList list = new ArrayList();
			foreach (Shape _shape in panelDesign.ShapeList)
			{
				if (_shape.Visible)
				{
					if (currentLocation.X >= _shape.Location.X)
						if (currentLocation.X <= _shape.Location.X + _shape.Width)
							if (currentLocation.Y >= _shape.Location.Y)
								if (currentLocation.Y <= _shape.Location.Y + _shape.Height)
									list.Add(_shape);
				}
			}
			return list;
		}

		/// <summary>
		/// Places the control at the unit rectangle converted by LabPToLP. Horizontal and vertical
		/// lines get the line width added to their thin side so the stroke fits in the control.
		/// Does nothing while no unit is attached.
		/// </summary>
		public void SetShapeSize()
		{
			if (labelUnit != null)
			{
				Rectangle _rect = panelDesign.LabelFormat.LabPToLP(labelUnit.m_Rect);

				// Set the Location
				Location = _rect.Location;

				// Set the Size
				if (labelUnit.IsHorizLine)
					Size = new Size(_rect.Width, _rect.Height + labelUnit.GetLineWidth());
                else if (labelUnit.IsVertLine)
					Size = new Size(_rect.Width + labelUnit.GetLineWidth(), _rect.Height);
                else
				    Size = _rect.Size;
			}
		}

		/// <summary>
		/// Only Copy, Cut, Delete, Disable Field and Paste follow m_bCanUpdate; Edit, Bring To
		/// Front and Send To Back stay enabled.
		/// </summary>
		void DisableUpdateMenu()
		{
			if (panelDesign.m_bCanUpdate)
            {
                menuCopy.Enabled = true;
                menuCut.Enabled = true;
                menuDelete.Enabled = true;
                menuDisableField.Enabled = true;
                menuPaste.Enabled = true;
            }
            else
            {
                menuCopy.Enabled = false;
                menuCut.Enabled = false;
                menuDelete.Enabled = false;
                menuDisableField.Enabled = false;
                menuPaste.Enabled = false;
            }
		}

		private void menuDisableField_Click(object sender, System.EventArgs e)
		{
			panelDesign.DisableField(this);
		}

		private void menuPaste_Click(object sender, System.EventArgs e)
		{
			panelDesign.PasteShape();
		}

		private void Shape_DoubleClick(object sender, System.EventArgs e)
		{
			// Cleared so the MouseUp that follows the double click does not commit a move.
			moveFlag            = false;
            panelDesign.SetShapeProperty(this);

            // After the property editor may have changed the barcode, its child control is
            // rebuilt.
            if (labelUnit.GetSlpItemType(labelUnit.m_nUnitType) == (int)SlpUnitType.unitTypeBarcode)
            {
                UpdateShape();
            }
		}

		/// <summary>
		/// Key events from the child barcode control are routed into this shape's own key handling.
		/// </summary>
		private void BarCtrl_KeyDown(object sender, KeyEventArgs e)
		{
			OnKeyDown(e);
		}

		private void BarCtrl_KeyUp(object sender, KeyEventArgs e)
		{
			OnKeyUp(e);
		}
		
		/// <summary>
		/// Tab hands focus to the next shape, or the previous one with Shift, through DoTabKey.
		/// Otherwise, with Shift held, barcode units are resized along their bar axis when the key
		/// is released: Up and Down for orientations normal and 180, Left and Right for 90 and 270.
		/// Other selected shapes are only re-placed and rechecked.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp (e);
			if(e.KeyCode == Keys.Tab)
			{
				panelDesign.DoTabKey(this, (e.Modifiers & Keys.Shift) >0);
				return;
			}

			Rectangle rectMin = panelDesign.GetMinRectangle();
			Rectangle rectSelect = panelDesign.GetSelectRectangle();
			// Shrink limit scaled by the vertical zoom for both axes: at m_nZoomY 100 it is 40
			// pixels, so Shift+Down stops once rectMin.Height is 40 or less.
			int nMinHeight = 40;
			foreach (Shape shape in panelDesign.ShapeList)
			{
				if (shape.SelectFlag && e.Shift)
				{
					if (shape.LabelUnit is SlpBarcodeUnit)
					{
						switch (shape.LabelUnit.m_nOrientation)
						{
							case Orientation.OrientNormal :
							case Orientation.Orient180 :
								if (e.KeyCode == Keys.Up && rectMin.Height > MIN_Y)
								{
									shape.LabelUnit.m_Rect.Size	=new Size(shape.LabelUnit.m_Rect.Size.Width, shape.LabelUnit.m_Rect.Size.Height + 1);
								}
								if (e.KeyCode == Keys.Down  && rectSelect.Bottom < panelDesign.Height && rectMin.Height > nMinHeight*(panelDesign.LabelFormat.m_Grid.m_nZoomY / 100f))
								{
									shape.LabelUnit.m_Rect.Size	=new Size(shape.LabelUnit.m_Rect.Size.Width, shape.LabelUnit.m_Rect.Size.Height - 1);
								}
								break;
							case Orientation.Orient90 :
							case Orientation.Orient270 :
								if (e.KeyCode == Keys.Left && rectMin.Width > nMinHeight*(panelDesign.LabelFormat.m_Grid.m_nZoomY / 100f))
								{
									shape.LabelUnit.m_Rect.Size	=new Size(shape.LabelUnit.m_Rect.Size.Width - 1, shape.LabelUnit.m_Rect.Size.Height);
								}
								if (e.KeyCode == Keys.Right && rectSelect.Right < panelDesign.Width)
								{
									shape.LabelUnit.m_Rect.Size	=new Size(shape.LabelUnit.m_Rect.Size.Width + 1, shape.LabelUnit.m_Rect.Size.Height);
								}
								break;
						}

					}
				
					shape.SetShapeSize();
                    shape.Invalidate();
					shape.LabelUnit.CheckRect(new Size(panelDesign.LabelFormat.m_Header.m_nWidth,panelDesign.LabelFormat.m_Header.m_nHeight));
					shape.LabelUnit.ResetRect();
				}
			}

			// Set on every key release except Tab, whether or not any rectangle changed.
			panelDesign.m_bIsModified=true;
		}

        /// <summary>
        /// The child barcode control covers part of the shape, so its events are forwarded with
        /// this shape as sender after taking focus, keeping keyboard input on the shape.
        /// </summary>
        private void BarCtrl_DoubleClick(object sender, EventArgs e)
        {
            Focus();
            Shape_DoubleClick(this, e);
        }

        private void BarCtrl_MouseUp(object sender, MouseEventArgs e)
        {
            Focus();
            Shape_MouseUp(this, e);
        }

        private void BarCtrl_MouseMove(object sender, MouseEventArgs e)
        {
            Focus();
            Shape_MouseMove(this, e);
        }

        private void BarCtrl_MouseDown(object sender, MouseEventArgs e)
        {
            Focus();
            Shape_MouseDown(this, e);
        }

        private void RefreshShapeChildItems(Shape shape)
        {
            foreach (Control cls in shape.Controls)
            {
                cls.Invalidate();
            }
        }

        /// <summary>
        /// For barcodes, each paint recomputes the unit rectangle and repaints the children. The
        /// forwarding handlers are removed and then added again, so each handler stays attached
        /// exactly once however often Paint runs; removing a new delegate with the same target and
        /// method removes the attached one.
        /// </summary>
        private void Shape_Paint(object sender, PaintEventArgs e)
        {
            if (labelUnit.GetSlpItemType(labelUnit.m_nUnitType) == (int)SlpUnitType.unitTypeBarcode)
            {
                labelUnit.RefreshRect();
                DelBarcodeEvent();
                RefreshShapeChildItems(this);
                SetBarcodeEvent();
            }
        }

		/// <summary>
		/// Barcode shapes create or update their child control once the control is loaded.
		/// </summary>
		private void Shape_Load(object sender, System.EventArgs e)
		{
            if (labelUnit.GetSlpItemType(labelUnit.m_nUnitType) == (int)SlpUnitType.unitTypeBarcode)
            {
                UpdateShape();
            }
		}

        /// <summary>
        /// Copies the current unit settings into the barcode unit, then updates every existing
        /// SlpBarCodeCtrl child, or creates one if the shape has no children yet. Event forwarding
        /// is attached later, in Shape_Paint.
        /// </summary>
        private void UpdateShape()
        {
            UpdateBarcodeProperties((SlpBarcodeUnit)labelUnit);

            if (Controls.Count > 0)
            {
                foreach (Control ctrl in Controls)
                {
                    if (ctrl is SlpBarCodeCtrl)
                    {
                        ((SlpBarCodeCtrl)ctrl).UpdateBarcode((SlpBarcodeUnit)labelUnit);
                    }
                }
            }
            else
            {
                Controls.Add(CreateBarCode((SlpBarcodeUnit)labelUnit));
            }
        }

        private void DelBarcodeEvent()
        {
            foreach (Control ctrl in Controls)
            {
                if (ctrl is SlpBarCodeCtrl)
                {
                    ((SlpBarCodeCtrl)ctrl).mouseDown -= new SlpBarCodeCtrl.MouseDownEventHandler(BarCtrl_MouseDown);
                    ((SlpBarCodeCtrl)ctrl).mouseMove -= new SlpBarCodeCtrl.MouseDownEventHandler(BarCtrl_MouseMove);
                    ((SlpBarCodeCtrl)ctrl).mouseUp -= new SlpBarCodeCtrl.MouseDownEventHandler(BarCtrl_MouseUp);
                    ((SlpBarCodeCtrl)ctrl).doubleClick -= new SlpBarCodeCtrl.DoubleClickEventHandler(BarCtrl_DoubleClick);
                    ((SlpBarCodeCtrl)ctrl).keyDown -= new SlpBarCodeCtrl.KeyDownEventHandler(BarCtrl_KeyDown);
                    ((SlpBarCodeCtrl)ctrl).keyUp -= new SlpBarCodeCtrl.KeyUpEventHandler(BarCtrl_KeyUp);
                }
            }
        }

        private void SetBarcodeEvent()
        {
            try
            {
                foreach (Control ctrl in Controls)
                {
                    if (ctrl is SlpBarCodeCtrl)
                    {
                        ((SlpBarCodeCtrl)ctrl).mouseDown += new SlpBarCodeCtrl.MouseDownEventHandler(BarCtrl_MouseDown);
                        ((SlpBarCodeCtrl)ctrl).mouseMove += new SlpBarCodeCtrl.MouseDownEventHandler(BarCtrl_MouseMove);
                        ((SlpBarCodeCtrl)ctrl).mouseUp += new SlpBarCodeCtrl.MouseDownEventHandler(BarCtrl_MouseUp);
                        ((SlpBarCodeCtrl)ctrl).doubleClick += new SlpBarCodeCtrl.DoubleClickEventHandler(BarCtrl_DoubleClick);
                        ((SlpBarCodeCtrl)ctrl).keyDown += new SlpBarCodeCtrl.KeyDownEventHandler(BarCtrl_KeyDown);
                        ((SlpBarCodeCtrl)ctrl).keyUp += new SlpBarCodeCtrl.KeyUpEventHandler(BarCtrl_KeyUp);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reads from labelUnit and writes into barcodeUnit; the callers here pass the same unit.
        /// The unit type is copied only when it is a defined BarcodeType. Bar size is the unit
        /// rectangle times the zoom, truncated: a height of 33 at m_nZoomY 150 gives 49.5, stored
        /// as 49.
        /// </summary>
        public void UpdateBarcodeProperties(SlpBarcodeUnit barcodeUnit)
        {
            if (Enum.IsDefined(typeof(SlpBarcodeUnit.BarcodeType), labelUnit.m_nUnitType))
            {
                barcodeUnit.m_BarcodeType = (SlpBarcodeUnit.BarcodeType)labelUnit.m_nUnitType;
            }
            barcodeUnit.m_nRotate = labelUnit.m_UnitData.GetNumericValue((int)SlpDataType.dataItemBarcodeAngle);
            barcodeUnit.m_fBarHeight= (int)(LabelUnit.m_Rect.Size.Height * (panelDesign.LabelFormat.m_Grid.m_nZoomY / 100f));
			barcodeUnit.m_fBarWidth = (int)(LabelUnit.m_Rect.Size.Width * (panelDesign.LabelFormat.m_Grid.m_nZoomX / 100f));
            barcodeUnit.m_nZoomX = panelDesign.LabelFormat.m_Grid.m_nZoomX / 100.0f;
            barcodeUnit.m_nZoomY = panelDesign.LabelFormat.m_Grid.m_nZoomY / 100.0f;
        }

        /// <summary>
        ///  To Show barcode ctrl.
        /// </summary>
        public BarCodeControl CreateBarCode(SlpBarcodeUnit barcodeUnit)
        {
            // The minimum size is set from the setup's unit type before the control is built from
            // the unit; the SlpBarCodeCtrl is returned as a BarCodeControl and added by
            // UpdateShape.
            barcodeUnit.SetMinSize(panelDesign.SetupLabel.GetUnitType(labelUnit.m_nUnitType));
            SlpBarCodeCtrl barCtrl = new SlpBarCodeCtrl();
            barCtrl.UpdateBarcode(barcodeUnit);
            return barCtrl;
        }

        #endregion Private_Method
    }
}
