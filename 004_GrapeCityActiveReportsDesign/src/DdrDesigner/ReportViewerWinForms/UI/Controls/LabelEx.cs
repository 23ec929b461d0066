/*
 * A Label whose text alignment and font come from theme control info, with a border drawn on
 * selected edges. It sizes its height to fit its word-wrapped text plus a DPI-scaled top offset.
 * That height is applied both in GetPreferredSize and whenever the width changes in SetBoundsCore.
 * Given a theme manager, it registers itself and unregisters on dispose. It exposes its foreground
 * as the only colourable element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Viewer.Win.Theming;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	/// <summary>
	/// A <see cref="System.Windows.Forms.Label"/> with side borders.
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public partial class LabelEx : Label, ILayoutControl, ILayoutIndentable, IColorableControl
	{
		#region Constructors

		public LabelEx(IServiceProvider serviceProvider, IThemeManager themeManager = null)
		{
			TextFormat = TextFormatFlags.WordBreak;
			_serviceProvider = serviceProvider;
			_controlRendering = new ControlRendering(serviceProvider, themeManager);
			BorderEdges = Edges.All;
			BorderEdgeStyle = EdgeStyle.None;
			// TextAlign and Font are taken from this info, so a null cast result would fail on the
			// next line.
			_controlInfo = _controlRendering.ControlInfo(typeof(LabelEx)) as LabelInfo;
			TextAlign = _controlInfo.TextAlign;
			Font = _controlInfo.Font;
			// The offset is 9 pixels scaled to the current vertical DPI and is added to every
			// measured text height.
			TopTextOffset = _controlRendering.ScaleToCurrentDpiY(9);

			if (themeManager != null)
			{
				themeManager.AddControl(this);
				// Removal is tied to Disposed, so the theme manager does not keep a disposed
				// label.
				Disposed += (a, b) =>
				{
					themeManager.RemoveControl(this);
				};
			}

		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets control info.
		/// </summary>
		public ControlInfo ControlInfo
		{
			get { return _controlInfo; }
		}

		public int Indentions
		{
			get { return _indentions; }
			set
			{
				_indentions = value;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Please use BorderEdgeStyle and BorderEdges.")]
		public override BorderStyle BorderStyle
		{
			get { return base.BorderStyle; }
			set { base.BorderStyle = value; }
		}

		#endregion

		#region Public methods overriding
		
		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);
			
			var controlRendering = new ControlRendering(_serviceProvider, null);
			// The border is drawn after the base paint, so it sits over the label's background and
			// text.
			controlRendering.DrawBorder(this, pe, BorderEdgeStyle, BorderEdges);
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			var result = base.GetPreferredSize(proposedSize);
			// The base width is kept; only the height is replaced by the measured text height.
			var newHeight = SizeControlBasedOffOfText(result.Height, result.Width);
			result.Height = newHeight;
			return result;
		}

		private int SizeControlBasedOffOfText(int height, int width)
		{
			// Empty text keeps the incoming height instead of shrinking to the offset alone.
			if (Text.Length == 0)
				return height;

			// The text is measured at the given width with unlimited height, so it wraps per
			// TextFormat: a 30-pixel text height with a 9-pixel offset gives 39.
			var size = TextRenderer.MeasureText(Text, Font, new Size(width, int.MaxValue), TextFormat);
			var currentHeightBasedOnTextHeight = Convert.ToInt32(size.Height) + TopTextOffset;

			return currentHeightBasedOnTextHeight;
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// A new width can change the wrapping, so the height is recalculated.
			if (Width != width)
			{
				// Height is added to the specified flags, so the recalculated height is applied
				// even when the caller set only the width.
				specified |= BoundsSpecified.Height;
				height = SizeControlBasedOffOfText(height, width);
			}

			base.SetBoundsCore(x, y, width, height, specified);
		}

		#endregion

		#region Public methods
		public IEnumerable<ColorableElement> GetElements()
		{
			return new ColorableElement[]
			{
				new ColorableElement
				{
					ControlType = ControlType.DdrLabel,
					ElementType = ElementType.Foreground,
					ApplyColor = (color) => ForeColor = color
				}
			};

		}

		public IEnumerable<IColorableControl> GetChildControls()
		{
			// The label has no colourable children, so theming stops here.
			return Enumerable.Empty<IColorableControl>();
		}

		#endregion
	}
}
