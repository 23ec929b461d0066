/*
 * Provides design-time support for an image report item: it loads and caches the picture shown on
 * the design surface, paints it with sizing, alignment and padding, and shows a placeholder when
 * no picture can be loaded. Property reads and writes go through shadow properties on the
 * designer, and the Value, Source and MIMEType properties first check per-item localized values in
 * the report before falling back to the report item itself. The nested glyph paints the item, and
 * the Image property caches one loaded picture until the source or value expression changes. The
 * nested action list and the IFieldSelectorDesigner members let a data field be dropped onto the
 * item. The SmartPanelTarget setting decides which page the wizard opens on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal.Controls.Datagrids;
using GrapeCity.ActiveReports.Design.Win.Internal.DataFields;
using GrapeCity.ActiveReports.Design.Win.Internal.RenderingObjects;
using GrapeCity.ActiveReports.Design.Win.Internal.Property;
using GrapeCity.ActiveReports.Design.Win.Internal.Wizards.ImageWizards;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.ActiveReports.ReportsCore.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using Image = GrapeCity.ActiveReports.PageReportModel.Image;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class ImageDesigner : ReportItemDesigner, IFieldSelectorDesigner, IWizardProvider
	{
		private ImageBodyGlyph _controlGlyph;
		private DesignImage _image;
		/// <summary>
		/// Style properties exposed for this item: border color, style and width, padding, and
		/// style name.
		/// </summary>
		private static readonly Styles[] StylesArray = new Styles[] { Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth, Styles.Padding, Styles.StyleName };
		/// <summary>
		/// Key of the cached _image: the source and value expression it was loaded for. The Image
		/// getter compares it with the current pair and reloads on any mismatch.
		/// </summary>
		private KeyValuePair<ImageSource, ExpressionInfo> _imageCachedFor;

		/// <summary>
		/// Page the smart panel wizard opens on. It defaults to HomePage and is set by the
		/// action-list commands just before they show the UI.
		/// </summary>
		private SmartPanelPage _smartPanelTarget;

		private bool _isDisposed;

		public ImageDesigner()
		{
			AddShadowProxies();
		}

		private enum SmartPanelPage
		{
			HomePage,
			ActionPage
		}

		private SmartPanelPage SmartPanelTarget
		{
			get { return _smartPanelTarget; }
			set { _smartPanelTarget = value; }
		}

		/// <summary>
		/// Opens the action-page wizard only when the target is ActionPage; HomePage gets the
		/// home-page wizard.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			if (SmartPanelTarget != SmartPanelPage.ActionPage)
			{
				return ImageWizard.CreateHomePageWizard(this);
			}
			else
			{
				return ImageWizard.CreateActionPageWizard(this);
			}
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// The accessible name comes from the site, so the component must already be sited when
			// Initialize runs.
			AccessibleName = component.Site.Name;
			ActionLists.Add(new ImageActionList(this));
		}

		public override void InitializeComponentDefaults()
		{
			// Image sizing is always Fit in an fpl report
			if (ReportHelper.IsFplReport(ReportItem))
			{
				// The Sizing setter applies the same rule, turning AutoSize into Fit for these
				// reports.
				ReportItem.Sizing = ImageSizing.Fit;
			}
		}

		public Image Component
		{
			get { return ReportItem as Image; }
		}

		internal Image ReportItem
		{
			get { return base.ReportItem as Image; }
		}

		private bool _showFieldSelector;

		internal DesignImage Image
		{
			get
			{
				// With no image locator nothing can be loaded, so the cache is cleared and null is
				// returned.
				if (ImageLocator == null)
				{
					_image = null;
					return _image;
				}
				ImageSource imageSource = this.Source;
				// The value expression is taken from the report's localized value for this item
				// when there is one, else from the item itself. It is part of the cache key.
				var expressionInfo = (ExpressionInfo)ReportHelper.GetLocalizedValue<string>(GetReport(), ReportItem.Name, "Value", (string)ReportItem.Value, stringValue => stringValue);
				// For External sources the key is compared even when _image is null. A lookup that
				// produced null is therefore not retried until the source or expression changes.
				// The ApplyExifOrientation setter resets the key for this reason.
				if (_image != null || imageSource == ImageSource.External)
				{
					if (_imageCachedFor.Key == imageSource && _imageCachedFor.Value == expressionInfo)
					{
						return _image;
					}
				}
				_imageCachedFor = new KeyValuePair<ImageSource, ExpressionInfo>(imageSource, expressionInfo);
				var mimeType = ReportHelper.GetLocalizedValue<string>(GetReport(), ReportItem.Name, "MIMEType", (string)ReportItem.MIMEType, stringValue => stringValue);
				// The expression is evaluated to a location or data value and handed to the
				// locator with the localized MIME type.
				_image = ImageLocator.GetImage(imageSource, mimeType, Evaluator.Evaluate(expressionInfo));
				if (!ApplyExifOrientation.Equals(ApplyExifOrientation.Never))
				{
					(_image as DesignImage.DesignRasterImage)?.ApplyExifOrientation();
				}
				return _image;
			}
		}

		private sealed class ImageBodyGlyph : FieldSelectorGlyph, IImageGlyph

		{
			private static readonly Color ImageExpressionColor = Color.Black;
			private readonly ImageDesigner _designer;
			private const string ImageExpressionFontFamily = "Arial";
			private const float ImageExpressionFontSize = 10;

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
				Paint(pe, null);
			}

			public void Paint(PaintEventArgs pe, ColorMatrix colorMatrix)
			{
				if (PaintSelectionOnly(pe))
				{
					RenderSelectionAndBorders(pe, colorMatrix);
					return;
				}
				// Opacity comes from the alpha entry of the color matrix, with 1 when there is
				// none. For example, 0.5 gives 127.5, which rounds to 128; the next line clamps
				// the result to 0..255.
				var colorMatrixAlpha = (int)Math.Round(255 * (colorMatrix?.Matrix33 ?? 1));
				colorMatrixAlpha = Math.Min(255, Math.Max(0, colorMatrixAlpha));
				using (var brush = new SolidBrush(Color.FromArgb(colorMatrixAlpha, Color.White)))
				{
					pe.Graphics.FillRectangle(brush, pe.ClipRectangle);
					// Saved state covers the padding clip set by ClipRectanglePadding; the Restore
					// in the finally block removes that clip before the borders are drawn.
					System.Drawing.Drawing2D.GraphicsState sta = pe.Graphics.Save();
					ImageAttributes attributes = null;
					try
					{
						if (colorMatrix != null)
						{
							attributes = new ImageAttributes();
							attributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
						}

						var image = Designer.Value;
						if (!ReportHelper.IsEmptyExpression(image))
						{
							var rectangle = ClipRectanglePadding(pe.Graphics, pe.ClipRectangle);
							var img = Designer.Image;

							// When no picture was loaded, an expression that evaluates to
							// DataVisualizerInfo is rendered at the padded rectangle's size and
							// the graphics DPI instead.
							if (img == null || img == DesignImage.Empty)
							{
								var info = Designer.Evaluator.Evaluate(image) as DataVisualizerInfo;
								if (info != null)
								{
									var imageInfo = info.GetImage(rectangle.Width, rectangle.Height, pe.Graphics.DpiX, pe.Graphics.DpiY, BackgroundRepeatOption.NoRepeat);
									if (imageInfo.Stream != null)
									{
										img = DesignImage.FromStream(imageInfo.Stream, imageInfo.MimeType);
									}
								}
							}
							if (img != null && img != DesignImage.Empty)
							{
								// The rectangle is taken back to unscaled coordinates and the
								// graphics is scaled by the same factor. The image is laid out
								// unscaled and zoomed as a whole; the inner Save/Restore limits
								// the transform to this drawing.
								var clipRectangle = Designer.ConversionService.ReverseScale(rectangle);
								var scaleFactor = Designer.ConversionService.ScalingFactor;
								var stat = pe.Graphics.Save();
								try
								{
									pe.Graphics.ScaleTransform(scaleFactor, scaleFactor);
									DrawSizedImage(img, Designer.Sizing, pe.Graphics, _designer.MetricsProvider, clipRectangle,
										Designer.HorizontalAlignment, Designer.VerticalAlignment, attributes);
								}
								finally
								{
									pe.Graphics.Restore(stat);
								}
							}
							else
							{
								// Placeholder text shows the source kind and a shortened form of
								// the expression, in a font scaled to the current zoom.
								var text = $"{Designer.Source} : {ReportHelper.ShortenDisplayText((string)image)}";
								using (var font = new Font(ImageExpressionFontFamily,
									_designer.ConversionService.ScaleFontSize(ImageExpressionFontSize)))
								{
									using (Brush brushExpr = new SolidBrush(Color.FromArgb(colorMatrixAlpha, ImageExpressionColor)))
									{
										pe.Graphics.DrawString(text, font, brushExpr, rectangle);
									}
								}
							}
						}
						// The field selector icon uses the same image attributes, so it fades with
						// the rest of the item.
						if (((IFieldSelectorDesigner)Designer).ShowFieldSelector)
						{
							pe.Graphics.DrawImage(FieldSelectorBitmap, FieldSelectorBounds, 0, 0, FieldSelectorBitmap.Width,
								FieldSelectorBitmap.Height, GraphicsUnit.Pixel, attributes);
						}
					}
					finally
					{
						attributes?.Dispose();
						pe.Graphics.Restore(sta);
					}
					// Borders are drawn after the state is restored, so the padding clip and scale
					// transform do not apply to them.
					ReportHelper.RenderBorders(pe.Graphics, Designer, colorMatrix?.Matrix33 ?? 1);
				}
			}

			/// <summary>
			/// Converts the pixel rectangle to twips (1440 per inch), then picks the destination
			/// and source rectangles by sizing mode. At 96 DPI, a 96-pixel-wide rectangle becomes
			/// 1440 twips.
			/// </summary>
			private static void DrawSizedImage(DesignImage image, ImageSizing sizing, Graphics graphics,
				ITextMetricsProvider metricsProvider, Rectangle clipRectangle, ExpressionInfo horAlign, ExpressionInfo vertAlign,
				ImageAttributes attributes)
			{
				var rect = new System.Drawing.RectangleF(clipRectangle.Left * 1440 / graphics.DpiX,
					clipRectangle.Top * 1440 / graphics.DpiY, clipRectangle.Width * 1440 / graphics.DpiX,
					clipRectangle.Height * 1440 / graphics.DpiY);

				switch (sizing)
				{
					case ImageSizing.Fit:
					{
						// Fit stretches the whole image over the destination, ignoring aspect
						// ratio.
						image.Draw(graphics, metricsProvider, rect,
							new System.Drawing.RectangleF(0, 0, image.Size.Width, image.Size.Height), attributes);
						break;
					}
					case ImageSizing.FitProportional:
					{
						// A zero or negative image size would make the scale factor infinite or
						// undefined, so the image is drawn as in Fit.
						if (image.Size.Width <= 0 || image.Size.Height <= 0)
						{
							image.Draw(graphics, metricsProvider, rect,
								new System.Drawing.RectangleF(0, 0, image.Size.Width, image.Size.Height), attributes);
						}
						else
						{
							// The smaller ratio keeps the whole image inside. For example, a
							// 2880×1440 rectangle with a 1440×1440 image gives factor 1; centered,
							// x = Left + |1440 − 2880| / 2 = Left + 720.
							var factor = Math.Min(rect.Width / image.Size.Width, rect.Height / image.Size.Height);
							var size = image.Size.Scale(factor);
							var x = rect.Left;
							var y = rect.Top;
							// Alignment is applied only when the expression is constant.
							// Non-constant expressions keep the top-left position.
							if (horAlign.IsConstant)
							{
								switch (horAlign.ToString().ToLower())
								{
									case "center":
										x = rect.Left + Math.Abs(size.Width - rect.Width) / 2;
										break;
									case "right":
										x = rect.Left + Math.Abs(size.Width - rect.Width);
										break;
								}
							}
							if (vertAlign.IsConstant)
							{
								switch (vertAlign.ToString().ToLower())
								{
									case "middle":
										y = rect.Top + Math.Abs(size.Height - rect.Height) / 2;
										break;
									case "bottom":
										y = rect.Top + Math.Abs(size.Height - rect.Height);
										break;
								}
							}
							image.Draw(graphics, metricsProvider, new System.Drawing.RectangleF(x, y, size.Width, size.Height),
								new System.Drawing.RectangleF(0, 0, image.Size.Width, image.Size.Height), attributes);
						}
						break;
					}
					default:
						{
							// For the other modes, the whole destination rectangle is kept and a
							// source window of the same size is moved over the image. AutoSize
							// keeps the window at the image origin; other modes shift it by the
							// constant alignments.
							var x = 0.0f;
							var y = 0.0f;
							var innerWidth = rect.Width;
							var innerHeight = rect.Height;
							var width = image.Size.Width;
							var height = image.Size.Height;
							if (sizing != ImageSizing.AutoSize)
							{
								if (horAlign.IsConstant)
								{
									switch (horAlign.ToString().ToLower())
									{
										case "center":
											// Center puts the window's midpoint on the image's
											// midpoint. For example, image width 2000 and window
											// width 1000 give x = 500.
											x = (width - innerWidth) / 2;
											break;
										case "right":
											x = width - innerWidth;
											break;
										default:
											x = 0;
											break;
									}
								}
								if (vertAlign.IsConstant)
								{
									switch (vertAlign.ToString().ToLower())
									{
										case "middle":
											y = (height - innerHeight) / 2;
											break;
										case "bottom":
											y = height - innerHeight;
											break;
										default:
											y = 0;
											break;
									}
								}
							}
							var innerRectangle = new System.Drawing.RectangleF(x, y, innerWidth, innerHeight);
							image.Draw(graphics, metricsProvider, rect, innerRectangle, attributes);
							break;
						}
				}
			}

			/// <summary>
			/// Each padding is converted to display units. It is applied on an axis only when that
			/// axis's two paddings together are not larger than the designer's size on that axis;
			/// otherwise the axis stays unpadded. The result is intersected into the graphics clip
			/// and returned.
			/// </summary>
			private Rectangle ClipRectanglePadding(Graphics graphics, Rectangle clipRectangle)
			{
				int left = clipRectangle.X, top = clipRectangle.Y, width = clipRectangle.Width, height = clipRectangle.Height;
				var padding = Designer.StyleDesigner.ComputedStyle.Padding;
				var paddingTop = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Top));
				var paddingBottom = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Bottom));
				var paddingLeft = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Left));
				var paddingRight = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Right));
				bool needClipHeightPadding = paddingTop + paddingBottom > Designer.Height;
				if (paddingLeft + paddingRight <= Designer.Width)
				{
					left = clipRectangle.Left + paddingLeft;
					width = clipRectangle.Width - (paddingLeft + paddingRight);
				}

				if (!needClipHeightPadding)
				{
					top = clipRectangle.Top + paddingTop;
					height = clipRectangle.Height - (paddingTop + paddingBottom);
				}
				var paddedClipRectangle = new Rectangle(left, top, width, height);
				graphics.SetClip(paddedClipRectangle, System.Drawing.Drawing2D.CombineMode.Intersect);
				return paddedClipRectangle;
			}
		}

		/// <summary>
		/// Resizes the component to the loaded image plus padding. Each padding is taken to twips
		/// and scaled, the image size is scaled, and the sums become the ComponentSize shadow
		/// property in the unit of the current width. Without a loaded image nothing changes.
		/// </summary>
		public void AdjustForAutoSize()
		{
			if (Image == null)
			{
				return;
			}

			IPadding padding = StyleDesigner.ComputedStyle.Padding;
			int topPadding = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Top).ToTwips());
			int bottomPadding = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Bottom).ToTwips());
			int leftPadding = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Left).ToTwips());
			int rightPadding = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Right).ToTwips());

			int horPaddings = leftPadding + rightPadding;
			int vertPaddings = topPadding + bottomPadding;

			var componentSize = new Size(ConversionService.Scale((int)Image.Size.Width) + horPaddings, ConversionService.Scale((int)Image.Size.Height) + vertPaddings);

			// A non-positive size, such as from an empty image, falls back to the preferred
			// default size for the image's type.
			if (componentSize.Width <= 0 || componentSize.Height <= 0)
			{
				SetShadowProperty("ComponentSize", GetPreferableComponentSize(Image.GetType()));
				return;
			}

			SetShadowProperty("ComponentSize", new DesignSize(Length.FromTwips(componentSize.Width, ComponentWidth.OriginalUnit), Length.FromTwips(componentSize.Height, ComponentWidth.OriginalUnit)));
		}

		/// <summary>
		/// Copies only image-specific settings, and only when both items are images.
		/// </summary>
		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			var image = fromItem as Image;
			if (ReportItem == null || image == null)
			{
				return;
			}
			ReportItem.Sizing = image.Sizing;
			ReportItem.Value = image.Value;
			ReportItem.Source = image.Source;
			ReportItem.MIMEType = image.MIMEType;
			ReportItem.ApplyExifOrientation = image.ApplyExifOrientation;
		}

		/// <summary>
		/// Created on first use and reused afterwards.
		/// </summary>
		public override Glyph ControlGlyph => _controlGlyph ?? (_controlGlyph = new ImageBodyGlyph(BehaviorService, this));

		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Changes to other components are passed on unchanged.
			if (e == null || e.Component != ReportItem)
			{
				base.OnComponentChanged(sender, e);
				return;
			}
			if (e.Member != null)
			{
				// A resize of an AutoSize item switches it to Fit, so the picture follows the new
				// box. The name is compared without regard to case.
				if (string.Compare(e.Member.Name, "ComponentSize",  true, System.Globalization.CultureInfo.InvariantCulture) == 0 &&
					ReportItem.Sizing == ImageSizing.AutoSize)
				{
					ReportItem.Sizing = ImageSizing.Fit;
				}
			}
			base.OnComponentChanged(sender, e);
		}

		/// <summary>
		/// Override this method to hide additional properties from Property Grid
		/// </summary>
		protected override bool IsApplicable(string propertyName)
		{
			return propertyName switch
			{
				"DataElementName" => false,
				"DataElementOutput" => false,
				_ => base.IsApplicable(propertyName),
			};
		}

		/// <summary>
		/// Also disposes and drops the cached picture, so the next Image read loads it again.
		/// </summary>
		protected internal override void DeleteRenderingObjects()
		{
			base.DeleteRenderingObjects();
			if (_image == null)
			{
				return;
			}
			_image.Dispose();
			_image = null;
		}

		protected internal override void OnRename(string oldName, string newName)
		{
			// Localized entries are keyed by item name, so they move with the rename to stay
			// reachable by the getters below.
			ReportHelper.MoveLocalizedValues(GetReport(), oldName, newName, "Value", "Source", "MIMEType");
		}

		public override Styles[] StyleProperties => StylesArray;

		private void AddShadowProxies()
		{
			// The new Image instance is only used to name the Action property for the proxy, with
			// its description and display name.
			var reportItem = new Image();
			AddProperty(reportItem, x => x.Action,
				new Attribute[]
				{
					new DescriptionAttribute(CommonResources.PropertyActionDescription),
					new DisplayNameAttribute(CommonResources.PropertyAction)
				});
		}

		internal Report GetReport()
		{
			// An unsited item has no report, and the localized lookups then receive null.
			if (ReportItem.Site == null) return null;
			return GetReportDefinition()?.Report;
		}

		[ShadowProperty(displayName: "PropertyMimeType", description: "PropertyMIMETypeDescription")]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ExpressionInfo MIMEType
		{
			get
			{
				// A localized value for this item takes precedence over the item's own MIMEType.
				return ReportHelper.GetLocalizedValue<ExpressionInfo>(GetReport(), ReportItem.Name, "MIMEType", ReportItem.MIMEType, ExpressionInfo.FromString);
			}
			set
			{
				// The item's own value is written only when the localized store does not take the
				// value.
				if (!ReportHelper.SetLocalizedValue(GetReport(), ReportItem.Name, "MIMEType", value))
				{
					ReportItem.MIMEType = value;
				}
			}
		}

		[ShadowProperty(displayName: "PropertySource", description: "PropertySourceDescription")]
		[Category("Data")]
		[DefaultValue(ImageSource.External)]
		internal ImageSource Source
		{
			get
			{
				return ReportHelper.GetLocalizedValue<ImageSource>(GetReport(), ReportItem.Name, "Source", ReportItem.Source, stringValue => (ImageSource)Enum.Parse(typeof(ImageSource), stringValue));
			}
			set
			{
				if (!ReportHelper.SetLocalizedValue(GetReport(), ReportItem.Name, "Source", value))
				{
					ReportItem.Source = value;
				}
			}
		}

		[ShadowProperty(displayName: "PropertySizing", description: "PropertySizingDescription")]
		[Category("Layout")]
		[DefaultValue(ImageSizing.AutoSize)]
		internal ImageSizing Sizing
		{
			get { return ReportItem.Sizing; }
			set
			{
				// AutoSize becomes Fit in fpl reports. Otherwise the component is resized to the
				// image before the new sizing is stored.
				if (value == ImageSizing.AutoSize)
				{
					if (ReportHelper.IsFplReport(ReportItem))
					{
						value = ImageSizing.Fit;
					}
					else
					{
						AdjustForAutoSize();
					}
				}
				ReportItem.Sizing = value;
			}
		}

		[ShadowProperty(displayName: "PropertyImageHorizontalAlign", description: "PropertyImageHorizontalAlignDescription")]
		[Category("Appearance")]
		internal ExpressionInfo HorizontalAlignment
		{
			get { return ReportItem.HorizontalAlignment; }
			set { ReportItem.HorizontalAlignment = value; }
		}

		[ShadowProperty(displayName: "PropertyImageVerticalAlign", description: "PropertyImageVerticalAlignDescription")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ExpressionInfo VerticalAlignment
		{
			get { return ReportItem.VerticalAlignment; }
			set
			{
				ReportItem.VerticalAlignment = value;
			}
		}

		[ShadowProperty(displayName: "PropertyAccessibleDescription", description: "PropertyAccessibleDescriptionDescription")]
		internal ExpressionInfo AccessibleInfo
		{
			get { return ReportItem.AccessibleDescription; }
			set { ReportItem.AccessibleDescription = value; }
		}

		[ShadowProperty(displayName: "PropertyImageValue", description: "PropertyImageValueDescription", editable: true)]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ExpressionInfo Value
		{
			get
			{
				return ReportHelper.GetLocalizedValue<ExpressionInfo>(GetReport(), ReportItem.Name, "Value", ReportItem.Value, ExpressionInfo.FromString);
			}
			set
			{
				// When the value goes to the localized store and the item's own value is still
				// empty, the item also gets it, so it does not stay empty.
				if (!ReportHelper.SetLocalizedValue(GetReport(), ReportItem.Name, "Value", value))
				{
					ReportItem.Value = value;
				}
				else
				{
					if (ReportItem.Value == ExpressionInfo.FromString(string.Empty))
					{
						ReportItem.Value = value;
					}
				}

				// An AutoSize item is resized to match the new picture.
				if (ReportItem.Sizing == ImageSizing.AutoSize)
				{
					AdjustForAutoSize();
				}
			}
		}

		[ShadowProperty(displayName: "PropertyImageApplyExifOrientation", description: "PropertyImageApplyExifOrientationDescription")]
		[Category("Appearance")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(ApplyExifOrientation.Auto)]
		internal ApplyExifOrientation ApplyExifOrientation
		{
			get => ReportItem.ApplyExifOrientation;
			set
			{
				// The cached picture was loaded with the old orientation setting. Clearing both
				// the picture and its key makes the Image getter reload even for External sources,
				// whose cache check would otherwise match.
				_image?.Dispose();
				_image = null;
				_imageCachedFor = default;
				ReportItem.ApplyExifOrientation = value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Repeated calls do nothing; base disposal runs once, in a finally block.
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

		#region IFieldSelectorDesigner

		bool IFieldSelectorDesigner.ShowFieldSelector
		{
			get { return _showFieldSelector; }
			set
			{
				// Unchanged values cause no repaint; a change invalidates the item's area in the
				// adorner window so the glyph redraws the icon.
				if (_showFieldSelector == value) return;
				_showFieldSelector = value;
				BehaviorService.Invalidate(BehaviorService.ControlRectInAdornerWindow(this));
			}
		}

		bool IFieldSelectorDesigner.FieldSelectorEnabled
		{
			get
			{
				// The selector is offered only for items with report data, placed in the body, not
				// protected, and with data-field display turned on.
				if (HasReportData && ParentSectionIsBody)
				{
					if (!ReportHelper.IsItemProtected(this))
						return ReportHelper.GetDesignerDataFieldVisible(ControlGlyph, GetReportDefinition());
				}
				return false;
			}
		}

		private DataSourceSchemaCache _dataSourceSchemaCacheService;
		DataSourceSchemaCache IFieldSelectorDesigner.DataSourceSchemaCacheService
		{
			get
			{
				// The service is looked up on first use and cached; a missing service gives null
				// and is looked up again on the next read.
				if (_dataSourceSchemaCacheService == null)
				{
					_dataSourceSchemaCacheService = GetService(typeof(DataSourceSchemaCache)) as DataSourceSchemaCache;
				}
				return _dataSourceSchemaCacheService;
			}
		}

		private IDataObjectNavigatorFactory _dataObjectService;
		IDataObjectNavigatorFactory IFieldSelectorDesigner.DataObjectService
		{
			get
			{
				if (_dataObjectService == null)
				{
					_dataObjectService = GetService(typeof(IDataObjectNavigatorFactory)) as IDataObjectNavigatorFactory;
				}
				return _dataObjectService;
			}
		}

		PageReport IFieldSelectorDesigner.GetReportDefinition()
		{
			return GetReportDefinition();
		}

		/// <summary>
		/// Accepts byte arrays, strings and fields typed as object; for example, an Int32 field
		/// returns false.
		/// </summary>
		bool IFieldSelectorDesigner.IsFieldTypeAllowed(ISchemaField field)
		{
			var dataType = field.DataType;
			if (dataType.IsArray)
			{
				var type = dataType.GetElementType();
				if (type != null && Type.GetTypeCode(type) == TypeCode.Byte)
				{
					return true;
				}
			}
			var typeCode = Type.GetTypeCode(dataType);
			if (typeCode == TypeCode.Object || typeCode == TypeCode.String)
			{
				return true;
			}
			return false;
		}

		void IFieldSelectorDesigner.OnFieldSelectorSetValue(ISchemaField field, ExpressionInfo value)
		{
			// A null or array field becomes a Database source, and any other field becomes
			// Embedded. The MIME type is fixed, and Value is set last, after the source and MIME
			// type it is read with.
			var sourceType = field == null || field.DataType.IsArray ? ImageSource.Database : ImageSource.Embedded;
			SetShadowProperty("Source", sourceType);
			SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
			SetShadowProperty("Value", value);
		}

		#endregion IFieldSelectorDesigner

		#region IDesignerActionsProvider

		// Nested Classes
		/// <summary>
		///     Represents the list of actions supported by the designer.
		/// </summary>
		private sealed class ImageActionList : DesignerActionList
		{
			// Fields
			private readonly Image image;
			private readonly ImageDesigner designer;

			public ImageActionList(ImageDesigner designer)
				: base(designer.Component)
			{
				// The constructor throws when the designer's report item is not an image.
				this.designer = designer;
				this.image = designer.ReportItem;
				if (this.image == null)
				{
					throw new ArgumentException("designer");
				}
			}

			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var collection = new DesignerActionItemCollection();
				collection.Add(new DesignerActionHeaderItem("Appearance"));
				collection.Add(new DesignerActionHeaderItem("Data"));
				// Lists every shadow property that applies to an image. Properties declared on
				// ImageDesigner are edited through the designer, and the rest through the report
				// item.
				foreach (PropertyDescriptor p in designer.ShadowProperties.PropertyDescriptors)
				{
					if (IsDesignerProperty(p, typeof(Image)))
					{
						collection.Add(new ShadowPropertyActionItem(p, p.ComponentType == typeof(ImageDesigner) ? (IComponent)designer : designer.ReportItem));
					}
				}
				foreach (DesignerActionItem item in designer.GetGeneralActionList(this))
				{
					collection.Add(item);
				}
				InferCommandItems(this, collection);
				return collection;
			}

			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnReportProperties(ICollection paramsIn, out ICollection paramsOut)
			{
				CommandID cmdId = PeekExecutionContext() as CommandID;
				paramsOut = null;
				if (cmdId == null)
					return CommandStatus.UnsupportedCommand;

				// Either command ID opens the panel on its home page.
				if (cmdId.ID == 397 || cmdId.ID == 28)
				{
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
					if (this.Component != null && this.Component.Site != null)
					{
						var uiService = this.Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						if (uiService != null)
						{
							uiService.ShowUI(this.Component);
						}
					}
				}
				return CommandStatus.NoError;
			}

			[UICommand("2D90350B-D0EE-4198-ABAD-5F731569A074", 61472)]
			private CommandStatus OnEditAction(ICollection paramsIn, out ICollection paramsOut)
			{
				CommandID cmdId = PeekExecutionContext() as CommandID;
				paramsOut = null;

				if (cmdId == null)
				{
					return CommandStatus.UnsupportedCommand;
				}
				if (cmdId.ID == 61472)
				{
					// The action page is selected only while the UI is shown and set back to
					// HomePage afterwards, so later openings start on the home page.
					designer.SmartPanelTarget = SmartPanelPage.ActionPage;
					if (this.Component != null && this.Component.Site != null)
					{
						var uiService = this.Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						if (uiService != null)
						{
							uiService.ShowUI(this.Component);
						}
						//restore state to original
						designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}
				return CommandStatus.NoError;
			}
		}
		#endregion

	}
}
