/*
 * Designer UI code that lets a user pick colors and build data-visualizer expressions for report
 * items. A tool-strip button opens a color drop-down and turns the pick into an ExpressionInfo: a
 * color name or hex code, an expression typed in a dialog, or a theme color. A minimal
 * type-descriptor context forwards service lookups, and a modal UI type editor edits by running a
 * command on a component's property item provider. A container panel swaps in one visualizer panel
 * by display name. The color-scale and data-bar panels turn their input controls into a
 * function-call expression string, fill those controls back from parsed arguments, and redraw a
 * preview whenever a value or checkbox changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	#region ToolStripColorExpressionSelector
	internal partial class ToolStripColorExpressionSelector : ToolStripDropDownButtonEx
	{
		/// <summary>
		/// Services are looked up first through the given provider and then through the component
		/// itself.
		/// </summary>
		public ToolStripColorExpressionSelector(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
			// The selector starts out holding the known color name White.
			_value = ExpressionInfo.FromString(KnownColor.White.ToString());
			ShowDropDownArrow = false;
		}

		protected override Size DefaultSize => new Size(20, 22);

		/// <summary>
		/// Maps the drop-down's choice to a new value. Returns null when nothing is picked or the
		/// expression dialog is cancelled, and the current value for any choice not handled here.
		/// </summary>
		protected override object SelectValue()
		{
			var editorService = GetService<IWindowsFormsEditorService>();
			if (editorService == null)
			{
				throw new InvalidOperationException("Failed to get WinForms editor service");
			}

			var srvTheme = GetService<ITheme>();

			var color = Color.Empty;
			string themeColor = null;
			// The drop-down fills color and themeColor through their ref parameters, and its
			// Choice result decides which branch builds the value.
			switch (ColorDropDown.DropDown(editorService, srvTheme, ref color, true, ref themeColor, this, true, false))
			{
				case ColorDropDown.Choice.None:
					return null;
				case ColorDropDown.Choice.Color:
				{
					// ColorTranslator.ToHtml gives a name for named colors and "#RRGGBB" for
					// others. It spells light gray as "LightGrey", which is rewritten to
					// "LightGray" below.
					color = DesignerHelper.CheckKnownColors(color);
					themeColor = ColorTranslator.ToHtml(color);
					if (themeColor == "LightGrey")
					{
						themeColor = "LightGray";
					}

					// Transparent is stored as an empty string rather than as a name.
					if (color == Color.Transparent)
					{
						themeColor = "";
					}

					// Hex codes are lowercased with the invariant culture, so #FF8000 becomes
					// #ff8000. Known color names keep their casing.
					if (!color.IsKnownColor)
					{
						themeColor = themeColor.ToLower(CultureInfo.InvariantCulture);
					}

					return ExpressionInfo.FromString(themeColor);
				}
				case ColorDropDown.Choice.Expression:
				{
					var host = GetService<IDesignerHost>();
					if (host == null)
					{
						throw new InvalidOperationException("Failed to get IDesignerHost");
					}

					// The dialog starts from the current value in string form and offers the
					// standard color names as choices.
					var form = new ExpressionForm(host, StandardColors)
					{
						Expression = _value == null ? string.Empty : Converter.ConvertToString(_value)
					};
					var uiService = GetService<IUIService>();
					if (uiService == null)
					{
						throw new InvalidOperationException("Failed to get UI service");
					}

					if (uiService.ShowDialog(form) == DialogResult.Cancel)
					{
						return null;
					}

					return Converter.ConvertFromString(form.Expression);
				}
				case ColorDropDown.Choice.Theme:
				{
					// For a theme pick, the drop-down has already put the theme color's text into
					// themeColor.
					return Converter.ConvertFromString(themeColor);
				}
				default:
					return _value;
			}
		}

		/// <summary>
		/// Builds a new array of color-name expressions on every access.
		/// </summary>
		private static ICollection StandardColors => ColorListBox.GetColors(true).Select(a => ExpressionInfo.FromString(a.Name)).ToArray();

		private ColorTransparentExpressionInfoConverter Converter => new ColorTransparentExpressionInfoConverter();

		internal override object Value
		{
			get => _value;
			// A value that is not an ExpressionInfo throws InvalidCastException. Null is stored as
			// is.
			set => _value = (ExpressionInfo)value;
		}

		/// <summary>
		/// Asks the constructor's provider first and falls back to this component's own GetService
		/// only when that returns null or an object of another type.
		/// </summary>
		private T GetService<T>() where T : class
		{
			var serviceObject = _serviceProvider.GetService(typeof(T)) as T;

			if (serviceObject == null)
			{
				serviceObject = GetService(typeof(T)) as T;
			}

			return serviceObject;
		}
	}
	#endregion ToolStripColorExpressionSelector

	#region ResourceEnumConverter
	internal partial class ResourceEnumConverter : EnumConverter
	{
		private sealed class LookupTable : Dictionary<string, object>
		{
		}
	}
	#endregion ResourceEnumConverter

	#region TypeDescriptorContext
	internal partial class TypeDescriptorContext : ITypeDescriptorContext, IServiceProvider
	{
		/// <summary>
		/// Holds the instance, property and container given to it and forwards every service
		/// request to the wrapped provider.
		/// </summary>
		public TypeDescriptorContext(IServiceProvider serviceProvider, object instance, PropertyDescriptor propertyDescriptor, IContainer container)
		{
			_serviceProvider = serviceProvider;
			Instance = instance;
			PropertyDescriptor = propertyDescriptor;
			Container = container;
		}

		public IContainer Container { get; }

		public object Instance { get; }

		public PropertyDescriptor PropertyDescriptor { get; }

		public object GetService(Type serviceType)
		{
			return _serviceProvider.GetService(serviceType);
		}

		/// <summary>
		/// Always allows the change. OnComponentChanged does nothing, so this context raises no
		/// change notifications.
		/// </summary>
		public bool OnComponentChanging()
		{
			return true;
		}

		public void OnComponentChanged()
		{
		}
	}

	#endregion TypeDescriptorContext
}

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors
{
	internal abstract partial class SmartPanelUiTypeEditor<T> : UITypeEditor where T : IComponent
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>
		/// With no context or no instance, the base editor handles the value. Otherwise Instance is
		/// cast to T, which throws if it is another type.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context == null || context.Instance == null)
			{
				return base.EditValue(context, provider, value);
			}

			var component = (T)context.Instance;
			var provider2 = PropertyItemProvider.Create(component);
			// Editing is done by running the command on the component's property item provider;
			// the incoming value is returned because the command applies the change itself.
			provider2.ExecuteCommand(_commandId, new[] { 0 }, out _);
			return value;
		}
	}
}

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DataVisualizers
{
	#region ColorScalePanel
	internal partial class ColorScalePanel : DataVisualizerBasePanel
	{
		/// <summary>
		/// Invalidate queues the first paint of the color-scale preview.
		/// </summary>
		internal ColorScalePanel(IServiceProvider serviceProvider, IExpressionEvaluatorService expressionEvaluator, ReportItem reportItem)
			: base(serviceProvider, expressionEvaluator)
		{
			_reportItem = reportItem;
			InitializeComponent();
			pbColorScale.Invalidate();
		}

		#region Public Methods
		/// <summary>
		/// With the middle color checked this builds
		/// "=ColorScale3(value,min,mid,max,minColor,midColor,maxColor)" with seven arguments.
		/// Otherwise it builds ColorScale2 with five, dropping the two middle values. SetExpression
		/// reads the arguments back in the same order.
		/// </summary>
		public override string GetExpression()
		{
			var useMiddle = chkColorScaleMiddleColor.Checked;

			if (useMiddle)
			{
				return string.Format(CultureInfo.InvariantCulture, "={0}({1},{2},{3},{4},{5},{6},{7})", "ColorScale3",
					ConvertToExpression((string)_colorScaleValue.ValueAsExpression),
					ConvertToExpression((string)_colorScaleMinimum.ValueAsExpression),
					ConvertToExpression((string)_colorScaleMiddle.ValueAsExpression),
					ConvertToExpression((string)_colorScaleMaximum.ValueAsExpression),
					ConvertToExpression((string)_colorScaleMinimumColor.ValueAsExpression),
					ConvertToExpression((string)_colorScaleMiddleColor.ValueAsExpression),
					ConvertToExpression((string)_colorScaleMaximumColor.ValueAsExpression));
			}
			else
			{
				return string.Format(CultureInfo.InvariantCulture, "={0}({1},{2},{3},{4},{5})", "ColorScale2",
					ConvertToExpression((string)_colorScaleValue.ValueAsExpression),
					ConvertToExpression((string)_colorScaleMinimum.ValueAsExpression),
					ConvertToExpression((string)_colorScaleMaximum.ValueAsExpression),
					ConvertToExpression((string)_colorScaleMinimumColor.ValueAsExpression),
					ConvertToExpression((string)_colorScaleMaximumColor.ValueAsExpression));
			}
		}

		/// <summary>
		/// Seven arguments mean a three-color scale. Any other length is read as the five-argument
		/// form, and fewer than five throws IndexOutOfRangeException. Trace: seven arguments use
		/// indexes 0–6 including both middle slots, while five use 0–4 and skip them.
		/// </summary>
		public override void SetExpression(ExpressionInfo[] data, string containingDataRegion)
		{
			var useMiddle = data.Length == 7;
			var iIndex = 0;
			string error;

			_colorScaleValue.Value = _colorScaleValue.ConvertFromSafely(data[iIndex++], out error);
			_colorScaleMinimum.Value = _colorScaleMinimum.ConvertFromSafely(data[iIndex++], out error);
			if (useMiddle)
				_colorScaleMiddle.Value = _colorScaleMiddle.ConvertFromSafely(data[iIndex++], out error);
			_colorScaleMaximum.Value = _colorScaleMaximum.ConvertFromSafely(data[iIndex++], out error);
			_colorScaleMinimumColor.Value = _colorScaleMinimumColor.ConvertFromSafely(data[iIndex++], out error);
			if (useMiddle)
				_colorScaleMiddleColor.Value = _colorScaleMiddleColor.ConvertFromSafely(data[iIndex++], out error);
			_colorScaleMaximumColor.Value = _colorScaleMaximumColor.ConvertFromSafely(data[iIndex++], out error);

			chkColorScaleMiddleColor.Checked = useMiddle;
			pbColorScale.Invalidate();
		}

		/// <summary>
		/// Only a TextItem has a value to offer; any other report item gives an empty expression.
		/// </summary>
		private ExpressionInfo DetermineReportItemValue()
		{
			if (!(_reportItem is TextItem textItem))
				return ExpressionInfo.FromString(string.Empty);

			return textItem.Value;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Paints the preview and keeps the middle inputs enabled only while the middle color is
		/// checked. Color.FromName gives ARGB 0 for any text that is not a known color name,
		/// including hex codes and expressions, so those previews fall back to Silver, Gainsboro
		/// and WhiteSmoke.
		/// </summary>
		private void DrawColorScaleImage(Graphics g)
		{
			_colorScaleMiddle.Enabled = chkColorScaleMiddleColor.Checked;
			_colorScaleMiddleColor.Enabled = chkColorScaleMiddleColor.Checked;

			var minColor = Color.FromName((string)_colorScaleMinimumColor.ValueAsExpression);
			if (minColor.IsEmpty || minColor.ToArgb() == 0)
				minColor = Color.Silver;
			var middleColor = Color.FromName((string)_colorScaleMiddleColor.ValueAsExpression);
			if (middleColor.IsEmpty || middleColor.ToArgb() == 0)
				middleColor = Color.Gainsboro;
			var maxColor = Color.FromName((string)_colorScaleMaximumColor.ValueAsExpression);
			if (maxColor.IsEmpty || maxColor.ToArgb() == 0)
				maxColor = Color.WhiteSmoke;

			var clientRect = pbColorScale.ClientRectangle;

			// Splits the box into two gradients that meet without gap or overlap. For a width of
			// 101, the lower fill covers x 0–49 and halfPoint is 49. The upper brush then spans x
			// 49–100, and the upper fill is narrowed to x 50–100.
			if (chkColorScaleMiddleColor.Checked)
			{
				clientRect.Width /= 2;

				using (var lgbLower = new LinearGradientBrush(clientRect, minColor, middleColor, LinearGradientMode.Horizontal))
				{
					g.FillRectangle(lgbLower, clientRect);
				}

				var halfPoint = clientRect.Right - 1;
				clientRect = pbColorScale.ClientRectangle;
				clientRect.Width -= (halfPoint - clientRect.Left);
				clientRect.X = halfPoint;

				using (var lgbUpper = new LinearGradientBrush(clientRect, middleColor, maxColor, LinearGradientMode.Horizontal))
				{
					clientRect.Width--;
					clientRect.X++;
					g.FillRectangle(lgbUpper, clientRect);
				}
			}
			else
			{
				using (var lgb = new LinearGradientBrush(clientRect, minColor, maxColor, LinearGradientMode.Horizontal))
				{
					g.FillRectangle(lgb, clientRect);
				}
			}

			// The border is drawn last so it sits on top of both gradients.
			ControlPaint.DrawBorder(g, pbColorScale.ClientRectangle, Color.Black, ButtonBorderStyle.Solid);
		}

		#region Form Events
		private void chkColorScaleMiddleColor_CheckedChanged(object sender, EventArgs e)
		{
			pbColorScale.Invalidate();
		}

		private void ValueChanged(object sender, EventArgs e)
		{
			pbColorScale.Invalidate();
		}

		private void pbColorScale_Paint(object sender, PaintEventArgs e)
		{
			DrawColorScaleImage(e.Graphics);
		}
		#endregion

		#endregion
	}
	#endregion ColorScalePanel

	#region DataBarPanel
	internal partial class DataBarPanel : DataVisualizerBasePanel
	{
		public DataBarPanel(IServiceProvider serviceProvider, IExpressionEvaluatorService expressionEvaluator) : base(
			serviceProvider, expressionEvaluator)
		{
			InitializeComponent();
			// Renders the initial preview from the controls' starting values.
			UpdateDataBarImage();
		}

		#region Public Methods
		/// <summary>
		/// Builds "=DataBar(value,min,max,zero,color)", adding the negative color as a sixth
		/// argument when the alternate color is checked.
		/// </summary>
		public override string GetExpression()
		{
			var withAlternateColor = chkDataBarAlternateColor.Checked;

			if (withAlternateColor)
			{
				return string.Format(CultureInfo.InvariantCulture, "=DataBar({0},{1},{2},{3},{4},{5})",
					ConvertToExpression((string)_dataBarValue.ValueAsExpression),
					ConvertToExpression((string)_dataBarMinimum.ValueAsExpression),
					ConvertToExpression((string)_dataBarMaximum.ValueAsExpression),
					ConvertToExpression((string)_dataBarZero.ValueAsExpression),
					ConvertToExpression((string)_dataBarColor.ValueAsExpression),
					ConvertToExpression((string)_dataBarNegativeColor.ValueAsExpression));
			}
			else
			{
				return string.Format(CultureInfo.InvariantCulture, "=DataBar({0},{1},{2},{3},{4})",
					ConvertToExpression((string)_dataBarValue.ValueAsExpression),
					ConvertToExpression((string)_dataBarMinimum.ValueAsExpression),
					ConvertToExpression((string)_dataBarMaximum.ValueAsExpression),
					ConvertToExpression((string)_dataBarZero.ValueAsExpression),
					ConvertToExpression((string)_dataBarColor.ValueAsExpression));
			}
		}

		/// <summary>
		/// The first five arguments always map to value, minimum, maximum, zero and color, and
		/// fewer than five throws. A negative color is read from index 7 when there are eight
		/// arguments and from index 5 when there are six. Any other length clears the alternate
		/// color. Constant color arguments are evaluated first, so the control receives their plain
		/// value.
		/// </summary>
		public override void SetExpression(ExpressionInfo[] data, string containingDataRegion)
		{
			string error;
			_dataBarValue.Value = _dataBarValue.ConvertFromSafely(data[0], out error);
			_dataBarMinimum.Value = _dataBarMinimum.ConvertFromSafely(data[1], out error);
			_dataBarMaximum.Value = _dataBarMaximum.ConvertFromSafely(data[2], out error);
			_dataBarZero.Value = _dataBarZero.ConvertFromSafely(data[3], out error);
			_dataBarColor.Value = _dataBarColor.ConvertFromSafely(data[4].IsConstant ? data[4].EvalConst(false) : data[4], out error);
			if (data.Length == 8)
			{
				chkDataBarAlternateColor.Checked = true;
				_dataBarNegativeColor.Value = _dataBarNegativeColor.ConvertFromSafely(data[7].IsConstant ? data[7].EvalConst(false) : data[7], out error);
			}
			else if (data.Length == 6)
			{
				chkDataBarAlternateColor.Checked = true;
				_dataBarNegativeColor.Value = _dataBarNegativeColor.ConvertFromSafely(data[5].IsConstant ? data[5].EvalConst(false) : data[5], out error);
			}
			else
				chkDataBarAlternateColor.Checked = false;

			UpdateDataBarImage();
		}
		#endregion

		#region Private Methods


		#region Form Events
		private void ValueChanged(object sender, EventArgs e)
		{
			UpdateDataBarImage();
		}

		private void chkDataBarAlternateColor_CheckedChanged(object sender, EventArgs e)
		{
			UpdateDataBarImage();
		}
		#endregion
		#endregion
		/// <summary>
		/// Builds a preview from the typed values, using fallbacks so a sample always renders.
		/// Numbers are parsed with the current culture. An unparsable minimum becomes 0 and an
		/// unparsable maximum becomes minimum + 100, and reversed bounds are swapped. Example: min
		/// "50" and a blank max give 50–150, and a blank or out-of-range value becomes the midpoint
		/// 100.
		/// </summary>
		private void UpdateDataBarImage()
		{
			_dataBarNegativeColor.Enabled = chkDataBarAlternateColor.Checked;
			float value,
				minimum,
				maximum,
				zero;

			if (!float.TryParse((string)_dataBarMinimum.ValueAsExpression, out minimum))
				minimum = 0;

			if (!float.TryParse((string)_dataBarMaximum.ValueAsExpression, out maximum))
				maximum = minimum + 100;

			if (minimum > maximum)
			{
				var temp = maximum;
				maximum = minimum;
				minimum = temp;
			}

			if (!float.TryParse((string)_dataBarValue.ValueAsExpression, out value))
				value = ((maximum - minimum) * 0.5f) + minimum;

			if (value < minimum || value > maximum)
			{
				value = ((maximum - minimum) * 0.5f) + minimum;
			}

			if (!float.TryParse((string)_dataBarZero.ValueAsExpression, out zero))
				zero = 0;

			// Every argument is passed as a quoted string, and the size is given in inches at 96
			// pixels per inch, so a 192-pixel-wide box is "2in". Format slot 7 holds the function
			// name, and slot 8 the negative color when the alternate color is checked.
			var sampleExpression = chkDataBarAlternateColor.Checked ?
				string.Format(CultureInfo.InvariantCulture, "={7}(\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}in\",\"{6}in\",\"{8}\")", value, minimum, maximum, zero, 
					_dataBarColor.ValueAsExpression, pbDataBar.Width / 96f, pbDataBar.Height / 96f, "DataBar", _dataBarNegativeColor.ValueAsExpression) :
				string.Format(CultureInfo.InvariantCulture, "={7}(\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}in\",\"{6}in\")", value, minimum, maximum, zero,
					_dataBarColor.ValueAsExpression, pbDataBar.Width / 96f, pbDataBar.Height / 96f, "DataBar");

			// A DataVisualizerInfo result is rendered at the box's pixel size and 96 DPI. Any
			// other non-null result is cast to a byte array and decoded as an image. A null result
			// leaves the previous image in place.
			var image = _expressionEvaluator.Evaluate(ExpressionInfo.FromString(sampleExpression));
			if (image is DataVisualizerInfo visualizer)
				pbDataBar.Image = Image.FromStream(visualizer.GetImage(pbDataBar.Width, pbDataBar.Height, 96f, 96f).Stream);
			else if (image != null)
				pbDataBar.Image = Image.FromStream(new MemoryStream((byte[])image));
		}
	}

	#endregion DataBarPanel

	#region DataVisualizerPanel
	internal partial class DataVisualizerPanel : TableLayoutPanel
	{
		public DataVisualizerPanel(IServiceProvider provider, IExpressionEvaluatorService expressionEvaluator, ReportItem reportItem) : base()
		{
			// AutoSize lets the panel grow to fit whichever visualizer is placed in it.
			AutoSize = true;
			_provider = provider;
			_expressionEvaluator = expressionEvaluator;
			_reportItem = reportItem;
		}

		/// <summary>
		/// Replaces the visualizer by display name inside one suspended layout pass. An
		/// unrecognized name keeps the current SelectedVisualizer, which is removed and then added
		/// back at cell 0,0.
		/// </summary>
		public void SetVisualizer(string type)
		{
			this.SuspendLayout();
			Controls.Remove(SelectedVisualizer);
			switch (type)
			{
				case "Color Scale":
					SelectedVisualizer = new ColorScalePanel(_provider, _expressionEvaluator, _reportItem);
					break;
				case "Data Bar":
					SelectedVisualizer = new DataBarPanel(_provider, _expressionEvaluator);
					break;
				case "Range Bar":
					SelectedVisualizer = new RangeBarPanel(_provider, _expressionEvaluator);
					break;
				case "Icon Set":
					SelectedVisualizer = new IconSetPanel(_provider, _expressionEvaluator);
					break;
				case "Gradient":
					SelectedVisualizer = new GradientPanel(_provider, _expressionEvaluator);
					break;
				case "Hatch":
					SelectedVisualizer = new HatchPanel(_provider, _expressionEvaluator);
					break;
				default:
					break;
			}
			Controls.Add(SelectedVisualizer, 0, 0);
			this.ResumeLayout();
		}

		/// <summary>
		/// Disposes the currently selected visualizer panel.
		/// </summary>
		internal void ClearTooltips()
		{
			SelectedVisualizer.Dispose();
		}
	}
	#endregion DataVisualizerPanel
}
