/*
 * Supplies the property-grid drop-down editor for color properties whose values may be a Color, an
 * ExpressionInfo or a BorderColorDesigner. EditValue first works out whether the property holds an
 * expression and turns a constant string expression into a Color. It then passes that color to
 * ColorDropDown and converts the user's pick back into the property's own form: a Color, a color
 * string expression, a wrapped border color, or text from the expression, data visualizer or theme
 * pickers. PaintValue draws the swatch beside the value. CustomColorsPalette is an 8 by 8 swatch
 * grid with 48 fixed colors and 16 custom slots, tracking a 1-based selected slot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor
{
	// Selected table and matrix rows and columns are the grid designers' components.
	using TableColumn = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableColumn;
	using TableRow = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.TableRow;
	using MatrixColumn = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.MatrixColumn;
	using MatrixRow = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Matrix.MatrixRow;
	/// <summary>
	/// The same editor, built so the drop-down also offers a transparent choice.
	/// </summary>
	public class ColorTypeEditorWithTransparent : ColorTypeEditor
	{
		public ColorTypeEditorWithTransparent()
			: base(true)
		{
		}
	}

	public class ColorTypeEditor : UITypeEditor
	{
		/// <summary>
		/// Reassigned from the provider on each EditValue call.
		/// </summary>
		private IWindowsFormsEditorService _winFormsEditorService;
		private readonly bool _supportsTransparent;

		public ColorTypeEditor()
			: this(false)
		{
		}

		internal ColorTypeEditor(bool supportsTransparent) => _supportsTransparent = supportsTransparent;

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.DropDown;

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null || provider == null)
				return base.EditValue(context, provider, value);
			_winFormsEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (_winFormsEditorService == null)
				return base.EditValue(context, provider, value);
			// The same flag decides on return whether the result is wrapped in a new
			// BorderColorDesigner.
			var isBorderColor = context.PropertyDescriptor.PropertyType == typeof(BorderColorDesigner);
			var isExpression = true;
			ExpressionInfo expression = null;
			if (value is ExpressionInfo info)
			{
				expression = info;
			}
			else if (value is BorderColorDesigner)
			{
				expression = (value as BorderColorDesigner).Default;
			}
			else if (value is null)
			{
				// With no value, the result is an expression if the property is typed
				// ExpressionInfo or any selected object (one instance or each item of a
				// multi-selection) is a report item or a table or matrix row or column; otherwise
				// a Color is returned.
				isExpression = typeof(ExpressionInfo) == context.PropertyDescriptor.PropertyType ||
					(context.Instance as IEnumerable<object> ?? new[] { context.Instance })
					.FirstOrDefault(a => a is ReportItem || a is TableColumn || a is TableRow || a is MatrixColumn || a is MatrixRow) != null;
			}
			else if (value is Color)
			{
				isExpression = false;
			}
			else
			{
				// Any other value type gets no drop-down and the currently stored value comes back
				// unchanged.
				return context.PropertyDescriptor.GetValue(context.Instance);
			}
			var knownColor = Color.Empty;
			// Only constant string expressions seed the drop-down: a constant "#ff8000" evaluates
			// to that text and FromHtml turns it into the color, while text FromHtml cannot parse
			// leaves Color.Empty.
			if (expression != null && expression.IsConstant && expression.ResultType == ExpressionResultType.String)
			{
				var evaluator = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) as IExpressionEvaluatorService;
				if (evaluator != null && !ReportDesignHelpers.IsEmptyExpression(expression))
				{
					string value2 = Convert.ToString(evaluator.Evaluate(expression));
					if (!string.IsNullOrEmpty(value2))
					{
						try
						{
							knownColor = ColorTranslator.FromHtml(value2);
						}
						catch
						{
							knownColor = Color.Empty;
						}
						knownColor = ReportDesignHelpers.CheckKnownColors(knownColor);
					}
				}
			}
			else if (!isExpression)
			{
				// A plain Color value seeds the drop-down directly; null leaves it Empty.
				knownColor = value != null ? (Color)value : Color.Empty;
			}

			var includeDataVisualizer = false;
			// The data visualizer choice is offered only when the property carries
			// ColorVisualizerAttribute and the edited item resolves to a TextItem.
			if (context.PropertyDescriptor.Attributes[typeof(ColorVisualizerAttribute)] is ColorVisualizerAttribute)
			{
				includeDataVisualizer = IsTextItem(context);
			}
			var theme = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(ITheme), context) as ITheme;
			string themeSelectedItem = null;
			// knownColor and themeSelectedItem are passed by ref; the drop-down writes the picked
			// color or theme item into them, and the cases below read those values.
			switch (ColorDropDown.DropDown(_winFormsEditorService, theme, ref knownColor, _supportsTransparent, ref themeSelectedItem, provider, isExpression, includeDataVisualizer))
			{
				case ColorDropDown.Choice.None:
					// Choice.None keeps the original: for a border color the expression is wrapped
					// in a new BorderColorDesigner rather than returning the incoming object.
					return isExpression ? (isBorderColor ? new BorderColorDesigner(expression) : expression) : value;
				case ColorDropDown.Choice.Color:
					string value3 = null;
					knownColor = ReportDesignHelpers.CheckKnownColors(knownColor);
					if (isExpression == false)
					{
						return knownColor;
					}
					// ToHtml yields the name for named colors and "#RRGGBB" for the rest.
					value3 = ColorTranslator.ToHtml(knownColor);
					// ToHtml spells this color "LightGrey"; the expression text uses "LightGray"
					// instead.
					if (value3 == "LightGrey")
					{
						value3 = "LightGray";
					}
					// Transparent is stored as an empty string expression.
					if (knownColor == Color.Transparent)
					{
						value3 = "";
					}
					else if (!knownColor.IsKnownColor)
					{
						// Hex text is lowercased, so "#FF8000" becomes "#ff8000"; named colors
						// keep their case.
						value3 = value3.ToLower(System.Globalization.CultureInfo.InvariantCulture);
					}
					if (!isBorderColor)
					{
						return ExpressionInfo.FromString(value3);
					}
					else
					{
						return new BorderColorDesigner(ExpressionInfo.FromString(value3));
					}
				case ColorDropDown.Choice.Expression:
					// The form starts from the current value as converter text; Cancel returns the
					// untouched value, and OK parses the edited text back through the same
					// converter.
					ExpressionForm f = new(context, provider);
					if (value == null)
					{
						f.Expression = string.Empty;
					}
					else
					{
						f.Expression = context.PropertyDescriptor.Converter.ConvertToString(context, value);
					}
					if ((ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IUIService), context) as IUIService).ShowDialog(f) == DialogResult.Cancel)
					{
						return value;
					}
					return context.PropertyDescriptor.Converter.ConvertFromString(context, f.Expression);
				case ColorDropDown.Choice.DataVisualizer:
					// Same round trip as the expression form, with the visualizer told to produce
					// a color.
					DataVisualizerForm form = new(
						ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost,
						DataVisualizerReturnType.Color);
					if (value == null)
					{
						form.Expression = string.Empty;
					}
					else
					{
						form.Expression = context.PropertyDescriptor.Converter.ConvertToString(context, value);
					}
					if ((ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IUIService), context) as IUIService).ShowDialog(form) == DialogResult.Cancel)
					{
						return value;
					}
					return context.PropertyDescriptor.Converter.ConvertFromString(context, form.Expression);
				case ColorDropDown.Choice.Theme:
					// The theme pick comes back as text and goes through the property's converter.
					return context.PropertyDescriptor.Converter.ConvertFromString(context, themeSelectedItem);
				default:
					return context.PropertyDescriptor.GetValue(context.Instance);
			}
		}

		/// <summary>
		/// Swatches are drawn only for ExpressionInfo and Color properties, not for
		/// BorderColorDesigner.
		/// </summary>
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			Type pt = context.PropertyDescriptor.PropertyType;
			if (pt == typeof(ExpressionInfo) || pt == typeof(Color))
				return true;
			return false;
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			if (e.Value is ExpressionInfo)
			{
				ExpressionInfo expInfo = e.Value as ExpressionInfo;
				IExpressionEvaluatorService evaluatorService = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), e.Context) as IExpressionEvaluatorService;
				if (evaluatorService != null && !ReportDesignHelpers.IsEmptyExpression(expInfo))
				{
					// Nothing is painted for empty evaluated text; text FromHtml rejects paints
					// with Color.Empty, which has zero alpha and leaves the box blank.
					string strValue = (string)evaluatorService.Evaluate(expInfo);
					if (!string.IsNullOrEmpty(strValue))
					{
						Color color;
						try
						{
							color = ColorTranslator.FromHtml(strValue);
						}
						catch (Exception)
						{
							color = Color.Empty;
						}
						using (Brush brush = new SolidBrush(color))
						{
							e.Graphics.FillRectangle(brush, e.Bounds);
						}
					}
				}
			}
			else if (e.Value is Color color)
			{
				using (Brush brush = new SolidBrush(color))
				{
					e.Graphics.FillRectangle(brush, e.Bounds);
				}
			}
		}

		/// <summary>
		/// Resolves the edited report item from the instance itself or, through IReportItemChild,
		/// its parent, and reports whether it is a TextItem.
		/// </summary>
		private static bool IsTextItem(ITypeDescriptorContext context)
		{
			ReportItem reportItem = null;
			if (context.Instance is not null)
			{
				reportItem = context.Instance as ReportItem;
				if (reportItem is null)
				{
					if (context.Instance is IReportItemChild ireportItem)
						reportItem = ireportItem.Parent;
				}
			}
			if (reportItem is null)
			{
				// Falls back to the designer's primary selection, resolved the same way; with no
				// selection service the answer is false.
				IDesignerHost designerHost = ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof(IDesignerHost), context) as IDesignerHost;
				if (designerHost != null)
				{
					ISelectionService selectionService = designerHost.GetService(typeof(ISelectionService)) as ISelectionService;
					if (selectionService == null) return false;
					reportItem = selectionService.PrimarySelection as ReportItem;
					if (reportItem is null)
					{
						if (selectionService.PrimarySelection is IReportItemChild ireportItem)
							reportItem = ireportItem.Parent;
					}
				}
			}
			return reportItem != null && reportItem is TextItem;
		}
	}

	/// <summary>
	/// Slots are numbered 1 to 64 in row-major order, and mpc holds slot n at index n - 1.
	/// </summary>
	internal class CustomColorsPalette : Control
	{
		private IWindowsFormsEditorService _winFormsEditorService;
		/// <summary>
		/// 1-based number of the first custom slot; slots 49 to 64 are custom.
		/// </summary>
		private const int FIRST_CUSTOM_COLOR = 49;
		/// <summary>
		/// 1-based slot under the mouse, or 0 when the pointer is outside every cell.
		/// </summary>
		private int mHoverColor;

		public CustomColorsPalette(IWindowsFormsEditorService winFormsEditorService)
		{
			_winFormsEditorService = winFormsEditorService;
			BackColor = SystemColors.Control;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitCustomColors();
		}

		public CustomColorsPalette()
		{
			_winFormsEditorService = null;
			BackColor = SystemColors.Control;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			InitCustomColors();
		}

		/// <summary>
		/// The 48 RGB rows fill slots 1 to 48 in order.
		/// </summary>
		private void InitCustomColors()
		{
			int[,] custColors = new int[,]
			{
				{255, 255, 255},
				{255, 192, 192},
				{255, 224, 192},
				{255, 255, 192},
				{192, 255, 192},
				{192, 255, 255},
				{192, 192, 255},
				{255, 192, 255},
				{224, 224, 224},
				{255, 128, 128},
				{255, 192, 128},
				{255, 255, 128},
				{128, 255, 128},
				{128, 255, 255},
				{128, 128, 255},
				{255, 128, 255},
				{192, 192, 192},
				{255, 0, 0},
				{255, 128, 0},
				{255, 255, 0},
				{0, 255, 0},
				{0, 255, 255},
				{0, 0, 255},
				{255, 0, 255},
				{128, 128, 128},
				{192, 0, 0},
				{192, 64, 0},
				{192, 192, 0},
				{0, 192, 0},
				{0, 192, 192},
				{0, 0, 192},
				{192, 0, 192},
				{64, 64, 64},
				{128, 0, 0},
				{128, 64, 0},
				{128, 128, 0},
				{0, 128, 0},
				{0, 128, 128},
				{0, 0, 128},
				{128, 0, 128},
				{0, 0, 0},
				{64, 0, 0},
				{128, 64, 64},
				{64, 64, 0},
				{0, 64, 0},
				{0, 64, 64},
				{0, 0, 64},
				{64, 0, 64},
			};

			int i;
			for (i = 0; i <= custColors.GetUpperBound(0); i++)
			{
				this.mpc[i] = Color.FromArgb(custColors[i, 0], custColors[i, 1], custColors[i, 2]);
			}

			// The remaining 16 slots start as Color.Empty, which is what marks a custom slot as
			// free.
			for (i = custColors.GetUpperBound(0) + 1; i <= this.mpc.GetUpperBound(0); i++)
			{
				this.mpc[i] = Color.Empty;
			}
		}

		/// <summary>
		/// Cells sit on a 24-pixel pitch with a 20-pixel swatch; column 2, row 1 gives (51, 26, 20,
		/// 20).
		/// </summary>
		private Rectangle GetColorRectangle(int x, int y) => new Rectangle((x * 24) + 3, (y * 24) + 2, 20, 20);

		private Point[] GetLowerPointsFromRect(Rectangle rct) => new Point[] { new Point(rct.Left, rct.Bottom), new Point(rct.Right, rct.Bottom), new Point(rct.Right, rct.Top) };

		/// <summary>
		/// Maps a 1-based slot to its cell grown by one pixel: n = 10 becomes index 9, column 1,
		/// row 1, so (27, 26, 20, 20) inflates to (26, 25, 22, 22).
		/// </summary>
		private Rectangle GetRectangleFromIndex(int n)
		{
			n--;
			var x = n % 8;
			var y = n / 8;
			Rectangle result = GetColorRectangle(x, y);
			result.Inflate(1, 1);
			return result;
		}

		/// <summary>
		/// Returns the 1-based number of the first Empty custom slot; when all 16 are filled it
		/// returns 49, so the first custom slot is reused.
		/// </summary>
		private int GetFirstFreeCustomColor()
		{
			for (int i = 48; i <= mpc.GetUpperBound(0); i++)
			{
				if (mpc[i] == Color.Empty)
				{
					return i + 1;
				}
			}
			return CustomColorsPalette.FIRST_CUSTOM_COLOR;
		}

		protected override void OnPaint(PaintEventArgs pe) => DrawStandardPalette(pe.Graphics);

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Down)
			{
				if ((mSelectedColor + 8) < 65)
				{
					mSelectedColor += 8;
					ChangeSelectionRectangle();
				}
			}
		}

		/// <summary>
		/// Hit areas are inflated by 2 pixels so the 24-pixel cells cover the gaps; the slot is row
		/// * 8 + column + 1.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			for (int i = 0; i <= 7; i++)
			{
				for (int j = 0; j <= 7; j++)
				{
					Rectangle r = GetColorRectangle(j, i);
					r.Inflate(2, 2);
					if (r.Contains(e.X, e.Y))
					{
						mSelectedColor = (i * 8) + j + 1;
						// A right-click on a custom slot opens the color dialog for that slot, and
						// the selection number then stays on a valid slot.
						if (mSelectedColor > 48 && e.Button == MouseButtons.Right)
						{
							OnOpenColorDialog(this.mpc[mSelectedColor - 1]);
						}
						else
						{
							ChangeSelectionRectangle();
						}
						return;
					}
				}
			}
		}

		/// <summary>
		/// Invalidates the old and new hover cells only when the hovered slot changes; leaving the
		/// grid clears the hover back to 0.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			for (int i = 0; i <= 7; i++)
			{
				for (int j = 0; j <= 7; j++)
				{
					Rectangle rct = GetColorRectangle(j, i);
					rct.Inflate(2, 2);
					if (rct.Contains(e.X, e.Y))
					{
						int hColor = (i * 8) + j + 1;
						if (hColor != mHoverColor)
						{
							if (mHoverColor != 0)
							{
								InvalidateHoverRect(mHoverColor);
							}
							mHoverColor = hColor;
							InvalidateHoverRect(mHoverColor);
						}
						return;
					}
				}
			}
			if (mHoverColor != 0)
			{
				InvalidateHoverRect(mHoverColor);
			}
			mHoverColor = 0;
		}

		private void InvalidateHoverRect(int mHoverColor)
		{
			Rectangle rct = GetRectangleFromIndex(this.mHoverColor);
			rct.Inflate(5, 5);
			Invalidate(rct);
		}

		/// <summary>
		/// Draws all 64 cells in slot order with a bevelled border, showing Empty slots as white,
		/// then a dotted rectangle around the selection once one exists.
		/// </summary>
		private void DrawStandardPalette(Graphics g)
		{
			var dBorderPen = new Pen(Color.Black, 1);
			Brush b;
			Pen p = new Pen(ControlPaint.Dark(BackColor));
			Pen pDd = new Pen(ControlPaint.DarkDark(BackColor));
			Pen pLl = new Pen(ControlPaint.LightLight(BackColor));
			int iColor = 0;

			g.Clear(BackColor);

			for (int i = 0; i <= 7; i++)
			{
				for (int j = 0; j <= 7; j++)
				{
					Rectangle rct = GetColorRectangle(j, i);
					b = new SolidBrush((this.mpc[iColor] == Color.Empty ? Color.White : this.mpc[iColor]));
					iColor++;
					g.FillRectangle(b, rct);
					g.DrawRectangle(pDd, rct);
					g.DrawLines(pLl, GetLowerPointsFromRect(rct));
					rct.Inflate(-1, -1);
					g.DrawRectangle(p, rct);
					g.DrawLines(pLl, GetLowerPointsFromRect(rct));
					b.Dispose();
				}
			}

			if (mSelectionRect.Width > 0)
			{
				dBorderPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
				g.DrawRectangle(dBorderPen, mSelectionRect);
				dBorderPen.Dispose();
			}


			p.Dispose();
			pDd.Dispose();
			pLl.Dispose();
		}

		int mSelectedColor = 1;
		Rectangle mSelectionRect = new Rectangle(0, 0, 0, 0);
		Color[] mpc = new Color[64];

		/// <summary>
		/// Repaints the old and new highlight areas, then either raises SelectedColorChanged
		/// directly or goes through OnColorChanged.
		/// </summary>
		private void ChangeSelectionRectangle()
		{
			Rectangle rct = mSelectionRect;
			int idx = mSelectedColor - 1;
			// Out-of-range indices leave the selection unchanged and raise no change event.
			if (idx < mpc.GetLowerBound(0) || idx > mpc.GetUpperBound(0))
				return;
			rct.Inflate(5, 5);
			// Before the first selection the rectangle has zero width, so there is no old
			// highlight to repaint.
			if (mSelectionRect.Width != 0)
			{
				Invalidate(rct);
			}
			mSelectionRect = GetRectangleFromIndex(mSelectedColor);
			rct = mSelectionRect;
			rct.Inflate(5, 5);
			Invalidate(rct);

			// An empty custom slot keeps its selection and reads as White through SelectedColor.
			if (mpc[idx] == Color.Empty)
			{
				if (SelectedColorChanged != null)
					SelectedColorChanged(this, EventArgs.Empty);
			}
			else
				OnColorChanged(mpc[idx]);
		}

		/// <summary>
		/// Assigning SelectedColor re-enters the setter, which now finds the color in the palette
		/// and returns without calling ChangeSelectionRectangle again.
		/// </summary>
		protected virtual void OnColorChanged(Color c)
		{
			SelectedColor = c;
			if (SelectedColorChanged != null)
				SelectedColorChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Opened for a right-clicked custom slot; OK stores the picked color through
		/// OnColorChanged, and Cancel changes nothing.
		/// </summary>
		protected virtual void OnOpenColorDialog(Color c)
		{
			ColorDialog colorDialog = new ColorDialog();
			colorDialog.Color = c;
			colorDialog.FullOpen = true;
			if (colorDialog.ShowDialog() == DialogResult.OK)
				OnColorChanged(colorDialog.Color);
		}

		internal event EventHandler SelectedColorChanged;

		public Color SelectedColor
		{
			get
			{
				Color color = mpc[mSelectedColor - 1];
				if (color == Color.Empty)
				{
					color = Color.White;
				}
				return ReportDesignHelpers.CheckKnownColors(color);
			}
			// Matching compares RGB only; a match just moves the selection, with no repaint and no
			// event. Black (slot 41) matches before any Empty slot, since Empty also reads as 0,
			// 0, 0. Without a match, the color overwrites the current custom slot, or the first
			// free one when a fixed slot is selected. Setting (10, 20, 30) with slot 5 selected
			// and all custom slots free stores it in slot 49 and selects 49.
			set
			{
				Color clr = value;
				for (int i = 0; i <= mpc.GetUpperBound(0); i++)
				{
					if (mpc[i].R == clr.R && mpc[i].G == clr.G && mpc[i].B == clr.B)
					{
						mSelectedColor = i + 1;
						return;
					}
				}
				if (mSelectedColor < FIRST_CUSTOM_COLOR)
				{
					mSelectedColor = GetFirstFreeCustomColor();
				}
				mpc[mSelectedColor - 1] = clr;
				ChangeSelectionRectangle();
			}
		}

		/// <summary>
		/// Returns true for all four arrow keys, even when already at an edge. Left and Right step
		/// through slot numbers, so Right from slot 8 moves to slot 9 at the start of the next row.
		/// </summary>
		public bool ProcessKey(Keys keys)
		{
			switch (keys)
			{
				case Keys.Down:
					if ((mSelectedColor + 8) < 65)
					{
						mSelectedColor += 8;
						ChangeSelectionRectangle();
					}
					return true;

				case Keys.Up:
					if ((mSelectedColor - 8) > 0)
					{
						mSelectedColor -= 8;
						ChangeSelectionRectangle();
					}
					return true;

				case Keys.Left:
					if (mSelectedColor != 1)
					{
						mSelectedColor--;
						ChangeSelectionRectangle();
					}
					return true;

				case Keys.Right:
					if (mSelectedColor != 64)
					{
						mSelectedColor++;
						ChangeSelectionRectangle();
					}
					return true;
			}
			return false;
		}
	}
}
