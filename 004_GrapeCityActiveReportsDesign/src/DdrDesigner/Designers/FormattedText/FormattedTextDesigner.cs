/*
 * Draws an HTML formatted-text report item on the design surface. It renders the item once into a
 * cached metafile, and a control glyph repaints that metafile. FormattedTextImage builds the
 * metafile from the evaluated Html custom property and hands the drawing to
 * FormattedTextDesignerHelper. The helper fills the background colour, draws the background image,
 * then lays out and draws the HTML as a containing block. Changes to the component or its style
 * designer drop the cache, so the next paint rebuilds it. SmartPanelTarget must be set before the
 * smart panel UI opens, because CreateWizard reads it to choose between the properties wizard and
 * the mail-merge page.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Wizards;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
	[ToolboxItem(false), Guid("6506BA6D-292E-40cc-945E-FDED21347890")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	[LocalizedDisplayNameAttribute2("FormattedText")]
	internal sealed class FormattedTextDesigner : CustomReportItemDesigner, IValidateable, IWizardProvider
	{
		#region Wizard
		/// <summary>
		/// Chooses which wizard page CreateWizard returns.
		/// </summary>
		private enum SmartPanelPage
		{
			Home,
			MailMerge
		}
		private SmartPanelPage SmartPanelTarget { get; set; }
		/// <summary>
		/// Reads SmartPanelTarget, which OnEditCustomProperties sets to MailMerge just before
		/// showing the UI and OpenSmartPanel resets to Home.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			if (SmartPanelTarget == SmartPanelPage.MailMerge) return FormattedTextWizard.CreateMailMergePage(ReportItem.Site, this);
			return FormattedTextWizard.CreatePropertiesListWizardGroup(ReportItem.Site, this);
		}
		/// <summary>
		/// Resets the target first, so a plain open doesn't reuse a MailMerge value left by an
		/// earlier mail-merge command.
		/// </summary>
		protected override void OpenSmartPanel()
		{
			SmartPanelTarget = SmartPanelPage.Home;
			base.OpenSmartPanel();
		}
		#endregion

		#region ctors
		/// <summary>
		/// Registers the default design size once for this designer type; if the culture service is
		/// absent, nothing is registered.
		/// </summary>
		static FormattedTextDesigner()
		{
			var culture = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			culture?.AddPreferableComponentSize(
				typeof(FormattedTextDesigner),
				new DesignSize(culture.FormattedTextDefaultWidth, culture.FormattedTextDefaultHeight));
		}
		#endregion

		#region props
		/// <summary>
		/// Created on first access and reused for the designer's lifetime.
		/// </summary>
		public override Behavior.Glyph ControlGlyph
		{
			get { return _controlGlyph ?? (_controlGlyph = new FormattedTextControlGlyph(this)); }
		}
		#endregion 

		#region methods

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Dereferences component.Site, so the component must already be sited.
			AccessibleName = component.Site.Name;
			ActionLists.Add(new FormattedTextActionList(this));
		}

		/// <summary>
		/// Returns null while either dimension is zero, otherwise a metafile cached in
		/// _formattedTextImage. For example, a 200x100 item reuses a 200x100 cache, but after a
		/// resize to 250 wide the size check discards the cache and the image is rebuilt at the new
		/// size.
		/// </summary>
		private Image FormattedTextImage
		{
			get
			{
				if (Width == 0 || Height == 0)
				{
					return null;
				}
				float factor = ConversionService.ScalingFactor;
				RectangleF Rect = new RectangleF(PointF.Empty, new SizeF(Width, Height));
				try
				{
					if (_formattedTextImage != null)
					{
						if (Rect.Width != _formattedTextImage.Width || Rect.Height != _formattedTextImage.Height)
						{
							_formattedTextImage = null;
						}
					}
				}
				catch (Exception)
				{
					// If reading the cached image's size throws, the cache is dropped and nothing
					// is drawn on this paint.
					_formattedTextImage = null;
					return null;
				}

				if (_formattedTextImage == null)
				{
					// The metafile is recorded against a screen device context taken from the
					// desktop window, with bounds in pixels equal to the item's Width and Height.
					using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
					{
						var hDC = g.GetHdc();
						_formattedTextImage = new Metafile(hDC, Rect, MetafileFrameUnit.Pixel);
						// The HDC is handed back to g before g is disposed; the metafile keeps its
						// own reference frame.
						g.ReleaseHdc(hDC);
					}
					using (var g = Graphics.FromImage(_formattedTextImage))
					{
						g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
						UpdateBackgroundCache(g, new Rectangle(0, 0, Width, Height));
						var HTML = HtmlAsString;
						// With no HTML, a placeholder help message is drawn instead. The layout
						// rectangle is divided by the scaling factor and then scaled back up: with
						// factor 2 and Width 200, text wraps in 100 units that cover 200 after
						// scaling.
						if (string.IsNullOrWhiteSpace(HTML))
						{
							var s = ReportItem.Name + ": " + CommonResources.FormattedTextHelpMessage;
							var graphicsState = g.Save();
							try
							{
								g.ScaleTransform(ConversionService.ScalingFactor, ConversionService.ScalingFactor);
								g.DrawString(s, Font, Brushes.Black, new RectangleF(PointF.Empty, new SizeF(Width / factor, Height / factor)));
							}
							finally
							{
								// Restores the transform before the placeholder image is returned
								// early.
								g.Restore(graphicsState);
							}
							return _formattedTextImage;
						}
						// Passes the size in twips, which matches the twip page scale the helper
						// sets before drawing.
						DesignerHelper.Render(g, FontsFactory, MetricsProvider,
							new DocRenderersFactory(FontsFactory),
							new SizeF(ComponentWidth.ToTwips(), ComponentHeight.ToTwips()), StyleDesigner.Style,
							DesignBackgroundImage, factor);
					}
				}

				return _formattedTextImage;
			}
		}
		/// <summary>
		/// Returns the Html expression's evaluated value as text, or an empty string when Html is
		/// null or no evaluator service is available.
		/// </summary>
		private string HtmlAsString
		{
			get
			{
				if (Html == null) return string.Empty;
				IExpressionEvaluatorService expression = Component.Site.GetService<IExpressionEvaluatorService>();

				return expression != null ? Convert.ToString(expression.Evaluate(Html), CultureInfo.CurrentCulture) : string.Empty;
			}
		}
		/// <summary>
		/// Created lazily; it keeps the report item, site and evaluator that were current at its
		/// first use.
		/// </summary>
		private FormattedTextDesignerHelper DesignerHelper
		{
			get
			{
				if (_designerHelper == null)
				{
					var ctx = Component.Site.GetService<IExpressionEvaluatorService>();
					_designerHelper = new FormattedTextDesignerHelper(ReportItem, Component.Site, ctx);
				}
				return _designerHelper;
			}
		}

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Only changes to this component or its style designer invalidate the cached image;
			// other components' changes keep it.
			if (e != null && (Equals(e.Component, Component) || IsComponentStyleDesigner(e.Component)))
			{
				_formattedTextImage = null;
				_styleChanged = true;
			}
			base.OnComponentChanged(sender, e);
		}

		protected internal override bool CanBeReportPart()
		{
			// Allowed only for items placed directly in the body of a report that can act as a
			// library.
			return Parent is BodyDesigner && ReportDesigner.CanBeLibrary();
		}
		#endregion

		#region private classes
		/// <summary>
		/// Builds the smart panel items and handles the mail-merge command.
		/// </summary>
		private sealed class FormattedTextActionList : TextFormatCommandsBase
		{
			private readonly FormattedTextDesigner _designer;
			internal FormattedTextActionList(FormattedTextDesigner designer)
				: base(designer.ReportItem)
			{
				_designer = designer;
			}
			/// <summary>
			/// Adds the shadow properties that count as designer properties of CustomReportItem,
			/// then the general actions, and finally the command items inferred from this list.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var actionItems = new DesignerActionItemCollection();

				foreach (PropertyDescriptor pd in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (!ReportComponentDesigner.IsDesignerProperty(pd, typeof(CustomReportItem))) continue;
					actionItems.Add(new PropertyDescriptorActionItem(pd,
						typeof(CustomReportItemDesigner).IsAssignableFrom(pd.ComponentType) ? _designer : (IComponent)_designer.ReportItem));
				}

				foreach (var actionItem in _designer.GetGeneralActionList(this))
				{
					actionItems.Add(actionItem);
				}
				InferCommandItems(this, actionItems);
				return actionItems;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 61476)]
			private CommandStatus OnEditCustomProperties(ICollection paramsIn, out ICollection paramsOut)
			{
				paramsOut = null;
				if (Component?.Site != null)
				{
					_designer.SmartPanelTarget = SmartPanelPage.MailMerge;
					((DesignerActionUIService)Component.Site.GetService(typeof(DesignerActionUIService)))
						.ShowUI(Component);
				}
				return CommandStatus.NoError;
			}	
		}

		/// <summary>
		/// Paints the cached formatted-text image as the body of the item on the design surface.
		/// </summary>
		private sealed class FormattedTextControlGlyph : ControlBodyGlyph
		{
			private readonly FormattedTextDesigner _designer;
			public FormattedTextControlGlyph(FormattedTextDesigner designer)
				: base(designer.BehaviorService, designer, new PlaceHolderBehavior(designer))
			{
				_designer = designer;
			}

			public override void Paint(PaintEventArgs pe)
			{
				// When only the selection is painted, the background fill and image are skipped;
				// base.Paint always runs last.
				if (!PaintSelectionOnly(pe))
				{
					if (!_designer.IsTransparent)
					{
						pe.Graphics.FillRectangle(GetParentBrush(_designer), pe.ClipRectangle);
					}
					DrawImage(pe);
				}
				base.Paint(pe);
			}

			private void DrawImage(PaintEventArgs pe)
			{
				// The clip is intersected inside a saved state, and the image is stretched into
				// the clip rectangle. Borders are drawn after the state is restored, so this clip
				// doesn't cut them.
				var graphicsState = pe.Graphics.Save();
				try
				{
					pe.Graphics.SetClip(pe.ClipRectangle, CombineMode.Intersect);
					// The second read returns the same cached instance, because the size is
					// unchanged between the two calls.
					if(_designer.FormattedTextImage != null)
					{
						pe.Graphics.DrawImage(_designer.FormattedTextImage, pe.ClipRectangle);
					}
				}
				finally
				{
					pe.Graphics.Restore(graphicsState);
				}
				DesignerUtilities.RenderBorders(pe.Graphics, _designer);
			}
		}
		#endregion

		#region private fields
		private FormattedTextControlGlyph _controlGlyph;
		private Image _formattedTextImage;
		/// <summary>
		/// Only background and border styles are offered for this item.
		/// </summary>
		private static readonly Styles[] StylesArray = new[]
		{
			Styles.BackgroundColor,
			Styles.BackgroundImage,
			Styles.BorderColor,
			Styles.BorderStyle,
			Styles.BorderWidth
		};
		private FormattedTextDesignerHelper _designerHelper;
		#endregion

		#region properties

		public override Styles[] StyleProperties
		{
			get
			{
				return StylesArray;
			}
		}
		/// <summary>
		/// Key of the custom property that stores the encode flag.
		/// </summary>
		internal const string EncodeMailMergeFieldsPropertyName = "EncodeMailMergeFields";
		[Category("Data")]
		[ShadowProperty("PropertyEncodeMailMergeFields",
						"PropertyEncodeMailMergeFieldsDescription")]
		[DefaultValue(true)]
		private bool EncodeMailMergeFields
		{
			// Returns false only when the property exists, is constant, and parses as false
			// ("False"). A missing property, an expression, or text such as "abc" yields true.
			get
			{
				var encodeProperty = ReportItem.CustomProperties[EncodeMailMergeFieldsPropertyName];
				if (encodeProperty != null)
				{
					var val = encodeProperty.Value;
					if (val.IsConstant)
					{
						bool bResult;
						return !bool.TryParse(val.ToString(), out bResult) || bResult;
					}
				}

				return true;
			}

			// Replaces any existing entry with a constant "True" or "False" written in the
			// invariant culture.
			set
			{
				var encodeProperty = ReportItem.CustomProperties[EncodeMailMergeFieldsPropertyName];
				if (encodeProperty != null)
				{
					ReportItem.CustomProperties.Remove(encodeProperty);
				}

				encodeProperty = new CustomPropertyDefinition(EncodeMailMergeFieldsPropertyName, (ExpressionInfo)value.ToString(CultureInfo.InvariantCulture));
				ReportItem.CustomProperties.Add(encodeProperty);
			}
		}

		[Category("Data")]
		[ShadowProperty("PropertyHtml",
					   "PropertyHtmlDescription")]
		[TypeConverter(typeof(StringExpressionInfoConverter))]
		[Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))]
		private ExpressionInfo Html
		{
			// Reads the "Html" custom property, or an empty expression when it is absent.
			get
			{
				var html = ReportItem.CustomProperties["Html"];
				if (html == null)
				{
					return ExpressionInfo.FromString(string.Empty);
				}
				return html.Value;
			}

			// Replaces the "Html" entry rather than editing it, so the collection never holds two
			// entries under that name.
			set
			{
				var html = ReportItem.CustomProperties["Html"];
				if (html != null)
				{
					ReportItem.CustomProperties.Remove(html);
				}

				html = new CustomPropertyDefinition("Html", value);
				ReportItem.CustomProperties.Add(html);
			}
		}

		[Category("Data")]
		[ShadowProperty("PropertyMailMerge",
					   "PropertyMailMergeDescription")]
		[Editor(typeof(MailMergeFieldsUITypeEditor), typeof(UITypeEditor))]
		public CustomPropertyDefinitionCollection MailMergeFields
		{
			// Exposes the whole custom property collection, which also holds the Html and
			// encode-flag entries.
			get { return ReportItem.CustomProperties; }
		}

		#endregion

		#region IValidateable

		/// <summary>
		/// Reports no validation entries for this item.
		/// </summary>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			var res = Array.Empty<ValidationEntry>();

			return res;
		}

		#endregion

		internal override bool IsTransparent
		{
			get { return IsTransparentItem(); }
		}
		protected internal override bool IsAllowedInsideReportPart => true;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class FormattedTextDesignerHelper
	{
		private readonly CustomReportItem _formattedText;
		private readonly IServiceProvider _services;
		private readonly IExpressionEvaluatorService _expressionContext;
		
		/// <summary>
		/// A report item is required; services and expressionContext may be null, and each use of
		/// them checks for that.
		/// </summary>
		public FormattedTextDesignerHelper(
			CustomReportItem reportItemDefinition,
			IServiceProvider services,
			IExpressionEvaluatorService expressionContext)
		{
			if (reportItemDefinition == null)
				throw new ArgumentNullException("reportItemDefinition", "FormattedTextDesignerHelper: reportItemDefinition is not specified");

			_formattedText = reportItemDefinition;
			_services = services;
			_expressionContext = expressionContext;
		}

		/// <summary>
		/// Reports every feature as unsupported through one shared instance.
		/// </summary>
		private sealed class TargetDevice : ITargetDevice
		{
			private TargetDevice()
			{ }

			public DeviceCapabilities this[Features feature]
			{
				get { return new DeviceCapabilities(false, null); }
			}

			public static readonly ITargetDevice Instance = new TargetDevice();
		}


		/// <summary>
		/// Draws in three passes inside a saved graphics state: background colour, background
		/// image, then the HTML content. The state is restored at the end even if drawing throws.
		/// </summary>
		public void Render(
			Graphics graphics,
			IFontsFactory fontsFactory,
			ITextMetricsProvider metricsProvider,
			IRenderersFactory renderersFactory,
			SizeF size,
			Style designStyle,
			DesignImage background,
			float scalingFactor)
		{
			if (graphics == null)
				throw new ArgumentNullException("graphics", "DesignerHelper: graphics is null");

			var gState = graphics.Save();
			try
			{
				// Point units at a page scale of 0.05 make one unit a twip, so a region built from
				// a size in twips covers the item.
				graphics.PageScale = 0.05f;
				graphics.PageUnit = GraphicsUnit.Point;
				var region = new RectangleF(0, 0, size.Width, size.Height);

				var ds = new DesignStyle(designStyle, _expressionContext);
				var con = ds.BackgroundColor.ToColor();
				// An empty colour becomes transparent, and zero alpha skips the fill.
				var backgroundColor = con.IsEmpty ? Color.Transparent : con;
				if (backgroundColor.A != 0)
				{
					using (SolidBrush brush = new SolidBrush(backgroundColor))
					{
						graphics.FillRectangle(brush, region);
					}
				}

				graphics.PageScale = 1;
				// The background image is drawn in display units at scale 1.
				graphics.PageUnit = GraphicsUnit.Display;
				//Draw background image
				if (background != null)
				{
					background.Draw(graphics, metricsProvider, region, RectangleF.Empty, null);
				}

				graphics.PageScale = 0.05f;
				graphics.PageUnit = GraphicsUnit.Point;
				// Content is drawn in twips, multiplied by the scaling factor.
				graphics.ScaleTransform(scalingFactor, scalingFactor);
				if (_formattedText != null)
				{

					var html = _formattedText.CustomProperties["Html"]?.Value;
					// Only a constant, non-blank Html value is rendered; Html given as an
					// expression is not drawn here.
					if (!string.IsNullOrWhiteSpace((string)html) && html != ExpressionInfo.EmptyString && html.IsConstant)
					{
						if (_expressionContext != null)
						{
							// The constant is passed through the evaluator when one exists,
							// turning the expression into plain text.
							html = (ExpressionInfo)Convert.ToString(_expressionContext.Evaluate(html), CultureInfo.CurrentCulture);
						}

						var containingBlock = BuildContainingBlock(_services, size, scalingFactor, (string)html, fontsFactory);

						IConfigurationManager configuration = GlobalServices.Instance.EnsureConfigurationManager(null);

						// The render context uses a device without capabilities; line breaking and
						// font hinting come from the global configuration.
						var graphicsRenderContext = new GraphicsRenderContext(TargetDevice.Instance, GraphicsCanvasFactory.Create(graphics, fontsFactory,
						new GraphicsCanvasFactory.CanvasSettings()
						{
							ImageConverterService = ImageConverterService.InstanceViewer,
							LineBreaking = configuration.GetLineBreaking(),
							FontHinting = configuration.IsTrueTypeFontHinting() ? FontHinting.TrueType : FontHinting.None
						}
						), metricsProvider, renderersFactory, null, null, true, true, true);
						containingBlock.Draw(graphicsRenderContext);
					}
				}
			}
			finally
			{
				graphics.Restore(gState);
			}
		}
		/// <summary>
		/// Escapes "&lt;%" and "/%&gt;" to entity forms before parsing. The layout size is divided
		/// by scalingFactor: 2880 twips at factor 2 lays out in 1440, which Render's scale
		/// transform doubles again.
		/// </summary>
		internal static GrapeCity.ActiveReports.FormattedText.Layout.Boxes.IContainingBlock BuildContainingBlock(IServiceProvider services, SizeF size, float scalingFactor, string html, IFontsFactory fonts)
		{
			html = html.Replace("<%", "&lt;%");
			html = html.Replace("/%>", "/%&gt;");

			IConfigurationManager configuration = GlobalServices.Instance.EnsureConfigurationManager(null);


			// Measurement uses the same line-breaking setting as drawing.
			var measureService = new TextMetricsProvider(fonts, new TextMetricsProvider.TextSettings()
			{
				LineBreaking = configuration.GetLineBreaking()
			});
			return CreateInitialBlock(services, measureService,
				new SizeF(size.Width / scalingFactor, size.Height / scalingFactor),
				html);
		}

		private static GrapeCity.ActiveReports.FormattedText.Layout.Boxes.IContainingBlock CreateInitialBlock(IServiceProvider services, ITextMetricsProvider metricsProvider,
			SizeF size, string html)
		{
			try
			{
				// Returns null for empty HTML instead of building a block.
				if (string.IsNullOrEmpty(html))
				{
					return null;
				}
				var report = services?.GetService(typeof(PageReport)) as PageReport;
				var locator = services?.GetService(typeof(ResourceLocator)) as ResourceLocator;
				// A resource locator registered as a service takes precedence over the report's
				// own locator.
				if (locator == null)
					locator = report?.ResourceLocator;
				var result = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.ContainingBlockFactory.Create(html, locator, metricsProvider,
					new GrapeCity.ActiveReports.Rendering.Image.ImageLocatorService(locator, ImageConverterService.InstanceExport, report?.Report),
					() => size);
				// A null result from the factory is shown as a red "body node not found" message.
				if (result == null)
					return CreateErrorBlock(metricsProvider, size, "<html><body><span style='color:red'>" + CommonResources.HtmlBodyNodeNotFound + "</span></body></html>");
				result.Measure(size);
				return result;
			}
			catch (GrapeCity.ActiveReports.FormattedText.FormattedTextException)
			{
				// Parse failures of the formatted-text kind produce the same red message.
				return CreateErrorBlock(metricsProvider, size, "<html><body><span style='color:red'>" + CommonResources.HtmlBodyNodeNotFound + "</span></body></html>");
			}
			catch (Exception e)
			{
				// Any other exception produces a red message containing the exception text.
				return CreateErrorBlock(metricsProvider, size, "<html><body><span style='color:red'>" +
				string.Format(CommonResources.InvalidHTML, e.Message) + "</span></body></html>");
			}
		}

		/// <summary>
		/// Builds the error block without a resource locator or image service, measured to the same
		/// size as the requested content.
		/// </summary>
		private static GrapeCity.ActiveReports.FormattedText.Layout.Boxes.IContainingBlock CreateErrorBlock(ITextMetricsProvider metricsProvider,
			SizeF size, string HTMLWithError)
		{
			var result = GrapeCity.ActiveReports.FormattedText.Layout.Boxes.ContainingBlockFactory.Create(HTMLWithError, null, metricsProvider, null,
				() => size);
			result.Measure(size);
			return result;
		}
	}
}
