/*
 * Provides the editing surface for one label layout: a panel whose child Shape controls each wrap
 * an SlpLabelUnit from the label format's unit list. A left-button drag either builds a new shape
 * through the current factory or rubber-band selects shapes, and a right click deselects. Edits
 * such as paste, delete, show and disable are wrapped in Command objects that are run, pushed on
 * the undo stack, and clear the redo stack. The clipboard and status bar belong to the owning
 * EditLabel's ConfigManager MDI parent, and painting also syncs any EditLabelUnitList window
 * showing the same format. LabelFormat, SetupLabel and an EditLabel owner must be set before
 * DesignLayout, InitPanelDesign or painting are used.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.Menus;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Utils;
using Teltavik.Slp.AppLogic;

namespace Teltavik.Slp.SlpAdvanceTools
{
	/// <summary>
	/// PanelDesign の概要の説明です。
	/// </summary>
	public class PanelDesign : System.Windows.Forms.Panel
	{
		/// <summary>
		/// Cast to EditLabel by many methods, so it must hold an EditLabel before clipboard, status
		/// bar, list refresh or property calls run.
		/// </summary>
		public Form m_Owner;
		/// <summary>
		/// A drag must exceed these pixel counts on both axes before SelectArea treats it as an
		/// area rather than a click.
		/// </summary>
		private const int MIN_AREA_X = 5;
		private const int MIN_AREA_Y = 5;
		public Shape m_BarCodeShape = null;
		private SlpLabelFormat labelFormat;
		private SlpSetupLabel setupLabel;
		public SlpClient m_SlpClient;
		public bool m_bIsModified = false;
		/// <summary>
		/// When false, any mouse press only deselects everything and no drag starts.
		/// </summary>
		public bool m_bCanUpdate = true;
		/// <summary>
		/// Filled by SetSizeData with the format's origin scaled by the zoom percentages.
		/// </summary>
		public Point m_LabelOrigin = new Point(0, 0); // m_LabelOrigin を公開

		private Layout designLayout;
		private int layoutWidth;
		private int layoutHeight;
		private bool viewRulerFlag = true;
		private bool viewBorderLineFlag = true;
		/// <summary>
		/// Set by a left press and cleared on release; it gates the drag preview in MouseMove and
		/// shape creation in MouseUp.
		/// </summary>
		private bool startFlag = false;
		/// <summary>
		/// Its order drives Tab navigation, the status bar index and the sequence number shown in
		/// the unit dialog.
		/// </summary>
		private ArrayList shapeList = new ArrayList();
		private BaseFactory currentFactoryShape = null;
		/// <summary>
		/// Holds -1 on both axes from mouse down until the first drag move, which MouseUp uses to
		/// ignore presses without movement.
		/// </summary>
		private Point ptMouseOriginal;
		private Point ptMouseLast;
		/// <summary>
		/// Every new edit pushes its command here and clears the redo stack, so redo only replays
		/// commands just undone.
		/// </summary>
		private Stack commandUndoStack = new Stack();
		private Stack commandRedoStack = new Stack();

		/// <summary>
		/// Cached by GetSelectRectangle; it keeps its previous value when no shape is selected.
		/// </summary>
		private Rectangle selectRectangle;
		/// <summary>
		/// These four rectangles are in display pixels at the current zoom and are rebuilt by
		/// SetSizeData.
		/// </summary>
		private Rectangle m_BkgRect = new Rectangle(0, 0, 0, 0);        // 背景エリア
		private Rectangle m_BmpRect = new Rectangle(0, 0, 0, 0);        // 背景画像領域
		private Rectangle m_LabRect1 = new Rectangle(0, 0, 0, 0);       // ラベル枠１領域
		private Rectangle m_LabRect2 = new Rectangle(0, 0, 0, 0);       // ラベル枠２領域

		private Rectangle m_InvalidRect = new Rectangle(0, 0, 0, 0);
		public Rectangle m_oldRect = Rectangle.Empty;

		private System.ComponentModel.Container componentSet = null;

		private System.Windows.Forms.ContextMenu menuShort;
		private MenuItemEx menuPaste;
		private MenuItemEx menuEdit;
		private MenuItemEx menuCopy;

		public event MouseMoveHandle MouseMoveEvent;

		#region Public Properties

		public SlpLabelFormat LabelFormat
		{
			get { return labelFormat; } // get
			set { labelFormat = value; } // set
		}

		public SlpSetupLabel SetupLabel
		{
			get { return setupLabel; } // get
			set { setupLabel = value; } // set
		}


		public Layout DesignLayout
		{
			get { return designLayout; } // get

			set
			{
				// A null layout is ignored and leaves the panel size and factory unchanged.
				if (value == null)
					return;

				designLayout = value;
				// Assigning a layout resets the tool to the pointer factory.
				currentFactoryShape = new FactoryNull(this);
				// Reads labelFormat, so LabelFormat must be set first; e.g. a width of 400 at zoom
				// 150 gives a 600-pixel-wide panel.
				layoutWidth = ScaleVal(labelFormat.m_Header.m_nWidth, labelFormat.m_Grid.m_nZoomX);
				layoutHeight = ScaleVal(labelFormat.m_Header.m_nHeight, labelFormat.m_Grid.m_nZoomY);
				this.Width = Convert.ToInt32(layoutWidth);
				this.Height = Convert.ToInt32(layoutHeight);
			} // set
		}

		public ArrayList ShapeList
		{
			get { return shapeList; }
		}

		public bool ViewBorderLineFlag
		{
			get { return viewBorderLineFlag; } // get

			set
			{
				viewBorderLineFlag = value;
				// Each shape is invalidated because the border setting affects how shapes repaint,
				// not the panel itself.
				foreach (Shape shape in shapeList)
				{
					shape.Invalidate();
				}
			} // set
		}

		public bool ViewRulerFlag
		{
			get { return viewRulerFlag; } // get

			set
			{
				viewRulerFlag = value;
				this.Invalidate();
			} // set
		}

		public BaseFactory CurrentFactoryShape
		{
			get { return currentFactoryShape; } // get
			set { currentFactoryShape = value; } // set
		}

		public Point MouseOriginal
		{
			get { return ptMouseOriginal; } // get
		}

		public Point MouseLast
		{
			get { return ptMouseLast; } // get
		}

		public Stack CommandUndoStack
		{
			get { return commandUndoStack; } // get
		}

		public Stack CommandRedoStack
		{
			get { return commandRedoStack; } // get
		}

		#endregion //Public Properties

		#region Public Method

		public PanelDesign()
		{
			InitializeComponent();

			// Menu and child control texts are replaced from the resource tables after the
			// designer texts are set.
			ResourceManage.ChangeMenuText(menuShort.MenuItems);
			ResourceManage.ChangeControlText(this.Controls);

			// Double-buffered user painting keeps the grid, frames and background image drawn only
			// by OnPaint.
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);

			this.SetMenuIcon();
		}

		// セーブ関数はここに追加
		public bool Save(string save_file)
		{
			// SerialList is rebuilt from the child controls in their current order, including
			// hidden and invalid shapes, and the layout is marked unmodified before writing.
			designLayout.SerialList.Clear();
			designLayout.FileName = save_file;
			designLayout.ModifyFlag = false;

			foreach (Shape shape in this.Controls)
			{
				SlpLabelUnit src = shape.LabelUnit;
				designLayout.SerialList.Add(src);
			}

			// ファイルの保存（ファイル名は designLayout 内）
			IFormatter formatter = new BinaryFormatter();
			// FileMode.Create overwrites an existing file; I/O or serialization errors propagate,
			// so the method returns true only when writing finished.
			using (Stream stream = new FileStream(save_file, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				formatter.Serialize(stream, designLayout);
			}

			return true;
		}

		public ArrayList GetSelectIdList()
		{
			// IDs are collected in shapeList order; with nothing selected the list is empty.
			ArrayList list = new ArrayList();

			foreach (Shape shape in shapeList)
			{
				if (shape.SelectFlag)
				{
					int nId = shape.ShapeId;
					list.Add(nId);
				}
			}
			return list;
		}

		public void Undo()
		{
			if (commandUndoStack.Count == 0)
				return;
			// A popped null entry is discarded without moving anything to the redo stack.
			Command command = (Command)commandUndoStack.Pop();
			if (command != null)
			{
				command.Undo();
				commandRedoStack.Push(command);
			}

			// The unit list window is always rebuilt afterwards, since undo can add or remove
			// shapes.
			RefreshViewUnitList(true);
		}

		public void Redo()
		{
			if (commandRedoStack.Count == 0)
				return;
			Command command = (Command)commandRedoStack.Pop();
			if (command != null)
			{
				command.Do();
				commandUndoStack.Push(command);
			}

			RefreshViewUnitList(true);
		}

		public void ReArrangeSize(SlpGrid grid)
		{
			// The panel is sized from the passed grid's zoom, while SetSizeData below reads
			// labelFormat.m_Grid, so callers pass that same grid.
			layoutWidth = ScaleVal(labelFormat.m_Header.m_nWidth, grid.m_nZoomX);
			layoutHeight = ScaleVal(labelFormat.m_Header.m_nHeight, grid.m_nZoomY);
			this.Width = Convert.ToInt32(layoutWidth);
			this.Height = Convert.ToInt32(layoutHeight);

			foreach (Shape shape in shapeList)
			{
				// Each unit is first fitted to the unscaled label size, then its display rectangle
				// is rebuilt and the shape resized to it.
				shape.LabelUnit.CheckRect(new Size(labelFormat.m_Header.m_nWidth, labelFormat.m_Header.m_nHeight));
				shape.LabelUnit.ResetRect();
				shape.SetShapeSize();
				shape.Invalidate();
			}

			SetSizeData();
			this.Invalidate();
		}

		public void DeleteSelectObject()
		{
			// The command captures the current selection IDs, so anything selected when this runs
			// is deleted.
			Command command = new CommandDeleteShape(this, GetSelectIdList());
			command.Do();
			commandUndoStack.Push(command);
			commandRedoStack.Clear();
		}

		public void DoTabKey(Shape selShape, bool bIsShiftPressed)
		{
			// With fewer than two children there is nothing to move to.
			if (this.Controls.Count < 2)
				return;

			// tabIndex 順のリスト生成
			int nIndex = this.ShapeList.IndexOf(selShape);

			// 全て未選択に変更
			foreach (Shape shape in this.Controls)
			{
				// The start index ends up at the last selected shape in control order, overriding
				// selShape's index when any shape is selected.
				if (shape.SelectFlag)
				{
					shape.SelectFlag = false;
					shape.Invalidate();

					nIndex = ShapeList.IndexOf(shape);
				}
			}

			bool bFound = false;
			int nTryCount = 0;
			while (!bFound)
			{
				// 次のコントロールを取得
				if (bIsShiftPressed)
				{
					// Backward stepping wraps from the first shape to the last, forward from the
					// last to the first; e.g. with 3 shapes, index 2 moves forward to 0.
					if (nIndex > 0)
						--nIndex;
					else
						nIndex = ShapeList.Count - 1;
				}
				else
				{
					if (nIndex < ShapeList.Count - 1)
						++nIndex;
					else
						nIndex = 0;
				}

				Shape nextShape = (Shape)ShapeList[nIndex];
				// Shapes that are invalid or have print ID 0 are skipped.
				if (nextShape.LabelUnit.m_bIsValid
					&& nextShape.LabelUnit.m_nPrintId != 0)
				{
					nextShape.SelectFlag = true;
					nextShape.Focus();
					nextShape.Invalidate();

					// 一覧との連動
					RefreshViewUnitList(false);

					bFound = true;
				}
				else
				{
					// The counter stops the search once it has gone past the list length without
					// finding a shape that can take focus.
					if (nTryCount > ShapeList.Count)
						return;
				}
				nTryCount++;
			}
		}

		// Copy, Cut, Delete, Paste 関数はここに追加
		private ArrayList GetClipBoardList()
		{
			ArrayList list = new ArrayList();
			EditLabel editlabel = (EditLabel)m_Owner;
			// With a ConfigManager parent the shared list is returned itself, so clipboard
			// contents are shared by every label window under it; otherwise a fresh empty list is
			// returned and anything copied into it is lost.
			if (editlabel.MdiParent != null && editlabel.MdiParent is ConfigManager)
			{
				list = ((ConfigManager)editlabel.MdiParent).clipBoardList;
			}
			return list;
		}

		public bool CheckValidPrintID(SlpPrintID printID, SlpItemType itemType)
		{
			// Only text items whose print ID means product name or store name are checked; every
			// other combination is accepted.
			bool isValid = true;

			SlpPrintIdMeaning nSpec = printID.m_nSpecialMeaning;
			switch (nSpec)
			{
				case SlpPrintIdMeaning.ProductName:
					if (itemType == SlpItemType.TextType)
					{
						// Rejects the new item when any valid unit already in the format has the
						// same special meaning and item type, after showing the message; e.g.
						// pasting a second product name text fails.
						foreach (SlpLabelUnit unit in labelFormat.m_aUnits)
						{
							if (unit.m_bIsValid)
							{
								SlpUnitType unitType = setupLabel.GetUnitType(unit.m_nUnitType);
								SlpPrintID id = setupLabel.GetPrintId(unit.m_nPrintId);
								if (id.m_nSpecialMeaning == SlpPrintIdMeaning.ProductName
									&& unitType.m_nItemType == itemType)
								{
									MessageBox.Show(ResourceManage.GetString("MsgOnlyOneProdName"), SlpApp.theApp.sSoftName);
									isValid = false;
									break;
								}
							}
						}
					}
					break;

				case SlpPrintIdMeaning.StoreName:
					if (itemType == SlpItemType.TextType)
					{
						foreach (SlpLabelUnit unit in labelFormat.m_aUnits)
						{
							if (unit.m_bIsValid)
							{
								SlpUnitType unitType = setupLabel.GetUnitType(unit.m_nUnitType);
								SlpPrintID id = setupLabel.GetPrintId(unit.m_nPrintId);
								if (id.m_nSpecialMeaning == SlpPrintIdMeaning.StoreName
									&& unitType.m_nItemType == itemType)
								{
									MessageBox.Show(ResourceManage.GetString("MsgOnlyOneStoreName"), SlpApp.theApp.sSoftName);
									isValid = false;
									break;
								}
							}
						}
					}
					break;

				default:
					break;
			}

			return isValid;
		}

		bool FindPrintID()
		{
			return false;
		}

		public void CopyShape()
		{
			ArrayList clipboardItems = GetClipBoardList();
			// The clipboard is emptied first, so a copy replaces earlier contents even when
			// nothing is selected.
			clipboardItems.Clear();

			foreach (Shape shape in this.Controls)
			{
				if (shape.SelectFlag)
				{
					// Clones are stored, so later edits to the live units do not change what will
					// be pasted.
					SlpLabelUnit copiedItem = shape.LabelUnit.Clone();
					clipboardItems.Add(copiedItem);
				}
			}
		}

		public void CutShape()
		{
			// Copying must come before deleting, since deletion works from the same selection.
			CopyShape();
			DeleteSelectObject();
			RefreshViewUnitList(true);
		}

		public void DeleteShape()
		{
			DeleteSelectObject();
			RefreshViewUnitList(true);
		}

		public void PasteShape()
		{
			ArrayList pastedList = GetClipBoardList();
			if (pastedList == null || pastedList.Count <= 0)
				return;

			// Everything is deselected first so the paste command sees only the newly pasted
			// shapes as its selection.
			DeSelectAll();

			int nExistShapeCount = GetShapeCount();
			// Only visible shapes count toward the limit; e.g. a limit of 10 with 8 visible and 3
			// pasted gives 11, so the whole paste is refused.
			if (nExistShapeCount >= SetupLabel.m_nUnitPerLabel
				|| nExistShapeCount + pastedList.Count > SetupLabel.m_nUnitPerLabel)
			{
				MessageBox.Show(
					ResourceManage.GetString("MsgTooManyFields")
					);
				return;
			}

			foreach (SlpLabelUnit originalUnit in pastedList)
			{
				SlpUnitType unitType = setupLabel.GetUnitType(originalUnit.m_nUnitType);
				SlpPrintID id = setupLabel.GetPrintId(originalUnit.m_nPrintId);
				if (CheckValidPrintID(id, unitType.m_nItemType))
				{
					// Each clipboard unit is cloned again, so the same clipboard can be pasted
					// several times.
					SlpLabelUnit copiedUnit = originalUnit.Clone();

					int nX = copiedUnit.m_Rect.X;
					int nY = copiedUnit.m_Rect.Y;
					int nWidth = copiedUnit.m_Rect.Width;
					int nHeight = copiedUnit.m_Rect.Height;

					// ラベルエリア外の場合、内側に移動
					if (nX > m_BkgRect.Width || nX + nWidth > m_BkgRect.Width)
						nX = m_BkgRect.Width - nWidth;
					if (nY > m_BkgRect.Height || nY + nHeight > m_BkgRect.Height)
						nY = m_BkgRect.Height - nHeight;

					copiedUnit.m_Rect = new Rectangle(nX, nY, nWidth, nHeight);

					Shape copiedShape = new Shape(this);
					copiedShape.LabelUnit = copiedUnit;
					// Each pasted shape gets a fresh ID from the layout's counter.
					designLayout.CurrentShapeId++;
					copiedShape.ShapeId = designLayout.CurrentShapeId;

					copiedShape.SelectFlag = true;
					labelFormat.m_aUnits.Add(copiedUnit);
					copiedShape.Invalidate();
				}
			}

			// Units refused by CheckValidPrintID are skipped, and the command is built from
			// whatever pasted shapes were selected.
			Command command = new CommandPaste(this, GetSelectIdList());
			command.Do();
			commandUndoStack.Push(command);
			commandRedoStack.Clear();
		}

		// 非表示???
		public void DisableField(Shape selectedShape)
		{
			// X is moved to 9999, the same value SetShapeProperty treats as marking a unit
			// invalid.
			selectedShape.LabelUnit.m_bIsValid = false;
			selectedShape.Visible = false;
			selectedShape.LabelUnit.SetPropByType(SlpLabelProp.X, 9999);

			// The command acts on the current selection, not only the passed shape.
			Command command = new CommandDisableShape(this, GetSelectIdList());
			command.Do();
			commandUndoStack.Push(command);
			commandRedoStack.Clear();
		}

		public void SelectAll()
		{
			// All children are affected, including hidden ones.
			foreach (Shape shape in this.Controls)
			{
				shape.SelectFlag = true;
				shape.Invalidate();
			}
		}

		public void DeSelectAll()
		{
			foreach (Shape shape in this.Controls)
			{
				shape.SelectFlag = false;
				shape.Invalidate();
			}
		}

		#region Select Rectangle Methods

		/// <summary>
		/// Get rectangle that covers all selected shapes
		/// </summary>
		/// <returns></returns>
		public Rectangle GetSelectRectangle()
		{
			// Returns the union of the selected shapes' bounds in panel coordinates; with none
			// selected, the previous cached rectangle is returned.
			if (this.Controls.Count == 0)
				return Rectangle.Empty;

			Rectangle ctrlRectangle;
			int nSelectCount = 0;
			foreach (Shape shape in this.Controls)
			{
				if (shape.SelectFlag)
				{
					nSelectCount++;
					ctrlRectangle = new Rectangle(shape.Location, shape.Size);
					if (nSelectCount == 1)
					{
						selectRectangle = new Rectangle(shape.Location, shape.Size);
					}

					if (nSelectCount > 1)
					{
						selectRectangle = Rectangle.Union(selectRectangle, ctrlRectangle);
					}
				}
			}
			return selectRectangle;
		}

		/// <summary>
		/// Get minimum-size rectangle of all selected shapes
		/// </summary>
		/// <returns></returns>
		public Rectangle GetMinRectangle()
		{
			// Takes the smallest width and smallest height independently, possibly from different
			// shapes, anchored at (0,0); with nothing selected both stay int.MaxValue.
			if (this.Controls.Count == 0)
				return Rectangle.Empty;

			int nMinX = int.MaxValue;
			int nMinY = int.MaxValue;

			foreach (Shape shape in this.Controls)
			{
				if (shape.SelectFlag)
				{
					if (shape.Width < nMinX)
						nMinX = shape.Width;
					if (shape.Height < nMinY)
						nMinY = shape.Height;
				}
			}
			return new Rectangle(0, 0, nMinX, nMinY);
		}

		#endregion Select Rectangle Methods

		#endregion //Public Method


		private void InitializeComponent()
		{
			this.menuShort = new System.Windows.Forms.ContextMenu();
			this.menuCopy = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.menuPaste = new Teltavik.Slp.UI.Menus.MenuItemEx();
			this.menuEdit = new Teltavik.Slp.UI.Menus.MenuItemEx();
			//
			// menuShort
			//
			this.menuShort.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
				this.menuCopy,
				this.menuPaste,
				this.menuEdit});
			//
			// menuCopy
			//
			this.menuCopy.ClickHandler = null;
			this.menuCopy.Icon = null;
			this.menuCopy.IconTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.menuCopy.ImageIndex = -1;
			this.menuCopy.ImageList = null;
			this.menuCopy.Index = 0;
			this.menuCopy.Operation = null;
			this.menuCopy.OwnerDraw = true;
			this.menuCopy.ShortcutText = "";
			this.menuCopy.Text = "Copy";
			this.menuCopy.Click += new System.EventHandler(this.menuCopy_Click);
			//
			// menuPaste
			//
			this.menuPaste.ClickHandler = null;
			this.menuPaste.Icon = null;
			this.menuPaste.IconTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.menuPaste.ImageIndex = -1;
			this.menuPaste.ImageList = null;
			this.menuPaste.Index = 1;
			this.menuPaste.Operation = null;
			this.menuPaste.OwnerDraw = true;
			this.menuPaste.ShortcutText = "";
			this.menuPaste.Text = "Paste";
			this.menuPaste.Click += new System.EventHandler(this.menuPaste_Click);
			//
			// menuEdit
			//
			this.menuEdit.ClickHandler = null;
			this.menuEdit.Icon = null;
			this.menuEdit.IconTransparentColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(128)), ((System.Byte)(128)));
			this.menuEdit.ImageIndex = -1;
			this.menuEdit.ImageList = null;
			this.menuEdit.Index = 2;
			this.menuEdit.Operation = null;
			this.menuEdit.OwnerDraw = true;
			this.menuEdit.ShortcutText = "";
			this.menuEdit.Text = "Property";
			this.menuEdit.Click += new System.EventHandler(this.menuEdit_Click);
			//
			// PanelDesign
			//
			this.BackColor = System.Drawing.Color.White;
			this.ContextMenu = this.menuShort;
			this.Size = new System.Drawing.Size(368, 257);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PanelDesign_MouseUp);
			this.DoubleClick += new System.EventHandler(this.PanelDesign_DoubleClick);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PanelDesign_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PanelDesign_MouseDown);

		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (componentSet != null)
				{
					componentSet.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Skipped in the designer, where the label format is not available.
			if (SlpUtils.IsInDesignMode()) return;

			DrawGrid(e.Graphics, this.ClientRectangle);

			// Runs on every repaint with false, so the unit list follows selection changes without
			// a rebuild.
			RefreshViewUnitList(false);
		}

		// MDI子Windowを加味して描画一覧更新
		void RefreshViewUnitList(bool bInitList)
		{
			// Only sibling EditLabelUnitList windows showing this same format object are updated;
			// callers pass true after adding or removing shapes and false for selection-only
			// changes.
			EditLabel label = (EditLabel)m_Owner;
			if (label.MdiParent != null
				&& label.MdiParent is ConfigManager) {
				foreach(Form childForm in ((ConfigManager)label.MdiParent).MdiChildren) {
					if (childForm != null
						&& childForm is EditLabelUnitList
						&& ((EditLabelUnitList)childForm).m_labelFormat == label.m_SlpLabelFormat){
						((EditLabelUnitList)childForm).SetSelectItem(this, bInitList);
					}
				}
			}
		}

		// 表示中の項目数取得
		int GetShapeCount()
		{
			// Hidden shapes, such as invalid units or those outside the displayed sub-labels, are
			// not counted toward the per-label limit.
			int iCount = 0;

			foreach (Shape shape in this.Controls)
			{
				if (shape.Visible)
					iCount++;
			}
			return iCount;
		}

		void OnClickFactoryNull()
		{
			EditLabel label = (EditLabel)m_Owner;
			// Clicking the owner's pointer radio button switches the tool back to selection.
			label.radioPointer.PerformClick();
			label.radioPointer.Checked = true;
			label.radioPointer.Invalidate();
		}

		private void CreateNewShape()
		{
			// 表示中の項目数取得
			if (GetShapeCount() >= SetupLabel.m_nUnitPerLabel)
			{
				MessageBox.Show(
					ResourceManage.GetString("MsgTooManyFields")
					);
				return;
			}

			Shape newShape = currentFactoryShape.CreateShape();
			// A null shape from the factory ends without recording a command.
			if (newShape == null)
			{
				return;
			}
			// MouseDown has already deselected everything, so the show command's selection is only
			// the new shape.
			newShape.SelectFlag = true;
			Command command = new CommandShowShape(this, GetSelectIdList());
			command.Do();
			commandUndoStack.Push(command);
			commandRedoStack.Clear();

			// 表示項目エリアに重ならない時は、非表示にする
			RefreshShapeDisp(newShape);

			newShape.BringToFront();
			newShape.Invalidate();
		}

		void SetObjectSelected(Point pt_original, Point pt_last)
		{
			// The two corners are normalised; e.g. (50,40) and (10,10) give the rectangle
			// (10,10,40,30).
			int nMin_X = Math.Min(pt_original.X, pt_last.X);
			int nMin_Y = Math.Min(pt_original.Y, pt_last.Y);
			Point ptMin = new Point(nMin_X, nMin_Y);
			int nWidth = Math.Abs(pt_last.X - pt_original.X);
			int nHeight = Math.Abs(pt_last.Y - pt_original.Y);
			Size size = new Size(nWidth, nHeight);
			Rectangle mouseRect = new Rectangle(ptMin, size);
			Rectangle shapeRect;

			// Every shape is deselected and then reselected if it overlaps the dragged area at
			// all, even partly.
			foreach (Shape shape in this.Controls)
			{
				shape.SelectFlag = false;
				shapeRect = new Rectangle(shape.Location, shape.Size);

				if (mouseRect.IntersectsWith(shapeRect))
				{
					shape.SelectFlag = true;
					shape.Select();
				}
				shape.Invalidate();
			}

			// Called only to refresh the cached selection rectangle.
			GetSelectRectangle();
		}

		private bool SelectArea()
		{
			// Both axes must move strictly more than 5 pixels; 6 by 6 counts, 100 by 3 does not.
			return (Math.Abs(ptMouseLast.X - ptMouseOriginal.X) > MIN_AREA_X
					&& Math.Abs(ptMouseLast.Y - ptMouseOriginal.Y) > MIN_AREA_Y);
		}

		private void PanelDesign_MouseDown(object sender, MouseEventArgs e)
		{
			//オブジェクトに対しての選択
			if (e.Button == MouseButtons.Right || !m_bCanUpdate)
			{
				DeSelectAll();
				return;
			}
			if (e.Button != MouseButtons.Left)
				return;

			// The press position is recorded and the last point set to the -1 sentinel until a
			// drag move arrives.
			startFlag = true;
			ptMouseOriginal.X = e.X;
			ptMouseOriginal.Y = e.Y;
			ptMouseLast.X = -1;
			ptMouseLast.Y = -1;
			DeSelectAll();

			// Resets the status bar text to the ready message.
			RefreshStatusBar((Shape)null, 0);
		}

		private void PanelDesign_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
				return;

			// 新たに図形作成
			if (SelectArea() && ptMouseLast.X != -1 && startFlag)
			{
				CreateNewShape();
				if (currentFactoryShape.GetType() == typeof(FactoryNull))
				{
					SetObjectSelected(ptMouseOriginal, ptMouseLast);
				}
				// 描画項目一覧も画面更新
				RefreshViewUnitList(true);
			}
			// Repainting removes the drag preview drawn straight to the screen.
			this.Invalidate();

			startFlag = false;
			// Any left release marks the layout modified, even a plain click.
			m_bIsModified = true;
		}

		private void PanelDesign_MouseMove(object sender, MouseEventArgs e)
		{
			// ドラッグ時の図形描画
			if (e.Button == MouseButtons.Left && startFlag)
			{
				// The point is kept one pixel inside the client area, then further clipped by the
				// label format.
				int curX = Math.Max(e.X, 1);
				curX = Math.Min(curX, ClientRectangle.Width - 2);
				int curY = Math.Max(e.Y, 1);
				curY = Math.Min(curY, ClientRectangle.Height - 2);
				Point ptMiddle = new Point(curX, curY);
				ptMiddle = labelFormat.ClipPoint(ptMiddle, this.ClientRectangle);

				ptMouseLast = ptMiddle;

				// The Graphics object created here is released after each drag move.
				using (Graphics g = this.CreateGraphics())
				{
					currentFactoryShape.CreateInMiddle(g, ptMouseOriginal, ptMiddle);
				}
			}

			// Listeners get the coordinates multiplied by the zoom percentage; e.g. x 200 at zoom
			// 200 is reported as 400.
			if (MouseMoveEvent != null)
				MouseMoveEvent(ScaleVal(e.X, labelFormat.m_Grid.m_nZoomX), ScaleVal(e.Y, labelFormat.m_Grid.m_nZoomY));
		}

		private void menuPaste_Click(object sender, EventArgs e)
		{
			PasteShape();
		}

		private void menuCopy_Click(object sender, EventArgs e)
		{
			CopyShape();
		}

		private void menuEdit_Click(object sender, EventArgs e)
		{
			SetPanelProperty();
		}

		/// <summary>
		/// ステータスバー表示更新（Tabによるユニット選択時）
		/// </summary>
		/// <param name="shape"></param>
		public void RefreshStatusBar(Shape shape)
		{
			// Does nothing unless the owner's MDI parent is a ConfigManager.
			ConfigManager frmConfig = null;
			EditLabel label = (EditLabel)m_Owner;
			if (label.MdiParent != null
				&& label.MdiParent is ConfigManager)
			{
				frmConfig = (ConfigManager)label.MdiParent;
			}

			if (frmConfig == null)
				return;

			try
			{
				string sMsg = ResourceManage.GetString("MsgStatusBarReady");
				// With no shape given, the static 1-based Shape.nSelectShape advances to the next
				// valid and displayed shape, wrapping to 1; e.g. with 4 shapes, 4 becomes 1. Since
				// the counter is static, it is shared by every panel.
				if (shape == null)
				{
					if (Shape.nSelectShape == ShapeList.Count)
					{
						Shape.nSelectShape = 1;
					}
					else
					{
						Shape.nSelectShape = Shape.nSelectShape + 1;
					}

					shape = (Shape)ShapeList[Shape.nSelectShape - 1];

					int i = Shape.nSelectShape - 1;
					bool bIsReset = false;		// 初期設定状態かどうか

					// When the last shape cannot be shown, the search restarts from the first
					// shape.
					for (int j = i; j <= ShapeList.Count; j++)
					{
						if (Shape.nSelectShape == ShapeList.Count)
						{
							if (!shape.LabelUnit.m_bIsValid || !IsDisplay(labelFormat.m_aDispSubLabels, shape.LabelUnit.m_aDispSubLabels))
							{
								Shape.nSelectShape = 1;
								shape = (Shape)ShapeList[Shape.nSelectShape - 1];
								bIsReset = true;
								break;
							}
						}
						if (shape.LabelUnit.m_bIsValid && IsDisplay(labelFormat.m_aDispSubLabels, shape.LabelUnit.m_aDispSubLabels))
						{
							break;
						}
						Shape.nSelectShape = Shape.nSelectShape + 1;
						shape = (Shape)ShapeList[Shape.nSelectShape - 1];
					}
					if (bIsReset)
					{
						for (int j = 0; j < ShapeList.Count; j++)
						{
							if (shape.LabelUnit.m_bIsValid && IsDisplay(labelFormat.m_aDispSubLabels, shape.LabelUnit.m_aDispSubLabels))
							{
								break;
							}

							Shape.nSelectShape = Shape.nSelectShape + 1;
							shape = (Shape)ShapeList[Shape.nSelectShape - 1];
						}
						bIsReset = false;
					}

					SlpUnitType unitType = setupLabel.GetUnitType(shape.LabelUnit.m_nUnitType);
					SlpPrintID printID = setupLabel.GetPrintId(shape.LabelUnit.m_nPrintId);
					if (unitType != null && printID != null)
					{
						// The status text becomes "unit type : print ID" when both lookups
						// succeed; otherwise it stays the ready message.
						sMsg = unitType.m_sName + " : " + printID.m_sName;
					}
					frmConfig.statusBar.Text = sMsg;

					return;
				}

				if (shape != null && shape.LabelUnit != null)
				{
					SlpUnitType unitType = setupLabel.GetUnitType(shape.LabelUnit.m_nUnitType);
					SlpPrintID printID = setupLabel.GetPrintId(shape.LabelUnit.m_nPrintId);
					if (unitType != null && printID != null)
					{
						sMsg = unitType.m_sName + " : " + printID.m_sName;
					}
					// When several shapes are selected, the counter ends at the highest selected
					// index.
					for (int i = 1; i <= ShapeList.Count; i++)
					{
						if (((Shape)ShapeList[i - 1]).SelectFlag)
						{
							Shape.nSelectShape = i;
						}
					}
				}
				frmConfig.statusBar.Text = sMsg;
				frmConfig.statusBar.Refresh();
			}
			catch
			{
			}
		}

		public void RefreshStatusBar(Shape shape, int iType)
		{
			// 呼び出し元の MdiParent が ConfigManager でなければ何もしない
			ConfigManager frmConfig = null;
			// Both arguments are ignored; the text is only reset to the ready message.
			EditLabel label = (EditLabel)m_Owner;
			if (label.MdiParent != null
				&& label.MdiParent is ConfigManager)
			{
				frmConfig = (ConfigManager)label.MdiParent;
			}

			if (frmConfig == null)
				return;

			try
			{
				string sMsg = ResourceManage.GetString("MsgStatusBarReady");
				frmConfig.statusBar.Text = sMsg;
			}
			catch
			{
			}
		}

		/// <summary>
		/// ラベルプロパティ表示
		/// </summary>
		public void SetPanelProperty()
		{
			// The dialog edits labelFormat directly; on OK the panel is resized and the window
			// title refreshed from the label name.
			using (EditLabelProperties dlg = new EditLabelProperties())
			{
				dlg.m_SlpClient = this.m_SlpClient;
				dlg.m_LabelFormat = labelFormat;
				dlg.m_LabelSetup = this.setupLabel;
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					ReArrangeSize(labelFormat.m_Grid);
					((EditLabel)m_Owner).Text = labelFormat.m_sLabelName;
					m_bIsModified = true;
				}
			}
		}

		/// <summary>
		/// ラベルでのユニットプロパティ表示
		/// </summary>
		/// <param name="selectedShape"></param>
		public void SetShapeProperty(Shape selectedShape)
		{
			// Computes the 1-based sequence number counting only valid units up to the selected
			// one; e.g. valid, invalid, valid(selected) gives 2.
			int nShapeCount = 0;
			int nSelectCount = 0;
			foreach (Shape shape in ShapeList)
			{
				shape.SelectFlag = false;
				if (shape.LabelUnit.m_bIsValid)
					nShapeCount++;
				if (selectedShape.ShapeId == shape.ShapeId)
					nSelectCount = nShapeCount;
			}

			// The selection and z-order change happen before the dialog, so they stay even when it
			// is cancelled.
			selectedShape.SelectFlag = true;
			selectedShape.BringToFront();
			this.Invalidate();

			using (EditLabelUnit dlg = new EditLabelUnit())
			{
				dlg.m_SlpClient = this.m_SlpClient;
				dlg.m_nSeqNo = nSelectCount; //選択されている番号
				dlg.m_aSubLabelNames = labelFormat.m_aSubLabelNames;
				dlg.m_Unit = selectedShape.LabelUnit;
				dlg.m_PrintID = setupLabel.GetPrintId(selectedShape.LabelUnit.m_nPrintId);
				dlg.m_UnitType = setupLabel.GetUnitType(selectedShape.LabelUnit.m_nUnitType);
				dlg.m_LabelFormat = labelFormat;
				dlg.m_aFieldTitle = GetActiveTextIdList(labelFormat);

				if (dlg.ShowDialog() != DialogResult.OK)
					return;

				// 最小値と背景サイズとのチェック後、座標セット
				dlg.m_Unit.RefreshRect();
				dlg.m_Unit.OnImport();		//	OnExport()のみだと、再読み込み時にデースが消えてしまう
				dlg.m_Unit.SetMinSize(dlg.m_UnitType);
				dlg.m_Unit.CheckRect(new Size(labelFormat.m_Header.m_nWidth, labelFormat.m_Header.m_nHeight));
				dlg.m_Unit.ResetRect();

				// A left edge of 9999 or more, as set by DisableField, marks the unit invalid.
				if (dlg.m_Unit.m_Rect.Left >= 9999)
					dlg.m_Unit.m_bIsValid = false;

				selectedShape.LabelUnit = dlg.m_Unit;
			}

			selectedShape.SetShapeSize();
			// Visibility is decided after the edited unit is assigned, so dialog changes to
			// validity or sub-labels take effect.
			RefreshShapeDisp(selectedShape);	// 表示させない場合は非表示に (値代入のタイミングでは設定が変更されているので、ここで確定)
			selectedShape.Invalidate();

			m_bIsModified = true;
		}

		public int ScaleVal(int nValue, int nScaleFact)
		{
			// Treats nScaleFact as a percentage and truncates toward zero; e.g. 333 at 150 gives
			// 499.5, returned as 499.
			double dVal = (double)nValue;
			double dScaleFact = (double)nScaleFact;
			return (int)(dVal * dScaleFact / 100);	// 100%で等倍にするため、100で割る
		}

		public void SetSizeData()
		{
			// オリジン取得
			labelFormat.SetOrigin(0);
			m_LabelOrigin.X = ScaleVal(labelFormat.m_LabelOrigin.X, labelFormat.m_Grid.m_nZoomX);
			m_LabelOrigin.Y = ScaleVal(labelFormat.m_LabelOrigin.Y, labelFormat.m_Grid.m_nZoomY);

			// ラベル1 画面領域 の表示サイズ計算
			Size labelSize = new Size(0, 0);
			labelSize.Width = ScaleVal(labelFormat.m_Header.m_nWidth, labelFormat.m_Grid.m_nZoomX);
			labelSize.Height = ScaleVal(labelFormat.m_Header.m_nHeight, labelFormat.m_Grid.m_nZoomY);
			// ラベル1 画面領域 の領域
			m_LabRect1 = new Rectangle(0, 0, labelSize.Width, labelSize.Height);
			// ラベル2 画面領域 の領域
			m_LabRect2 = new Rectangle(0, 0, 0, 0);

			// 背景エリア
			m_BkgRect = m_LabRect1;
			// The bitmap rectangle starts as the label frame, so its location stays at (0,0).
			m_BmpRect = m_BkgRect;

			// 表示用矩形を求める
			if (labelFormat.m_nBkgImage > 0)
			{
				// ビットマップのサイズ
				Size bmpSize = new Size(0, 0);
				bmpSize.Width = ScaleVal(labelFormat.m_BmpSize.Width, labelFormat.m_Grid.m_nZoomX);
				bmpSize.Height = ScaleVal(labelFormat.m_BmpSize.Height, labelFormat.m_Grid.m_nZoomY);

				// ビットマップのオフセット位置
				Size offsetSize = new Size(0, 0);
				offsetSize.Width = ScaleVal(labelFormat.m_BmpOffset.Width, labelFormat.m_Grid.m_nZoomX);
				offsetSize.Height = ScaleVal(labelFormat.m_BmpOffset.Height, labelFormat.m_Grid.m_nZoomY);

				// オフセット量に合わせて背景エリアを拡げる
				if (offsetSize.Width > 0) {	// オフセットX((0以上なら拡大)
					// Each adjustment moves the left or top edge out by the scaled offset while
					// keeping the right or bottom edge fixed.
					m_BkgRect = new Rectangle(
						m_BkgRect.Left - offsetSize.Width, m_BkgRect.Top, 
						m_BkgRect.Width + offsetSize.Width, m_BkgRect.Height);
				}
				m_BkgRect = new Rectangle(
					m_BkgRect.Left - offsetSize.Width, m_BkgRect.Top, 
					m_BkgRect.Width + offsetSize.Width, m_BkgRect.Height);

				if (offsetSize.Height > 0) {	// オフセットY(0以上なら拡大)
					m_BkgRect = new Rectangle(
						m_BkgRect.Left, m_BkgRect.Top - offsetSize.Height,
						m_BkgRect.Width, m_BkgRect.Height + offsetSize.Height);
				}
				m_BkgRect = new Rectangle(
					m_BkgRect.Left, m_BkgRect.Top - offsetSize.Height,
					m_BkgRect.Width, m_BkgRect.Height + offsetSize.Height);

				// ビットマップのサイズに合わせて背景領域を拡げる
				//   ビットマップサイズよりも背景エリアが大きいと、
				//   フィードバック発生（ビットマップサイズを大きく、背景エリアを小さくしてしまう）するため
				if (bmpSize.Width > 0) {	// 背景画像サイズX(0以上なら拡大)
					// A bitmap dimension of 0 falls back to the label frame's dimension.
					m_BmpRect.Size = new Size(bmpSize.Width, m_BmpRect.Height);
				}
				else {
					m_BmpRect.Size = new Size(m_LabRect1.Width, m_BmpRect.Height);		// BKGの倍もあり得るカモ
				}

				if (bmpSize.Height > 0) {	// 背景画像サイズY(0以上なら拡大)
					m_BmpRect.Size = new Size(m_BmpRect.Width, bmpSize.Height);
				}
				else {
					m_BmpRect.Size = new Size(m_BmpRect.Width, m_LabRect1.Height);		// BKGの倍もあり得るカモ
				}

				// ビットマップのサイズに合わせて背景領域を拡げる
				if (m_BmpRect.Right > m_BkgRect.Right) {
					// The background is extended right and down as needed to cover the bitmap;
					// e.g. a label 300 wide with a bitmap 400 wide widens it to reach 400.
					m_BkgRect.Size = new Size(m_BmpRect.Right - m_BkgRect.Left, m_BkgRect.Height);
				}
				if (m_BmpRect.Bottom > m_BkgRect.Bottom) {
					m_BkgRect.Size = new Size(m_BkgRect.Width, m_BmpRect.Bottom - m_BkgRect.Top);
				}
			}
		}

		/// <summary>
		/// グリッドの描画
		/// </summary>
		/// <param name="g"></param>
		/// <param name="invalidRect"></param>
		private void DrawGrid(Graphics g, Rectangle invalidRect)
		{
			Pen penBlack = new Pen(Color.Black);

			#region 背景画像の描画
			// ビットマップの取得
			if (LabelFormat.m_nBkgImage > 0)
			{
				// The background bitmap is looked up from the format's configuration data set by
				// its image number.
				SlpLogo logo = this.LabelFormat.m_cfgDataSet.GetBkgBitmap(LabelFormat.m_nBkgImage);
				if (logo != null)
				{
					// 伸縮させたイメージを作る
					int nCompressFlg = logo.m_nIsCompressData;
					byte[] buff = new byte[1];
					// A compression flag of 1 means the stored bytes are decompressed first;
					// otherwise they are used as they are.
					if (nCompressFlg == 1)
					{
						buff = SlpUtils.DecompressBitmap(logo.m_aLogoImage);
					}
					else
					{
						buff = logo.m_aLogoImage;
					}

					// Size はコピー、倍率変更する場合 g.ScaleTransform を使用
					MemoryStream imgStream = new MemoryStream(buff);
					Image img = Image.FromStream(imgStream);
					float fRateX = labelFormat.m_Grid.m_nZoomX / 100.0f;
					float fRateY = labelFormat.m_Grid.m_nZoomY / 100.0f;
					// With no stored bitmap size, the image is stretched to the whole panel from
					// its scaled offset.
					if (LabelFormat.m_BmpSize.Width == 0
						&& LabelFormat.m_BmpSize.Height == 0)
					{
						RectangleF destRect = new RectangleF(
							(float)(LabelFormat.m_BmpOffset.Width * fRateX),
							(float)(LabelFormat.m_BmpOffset.Height * fRateY),
							(float)this.Width,
							(float)this.Height);
						g.DrawImage(img, destRect);
					}
					else
					{
						RectangleF destRect = new RectangleF(
							(float)(LabelFormat.m_BmpOffset.Width * fRateX),
							(float)(LabelFormat.m_BmpOffset.Height * fRateY),
							(float)(LabelFormat.m_BmpSize.Width * fRateX),
							(float)(LabelFormat.m_BmpSize.Height * fRateY));
						g.DrawImage(img, destRect);
					}
					// The image and stream are released right after drawing, as this runs on every
					// paint.
					img.Dispose();
					imgStream.Dispose();
				}
			}
			#endregion //背景画像の描画

			// ラベル外枠を描画 : 1
			if (
				(labelFormat.m_nModel != SlpScaleModel.BEL_150_LHD)
				&& (labelFormat.m_nModel != SlpScaleModel.BEL_150_LHD_ULW))
			{
				Rectangle labRect = m_LabRect1;

				// ラベル枠から一定の大きさ前まで下げたラベルを描画する
				//  （製品ラベル以外のみ）
				labRect.Size = new Size(labRect.Width, labRect.Bottom - this.ScaleVal(75, labelFormat.m_Grid.m_nZoomY));

				// 描画する
				g.DrawRectangle(penBlack, labRect);
			}

			// ラベル外枠を描画 : 2

			g.DrawRectangle(penBlack, m_LabRect1);

			int nMaxY = m_BkgRect.Bottom;

			// グリッド描画
			if (labelFormat.m_Grid.m_bDispGrid)
			{
				// グリッド描画範囲
				Rectangle grdRect = m_LabRect1;
				// A grid width or height that scales to 0 (for example a pitch under 1 at low
				// zoom) is raised to 1 so the modulo below stays defined.
				int nGridWidth = Math.Max(1, ScaleVal(labelFormat.m_Grid.m_nGridWidth, labelFormat.m_Grid.m_nZoomX));
				int nGridHeight = Math.Max(1, ScaleVal(labelFormat.m_Grid.m_nGridHeight, labelFormat.m_Grid.m_nZoomY));

				// グリッド描画開始点 (ラベル枠横線表示分 - 1 しても大丈夫かも)
				int nStartX = grdRect.Left - grdRect.Left % nGridWidth;
				// Because the frame starts at 0, the first dot is placed one pitch in; e.g. pitch
				// 10 gives a start of 10, so no dots fall on the left or top border.
				if (nStartX <= m_LabRect1.Left)
				{
					nStartX = m_LabRect1.Left + nGridWidth - m_LabRect1.Left % nGridWidth;
				}
				int nStartY = grdRect.Top - grdRect.Top % nGridHeight;
				if (nStartY <= m_LabRect1.Top)
				{
					nStartY = m_LabRect1.Top + nGridHeight - m_LabRect1.Top % nGridHeight;
				}

				// グリッドを描画
				for (int x = nStartX; x < grdRect.Right; x += nGridWidth)
				{
					for (int y = nStartY; y < grdRect.Bottom; y += nGridHeight)
					{
						// Each grid point is drawn as a one-pixel line segment.
						g.DrawLine(penBlack, x, y, x + 1, y);
					}
				}
			}
			penBlack.Dispose();
		}

		// 表示図形描画
		public void RefreshShapeDisp(Shape shape)
		{
			// A shape is shown only when its unit is valid and shares at least one displayed
			// sub-label with the format.
			if (shape.LabelUnit.m_bIsValid
				&& IsDisplay(labelFormat.m_aDispSubLabels, shape.LabelUnit.m_aDispSubLabels))
			{
				shape.Visible = true;
			}
			else
			{
				shape.Visible = false;
			}
		}

		// 表示図形描画
		public void RefreshPanelDesignDisp()
		{
			foreach (Shape shape in shapeList)
			{
				if (shape.LabelUnit.m_bIsValid
					&& IsDisplay(labelFormat.m_aDispSubLabels, shape.LabelUnit.m_aDispSubLabels))
				{
					shape.Visible = true;
				}
				else
				{
					shape.Visible = false;
				}
			}
		}

		/// <summary>
		/// PanelDesignを初期化
		/// </summary>
		public void InitPanelDesign()
		{
			// Both collections are cleared before the shapes are rebuilt from the format's units.
			shapeList.Clear();
			this.Controls.Clear();
			foreach (SlpLabelUnit unit in labelFormat.m_aUnits)
			{
				// Every unit, including invalid ones, gets the setup and a Shape; only valid units
				// get titles and have their rectangle fitted to the label.
				unit.m_LabelSetup = this.setupLabel;
				if (unit.m_bIsValid)
				{
					unit.m_aEmzTitles = GetActiveTextIdList(labelFormat);
					unit.CheckRect(new Size(labelFormat.m_Header.m_nWidth, labelFormat.m_Header.m_nHeight));
					unit.ResetRect();
				}
				// unit shapeToLabel
				Shape shape = new Shape(this);
				shape.LabelUnit = unit;
				shape.ShowSelf();

				shape.SelectFlag = false;

				// 尺式項目表示、初期化
				if (unit.m_bIsValid
					&& IsDisplay(labelFormat.m_aDispSubLabels, unit.m_aDispSubLabels))
				{
					shape.Visible = true;
				}
				else
				{
					shape.Visible = false;
				}

				shape.BringToFront();
			}

			// The shape at index 0, the front of the z-order, is selected and reported on the
			// status bar.
			if (this.Controls.Count > 0 && this.Controls[0] is Shape)
			{
				((Shape)this.Controls[0]).SelectFlag = true;
				RefreshStatusBar(((Shape)this.Controls[0]));
			}
		}

		private bool IsDisplay(bool[] bDispLabel, bool[] bDispUnit)
		{
			// 不正な配列型かの判定
			if (bDispLabel == null || bDispUnit == null)
				return false;
			// Arrays shorter than 8 entries are treated as showing nothing.
			if (bDispLabel.Length < 8 || bDispUnit.Length < 8)
				return false;

			// Returns true as soon as any index is set in both arrays; e.g. label {T,F,…} and unit
			// {F,T,…} with no other shared entry gives false.
			for (int i = 0; i < bDispLabel.Length; i++)
			{
				if (bDispLabel[i] && bDispUnit[i])
				{
					return true;
				}
			}
			return false;
		}

		private void SetMenuIcon()
		{
		}

		private void PanelDesign_DoubleClick(object sender, EventArgs e)
		{
			// プロパティを開く
			this.SetPanelProperty();
		}

		public SlpArrayList GetActiveTextIdList(SlpLabelFormat labelFormat)
		{
			SlpArrayList aList = null;
			try
			{
				// Scales with their own titles use the format's list; all others use the
				// configuration data set's list, and any exception yields null.
				if (labelFormat.m_LabelSetup.IsEmzScale && labelFormat.m_aTitles != null)
				{
					aList = labelFormat.m_aTitles;
				}
				else
				{
					aList = labelFormat.m_cfgDataSet.m_aTitles;
				}
			}
			catch
			{
			}

			return aList;
		}

	}

}
