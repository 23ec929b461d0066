/*
 * Design-time support for an image report item. Shadow properties route Value, Source and MIMEType
 * through the report's localized values when it has them, and fall back to the report item's own
 * properties otherwise. The resolved design image is cached together with the source type and
 * expression it was loaded for. The nested glyph paints that image, or a text placeholder,
 * according to the sizing mode. The field selector members fill Source, MIMEType and Value from a
 * dropped field. The action list builds the smart panel items and sets SmartPanelTarget, which
 * CreateWizard reads to choose the page the wizard opens on.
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
	using System.Drawing.Printing;
	using System.Globalization;
	using System.Linq.Expressions;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Drawing.Gdi;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.Enterprise.Data.Expressions;
	using Res = GrapeCity.ActiveReports.Design.Resources.CommonResources;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
	using System.Diagnostics.CodeAnalysis;
	using Image = GrapeCity.ActiveReports.PageReportModel.Image;
	using Action = GrapeCity.ActiveReports.PageReportModel.Action;
	using Rectangle = System.Drawing.Rectangle;
	using ITextMetricsProvider = GrapeCity.ActiveReports.Drawing.ITextMetricsProvider;
	using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
	using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
	using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
	using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

	[EditorBrowsable(EditorBrowsableState.Never), ToolboxItem(false)]
	internal sealed partial class ImageDesigner : ReportItemDesigner, IFieldSelectorDesigner, IWizardProvider
	{
		/// <summary>
		/// Fills the shared StylesArray that StyleProperties returns for every instance, so image
		/// items offer only border, padding and style name styles.
		/// </summary>
		static ImageDesigner()
		{
			StylesArray = new GrapeCity.ActiveReports.Design.Styles[]
			{
				GrapeCity.ActiveReports.Design.Styles.BorderColor,
				GrapeCity.ActiveReports.Design.Styles.BorderStyle,
				GrapeCity.ActiveReports.Design.Styles.BorderWidth,
				GrapeCity.ActiveReports.Design.Styles.Padding,
				GrapeCity.ActiveReports.Design.Styles.StyleName
			};
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors"), SuppressMessage("Microsoft.Contracts", "CC1034:ClassCallsOverridableMethodsInConstructors")]
		public ImageDesigner()
		{
			// Registers the Action shadow property in the constructor so it is already in
			// ShadowProperties when ImageActionList enumerates them.
			AddShadowProxies();
		}

		/// <summary>
		/// Holds the smart panel page for the next wizard. The command handlers in ImageActionList
		/// set it, and CreateWizard reads it.
		/// </summary>
		private SmartPanelPage SmartPanelTarget
		{
			get
			{
				return _smartPanelTarget;
			}
			set
			{
				_smartPanelTarget = value;
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
		public IWizardNavigator CreateWizard()
		{
			// Any value other than ActionPage, HomePage included, produces the home page wizard.
			return SmartPanelTarget != SmartPanelPage.ActionPage
					? ImageWizard.CreateHomePageWizard(this)
					: ImageWizard.CreateActionPageWizard(this);
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// component.Site is dereferenced here, so the component must already be sited when
			// Initialize runs.
			AccessibleName = component.Site.Name;
			// The ImageActionList constructor throws when ReportItem is not an Image, so
			// base.Initialize must bind the component first.
			ActionLists.Add(new ImageActionList(this));
		}

		public override void InitializeComponentDefaults()
		{
			// FPL reports get Fit instead of AutoSize; the Sizing setter applies the same rule.
			if (ReportItem.IsFplReport())
			{
				ReportItem.Sizing = ImageSizing.Fit;
			}
		}

		#region Properties

		public Image Component
		{
			get
			{
				return base.ReportItem as Image;
			}
		}

		internal Image ReportItem
		{
			get
			{
				return base.ReportItem as Image;
			}
		}

		/// <summary>
		/// Returns the design image for the current source, reusing the cached one only while both
		/// the source type and the localized Value expression still match what it was loaded for.
		/// For example, switching Source from External to Embedded with the same Value breaks the
		/// match and triggers a fresh GetImage call.
		/// </summary>
		internal DesignImage Image
		{
			get
			{
				if (ImageLocator == null)
				{
					// With no locator nothing can be loaded; clearing the reference forces a
					// reload once a locator is available.
					_image = null;
					return _image;
				}
				ImageSource currentSourceType = Source;
				// Value is read through the localized lookup, so the cache key follows the active
				// localization rather than the raw item value.
				string currentSourceExpression = DesignerHelper.GetLocalizedValue<string>(GetReport(), ReportItem.Name, "Value", (string)ReportItem.Value, s => s);

				if (_image != null && _imageCachedFor.Key == currentSourceType &&
					_imageCachedFor.Value == (ExpressionInfo)currentSourceExpression)
				{
					return _image;
				}

				// The key is stored before loading. If GetImage returns null, _image stays null
				// and the next access loads again, because the cache test requires a non-null
				// image.
				_imageCachedFor = new KeyValuePair<ImageSource, ExpressionInfo>(currentSourceType, (ExpressionInfo)currentSourceExpression);

				string mime = DesignerHelper.GetLocalizedValue<string>(GetReport(), ReportItem.Name, "MIMEType", (string)ReportItem.MIMEType, s => s);
				// The MIME type is localized as well; the Value expression is evaluated to obtain
				// the actual image reference.
				return _image = ImageLocator.GetImage(currentSourceType, mime, Evaluator.Evaluate((ExpressionInfo)currentSourceExpression));
			}
		}

		/// <summary>
		/// Resizes the component to the image's natural size plus padding. Padding is evaluated as
		/// lengths in twips, and all parts pass through ConversionService.Scale. With a scale of 1,
		/// a 1440 by 720 image and 60 twips of padding on each side give 1560 by 840 twips.
		/// </summary>
		public void AdjustForAutoSize()
		{
			if (Image == null)
			{
				return;
			}

			IPadding padding = StyleDesigner.ComputedStyle.Padding;
			int topInt = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Top).ToTwips());
			int bottomInt = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Bottom).ToTwips());
			int leftInt = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Left).ToTwips());
			int rightInt = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Right).ToTwips());

			int paddingWidth = leftInt + rightInt;
			int paddingHeight = topInt + bottomInt;
			global::System.Drawing.Size size = new global::System.Drawing.Size(ConversionService.Scale((int)Image.Size.Width) + paddingWidth, ConversionService.Scale((int)Image.Size.Height) + paddingHeight);
			// A non-positive result, for example an image reporting zero width, falls back to the
			// preferable default size for the image's type.
			if (size.Width <= 0 || size.Height <= 0)
			{
				SetShadowProperty("ComponentSize", GetPreferableComponentSize(Image.GetType()));
				return;
			}
			// Both dimensions use the unit ComponentWidth was originally expressed in.
			SetShadowProperty("ComponentSize", new DesignSize(Length.FromTwips(size.Width, ComponentWidth.OriginalUnit), Length.FromTwips(size.Height, ComponentWidth.OriginalUnit)));
		}

		/// <summary>
		/// Copies only sizing, value, source and MIME type, writing the raw item properties rather
		/// than the localized shadows. It does nothing unless both items are images.
		/// </summary>
		public override void CopyReportItemProperties(ReportItem reportItem)
		{
			Image reportObjectSource = reportItem as Image;
			if (ReportItem == null || reportObjectSource == null)
				return;

			ReportItem.Sizing = reportObjectSource.Sizing;
			ReportItem.Value = reportObjectSource.Value;
			ReportItem.Source = reportObjectSource.Source;
			ReportItem.MIMEType = reportObjectSource.MIMEType;
		}

		public override Glyph ControlGlyph
		{
			get
			{
				// The glyph is created on first use and then reused.
				return _controlGlyph ?? (_controlGlyph = new ImageBodyGlyph(BehaviorService, this));
			}
		}

		/// <summary>
		/// Processes the OnComponentChanged event.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Change events for other components go straight to the base handler.
			if (e == null || e.Component != ReportItem)
			{
				base.OnComponentChanged(sender, e);
				return;
			}

			if (e.Member != null)
			{
				// A resize while AutoSize is on switches sizing to Fit, so later Value changes no
				// longer recompute the size the user chose. The member name is compared
				// case-insensitively.
				if (string.Compare(e.Member.Name, "ComponentSize", true, CultureInfo.InvariantCulture) == 0 && ReportItem.Sizing == ImageSizing.AutoSize)
				{
					ReportItem.Sizing = ImageSizing.Fit;
				}
			}

			base.OnComponentChanged(sender, e);
		}

		/// <summary>
		/// Defines whether a shadow property is applicable in the current context.
		/// </summary>
		/// <param name="name">Shadow property name.</param>
		/// <returns>A value indicating if specified property is applicable.</returns>
		protected override bool IsApplicable(string name)
		{
			// Data element settings are hidden for images; every other name defers to the base
			// rules.
			switch (name)
			{
				case "DataElementName":
				case "DataElementOutput":
					return false;

				default:
					return base.IsApplicable(name);
			}
		}

		/// <summary>
		/// Cleans up the rendering objects belonging to this component.
		/// </summary>
		protected internal override void DeleteRenderingObjects()
		{
			base.DeleteRenderingObjects();
			if (_image != null)
			{
				// Disposing and clearing the cached image makes the next Image access reload it.
				_image.Dispose();
				_image = null;
			}
		}

		protected internal override void OnRename(string oldName, string newName)
		{
			// Localized entries are keyed by item name, so the three localized properties are
			// moved from the old name to the new one.
			DesignerHelper.MoveLocalizedValues(GetReport(), oldName, newName, new[] { "Value", "Source", "MIMEType" });
		}

		#endregion

		#region Public properties

		public override GrapeCity.ActiveReports.Design.Styles[] StyleProperties
		{
			get
			{
				return StylesArray;
			}
		}

		#endregion

		#region Property declaration

		private void AddShadowProxies()
		{
			// A throwaway Image instance serves only as the expression target for the Action
			// shadow property and its localized display name and description.
			Image image = new Image();
			AddProperty<Image, Action>(
				image,
				x => x.Action,
				new Attribute[]
				{
					new DescriptionAttribute(Res.PropertyActionDescription),
					new DisplayNameAttribute(Res.PropertyAction)
				});
		}

		internal Report GetReport()
		{
			PageReport reportDef;
			// Returns null when the item is not sited or has no report definition; the
			// localization helpers receive that result directly.
			if (ReportItem.Site == null || (reportDef = GetReportDefinition()) == null)
			{
				return null;
			}
			return reportDef.Report;
		}

		#endregion

		#region Shadow properties

		[ShadowProperty("PropertyMimeType", "PropertyMIMETypeDescription")]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ExpressionInfo MIMEType
		{
			get
			{
				// Uses the localized string parsed by ExpressionInfo.FromString when one exists,
				// otherwise the item's own MIMEType.
				return DesignerHelper.GetLocalizedValue<ExpressionInfo>(GetReport(), ReportItem.Name, "MIMEType", ReportItem.MIMEType, ExpressionInfo.FromString);
			}
			set
			{
				// When SetLocalizedValue returns false, the value is written onto the report item
				// instead.
				if (!DesignerHelper.SetLocalizedValue(GetReport(), ReportItem.Name, "MIMEType", value))
				{
					ReportItem.MIMEType = value;
				}
			}
		}

		[ShadowProperty("PropertySource", "PropertySourceDescription")]
		[Category("Data")]
		[DefaultValue(ImageSource.External)]
		internal ImageSource Source
		{
			get
			{
				// A localized string is converted with Enum.Parse, which matches names
				// case-sensitively and throws ArgumentException for an unknown name.
				return DesignerHelper.GetLocalizedValue<ImageSource>(GetReport(), ReportItem.Name, "Source", ReportItem.Source, s => (ImageSource)Enum.Parse(typeof(ImageSource), s));
			}
			set
			{
				if (!DesignerHelper.SetLocalizedValue(GetReport(), ReportItem.Name, "Source", value))
				{
					ReportItem.Source = value;
				}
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
				// Choosing AutoSize resizes the component to the image immediately, before the
				// value is stored. FPL reports get Fit instead.
				if (value == ImageSizing.AutoSize)
				{
					if (ReportItem.IsFplReport())
					{
						value = ImageSizing.Fit;
					}
					else
					{
						AdjustForAutoSize();
					}
				}

				// Sizing is not localized and always writes to the report item.
				ReportItem.Sizing = value;
			}
		}

		[ShadowProperty("PropertyImageHorizontalAlign", "PropertyImageHorizontalAlignDescription")]
		[Category("Appearance")]
		internal ExpressionInfo HorizontalAlignment
		{
			get
			{
				// Alignment expressions pass straight through; DrawSizedImage honours them only
				// when they are constant.
				return ReportItem.HorizontalAlignment;
			}
			set
			{
				ReportItem.HorizontalAlignment = value;
			}
		}

		[ShadowProperty("PropertyImageVerticalAlign", "PropertyImageVerticalAlignDescription")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ExpressionInfo VerticalAlignment
		{
			get
			{
				return ReportItem.VerticalAlignment;
			}
			set
			{
				ReportItem.VerticalAlignment = value;
			}
		}

		[ShadowProperty("PropertyAccessibleDescription", "PropertyAccessibleDescriptionDescription")]
		internal ExpressionInfo AccessibleInfo
		{
			get
			{
				return ReportItem.AccessibleDescription;
			}
			set
			{
				ReportItem.AccessibleDescription = value;
			}
		}

		[ShadowProperty("PropertyImageValue", "PropertyImageValueDescription", true)]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ExpressionInfo Value
		{
			get
			{
				// Same localized-then-item lookup as MIMEType.
				return DesignerHelper.GetLocalizedValue<ExpressionInfo>(GetReport(), ReportItem.Name, "Value", ReportItem.Value, ExpressionInfo.FromString);
			}
			set
			{

				// When the value goes into the localized store but the item's own Value is empty,
				// the value is also copied onto the item, so the base value does not stay empty.
				if (!DesignerHelper.SetLocalizedValue(GetReport(), ReportItem.Name, "Value", value))
				{
					ReportItem.Value = value;
				}
				else if (ReportItem.Value == ExpressionInfo.FromString(string.Empty))
				{
					ReportItem.Value = value;
				}
				// we have to verify even if Reportitem.Value was set, because of binding 
				if (ReportItem.Sizing == ImageSizing.AutoSize)
				{
					AdjustForAutoSize();
				}

			}
		}

		#endregion

		#region IDisposable implementation

		/// <summary>
		/// IDisposable implementation
		/// </summary>
		/// <param name="disposing">true if Dispose() called directly.</param>
		protected override void Dispose(bool disposing)
		{
			// Repeated calls return early, so base.Dispose runs at most once.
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

		#endregion

		#region IFieldSelectorDesigner

		bool IFieldSelectorDesigner.ShowFieldSelector
		{
			get
			{
				return _showFieldSelector;
			}
			set
			{
				// Repaints only on an actual change, invalidating the designer's rectangle in the
				// adorner window.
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
				// Requires report data, a parent body section, an unprotected item, and a visible
				// data field on the glyph.
				return HasReportData && ParentSectionIsBody && !this.IsItemProtected() && ControlGlyph.GetDesignerDataFieldVisible(GetReportDefinition());
			}
		}

		SchemaCacheService IFieldSelectorDesigner.DataSourceSchemaCacheService
		{
			get
			{
				// The service is looked up once and cached. A null lookup result is retried on the
				// next access, because ?? treats null as not cached.
				return _dataSourceSchemaCacheService ?? (_dataSourceSchemaCacheService = (GetService(typeof(SchemaCacheService))) as SchemaCacheService);
			}
		}

		DataObjectHost IFieldSelectorDesigner.DataObjectService
		{
			get
			{
				return _dataObjectService ?? (_dataObjectService = (GetService(typeof(DataObjectHost))) as DataObjectHost);
			}
		}

		PageReport IFieldSelectorDesigner.GetReportDefinition()
		{
			return GetReportDefinition();
		}

		/// <summary>
		/// A byte array passes the first check. Any other type passes only if its type code is
		/// Object or String: string and other arrays such as int[] pass, while int or DateTime are
		/// rejected.
		/// </summary>
		bool IFieldSelectorDesigner.IsFieldTypeAllowed(ISchemaField field)
		{
			Type fieldType = field.DataType;
			if (fieldType.IsArray)
			{
				Type elementType = fieldType.GetElementType();
				if (elementType != null && Type.GetTypeCode(elementType) == TypeCode.Byte)
				{
					return true;
				}
			}
			TypeCode tc = Type.GetTypeCode(fieldType);
			return tc == TypeCode.Object || tc == TypeCode.String;
		}

		void IFieldSelectorDesigner.OnFieldSelectorSetValue(ISchemaField field, ExpressionInfo dataRef)
		{
			// A null field or an array field maps to Database, anything else to Embedded. The MIME
			// type is always set to image/bmp, whatever the field.
			ImageSource source = field == null || field.DataType.IsArray ? ImageSource.Database : ImageSource.Embedded;
			SetShadowProperty("Source", source);
			SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
			SetShadowProperty("Value", dataRef);
		}
		#endregion

		#region Body Glyph
		/// <summary>
		/// Glyph for rendering DataImage body.
		/// </summary>
		private sealed partial class ImageBodyGlyph : FieldSelectorGlyph, IImageGlyph
		{
			static ImageBodyGlyph()
			{
				// A shared colour for the expression placeholder text.
				ImageExpressionColor = Color.Black;
			}

			public ImageBodyGlyph(BehaviorService behaviorService, ImageDesigner designer)
				: base(behaviorService, designer)
			{
				_designer = designer;
				// The behavior routes mouse interaction on the glyph to the field selector.
				this.Behavior = new FieldSelectorBehavior(designer);
			}

			private ImageDesigner Designer
			{
				get
				{
					return _designer;
				}
			}

			/// <summary>
			/// Render the glyph using the specified PaintEventArgs.
			/// </summary>
			/// <param name="pe">PaintEventArgs that will be used to render the glyph.</param>
			public override void Paint(PaintEventArgs pe)
			{
				// Without a colour matrix the glyph paints fully opaque.
				Paint(pe, null);
			}

			/// <summary>
			/// Render the glyph using the specified PaintEventArgs with the specified ColorMatrix.
			/// </summary>
			/// <param name="pe">PaintEventArgs that will be used to render the glyph.</param>
			/// <param name="imageMatrix">Color matrix to use while rendering the glyph.</param>
			public void Paint(PaintEventArgs pe, ColorMatrix imageMatrix)
			{
				// The selection-only path draws just selection and borders. The full path fills
				// white, draws the image or placeholder, draws the field selector cue, and draws
				// borders last.
				if (PaintSelectionOnly(pe))
				{
					RenderSelectionAndBorders(pe, imageMatrix);
				}
				else
				{
					const float max = byte.MaxValue;
					float opacity = 1f;
					if (imageMatrix != null)
					{
						// Matrix33 is the alpha scale of a ColorMatrix and serves as opacity. 0.5
						// gives Math.Round(127.5) = 128; 1.2 gives 306, clamped to 255.
						opacity = imageMatrix.Matrix33;
					}
					int alpha = (int)Math.Round(max * opacity);
					alpha = Math.Min(byte.MaxValue, Math.Max(0, alpha));
					using (Brush whiteBrush = new SolidBrush(Color.FromArgb(alpha, Color.White)))
					{
						pe.Graphics.FillRectangle(whiteBrush, pe.ClipRectangle);

						// The saved state lets Restore undo the padding clip set by
						// ClipRectanglePadding before the borders are drawn.
						var graphicsState = pe.Graphics.Save();
						try
						{
							ImageAttributes attributes = null;
							if (imageMatrix != null)
							{
								attributes = new ImageAttributes();
								attributes.SetColorMatrix(imageMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
							}
							var dataRef = Designer.Value;

							// With an empty Value, only the white fill and the field selector cue
							// appear.
							if (!dataRef.IsEmptyExpression())
							{
								// Draw the image
								var clipRectangle = ClipRectanglePadding(pe.Graphics, pe.ClipRectangle);
								var image = Designer.Image;
								if (image != null && image != DesignImage.Empty)
								{
									// The pixel clip rectangle is reverse-scaled, so after
									// ScaleTransform the image lands on the same screen pixels.
									var source = Designer.ConversionService.ReverseScale(clipRectangle);

									float scalingFactor = Designer.ConversionService.ScalingFactor;
									// We need to scale the graphics object instead of changing the source rect
									// and dest rect because the border thickness need to scale too. 
									// and not causing the image to zoom in and out.
									GraphicsState imageGraphicsState = pe.Graphics.Save();
									try
									{

										pe.Graphics.ScaleTransform(scalingFactor, scalingFactor);
										DrawSizedImage(image, Designer.Sizing, pe.Graphics, _designer.MetricsProvider, source, Designer.HorizontalAlignment, Designer.VerticalAlignment, attributes);
									}
									finally
									{
										pe.Graphics.Restore(imageGraphicsState);
									}
								}
								else
								{
									// Draw a place holder
									string str = string.Format("{0} : {1}", Designer.Source, DesignerHelper.ShortenDisplayText((string)dataRef));
									using (Font font = new Font(ImageExpressionFontFamily, _designer.ConversionService.ScaleFontSize(ImageExpressionFontSize)))
									using (Brush expressionBrush = new SolidBrush(Color.FromArgb(alpha, ImageExpressionColor)))
									{
										pe.Graphics.DrawString(str, font, expressionBrush, clipRectangle);
									}
								}
							}

							// Display a visual cue(s)
							if (((IFieldSelectorDesigner)Designer).ShowFieldSelector)
							{
								pe.Graphics.DrawImage(FieldSelectorBitmap, this.FieldSelectorBounds, 0, 0, FieldSelectorBitmap.Width, FieldSelectorBitmap.Height, GraphicsUnit.Pixel, attributes);
							}
						}
						finally
						{
							pe.Graphics.Restore(graphicsState);
						}

						// Borders are drawn after the restore so the padding clip does not cut
						// them, and they use the same opacity.
						DesignerHelper.RenderBorders(pe.Graphics, this.Designer, imageMatrix?.Matrix33 ?? 1f);
					}
				}
			}


			/// <summary>
			/// Converts pixel bounds to twips at 1440 per inch, so 100 px at 96 dpi becomes 1500
			/// twips. It then chooses source and destination rectangles by sizing mode.
			/// </summary>
			private static void DrawSizedImage(DesignImage image, ImageSizing sizing, Graphics graphics, ITextMetricsProvider textMetricsProvider,
				Rectangle bounds, ExpressionInfo horizontalAlignment, ExpressionInfo verticalAlignment, ImageAttributes imageAttributes)
			{
				var callbackBounds = new RectangleF(
					bounds.Left * 1440 / graphics.DpiX,
					bounds.Top * 1440 / graphics.DpiY,
					bounds.Width * 1440 / graphics.DpiX,
					bounds.Height * 1440 / graphics.DpiY);

				if (sizing == ImageSizing.Fit)
				{
					// Fit stretches the whole image into the bounds, ignoring its aspect ratio.
					image.Draw(graphics, textMetricsProvider, callbackBounds, new RectangleF(0, 0, image.Size.Width, image.Size.Height), imageAttributes);
					return;
				}

				if (sizing == ImageSizing.FitProportional)
				{
					// A zero-sized image would divide by zero in the ratio, so it is drawn as Fit.
					if (image.Size.Width <= 0 || image.Size.Height <= 0)
					{
						image.Draw(graphics, textMetricsProvider, callbackBounds, new RectangleF(0, 0, image.Size.Width, image.Size.Height), imageAttributes);
						return;
					}

					// resize image to fit with proportion saving
					float ratio = Math.Min(callbackBounds.Width / image.Size.Width, callbackBounds.Height / image.Size.Height);
					var newSize = image.Size.Scale(ratio);
					float left = callbackBounds.Left;
					float top = callbackBounds.Top;

					// Non-constant alignment expressions are ignored and the image stays at the
					// top left. Unknown constant strings take the default case.
					if (horizontalAlignment.IsConstant)
					{
						switch (horizontalAlignment.ToString().ToLower())
						{
							case "center":
								left = left + Math.Abs(newSize.Width - callbackBounds.Width) / 2;
								break;
							case "right":
								left = left + Math.Abs(newSize.Width - callbackBounds.Width);
								break;
							default:
								left = left;
								break;
						}
					}

					if (verticalAlignment.IsConstant)
					{
						switch (verticalAlignment.ToString().ToLower())
						{
							case "middle":
								top = top + Math.Abs(newSize.Height - callbackBounds.Height) / 2;
								break;
							case "bottom":
								top = top + Math.Abs(newSize.Height - callbackBounds.Height);
								break;
							default:
								top = top;
								break;
						}
					}
					image.Draw(graphics, textMetricsProvider, new RectangleF(left, top, newSize.Width, newSize.Height), new RectangleF(0, 0, image.Size.Width, image.Size.Height), imageAttributes);
					return;
				}

				// clip the image to the bounds:
				var sizedImage = new RectangleF(0, 0, callbackBounds.Width, callbackBounds.Height);

				if (sizing != ImageSizing.AutoSize)
				{
					float xPos = 0;
					float yPos = 0;
					float imageWidth = callbackBounds.Width;
					float imageHeight = callbackBounds.Height;
					var dblImageWidth = (double)image.Size.Width;
					var dblImageHeight = (double)image.Size.Height;

					// For every other mode, alignment shifts the source window. A 2000-wide image
					// in 1500-wide bounds with center gives xPos 250, showing the middle 1500. A
					// narrower image gives a negative offset.
					if (horizontalAlignment.IsConstant)
					{
						switch (horizontalAlignment.ToString().ToLower())
						{
							case "center":
								xPos = (float)((dblImageWidth - imageWidth) / 2);
								break;
							case "right":
								xPos = (float)(dblImageWidth - imageWidth);
								break;
							default:
								xPos = 0;
								break;
						}
					}

					if (verticalAlignment.IsConstant)
					{
						switch (verticalAlignment.ToString().ToLower())
						{
							case "middle":
								yPos = (float)((dblImageHeight - imageHeight) / 2);
								break;
							case "bottom":
								yPos = (float)(dblImageHeight - imageHeight);
								break;
							default:
								yPos = 0;
								break;
						}
					}

					sizedImage = new RectangleF(xPos, yPos, imageWidth, imageHeight);
				}

				image.Draw(graphics, textMetricsProvider, callbackBounds, sizedImage, imageAttributes);
			}

			/// <summary>
			/// Shrinks the clip by padding in display units, intersects it with the current clip
			/// and returns the inner rectangle. With 10 px of padding on each side of a 100 px
			/// clip, left moves by 10 and width becomes 80.
			/// </summary>
			private Rectangle ClipRectanglePadding(Graphics graphics, Rectangle clipRectangle)
			{
				int left = clipRectangle.X;
				int top = clipRectangle.Y;
				int width = clipRectangle.Width;
				int height = clipRectangle.Height;

				IPadding padding = this.Designer.StyleDesigner.ComputedStyle.Padding;
				int topInt = _designer.ConversionService.ToDisplayWidth(this.Designer.Evaluator.EvaluateAsLength(padding.Top));
				int bottomInt = _designer.ConversionService.ToDisplayWidth(this.Designer.Evaluator.EvaluateAsLength(padding.Bottom));
				int leftInt = _designer.ConversionService.ToDisplayWidth(this.Designer.Evaluator.EvaluateAsLength(padding.Left));
				int rightInt = _designer.ConversionService.ToDisplayWidth(this.Designer.Evaluator.EvaluateAsLength(padding.Right));

				// Each axis is padded only if its total padding does not exceed the designer's
				// width or height; otherwise that axis keeps the full rectangle.
				bool hasvpadding = (topInt + bottomInt) > this.Designer.Height;

				if ((leftInt + rightInt) <= this.Designer.Width)
				{
					left = clipRectangle.Left + leftInt;
					width = clipRectangle.Width - (leftInt + rightInt);
				}
				if (!hasvpadding)
				{
					top = clipRectangle.Top + topInt;
					height = clipRectangle.Height - (topInt + bottomInt);
				}

				Rectangle clipRect = new Rectangle(left, top, width, height);

				// Intersect keeps any clip already set on the graphics object; the caller's
				// Restore removes it.
				graphics.SetClip(clipRect, CombineMode.Intersect);

				return clipRect;
			}
		}
		#endregion

		#region Action related classes
		private sealed partial class ImageActionList : DesignerActionList
		{
			public ImageActionList(ImageDesigner imageDesigner)
				: base(imageDesigner.Component)
			{
				designer = imageDesigner;
				image = imageDesigner.ReportItem;
				// Rejects designers whose report item is not an Image.
				if (image == null)
				{
					throw new ArgumentException("designer");
				}
			}
			/// <summary>
			/// Adds two headers, then property items for shadow properties that IsDesignerProperty
			/// accepts for Image, then general and inferred command items.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection actions = new DesignerActionItemCollection();

				actions.Add(new ActionHeaderItem("Appearance"));
				actions.Add(new ActionHeaderItem("Data"));

				foreach (PropertyDescriptor pd in designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(pd, typeof(Image)))
						actions.Add(new PropertyActionItem(pd, pd.ComponentType == typeof(ImageDesigner) ? (IComponent)designer : designer.ReportItem));
				}

				foreach (DesignerActionItem action in designer.GetGeneralActionList(this))
					actions.Add(action);

				InferCommandItems(this, actions);

				return actions;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 0x18D, "UpdateGridItemsPropertiesStatus")]
			// Call the SmartPanelUI to show report properties form
			private CommandStatus OnReportProperties(ICollection args, out ICollection featureID)
			{
				// Without a command context the command is unsupported. Other command IDs return
				// NoError without doing anything.
				CommandID executionContext = PeekExecutionContext() as CommandID;
				featureID = null;

				if (executionContext == null)
					return CommandStatus.UnsupportedCommand;

				if (executionContext.ID == 0x18D || executionContext.ID == 28)
				{
					// Sets the home page as the wizard target, then opens the smart panel.
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
					if (Component != null && Component.Site != null)
					{
						DesignerActionUIService designerActionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						if (designerActionUIService != null)
							designerActionUIService.ShowUI(Component);
					}
				}
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 0xF020)]
			// Call the SmartPanelUI to Show the action page 
			private CommandStatus OnEditAction(ICollection args, out ICollection featureID)
			{
				CommandID executionContext = PeekExecutionContext() as CommandID;
				featureID = null;

				if (executionContext == null)
					return CommandStatus.UnsupportedCommand;

				if (executionContext.ID == 0xF020)
				{
					// Sets ActionPage before ShowUI so CreateWizard builds the action wizard, then
					// resets to HomePage so later openings default to home. The reset happens only
					// when the component is sited.
					designer.SmartPanelTarget = SmartPanelPage.ActionPage;
					if (Component != null && Component.Site != null)
					{
						DesignerActionUIService designerActionUIService = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						if (designerActionUIService != null)
							designerActionUIService.ShowUI(Component);
						designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}

				return CommandStatus.NoError;
			}
		}
		#endregion
	}
}
