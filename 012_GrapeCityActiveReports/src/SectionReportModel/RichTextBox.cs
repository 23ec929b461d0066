/*
 * Holds a report control's rich content as RTF, HTML or plain text and lays it out on
 * section-report pages. Content goes into one of three stores, chosen by platform, compatibility
 * mode and RtfRenderingType: a rich-text engine object from the report's rich-text service
 * (DDWord), a raw RTF string that is rendered to an image, or an HTML box tree built with the
 * report's metrics provider. During report processing the engine calls FlexSize for height and
 * CalcCut for page breaks, then Render draws each slice between startPos and endPos. QuickSave and
 * QuickLoad keep copies of the content keyed by an identity number, so each repeated instance gets
 * its own content back. When a designer target is attached, most content and selection members
 * forward to it, and WriteXml and ReadXml persist settings with hex-encoded RTF and base64 HTML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.AR.TypeConverters;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Rendering.Image;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using Image = GrapeCity.ActiveReports.Document.Drawing.Image;
using TextAlignment = GrapeCity.ActiveReports.Document.Section.TextAlignment;
using HtmlBoxes = GrapeCity.ActiveReports.FormattedText;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// RichTextBox that displays stylized text and associates with a data column.
	/// You can easily bind the display text to any data column. During the execution,
	/// the RichTextBox gets the text value from a data column it binds and
	/// shows it based on your definition in the Data Column or Text properties.
	/// </summary>
	[DescriptionKey("Desc_RichTextBox")]
	[ToolboxBitmap(typeof(GrapeCity.ActiveReports.SectionReportModel.RichTextBox), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_RichTextBox.bmp")]
	[ToolboxItem(false)]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportRichEditDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[DefaultProperty("Name")]
	[DefaultSize(3, 1.5F)]
	[DisplayNameKey("RichTextBoxDisplayName")]
	public sealed class RichTextBox : ARControl, IRenderableControl
	{
		private const float DefaultWidth = 3f;
		private const float DefaultHeight = 1.5F;
		/// <summary>
		/// Default bullet indent, also used as the DefaultValue of BulletIndent.
		/// </summary>
		private const float DefaultBulletIndent = 0.5f;
		/// <summary>
		/// Control sizes are in inches, while the HTML box layout works in twips. Values are
		/// multiplied or divided by this constant when crossing between them, so a 3-inch width
		/// becomes 4320 twips.
		/// </summary>
		private const float TwipsPerInch = 1440.0f;

		/// <summary>
		/// When set, LoadHtmlData gives HTML to the rich-text engine instead of building a box
		/// tree. WriteXml also writes an RTF Data element even when the control is not sited in
		/// ActiveReports mode.
		/// </summary>
		internal bool ConvertHtmlToRtf;
		/// <summary>
		/// When set, WriteXml writes the stored RTF as it is, with no HTML conversion and no
		/// default-content substitution.
		/// </summary>
		internal bool IsCloning;

		/// <summary>
		/// Set through DesignTarget. While it is not null, almost every content and selection
		/// member reads from and writes to it, and the local fields are left untouched.
		/// </summary>
		IRichEditDesignTarget _designTarget;

		private bool _autoReplaceFields = true;
		private Color _backColor = Color.Transparent;
		private bool _canGrow = true;
		private bool _canShrink = false;
		private Font _font;
		private float _bulletIndent = DefaultBulletIndent;
		private int _maxLength = 0;
		private Color _foreColor = Color.Black;
		private bool _isMultiLine = true;
		private int _selectionLength = 0;
		private int _selectionStart = 0;
		/// <summary>
		/// Cached RTF text. The RTF getter prefers it over the engine, and the image rendering
		/// types draw, measure and cut from it directly.
		/// </summary>
		private string _rtf = string.Empty;
		/// <summary>
		/// Engine object per identity. QuickSave stores clones here, QuickLoad swaps DDWord back
		/// from it, and Dispose disposes every entry.
		/// </summary>
		private readonly IDictionary<int, IRichText> _rtfMap = new Dictionary<int, IRichText>();
		/// <summary>
		/// HTML source per identity, filled by QuickSave and read by QuickLoad while an HTML box
		/// tree is in use.
		/// </summary>
		private readonly IDictionary<int, string> _htmlMap = new Dictionary<int, string>();
		/// <summary>
		/// RTF string per identity, used instead of _rtfMap when RtfRenderingType renders to an
		/// image.
		/// </summary>
		private readonly IDictionary<int, string> _rtfContentMap = new Dictionary<int, string>();

		/// <summary>
		/// Set by Init only for unbound controls whose RTF contains fields. UpdateFieldsValues
		/// reloads it, so replacement always starts from the RTF captured before any replacement.
		/// </summary>
		private string _rtfValueAtReportStart;  //store RTF value when report was started. 
		/// <summary>
		/// Backing field for DDWord, created lazily by its getter.
		/// </summary>
		private IRichText _ddword;

		/// <summary>
		/// Identity whose content is currently loaded. It starts at 0 until NewIdentity or
		/// QuickLoad sets it.
		/// </summary>
		private int _currentIdentity;
		/// <summary>
		/// Identity that was current before the last QuickLoad. The Text setter and QuickSave
		/// compare it with _currentIdentity to detect a switch.
		/// </summary>
		private int _previousIdentity;
		/// <summary>
		/// Only ever incremented, so every identity issued by NewIdentity differs from all earlier
		/// ones.
		/// </summary>
		private int _identityCounter;

		#region HTML rendering fields

		/// <summary>
		/// Laid-out HTML box tree. While it is not null, the HTML path takes precedence over all
		/// RTF handling in Render, FlexSize, CalcCut, QuickSave and QuickLoad.
		/// </summary>
		private HtmlBoxes.Layout.Boxes.IContainingBlock _htmlItem;
		/// <summary>
		/// HTML source of the box tree. It is cleared whenever SetRtf switches the control to RTF
		/// content.
		/// </summary>
		private string _html;

		#endregion

		[Obsolete("Do not use it!")]
		public enum RichTextStreamType
		{
			PlainText,
			UnicodePlainText,
			RichText
		}

		/// <summary>
		/// Passed unchanged to the engine's Find overload.
		/// </summary>
		[Flags]
		public enum FindOptions
		{
			None = 0,
			MatchCase = 1,
			Reverse = 2,
			WholeWord = 3
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RichTextBox" /> class.
		/// </summary>
		public RichTextBox()
		{
			// Sizes are in inches, giving 3 by 1.5 by default.
			m_size = new SizeF(DefaultWidth, DefaultHeight);
			_font = new Font("Arial", 10);
			// With this true, CalcCut for the image rendering types accepts any break position
			// without asking the service to cut the RTF.
			RenderRtfAsContinuousImage = true;
		}

		#region IRenderableControl Members

		/// <summary>
		/// Issues the next value of the counter as the current identity; the cookie is not used.
		/// For example, after three calls _currentIdentity is 3, and the following QuickSave stores
		/// content under key 3.
		/// </summary>
		void IRenderableControl.NewIdentity(int cookie)
		{
			_identityCounter++;
			_currentIdentity = _identityCounter;
			if (OnlyForTests_StateChanged != null)
			{
				OnlyForTests_StateChanged("NewIdentity: " + _currentIdentity);
			}
		}

		/// <summary>
		/// Raised with short state strings from NewIdentity, QuickSave and QuickLoad. It is only
		/// invoked when a handler is attached.
		/// </summary>
		internal event Action<string> OnlyForTests_StateChanged;

		/// <summary>
		/// Definition of a RichTextBox field or array in the AutoReplaceField property is [!YourColumnName].
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[DescriptionKey("Desc_RichTextBox_AutoReplaceFields")]
		public bool AutoReplaceFields
		{
			get { return _autoReplaceFields; }
			set { _autoReplaceFields = value; }
		}

		/// <summary>
		/// Only engine-backed RTF content takes part. HTML content and the image rendering types
		/// return at once, and so does a missing engine or AutoReplaceFields being false.
		/// </summary>
		internal void UpdateFieldsValues(FieldCollection fCol)
		{
			if (_htmlItem != null)
				return;
			if (RtfRenderingType != RichTextRenderingType.RTF)
				return;

			if (DDWord != null)
			{
				if (AutoReplaceFields)
				{
					// When a template was captured, a fresh engine is created and reloaded from it
					// before UpdateRtfFields runs. The new engine is assigned through the private
					// setter, so it is not entered into _rtfMap.
					if (_rtfValueAtReportStart != null)
					{
						if (SectionReport.RichTextService == null)
							return;
						DDWord = SectionReport.RichTextService.CreateRichText();
                        DDWord.RTBWidth = Size.Width;
						DDWord.EnableFields = true;
						DDWord.ResourceLocator = ResourceLocator;
						DDWord.RTF = _rtfValueAtReportStart;
					}
					DDWord.UpdateRtfFields(fCol);
				}
			}
		}

		#region Properties

        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public IRichText DDWord
		{
			// The engine is created only on Windows, outside cross-platform mode, and when the
			// report has a rich-text service. Otherwise the getter returns null, and every caller
			// checks for that.
			get
			{
				if (_ddword != null)
					return _ddword;
                if (!PlatformInfo.IsWindows)
					return null;
                if (CompatibilityMode == CompatibilityModes.CrossPlatform)
                    return null;
				if (SectionReport.RichTextService == null)
					return null;
				var d = SectionReport.RichTextService.CreateRichText();
				d.EnableFields = true;
				// The new engine is also registered under the current identity, so Dispose reaches
				// it through _rtfMap.
				_ddword = d;
				_rtfMap[_currentIdentity] = _ddword;
				return _ddword;
			}
			// Replaces the engine without touching _rtfMap.
			private set { _ddword = value; }
		}

		/// <summary>
		/// RTF draws through the engine. Any other value renders _rtf to a Metafile or PNG image in
		/// Render, and TransparentPNG keeps transparency.
		/// </summary>
		[DefaultValue(RichTextRenderingType.RTF)]
		[Category("Behavior")]
		[DescriptionKey("Desc_RichTextBox_RtfRenderingType")]
		public RichTextRenderingType RtfRenderingType { get; set; }

		[DefaultValue(true)]
		[Category("Behavior")]
		[DescriptionKey("Desc_RichTextBox_RenderRtfAsContinuousImage")]
		public bool RenderRtfAsContinuousImage { get; set; }

		/// <summary>
		/// Gets or sets the plain text of the RichTextBox.
		/// </summary>
		[Browsable(false)]
		[Category("Data")]
		[DescriptionKey("Desc_RichTextBox_Text")]
		[Localizable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Text
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.Text;
				return DDWord?.Text ?? string.Empty;
			}
			// Setting plain text first clears the cached RTF and any HTML through SetRtf. With no
			// engine, nothing more is stored.
			set
			{
				if (_designTarget != null)
				{
					_designTarget.Text = value;
					return;
				}
				SetRtf(string.Empty);
				if (DDWord == null)
					return;
				// If the identity changed since the last QuickLoad, the text goes into the engine
				// owned by the current identity. A new engine copying EnableFields is created when
				// none exists, so an engine saved for another identity is not overwritten.
				if (_currentIdentity != _previousIdentity)
				{
					if (!_rtfMap.ContainsKey(_currentIdentity))
					{
						var richText = SectionReport.RichTextService.CreateRichText();
						richText.EnableFields = DDWord.EnableFields;
						_rtfMap[_currentIdentity] = richText;
					}
					DDWord = _rtfMap[_currentIdentity];
				}
				// Windows line breaks are reduced to LF before the engine gets the text. A null
				// value passes through as null.
				DDWord.Text = value?.Replace("\r\n", "\n");
				// Caches the RTF the engine produced from the text, so the RTF getter returns it
				// without asking the engine.
				_rtf = DDWord.RTF;
			}
		}

		/// <summary>
		/// Gets or sets the RTF content of the RichTextBox.
		/// </summary>
		[Browsable(false)]
		[Category("Data")]
		[DescriptionKey("Desc_RichTextBox_RTF")]
		[Localizable(true)]
		public string RTF
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.RTF;
				// Order of sources: designer, then the cached string, then the engine, then an
				// empty string.
				if (!string.IsNullOrEmpty(_rtf))
					return _rtf;
				return DDWord?.RTF ?? string.Empty;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.RTF = value;
					return;
				}
				// SetRtf stores the value and drops any HTML. The engine is then cleared and given
				// its width, field mode and resource locator before the RTF is assigned.
				SetRtf(value);
				var richText = DDWord;
				if (richText == null)
					return;
				richText.Clear();
				richText.RTBWidth = Size.Width;
				richText.EnableFields = true;
				richText.ResourceLocator = ResourceLocator;
				richText.RTF = value;
			}
		}

		/// <summary>
		/// Gets or sets the HTML content of the RichTextBox.
		/// </summary>
		[Browsable(false)]
		[Category("Data")]
		[Localizable(true)]
		public string Html
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.Html;
				// Returns the stored HTML source, which is null once RTF or text content has
				// replaced it.
				return _html;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.Html = value;
					return;
				}
				// Goes through LoadHtmlData, which also clears any RTF content.
				LoadHtmlData(value);
			}
		}

		[Browsable(false)]
		public HtmlBoxes.Layout.Boxes.IContainingBlock HtmlItem
		{
			get { return _htmlItem; }
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		internal GrapeCity.ActiveReports.Drawing.ITextMetricsProvider MetricsProvider
		{
			// Null when the control is not on a SectionReport, and then no HTML box tree can be
			// built.
			get { return ((SectionReport)m_theReport)?.MetricsProvider; }
		}
		#endregion

		/// <summary>
		/// Throws ArgumentNullException when the HTML, the resource locator or the metrics provider
		/// is missing. LoadHtmlData swallows that exception, and QuickLoad and
		/// OnMetricsProviderChanged check the provider first.
		/// </summary>
		private HtmlBoxes.Layout.Boxes.IContainingBlock CreateHtmlItem()
		{
			if (_html == null)
				throw new ArgumentNullException("_html"); // precheck. always must not be null here
			if (ResourceLocator == null)
				throw new ArgumentNullException("ResourceLocator");
			if (MetricsProvider == null)  // precheck. always must not be null here
				throw new ArgumentNullException("MetricsProvider");

			return HtmlBoxes.Layout.Boxes.ContainingBlockFactory.Create(
				_html, ResourceLocator, MetricsProvider,
				new RtbImageLocator(ResourceLocator),
				() =>
				{
					// The lambda reads Width and Height each time it runs, so later size changes
					// are seen. A 3 by 1.5 inch control reports 4320 by 2160 twips.
					return new System.Drawing.SizeF(Width * TwipsPerInch, Height * TwipsPerInch);
				}
			);
		}

		private void SubscribeOnMetricsProviderChanged()
		{
			if (!(m_theReport is SectionReport report))
			{
				return;
			}

			// Removing before adding leaves exactly one handler, however often this runs for the
			// same report.
			report.MetricsProviderChanged -= OnMetricsProviderChanged;
			report.MetricsProviderChanged += OnMetricsProviderChanged;
		}

		private void OnMetricsProviderChanged()
		{
			// Rebuilds the tree with the new metrics only when a tree already exists and a
			// provider is available. The old tree is discarded.
			if (!(_htmlItem is null) && !(MetricsProvider is null))
			{
				_htmlItem = CreateHtmlItem();
			}
		}

		/// <summary>
		/// The only step that leaves HTML mode: clearing _html and _htmlItem makes rendering,
		/// sizing, cutting and saving fall back to RTF handling. Passing an empty string clears all
		/// content.
		/// </summary>
		private void SetRtf(string value)
		{
			_rtf = value;
			_html = null;
			_htmlItem = null;
		}

		internal void Init()
		{
			// HTML can be stored without a tree when it was loaded before a metrics provider
			// existed, because LoadHtmlData builds the tree only when a provider is available.
			if (!string.IsNullOrEmpty(_html) && _htmlItem == null)
			{
				LoadHtmlData(_html);
			}

			if (_htmlItem != null)
				return;

			if (RtfRenderingType != RichTextRenderingType.RTF)
				return;

			if (DDWord == null) return;

			if (!string.IsNullOrEmpty(_rtf))
			{
				// Cached RTF is pushed into the engine only when the engine is empty, so content
				// already in the engine is kept.
				if (string.IsNullOrEmpty(DDWord.RTF))
				{
					DDWord.Clear();
                    DDWord.RTBWidth = Size.Width;
					DDWord.EnableFields = true;
					DDWord.ResourceLocator = ResourceLocator;
					DDWord.RTF = _rtf;
				}
			}
			// The template is captured only for controls without a DataField whose RTF has fields,
			// and only once. Any other case clears it, so UpdateFieldsValues then works on the
			// engine as it is.
			if (string.IsNullOrEmpty(DataField) && DDWord.GetFieldsCount() > 0)
			{
				if (string.IsNullOrEmpty(_rtfValueAtReportStart))
					_rtfValueAtReportStart = DDWord.RTF; //before updateFields method execution

			}
			else
				_rtfValueAtReportStart = null;
		}

		#region Rendering

		protected override ControlType ControlType
		{
			get { return ControlType.RichTextBox; }
		}

		protected override RectangleF GetControlBounds(
			PointF pageOffset,
			float startPos,
			float endPos)
		{
            // Only engine-backed RTF on Windows in ActiveReports mode uses the base bounds.
            // Otherwise the slice between startPos and endPos is returned directly.
            if ((PlatformInfo.IsWindows && CompatibilityMode == CompatibilityModes.ActiveReports) && string.IsNullOrEmpty(_html) && RtfRenderingType == RichTextRenderingType.RTF)
                return base.GetControlBounds(pageOffset, startPos, endPos);

			RectangleF newcb = RectangleF.Empty;
			newcb.X = this.m_location.X + pageOffset.X;
			// Example: location Y 1, page offset Y 0.5, startPos 0.25 and endPos 1.25 give Y 1.75
			// and height 1.
			newcb.Y = this.m_location.Y + pageOffset.Y + startPos;
			newcb.Width = this.m_size.Width;
			newcb.Height = endPos - startPos;
			return newcb;
		}

		void IRenderableControl.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
		{
			// Top-left corner of the current slice on the page, in inches.
			PointF cp = pageOffset + new SizeF(Location) + new SizeF(0, startPos);
			// The background is filled only for a visible colour and a slice with non-zero height.
			if (BackColor != Color.Transparent && BackColor != Color.Empty)
			{
				if (endPos != startPos)
				{
					page.BackColor = BackColor;
					page.FillRect(
						cp.X,
						cp.Y,
						m_size.Width,
						endPos - startPos);
				}
			}

			// Content starts inside the padding, scaled by the control's multipliers.
			cp += new SizeF(PADDING * xMultiplier, PADDING * yMultiplier);

			if (_htmlItem != null)
			{
				EnsureMeasured();
				page.SaveClip();
				// Clips to the control width and slice height, each reduced by 1/36 inch scaled by
				// the multipliers.
				page.IntersectClip(
					cp.X,
					cp.Y,
					m_size.Width - (1f / 36f) * xMultiplier,
					endPos - startPos - (1f / 36f) * yMultiplier);
				var loc = _htmlItem.Location;
				// The tree is placed at the control's unsliced top, in twips, because startPos is
				// subtracted back out. Content before startPos therefore lies above the clip, and
				// only the current slice shows.
				_htmlItem.Location = new System.Drawing.PointF(cp.X * TwipsPerInch, (cp.Y - startPos) * TwipsPerInch);
				if (MetricsProvider != null)
				{
					_htmlItem.Draw(
						new GrapeCity.ActiveReports.Drawing.GraphicsRenderContext(
							new GrapeCity.ActiveReports.Rendering.Export.TargetDevice(PageReportModel.TargetDeviceKind.PDF, GrapeCity.ActiveReports.Rendering.Export.InteractivityType.StaticForPrinting, null, false, false),
							new GrapeCity.ActiveReports.Document.Section.Adapter.RdfCanvas(page, CompatibilityMode),
							MetricsProvider, RenderersFactory.Instance, null, null, true, true, true));
				}
				// The tree's own location is restored, so every call starts from the same state.
				_htmlItem.Location = loc;
				page.RestoreClip();
				return;
			}

			// Engine and image rendering both need Windows outside cross-platform mode. Without
			// them, only the background is drawn.
			if (!PlatformInfo.IsWindows)
				return;

            if (CompatibilityMode == CompatibilityModes.CrossPlatform)
                return;

			// For the image types a missing service means nothing is drawn. The engine path checks
			// DDWord further down.
			if (RtfRenderingType != RichTextRenderingType.RTF)
			{
				if (SectionReport.RichTextService == null)
					return;
			}
			// Resets the canvas text state to fixed values before the RTF or image is drawn.
			page.CharacterSpacing = 0;
			page.LineSpacing = 0;
			page.TextAngle = 0;
			page.TextRenderHint = TextRenderHint.AntiAliasGridFit;
			page.VerticalTextAlignment = VerticalTextAlignment.Top;
			page.VerticalText = false;
			page.RightToLeft = false;
			page.TextAlignment = TextAlignment.Left;
			page.WrapMode = WrapMode.Wrap;

			if (RtfRenderingType != RichTextRenderingType.RTF)
			{
				// Metafile is used only for the Metafile type, and PNG for the others. Partial
				// trust always forces PNG.
				ImageTypes imageType = (RtfRenderingType == RichTextRenderingType.Metafile ? ImageTypes.Metafile : ImageTypes.PNG);
				if (!PlatformInfo.IsFullTrust)
				{
					imageType = ImageTypes.PNG;
				}
				Image im = null;
				switch (imageType)
				{
					case ImageTypes.Metafile:
						try
						{
							// If rendering the metafile throws, the same slice is rendered as a
							// transparent bitmap instead.
							im = SectionReport.RichTextService.RenderMetafile(
								_rtf,
								m_size.Width - (1f / 36f) * xMultiplier,
								startPos,
								endPos,
								DeviceInfo.DpiY);
						}
						catch
						{
							im = SectionReport.RichTextService.RenderBitmap(
								_rtf,
								m_size.Width - (1f / 36f) * xMultiplier,
								true,
								startPos,
								endPos,
								DeviceInfo.DpiY);
						}
						break;
					case ImageTypes.PNG:
						// Only TransparentPNG keeps transparency; the plain PNG type renders it
						// opaque.
						var transparency = RtfRenderingType == RichTextRenderingType.TransparentPNG;
						im = SectionReport.RichTextService.RenderBitmap(
							_rtf,
							m_size.Width - (1f / 36f) * xMultiplier,
							transparency,
							startPos,
							endPos,
							DeviceInfo.DpiY);
						break;
				}

				// The image size in inches comes from pixels divided by resolution, so 600 pixels
				// at 200 dpi draw 3 inches wide.
				page.DrawImage(im,
					cp.X,
					cp.Y,
					im.Width / im.HorizontalResolution,
					im.Height / im.VerticalResolution,
					"", "", "");
			}
			else
			{
				if (DDWord == null)
					return;

				// The multiline setting is pushed to the engine before every draw, because the
				// engine keeps its own copy.
				DDWord.Multiline = Multiline;
				DDWord.RenderToPage(
					page,
					cp,
					m_size.Width - (1f / 36f) * xMultiplier,
					startPos,
					endPos);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public SizeF EnsureMeasured()
		{
			// Callers must ensure _htmlItem is not null. When the tree reports sorted children,
			// its existing size is returned without measuring again.
			if (_htmlItem.HasSortedChildren)
			{
				return _htmlItem.Size;
			}
			_htmlItem.Reset();
			// Measures inside the control minus 1/36 inch, in twips. A 3-inch width with
			// multiplier 1 gives (4320 - 40) = 4280 twips.
			return _htmlItem.Measure(
				new System.Drawing.SizeF(
					(m_size.Width - (1f / 36f) * xMultiplier) * TwipsPerInch,
					(m_size.Height - (1f / 36f) * yMultiplier) * TwipsPerInch));
		}

		/// <summary>
		/// Resets the HTML layout of the RichTextBox control when its size changes.
		/// </summary>
		internal override void InternalSizeChanged()
		{
			if (_htmlItem is null)
			{
				return;
			}

			// This is the same Reset that EnsureMeasured performs before a fresh measurement.
			_htmlItem.Reset();
		}

		bool IRenderableControl.SupportsFlexSize()
		{
			return true;
		}

		bool IRenderableControl.FlexSize(ref SizeF size)
		{
			// With both CanGrow and CanShrink off, the size is never changed.
			if (!(_canGrow || _canShrink))
				return false;

			float newHeight = 0;

			if (_htmlItem != null)
			{
				// The HTML tree measures in twips, so 2880 twips become a height of 2 inches.
				newHeight = EnsureMeasured().Height / TwipsPerInch;
			}
			else
			{
                // No measurement is possible off Windows, in cross-platform mode, or for an image
                // type without a service. The size is then left as it is.
                if ((!PlatformInfo.IsWindows || CompatibilityMode == CompatibilityModes.CrossPlatform) || (RtfRenderingType != RichTextRenderingType.RTF && SectionReport.RichTextService == null))
                    return false;

				if (RtfRenderingType != RichTextRenderingType.RTF)
				{
					// Measured at the control width minus padding on both sides.
					newHeight = SectionReport.RichTextService.MeasureRtf(_rtf, Size.Width - PADDING * xMultiplier * 2);
				}
				else if (DDWord != null)
				{
					DDWord.Multiline = Multiline;
					newHeight = DDWord.GetFormattedHeight(Size.Width - PADDING * xMultiplier * 2);
				}
			}

			// The content height is compared with the inner height, which is the height minus top
			// and bottom padding. It shrinks only when smaller and CanShrink is set, grows only
			// when larger and CanGrow is set, and an equal height changes nothing. For example, an
			// inner height of 1.4 and content of 2.0 with CanGrow sets size.Height to 2.0.
			if (newHeight < (Size.Height - PADDING * yMultiplier * 2))
			{
				if (_canShrink)
				{
					size.Height = newHeight;
					return true;
				}
			}
			else if (newHeight > (Size.Height - PADDING * yMultiplier * 2))
			{
				if (_canGrow)
				{
					size.Height = newHeight;
					return true;
				}
			}
			return false;
		}

		bool IRenderableControl.CalcCut(ref float pos)
		{
			if (_htmlItem != null)
			{
				// Vertical padding of 1/36 inch, matching the clip inset used in Render.
				var vPadding = (1f / 36f) * yMultiplier;
				if (_htmlItem is HtmlBoxes.Layout.Boxes.ICuttingBlock cuttingBlock)
				{
					EnsureMeasured();
					// Example: pos 1.0 with multiplier 1 becomes (1 - 1/36) × 1440 = 1400 twips.
					// The block returns its break in twips, which is converted back and has the
					// padding added back. A tree that is not a cutting block leaves pos unchanged.
					pos = cuttingBlock.CalcCut((pos - vPadding) * TwipsPerInch) / TwipsPerInch;
					pos = pos + vPadding;
				}

				return true;
			}

			// Without an engine platform, any requested break is accepted unchanged.
			if (!PlatformInfo.IsWindows)
				return true;

            if (CompatibilityMode == CompatibilityModes.CrossPlatform)
                return true;

			if (RtfRenderingType != RichTextRenderingType.RTF)
			{
				// Continuous images accept any break position as it is.
				if (RenderRtfAsContinuousImage)
					return true;
				if (SectionReport.RichTextService == null)
					throw new InvalidOperationException("SOLDENIX.ActiveReports.Win.dll is not available.");

				float w = Width - PADDING * xMultiplier * 2;
				// Cuts the RTF property, so the cached string is used when present and the
				// engine's RTF otherwise.
				float result = SectionReport.RichTextService.CutRtf(RTF, w, pos);
				pos = result;
			}
			else if (DDWord != null)
			{
				// Padding is removed before asking the engine and added back afterwards, as in the
				// HTML branch.
				pos = DDWord.CalcCut(
					Size.Width - PADDING * xMultiplier * 2,
					pos - PADDING * yMultiplier);
				pos = pos + PADDING * yMultiplier;
			}
			return true;
		}

		bool IRenderableControl.CanCut(float pos)
		{
			return true;
		}

		void IRenderableControl.SetDefaultBoundValue(object val)
		{
			// Null and DBNull clear the content through both RTF and Text.
			if (val == null || val is DBNull)
			{
				RTF = null;
				Text = string.Empty;
				return;
			}

			// Strings starting with "<html>", after leading whitespace and in any letter case,
			// become HTML content.
			if (val is string s && s.TrimStart().StartsWith("<html>", StringComparison.InvariantCultureIgnoreCase))
			{
				Html = s;
				return;
			}

			var text = val.ToString();
			// Any other value whose text starts with "{" is treated as RTF, and everything else as
			// plain text. For example, "{\rtf1 ...}" goes to RTF, "Hello" to Text, and the number
			// 42 to Text as "42".
			if (text.TrimStart().StartsWith("{"))
			{
				RTF = text;
			}
			else
			{
				Text = text;
			}
		}

		protected override void Dispose(bool bdisposing)
		{
			base.Dispose(bdisposing);

			// Stored content is released on every platform. Engines are disposed only on Windows,
			// since the DDWord getter creates none elsewhere.
			SetRtf(string.Empty);
			_htmlMap.Clear();
			_rtfContentMap.Clear();

			if (!PlatformInfo.IsWindows)
				return;
			foreach (var r in _rtfMap.Values)
			{
				r.Dispose();
			}
			_rtfMap.Clear();
		}

		#endregion Rendering

		/// <summary>
		/// Loads RTF, HTML or plain text from a stream into the RichTextBox.
		/// </summary>
		public void Load(Stream stream, RichTextType type)
		{
			if (_designTarget != null)
			{
				_designTarget.LoadFile(stream, type);
				return;
			}

			// RTF falls back to plain text whenever the engine cannot be used, so the raw RTF is
			// then shown through the HTML text path.
			if (type == RichTextType.Rtf)
			{
				if (!PlatformInfo.IsWindows || CompatibilityMode == CompatibilityModes.CrossPlatform || SectionReport.RichTextService == null || DDWord == null)
					type = RichTextType.Text;
			}

			switch (type)
			{
				case RichTextType.Rtf:
					// Reads the whole stream as UTF-8 with byte-order-mark detection and leaves it
					// open. It then rewinds so the engine reads the same bytes from the start,
					// which needs a seekable stream.
					var rtf = new StreamReader(stream, Encoding.UTF8, true, 4096, true).ReadToEnd();
					stream.Position = 0;
					SetRtf(rtf);
					// The fresh engine is assigned through the private setter and is not entered
					// into _rtfMap.
					DDWord = SectionReport.RichTextService.CreateRichText();
					DDWord.RTBWidth = Size.Width;
					DDWord.EnableFields = true;
					DDWord.ResourceLocator = ResourceLocator;
					DDWord.LoadFile(stream);
					break;
				case RichTextType.Text:
					// Plain text is HTML-encoded and wrapped in html and body tags, so it is laid
					// out by the HTML path. For example, "a<b" becomes "a&lt;b".
					var text = "<html><body>" + System.Net.WebUtility.HtmlEncode(new StreamReader(stream, Encoding.UTF8, true, 4096, true).ReadToEnd()) + "</body></html>";
					LoadHtmlData(text);
					break;
				case RichTextType.Html:
					var html = new StreamReader(stream, Encoding.UTF8, true, 4096, true).ReadToEnd();
					LoadHtmlData(html);
					break;
			}
		}

		private ResourceLocator ResourceLocator
		{
			get
			{
				// Prefers the report's locator, then a ResourceLocator service from the component
				// site, and otherwise returns null.
				var report = m_theReport as SectionReport;
				if (report != null && report.ResourceLocator != null)
					return report.ResourceLocator;
				return ((IComponent)this).Site?.GetService(typeof(ResourceLocator)) as ResourceLocator;
			}
		}

		/// <summary>
		/// Clears the content of the RichTextBox.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_Clear")]
		public void Clear()
		{
			if (_designTarget != null)
			{
				_designTarget.Clear();
				return;
			}
			// Drops stored RTF and HTML, then empties the engine when one exists.
			SetRtf(string.Empty);

			if (DDWord != null)
				DDWord.Clear();
		}

		#region Overridden methods

		/// <summary>
		/// Writes the common attributes of all Controls to the Xml and then the specific attributes of the RichTextBox.
		/// </summary>
		/// <param name="controlNode">Control Sections to export to Xml</param>
		protected override bool WriteXml(XmlElement controlNode)
		{
			// The Type attribute is written before the base attributes.
			PlatformInfo.WriteStringAttr(controlNode, "Type", "AR.RTF");

			if (!base.WriteXml(controlNode))
				return false;

			// Each attribute is written only when it differs from its usual value.
			// AutoReplaceFields is written when true, and ReadXml resets it to false, so a missing
			// attribute reads back as false.
			if (!_isMultiLine)
				PlatformInfo.WriteBoolAttr(controlNode, "Multiline", _isMultiLine);
			if (!_canGrow)
				PlatformInfo.WriteBoolAttr(controlNode, "CanGrow", _canGrow);
			if (_canShrink)
				PlatformInfo.WriteBoolAttr(controlNode, "CanShrink", _canShrink);
			if (_autoReplaceFields)
				PlatformInfo.WriteBoolAttr(controlNode, "AutoReplaceFields", _autoReplaceFields);
			if (_maxLength != 0)
				PlatformInfo.WriteI4Attr(controlNode, "MaxLength", _maxLength);

			// BackStyle 0 stands for transparent. BackStyle 1 is followed by the colour as an RGB
			// integer.
			if (_backColor == Color.Transparent) // Is transparent
				PlatformInfo.WriteI4Attr(controlNode, "BackStyle", 0);
			else
			{
				PlatformInfo.WriteI4Attr(controlNode, "BackStyle", 1);
				PlatformInfo.WriteI4Attr(controlNode, "BackColor", PlatformInfo.ColorToRGBInt(_backColor));
			}

			// Written only for the image rendering types, because ReadXml defaults to RTF and a
			// true continuous-image flag.
			if (RtfRenderingType != RichTextRenderingType.RTF)
			{
				PlatformInfo.WriteStringAttr(controlNode, "RtfRenderingType", RtfRenderingType.ToString());
				PlatformInfo.WriteBoolAttr(controlNode, "RenderRtfAsContinuousImage", RenderRtfAsContinuousImage);
			}

			bool hasHtml = !string.IsNullOrEmpty(_html);
			// The RTF Data element is written only in ActiveReports mode with a component site, or
			// when ConvertHtmlToRtf is set.
			if ((CompatibilityMode == CompatibilityModes.ActiveReports && ((IComponent)this).Site != null) || ConvertHtmlToRtf)
			{
				var rtf = _rtf;
				if (!IsCloning)
				{
					// HTML content is converted to RTF for the Data element. An empty result is
					// replaced by a fixed minimal RTF document.
					if (hasHtml)
						rtf = HtmlToRtf(_html);
					//default content if data are empty
					if (string.IsNullOrEmpty(rtf))
						rtf = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fnil\fcharset0 Arial;}}{\*\generator Msftedit 5.41.21.2510;}\viewkind4\uc1\pard\sa200\sl276\slmult1\lang9\f0\fs22 \par}";
				}
				if (!string.IsNullOrEmpty(rtf))
				{
					// The RTF is hex-encoded and prefixed with 16 zero characters. LoadRtfData
					// skips exactly 16, and ReadXml ignores data shorter than that.
					char[] hexData = PlatformInfo.EncodedStreamCodec.EncodeASCII(rtf);
					var sb = new System.Text.StringBuilder();
					sb.Append("0000000000000000"); //16 chars of zeros to pad the data
					sb.Append(hexData);

					XmlCDataSection data = controlNode.OwnerDocument.CreateCDataSection(sb.ToString());

					XmlNode dataNode = controlNode.OwnerDocument.CreateNode(XmlNodeType.Element, @"Data", "");
					dataNode.AppendChild(data);

					controlNode.AppendChild(dataNode);
				}
			}

			// HTML is saved separately as base64 of its UTF-8 bytes, next to Data when both exist.
			// ReadXml prefers it over Data.
			if (hasHtml)
			{
				XmlNode node = controlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Html", "");
				node.InnerText = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(_html));
				controlNode.AppendChild(node);
			}
			return true;
		}

		/// <summary>
		/// Reads the common attributes of all Controls and the specific attributes of the RichTextBox saved in the Xml.
		/// </summary>
		/// <param name="controlNode">Control Sections to import from Xml</param>
		protected override bool ReadXml(XmlNode controlNode)
		{
			// Even when the base read fails, the component-changed notification is still raised.
			if (!base.ReadXml(controlNode))
			{
				RaiseOnComponentChanged();
				return false;
			}
			// Each field is reset to its default before its read, so a missing attribute leaves
			// that default.
			_isMultiLine = true;
			XmlAttributeReader.ReadBool(controlNode, "Multiline", ref _isMultiLine);
			_canGrow = true;
			XmlAttributeReader.ReadBool(controlNode, "CanGrow", ref _canGrow);
			_canShrink = false;
			XmlAttributeReader.ReadBool(controlNode, "CanShrink", ref _canShrink);
			_autoReplaceFields = false;
			XmlAttributeReader.ReadBool(controlNode, "AutoReplaceFields", ref _autoReplaceFields);
			_maxLength = 0;
			XmlAttributeReader.ReadInt32(controlNode, "MaxLength", ref _maxLength);

			int itmp = 0;

			// BackStyle 1 gives white unless a BackColor attribute is present. Any other or
			// missing BackStyle means transparent.
			if (XmlAttributeReader.ReadInt32(controlNode, "BackStyle", ref itmp) && itmp == 1)
			{
				_backColor = Color.White;
				if (XmlAttributeReader.ReadInt32(controlNode, "BackColor", ref itmp))
					_backColor = PlatformInfo.RGBIntToColor(itmp);
			}
			else
				_backColor = Color.Transparent;

			RtfRenderingType = RichTextRenderingType.RTF;
			var s = RichTextRenderingType.RTF.ToString();
			// Parsing ignores letter case. An unknown value keeps RTF.
			if (XmlAttributeReader.ReadString(controlNode, "RtfRenderingType", ref s))
			{
				if (Enum.TryParse<RichTextRenderingType>(s, true, out var v))
					RtfRenderingType = v;
			}
			var b = true;
			XmlAttributeReader.ReadBool(controlNode, "RenderRtfAsContinuousImage", ref b);
			RenderRtfAsContinuousImage = b;

			string data = null;
			string html = null;

			// If Data or Html appears more than once, the last one wins.
			foreach (XmlNode node in controlNode.ChildNodes)
			{
				if (node.Name == "Data")
				{
					data = node.InnerText;
					continue;
				}

				if (node.Name == "Html")
				{
					html = node.InnerText;
				}
			}

			// Html takes precedence over Data. Neither yields cleared content.
			if (!string.IsNullOrEmpty(html))
			{
				byte[] bytes = System.Convert.FromBase64String(html);
				var h = Encoding.UTF8.GetString(bytes);
				LoadHtmlData(h);
			}
			else if (!string.IsNullOrEmpty(data) && data.Length >= 16)
			{
				LoadRtfData(data);
			}
			else
			{
				SetRtf(string.Empty);
				if (DDWord != null)
					DDWord.Clear();
			}

			RaiseOnComponentChanged();
			return true;
		}

		private string HtmlToRtf(string html)
		{
            // Returns an empty string off Windows or without a service. WriteXml then substitutes
            // its default RTF.
            if (!PlatformInfo.IsWindows)
                return string.Empty;

			if (SectionReport.RichTextService != null)
			{
				try
				{
					// The service conversion is tried first at the inner width. Exceptions and
					// empty results fall through to converting with a temporary engine.
					var rtf = SectionReport.RichTextService.HtmlToRtf(html, Size.Width - PADDING * xMultiplier * 2);
					if (!string.IsNullOrEmpty(rtf))
						return rtf;
				}
				catch (Exception)
				{
				}
				try
				{
					using (var rich = SectionReport.RichTextService.CreateRichText())
					{
                        rich.RTBWidth = Size.Width;
						rich.EnableFields = true;
						rich.ResourceLocator = ResourceLocator;
						// The temporary engine is loaded with the HTML and disposed after its RTF
						// is read.
						rich.Html = html;
						return rich.RTF;
					}
				}
				catch (Exception)
				{
				}
			}
			return string.Empty;
		}

		private void LoadHtmlData(string html)
		{
			// Clears RTF first, so null or empty HTML leaves the control with no content.
			SetRtf(string.Empty);
			_html = html;
			if (string.IsNullOrEmpty(html))
				return;

			if (ConvertHtmlToRtf)
			{
				// In conversion mode the DDWord read only checks that an engine can exist, and
				// creates one as a side effect. A fresh engine then takes the HTML, and no box
				// tree is built.
				if (DDWord == null)
					return;
                DDWord = SectionReport.RichTextService.CreateRichText();
				DDWord.RTBWidth = Size.Width;
				DDWord.EnableFields = true;
				DDWord.ResourceLocator = ResourceLocator;
				DDWord.Html = html;
				return;
			}

			try
			{
				// The box tree is built only when a metrics provider exists. Any failure is
				// swallowed and leaves _htmlItem null.
				if (!(MetricsProvider is null))
				{
					SubscribeOnMetricsProviderChanged();
					_htmlItem = CreateHtmlItem();
				}
			}
			catch (Exception)
			{
			}

			// An engine is also prepared on Windows outside cross-platform mode, even when the
			// tree was built.
			if (!PlatformInfo.IsWindows)
				return;

            if (CompatibilityMode == CompatibilityModes.CrossPlatform)
                return;

			if (SectionReport.RichTextService == null)
				return;

			if (DDWord == null)
				return;

			try
			{
                DDWord = SectionReport.RichTextService.CreateRichText();
				DDWord.RTBWidth = Size.Width;
				DDWord.EnableFields = true;
				DDWord.ResourceLocator = ResourceLocator;
				// With a tree in place the fresh engine stays empty. It receives the HTML only
				// when no tree could be built.
				if (_htmlItem != null)
					return;
				DDWord.Html = html;
			}
			catch (Exception)
			{
			}
		}

		private void LoadRtfData(string hexData)
		{
			if (string.IsNullOrEmpty(hexData))
				return;

			if (hexData.Length < 16)
				return;

			byte[] bytes;
			// Decodes the hex text after the 16 padding characters into a byte stream.
			Stream stream = PlatformInfo.EncodedStreamCodec.ConvertToStream(hexData, 16 /*skip preceding zeros of fixed length*/);
			var byteData = new char[stream.Length];
			bytes = new byte[stream.Length];
			stream.Read(bytes, 0, (int)stream.Length);

			for (int i = 0; i < stream.Length; i++)
			{
				// Each byte maps directly to the character with the same code, and NUL bytes
				// become spaces.
				char a = (char)bytes[i];

				if (a == '\0')
					a = ' ';

				byteData[i] = a;
			}

			_rtf = new string(byteData);
			if (DDWord == null)
				return;

			// The engine, when present, is reloaded from the decoded RTF.
			DDWord.Clear();
			DDWord.RTF = _rtf;
		}

		protected override void QuickSave(BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);

			// The order of writes must match the reads in QuickLoad.
			binWriter.Write(_isMultiLine);
			binWriter.Write(_canGrow);
			binWriter.Write(_canShrink);
			binWriter.Write(_autoReplaceFields);
			binWriter.Write(_maxLength);
			binWriter.Write(_backColor.ToArgb());

			binWriter.Write(_currentIdentity);
			if (_htmlItem != null)
			{
				// HTML is stored for the identity when it has no entry yet, or when the identity
				// changed since the last load.
				if (!_htmlMap.ContainsKey(_currentIdentity) ||
					_currentIdentity != _previousIdentity)
				{
					_htmlMap[_currentIdentity] = _html;
				}
				return;
			}

			if (!PlatformInfo.IsWindows)
				return;
            if (CompatibilityMode == CompatibilityModes.CrossPlatform)
                return;

			if (RtfRenderingType != RichTextRenderingType.RTF)
			{
				// For the image types only the RTF string is kept, and only when it is not empty.
				if (!string.IsNullOrEmpty(_rtf))
				{
					_rtfContentMap[_currentIdentity] = _rtf;
				}
				return;
			}

			if (DDWord != null)
			{
				// The first save for an identity stores a clone of the engine. A later save
				// replaces the clone only after an identity switch, and only when the stored
				// object differs from DDWord; the old entry is disposed first.
				if (!_rtfMap.ContainsKey(_currentIdentity))
				{
					_rtfMap[_currentIdentity] = DDWord.Clone();
				}
				else
				{
					if (_currentIdentity != _previousIdentity && _rtfMap[_currentIdentity] != DDWord)
					{
						_rtfMap[_currentIdentity].Dispose();
						_rtfMap[_currentIdentity] = DDWord.Clone();
					}
				}
			}

			if (OnlyForTests_StateChanged != null)
			{
				OnlyForTests_StateChanged("QuickSave: " + _currentIdentity);
			}
		}

		internal void OnlyForTests_QuickSave(BinaryWriter binWriter)
		{
			QuickSave(binWriter);
		}

		protected override void QuickLoad(BinaryReader binReader)
		{
			// Captured only so the test hook can report whether the engine was swapped.
			var oldDDWord = DDWord;
			if (OnlyForTests_StateChanged != null)
			{
				OnlyForTests_StateChanged("QuickLoad1: " + _currentIdentity);
			}

			base.QuickLoad(binReader);

			_isMultiLine = binReader.ReadBoolean();
			_canGrow = binReader.ReadBoolean();
			_canShrink = binReader.ReadBoolean();
			_autoReplaceFields = binReader.ReadBoolean();
			_maxLength = binReader.ReadInt32();
			// A colour read back with the transparent ARGB value is replaced by Color.Transparent.
			// Color equality also compares names, so Render's Transparent check would otherwise
			// not match.
			_backColor = Color.FromArgb(binReader.ReadInt32());
			if (_backColor.ToArgb() == Color.Transparent.ToArgb())
				_backColor = Color.Transparent;

			// The old identity is recorded before the new one is read. The Text setter and
			// QuickSave rely on this to see a switch.
			_previousIdentity = _currentIdentity;
			_currentIdentity = binReader.ReadInt32();

			if (_htmlItem != null)
			{
				// The tree is rebuilt only when the saved HTML for this identity differs from the
				// current HTML and a provider exists. An identity with no saved entry keeps the
				// current tree.
				if (_htmlMap.TryGetValue(_currentIdentity, out var html))
				{
					if (_html != html)
					{
						_html = html;
						if (!(MetricsProvider is null))
						{
							SubscribeOnMetricsProviderChanged();
							_htmlItem = CreateHtmlItem();
						}
					}
				}
				return;
			}

			if (!PlatformInfo.IsWindows)
				return;
			if (CompatibilityMode == CompatibilityModes.CrossPlatform)
				return;

			if (RtfRenderingType != RichTextRenderingType.RTF)
			{
				// For the image types, restores the RTF string saved for this identity, if any.
				if (_rtfContentMap.TryGetValue(_currentIdentity, out var rtf))
				{
					_rtf = rtf;
				}
				return;
			}

			// Switches to the engine saved for this identity. Without an entry, the current engine
			// stays.
			if (_rtfMap.TryGetValue(_currentIdentity, out var richText))
				DDWord = richText;

			if (OnlyForTests_StateChanged != null)
			{
				OnlyForTests_StateChanged("QuickLoad2: " + _currentIdentity);
				if (DDWord != oldDDWord)
				{
					OnlyForTests_StateChanged("QuickLoad3: ddword was updated");
				}
			}
		}

		internal void OnlyForTests_QuickLoad(BinaryReader binReader)
		{
			QuickLoad(binReader);
		}

		#endregion Overridden methods

		/// <summary>
		/// Gets and sets the background color of the RichTextBox.
		/// </summary>
		[TypeConverter(typeof(ColorWithTransparentTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditorWithTransparent, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DescriptionKey("Desc_RichTextBox_BackColor")]
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Transparent")]
		public Color BackColor
		{
			get { return _backColor; }
			set
			{
				// Unlike most members, the local field is updated even when a designer target is
				// attached.
				if (_designTarget != null)
					_designTarget.BackColor = value;
				_backColor = value;
			}
		}

		/// <summary>
		/// Determines if the RichTextBox can grow if its content exceed its area.
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		[DescriptionKey("Desc_RichTextBox_CanGrow")]
		public bool CanGrow
		{
			get { return _canGrow; }
			set { _canGrow = value; }
		}

		/// <summary>
		/// Determines if the RichTextBox can shrink if its content is smaller than its area.
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		[DescriptionKey("Desc_RichTextBox_CanShrink")]
		public bool CanShrink
		{
			get { return _canShrink; }
			set { _canShrink = value; }
		}

		/// <summary>
		/// Gets and sets the color of text for the RichTextBox.
		/// </summary>
		[TypeConverter(typeof(ColorTypeConverter))]
		[Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ColorEditor.ColorTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DescriptionKey("Desc_RichTextBox_ForeColor")]
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Black")]
		[Browsable(false)]
		public Color ForeColor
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
					return;
				}
				_foreColor = value;
			}
		}

		[Editor("GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors.FontTypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(UITypeEditor))]
		[DescriptionKey("Desc_RichTextBox_Font")]
		[Category("Appearance")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
					return;
				}
				_font = value;
			}
		}

		/// <summary>
		/// Determines the indent value for bullet points.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_BulletIndent")]
		[DefaultValue(DefaultBulletIndent)]
		[Browsable(false)]
		[Category("Behavior")]
		public float BulletIndent
		{
			get { return _bulletIndent; }
			set { _bulletIndent = value; }
		}

		/// <summary>
		/// Specifies the maximum length that the RichTextBox can contain.
		/// </summary>
		[DefaultValue(0)]
		[Browsable(false)]
		[Category("Data")]
		[DescriptionKey("Desc_RichTextBox_MaxLength")]
		public int MaxLength
		{
			get { return _maxLength; }
			set
			{
				_maxLength = value;
				// Negative lengths are stored as 0.
				if (_maxLength < 0)
					_maxLength = 0;
			}
		}

		[Description("Internal use only")]
		[Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object DesignTarget
		{
			// Any object that is not an IRichEditDesignTarget sets the target to null, which ends
			// forwarding.
			set { _designTarget = value as IRichEditDesignTarget; }
		}

        [EditorBrowsable(EditorBrowsableState.Never)]
		public static RichTextType DetectType(string fileName)
		{
			// Null or empty names count as RTF. Otherwise the extension after trimming trailing
			// whitespace decides, without regard to letter case, so "notes.TXT " gives Text and
			// "a.doc" gives Rtf.
			if (string.IsNullOrEmpty(fileName))
				return RichTextType.Rtf;
			string name = fileName.TrimEnd();
			if (name.EndsWith(".html", StringComparison.InvariantCultureIgnoreCase) ||
				name.EndsWith(".htm", StringComparison.InvariantCultureIgnoreCase))
			{
				return RichTextType.Html;
			}

			if (name.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase))
			{
				return RichTextType.Text;
			}

			return RichTextType.Rtf;
		}

		/// <summary>
		/// Determines the alignment of the contents in the RichTextBox.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_SelectionAlignment")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue(TextAlignment.Left)]
		[Browsable(false)]
		[Category("Behavior")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public TextAlignment SelectionAlignment
		{
			get
			{
				// Without a designer target the getter always reports Left.
				if (_designTarget == null)
					return TextAlignment.Left;

				return _designTarget.SelectionAlignment;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionAlignment = value;
					return;
				}
				// Without a designer target, alignment is applied only to a non-empty selection.
				if (SelectionLength <= 0)
					return;

				byte alignment = 0;

				// Maps the enum to the codes passed to the engine's SetJustify. Values not listed
				// keep 0, the same code as Left.
				switch (value)
				{
					case TextAlignment.Left:
						alignment = 0;
						break;
					case TextAlignment.Center:
						alignment = 2;
						break;
					case TextAlignment.Right:
						alignment = 1;
						break;
					case TextAlignment.Justified:
						alignment = 3;
						break;
				}

				DDWord?.SetJustify(SelectionStart, SelectionLength, alignment);
			}
		}

        /// <summary>
        /// Specifies whether the content of the RichTextBox can span multiple lines.
        /// </summary>
        [DescriptionKey("Desc_RichTextBox_Multiline")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue(true)]
		[Browsable(false)]
		[Category("Behavior")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Multiline
		{
			get { return _isMultiLine; }
			set { _isMultiLine = value; }
		}

		/// <summary>
		/// Determines if the SelectedText has a bullet at the beginning.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_SelectionBullet")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool SelectionBullet
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionBullet;
				// Without a designer target the getter always reports false.
				return false;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionBullet = value;
					return;
				}

				if (DDWord == null) return;

				// Bullets are applied at the start of the paragraph that holds SelectionStart.
				int start = DDWord.GetParagraphStartPosition(SelectionStart);

				if (value)
				{
					// In empty text, or when the paragraph does not already start with the bullet
					// character, the bullet and a tab are inserted and both set in Symbol.
					// Otherwise only the font of the existing bullet is set again.
					if (DDWord.GetTextLength() == 0 || DDWord.GetText(start, 1)[0] != '\xB7') //'Bullet  '•'
					{
						DDWord.ExternalInsertChar(start, '\xB7');
						DDWord.ExternalInsertChar(start + 1, '\t');
						DDWord.SetFontName(start, 2, "Symbol");
					}
					else
						DDWord.SetFontName(start, 1, "Symbol");
				}
				else
				{
					if (DDWord.GetTextLength() < 1)
						return;
					// Removal happens only when the paragraph starts with the bullet in Symbol. A
					// following tab is removed with it.
					if (DDWord.GetText(start, 1)[0] == '\xB7' && DDWord.GetFontName(start, 1) == "Symbol")
					{
						if (DDWord.GetTextLength() >= 2 && DDWord.GetText(start + 1, 1)[0] == '\t')
							DDWord.ExternalDeleteChars(start, 2);
						else
							DDWord.ExternalDeleteChars(start, 1);
					}
				}
			}
		}

		/// <summary>
		/// Determines the offset text value for selecting string in the RichTextBox.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_SelectionCharOffset")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Category("Behavior")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float SelectionCharOffset
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionCharOffset;

				return DDWord?.GetCharOffset(SelectionStart, SelectionLength) ?? 0.000F;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionCharOffset = value;
					return;
				}

				DDWord?.SetCharOffset(SelectionStart, SelectionLength, value);
			}
		}

		/// <summary>
		/// Determines the color of text in the RichTextBox.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_SelectionColor")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color SelectionColor
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.ForeColor;
				// The engine may report a Color or an ARGB integer. Null gives Color.Empty, and an
				// integer with zero alpha gives Transparent, so 0x00FF0000 reads as Transparent.
				var v = DDWord?.GetTextColor(SelectionStart, SelectionLength);
				if (v == null)
					return Color.Empty;
				if (v is Color vc)
					return vc;

				Color cr = Color.FromArgb((int)v);
				if (cr.A != 0)
					return cr;

				return Color.Transparent;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.ForeColor = value;
					return;
				}

				DDWord?.SetTextColor(SelectionStart, SelectionLength, value);
			}
		}

		/// <summary>
		/// Determines the selected background color in the RichTextBox.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_SelectionBackColor")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Color SelectionBackColor
		{
			get
			{
				if (_designTarget != null) return _designTarget.SelectionBackColor;

				if (DDWord == null)
					return Color.Transparent;

				object v = DDWord.GetTextBackColor(SelectionStart, SelectionLength);
				// Unlike SelectionColor, a null value also ends as Transparent, because
				// Color.Empty has zero alpha.
				Color cr = v == null ? Color.Empty : v is Color ? (Color)v : Color.FromArgb((int)v);
				return cr.A != 0 ? cr : Color.Transparent;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionBackColor = value;
					return;
				}

				DDWord?.SetTextBackColor(SelectionStart, SelectionLength, value);
			}
		}

		/// <summary>
		/// Determines the protected value for selecting string in the RichTextBox.
		/// This property is obsolete - do not use!
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Category("Behavior")]
		[Obsolete("Do not use!")]
		[DescriptionKey("Desc_RichTextBox_SelectionProtected")]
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
					return;
				}

				DDWord?.SetProtected(SelectionStart, SelectionLength, value);
			}
		}

		/// <summary>
		/// Determines the font for selecting string in the RichTextBox.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_SelectionFont")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Font SelectionFont
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionFont;
				// Falls back to the control's Font when there is no engine.
				return DDWord?.GetFont(SelectionStart, SelectionLength) ?? Font;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionFont = value;
					return;
				}

				DDWord?.SetFont(SelectionStart, SelectionLength, value);
			}
		}

		/// <summary>
		/// Determines the starting position of a string in the RichTextBox.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_SelectionStart")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Category("Behavior")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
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
					return;
				}

				// The stored start is clamped to the text length, so 50 on a 20-character text
				// becomes 20.
				if (DDWord == null) return;
				_selectionStart = value;
				if (_selectionStart > DDWord.GetTextLength())
					_selectionStart = DDWord.GetTextLength();
			}
		}

		/// <summary>
		/// Determines the number of characters selected in the RichTextBox.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_SelectionLength")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int SelectionLength
		{
			get
			{
				if (_designTarget != null) return _designTarget.SelectionLength;
				return _selectionLength;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionLength = value;
					return;
				}
                // The length is stored only on Windows outside cross-platform mode with an engine.
                if (!PlatformInfo.IsWindows)
                    return;
                if (CompatibilityMode == CompatibilityModes.CrossPlatform)
                    return;
				if (DDWord == null)
					return;

				_selectionLength = value;
				int length = DDWord.GetTextLength();
				// The selection is cut off at the end of the text. Start 15 with length 10 on 20
				// characters keeps 5.
				if (_selectionStart + _selectionLength > length)
					_selectionLength = length - _selectionStart;
			}
		}

		/// <summary>
		/// Set or get the left offset for the selected text.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_SelectionIndent")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float SelectionIndent
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionIndent;

				return DDWord?.GetIndent(IndentType.Left, SelectionStart) ?? 0;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionIndent = value;
					return;
				}

				DDWord?.SetIndent(IndentType.Left, SelectionStart, SelectionLength, value);
			}
		}

		/// <summary>
		/// Set or get the right offset for the selected text.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_SelectionRightIndent")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float SelectionRightIndent
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionRightIndent;
				return DDWord?.GetIndent(IndentType.Right, SelectionStart) ?? 0;
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionRightIndent = value;
					return;
				}

				DDWord?.SetIndent(IndentType.Right, SelectionStart, SelectionLength, value);
			}
		}

		/// <summary>
		/// Set or get the indent for the following lines of the paragraph, relative to the indent of the first line.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_SelectionHangingIndent")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public float SelectionHangingIndent
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectionHangingIndent;
				var dd = DDWord;
				// The sign is flipped both ways, so a positive property value is stored in the
				// engine as a negative hanging indent.
				return dd == null ? 0 : -dd.GetIndent(IndentType.Hanging, SelectionStart);
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectionHangingIndent = value;
					return;
				}
				DDWord?.SetIndent(IndentType.Hanging, SelectionStart, SelectionLength, -value);
			}
		}

		/// <summary>
		/// Determines the selected string in the RichTextBox.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_SelectedText")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Category("Data")]
		[Localizable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string SelectedText
		{
			get
			{
				if (_designTarget != null)
					return _designTarget.SelectedText;

				if (DDWord == null)
					return string.Empty;
				return DDWord.GetText(_selectionStart, _selectionLength);
			}
			set
			{
				if (_designTarget != null)
				{
					_designTarget.SelectedText = value;
					return;
				}

				// Null is ignored. Otherwise the selection is deleted and the value is inserted at
				// the selection start.
				if (DDWord != null)
				{
					if (value != null)
					{
						DDWord.SetPosition(_selectionStart);
						if (_selectionLength > 0)
						{
							DDWord.ExternalDeleteChars(_selectionStart, _selectionLength);
						}
						DDWord.ExternalInsertString(value);
					}
				}
			}
		}

		/// <summary>
		/// Loads an RTF file, Html file or text file into the RichTextBox.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_LoadFile")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadFile(string fileName)
		{
			// The content type comes from the file extension, and the file is closed after
			// loading.
			using (Stream file = File.OpenRead(fileName))
				Load(file, DetectType(fileName));
		}

		/// <summary>
		/// Loads RTF content from a stream into the RichTextBox.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DescriptionKey("Desc_RichTextBox_LoadFile")]
		public void LoadFile(Stream stream)
		{
			Load(stream, RichTextType.Rtf);
		}

		/// <summary>
		/// Inserts a field by name into the cursor position of RichTextBox.
		/// Use the LoadFile method to load the RTF file and call the InsertField method to
		/// assign an actual value to the InsertField at run time.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_InsertField")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void InsertField(string fieldName)
		{
			if (DDWord == null)
				return;
			// Blank or whitespace-only names are ignored.
			if (string.IsNullOrEmpty(fieldName) || fieldName.Trim().Length == 0)
				return;
			SelectionLength = 0;
			// Inserts the field marker at SelectionStart, so "City" becomes "[!City]". The
			// selection length is then set to the name length, and the engine is told to prepare
			// its fields.
			SelectedText = $"[!{fieldName}]";
			SelectionLength = fieldName.Length;
			DDWord.PrepareFields();
			return;
		}

		/// <summary>
		/// Replaces a field within the RichTextBox with a string.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_ReplaceField")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ReplaceField(string fieldName, string replaceText)
		{
			// A null replacement is passed as an empty string.
			DDWord?.ReplaceField(fieldName, replaceText ?? "");
			return;
		}

		/// <summary>
		/// Finds a character in the character set within a RichTextBox and
		/// returns the index of the character.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_Find")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Find(char[] characterSet)
		{
			// Every Find overload returns -1 when no engine exists.
			return DDWord?.Find(characterSet) ?? -1;
		}

		/// <summary>
		/// Finds a string within the RichTextBox and returns the index of the first
		/// character of the string within the control.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_Find")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Find(string str)
		{
			return DDWord?.Find(str, 0) ?? -1;
		}

		/// <summary>
		/// Finds a string within a RichTextBox, starting at the given position, and returns the index of the first
		/// character of the string in the control.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_Find")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Find(string str, int start)
		{
			return DDWord?.Find(str, start) ?? -1;
		}

		/// <summary>
		/// Finds a string within a RichTextBox using the given search options and returns the index of the first character of the string within
		/// the control.
		/// </summary>
		[DescriptionKey("Desc_RichTextBox_Find")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Find(string str, int start, RichTextBox.FindOptions findOptions)
		{
			return DDWord?.Find(str, start, findOptions) ?? -1;
		}
		#endregion

		/// <summary>
		/// Supplies images to the HTML layout. Only external images named by a string are resolved,
		/// through the resource locator; every other request gets an empty ImageInfo.
		/// </summary>
		private sealed class RtbImageLocator : IImageLocatorService
		{
			readonly ResourceLocator _resourceLocator;

			public RtbImageLocator(ResourceLocator resourceLocator)
			{
				_resourceLocator = resourceLocator;
			}

			ImageInfo IImageLocatorService.GetImageData(ILayoutArea area, bool useCache)
			{
				var imageInfo = new ImageInfo();

				return imageInfo;
			}

			ImageInfo IImageLocatorService.GetImageData(Extensibility.Rendering.Components.IImage image, bool useCache)
			{
				if (_resourceLocator == null || image == null)
				{
					return new ImageInfo();
				}

				if (image.Source == PageReportModel.ImageSource.External)
				{
					if (image.Value is string imageName)
					{
						// Find the external resource.
						var resource = _resourceLocator.GetResource(new ResourceInfo(imageName, ResourceType.Image));
						if (resource.Value is object)
						{
							// Load image.
							var byteImg = new byte[resource.Value.Length];
							resource.Value.Read(byteImg, 0, byteImg.Length);
							var v = new ImageInfo(new System.IO.MemoryStream(byteImg), ImageHelper.GetMimeType(byteImg));
							return ImageConverterService.InstanceExport.Convert(v);
						}
					}
				}

				return new ImageInfo();
			}

			ImageInfo IImageLocatorService.GetImageData(Extensibility.Rendering.Components.IStyle style, bool useCache)
			{
				var imageInfo = new ImageInfo();

				return imageInfo;
			}
		}
	}
}
