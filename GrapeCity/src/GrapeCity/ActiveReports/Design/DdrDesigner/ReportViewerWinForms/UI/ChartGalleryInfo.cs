using System;
using System.ComponentModel.Design;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    /// <summary>
    /// Provides rendering information about the ChartGallery control.
    /// </summary>
    public sealed class ChartGalleryInfo : UIInfoBase, IDisposable
    {
        /// <summary>
        /// One eighth of an inch, which is 12 pixels at 96 DPI; both spacing properties share it.
        /// </summary>
        private const float _defaultCheckBoxSpacing = 0.125f;
        private readonly ChartGalleryListBoxInfo _chartGalleryListBoxInfo;

        /// <summary>
        /// Initializes an instance of the <see cref="ChartGalleryInfo"/> class.
        /// </summary>
        /// <param name="serviceProvider">The context in which the chart gallery is rendered.</param>
        /// <param name="controlRendering">ControlRenderin to be communicated with.</param>
        public ChartGalleryInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
            : base(controlRendering)
        {
            // The list box info owns a font, so this class is disposable and forwards Dispose to
            // it.
            _chartGalleryListBoxInfo = new ChartGalleryListBoxInfo(serviceProvider, controlRendering);
        }

        /// <summary>
        /// Gets the vertical spacing in pixels between the corresponding and standard view checkbox.
        /// </summary>
        public int ThreeDControlListBoxSpacing
        {
            // Converted on each read so the value follows the current vertical DPI.
            get { return this.ControlRendering.InchesToPixelsY(_defaultCheckBoxSpacing); }
        }

        /// <summary>
        /// Gets the vertical spacing in pixels between the corresponding an advanced button.
        /// </summary>
        public int AdvancedButtonControlListBoxSpacing
        {
            get { return this.ControlRendering.InchesToPixelsY(_defaultCheckBoxSpacing); }
        }

        /// <summary>
        /// Gets the chart gallery control's ListBox info.
        /// </summary>
        public ChartGalleryListBoxInfo ListBoxInfo
        {
            get { return this._chartGalleryListBoxInfo; }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing,
        /// or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Only the nested list box info is released; the shared renderer is not owned here.
            if (this._chartGalleryListBoxInfo != null)
            {
                this._chartGalleryListBoxInfo.Dispose();
            }
        }

        /// <summary>
        /// Provides rendering information about the ListBox control.
        /// </summary>
        public sealed class ChartGalleryListBoxInfo : UIInfoBase, IDisposable
        {
            private readonly ChartAreaTitleBarInfo _chartAreaTitleBarInfo;
            private readonly ChartTypeSectionInfo _chartTypeSectionInfo;

            /// <summary>
            /// Initializes an instance of the <see cref="ChartGalleryListBoxInfo"/> class.
            /// </summary>
            /// <param name="serviceProvider">The context in which the chart gallery is rendered.</param>
            /// <param name="controlRendering">ControlRenderin to be communicated with.</param>
            public ChartGalleryListBoxInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
                : base(controlRendering)
            {
                // The title bar info creates its own bold font, so it must be disposed with this
                // object.
                _chartAreaTitleBarInfo = new ChartAreaTitleBarInfo(serviceProvider, controlRendering);
                // The section info holds no font of its own; its font belongs to the renderer and
                // is not disposed here.
                _chartTypeSectionInfo = new ChartTypeSectionInfo(serviceProvider, controlRendering);
            }

            /// <summary>
            /// Gets the chart area titlebar info.
            /// </summary>
            public ChartAreaTitleBarInfo ChartAreaTitleBarInfo
            {
                get { return this._chartAreaTitleBarInfo; }
            }

            /// <summary>
            /// Gets the chart type area info.
            /// </summary>
            public ChartTypeSectionInfo ChartTypeSectionInfo
            {
                get { return this._chartTypeSectionInfo; }
            }

            /// <summary>
            /// Performs application-defined tasks associated with freeing, releasing,
            /// or resetting unmanaged resources.
            /// </summary>
            public void Dispose()
            {
                // Only the title bar info is disposed because it is the only child that creates a
                // font.
                if (this._chartAreaTitleBarInfo != null)
                {
                    this._chartAreaTitleBarInfo.Dispose();
                }
            }
        }

        /// <summary>
        /// Provides title bar rendering information about the chart gallery's chart area.
        /// </summary>
        public sealed class ChartAreaTitleBarInfo : UIInfoBase, IDisposable
        {
            private Font _chartAreaTitleFont;
            /// <summary>
            /// About 19 pixels at 96 DPI.
            /// </summary>
            private float _headerHeight = 0.197917f;
            /// <summary>
            /// About 10 pixels at 96 DPI.
            /// </summary>
            private float _paddingLeft = 0.10417f;

            /// <summary>
            /// Initializes an instance of the <see cref="ChartAreaTitleBarInfo"/> class.
            /// </summary>
            /// <param name="serviceProvider">The context in which the chart gallery is rendered.</param>
            /// <param name="controlRendering">ControlRenderin to be communicated with.</param>
            public ChartAreaTitleBarInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
                : base(controlRendering)
            {
                // A new bold font based on the renderer's list header font; this object owns it
                // and frees it in Dispose.
                _chartAreaTitleFont = new Font(this.ControlRendering.Fonts.ListHeader.FontFamily,
                    this.ControlRendering.Fonts.ListHeader.Size,
                    FontStyle.Bold);
            }

            /// <summary>
            /// Gets the font for the chart area title.
            /// </summary>
            public Font TitleFont
            {
                get { return this._chartAreaTitleFont; }
            }

            /// <summary>
            /// Gets the height of the titlebar region in chart area.
            /// </summary>
            public int ChartAreaTitleBarHeight
            {
                // Converted on each read so it follows the renderer's vertical DPI.
                get { return this.ControlRendering.InchesToPixelsY(this._headerHeight); }
            }

            /// <summary>
            /// Gets the padding left of text in chart area.
            /// </summary>
            public int ChartAreaPaddingLeft
            {
                get { return this.ControlRendering.InchesToPixelsX(this._paddingLeft); }
            }

            /// <summary>
            /// Performs application-defined tasks associated with freeing, releasing,
            /// or resetting unmanaged resources.
            /// </summary>
            public void Dispose()
            {
                // Disposing frees the font's GDI handle; TitleFont must not be used afterwards.
                if (this._chartAreaTitleFont != null)
                {
                    this._chartAreaTitleFont.Dispose();
                }
            }
        }

        /// <summary>
        /// Provides rendering information about chart type section in ListBox.
        /// </summary>
        public sealed class ChartTypeSectionInfo : UIInfoBase
        {
            /// <summary>
            /// About 2 pixels at 96 DPI, and likewise for the bottom and left padding.
            /// </summary>
            private const float _paddingTop = 0.020833f;
            private const float _paddingBottom = 0.020833f;
            private const float _paddingLeft = 0.020833f;
            private Font _font;
            private readonly ChartTypeButtonInfo _chartTypeButtonInfo;

            /// <summary>
            /// Initializes an instance of the <see cref="ChartTypeSectionInfo"/> class.
            /// </summary>
            /// <param name="serviceProvider">The context in which the chart gallery is rendered.</param>
            /// <param name="controlRendering">ControlRenderin to be communicated with.</param>
            public ChartTypeSectionInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
                : base(controlRendering)
            {
                // Borrowed from the renderer's shared fonts, so this class must not dispose it.
                _font = this.ControlRendering.Fonts.ListItem;
                _chartTypeButtonInfo = new ChartTypeButtonInfo(serviceProvider, controlRendering);
            }

            /// <summary>
            /// Gets the font for the chart type title.
            /// </summary>
            public Font ChartTypeFont
            {
                get { return this._font; }
            }

            /// <summary>
            /// Gets the chart type button info.
            /// </summary>
            public ChartTypeButtonInfo ChartTypeButtonInfo
            {
                get { return this._chartTypeButtonInfo; }
            }

            /// <summary>
            /// Gets the height of top padding in chart type item.
            /// </summary>
            public int ChartTypeSectionPaddingTop
            {
                get { return this.ControlRendering.InchesToPixelsY(_paddingTop); }
            }

            /// <summary>
            /// Gets the height of bottom padding in chart type item.
            /// </summary>
            public int ChartTypeSectionPaddingBottom
            {
                get { return this.ControlRendering.InchesToPixelsY(_paddingBottom); }
            }

            /// <summary>
            /// Gets the height of left padding in chart type item.
            /// </summary>
            public int ChartTypeSectionPaddingLeft
            {
                get { return this.ControlRendering.InchesToPixelsX(_paddingLeft); }
            }
        }

        /// <summary>
        /// Provides rendering information about the ChartTypeButton control.
        /// </summary>
        public sealed class ChartTypeButtonInfo : UIInfoBase
        {
            private const float _textSpacing = 0.0f;
            /// <summary>
            /// About 50 pixels at 96 DPI.
            /// </summary>
            private const float _initialWidth = 0.52083f;
            /// <summary>
            /// 60 pixels at 96 DPI.
            /// </summary>
            private const float _initialHeight = 0.625f;
            /// <summary>
            /// About 70 pixels at 96 DPI, taller than the standard button height.
            /// </summary>
            private const float _initialSimpleTypesHeight = 0.72919f;

            /// <summary>
            /// Initializes an instance of the <see cref="ChartTypeButtonInfo"/> class.
            /// </summary>
            /// <param name="serviceProvider">The context in which the chart type button is rendered.</param>
            /// <param name="controlRendering">ControlRenderin to be communicated with.</param>
            public ChartTypeButtonInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
                : base(controlRendering)
            {
            }

            /// <summary>
            /// Gets the vertical spacing between image and text in pixels.
            /// </summary>
            public int TextSpacing
            {
                // Zero inches, so this is 0 pixels at any DPI.
                get { return this.ControlRendering.InchesToPixelsY(_textSpacing); }
            }

            /// <summary>
            /// Gets the height of ChartTypeButton in pixels.
            /// </summary>
            public int InitialHeight
            {
                get { return this.ControlRendering.InchesToPixelsY(_initialHeight); }
            }

            /// <summary>
            /// Gets the width of ChartTypeButton in pixels.
            /// </summary>
            public int InitialWidth
            {
                // The width is converted with the vertical DPI, so it matches the horizontal scale
                // only when DpiX equals DpiY.
                get { return this.ControlRendering.InchesToPixelsY(_initialWidth); }
            }

            /// <summary>
            /// Gets the height of Simple ChartTypeButton in pixels.
            /// </summary>
            public int InitialSimpleButtonHeight
            {
                get { return this.ControlRendering.InchesToPixelsY(_initialSimpleTypesHeight); }
            }
        }
    }
}
