/*
 * A link label that takes its font and text alignment from the LabelEx theme entry, paints its own
 * border edges after the base label paints, and sizes its height to fit the text wrapped at its
 * width. Height is recalculated both for the preferred size and whenever SetBoundsCore sees a
 * width change.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    [ToolboxItem(false)]
	internal class LinkLabelEx : LinkLabel, ILayoutControl, ILayoutIndentable
	{
		private Edges _borderEdges;
		private EdgeStyle _borderEdgeStyle;
		private readonly IServiceProvider _serviceProvider;
		private readonly ControlRendering _controlRendering;

		public LinkLabelEx(System.IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
			_controlRendering = new ControlRendering(serviceProvider);
			_borderEdges = Edges.All;
			_borderEdgeStyle = EdgeStyle.None;
			// Font and text alignment come from the theme entry for LabelEx.
			_controlInfo = _controlRendering.ControlInfo(typeof(LabelEx)) as LabelInfo;
			TextAlign = _controlInfo.TextAlign;
			Font = _controlInfo.Font;
		}

        public ControlInfo ControlInfo => _controlInfo;
		int _indentions;
        public int Indentions
		{
			get { return _indentions; }
			set { _indentions = value; }
		}

        /// <summary>
        /// Hidden from editors; the border actually painted is chosen by BorderEdgeStyle and
        /// BorderEdges.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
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

		protected override void OnPaint(PaintEventArgs pe)
		{
			base.OnPaint(pe);

			// The border is drawn after the base paint, so it sits on top of the label.
			var rendering = new ControlRendering(_serviceProvider);
			rendering.DrawBorder(this, pe, BorderEdgeStyle, BorderEdges);
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			var preferredSize = base.GetPreferredSize(proposedSize);
			// Only the height is replaced; the width stays as the base label proposes.
			var height = SizeControlBasedOffOfText(preferredSize.Height, preferredSize.Width);
			preferredSize.Height = height;
			return preferredSize;
		}

		private const int TopTextOffset = 9;

        /// <summary>
        /// Empty text keeps the given height. Otherwise the text is measured at the given width, so
        /// a measured height of 15.4 rounds to 15 and adding TopTextOffset gives 24.
        /// </summary>
        private int SizeControlBasedOffOfText(int height, int newWidth)
		{
			if (Text.Length == 0)
				return height;

			using (var stringFormat = new StringFormat())
			{
				using (var graphics = CreateGraphics())
				{
					stringFormat.LineAlignment = StringAlignment.Center;
					stringFormat.Trimming = StringTrimming.EllipsisCharacter;
					if (RightToLeft == RightToLeft.Yes)
					{
						stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
					}
					var stringSize = graphics.MeasureString(Text, Font, newWidth, stringFormat);
					return Convert.ToInt32(stringSize.Height) + TopTextOffset;
				}
			}
		}

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			// Only a width change triggers a new height; adding Height to specified makes the base
			// apply it.
			if (Width != width)
			{
				specified |= BoundsSpecified.Height;

				height = SizeControlBasedOffOfText(height, width);
			}

			base.SetBoundsCore(x, y, width, height, specified);
		}

		private LabelInfo _controlInfo;
	}
}
