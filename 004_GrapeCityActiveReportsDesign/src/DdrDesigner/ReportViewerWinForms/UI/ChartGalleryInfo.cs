using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
	/// <summary>
	/// Represents the information to initialize the ChartGallery user control.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public sealed class ChartGalleryInfo : UIInfoBase, System.IDisposable
	{ 
		/// <summary>
		/// Represents the default spacing between chart types that have a check box next to them.
		/// </summary>
		private const float _defaultCheckBoxSpacing = (float).125;

		/// <summary>
		/// The chart gallery list box.
		/// </summary>
		private readonly ChartGalleryListBoxInfo _chartGalleryListBoxInfo;

		/// <summary>
		/// Initializes a new instance of the ChartGalleryInfo class.
		/// </summary>
		/// <param name="serviceProvider">Service provider.</param>
		/// <param name="controlRendering">Control rendering.</param>
		internal ChartGalleryInfo(System.IServiceProvider serviceProvider, IControlRendering controlRendering)
			: base(controlRendering)
		{
			// This instance owns the list box info and releases it in Dispose.
			_chartGalleryListBoxInfo = new ChartGalleryListBoxInfo(serviceProvider, controlRendering);
		}

		/// <summary>
		/// Represents the spacing between chart types that have a check box next to them.
		/// </summary>
		public int ThreeDControlListBoxSpacing
		{
			get
			{
				// An eighth of an inch, 12 pixels at 96 DPI; recomputed on each read so resolution
				// changes are picked up.
				return ControlRendering.InchesToPixelsY(_defaultCheckBoxSpacing);
			}
		}

 		/// <summary>
		/// Gets the spacing between items in the advanced area.
		/// </summary>
		public int AdvancedButtonControlListBoxSpacing
		{
			get
			{
				// Shares the check box spacing constant, so changing it moves both this and
				// ThreeDControlListBoxSpacing.
				return ControlRendering.InchesToPixelsY(_defaultCheckBoxSpacing);
			}
		}

		/// <summary>
		/// Gets the chart gallery list box.
		/// </summary>
		public ChartGalleryListBoxInfo ListBoxInfo
		{
			get
			{
				return _chartGalleryListBoxInfo;
			}
		}

		/// <summary>
		/// Releases the nested list box info, which in turn disposes the title bar font.
		/// </summary>
		public void Dispose()
		{
			if (_chartGalleryListBoxInfo != null)
			{
				_chartGalleryListBoxInfo.Dispose();
			}
		}

		/// <summary>
		/// Represents the information required to initialize the chart gallery list box.
		/// </summary>
		public sealed class ChartGalleryListBoxInfo : UIInfoBase, System.IDisposable
		{
			/// <summary>
			/// The area title bar information.
			/// </summary>
			private readonly ChartAreaTitleBarInfo _chartAreaTitleBarInfo;

			/// <summary>
			/// The chart type section information.
			/// </summary>
			private readonly ChartTypeSectionInfo _chartTypeSectionInfo;

			/// <summary>
			/// Builds both child infos from the same service provider and rendering object, so they
			/// scale against the same resolution.
			/// </summary>
			public ChartGalleryListBoxInfo(System.IServiceProvider serviceProvider, IControlRendering controlRendering) 
				: base(controlRendering)
			{
				_chartAreaTitleBarInfo = new ChartAreaTitleBarInfo(serviceProvider, controlRendering);
				_chartTypeSectionInfo = new ChartTypeSectionInfo(serviceProvider, controlRendering);
			}

			/// <summary>
			/// Gets the chart type area title bar information.
			/// </summary>
			public ChartAreaTitleBarInfo ChartAreaTitleBarInfo
			{
				get
				{
					return _chartAreaTitleBarInfo;
				}
			}

			/// <summary>
			/// Gets the chart type section information.
			/// </summary>
			public ChartTypeSectionInfo ChartTypeSectionInfo
			{
				get
				{
					return _chartTypeSectionInfo;
				}
			}

			/// <summary>
			/// Only the title bar info is disposed; ChartTypeSectionInfo is not IDisposable and its
			/// font is the shared ListItem font, not one created here.
			/// </summary>
			public void Dispose()
			{
				if (_chartAreaTitleBarInfo != null)
				{
					_chartAreaTitleBarInfo.Dispose();
				}
			}
		}

		/// <summary>
		/// Represents the information required to draw a chart area title bar.
		/// </summary>
		public sealed class ChartAreaTitleBarInfo : UIInfoBase, System.IDisposable
		{
			/// <summary>
			/// Title font.
			/// </summary>
			private System.Drawing.Font _chartAreaTitleFont = null;

			/// <summary>
			/// The left padding for the area title.
			/// </summary>
			private float _paddingLeft = (float).10417;

			/// <summary>
			/// The height of the header.
			/// </summary>
			private float _headerHeight = (float).197917;

			/// <summary>
			/// The service provider parameter is not used by this constructor.
			/// </summary>
			public ChartAreaTitleBarInfo(System.IServiceProvider serviceProvider, IControlRendering controlRendering) 
				: base(controlRendering)
			{
				// Creates a new bold font from the ListHeader family and size; this object owns it
				// and Dispose releases it, so TitleFont must not be used after Dispose.
				_chartAreaTitleFont = new Font(this.ControlRendering.Fonts.ListHeader.FontFamily, this.ControlRendering.Fonts.ListHeader.Size, FontStyle.Bold);
			}

			/// <summary>
			/// Gets the title font.
			/// </summary>
			public Font TitleFont
			{
				get
				{
					return _chartAreaTitleFont;
				}
			}

			/// <summary>
			/// Gets the height of the chart area title bar.
			/// </summary>
			public int ChartAreaTitleBarHeight
			{
				get
				{
					// Roughly 0.198 inch, 19 pixels at 96 DPI.
					return ControlRendering.InchesToPixelsY(_headerHeight);
				}
			}

			/// <summary>
			/// Gets the padding on the left of the area.
			/// </summary>
			public int ChartAreaPaddingLeft
			{
				get
				{
					// Roughly 0.104 inch, 10 pixels at 96 DPI.
					return ControlRendering.InchesToPixelsX(_paddingLeft);
				}
			}

			/// <summary>
			/// After this, TitleFont returns a disposed font object.
			/// </summary>
			public void Dispose()
			{
				if (_chartAreaTitleFont != null)
				{
					_chartAreaTitleFont.Dispose();
				}
			}
		}

		/// <summary>
		/// Represents the information required to initialize a chart type section.
		/// </summary>
		public sealed class ChartTypeSectionInfo : UIInfoBase
		{
			/// <summary>
			/// The font used for the chart type labels.
			/// </summary>
			private System.Drawing.Font _font;

			/// <summary>
			/// The top padding for a chart type section.
			/// </summary>
			private const float _paddingTop = (float).020833;

			/// <summary>
			/// The bottom padding for a chart type section.
			/// </summary>
			private const float _paddingBottom = (float).020833;

			/// <summary>
			/// The left padding for a chart type section.
			/// </summary>
			private const float _paddingLeft = (float).020833;

			/// <summary>
			/// The information for drawing a chart type button.
			/// </summary>
			private readonly ChartTypeButtonInfo _chartTypeButtonInfo;

			/// <summary>
			/// The service provider parameter is passed only to the button info.
			/// </summary>
			public ChartTypeSectionInfo(System.IServiceProvider serviceProvider, IControlRendering controlRendering) 
				: base(controlRendering)
			{
				// Holds the shared ListItem font from ControlRendering rather than a copy, so
				// nothing here disposes it.
				_font = this.ControlRendering.Fonts.ListItem;
				_chartTypeButtonInfo = new ChartTypeButtonInfo(serviceProvider, controlRendering);
			}

			/// <summary>
			/// Gets the font used for the chart type labels.
			/// </summary>
			public Font ChartTypeFont
			{
				get
				{
					return _font;
				}
			}

			/// <summary>
			/// Gets the information for drawing a chart type button.
			/// </summary>
			public ChartTypeButtonInfo ChartTypeButtonInfo
			{
				get
				{
					return _chartTypeButtonInfo;
				}
			}

			/// <summary>
			/// Gets the top padding for a chart type section.
			/// </summary>
			public int ChartTypeSectionPaddingTop
			{
				get
				{
					// Each padding is about a forty-eighth of an inch, 2 pixels at 96 DPI.
					return ControlRendering.InchesToPixelsY(_paddingTop);
				}
			}

			/// <summary>
			/// Gets the bottom padding for a chart type section.
			/// </summary>
			public int ChartTypeSectionPaddingBottom
			{
				get
				{
					return ControlRendering.InchesToPixelsY(_paddingBottom);
				}
			}

			/// <summary>
			/// Gets the left padding for a chart type section.
			/// </summary>
			public int ChartTypeSectionPaddingLeft
			{
				get
				{
					return ControlRendering.InchesToPixelsX(_paddingLeft);
				}
			}
		}

		/// <summary>
		/// Represents the information required for drawing a chart type button.
		/// </summary>
		public sealed class ChartTypeButtonInfo : UIInfoBase
		{
			/// <summary>
			/// The top padding for the text.
			/// </summary>
			private const float _textSpacing = (float).0;

			/// <summary>
			/// The initial width of a standard chart type button.
			/// </summary>
			private const float _initialWidth = (float).52083;

			/// <summary>
			/// The initial height of a standard chart type button.
			/// </summary>
			private const float _initialHeight = (float).625;

			/// <summary>
			/// The initial height of a simple list type chart type button.
			/// </summary>
			private const float _initialSimpleTypesHeight = (float).72919;

			/// <summary>
			/// Holds no state beyond the rendering object; every size is converted on each read.
			/// </summary>
			public ChartTypeButtonInfo(System.IServiceProvider serviceProvider, IControlRendering controlRendering) 
				: base(controlRendering)
			{
			}

			/// <summary>
			/// Gets the top padding for the text.
			/// </summary>
			public int TextSpacing
			{
				get
				{
					return this.ControlRendering.InchesToPixelsY(_textSpacing);
				}
			}

			/// <summary>
			/// Gets the initial height.
			/// </summary>
			public int InitialHeight
			{
				get
				{
					// 0.625 inch, 60 pixels at 96 DPI.
					return this.ControlRendering.InchesToPixelsY(_initialHeight);
				}
			}

			/// <summary>
			/// Gets the initial width.
			/// </summary>
			public int InitialWidth
			{
				get
				{
					// The width is converted with the vertical resolution InchesToPixelsY; about
					// 0.52 inch, 50 pixels at 96 DPI.
					return this.ControlRendering.InchesToPixelsY(_initialWidth);
				}
			}

			/// <summary>
			/// Gets the initial height of the chart simple type buttons
			/// </summary>
			public int InitialSimpleButtonHeight
			{
				get
				{
					// About 0.73 inch, 70 pixels at 96 DPI.
					return this.ControlRendering.InchesToPixelsY(_initialSimpleTypesHeight);
				}
			}
		}
	}
}
