using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Document.Section.Adapter;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Internal;
using Color = System.Drawing.Color;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;
using TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment;
using VerticalTextAlignment = GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment;
using WrapMode = GrapeCity.ActiveReports.Document.Section.WrapMode;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// Represents the RTF control in the report begin displayed, including text with multiple colors, fonts, and sizes.
	/// </summary>
	[DefaultSize(3, 1.5F)]
	[DefaultProperty("Name"), ToolboxItem(false)]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportRichEditDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[ToolboxBitmap(typeof(Resources), "Resources.RichTextBox.bmp")]
	[LocalizedDescription("Desc_RichTextBox")]
	[LocalizedDisplayName("RichTextBoxDisplayName")]
	public sealed class RichTextBox : ARControl, IRenderableItem
	{
		private Dictionary<int, IRichText> _rtfMap = new Dictionary<int, IRichText>();
		private Dictionary<int, string> _htmlMap = new Dictionary<int, string>();
		private Dictionary<int, string> _rtfContentMap = new Dictionary<int, string>();
		private const float DefaultWidth = 3F;
		private const float DefaultHeight = 1.5F;
		private const float DefaultBulletIndent = 0.5F;
		private const float TwipsPerInch = 1440.0F;
		private const float ContentMargin = 0.027777778F;
		internal bool ConvertHtmlToRtf;

        /// <summary>
        /// Specifies the types of RTF display for the control.
        /// </summary>
        /// <remarks>
        /// When the RtfRenderingType property is set to PNG or Metafile, the control displays the control RTF content as an image instead of as editable text.
        /// </remarks>
        [DefaultValue(RichTextRenderingType.RTF), Category("Behavior")]
        [LocalizedDescription("Desc_RichTextBox_RtfRenderingType")]
        public RichTextRenderingType RtfRenderingType
		{
			get; set;
		}

        /// <summary>
        /// Specifies whether to render RTF as a continuous image across multiple pages.
        /// </summary>
        /// <remarks>
        /// Use with the RtfRenderingType property.
        /// By default, when RtfRenderingType property is set to PNG or Metafile, RTF content will be rendered as continuous image across mutiple pages.
        /// If RtfRenderingType is set to PNG or Metafile, and RenderRtfAsContinuousImage is set to false, 
        /// the RTF content will be cut into multiple one page images when it goes beyond the page boundary.
        /// </remarks>
        [DefaultValue(true), Category("Behavior")]
        [LocalizedDescription("Desc_RichTextBox_RenderRtfAsContinuousImage")]
		public bool RenderRtfAsContinuousImage
		{
			get; set;
		}
        
        private GrapeCity.ActiveReports.Controls.Design.IRichEditDesignTarget _designTarget;
		private bool _autoReplaceFields = true;
		private bool _canShrink = false;
		private Color _backColor = Color.Transparent;
		private bool _canGrow = true;
		private Font _font;
		private float _bulletIndent = DefaultBulletIndent;
		private int _maxLength;
		private Color _foreColor = Color.Black;
		private bool _isMultiLine = true;
		private string _rtf = String.Empty;
		private int _selectionLength;
		private int _selectionStart;
		private string _rtfValueAtReportStart;
		private IRichText _ddword;
		private IContainingBlock _htmlItem;
		string _html;

        int _currentIdentity = 0;
        int _previousIdentity = 0;
        int _identityCounter = 0;

		public RichTextBox() 
		{
			m_size = new SizeF(DefaultWidth, DefaultHeight);
			_font = new Font("Arial", 10F);
			RenderRtfAsContinuousImage = true;
		}

		/// <summary>
		/// An object used to run design-time RTF trace. Internal use only.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Internal use only")]
		public object DesignTarget
		{
			set { _designTarget = value as IRichEditDesignTarget; }
		}

		/// <summary>
		/// Gets the win forms DDWord component that is used for RTF rendering. For WPF reports it always returns null.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public IRichText DDWord
		{
			get
			{
			    if (_ddword != null) return _ddword;

			    // Null is returned off Windows, in cross-platform mode, or when no rich-text
			    // service is registered, so every caller must handle a null DDWord.
			    if (!ReportUtilities.IsWindows)
			        return null;
			    if (CompatibilityMode == CompatibilityModes.CrossPlatform)
			        return null;
			    if (SectionReport.RichTextService == null)
			        return null;

			    _ddword = SectionReport.RichTextService.CreateRichText();
			    _ddword.EnableFields = true;
			    // The lazily created object is registered under the current identity so QuickSave
			    // and QuickLoad find it in the map.
			    _rtfMap[_currentIdentity] = _ddword;

			    return _ddword;
            }
			private set
			{
				_ddword = value;
			}
		}

       

        /// <summary>
        /// Determines whether to automatically replace field codes in the RTF with current field values when the report is rendered.
        /// </summary>
        /// <remarks>
        /// The report must use the Fields collection for field codes to be replaced with this data. A whole RTF field must be aligned with one word, for example, [!Test].
        /// </remarks>  
        [DefaultValue(false), Category("Behavior")]
        [LocalizedDescription("Desc_RichTextBox_AutoReplaceFields")]
		public bool AutoReplaceFields
		{
			get
			{
				return _autoReplaceFields;
			}
			set
			{
				_autoReplaceFields = value;
			}
		}

		/// <summary> 
		/// Returns the current text of the RTF control.
		/// </summary>  
		[Browsable(false), Category("Data"), Localizable(true)]
		[LocalizedDescription("Desc_RichTextBox_Text")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Text
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.Text;

                return DDWord?.Text ?? String.Empty;
            }
			set
			{
				if (_designTarget != null)
				{
					_designTarget.Text = value;
				}
				else
				{
					// SetRtf also drops any HTML content, so assigning Text turns the control back
					// into plain or rich text.
					SetRtf(string.Empty);
                    if (DDWord == null)
                        return;
				    // After an identity change, this instance either gets its own clone of the
				    // rich text or switches to the clone it already had, so setting Text does not
				    // overwrite another instance's content.
				    if (_currentIdentity != _previousIdentity)
				    {
				        if (!_rtfMap.ContainsKey(_currentIdentity))
				            _rtfMap[_currentIdentity] = DDWord.Clone();

				        DDWord = _rtfMap[_currentIdentity];
				    }

				    // CRLF is collapsed to LF before the text is assigned, so each line break
				    // counts as a single character in text positions.
				    DDWord.Text = value?.Replace("\r\n", "\n");
					_rtf = DDWord.RTF;
				}
			}
		}

        /// <summary>
        /// Returns or sets the current text in the RTF control, including RTF codes.
        /// </summary>
        /// <remarks>
        /// The RTF property returns only the text that is currently in the control, not all the text, if Visible = false.
        /// </remarks>   
		[Browsable(false), Category("Data"), Localizable(true)]
		[LocalizedDescription("Desc_RichTextBox_RTF")]
		public string RTF
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.RTF;

				if (!string.IsNullOrEmpty(_rtf))
					return _rtf;

                return DDWord?.RTF ?? String.Empty;
            }
			set
			{
				if (_designTarget != null)
				{
					_designTarget.RTF = value;
				}
				else
				{
					// The raw string is stored before the rich-text object exists, so RTF stays
					// readable through _rtf even when DDWord is null.
					SetRtf(value);

					var ddword = DDWord;
					if (ddword == null)
						return;

					ddword.Clear();
					ddword.RTBWidth = Size.Width;
					ddword.EnableFields = true;
					ddword.ResourceLocator = ResourceLocator;
					ddword.RTF = value;
				}
			}
		}

        /// <summary>
        /// Gets or sets an html text in the RTF control.
        /// </summary>
        /// <remarks>
        /// If you use html text in the RTF control and want to see the result immediately at brick render stage, you should use <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.Common.LayoutIndependentMeasurementWithCanvas"></see> mode. For layout independent mode see <see cref="GrapeCity.ActiveReports.Core.Layout.Measuring.IndependentMeasurementWithCanvas"></see> or <see cref="GrapeCity.ActiveReports.Core.Layout.Measuring.MultiPassIndependentMeasurement"></see>.
        /// </remarks>
        [Browsable(false), Category("Data"), Localizable(true)]
		public string Html
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.Html;

				return _html;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.Html = value;
				}
				else
				{
					LoadHtmlData(value);
				}
			}
		}

		/// <summary>
		/// The containing block collection for the Html content.
		/// </summary>
		[Browsable(false)]
		public GrapeCity.ActiveReports.FormattedText.Layout.Boxes.IContainingBlock HtmlItem
		{
			get { return _htmlItem; }
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the control canGrow when the text requires it. 
		/// </summary>
		/// <remarks>In order to rendering a control with CanGrow property set in continuous style, such as in "Continuous" mode or in "PlainRaw" mode (applied in PDF, TIFF renderers), 
		/// please set <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.Common.ContinuousRenderingFeatureSupport"></see> to support this feature. </remarks>
		[DefaultValue(true), Category("Behavior")]
		[LocalizedDescription("Desc_RichTextBox_CanGrow")]
		public bool CanGrow
		{
			get
			{
				return _canGrow;
			}
			set
			{
				_canGrow = value;
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether the control can shrink if the text ends before the control's lower boundary.
        /// </summary>
        /// <remarks>In order to rendering a control with CanShrink property set in continuous style, such as in "Continuous" mode or in "PlainRaw" mode (applied in PDF, TIFF renderers), 
        /// please set <see cref="GrapeCity.ActiveReports.Extensibility.Rendering.Common.ContinuousRenderingFeatureSupport"></see> to support this feature. </remarks>
        [DefaultValue(false), Category("Behavior")]
        [LocalizedDescription("Desc_RichTextBox_CanShrink")]
		public bool CanShrink
		{
			get { return _canShrink; }
			set
			{
				_canShrink = value;
			}
		}

		/// <summary>
		/// Gets the text metrics provider of the report that contains the control.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITextMetricsProvider MetricsProvider
		{
			get { return ((SectionReport)m_theReport)?.MetricsProvider; }
		}

        private IContainingBlock CreateHtmlItem()
        {
			if (_html == null)
				throw new ArgumentNullException(nameof(_html));
			if (ResourceLocator == null)
				throw new ArgumentNullException(nameof(ResourceLocator));
			if (MetricsProvider == null)
				throw new ArgumentNullException(nameof(MetricsProvider));

			return ContainingBlockFactory.Create(_html, ResourceLocator, MetricsProvider,
				new ResourceImageLocator(ResourceLocator),
				() => new SizeF(Width * TwipsPerInch, Height * TwipsPerInch));
        }

        void SubscribeOnMetricsProviderChanged()
        {
			var sectionReport = m_theReport as SectionReport;
			if (sectionReport == null)
				return;

			// Removing the handler before adding it keeps it registered once, even when this runs
			// many times.
			sectionReport.MetricsProviderChanged -= OnMetricsProviderChanged;
			sectionReport.MetricsProviderChanged += OnMetricsProviderChanged;
        }

        void OnMetricsProviderChanged()
        {
            if (MetricsProvider == null)
                return;
            // The layout is rebuilt only when one already exists, since it depends on the metrics
            // provider.
            if (_htmlItem != null)
                _htmlItem = CreateHtmlItem();
        }

        private void SetRtf(string a)
        {
            _rtf = a;
            _html = null;
            _htmlItem = null;
        }

        internal void Init()
		{
            if (!string.IsNullOrEmpty(_html) && _htmlItem == null)
                LoadHtmlData(_html);
            if (_htmlItem != null)
                return;

            if (RtfRenderingType != RichTextRenderingType.RTF)
                return;

            var ddword = DDWord;
            if (ddword == null)
                return;

            // Cached RTF is pushed into the rich-text object only when that object is empty, so
            // content already loaded or edited there is not overwritten.
            if (!string.IsNullOrEmpty(_rtf) && string.IsNullOrEmpty(ddword.RTF))
            {
                ddword.Clear();
                ddword.RTBWidth = Size.Width;
                ddword.EnableFields = true;
                ddword.ResourceLocator = ResourceLocator;
				ddword.RTF = _rtf;
            }

            // The RTF template is captured once, before any field values are substituted, so every
            // UpdateFieldsValues call can start again from the unreplaced fields. A bound control
            // (one with a DataField) does not keep a template.
            if (string.IsNullOrEmpty(DataField) && ddword.GetFieldsCount() > 0)
            {
                if(string.IsNullOrEmpty(_rtfValueAtReportStart))
                {
                    _rtfValueAtReportStart = ddword.RTF;
                }
            }
            else
            {
                _rtfValueAtReportStart = null;
            }
			
		}

		/// <summary>
		/// Each call hands out the next counter value; the id argument is ignored, so identities
		/// are 1, 2, 3… within this control, and 0 means none has been assigned yet.
		/// </summary>
		void IRenderableItem.NewIdentity(int id)
		{
		    _identityCounter++;
		    _currentIdentity = _identityCounter;
            OnlyForTests_StateChanged?.Invoke("NewIdentity: " + _currentIdentity);
        }

        internal event Action<string> OnlyForTests_StateChanged;

		internal  void UpdateFieldsValues(FieldCollection fields)
		{
            if (_htmlItem != null) return;
			if (RtfRenderingType != RichTextRenderingType.RTF)
				return;

			if (DDWord == null)
				return;
			
			if (AutoReplaceFields)
			{
				// A fresh rich-text object is rebuilt from the captured template, so field codes
				// replaced for the previous record are available again for this one.
				if (_rtfValueAtReportStart != null)
				{
					if (SectionReport.RichTextService == null)
						throw new InvalidOperationException("SOLDENIX.ActiveReports.Win.dll is not available.");
                    DDWord = SectionReport.RichTextService.CreateRichText();
					DDWord.RTBWidth = Size.Width;
					DDWord.EnableFields = true;
					DDWord.ResourceLocator = ResourceLocator;
					DDWord.RTF = _rtfValueAtReportStart;
				}
				DDWord.UpdateRtfFields(fields);
			}
		}

		protected override ControlType ControlType
		{
			get
			{
				return ControlType.RichText;
			}
		}

		protected override RectangleF GetControlBounds(PointF pageOffset, float startPos, float endPos)
		{
			RectangleF rect;
			// Base bounds are used only for native RTF rendering on Windows. HTML and image
			// rendering use the requested slice instead: the full width, and a height of endPos −
			// startPos.
			if (ReportUtilities.IsWindows && CompatibilityMode != CompatibilityModes.CrossPlatform && string.IsNullOrEmpty(_html) && RtfRenderingType == RichTextRenderingType.RTF)
			{
				rect = base.GetControlBounds(pageOffset, startPos, endPos);
			} else
			{
				rect =  RectangleF.Empty;
				rect.X = m_location.X + pageOffset.X;
				rect.Y = m_location.Y + pageOffset.Y + startPos;
				rect.Width = m_size.Width;
				rect.Height = endPos - startPos;
			}
			return rect;
		}
		
		void IRenderableItem.Render(DrawCanvas canvas, PointF offset, float startPos, float endPos)
		{
			PointF location = offset + new SizeF(Location) + new SizeF(0F, startPos);
			if (BackColor != Color.Transparent && BackColor != Color.Empty)
			{
				// A zero-height slice draws no background.
				if (endPos != startPos)
				{
					canvas.BackColor = BackColor;
					canvas.FillRect(location.X, location.Y, m_size.Width, endPos - startPos);
				}
			}
			// Content is inset by the padding, and its width or height is reduced by
			// ContentMargin, which is 1/36 inch, or 40 twips.
			location += new SizeF(PADDING * xMultiplier, PADDING * yMultiplier);
		    if (_htmlItem != null)
		    {
		        EnsureMeasured();
		        canvas.SaveClip();
                canvas.IntersectClip(location.X, location.Y, m_size.Width - ContentMargin * xMultiplier, endPos - startPos - ContentMargin * yMultiplier);
		        var old = _htmlItem.Location;
		        // The HTML layout works in twips (1440 per inch), so a 1.5 inch location becomes
		        // 2160. Subtracting startPos shifts the content up, so that the slice beginning at
		        // startPos is the part that shows inside the clip. The original location is put
		        // back afterwards because the layout object is shared between renders.
		        _htmlItem.Location = new PointF(location.X * TwipsPerInch, (location.Y - startPos) * TwipsPerInch);
		        if (MetricsProvider != null)
		            _htmlItem.Draw(new GraphicsRenderContext(new Rendering.Export.TargetDevice(PageReportModel.TargetDeviceKind.All, Rendering.Export.InteractivityType.BuiltinHyperlinks, null, false, false), new RdfCanvas(canvas, CompatibilityMode), MetricsProvider, RenderersFactory.Instance, null, null, true, true, true));
		        _htmlItem.Location = old;
		        canvas.RestoreClip();
		    }
		    else
		    {
		        // Without HTML, rendering needs the Windows rich-text engine, so off Windows or in
		        // cross-platform mode nothing is drawn apart from the background.
		        if (!ReportUtilities.IsWindows || CompatibilityMode == CompatibilityModes.CrossPlatform)
		            return;

		        canvas.CharacterSpacing = 0;
		        canvas.LineSpacing = 0;
		        canvas.TextAngle = 0;
		        canvas.TextRenderHint = TextRenderHint.None;
		        canvas.VerticalTextAlignment = VerticalTextAlignment.Top;
		        canvas.VerticalText = false;
		        canvas.RightToLeft = false;
		        canvas.TextAlignment = TextAlignment.Left;
		        canvas.WrapMode = WrapMode.WordWrap;
		        if (RtfRenderingType != RichTextRenderingType.RTF)
		        {
			        if (SectionReport.RichTextService == null)
				        throw new InvalidOperationException("SOLDENIX.ActiveReports.Win.dll is not available.");
			        var imageType = RtfRenderingType == RichTextRenderingType.Metafile ? ImageTypes.Metafile : ImageTypes.PNG;
			        // Only PNG is used outside full trust, even when Metafile is requested.
			        if (!ReportUtilities.IsFullTrust)
				        imageType = ImageTypes.PNG;
			        Image image = null;
			        switch (imageType)
			        {
				        case ImageTypes.Metafile:
				        {
					        try
					        {
						        image = SectionReport.RichTextService.RenderMetafile(_rtf, m_size.Width - ContentMargin * xMultiplier, startPos, endPos, DeviceInfo.DpiY);
					        }
					        catch
					        {
						        image = SectionReport.RichTextService.RenderBitmap(_rtf, m_size.Width - ContentMargin * xMultiplier, true, startPos, endPos, DeviceInfo.DpiY);
					        }
					        break;
				        }
				        case ImageTypes.PNG:
				        {
					        var make_transparent = RtfRenderingType == RichTextRenderingType.TransparentPNG;
					        image = SectionReport.RichTextService.RenderBitmap(_rtf, m_size.Width - ContentMargin * xMultiplier, make_transparent, startPos, endPos, DeviceInfo.DpiY);
					        break;
				        }
			        }
			        // The image size is given in pixels, so dividing by its DPI gives inches: for
			        // example, 300 px at 96 DPI is 3.125 in.
			        canvas.DrawImage(image, location.X, location.Y, image.Width / image.HorizontalResolution, image.Height / image.VerticalResolution, "", "", "");
		        }
		        else
		        {
			        if (DDWord != null)
			        {
				        DDWord.Multiline = Multiline;
				        DDWord.RenderToPage(canvas, location, m_size.Width - ContentMargin * xMultiplier, startPos, endPos);
			        }
		        }
            }
		}

		/// <summary>
		/// Measures Html <see cref="IContainingBlock">IContainingBlock</see> by recalculation of the <see cref="FormattedText.Layout.Boxes.Size"/> property.
		/// </summary>
		/// <remarks>
		/// Allows to get the actual size of the html RTF-control by using <see cref="IContainingBlock">IContainingBlock</see> <see cref="FormattedText.Layout.Boxes.Size"/> property.
		/// In <see cref="FormattedText.Layout.Boxes.IContainingBlock">IContainingBlock</see>, the size is not updated when the instance properties change. 
		/// </remarks>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public SizeF EnsureMeasured()
		{
			// A block that already has sorted children is taken as laid out, and its stored size
			// is returned without measuring again.
			if (_htmlItem.HasSortedChildren)
				return _htmlItem.Size;

			_htmlItem.Reset();
			// The available area excludes ContentMargin and is given in twips: a 3 by 1.5 inch
			// control measures in (3 − 1/36) × 1440 = 4280 by (1.5 − 1/36) × 1440 = 2120.
			return _htmlItem.Measure(new SizeF((m_size.Width - ContentMargin * xMultiplier) * TwipsPerInch, (m_size.Height - ContentMargin * yMultiplier) * TwipsPerInch));
		}

		internal override void InternalSizeChanged()
		{
			if (_htmlItem == null)
				return;
			_htmlItem.Reset();
		}

		bool IRenderableItem.SupportsFlexSize()
		{
			return true;
		}

		/// <summary>
		/// The size changes only when the content height differs from the inner height (control
		/// height minus top and bottom padding); in that case newSize.Height becomes the content
		/// height alone. Equal heights return false.
		/// </summary>
		bool IRenderableItem.FlexSize(ref SizeF newSize)
		{
			if (!_canGrow && !_canShrink)
				return false;

			float requiredHeight = 0.0F;
            if (_htmlItem != null)
            {
                // EnsureMeasured returns twips, and dividing by 1440 turns them into inches.
                requiredHeight = EnsureMeasured().Height / TwipsPerInch;
            }
            else
            {
                if (!ReportUtilities.IsWindows || CompatibilityMode == CompatibilityModes.CrossPlatform)
                    return false;
                if (RtfRenderingType != RichTextRenderingType.RTF)
                {
	                if (SectionReport.RichTextService == null)
		                throw new InvalidOperationException("SOLDENIX.ActiveReports.Win.dll is not available.");
	                requiredHeight = SectionReport.RichTextService.MeasureRtf(_rtf, Size.Width - (PADDING * xMultiplier * 2));
                }
                else
                {
                    if (DDWord != null)
                    {
                        DDWord.Multiline = Multiline;
                        requiredHeight = DDWord.GetFormattedHeight(Size.Width - (PADDING * xMultiplier * 2)); // Must take border into account.
                    }
                }
            }

            if (requiredHeight < Size.Height - (PADDING * yMultiplier * 2))
			{
				if (_canShrink)
				{
					newSize.Height = requiredHeight;
					return true;
				}
			}
			else if (requiredHeight > Size.Height - (PADDING * yMultiplier * 2))
			{
				if (_canGrow)
				{
					newSize.Height = requiredHeight;
					return true;
				}
			}
			return false;
		}

		bool IRenderableItem.CalcCut(ref float cutoffHeight)
		{
		    if (_htmlItem != null)
		    {
		        float ch = ContentMargin * yMultiplier;
                if (_htmlItem is ICuttingBlock)
                {
                    EnsureMeasured();
                    // The HTML cut is worked out in twips, inside the area that excludes the
                    // margin; the margin is then added back so the caller receives an inch value
                    // in control coordinates.
                    cutoffHeight = ((ICuttingBlock)_htmlItem).CalcCut((cutoffHeight - ch) * TwipsPerInch) / TwipsPerInch;
                    cutoffHeight += ch;
                }
                return true;
            }
		    
            if (!ReportUtilities.IsWindows || CompatibilityMode == CompatibilityModes.CrossPlatform)
				return true;
            if (RtfRenderingType != RichTextRenderingType.RTF)
            {
				// A continuous image is never split, so the proposed cutoff is accepted as it is.
				if (RenderRtfAsContinuousImage)
					return true;

				if (SectionReport.RichTextService == null)
					throw new InvalidOperationException("SOLDENIX.ActiveReports.Win.dll is not available.");
				var width = Width - (PADDING * xMultiplier * 2);
				var newHeight = SectionReport.RichTextService.CutRtf(RTF, width, cutoffHeight);
				cutoffHeight = newHeight;
            }
			else
            {
				if (DDWord != null)
				{
					// The top padding is taken off before the engine searches for a break, and
					// added back afterwards.
					cutoffHeight = DDWord.CalcCut(Size.Width - (PADDING * xMultiplier * 2), cutoffHeight - (PADDING * yMultiplier));
					cutoffHeight += (PADDING * yMultiplier);
				}
			}
			return true;
		}

		bool IRenderableItem.CanCut(float newCutoffHeight)
		{
		    return true;
        }

		void IRenderableItem.SetDefaultBoundValue(object value)
		{
			// Null or DBNull clears both the RTF and the text.
			if (value == null || value is DBNull)
			{
				RTF = null;
				Text = string.Empty;
				return;
			}

			var html = value as string;
			// Only a value that begins with "<html>" (ignoring leading whitespace and case) is
			// handled as HTML; a string starting with "{" is handled as RTF, and anything else as
			// plain text.
			if (html != null && html.TrimStart().StartsWith("<html>", StringComparison.InvariantCultureIgnoreCase))
			{
				Html = html;
			}
			else
			{
				var str = value.ToString();
				if (str.TrimStart().StartsWith("{"))
				{
					RTF = str;
				}
				else
				{
					Text = str;
				}
			}
		}

		protected override void Dispose(bool bdisposing)
		{
			base.Dispose(bdisposing);
			// The stored maps are cleared before the platform check, but the rich-text objects are
			// disposed only on Windows, since they exist only there.
			SetRtf(String.Empty);
			_htmlMap.Clear();
			_rtfContentMap.Clear();
			if (!ReportUtilities.IsWindows)
				return;
			foreach (var r in _rtfMap.Values)
				r.Dispose();
			_rtfMap.Clear();
		}

        /// <summary> 
        ///  Loads an RTF control from a stream.
        /// </summary> 
        /// <param name="stream">A data stream from which to load RTF.</param>
        /// <param name="type">An optional <see cref="RichTextType"/> value that indicates the type of stream.</param>
        public void Load(Stream stream, RichTextType type)
		{
			if (_designTarget != null)
			{
				_designTarget.LoadFile(stream, type);
				return;
			}
			
			// RTF cannot be loaded without the Windows engine, so the stream is read as plain text
			// instead.
			if (type == RichTextType.Rtf)
				if (!ReportUtilities.IsWindows || CompatibilityMode == CompatibilityModes.CrossPlatform || SectionReport.RichTextService == null || DDWord == null)
					type = RichTextType.Text;

            switch (type)
			{
				case RichTextType.Rtf:
				{
					// The reader leaves the stream open and the position is rewound to 0, so the
					// same bytes can be read again by DDWord.LoadFile. This requires a seekable
					// stream.
					var rtf = new StreamReader(stream, Encoding.UTF8, true, 4096, true).ReadToEnd();
					stream.Position = 0;

					SetRtf(rtf);
					DDWord = SectionReport.RichTextService.CreateRichText();
					DDWord.RTBWidth = Size.Width;
					DDWord.EnableFields = true;
					DDWord.ResourceLocator = ResourceLocator;
					DDWord.LoadFile(stream);
					break;
				}
				case RichTextType.Text:
				{
					// Plain text is wrapped in html and body tags and shown through the HTML path.
					var html = "<html><body>" + System.Net.WebUtility.HtmlEncode(new StreamReader(stream, Encoding.UTF8, true, 4096, true).ReadToEnd()).Replace("\r\n", "<br/>").Replace("\n", "<br/>") + "</body></html>";
					LoadHtmlData(html);
					break;
				}
				case RichTextType.Html:
				{
					var html = new StreamReader(stream, Encoding.UTF8, true, 4096, true).ReadToEnd();
					LoadHtmlData(html);
					break;
				}
			}
		}

		/// <summary>
		/// The report's locator is used only after initialization has finished; before that, or if
		/// it is null, the site service is used.
		/// </summary>
		private ResourceLocator ResourceLocator => (m_theReport as SectionReport is {Initializing: false} sectionReport)
			? sectionReport.ResourceLocator ?? (ResourceLocator)((IComponent)this).Site?.GetService(typeof(ResourceLocator))
			: (ResourceLocator)((IComponent)this).Site?.GetService(typeof(ResourceLocator));

        /// <summary>
        /// Clears the contents from the RTF control. Displays a dialog box during the rendering stage if run in Interactive mode.
        /// </summary>
        [LocalizedDescription("Desc_RichTextBox_Clear")]
        public void Clear() 
		{
			if (_designTarget != null)
			{
				_designTarget.Clear();
				return;
			}

			SetRtf(String.Empty);
			DDWord?.Clear();
		}

		/// <summary>
		/// Overrides the WriteXml method to save the report definition to a file. Called by the ActiveReport classes; not intended for direct use.
		/// </summary>
		/// <param name="controlNode">The XmlElement node to write to.</param>
		protected override bool WriteXml(XmlElement controlNode)
		{
			ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.RTF");
			
			if (!base.WriteXml(controlNode))
				return false;

			if (!_isMultiLine)
				ReportUtilities.WriteBoolAttr(controlNode, "Multiline", _isMultiLine);
			if (!_canGrow)
				ReportUtilities.WriteBoolAttr(controlNode, "CanGrow", _canGrow);
			if (_canShrink)
				ReportUtilities.WriteBoolAttr(controlNode, "CanShrink", _canShrink);
			if (_autoReplaceFields)
				ReportUtilities.WriteBoolAttr(controlNode, "AutoReplaceFields", _autoReplaceFields);
			if (_maxLength != 0)
				ReportUtilities.WriteI4Attr(controlNode, "MaxLength", _maxLength);
			if (_backColor == Color.Transparent)
			{
				ReportUtilities.WriteI4Attr(controlNode, "BackStyle", 0);
			}
			else
			{
				ReportUtilities.WriteI4Attr(controlNode, "BackStyle", 1);
				ReportUtilities.WriteI4Attr(controlNode, "BackColor", ReportUtilities.ColorToRGBInt(_backColor));
			}

			if (RtfRenderingType != RichTextRenderingType.RTF)
			{
				ReportUtilities.WriteStringAttr(controlNode, "RtfRenderingType", RtfRenderingType.ToString());
				ReportUtilities.WriteBoolAttr(controlNode, "RenderRtfAsContinuousImage", RenderRtfAsContinuousImage);
			}
			
			var rtf = _rtf;
			// HTML content gets an RTF copy for the Data element, and the result is also kept in
			// _rtf, so later saves reuse it instead of converting again.
			if (string.IsNullOrEmpty(rtf) && !string.IsNullOrEmpty(_html))
				_rtf = rtf = HtmlToRtf(_html);
			
			if (string.IsNullOrEmpty(rtf))
			{
				// When there is no RTF and no HTML to convert, a minimal empty RTF document is
				// written so the Data element is never empty.
				rtf = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fnil\fcharset0 Arial;}}{\*\generator Msftedit 5.41.21.2510;}\viewkind4\uc1\pard\sa200\sl276\slmult1\lang9\f0\fs22 \par}";
			}
			
			char[] buffer = ReportUtilities.HexCodec.EncodeASCII(rtf);
			StringBuilder rtfdat = new StringBuilder();
			// Sixteen zero characters come before the hex payload; LoadRtfData skips exactly 16
			// characters on read, so this prefix and that offset must change together.
			rtfdat.Append("0000000000000000");
			rtfdat.Append(buffer);
			XmlCDataSection cdataSection = controlNode.OwnerDocument.CreateCDataSection(rtfdat.ToString());
			var dataNode = controlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Data", "");
			dataNode.AppendChild(cdataSection);
			controlNode.AppendChild(dataNode);
			// HTML is written as Base64 of its UTF-8 bytes so markup and any text survive inside
			// the XML element; ReadXml decodes it in the same way.
			if (!string.IsNullOrEmpty(_html))
			{
				var node = controlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Html", "");
				node.InnerText = Convert.ToBase64String(Encoding.UTF8.GetBytes(_html));
				controlNode.AppendChild(node);
			}

			return true;
		}

		/// <summary>
		/// Overrides the ReadXml method to read the object's settings from a file. Called by the ActiveReport classes; not intended for direct use.
		/// </summary>
		/// <param name="controlNode">The XmlElement node to read from.</param>
		protected override bool ReadXml(XmlNode controlNode)
		{
		    if (!base.ReadXml(controlNode))
		    {
		        RaiseOnComponentChanged();
		        return false;
		    }
		    
			// Each field is reset to its default before reading, because WriteXml omits attributes
			// that hold default values; a missing attribute must mean the default, not the
			// previous value.
			_isMultiLine = true;
			PropertyNames2.ReadBool(controlNode, "Multiline", ref _isMultiLine);
			_canGrow = true;
			PropertyNames2.ReadBool(controlNode, "CanGrow", ref _canGrow);
			_canShrink = false;
			PropertyNames2.ReadBool(controlNode, "CanShrink", ref _canShrink);
			// AutoReplaceFields is written only when true, so its absence here means false, even
			// though the field starts as true in a new instance.
			_autoReplaceFields = false;
			PropertyNames2.ReadBool(controlNode, "AutoReplaceFields", ref _autoReplaceFields);
			_maxLength = 0;
			PropertyNames2.ReadInt32(controlNode, "MaxLength", ref _maxLength);
			var colorTemp = 0;
			_backColor = Color.Transparent;
			// BackStyle 1 means opaque; White is used when BackColor is absent. Any other
			// BackStyle leaves the control transparent.
			if (PropertyNames2.ReadInt32(controlNode, "BackStyle", ref colorTemp) && colorTemp == 1)
			{
				_backColor = Color.White;
				if (PropertyNames2.ReadInt32(controlNode, "BackColor", ref colorTemp))
					_backColor = ReportUtilities.RGBIntToColor(colorTemp);
			}

			{
				RtfRenderingType = RichTextRenderingType.RTF;
				var sRtfRenderingType = RichTextRenderingType.RTF.ToString();
				if (PropertyNames2.ReadString(controlNode, "RtfRenderingType", ref sRtfRenderingType))
				{
					// An unknown or misspelled RtfRenderingType name is ignored, leaving RTF
					// rendering; the match ignores case.
					if (Enum.TryParse(sRtfRenderingType, true, out RichTextRenderingType parsedRtfRenderingType))
						RtfRenderingType = parsedRtfRenderingType;
				}
			}
			{
				var val = true;
				PropertyNames2.ReadBool(controlNode, "RenderRtfAsContinuousImage", ref val);
				RenderRtfAsContinuousImage = val;
			}

			string data = null;
			string html = null;

			foreach (XmlNode renderedPage in controlNode.ChildNodes)
			{
			    if (renderedPage.Name == "Data")
			        data = renderedPage.InnerText;
			    if (renderedPage.Name == "Html")
			        html = renderedPage.InnerText;
			}

			// HTML takes precedence over Data: when both are present only the HTML is loaded, and
			// the RTF written beside it is ignored.
			if (!string.IsNullOrEmpty(html))
			{
				var htmlbuffer = Convert.FromBase64String(html);
				var text = Encoding.UTF8.GetString(htmlbuffer);
				LoadHtmlData(text);
			}
			else if (!string.IsNullOrEmpty(data) && data.Length >= 16)
			{
				LoadRtfData(data);
			}

			RaiseOnComponentChanged();
			return true;
		}

		private string HtmlToRtf(string html)
		{
			if (!ReportUtilities.IsWindows)
				return string.Empty;
			// Conversion is tried first through the service and then through a temporary rich-text
			// object; if both fail, an empty string is returned.
			if (SectionReport.RichTextService != null)
			{
				try
				{
					var rtf = SectionReport.RichTextService.HtmlToRtf(html, Size.Width - (PADDING * xMultiplier * 2));
					if (!string.IsNullOrEmpty(rtf))
						return rtf;
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
				}
				try
				{
					using (var rt = SectionReport.RichTextService.CreateRichText())
					{
						rt.RTBWidth = Size.Width;
						rt.EnableFields = true;
						rt.ResourceLocator = ResourceLocator;
						rt.Html = html;
						return rt.RTF;
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
				}	
			}
			return string.Empty;
		}

        private void LoadHtmlData(string html)
        {
            // Any RTF is cleared first, so HTML and RTF content never stay active together.
            SetRtf(String.Empty);
            _html = html;

            if (string.IsNullOrEmpty(html))
                return;
            // When ConvertHtmlToRtf is set, the HTML goes into the rich-text engine; an HTML
            // layout is never built.
            if (ConvertHtmlToRtf)
            {
                if (DDWord == null)
                    return;
                DDWord = SectionReport.RichTextService.CreateRichText();
                DDWord.RTBWidth = Size.Width;
                DDWord.EnableFields = true;
                DDWord.ResourceLocator = ResourceLocator;
                DDWord.Html = html;
            }
            else
            {
	            // Errors while building the HTML layout are ignored, leaving _htmlItem null; the
	            // rich-text engine's HTML import below then serves as the fallback.
	            try
	            {
		            if (MetricsProvider != null)
		            {
						SubscribeOnMetricsProviderChanged();
			            _htmlItem = CreateHtmlItem();
		            }
                }
	            catch (Exception)
	            {
	            }

                if (!ReportUtilities.IsWindows || CompatibilityMode == CompatibilityModes.CrossPlatform || SectionReport.RichTextService == null || DDWord == null)
                    return;
                try
                {
                    DDWord = SectionReport.RichTextService.CreateRichText();
                    DDWord.RTBWidth = Size.Width;
                    DDWord.EnableFields = true;

                    if (_htmlItem == null)
                        DDWord.Html = html;
                }
                catch (Exception)
                {
                }
            }
        }

		private void LoadRtfData(string data)
		{
			if (String.IsNullOrEmpty(data))
				return;
			if (data.Length < 16)
				return;

			// The first 16 characters of the "Data" text are a fixed prefix written by WriteXml;
			// only the hex after them is decoded, so input shorter than 16 characters is ignored.
			var ms = ReportUtilities.HexCodec.ConvertToStream(data, 16);
			var chars = new char[ms.Length];
			var buffer = new byte[ms.Length];
			ms.Read(buffer, 0, (int) ms.Length);
			// Each decoded byte becomes one char, so the stored RTF is treated as single-byte
			// text; a zero byte is turned into a space so the string holds no embedded nulls.
			for (var i = 0; i < ms.Length; i++)
			{
				var ch = (char) buffer[i];
				if (ch == 0)
					ch = ' ';
				chars[i] = ch;
			}
			_rtf = new string(chars);

			if (DDWord == null)
				return;
			DDWord.Clear();
			DDWord.RTF = _rtf;
		}

		protected override void QuickSave(System.IO.BinaryWriter binWriter)
        {
			base.QuickSave(binWriter);
			binWriter.Write(_isMultiLine);
			binWriter.Write(_canGrow);
			binWriter.Write(_canShrink);
			binWriter.Write(_autoReplaceFields);
			binWriter.Write(_maxLength);
			binWriter.Write(_backColor.ToArgb());
            // The identity is written after the common state; QuickLoad reads the fields in
            // exactly this order, so both lists must change together.
            binWriter.Write(_currentIdentity);

			if (_htmlItem != null)
			{
				// Per-identity content is kept in memory maps keyed by _currentIdentity rather
				// than in the stream; only the key goes through binWriter.
				if (!_htmlMap.ContainsKey(_currentIdentity) || _currentIdentity != _previousIdentity)
					_htmlMap[_currentIdentity] = _html;
				return;
			}
            if (!ReportUtilities.IsWindows || CompatibilityMode == CompatibilityModes.CrossPlatform)
                return;
            if (RtfRenderingType != RichTextRenderingType.RTF)
			{
				if (!string.IsNullOrEmpty(_rtf))
					_rtfContentMap[_currentIdentity] = _rtf;
                return;
            }
		    if (DDWord != null)
		    {
		        // A clone is stored per identity so that later edits to DDWord, such as field
		        // replacement, do not change a snapshot already taken for another instance. The
		        // old clone is disposed before it is replaced, because the map owns these objects;
		        // Dispose also frees them.
		        if (!_rtfMap.ContainsKey(_currentIdentity))
		            _rtfMap[_currentIdentity] = DDWord.Clone();
                else if(_currentIdentity != _previousIdentity && _rtfMap[_currentIdentity] != DDWord)
                {
		            _rtfMap[_currentIdentity].Dispose();
                    _rtfMap[_currentIdentity] = DDWord.Clone();
                }
            }
            OnlyForTests_StateChanged?.Invoke("QuickSave: " + _currentIdentity);
        }

		internal void OnlyForTests_QuickSave(BinaryWriter binWriter)
		{
			QuickSave(binWriter);
		}

		protected override void QuickLoad(System.IO.BinaryReader binReader)
        {
            var oldDDBoad = DDWord;
		    if (OnlyForTests_StateChanged != null)
                OnlyForTests_StateChanged?.Invoke("QuickLoad1: " + _currentIdentity);

			base.QuickLoad(binReader);
			_isMultiLine = binReader.ReadBoolean();
			_canGrow = binReader.ReadBoolean();
			_canShrink = binReader.ReadBoolean();
			_autoReplaceFields = binReader.ReadBoolean();
			_maxLength = binReader.ReadInt32();
			_backColor = Color.FromArgb(binReader.ReadInt32());
			// A stored ARGB equal to Transparent is mapped back to the named Color.Transparent,
			// because equality checks elsewhere compare against that named value, and a color
			// rebuilt from ARGB does not compare equal to it.
			if (_backColor.ToArgb() == Color.Transparent.ToArgb())
				_backColor = Color.Transparent;
            // The previous identity is kept so QuickSave and the Text setter can tell that this
            // control now belongs to a different rendered instance and must not reuse that
            // instance's rich-text object.
            _previousIdentity = _currentIdentity;
            _currentIdentity = binReader.ReadInt32();

            if (_htmlItem != null)
            {
				// The HTML layout is rebuilt only when the stored HTML differs from the current
				// HTML, because creating it means parsing and measuring the whole document again.
				if (_htmlMap.TryGetValue(_currentIdentity, out var html) && _html != html)
				{
					_html = html;
					if (MetricsProvider != null)
					{
						SubscribeOnMetricsProviderChanged();
						_htmlItem = CreateHtmlItem();
					}
				}
				return;
            }
            if (!ReportUtilities.IsWindows || CompatibilityMode == CompatibilityModes.CrossPlatform)
                return;
            if (RtfRenderingType != RichTextRenderingType.RTF)
            {
                if (_rtfContentMap.TryGetValue(_currentIdentity, out var rtfContent))
                    _rtf = rtfContent;
                return;
            }
            // If no snapshot exists for this identity, the current DDWord stays in place.
            if (_rtfMap.TryGetValue(_currentIdentity, out var ddword))
                DDWord = ddword;
		    if (OnlyForTests_StateChanged != null)
		    {
                OnlyForTests_StateChanged.Invoke("QuickLoad2: " + _currentIdentity);
                if (DDWord != oldDDBoad)
                    OnlyForTests_StateChanged.Invoke("QuickLoad3: ddword was updated");
            }
            
        }

		internal void OnlyForTests_QuickLoad(BinaryReader binReader)
		{
			QuickLoad(binReader);	
		}

		/// <summary>
		/// Gets or sets the background color for the RTF control.
		/// </summary>
		[TypeConverter(typeof(TransparentColorConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[LocalizedDescription("Desc_RichTextBox_BackColor")]
		[DefaultValue(typeof(System.Drawing.Color), "Transparent"), Category("Appearance")]
		public System.Drawing.Color BackColor
		{
			get
			{
				return _backColor;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.BackColor = value;
				}
				_backColor = value;
			}
		}

		/// <summary>
		/// Gets or sets the text color for the control.
		/// </summary>
		[Browsable(false)]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Internal.ColorConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[LocalizedDescription("Desc_RichTextBox_ForeColor")]
		[DefaultValue(typeof(System.Drawing.Color), "Black"), Category("Appearance")]
		public System.Drawing.Color ForeColor
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.ForeColor;
				return _foreColor;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.ForeColor = value;
				}
				else
				{
					_foreColor = value;
				}
			}
		}

        /// <summary>
        /// Gets or sets the font applied to the text displayed by the control.
        /// </summary>
        [Browsable(false)]
        [Category("Appearance"), LocalizedDescription("Desc_RichTextBox_Font")]
		public Font Font
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionFont;
				return _font;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionFont = value;
				}
				else
				{
					_font = value;
				}
			}
		}

        /// <summary>
        /// Gets or sets the distance, in inches, between the bullet and the text that follows it.
        /// </summary>
        /// <remarks>
        /// To bullet paragraphs in the control's contents, set the SelectionBullet property to true.
        /// </remarks>
        [Browsable(false)]
		[DefaultValue(0.5f), Category("Behavior"), LocalizedDescription("Desc_RichTextBox_BulletIndent")]
		public float BulletIndent
		{
			get
			{
				return _bulletIndent;
			}
			set
			{
				_bulletIndent = value;
			}
		}

        /// <summary>
        /// Gets or sets the maximum number of characters that can be entered in the control.
        /// </summary>
        /// <remarks>
        /// Set the MaxLength property to limit the number of characters entered into the rich-text box at the time of rendering.
        /// Setting the MaxLength to 0 implies that there is no limit to the amount of text you can enter.
        /// To get the length of the text in the control, use the Length  property of the SelectedText property.
        /// A negative value is treated as 0.
        /// </remarks>
        [Browsable(false), DefaultValue(0), Category("Data"), LocalizedDescription("Desc_RichTextBox_MaxLength")]
		public int MaxLength
		{
			get
			{
				return _maxLength;
			}
			set
			{
				_maxLength = value;
				if (_maxLength < 0)
					_maxLength = 0;
			}
		}

        /// <summary>
        /// Gets or sets the alignment of the selected paragraphs in the RTF control.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(typeof(TextAlignment), "Left"), Category("Behavior"), LocalizedDescription("Desc_RichTextBox_SelectionAlignment")]
		public TextAlignment SelectionAlignment
		{
			get
			{
				if (_designTarget == null)
					return TextAlignment.Left;
				return _designTarget.SelectionAlignment;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionAlignment = value;
				}
				else
				{
					// Alignment is applied only to a non-empty selection. The codes passed on are
					// 0 left, 1 center, 2 right and 3 justify.
					if (SelectionLength <= 0)
						return;
					byte justify;
					switch (value)
					{
						case TextAlignment.Right:
							justify = 2;
							break;
						case TextAlignment.Center:
							justify = 1;
							break;
						case TextAlignment.Justify:
							justify = 3;
							break;
						default:
							justify = 0;
							break;
					}
					DDWord?.SetJustify(SelectionStart, SelectionLength, justify);
				}
			}
		}

        /// <summary>
        ///  Determines whether pressing Enter in a report control will carry the insertion point to the start of a new line.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(true), Category("Behavior"), LocalizedDescription("Desc_RichTextBox_Multiline")]
		public bool Multiline
		{
			get
			{
				return _isMultiLine;
			}
			set
			{
				_isMultiLine = value;
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether bullets are applied to selected paragraphs in a RTF control.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Appearance"), LocalizedDescription("Desc_RichTextBox_SelectionBullet")]
		public bool SelectionBullet
		{
			get
			{
				return _designTarget != null && _designTarget.SelectionBullet;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionBullet = value;
				}
				else
				{
					var ddword = DDWord;
					if (ddword == null)
						return;
					var start = ddword.GetParagraphStartPosition(SelectionStart);
					if (value)
					{
						// A bullet is inserted as '·' followed by a tab, both in the Symbol font;
						// if the paragraph already begins with '·', only that character's font is
						// set.
						if (ddword.GetTextLength() == 0 || ddword.GetText(start, 1)[0] != '·')
						{
							ddword.ExternalInsertChar(start, '·');
							ddword.ExternalInsertChar(start + 1, '\t');
							ddword.SetFontName(start, 2, "Symbol");
						}
						else
						{
							ddword.SetFontName(start, 1, "Symbol");
						}
					}
					else
					{
						if (ddword.GetTextLength() < 1)
							return;
						// A bullet is removed only when the '·' is in the Symbol font; the tab
						// after it is removed with it.
						if (ddword.GetText(start, 1)[0] == '·' && ddword.GetFontName(start, 1) == "Symbol")
						{
							if (ddword.GetTextLength() >= 2 && ddword.GetText(start + 1, 1)[0] == '\t')
								ddword.ExternalDeleteChars(start, 2);
							else
								ddword.ExternalDeleteChars(start, 1);
						}
					}
				}
			}
		}

        /// <summary>
        /// Gets or sets the vertical offset of the selected text from the RTF control's baseline
        /// </summary>
        /// <remarks>
        /// Use to manually create a superscript or subscript without, for example, editing the text’s RTF.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Behavior"), LocalizedDescription("Desc_RichTextBox_SelectionCharOffset")]
		public float SelectionCharOffset
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionCharOffset;

                return DDWord?.GetCharOffset(SelectionStart, SelectionLength) ?? 0.0F;
            }
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionCharOffset = value;
				}
				else
				{
					DDWord?.SetCharOffset(SelectionStart, SelectionLength, value);
				}
			}
		}

        /// <summary>
        /// Gets or sets the text color of the current text selection or insertion point.
        /// </summary>

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Appearance"), LocalizedDescription("Desc_RichTextBox_SelectionColor")]
		public System.Drawing.Color SelectionColor
		{
			get
			{
				if (_designTarget != null)
				{
					return _designTarget.ForeColor;
				}
                var oColor = DDWord?.GetTextColor(SelectionStart, SelectionLength);
				if (oColor == null)
					return Color.Empty;
				if (oColor is Color)
					return (Color) oColor;
				var nColor = Color.FromArgb((int) oColor);
				return nColor.A != 0 ? nColor : Color.Transparent;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.ForeColor = value;
				}
				else
				{
                    DDWord?.SetTextColor(SelectionStart, SelectionLength, value);
				}
			}
		}

        /// <summary>
        /// Gets or sets the background color for the current selection or for text entered (in the RTF control) after specifying the SelectionBackColor property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Appearance"), LocalizedDescription("Desc_RichTextBox_SelectionBackColor")]
		public System.Drawing.Color SelectionBackColor
		{
			get
			{
				if (_designTarget != null)
				{
					return _designTarget.SelectionBackColor;
				} 
                if (DDWord == null)
                    return Color.Transparent;
				object oColor = DDWord.GetTextBackColor(SelectionStart, SelectionLength);
				Color nColor = oColor == null ? Color.Empty : oColor is Color ? (Color) oColor : Color.FromArgb((int) oColor);
				return nColor.A != 0 ? nColor : Color.Transparent;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionBackColor = value;
				}
				else
				{
                    DDWord?.SetTextBackColor(SelectionStart, SelectionLength, value);
                }
			}
		}

        /// <summary>
        /// Gets or sets whether the text in the selection is protected.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Behavior"), ObsoleteAttribute("Do not use!"), LocalizedDescription("Desc_RichTextBox_SelectionProtected")]
		public bool SelectionProtected
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionProtected;

                return DDWord?.GetProtected(SelectionStart, SelectionLength) ?? false;
            }
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionProtected = value;
				} 
				else
				{
					DDWord?.SetProtected(SelectionStart, SelectionLength, value);
				}
			}
		}

        /// <summary>
        /// Gets or sets the font of the current text selection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Appearance"), LocalizedDescription("Desc_RichTextBox_SelectionFont")]
		public Font SelectionFont
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionFont;

			    return DDWord?.GetFont(SelectionStart, SelectionLength) ?? Font;
            }
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionFont = value; 
				}
                else
                {
                    DDWord?.SetFont(SelectionStart, SelectionLength, value);
                }
			}
		}

        /// <summary>
        /// Gets or sets the specified position in the text.
        /// </summary>
        /// <remarks>
        /// Use SelectionStart in conjunction with the SelectionLength property to manipulate specified segments of text;
        /// for example, to set text color, font, hanging indent, or paragraph alignment.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Behavior"), LocalizedDescription("Desc_RichTextBox_SelectionStart")]
		public int SelectionStart
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionStart;
				
				return _selectionStart;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionStart = value;
				} 
				else
				{
					var ddword = DDWord;
					if (ddword == null)
						return;

					_selectionStart = value;

					// The start is clamped to the text length; the value is not stored when DDWord
					// is null.
					if (_selectionStart > ddword.GetTextLength())
						_selectionStart = ddword.GetTextLength();
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of characters selected in the text in the control.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Data"), LocalizedDescription("Desc_RichTextBox_SelectionLength")]
		public int SelectionLength
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionLength;
				
				return _selectionLength;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionLength = value;
				} 
				else
				{
					if (!ReportUtilities.IsWindows || CompatibilityMode == CompatibilityModes.CrossPlatform || DDWord == null)
						return;
				
					_selectionLength = value;

					// The length is clamped so the selection ends at the end of the text.
					var text_length = DDWord.GetTextLength();
					if (_selectionStart + _selectionLength > text_length)
						_selectionLength = text_length - _selectionStart;
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Appearance"), LocalizedDescription("Desc_RichTextBox_SelectionIndent")]
		public float SelectionIndent
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionIndent;

				return DDWord?.GetIndent(IndentType.Left, SelectionStart) ?? 0.0F;
            }
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionIndent = value;
				}
				else
				{
                    DDWord?.SetIndent(IndentType.Left, SelectionStart, SelectionLength, value);
				}
			}
		}

        /// <summary>
        /// Gets or sets the right indentation of the selection.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ Category("Appearance"), LocalizedDescription("Desc_RichTextBox_SelectionRightIndent")]
		public float SelectionRightIndent
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionRightIndent;

				return DDWord?.GetIndent(IndentType.Right, SelectionStart) ?? 0.0F;
            }
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionRightIndent = value;
				} 
				else
				{
					DDWord?.SetIndent(IndentType.Right, SelectionStart, SelectionLength, value);
                }
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Appearance"), LocalizedDescription("Desc_RichTextBox_SelectionHangingIndent")]
		public float SelectionHangingIndent
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionHangingIndent;

				var ddword = DDWord;
				if (ddword == null)
					return 0.0F;
				// Hanging indent is stored negated in the engine, so the value is flipped both
				// when read and when written.
				return -ddword.GetIndent(IndentType.Hanging, SelectionStart);
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionHangingIndent = value;
				} 
				else
				{
					DDWord?.SetIndent(IndentType.Hanging, SelectionStart, SelectionLength, -value);
				}
			}
		}

        /// <summary>
        /// Returns or sets a string containing the currently selected text in the RTF control.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Data"), Localizable(true), LocalizedDescription("Desc_RichTextBox_SelectedText")]
		public string SelectedText
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectedText;

                return DDWord?.GetText(_selectionStart, _selectionLength) ?? String.Empty;
            }
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectedText = value;
				} 
				else
				{
					if (DDWord != null)
					{
						if (value != null)
						{
							DDWord.SetPosition(_selectionStart);
							if (_selectionLength > 0)
								DDWord.ExternalDeleteChars(_selectionStart, _selectionLength);
							DDWord.ExternalInsertString(value);
						}
					}
				}
			}
		}

		/// <summary> 
		/// Loads an RTF control from a file.
		/// </summary> 
		/// <param name="fileName">The path of the file to load; its extension determines the type of content.</param>
		/// <remarks>LoadFile automatically clears existing text and replaces it with the data stream. To add data while retaining existing text, set SelectionStart, SelectionLength to the end of the buffer and assign the SelectedText an empty string value.</remarks>
		[EditorBrowsable(EditorBrowsableState.Never), LocalizedDescription("Desc_RichTextBox_LoadFile")]
		public void LoadFile(string fileName)
		{
			using (var fs = File.OpenRead(fileName))
				Load(fs, DetectType(fileName));
		}

        /// <summary> 
        /// Loads an RTF control from the stream
        /// </summary> 
        /// <param name="stream"> A data stream from which to load RTF.</param>
        /// <remarks>LoadFile automatically clears existing text and replaces it with the data stream. To add data while retaining existing text, set SelectionStart, SelectionLength to the end of the buffer and assign the SelectedText an empty string value.</remarks>
        [EditorBrowsable(EditorBrowsableState.Never), LocalizedDescription("Desc_RichTextBox_LoadFile")]
		public void LoadFile(Stream stream)
		{
			Load(stream, RichTextType.Rtf);
		}

		/// <summary>
		/// Inserts the specified field name into the RTF control at the current cursor location.
		/// </summary>
		/// <param name="fieldName">The name of the field to insert.</param>
		[EditorBrowsable(EditorBrowsableState.Never), LocalizedDescription("Desc_RichTextBox_InsertField")]
		public void InsertField(string fieldName)
		{
			if (DDWord == null)
				return;
			if (string.IsNullOrEmpty(fieldName) || fieldName.Trim().Length == 0)
				return;
			SelectionLength = 0;
			// The field is inserted as "[!name]", the form the field replacement recognizes.
			SelectedText = string.Format("[!{0}]", fieldName);
			SelectionLength = fieldName.Length;
			DDWord.PrepareFields();
		}

		/// <summary>
		/// Replaces a field name with given text.
		/// </summary>
		/// <param name="fieldName">The name of the field.</param>
		/// <param name="replaceText">The text to place in a field.</param>
		[EditorBrowsable(EditorBrowsableState.Never), LocalizedDescription("Desc_RichTextBox_ReplaceField")]
		public void ReplaceField(string fieldName, string replaceText)
		{
            DDWord?.ReplaceField(fieldName, replaceText ?? "");
		}

        /// <summary>
        /// Searches the RTF control for any one of a set of characters.
        /// </summary>
        /// <param name="characterSet">An array of characters to search for.</param>
        /// <returns>The position in the RTF control of the first occurrence of any one of the characters in the specified array. If no characters are found, -1.</returns>
        [EditorBrowsable(EditorBrowsableState.Never), LocalizedDescription("Desc_RichTextBox_Find")]
        public int Find(char[] characterSet)
		{
            return DDWord?.Find(characterSet) ?? -1;
        }

        /// <summary>
        /// Searches the text for a string.
        /// </summary>
        /// <param name="str">A string to search for.</param>
        /// <returns>The position at which a string appears within the text. If no characters are found, -1.</returns>
        [EditorBrowsable(EditorBrowsableState.Never), LocalizedDescription("Desc_RichTextBox_Find")]
        public int Find(string str)
		{
            return DDWord?.Find(str, 0) ?? -1;
        }

        /// <summary>
        /// Searches the text for a string.
        /// </summary>
        /// <param name="str">A string to search for in the text.</param>
        /// <param name="start">The position at which to begin the search.</param>
        /// <returns>The position at which a string appears within the text. If no characters are found, -1.</returns>
        [EditorBrowsable(EditorBrowsableState.Never), LocalizedDescription("Desc_RichTextBox_Find")]
        public int Find(string str, int start)
		{
            return DDWord?.Find(str, start) ?? -1;
        }

        /// <summary>
        /// Searches the text for a string.
        /// </summary>
        /// <param name="str">A string to search for in the text.</param>
        /// <param name="start">The position at which to begin the search.</param>
        /// <param name="findOptions">The options for the search.</param>
        /// <returns>The position at which a string appears within the text. If no characters are found, -1.</returns>
        [EditorBrowsable(EditorBrowsableState.Never), LocalizedDescription("Desc_RichTextBox_Find")]
        public int Find(string str, int start, FindOptions findOptions)
        {
            return DDWord?.Find(str, start, findOptions) ?? -1;
        }

		/// <summary>
		/// Specifies the format of files to be loaded into the RTF control.
		/// </summary>
		[Obsolete("Do not use it!")]
		public enum RichTextStreamType
		{
			PlainText,
			UnicodePlainText,
			RichText
		}

		/// <summary>
		/// Specifies options to use when searching for text in the RTF control.
		/// </summary>
		[Flags]
		public enum FindOptions
		{
			None = 0x0000,
			MatchCase = 0x0001,
			Reverse = 0x0002,
			/// <summary>
			/// WholeWord is 3, so its bits overlap MatchCase and Reverse.
			/// </summary>
			WholeWord = 0x0003
		}


		private sealed class ResourceImageLocator : IImageLocatorService
		{
			private readonly ResourceLocator _resourceLocator;

			public ResourceImageLocator(ResourceLocator resourceLocator)
			{
				this._resourceLocator = resourceLocator;
			}

			ImageInfo IImageLocatorService.GetImageData(GrapeCity.ActiveReports.Extensibility.Layout.ILayoutArea area, bool forPreview)
			{
				return new ImageInfo();
			}

			ImageInfo IImageLocatorService.GetImageData(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IImage image, bool forPreview)
			{
				if (this._resourceLocator != null && image != null)
				{
					if (image.Source == PageReportModel.ImageSource.External)
					{
						string val = image.Value as string;
						if (val != null)
						{
							Resource resource = this._resourceLocator.GetResource(new ResourceInfo(val, ResourceType.Image));

							if (resource.Value != null)
							{
								var data = new byte[resource.Value.Length];
								resource.Value.Read(data, 0, data.Length);
								return GrapeCity.ActiveReports.ReportsCore.Tools.ImageConverterService.InstanceExport.Convert(new ImageInfo(new MemoryStream(data), ImageHelper.GetMimeType(data)));
							}
						}
					}
				}

				return new ImageInfo();
			}

			ImageInfo IImageLocatorService.GetImageData(GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle style, bool forPreview)
			{
				return new ImageInfo();
			}
		}

		/// <summary>
		/// Detects RTF type by file extension.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static RichTextType DetectType(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				return RichTextType.Rtf;

			// Only trailing spaces are trimmed; the extension match ignores case, and any unknown
			// extension is loaded as RTF.
			var fileName0 = fileName.TrimEnd();
			if (fileName0.EndsWith(".html", StringComparison.InvariantCultureIgnoreCase) || fileName0.EndsWith(".htm", StringComparison.InvariantCultureIgnoreCase))
			{
				return RichTextType.Html;
			}

			if (fileName0.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase))
			{
				return RichTextType.Text;
			}

			return RichTextType.Rtf;
		}
    }
}
