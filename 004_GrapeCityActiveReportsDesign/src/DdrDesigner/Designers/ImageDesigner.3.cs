/*
 * Provides the design-time designer for a page-report image item. Its shadow properties (Source,
 * Value, MIMEType, Sizing, alignment) read and write either per-report localized values or the
 * item itself. The Image property turns source and value expression into a design image and caches
 * it, and the nested glyph paints that image inside the padding according to sizing mode and
 * alignment. Auto-size keeps the component sized to the image plus padding until the user resizes
 * it, which switches sizing to Fit. The nested action list builds smart-panel items and sets which
 * page CreateWizard opens, and the field-selector members let a dropped data field set Source,
 * MIMEType and Value in that order.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Globalization;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.Enterprise.Data.Expressions;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using Image = GrapeCity.ActiveReports.PageReportModel.Image;
	using Rectangle = System.Drawing.Rectangle;

	/// <summary>
	/// A <see cref="Designer"/> implementation for the <see cref="PageReportModel.Image"/> report item.
	/// </summary>
	[ToolboxItem(false)]
	public sealed partial class ImageDesigner : ReportItemDesigner, IFieldSelectorDesigner, IWizardProvider
	{
		/// <summary>
		/// Initializes the <see cref="ImageDesigner"/>.
		/// </summary>
		static ImageDesigner()
		{
			// Built once for the type and returned by StyleProperties, so every image designer
			// offers only these border, padding and style-name styles.
			StylesArray = new[]
				{
					Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth,
					Styles.Padding, Styles.StyleName,
				};
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImageDesigner"/> class.
		/// </summary>
		public ImageDesigner()
		{
			// Registers the Action shadow property in the constructor, before Initialize runs.
			AddShadowProxies();
		}

		/// <summary>
		/// Chooses which wizard CreateWizard builds; the action list's commands write it before
		/// showing the smart panel.
		/// </summary>
		SmartPanelPage SmartPanelTarget
		{
			get { return _smartPanelTarget; }
			set { _smartPanelTarget = value; }
		}

		/// <summary>
		/// Creates the wizard navigator for the report item.
		/// </summary>
		/// <returns>The wizard navigator.</returns>
		public IWizardNavigator CreateWizard()
		{
			// Only ActionPage gets the action-page wizard; any other value falls through to the
			// home-page wizard.
			if (SmartPanelTarget == SmartPanelPage.ActionPage)
				return ImageWizard.CreateActionPageWizard(this);
			return ImageWizard.CreateHomePageWizard(this);
		}

		/// <inheritdoc cref="System.ComponentModel.Design.IDesigner.Initialize(IComponent)"/>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Reads the site name without a null check, so the component must already be sited;
			// the action list is added after base initialization because its constructor reads
			// ReportItem and throws when that is not an Image.
			AccessibleName = component.Site.Name;
			ActionLists.Add(new ImageActionList(this));
		}

		/// <inheritdoc cref="ControlDesigner.InitializeComponentDefaults"/>
		public override void InitializeComponentDefaults()
		{
			// FPL reports get Fit as their starting sizing, the same rule the Sizing setter
			// applies when AutoSize is chosen for them.
			if (DesignerUtilities.IsFplReport(ReportItem))
			{
				ReportItem.Sizing = ImageSizing.Fit;
			}
		}

		/// <summary>
		/// Gets the <see cref="PageReportModel.Image"/> report item for this designer.
		/// </summary>
		public Image Component
		{
			// Returns null when the underlying report item is not an Image; ReportItem below does
			// the same.
			get { return base.ReportItem as Image; }
		}

		internal Image ReportItem
		{
			get { return base.ReportItem as Image; }
		}

		internal DesignImage Image
		{
			get
			{
				// Without a locator no image can be resolved, so the cached reference is cleared
				// and null is returned.
				if (ImageLocator == null)
				{
					_image = null;
					return _image;
				}

				ImageSource imageSource = Source;
				// Uses the current report's localized Value for this item name when one exists,
				// otherwise the item's own Value string; the identity converter leaves the string
				// as it is.
				var valueExpression = DesignerUtilities.GetLocalizedValue<string>(
					GetReport(),
					ReportItem.Name,
					nameof(Value),
					(string)ReportItem.Value,
					a => a);

				// The cache key is the pair of source and value expression, so changing either one
				// forces a fresh GetImage call on the next read.
				if (_image != null && _imageCachedFor.Key == imageSource && _imageCachedFor.Value == (ExpressionInfo)valueExpression)
				{
					return _image;
				}

				// The key is replaced before the lookup so that it always describes the image
				// stored on the next line.
				_imageCachedFor = new KeyValuePair<ImageSource, ExpressionInfo>(imageSource, (ExpressionInfo)valueExpression);
				var mimeExpression = DesignerUtilities.GetLocalizedValue<string>(
					GetReport(),
					ReportItem.Name,
					nameof(MIMEType),
					(string)ReportItem.MIMEType,
					a => a);
				// The value expression is evaluated by the designer's evaluator first, and the
				// locator's result, which may be null, is cached and returned.
				return _image = ImageLocator.GetImage(imageSource, mimeExpression, Evaluator.Evaluate((ExpressionInfo)valueExpression));
			}
		}

		public void AdjustForAutoSize()
		{
			if (Image == null)
			{
				return;
			}

			// Each padding side is evaluated as a length, converted to twips and then scaled into
			// display units.
			IPadding padding = StyleDesigner.ComputedStyle.Padding;

			int top = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Top).ToTwips());
			int bottom = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Bottom).ToTwips());
			int left = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Left).ToTwips());
			int right = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Right).ToTwips());

			int horExtent = left + right;
			int vertExtent = top + bottom;

			// For example, with an image size of 100 by 50 that scales to itself and 10 on every
			// padding side, the new size is 120 by 70.
			var size = new Size(ConversionService.Scale((int)Image.Size.Width) + horExtent, ConversionService.Scale((int)Image.Size.Height) + vertExtent);
			// A zero or negative result falls back to the preferable size registered for the
			// image's type.
			if (size.Width <= 0 || size.Height <= 0)
			{
				SetShadowProperty(nameof(ComponentSize), GetPreferableComponentSize(Image.GetType()));
				return;
			}
			// Both dimensions are converted back from twips into the unit that the current width
			// uses, and the result is written through the shadow property rather than straight
			// onto the item.
			SetShadowProperty(nameof(ComponentSize), new Tools.DesignSize(Length.FromTwips(size.Width, ComponentWidth.OriginalUnit), Length.FromTwips(size.Height, ComponentWidth.OriginalUnit)));
		}

		/// <inheritdoc cref="ReportItemDesigner.CopyReportItemProperties(PageReportModel.ReportItem)"/>
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			// Copies only the four image-specific properties, and does nothing when either side is
			// not an Image.
			var fromImage = fromItem as Image;
			if (ReportItem == null || fromImage == null)
			{
				return;
			}

			ReportItem.Sizing = fromImage.Sizing;
			ReportItem.Value = fromImage.Value;
			ReportItem.Source = fromImage.Source;
			ReportItem.MIMEType = fromImage.MIMEType;
		}

		/// <inheritdoc cref="DocumentElementDesignerBase.ControlGlyph"/>
		public override Glyph ControlGlyph
		{
			get { return _controlGlyph ?? (_controlGlyph = new ImageBodyGlyph(BehaviorService, this)); }
		}

		/// <inheritdoc cref="ComponentDesigner.OnComponentChanged"/>
		protected override void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs e)
		{
			// Notifications for other components, or without event data, go straight to the base
			// handler.
			if (e == null || e.Component != ReportItem)
			{
				base.OnComponentChanged(sender, e);
				return;
			}

			if (e.Member != null)
			{
				// A ComponentSize change while AutoSize is active switches the item to Fit, so a
				// manual resize is kept instead of being undone by auto-sizing; the member name is
				// compared case-insensitively.
				if (
					String.Compare(e.Member.Name, nameof(ComponentSize), true, CultureInfo.InvariantCulture) == 0
					&& ReportItem.Sizing == ImageSizing.AutoSize
				)
					ReportItem.Sizing = ImageSizing.Fit;
			}

			base.OnComponentChanged(sender, e);
		}

		/// <inheritdoc cref="ReportItemDesigner.IsApplicable"/>
		protected override bool IsApplicable(string propertyName)
		{
			// Data element name and output are hidden for image items; every other property uses
			// the base rule.
			switch (propertyName)
			{
				case "DataElementName":
				case "DataElementOutput":
					return false;
			}
			return base.IsApplicable(propertyName);
		}

		/// <inheritdoc cref="ReportItemDesigner.DeleteRenderingObjects"/>
		protected internal override void DeleteRenderingObjects()
		{
			// Disposing the cached image and clearing the field makes the Image getter resolve a
			// new one on its next read.
			base.DeleteRenderingObjects();
			if (_image == null)
			{
				return;
			}
			_image.Dispose();
			_image = null;
		}

		/// <inheritdoc cref="DocumentElementDesignerBase.OnRename"/>
		protected internal override void OnRename(string oldName, string newName)
		{
			// Localized entries are keyed by item name, so the Value, Source and MIMEType entries
			// must follow the item to its new name.
			DesignerUtilities.MoveLocalizedValues(GetReport(), oldName, newName, new string[] { nameof(Value), nameof(Source), nameof(MIMEType) });
		}

		/// <inheritdoc cref="Designer.StyleProperties"/>
		public override Styles[] StyleProperties
		{
			get { return StylesArray; }
		}

		private void AddShadowProxies()
		{
			// A new Image serves only as the instance whose Action member the expression selects,
			// and the property gets localized description and display-name attributes.
			var image = new Image();
			this.AddProperty<PageReportModel.Image, PageReportModel.Action>(image, x => x.Action, new DescriptionAttribute(CommonResources.PropertyActionDescription),
				new DisplayNameAttribute(CommonResources.PropertyAction));
		}

		internal PageReportModel.Report GetReport()
		{
			PageReport pageReportDef;
			// Returns null when the item is unsited or has no report definition; the localized
			// lookups receive that null.
			if (ReportItem.Site == null
				|| (pageReportDef = GetReportDefinition()) == null)
				return null;
			return pageReportDef.Report;
		}

		[ShadowProperty("PropertyMimeType", "PropertyMIMETypeDescription"), Category("Data")]
		internal ExpressionInfo MIMEType
		{
			get
			{
				// Prefers this item's localized MIMEType in the current report, parsed into an
				// expression, over the item's own value.
				return DesignerUtilities.GetLocalizedValue<ExpressionInfo>(GetReport(), ReportItem.Name, nameof(MIMEType), ReportItem.MIMEType, ExpressionInfo.FromString);
			}
			set
			{
				// When SetLocalizedValue reports false, the value is written onto the item itself
				// instead.
				if (!DesignerUtilities.SetLocalizedValue(GetReport(), ReportItem.Name, nameof(MIMEType), value))
					ReportItem.MIMEType = value;
			}
		}

		[ShadowProperty("PropertySource", "PropertySourceDescription"), Category("Data"), DefaultValue(ImageSource.External)]
		internal ImageSource Source
		{
			get
			{
				// Localized values are stored as text, so they are parsed back into the enum by
				// member name.
				return DesignerUtilities.GetLocalizedValue<ImageSource>(
					GetReport(),
					ReportItem.Name,
					nameof(Source),
					ReportItem.Source,
					str => (ImageSource)Enum.Parse(typeof(ImageSource), str));
			}
			set
			{
				if (!DesignerUtilities.SetLocalizedValue(GetReport(), ReportItem.Name, nameof(Source), value))
					ReportItem.Source = value;
			}
		}

		[ShadowProperty("PropertySizing", "PropertySizingDescription"), Category("Layout"), DefaultValue(ImageSizing.AutoSize)]
		internal ImageSizing Sizing
		{
			get { return ReportItem.Sizing; }
			set {
				// For FPL reports AutoSize is replaced by Fit; otherwise the component is resized
				// to the current image before AutoSize is stored, so any ComponentSize change
				// notification raised during the resize still sees the previous sizing and is not
				// turned into Fit.
				if (value == ImageSizing.AutoSize)
				{
					if (DesignerUtilities.IsFplReport(ReportItem))
						value = ImageSizing.Fit;
					else
						AdjustForAutoSize();
				}
				ReportItem.Sizing = value;
			}
		}

		[ShadowProperty("PropertyImageHorizontalAlign", "PropertyImageHorizontalAlignDescription"), Category("Appearance")]
		internal ExpressionInfo HorizontalAlignment
		{
			get { return ReportItem.HorizontalAlignment; }
			set { ReportItem.HorizontalAlignment = value; }
		}

		[ShadowProperty("PropertyImageVerticalAlign", "PropertyImageVerticalAlignDescription"), Category("Appearance")]
		internal ExpressionInfo VerticalAlignment
		{
			get { return ReportItem.VerticalAlignment; }
			set { ReportItem.VerticalAlignment = value; }
		}

		[ShadowProperty("PropertyAccessibleDescriptionName", "PropertyAccessibleDescriptionDescription"), Category("Misc")]
		internal ExpressionInfo AccessibleInfo
		{
			get { return ReportItem.AccessibleDescription; }
			set { ReportItem.AccessibleDescription = value; }
		}

		[ShadowProperty("PropertyImageValue", "PropertyImageValueDescription", true), Category("Data")]
		internal ExpressionInfo Value
		{
			get {
				return DesignerUtilities.GetLocalizedValue<ExpressionInfo>(GetReport(), ReportItem.Name, nameof(Value), ReportItem.Value, ExpressionInfo.FromString);
			}
			set
			{
				// If the value was stored as a localized entry but the item's own Value is still
				// the empty expression, it is also written to the item so the item has a base
				// value.
				if (!DesignerUtilities.SetLocalizedValue(GetReport(), ReportItem.Name, nameof(Value), value))
					ReportItem.Value = value;
				else if (ReportItem.Value == ExpressionInfo.FromString(string.Empty))
					ReportItem.Value = value;

				// Under AutoSize a new value can mean a different image, so the component is
				// resized again.
				if (ReportItem.Sizing == ImageSizing.AutoSize)
				{
					AdjustForAutoSize();
				}
			}
		}

		/// <inheritdoc cref="ComponentDesigner.Dispose(bool)"/>
		protected override void Dispose(bool disposing)
		{
			// Makes repeated Dispose calls no-ops; the flag is set first, and the finally block
			// lets the base dispose run even if setting it fails.
			if (_isDisposed)
			{
				return;
			}
			try
			{
				_isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		bool IFieldSelectorDesigner.ShowFieldSelector
		{
			get { return _showFieldSelector; }
			set
			{
				// Repaints only on an actual change, invalidating this designer's rectangle in the
				// adorner window so the field-selector icon appears or disappears.
				if (_showFieldSelector == value)
				{
					return;
				}
				_showFieldSelector = value;
				BehaviorService.Invalidate(BehaviorService.ControlRectInAdornerWindow(this));
			}
		}

		bool IFieldSelectorDesigner.FieldSelectorEnabled
		{
			get
			{
				// Enabled only when the report has data, the item is in the body section, it is
				// not protected, and the data field is visible for this glyph.
				return HasReportData
					&& ParentSectionIsBody
					&& !DesignerUtilities.IsItemProtected(this)
					&& DesignerUtilities.GetDesignerDataFieldVisible(ControlGlyph, GetReportDefinition());
			}
		}

		SchemaCacheService IFieldSelectorDesigner.DataSourceSchemaCacheService
		{
			get
			{
				// Looked up lazily and cached; a null lookup result is not cached, so later reads
				// try again.
				if (_dataSourceSchemaCacheService == null)
				{
					_dataSourceSchemaCacheService = GetService(typeof(SchemaCacheService)) as SchemaCacheService;
				}
				return _dataSourceSchemaCacheService;
			}
		}

		DataObjectRegistry IFieldSelectorDesigner.DataObjectService
		{
			get
			{
				if (_dataObjectService == null)
				{
					_dataObjectService = GetService(typeof(DataObjectRegistry)) as DataObjectRegistry;
				}
				return _dataObjectService;
			}
		}

		PageReport IFieldSelectorDesigner.GetReportDefinition()
		{
			return GetReportDefinition();
		}

		bool IFieldSelectorDesigner.IsFieldTypeAllowed(DataField field)
		{
			// A byte array counts as image data and is accepted at once; other types pass only
			// when their type code is Object or String, so an int or DateTime field is rejected.
			Type dataType = field.DataType;
			if (dataType.IsArray)
			{
				Type elementType = dataType.GetElementType();
				if (elementType != null && Type.GetTypeCode(elementType) == TypeCode.Byte)
				{
					return true;
				}
			}
			TypeCode typeCode = Type.GetTypeCode(dataType);
			return typeCode == TypeCode.Object || typeCode == TypeCode.String;
		}

		void IFieldSelectorDesigner.OnFieldSelectorSetValue(DataField field, ExpressionInfo value)
		{
			// A null or array field gives Database and any other field gives Embedded; MIMEType is
			// fixed to image/bmp.
			ImageSource source = field == null || field.DataType.IsArray ? ImageSource.Database : ImageSource.Embedded;
			SetShadowProperty(nameof(Source), source);
			SetShadowProperty(nameof(MIMEType), ExpressionInfo.FromString("image/bmp"));
			// Value is set last because its setter may auto-size, which resolves the image through
			// the new Source.
			SetShadowProperty(nameof(Value), value);
		}

		private sealed partial class ImageBodyGlyph : FieldSelectorGlyph, IImageGlyph
		{
			static ImageBodyGlyph()
			{
				// Colour of the fallback label drawn when an expression exists but no image
				// resolves.
				ImageExpressionColor = Color.Black;
			}

			public ImageBodyGlyph(BehaviorService behaviorService, ImageDesigner designer)
				: base(behaviorService, designer)
			{
				_designer = designer;
				// Attaches the field-selector behaviour so the glyph reacts to field-selector
				// interaction.
				Behavior = new FieldSelectorBehavior(designer);
			}

			private ImageDesigner Designer
			{
				get { return _designer; }
			}

			public override void Paint(PaintEventArgs pe)
			{
				// Without a colour matrix the glyph paints at full opacity with no image
				// attributes.
				Paint(pe, null);
			}

			public void Paint(PaintEventArgs pe, ColorMatrix matrix)
			{
				// In selection-only painting the image and background are skipped, but selection
				// and borders are still drawn.
				if (PaintSelectionOnly(pe))
				{
					// Still render borders even when PaintSelectionOnly.
					RenderSelectionAndBorders(pe, matrix);
				}
				else
				{
					float maxAlpha = 255.0F;
					// The alpha scale comes from the matrix's Matrix33 entry; for example 0.5
					// gives 127.5, which rounds to 128, and 1.2 gives 306, which is clamped to
					// 255.
					float scaleAlpha = (matrix == null ? 1.0F : matrix.Matrix33);
					int alpha = (int)Math.Round(maxAlpha * scaleAlpha);
					alpha = Math.Min(255, Math.Max(0, alpha));
					Brush brush = new SolidBrush(Color.FromArgb(alpha, Color.White));
					try
					{
						// The white background covers the whole clip rectangle, padding included,
						// before any clipping is narrowed.
						pe.Graphics.FillRectangle(brush, pe.ClipRectangle);

						// Saves the state because ClipRectanglePadding narrows the clip; restoring
						// it in finally lets borders draw outside the padding clip.
						GraphicsState gs = pe.Graphics.Save();
						try
						{
							ImageAttributes imageAttributes = null;
							if (matrix != null)
							{
								// Image attributes exist only when a matrix is given and are
								// shared by the image and the field-selector bitmap, so both fade
								// together.
								imageAttributes = new ImageAttributes();
								imageAttributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
							}

							ExpressionInfo information = Designer.Value;
							// An empty Value expression draws nothing here; only background, field
							// selector and borders appear.
							if (!DesignerUtilities.IsEmptyExpression(information))
							{
								// pe.clip rectangle is the location of the control inflated by the control's padding.
								// but we want to remove any padding, since the image should be painted within its bounds.
								Rectangle rect = ClipRectanglePadding(pe.Graphics, pe.ClipRectangle);

								// draw the image, if available
								DesignImage designImage = Designer.Image;
								if (designImage != null && designImage != DesignImage.Empty)
								{
									// note: In order to get an async image to render correctly, it needs to be passed the designer's coordinate system, because
									// it'll draw the image later provided that coordinate system.
									Rectangle reversedScaledRect = Designer.ConversionService.ReverseScale(rect);
									float scaleFactor = Designer.ConversionService.ScalingFactor;
									GraphicsState scaleGs = pe.Graphics.Save();
									try
									{
										pe.Graphics.ScaleTransform(scaleFactor, scaleFactor);
										DrawSizedImage(designImage, Designer.Sizing, pe.Graphics, _designer.MetricsProvider, reversedScaledRect, Designer.HorizontalAlignment, Designer.VerticalAlignment, imageAttributes);
									}
									finally
									{
										// Undoes only the scale transform, leaving the padding
										// clip in place for the field selector.
										pe.Graphics.Restore(scaleGs);
									}
								}
								else
								{
									// if it has an expression here, just draw it instead of an image
									string label = String.Format("{0} : {1}", Designer.Source, DesignerUtilities.ShortenDisplayText((string)information));
									// The font size follows the designer's zoom, and the text uses
									// the same alpha as the background.
									using (Font font = new Font(ImageExpressionFontFamily, _designer.ConversionService.ScaleFontSize(ImageExpressionFontSize)))
									using (Brush imageBrush = new SolidBrush(Color.FromArgb(alpha, ImageExpressionColor)))
									{
										pe.Graphics.DrawString(label, font, imageBrush, (RectangleF)rect);
									}
								}
							}

							if (((IFieldSelectorDesigner)Designer).ShowFieldSelector)
							{
								// The field-selector icon is drawn over the image in its own
								// bounds, using the same attributes.
								pe.Graphics.DrawImage(FieldSelectorBitmap, FieldSelectorBounds, 0, 0, FieldSelectorBitmap.Width, FieldSelectorBitmap.Height, GraphicsUnit.Pixel, imageAttributes);
							}
						}
						finally
						{
							pe.Graphics.Restore(gs);
						}

						// Borders are drawn after the state is restored, with the same alpha scale
						// as the rest.
						DesignerUtilities.RenderBorders(pe.Graphics, Designer, matrix == null ? 1.0F : matrix.Matrix33);
					}
					finally
					{
						// The background brush is disposed in finally even when painting throws.
						if (brush != null)
							((IDisposable)brush).Dispose();
					}
				}
			}

			// clipRectangle is in screen coords
			private static void DrawSizedImage(DesignImage designImage
				, ImageSizing sizing, Graphics graphics, Drawing.ITextMetricsProvider mp, Rectangle clipRectangle
				, ExpressionInfo horizontaAlignment, ExpressionInfo verticalAlignment, ImageAttributes attrib)
			{
				// Converts the pixel rectangle to twips at the graphics DPI; at 96 DPI a width of
				// 96 pixels becomes 1440 twips.
				RectangleF graphicsBounds = new RectangleF(clipRectangle.Left * 1440 / graphics.DpiX // inch => twip
					, clipRectangle.Top * 1440 / graphics.DpiY
					, clipRectangle.Width * 1440 / graphics.DpiX
					, clipRectangle.Height * 1440 / graphics.DpiY
				);

				if (sizing == ImageSizing.Fit)
				{
					// Fit stretches the whole image over the bounds, ignoring aspect ratio and
					// alignment.
					designImage.Draw(graphics, mp, graphicsBounds, new RectangleF(0f, 0f, designImage.Size.Width, designImage.Size.Height), attrib);
					return;
				}

				if (sizing == ImageSizing.FitProportional)
				{
					// An image with no positive size is drawn stretched, which also avoids
					// dividing by zero in the fit factor below.
					if (designImage.Size.Width <= 0f || designImage.Size.Height <= 0f)
					{
						designImage.Draw(graphics, mp, graphicsBounds, new RectangleF(0f, 0f, designImage.Size.Width, designImage.Size.Height), attrib);
						return;
					}

					// The smaller ratio keeps the aspect; for example bounds of 2000 by 1000 and
					// an image of 1000 by 1000 give ratios 2 and 1, so the image stays 1000 by
					// 1000.
					float fit = Math.Min(graphicsBounds.Width / designImage.Size.Width, graphicsBounds.Height / designImage.Size.Height);
					SizeF newSize = designImage.Size.Scale(fit);

					// align
					float newLeft = graphicsBounds.Left;
					float newTop = graphicsBounds.Top;
					// Only constant alignments are honoured, matched case-insensitively; anything
					// else keeps the left or top edge. In the example above, center gives a left
					// offset of |1000 - 2000| / 2 = 500.
					if (horizontaAlignment.IsConstant)
					{
						string horizontal = horizontaAlignment.ToString();
						if (String.Compare(horizontal, "center", true) == 0)
						{
							newLeft = graphicsBounds.Left + Math.Abs(newSize.Width - graphicsBounds.Width) / 2;
						}
						else if (String.Compare(horizontal, "right", true) == 0)
						{
							newLeft = graphicsBounds.Left + Math.Abs(newSize.Width - graphicsBounds.Width);
						}
					}
					if (verticalAlignment.IsConstant)
					{
						string vertical = verticalAlignment.ToString();
						if (String.Compare(vertical, "middle", true) == 0)
						{
							newTop = graphicsBounds.Top + Math.Abs(newSize.Height - graphicsBounds.Height) / 2;
						}
						else if (String.Compare(vertical, "bottom", true) == 0)
						{
							newTop = graphicsBounds.Top + Math.Abs(newSize.Height - graphicsBounds.Height);
						}
					}

					designImage.Draw(graphics, mp, new RectangleF(newLeft, newTop, newSize.Width, newSize.Height), new RectangleF(0f, 0f, designImage.Size.Width, designImage.Size.Height), attrib);
					return;
				}

				// Any other sizing draws without scaling: the destination is the full bounds and
				// the source is a window of the same size into the image, so the image is cropped,
				// not stretched.
				float left = 0f;
				float top = 0f;
				float width = graphicsBounds.Width;
				float height = graphicsBounds.Height;
				float clipWidth = designImage.Size.Width;
				float clipHeight = designImage.Size.Height;

				// AutoSize always shows the image from its top-left corner; other modes move the
				// window by alignment.
				if (sizing != ImageSizing.AutoSize)
				{
					if (horizontaAlignment.IsConstant)
					{
						if (String.Equals(horizontaAlignment.ToString(), "Center", StringComparison.OrdinalIgnoreCase))
						{
							// For example, an image 3000 wide in bounds 2000 wide gives a left of
							// 500 and shows the middle; an image 1000 wide gives -500, so the
							// window starts before the image's left edge.
							left = (clipWidth - width) / 2;
						}
						else if (String.Equals(horizontaAlignment.ToString(), "Right", StringComparison.OrdinalIgnoreCase))
						{
							left = clipWidth - width;
						}
					}
					if (verticalAlignment.IsConstant)
					{
						if (String.Equals(verticalAlignment.ToString(), "Middle", StringComparison.OrdinalIgnoreCase))
						{
							top = (clipHeight - height) / 2;
						}
						else if (String.Equals(verticalAlignment.ToString(), "Bottom", StringComparison.OrdinalIgnoreCase))
						{
							top = clipHeight - height;
						}
					}
				}

				RectangleF clipBounds = new RectangleF(left, top, width, height);
				designImage.Draw(graphics, mp, graphicsBounds, clipBounds, attrib);
			}

			private Rectangle ClipRectanglePadding(Graphics g, Rectangle clipRectangle)
			{
				var x = clipRectangle.X;
				var y = clipRectangle.Y;
				var width = clipRectangle.Width;
				var height = clipRectangle.Height;

				// Padding sides are evaluated as lengths and converted to display widths, so they
				// are in the same units as the clip rectangle.
				var padding = Designer.StyleDesigner.ComputedStyle.Padding;

				int topPaddingWidth = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Top));
				int bottomPaddingWidth = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Bottom));
				int leftPaddingWidth = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Left));
				int rightPaddingWidth = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Right));

				Boolean paddingHeightGreaterThanControlHeight = (topPaddingWidth + bottomPaddingWidth) > Designer.Height;

				// Each axis is shrunk by its padding only when that padding fits within the
				// designer's size on that axis; otherwise the axis is left as it is. For example,
				// (10, 10, 100, 50) with 5 on every side becomes (15, 15, 90, 40).
				if(!(leftPaddingWidth + rightPaddingWidth > Designer.Width)) {
					x = clipRectangle.Left + leftPaddingWidth;
					width = clipRectangle.Width - (leftPaddingWidth + rightPaddingWidth);
				}

				if (!paddingHeightGreaterThanControlHeight)
				{
					y = clipRectangle.Top + topPaddingWidth;
					height = clipRectangle.Height - (topPaddingWidth + bottomPaddingWidth);
				}

				var newRectangle = new Rectangle(x, y, width, height);
				// Intersecting the clip keeps the image inside the padded area; the caller saved
				// the graphics state beforehand so the clip can be undone.
				g.SetClip(newRectangle, CombineMode.Intersect);
				return newRectangle;
			}
		}

		/// <summary>
		/// A smart action panel for the image designer.
		/// </summary>
		private sealed partial class ImageActionList : DesignerActionList
		{
			/// <summary>
			/// Initializes a new instance of the <see cref="ImageActionList"/> class.
			/// </summary>
			public ImageActionList(ImageDesigner designer)
				: base(designer.Component)
			{
				// Throws when the designer's report item is not an Image, so every later member
				// can rely on image.
				this.designer = designer;
				image = designer.ReportItem;
				if (image == null)
					throw new ArgumentException("designer");
			}

			/// <inheritdoc cref="DesignerActionList.GetSortedActionItems()"/>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection items = new DesignerActionItemCollection();

				// Two category headers are added first, before any property items.
				items.Add(new DesignerActionHeaderItem("Appearance"));
				items.Add(new DesignerActionHeaderItem("Data"));

				foreach (System.ComponentModel.PropertyDescriptor item in designer.ShadowProperties.PropertyDescriptors)
				{
					// Each shadow property that is a designer property for Image gets an item
					// bound to the designer when the descriptor belongs to ImageDesigner, and to
					// the report item otherwise.
					if (ReportComponentDesigner.IsDesignerProperty(item, typeof(PageReportModel.Image)))
						items.Add(new DesignerActionPropertyItem(item, (item.ComponentType == typeof(ImageDesigner) ? designer as System.ComponentModel.IComponent : designer.ReportItem)));
				}

				// General actions are appended after the property items, and command items are
				// inferred last.
				foreach (DesignerActionItem item in designer.GetGeneralActionList(this))
					items.Add(item);

				InferCommandItems(this, items);

				return items;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnReportProperties(ICollection parameters, out ICollection result)
			{
				var cmd = this.PeekExecutionContext() as System.ComponentModel.Design.CommandID;
				result = null;
				// Without a command in the execution context the command is reported as
				// unsupported; any other unmatched ID still returns NoError.
				if (cmd == null)
					return CommandStatus.UnsupportedCommand;
				if (cmd.ID == 397 || cmd.ID == 28)
				{
					// The home page is selected before the smart panel opens, so CreateWizard
					// builds the home-page wizard.
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
					if (this.Component != null)
					{
						if (this.Component.Site != null)
						{
							if (this.Component.Site.GetService(typeof(DesignerActionUIService)) is DesignerActionUIService actionUIService)
							{
								actionUIService.ShowUI(this.Component);
							}
						}
					}
				}
				return CommandStatus.NoError;
			}

			// Set the sub smart panel to the action page
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61472)]
			private CommandStatus OnEditAction(ICollection parameters, out ICollection result)
			{
				var cmd = this.PeekExecutionContext() as System.ComponentModel.Design.CommandID;
				result = null;
				if (cmd == null)
					return CommandStatus.UnsupportedCommand;
				if (cmd.ID == 61472)
				{
					// The action page is chosen only while ShowUI runs; resetting it to HomePage
					// afterwards makes later opens default to the home page, but the reset happens
					// only when the component is sited.
					designer.SmartPanelTarget = SmartPanelPage.ActionPage;
					if (this.Component != null)
					{
						if (this.Component.Site != null)
						{
							if (this.Component.Site.GetService(typeof(DesignerActionUIService)) is DesignerActionUIService actionUIService)
							{
								actionUIService.ShowUI(this.Component);
							}
							designer.SmartPanelTarget = SmartPanelPage.HomePage;
						}
					}
				}
				return CommandStatus.NoError;
			}
		}
	}
}
