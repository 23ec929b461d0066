/*
 * Extends LinkLabel with a border set by edge style and edges, and with a height that follows the
 * wrapped text. It takes its font and alignment from the settings stored for LabelEx, through a
 * ControlRendering built from the service provider. When the width changes, both the preferred
 * size and SetBoundsCore recompute the height by measuring the text at that width.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	[ToolboxItem(false)]
	internal partial class LinkLabelEx : LinkLabel, ILayoutControl, ILayoutIndentable
	{
		public LinkLabelEx(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
			_controlRendering = new ControlRendering(serviceProvider, null);
			_borderEdges = Edges.All;
			_borderEdgeStyle = EdgeStyle.None;
			// Uses the ControlInfo registered for LabelEx, so this control matches plain labels.
			_controlInfo = _controlRendering.ControlInfo(typeof(LabelEx)) as LabelInfo;
			TextAlign = _controlInfo!.TextAlign;
			Font = _controlInfo!.Font;
		}

		public ControlInfo ControlInfo => _controlInfo!;

		public int Indentions
		{
			get
			{
				return _indentions;
			}
			set
			{
				_indentions = value;
			}
		}

		/// <summary>
		/// This value passes straight through to the base class. The border painted in OnPaint
		/// comes from BorderEdgeStyle and BorderEdges instead.
		/// </summary>
		[Obsolete("Please use BorderEdgeStyle and BorderEdges."), EditorBrowsable(EditorBrowsableState.Never)]
		public override BorderStyle BorderStyle
		{
			get { return base.BorderStyle; }
			set { base.BorderStyle = value; }
		}

		public EdgeStyle BorderEdgeStyle
		{
			get { return _borderEdgeStyle; }
			set { _borderEdgeStyle = value; }
		}

		public Edges BorderEdges
		{
			get { return _borderEdges; }
			set { _borderEdges = value; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Builds a new renderer on each paint instead of reusing _controlRendering.
			ControlRendering controlRendering = new ControlRendering(_serviceProvider, null);
			controlRendering.DrawBorder(this, e, BorderEdgeStyle, BorderEdges);
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			Size preferredSize = base.GetPreferredSize(proposedSize);
			int height = SizeControlBasedOffOfText(preferredSize.Height, preferredSize.Width);
			preferredSize.Height = height;
			return preferredSize;
		}

		/// <summary>
		/// Measures the text wrapped at the given width and adds 9px of padding. A measured height
		/// of 15.4 rounds to 15 and gives 24. Empty text returns the height it was given.
		/// </summary>
		private int SizeControlBasedOffOfText(int height, int width)
		{
			if (Text.Length == 0)
			{
				return height;
			}

			using var format = new StringFormat();
			using Graphics graphics = CreateGraphics();
			format.LineAlignment = StringAlignment.Center;
			format.Trimming = StringTrimming.EllipsisCharacter;
			if (RightToLeft == RightToLeft.Yes)
			{
				format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			}

			SizeF sizeF = graphics.MeasureString(Text, Font, width, format);
			return Convert.ToInt32(sizeF.Height) + 9;
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (base.Width != width)
			{
				// Adds Height to the specified flags so that the recomputed height is applied
				// along with the new width.
				specified |= BoundsSpecified.Height;
				height = SizeControlBasedOffOfText(height, width);
			}

			base.SetBoundsCore(x, y, width, height, specified);
		}
	}
}
