/*
 * Supplies the design-time behavior of a report image item. It exposes Value, Source, MIMEType,
 * Sizing and alignment as shadow properties; the localized ones read and write per-language values
 * or fall back to the underlying Image item. It loads a preview image through ImageLocator and
 * caches it by Source and Value, and a nested glyph paints that preview, or a text placeholder
 * when no image can be loaded. Setting Value or choosing AutoSize resizes the component to the
 * image plus padding, while a manual resize turns AutoSize into Fit. A nested action list builds
 * the smart panel items and handles the properties and edit-action commands, which choose the page
 * that CreateWizard opens.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Globalization;
	using System.Linq.Expressions;
	using System.Windows.Forms;
	using Microsoft.VisualStudio;
	using Actions;
	using Behavior;
	using Drawing;
	using Enterprise.Data.Expressions;
	using PageReportModel;
	using Resources;
	using Services.UI;
	using Services.UI.DesignerActionUI;
	using Tools;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using Image = PageReportModel.Image;
	using DesignerActionList = Actions.DesignerActionList;
	using DesignerActionItemCollection = Actions.DesignerActionItemCollection;
	using DesignerActionHeaderItem = Actions.DesignerActionHeaderItem;
	using DesignerActionPropertyItem = Actions.DesignerActionPropertyItem;
	using DesignerActionUIService = Services.UI.DesignerActionUIService;
	/// <summary>
	/// Designer for Image
	/// </summary>
	[ToolboxItem(false)]
	public sealed class ImageDesigner : ReportItemDesigner, IFieldSelectorDesigner, IWizardProvider
	{
		/// <summary>
		/// The border, padding and style-name styles that StyleProperties reports for this item.
		/// </summary>
		private static readonly Styles[] StylesArray = new Styles[] { Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth, Styles.Padding, Styles.StyleName };
		private ImageBodyGlyph _controlGlyph;
		private DesignImage _image;
		/// <summary>
		/// The Source and Value that the cached _image was loaded for; Image compares both before
		/// reusing the cache.
		/// </summary>
		private KeyValuePair<ImageSource, ExpressionInfo> _imageCachedFor;
		/// <summary>
		/// Selects which wizard CreateWizard builds; the action list commands set it before showing
		/// the smart panel.
		/// </summary>
		private SmartPanelPage _smartPanelTarget;
		private bool _isDisposed;
		/// <summary>
		/// Backing field for IFieldSelectorDesigner.ShowFieldSelector; the glyph reads it to decide
		/// whether to draw the field picker icon.
		/// </summary>
		private bool _showFieldSelector;
		/// <summary>
		/// Lazily fetched from the designer's services by the field-selector members below, and
		/// kept once a lookup succeeds.
		/// </summary>
		private DataSourceSchemaCache _dataSourceSchemaCacheService;
		private DataObjectNavigatorService2 _dataObjectService;

		/// <summary>
		/// ctor
		/// </summary>
		public ImageDesigner()
		{
			// The Action shadow property is registered during construction, so it exists before
			// Initialize runs.
			AddShadowProxies();
		}

		private SmartPanelPage SmartPanelTarget
		{
			get { return _smartPanelTarget; }
			set { _smartPanelTarget = value; }
		}

		/// <inheritdoc />
		public IWizardNavigator CreateWizard()
		{
			// Any target other than ActionPage, including the default HomePage, gets the home page
			// wizard.
			if (SmartPanelTarget != SmartPanelPage.ActionPage)
				return ImageWizard.CreateHomePageWizard(this);
			return ImageWizard.CreateActionPageWizard(this);
		}

		/// <inheritdoc />
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			AccessibleName = component.Site.Name;
			// ImageActionList throws if ReportItem is not an Image, so this relies on
			// base.Initialize having attached an Image component.
			ActionLists.Add(new ImageActionList(this));
		}

		/// <inheritdoc />
		public override void InitializeComponentDefaults()
		{
			// When IsFplReport is true, new items start with Fit; the Sizing setter also refuses
			// AutoSize for such reports.
			if (ReportDesignHelpers.IsFplReport(ReportItem))
				ReportItem.Sizing = ImageSizing.Fit;
		}

		/// <summary>
		/// Returns underlying control
		/// </summary>
		public new Image Component
		{
			get { return ReportItem as Image; }
		}

		internal new Image ReportItem
		{
			// Casts to the base designer to reach the ReportItem this property hides; the result
			// is null when the component is not an Image.
			get { return ((ReportComponentDesigner)this).ReportItem as Image; }
		}

		internal DesignImage Image
		{
			get
			{
				// Without a locator there is no preview, and the cached reference is cleared.
				if (ImageLocator == null)
				{
					_image = null;
					return _image;
				}

				var source = Source;
				// Value is read through the localized lookup, so the preview follows the current
				// localization.
				var value = ReportDesignHelpers.GetLocalizedValue<string>(GetReport(), ReportItem.Name, nameof(ReportItem.Value), (string)ReportItem.Value, a => a);
				if (_image != null && _imageCachedFor.Key == source && _imageCachedFor.Value == (ExpressionInfo)value)
					return _image;
				// Records the key before loading, so the next read with the same Source and Value
				// returns this result without calling ImageLocator again.
				_imageCachedFor = new KeyValuePair<ImageSource, ExpressionInfo>(source, (ExpressionInfo)value);
				var mimeType = ReportDesignHelpers.GetLocalizedValue<string>(GetReport(), ReportItem.Name, nameof(ReportItem.MIMEType), (string)ReportItem.MIMEType, a => a);
				// Evaluates the Value expression with the designer's Evaluator and passes it to
				// ImageLocator together with the source and MIME type; the result may be null.
				return _image = ImageLocator.GetImage(source, mimeType, Evaluator.Evaluate((ExpressionInfo)value));
			}
		}

		/// <summary>
		/// Method to fit image component to its content when 'Autosize' option selected.
		/// </summary>
		public void AdjustForAutoSize()
		{
			// Reading Image may load it; when there is no image the component size is left
			// unchanged.
			if (Image == null)
			{
				return;
			}
			// Each padding side is evaluated as a Length, converted to twips and scaled, then
			// added to the scaled image size. Example with no scaling: a 1440x720 twip image with
			// 72 twips on every side gives 1584x864.
			var p = StyleDesigner.ComputedStyle.Padding;
			var top = ConversionService.Scale((int) Evaluator.EvaluateAsLength(p.Top).ToTwips());
			var bottom = ConversionService.Scale((int) Evaluator.EvaluateAsLength(p.Bottom).ToTwips());
			var left = ConversionService.Scale((int) Evaluator.EvaluateAsLength(p.Left).ToTwips());
			var right = ConversionService.Scale((int) Evaluator.EvaluateAsLength(p.Right).ToTwips());
			var hPadding = left + right;
			var vPadding = top + bottom;
			var sz = new Size(ConversionService.Scale((int) Image.Size.Width) + hPadding,
				ConversionService.Scale((int) Image.Size.Height) + vPadding);
			// A zero or negative size, for example when the image size is unknown, falls back to
			// the default size for the image type.
			if (sz.Width <= 0 || sz.Height <= 0)
			{
				// set default size when image size cannot be determined
				SetShadowProperty(nameof(ComponentSize), GetPreferableComponentSize(Image.GetType()));
			}
			else
			{
				// The new size keeps the unit that the width was originally given in.
				SetShadowProperty(nameof(ComponentSize),
					new DesignSize(Length.FromTwips(sz.Width, ComponentWidth.OriginalUnit),
						Length.FromTwips(sz.Height, ComponentWidth.OriginalUnit)));
			}
		}

		/// <inheritdoc />
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			// Only Sizing, Value, Source and MIMEType are copied; a source item that is not an
			// Image is ignored.
			var from = fromItem as Image;
			if(ReportItem == null || from == null)
				return;
			ReportItem.Sizing = from.Sizing;
			ReportItem.Value = from.Value;
			ReportItem.Source = from.Source;
			ReportItem.MIMEType = from.MIMEType;
		}

		/// <inheritdoc />
		public override Glyph ControlGlyph
		{
			// The glyph is created on first use and reused afterwards.
			get { return _controlGlyph ?? (_controlGlyph = new ImageBodyGlyph(BehaviorService, this)); }
		}

		/// <inheritdoc />
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Events for other components, or with null arguments, go straight to the base
			// handler.
			if (e == null || e.Component != ReportItem)
			{
				base.OnComponentChanged(sender, e);
				return;
			}
			// if size is changed, set Sizing to Fit if previously it was AutoSize
			if (e.Member != null && string.Compare(e.Member.Name, "ComponentSize", true, CultureInfo.InvariantCulture) == 0 &&
				ReportItem.Sizing == ImageSizing.AutoSize)
			{
				ReportItem.Sizing = ImageSizing.Fit;
			}
			base.OnComponentChanged(sender, e);
		}

		/// <inheritdoc />
		protected override bool IsApplicable(string propertyName)
		{
			// The two data-element properties are hidden for images; every other property defers
			// to the base rule.
			if (propertyName == "DataElementName" || propertyName == "DataElementOutput")
			{
				return false;
			}
			return base.IsApplicable(propertyName);
		}

		/// <inheritdoc />
		protected internal override void DeleteRenderingObjects()
		{
			base.DeleteRenderingObjects();
			// The base objects are deleted first, then the cached preview is disposed so the next
			// Image read reloads it.
			if (_image == null)
			{
				return;
			}
			_image.Dispose();
			_image = null;
		}

		/// <inheritdoc />
		protected internal override void OnRename(string oldName, string newName)
		{
			// Localized values are keyed by item name, so the Value, Source and MIMEType entries
			// are moved to the new name.
			ReportDesignHelpers.MoveLocalizedValues(GetReport(), oldName, newName, nameof(ReportItem.Value), nameof(ReportItem.Source), nameof(ReportItem.MIMEType));
		}

		/// <inheritdoc />
		public override Styles[] StyleProperties
		{
			get
			{
				return StylesArray;
			}
		}

		private void AddShadowProxies()
		{
			// A temporary Image instance used only as the target of the expression that describes
			// the Action property.
			var id = new Image();
			AddProperty(id, a => a.Action, new DescriptionAttribute(CommonResources.PropertyActionDescription), new DisplayNameAttribute(CommonResources.PropertyAction));
		}

		internal Report GetReport()
		{
			// An item without a site yields no report, and the localized helpers then receive
			// null.
			if(ReportItem.Site == null)
				return null;
			var def = GetReportDefinition();
			return def == null ? null : def.Report;
		}

		[ShadowProperty("PropertyMimeType", "PropertyMIMETypeDescription")]
		[Category("Data")]
		internal ExpressionInfo MIMEType
		{
			get
			{
				// The localized text is turned back into an expression with
				// ExpressionInfo.FromString. The setter writes to the item itself only when
				// SetLocalizedValue reports that it did not store the value.
				return (ExpressionInfo)ReportDesignHelpers.GetLocalizedValue(GetReport(), ReportItem.Name, nameof(ReportItem.MIMEType), ReportItem.MIMEType, ExpressionInfo.FromString);
			}
			set
			{
				if (!ReportDesignHelpers.SetLocalizedValue(GetReport(), ReportItem.Name, nameof(ReportItem.MIMEType), value))
					ReportItem.MIMEType = value;
			}
		}

		[ShadowProperty("PropertySource", "PropertySourceDescription")]
		[Category("Data")]
		[DefaultValue(ImageSource.External)]
		internal ImageSource Source
		{
			get
			{
				// The localized text is parsed with Enum.Parse into an ImageSource.
				return (ImageSource)ReportDesignHelpers.GetLocalizedValue(GetReport(), ReportItem.Name, nameof(ReportItem.Source), ReportItem.Source, a=>(ImageSource)Enum.Parse(typeof(ImageSource), a));
			}
			set
			{
				if (!ReportDesignHelpers.SetLocalizedValue(GetReport(), ReportItem.Name, nameof(ReportItem.Source), value))
					ReportItem.Source = value;
			}
		}

		[ShadowProperty("PropertySizing", "PropertySizingDescription")]
		[Category("Layout")]
		[DefaultValue(ImageSizing.AutoSize)]
		internal ImageSizing Sizing
		{
			get
			{
				return ReportItem.Sizing;
			}
			set
			{
				// AutoSize becomes Fit when IsFplReport is true; otherwise the component is
				// resized to the image before AutoSize is stored, so the final assignment leaves
				// AutoSize in place even if the resize reaches OnComponentChanged.
				if (value == ImageSizing.AutoSize)
					if (ReportDesignHelpers.IsFplReport(ReportItem))
						value = ImageSizing.Fit;
					else
						AdjustForAutoSize();
				ReportItem.Sizing = value;
			}
		}

		[ShadowProperty("PropertyImageHorizontalAlign", "PropertyImageHorizontalAlignDescription")]
		[Category("Appearance")]
		internal ExpressionInfo HorizontalAlignment
		{
			// Both alignments pass straight through to the item; DrawSizedImage applies them only
			// when they are constant.
			get { return ReportItem.HorizontalAlignment; }
			set { ReportItem.HorizontalAlignment = value; }
		}
		
		[ShadowProperty("PropertyImageVerticalAlign", "PropertyImageVerticalAlignDescription")]
		[Category("Appearance")]
		internal ExpressionInfo VerticalAlignment
		{
			get { return ReportItem.VerticalAlignment; }
			set { ReportItem.VerticalAlignment = value; }
		}

		[ShadowProperty("PropertyAccessibleDescriptionName", "PropertyAccessibleDescriptionDescription")]
		[Category("Misc")]
		internal ExpressionInfo AccessibleInfo
		{
			get { return ReportItem.AccessibleDescription; }
			set { ReportItem.AccessibleDescription = value; }
		}

		[ShadowProperty("PropertyImageValue", "PropertyImageValueDescription", true)]
		[Category("Data")]
		internal ExpressionInfo Value
		{
			get
			{
				return (ExpressionInfo)ReportDesignHelpers.GetLocalizedValue(GetReport(), ReportItem.Name, nameof(ReportItem.Value), ReportItem.Value, ExpressionInfo.FromString);
			}
			set
			{
				// If the localized store accepts the value but the item's own Value is an empty
				// expression, the value is copied there as well.
				if (!ReportDesignHelpers.SetLocalizedValue(GetReport(), ReportItem.Name, nameof(ReportItem.Value), value))
					ReportItem.Value = value;
				else if (ReportItem.Value == ExpressionInfo.FromString(string.Empty))
					ReportItem.Value = value;

				// In AutoSize mode the component follows the image, so a new Value refits it.
				if (ReportItem.Sizing == ImageSizing.AutoSize)
					AdjustForAutoSize();
			}
		}

		/// <summary>
		/// Paints the image item's body: background, preview or fallback text inside the padding,
		/// field picker icon and borders, all faded by an optional color matrix.
		/// </summary>
		private sealed class ImageBodyGlyph : FieldSelectorGlyph, IImageGlyph
		{
			private static readonly Color ImageExpressionColor = Color.Black;
			private readonly ImageDesigner _designer;
			private const string ImageExpressionFontFamily = "Arial";
			private const float ImageExpressionFontSize = 10f;

			public ImageBodyGlyph(BehaviorService behaviorService, ImageDesigner designer)
				: base(behaviorService, designer)
			{
				_designer = designer;
				Behavior = new FieldSelectorBehavior(designer);
			}

			private ImageDesigner Designer
			{
				get { return _designer; }
			}
			
			public override void Paint(PaintEventArgs pe)
			{
				// With no color matrix the body is painted fully opaque.
				Paint(pe, null);
			}

			public void Paint(PaintEventArgs pe, ColorMatrix imageAlpha)
			{
				// if need only selection -- print selection and borders and return
				if (PaintSelectionOnly(pe))
				{
					RenderSelectionAndBorders(pe, imageAlpha);
					return;
				}
				// The alpha comes from Matrix33, the matrix's alpha scale, and is clamped to
				// 0..255. Example: 0.5 gives Math.Round(127.5), which is 128.
				var alpha = (int)Math.Round(255f * (imageAlpha != null ? imageAlpha.Matrix33 : 1));
				alpha = Math.Min(255, Math.Max(0, alpha));
				// First -- fill the rectangle with white color and then draw the image
				using (var brush = new SolidBrush(Color.FromArgb(alpha, Color.White)))
				{
					// The white background uses the same alpha, so a faded preview fades its
					// background too.
					pe.Graphics.FillRectangle(brush, pe.ClipRectangle);
					// The state is saved because ClipRectanglePadding narrows the clip; the
					// finally block restores it.
					var saveState = pe.Graphics.Save();
					//add clip padding
					try
					{
						ImageAttributes attr = null;
						if (imageAlpha != null)
						{
							attr = new ImageAttributes();
							attr.SetColorMatrix(imageAlpha, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
						}
						var expr = Designer.Value;
						// With an empty Value only the background and the field picker icon are
						// drawn.
						if (!ReportDesignHelpers.IsEmptyExpression(expr))
						{
							var rect = ClipRectanglePadding(pe.Graphics, pe.ClipRectangle);
							var img = Designer.Image;
							if (img != null && img != DesignImage.Empty)
							{
								// The target rectangle is converted back to unscaled units and the
								// Graphics is scaled by the zoom factor, so the image is laid out
								// unscaled and magnified by the transform.
								var imageRect = Designer.ConversionService.ReverseScale(rect);
								var ratio = Designer.ConversionService.ScalingFactor;
								var gState = pe.Graphics.Save();
								try
								{
									pe.Graphics.ScaleTransform(ratio, ratio);
									DrawSizedImage(img, Designer.Sizing, pe.Graphics, _designer.MetricsProvider, imageRect,
										Designer.HorizontalAlignment, Designer.VerticalAlignment, attr);
								}
								finally
								{
									pe.Graphics.Restore(gState);
								}
							}
							else
							{
								// Fallback text shows the source and a shortened expression, in a
								// font scaled with the zoom and at the same alpha.
								var informational = $"{Designer.Source} : {ReportDesignHelpers.ShortenDisplayText((string)expr)}";
								var size = _designer.ConversionService.ScaleFontSize(ImageExpressionFontSize);
								using (var font = new Font(ImageExpressionFontFamily, size))
								using (var imageExpressionBrush = new SolidBrush(Color.FromArgb(alpha, ImageExpressionColor)))
									pe.Graphics.DrawString(informational, font, imageExpressionBrush, rect);
							}
						}
						// DrawFieldPickerIcon
						if (((IFieldSelectorDesigner)Designer).ShowFieldSelector)
						{
							// The icon uses the same image attributes so it fades with the body,
							// and it is still drawn under the padded clip.
							pe.Graphics.DrawImage(FieldSelectorBitmap, FieldSelectorBounds,
                                0,
                                0,
								FieldSelectorBitmap.Width,
                                FieldSelectorBitmap.Height,
                                GraphicsUnit.Pixel,
                                attr);
						}
					}
					finally
					{
						pe.Graphics.Restore(saveState);
					}
					// if requested -- print glyph border and grip rectangles
					ReportDesignHelpers.RenderBorders(pe.Graphics, Designer, imageAlpha != null ? imageAlpha.Matrix33 : 1f);
				}
			}

			/// <summary>
			/// Converts the pixel rectangle to twips using the Graphics DPI; at 96 DPI, 96 pixels
			/// become 1440 twips. Fit stretches the whole image, FitProportional scales it and
			/// aligns it, and any other mode copies a component-sized part of the image.
			/// </summary>
			private static void DrawSizedImage(DesignImage img, ImageSizing sizing, Graphics g, ITextMetricsProvider mp, Rectangle dstRect, ExpressionInfo horzAlign, ExpressionInfo vertAlign, ImageAttributes ia)
			{
				var componentRect = new RectangleF(dstRect.Left * 1440f / g.DpiX, dstRect.Top * 1440f / g.DpiY,
					dstRect.Width * 1440f / g.DpiX, dstRect.Height * 1440f / g.DpiY);
				if (sizing == ImageSizing.Fit)
				{
					img.Draw(g, mp, componentRect, new RectangleF(0, 0, img.Size.Width, img.Size.Height), ia);
				}
				else if (sizing == ImageSizing.FitProportional)
				{
					// With an unknown image size no zoom can be computed, so the whole image is
					// drawn stretched to the box.
					if (img.Size.Width <= 0 || img.Size.Height <= 0)
					{
						img.Draw(g, mp, componentRect, new RectangleF(0, 0, img.Size.Width, img.Size.Height), ia);
						return;
					}
					// The smaller ratio keeps the whole image visible. Example: a 2880x1440 box
					// and a 1440x1440 image give zoom min(2,1)=1; with "center", left moves by
					// 720.
					var zoomFactor = Math.Min(componentRect.Width / img.Size.Width, componentRect.Height / img.Size.Height);
					var imageSz = img.Size.Scale(zoomFactor);
					var left = componentRect.Left;
					var top = componentRect.Top;
					// Only constant alignments take effect; expression alignments leave the image
					// at the top left.
					if (horzAlign.IsConstant)
					{
						var align = horzAlign.ToString();
						if (string.Compare(align, "center", true) == 0)
							left += Math.Abs(imageSz.Width - componentRect.Width) / 2;
						else if (string.Compare(align, "right", true) == 0)
							left += Math.Abs(imageSz.Width - componentRect.Width);
					}
					if (vertAlign.IsConstant)
					{
						var align = vertAlign.ToString();
						if (string.Compare(align, "middle", true) == 0)
							top += Math.Abs(imageSz.Height - componentRect.Height) / 2;
						else if (string.Compare(align, "bottom", true) == 0)
							top += Math.Abs(imageSz.Height - componentRect.Height);
					}
					img.Draw(g, mp, new RectangleF(left, top, imageSz.Width, imageSz.Height),
						new RectangleF(0, 0, img.Size.Width, img.Size.Height), ia);
				}
				else
				{
					// The source rectangle has the component's size and is taken from the image;
					// AutoSize always starts at 0,0. Example: a 2000-wide image in a 1000-wide box
					// with "right" gives x=1000, showing the right half; "center" gives 500.
					float x = 0, y = 0, width = componentRect.Width, height = componentRect.Height,
						imageWidth = img.Size.Width, imageHeight = img.Size.Height;
					if (sizing != ImageSizing.AutoSize)
					{
						if (horzAlign.IsConstant)
						{
							var align = horzAlign.ToString();
							if (string.Equals(align, "center", StringComparison.OrdinalIgnoreCase))
								x = (imageWidth - width) / 2;
							else if (string.Equals(align, "right", StringComparison.OrdinalIgnoreCase))
								x = imageWidth - width;
						}
						if (vertAlign.IsConstant)
						{
							var align = vertAlign.ToString();
							if (string.Equals(align, "middle", StringComparison.OrdinalIgnoreCase))
								y = (imageHeight - height) / 2;
							else if (string.Equals(align, "bottom", StringComparison.OrdinalIgnoreCase))
								y = imageHeight - height;
						}
					}
					var src = new RectangleF(x, y, width, height);
					img.Draw(g, mp, componentRect, src, ia);
				}
			}

			/// <summary>
			/// Insets the rectangle by the padding converted to display units, on each axis only
			/// when the total padding does not exceed the designer's Width or Height, then narrows
			/// the clip to it.
			/// </summary>
			private Rectangle ClipRectanglePadding(Graphics graphics, Rectangle rect)
			{
				var l = rect.X;
				var t = rect.Y;
				var w = rect.Width;
				var h = rect.Height;
				var padding = Designer.StyleDesigner.ComputedStyle.Padding;
				var top = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Top));
				var bottom = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Bottom));
				var left = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Left));
				var right = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Right));
				var verticalTooBig = top + bottom > Designer.Height;
				if (!(left + right > Designer.Width))
				{
					l = rect.Left + left;
					w = rect.Width - (left + right);
				}
				if (!verticalTooBig)
				{
					t = rect.Top + top;
					h = rect.Height - (top + bottom);
				}
				var newRect = new Rectangle(l, t, w, h);
				// Intersect keeps the clip inside whatever clip was already set.
				graphics.SetClip(newRect, CombineMode.Intersect);

				return newRect;
			}
		}

		#region Actionlist

		/// <summary>
		/// Builds the smart panel items for an image and handles its properties and edit-action
		/// commands.
		/// </summary>
		private sealed class ImageActionList : DesignerActionList
		{
			/// <summary>
			/// Command set identifiers that the UICommand attributes use to route commands to the
			/// two handlers below.
			/// </summary>
			private const string StandardCommandSet97 = "5efc7975-14bc-11cf-9b2b-00aa00573819";
			private const string ActionCommandSet = "15A1F97F-378D-43FA-BF6C-171F3B473B29";
			private const int EditActionCommandId = 61472;
			private readonly Image image;
			private readonly ImageDesigner designer;

			public ImageActionList(ImageDesigner d) : base(d.Component)

			{
				designer = d;
				image = d.ReportItem;
				// Rejects a designer whose ReportItem is not an Image.
				if (image == null)
					throw new ArgumentException("designer");
			}
			/// <inheritdoc />
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var items = new DesignerActionItemCollection();
				items.Add(new DesignerActionHeaderItem("Appearance"));
				items.Add(new DesignerActionHeaderItem("Data"));

				// Adds the shadow property descriptors that IsDesignerProperty accepts for Image;
				// each is bound to the designer when it is declared on ImageDesigner, otherwise to
				// the report item.
				foreach (PropertyDescriptor descriptor in designer.ShadowProperties.PropertyDescriptors)
				{
					if (!IsDesignerProperty(descriptor, typeof(Image)))
						continue;
					items.Add(new DesignerActionPropertyItem(descriptor,
						descriptor.ComponentType == typeof(ImageDesigner) ? (IComponent)designer : designer.ReportItem));
				}
				foreach (var generalItem in designer.GetGeneralActionList(this))
					items.Add(generalItem);
				// Command items are inferred for this list after the property and general items.
				InferCommandItems(this, items);
				return items;
			}

			[UICommand(StandardCommandSet97,
				(int)VSConstants.VSStd97CmdID.PropertiesWindow,
				"UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnReportProperties(ICollection arguments, out ICollection outArguments)
			{
				outArguments = null;
				// The command ID comes from the execution context; without one the command is
				// reported as unsupported. Both the PropertiesWindow and Properties IDs open the
				// home page.
				var commandId = PeekExecutionContext() as CommandID;
				if (commandId == null)
					return CommandStatus.UnsupportedCommand;
				switch (commandId.ID)
				{
					case (int)VSConstants.VSStd97CmdID.PropertiesWindow:
					case (int)VSConstants.VSStd97CmdID.Properties:
						designer.SmartPanelTarget = SmartPanelPage.HomePage;
						if (Component != null && Component.Site != null)
						{
							var designerAction = Component.Site.GetService(typeof (DesignerActionUIService)) as DesignerActionUIService;
							if (designerAction != null)
								designerAction.ShowUI(Component);
						}
						break;
				}
				return CommandStatus.NoError;
			}

			[UICommand(ActionCommandSet,
				EditActionCommandId)]
			private CommandStatus OnEditAction(ICollection arguments, out ICollection outArguments)
			{
				outArguments = null;
				var commandId = PeekExecutionContext() as CommandID;
				if (commandId == null)
					return CommandStatus.UnsupportedCommand;
				switch (commandId.ID)
				{
					case EditActionCommandId:
						// ShowUI runs with ActionPage set, so a wizard created during it is the
						// action page wizard; the target is then set back to HomePage.
						designer.SmartPanelTarget = SmartPanelPage.ActionPage;
						if (Component != null && Component.Site != null)
						{
							var designerAction = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
							if (designerAction != null)
								designerAction.ShowUI(Component);
							// Restore the home page as smart panel target
							designer.SmartPanelTarget = SmartPanelPage.HomePage;
						}
						break;
				}
				return CommandStatus.NoError;
			}
		}

		#endregion

		/// <summary>
		/// Only the first call reaches the base class; the finally block makes sure the base runs
		/// once the flag is set.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_isDisposed)
				return;
			try
			{
				_isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region IFieldSelectorDesigner Members

		private enum SmartPanelPage
		{
			HomePage, ActionPage
		}

		bool IFieldSelectorDesigner.ShowFieldSelector
		{
			get { return _showFieldSelector; }
			set
			{
				// Repaints only on an actual change, invalidating the control's area in the
				// adorner window so the glyph adds or removes the icon.
				if (_showFieldSelector == value)
					return;
				_showFieldSelector = value;
				BehaviorService.Invalidate(BehaviorService.ControlRectInAdornerWindow(this));
			}
		}
		bool IFieldSelectorDesigner.FieldSelectorEnabled
		{
			get
			{
				// The selector is offered only when the report has data, the item sits in the body
				// section, the item is not protected and the data-field visibility setting allows
				// it.
				return HasReportData && ParentSectionIsBody 
					&& !ReportDesignHelpers.IsItemProtected(this)
					&& ReportDesignHelpers.GetDesignerDataFieldVisible(ControlGlyph, GetReportDefinition());
			}
		}
		DataSourceSchemaCache IFieldSelectorDesigner.DataSourceSchemaCacheService
		{
			get
			{
				// A failed lookup leaves the field null, so the next read tries again.
				if (_dataSourceSchemaCacheService == null)
					_dataSourceSchemaCacheService = GetService(typeof(DataSourceSchemaCache)) as DataSourceSchemaCache;
				return _dataSourceSchemaCacheService;
			}
		}
		DataObjectNavigatorService2 IFieldSelectorDesigner.DataObjectService
		{
			get
			{
				if (_dataObjectService == null)
					_dataObjectService = GetService(typeof(DataObjectNavigatorService2)) as DataObjectNavigatorService2;
				return _dataObjectService;
			}
		}
		PageReport IFieldSelectorDesigner.GetReportDefinition()
		{
			return GetReportDefinition();
		}
		bool IFieldSelectorDesigner.IsFieldTypeAllowed(SchemaField a)
		{
			// check if type is Binary or Text
			var ft = a.DataType;
			// Accepts byte arrays and fields whose type code is String or Object. Example: byte[]
			// is accepted, int[] and int are rejected.
			if (ft.IsArray)
			{
				var elementType = ft.GetElementType();
				if (elementType != null && Type.GetTypeCode(elementType) == TypeCode.Byte)
					return true;
			}
			var tc = Type.GetTypeCode(ft);
			if (tc == TypeCode.Object || tc == TypeCode.String)
				return true;
			return false;
		}


		void IFieldSelectorDesigner.OnFieldSelectorSetValue(SchemaField a, ExpressionInfo b)
		{
			// A null or array-typed field selects Database, any other field Embedded, and the MIME
			// type is set to image/bmp. Value is set last, so an AutoSize refit already uses the
			// new Source.
			var imgType = (a == null || a.DataType.IsArray) ? ImageSource.Database : ImageSource.Embedded;
			SetShadowProperty(nameof(Source), imgType);
			SetShadowProperty(nameof(MIMEType), ExpressionInfo.FromString("image/bmp"));
			SetShadowProperty(nameof(Value), b);
		}

		#endregion
	}
}
