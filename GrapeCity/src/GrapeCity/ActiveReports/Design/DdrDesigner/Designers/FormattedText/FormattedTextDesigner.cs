/*
 * Designer for the formatted text report item. It stores the HTML and the mail merge encoding flag
 * as custom properties on the report item and exposes them as shadow properties. It also caches a
 * metafile of the rendered content, which the control glyph draws. The cached image is rebuilt
 * lazily when its size no longer matches the designer's, and it is dropped whenever the component
 * or its style designer changes. A rebuild draws either a help message, when the evaluated HTML is
 * blank, or the laid-out HTML through FormattedTextDesignerHelper.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Extensibility.Layout;
using Font = System.Drawing.Font;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing.Core;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FormattedText
{
	// Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using Image = System.Drawing.Image;
	/// <summary>
	/// FormattedText Designer class
	/// </summary>
	[
	Guid("6506BA6D-292E-40cc-945E-FDED21347890"),
	ToolboxBitmap(typeof(Resources.Toolbox.ToolboxResources), "formattedText.bmp"),
	ToolboxItem(false),
	ControlName("FormattedText")
	]
	public sealed partial class FormattedTextDesigner : CustomReportItemDesigner, IValidateable, IWizardProvider
	{
		/// <summary>
		/// Class constructor
		/// </summary>
		static FormattedTextDesigner()
		{
			// Registers a default width and height for newly placed items; this is skipped when
			// the culture service is not registered.
			var designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			designerCultureService?.AddPreferableComponentSize(typeof(FormattedTextDesigner),
				new Tools.DesignSize(designerCultureService.FormattedTextDefaultWidth, designerCultureService.FormattedTextDefaultHeight));
		}


		private FormattedTextControlGlyph _controlGlyph;
		/// <summary>
		/// Gets component <b>Glyph</b>.
		/// </summary>
		public override Glyph ControlGlyph
		{
			// Created on first access and reused afterwards.
			get { return _controlGlyph ?? (_controlGlyph = new FormattedTextControlGlyph(this)); }
		}

		/// <summary>
		/// Provides basic component initialization.
		/// This method is invoked automatically on component instantiating in the report and is mandatory for inheritors to invoke.
		/// It initializes report item <paramref name="component"/> and
		/// <para>creates available for designer report item action lists.</para>
		/// </summary>
		/// <param name="component">Report item</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Reads component.Site.Name, so the component is expected to be sited by this point.
			AccessibleName = component.Site.Name;
			ActionLists.Add(new FormattedTextActionList(this));
		}

		/// <summary>
		/// The cached image of the formatted text.
		/// </summary>
		private Image _formattedTextImage;

		/// <summary>
		/// Returns null for zero width or height. Otherwise it reuses the cached metafile while its
		/// size equals Width and Height. When the sizes differ it records a new one: the background
		/// goes first, then either the item name and help message or the HTML rendered at the
		/// item's size in twips.
		/// </summary>
		private Image FormattedTextImage
		{
			get
			{
				if (Width == 0 || Height == 0) return null;
				var scalingFactor = ConversionService.ScalingFactor;
				var dipBounds = new RectangleF(PointF.Empty, new SizeF(Width, Height));
				try
				{
					// Example: a cached 200x100 image with the item resized to 240x100 fails this
					// comparison, so a new image is recorded.
					if (_formattedTextImage != null && (dipBounds.Width != _formattedTextImage.Width || dipBounds.Height != _formattedTextImage.Height))
					{
						_formattedTextImage = null;
					}
				}
				catch (Exception ex)
				{
					Console.WriteLine(ex);
					_formattedTextImage = null;
					return null;
				}
				if (_formattedTextImage != null)
				{
					return _formattedTextImage;
				}

				IntPtr hdc0 = IntPtr.Zero;
				// The window-less Graphics only supplies a reference device context for the
				// metafile and is released right after the metafile is created.
				using (var un = Graphics.FromHwnd(hdc0))
				{
					IntPtr hdc = un.GetHdc();
					_formattedTextImage = new Metafile(hdc, dipBounds, MetafileFrameUnit.Pixel);
					un.ReleaseHdc(hdc);
				}

				using (var graphics = Graphics.FromImage(_formattedTextImage))
				{
					graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
					UpdateBackgroundCache(graphics, new Rectangle(0, 0, Width, Height));
					if (string.IsNullOrWhiteSpace(HtmlAsString))
					{
						string text = ReportItem.Name + ": " + CommonResources.FormattedTextHelpMessage;
						var state = graphics.Save();
						try
						{
							graphics.ScaleTransform(ConversionService.ScalingFactor, ConversionService.ScalingFactor);
							// The text rectangle is shrunk by the factor and the transform scales
							// it back up. For example, Width 300 at factor 1.5 gives a 200-unit
							// layout rectangle drawn 300 wide.
							graphics.DrawString(text, Font, Brushes.Black, new RectangleF(PointF.Empty, new SizeF(Width / scalingFactor, Height / scalingFactor)));
						}
						finally
						{
							graphics.Restore( state);
						}
					}
					else
					{
						DesignerHelper.Render(graphics, FontsFactory, MetricsProvider, new DocRenderersFactory(FontsFactory), new SizeF(ComponentWidth.ToTwips(), ComponentHeight.ToTwips()), StyleDesigner.Style, DesignBackgroundImage, scalingFactor);
					}
				}
				return _formattedTextImage;
			}
		}

		/// <summary>
		/// Handles the component changed events.
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="e">Component changed event</param>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Only changes to this component or its style designer clear the cached image and
			// raise _styleChanged, so the next FormattedTextImage read rebuilds the image.
			if (e != null && (Equals(e.Component, Component) || IsComponentStyleDesigner(e.Component)))
			{
				_formattedTextImage = null;
				_styleChanged = true;
			}
			base.OnComponentChanged(sender, e);
		}

		/// <summary>
		/// Only items placed directly in the body qualify, and only when the report itself can be a
		/// library.
		/// </summary>
		protected internal override bool CanBeReportPart() => this.Parent is BodyDesigner && ReportDesigner.CanBeLibrary();

		/// <summary>
		/// Gets array of style properies supported by this report item.
		/// </summary>
		public override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}
		/// <summary>
		/// Only background and border styles are exposed for this item.
		/// </summary>
		private static readonly Styles[] StylesArray = new[]
		{
			Styles.BackgroundColor, Styles.BackgroundImage,
			Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth
		};

		internal const string EncodeMailMergeFieldsPropertyName = "EncodeMailMergeFields";

		[
		ShadowProperty("PropertyEncodeMailMergeFields", "PropertyEncodeMailMergeFieldsDescription"),
		Category("Data"),
		DefaultValueAttribute(true)
		]
		bool EncodeMailMergeFields
		{
			get
			{
				// Returns true unless a constant value parses as a boolean false. For example,
				// "False" yields false, "abc" fails to parse and yields true, and a missing entry
				// or a non-constant expression also yields true.
				var property = ReportItem.CustomProperties[EncodeMailMergeFieldsPropertyName];
				if (property != null)
				{
					var e = property.Value;
					if (e.IsConstant)
					{
						bool result;
						return !bool.TryParse(e.ToString(), out result) || result;
					}
				}
				return true;
			}
			set
			{
				// Replaces any existing entry instead of editing it, storing the flag in the
				// invariant form "True" or "False".
				var property = ReportItem.CustomProperties[EncodeMailMergeFieldsPropertyName];
				if (property != null)
				{
					ReportItem.CustomProperties.Remove(property);
				}
				property = new CustomPropertyDefinition(EncodeMailMergeFieldsPropertyName, value.ToString(CultureInfo.InvariantCulture));
				ReportItem.CustomProperties.Add(property);
			}
		}

		[
		ShadowProperty("PropertyHtml", "PropertyHtmlDescription"),
		Category("Data"),
		TypeConverter(typeof(StringExpressionInfoConverter)),
		Editor(typeof(ExpressionInfoUITypeEditor), typeof(UITypeEditor))
		]
		private ExpressionInfo Html
		{
			get
			{
				// A missing entry reads as an empty string expression, so callers get a value
				// rather than null.
				var property = ReportItem.CustomProperties["Html"];
				if (property == null)
				{
					return ExpressionInfo.FromString(string.Empty);
				}
				return property.Value;
			}
			set
			{
				// Uses the same remove-then-add replacement as EncodeMailMergeFields.
				var property = ReportItem.CustomProperties["Html"];
				if (property != null)
				{
					ReportItem.CustomProperties.Remove(property);
				}
				property = new CustomPropertyDefinition("Html", value);
				ReportItem.CustomProperties.Add(property);
			}
		}

		/// <summary>
		/// Gets the string contained in the Html property.
		/// </summary>
		private string HtmlAsString
		{
			get
			{
				if (Html == null)
					return string.Empty;
				// Evaluates the expression through the site's evaluator service; without that
				// service the result is an empty string, not the raw expression text.
				var expressionService = Component.Site.GetService<IExpressionEvaluatorService>();
				return expressionService != null ?
					Convert.ToString(expressionService.Evaluate(Html), CultureInfo.CurrentCulture)
					: string.Empty;
			}
		}

		private FormattedTextDesignerHelper _designerHelper;
		private FormattedTextDesignerHelper DesignerHelper
		{
			get
			{
				// Built once; the evaluator service looked up here is kept for the designer's
				// lifetime.
				if (_designerHelper == null)
				{
					var expressionContext = Component.Site.GetService<IExpressionEvaluatorService>();
					_designerHelper = new FormattedTextDesignerHelper(ReportItem, Component.Site, expressionContext);
				}
				return _designerHelper;
			}
		}

		[
		Category("Data"),
		ShadowProperty("PropertyMailMerge", "PropertyMailMergeDescription"),
		Editor(typeof(MailMergeFieldsUITypeEditor), typeof(UITypeEditor))
		]
// ReSharper disable once UnusedMember.Local (accessed dynamically)
		public CustomPropertyDefinitionCollection MailMergeFields
		{
			// Exposes the whole custom property collection, so it also holds the Html and
			// EncodeMailMergeFields entries.
			get { return ReportItem.CustomProperties; }
		}

		internal override bool IsTransparent
		{
			get
			{
				return IsTransparentItem();
			}
		}
	}
}
