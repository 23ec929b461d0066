 /*
  * Provides the design-time behaviour of a report image item: shadow properties that read and
  * write the item's source, value, MIME type, sizing and alignment, a preview painted by a nested
  * glyph, a smart-panel action list and a data-field selector. Source, Value and MIMEType go
  * through the report's localized-value store first and fall back to the item itself. Painting
  * asks the Image property for a preview; that property loads it through ImageLocator and caches
  * it by source and value until DeleteRenderingObjects releases it. Sizing and size are linked
  * both ways: choosing AutoSize resizes the item to the image, and a manual size change turns
  * AutoSize into Fit. The action-list commands set SmartPanelTarget before opening the
  * designer-action UI, and CreateWizard reads it to pick the home or action page.
  */
 using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Linq.Expressions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;
using Image = GrapeCity.ActiveReports.PageReportModel.Image;
using ComponentChangedEventArgs = System.ComponentModel.Design.ComponentChangedEventArgs;
using CommandID = System.ComponentModel.Design.CommandID;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using ArDesigner = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
	/// <summary>
	/// Designer for the Active Reports's native Image control.
	/// </summary>
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed class ImageDesigner : ReportItemDesigner, IFieldSelectorDesigner, IWizardProvider
	{
		#region field
		/// <summary>
		/// Created lazily by ControlGlyph and then reused for the designer's lifetime.
		/// </summary>
		private ImageBodyGlyph _controlGlyph;
		/// <summary>
		/// Cached preview, valid only for the source/value pair held in _imageCachedFor; disposed
		/// and cleared by DeleteRenderingObjects.
		/// </summary>
		private DesignImage _image;
		/// <summary>
		/// Key of the cached preview; the Image getter compares it with the current source and
		/// localized value to decide whether to reload.
		/// </summary>
		private KeyValuePair<ImageSource, ExpressionInfo> _imageCachedFor;
		private SmartPanelPage _smartPanelTarget;
		private bool _isDisposed;
		private bool _showFieldSelector;
		private ISchemaStore _dataSourceSchemaCacheService;
		private IDataObjectNavigatorFactory _dataObjectService;
		#endregion
		#region general override

		/// <summary>
		/// Styles this item exposes for conversion: border colour, style and width, padding and
		/// style name only.
		/// </summary>
		private static readonly Styles[] StylesArray = new Styles[] { Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth, Styles.Padding, Styles.StyleName };

		/// <summary>
		/// Creates an instance of the ImageDesigner class.
		/// </summary>
		public ImageDesigner()
		{
			// Registers the extra shadow properties (the Action property) before the designer is
			// initialized.
			AddShadowProxies();
		}

		private enum SmartPanelPage
		{
			HomePage,
			ActionPage,
		}
		
		private SmartPanelPage SmartPanelTarget
		{
			get { return _smartPanelTarget; }
			set { _smartPanelTarget = value; }
		}

		/// <summary>
		/// Returns the action-page wizard only when SmartPanelTarget is ActionPage; every other
		/// value gives the home-page wizard.
		/// </summary>
		public ArDesigner.IWizardNavigator CreateWizard()
		{
			if (SmartPanelTarget != SmartPanelPage.ActionPage)
			{
				return ImageWizard.CreateHomePageWizard(this);
			}
			return ImageWizard.CreateActionPageWizard(this);
		}
		
		public override void Initialize(IComponent a)
		{
			base.Initialize(a);

			// Requires the component to be sited; the site name becomes the accessible name.
			AccessibleName = a.Site.Name;

			ActionLists.Add(new ImageActionList(this));
		}

		public override void InitializeComponentDefaults()
		{
			// change the default sizing for a fpl report.
			if(DesignerHelpers.IsFplReport(ReportItem))
				ReportItem.Sizing = ImageSizing.Fit;
		}

		#endregion
		#region Properties

		/// <summary>
		/// The parent component of the designer.
		/// </summary>
		public Image Component
		{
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
				// With no locator there is nothing to load, so the cache is dropped and null
				// returned.
				if (ImageLocator == null)
				{
					_image = null;
					return _image;
				}

				// We cache the image for the current source and value.
				ImageSource source = Source;
				// The value is read from the localized store under the item name, falling back to
				// the item's own Value, so the preview matches the active localization.
				string value = DesignerHelpers.GetLocalizedValue<string>(GetReport(), ReportItem.Name, "Value", (string)ReportItem.Value, x => x);
				// Cache hit only when an image exists and both source and value equal the stored
				// key; the MIME type is not part of the key.
				if (_image != null && _imageCachedFor.Key == source && _imageCachedFor.Value == (ExpressionInfo)value)
				{
					return _image;
				}

				// The key is recorded before loading, so the next call with the same source and
				// value reuses whatever GetImage returns here.
				_imageCachedFor = new KeyValuePair<ImageSource, ExpressionInfo>(source, (ExpressionInfo)value);
				string mimeType = DesignerHelpers.GetLocalizedValue<string>(GetReport(), ReportItem.Name, "MIMEType", (string)ReportItem.MIMEType, x => x);
				return _image = ImageLocator.GetImage(source, mimeType, Evaluator.Evaluate((ExpressionInfo)value));
			}
		}

		
		public void AdjustForAutoSize()
		{
			if (Image == null)
			{
				return;	
			}

			// add padding, just as the picture does it
			IPadding padding = StyleDesigner.ComputedStyle.Padding;
			// Each padding edge is evaluated to a length, converted to twips, truncated to int and
			// passed through the conversion service's Scale, the same path used for the image size
			// below.
			var paddingTop = ConversionService.Scale( (int)Evaluator.EvaluateAsLength(padding.Top).ToTwips());
			var paddingBottom = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Bottom).ToTwips());
			var paddingLeft = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Left).ToTwips());
			var paddingRight = ConversionService.Scale((int)Evaluator.EvaluateAsLength(padding.Right).ToTwips());

			var paddingHorz = paddingLeft + paddingRight;
			var paddingVert = paddingTop + paddingBottom;

			// Target size is image size plus padding on both axes, e.g. a scaled width of 100 with
			// scaled left and right padding of 5 each gives 110.
			Size size = new Size(
						ConversionService.Scale((int)Image.Size.Width) + paddingHorz,
						ConversionService.Scale((int)Image.Size.Height) + paddingVert);

			// A zero or negative result, such as from an image with no size, falls back to the
			// preferred default size for the image's type instead of collapsing the item.
			if (size.Width <= 0 || size.Height <= 0)
			{
				// do a default size
				SetShadowProperty("ComponentSize", GetPreferableComponentSize(Image.GetType()));
			}
			else
			{
				// Both dimensions are wrapped as lengths in the unit the current width was entered
				// in, so the stored size keeps the user's unit.
				SetShadowProperty("ComponentSize", new DesignSize(Length.FromTwips(size.Width, ComponentWidth.OriginalUnit), Length.FromTwips(size.Height, ComponentWidth.OriginalUnit)));
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="reportItem"></param>
		public override void CopyReportItemProperties(ReportItem reportItem)
		{
			// Copying happens only when both this designer's item and the source item are images;
			// otherwise nothing changes.
			var image = reportItem as Image;
			if (ReportItem == null || image == null)
				return;
			ReportItem.Sizing = image.Sizing;
			ReportItem.Value = image.Value;
			ReportItem.Source = image.Source;
			ReportItem.MIMEType = image.MIMEType;
		}

		/// <summary>
		/// The control's behavior glyph.
		/// </summary>
		public override Glyph ControlGlyph
		{
			get { return _controlGlyph ?? (_controlGlyph = new ImageBodyGlyph(BehaviorService, this)); }
		}

		// Any time the component size is changed, an auto-sized image switches to fit.
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Changes to other components go straight to the base handler.
			if (e == null || e.Component != ReportItem)
			{
				base.OnComponentChanged(sender, e);
				return;
			}

			if (e.Member != null)
			{
				// any change of size switches an auto-sized image to fit.
				if (string.Compare(e.Member.Name, "ComponentSize", true, System.Globalization.CultureInfo.InvariantCulture) == 0
					&& ReportItem.Sizing == ImageSizing.AutoSize)
				{
					// A manual resize cannot keep AutoSize, so the mode becomes Fit and the image
					// stretches to the new bounds.
					ReportItem.Sizing = ImageSizing.Fit;
				}
			}
			base.OnComponentChanged(sender, e);
		}

		protected override bool IsApplicable(string name)
		{
			// Hides DataElementName and DataElementOutput for this item; every other name is
			// decided by the base class.
			return name != "DataElementName" && name != "DataElementOutput" ? base.IsApplicable(name) : false;
		}

		protected internal override void DeleteRenderingObjects()
		{
			base.DeleteRenderingObjects();
			// Disposing and nulling the cache forces the next Image read to reload through
			// ImageLocator.
			if (_image != null)
			{
				_image.Dispose();
				_image = null;
			}
		}

		/// <summary>
		/// It is called when the control is renamed to alert the designer so that relevant
		/// properties can be updated.
		/// </summary>
		/// <param name="newName"></param>
		/// <param name="oldName"></param>
		protected internal override void OnRename(string oldName, string newName)
		{
			//just move any localised data to the new name
			DesignerHelpers.MoveLocalizedValues(GetReport(), oldName, newName, new string[] { "Value", "Source", "MIMEType" });
		}

		#endregion
		#region ShadowProperty overrides

		/// <summary>
		/// Identifies the style(s) to convert for the ImageControl.
		/// </summary>
		public override Styles[] StyleProperties
		{
			get
			{
				return StylesArray;
			}
		}
		#endregion


		#region shadow property definitions

		private void AddShadowProxies()
		{
			// A throwaway Image is used only as the template for the Action property descriptor.
			var component = new Image();

			AddProperty(component, x => x.Action, new DescriptionAttribute(CommonResources.PropertyActionDescription), new DisplayNameAttribute(CommonResources.PropertyAction));

		}

		internal Report GetReport()
		{
			PageReport definition;
			// Returns null when the item is not sited or no report definition is found; the
			// localized-value helpers receive that null in the getters below.
			if (ReportItem.Site == null || (definition = GetReportDefinition()) == null)
			{
				return null;
			}
			return definition.Report;
		}

		/// <summary>
		/// Paints the item on the design surface: white background, preview image or a text
		/// placeholder, the field-selector button, then borders.
		/// </summary>
		private sealed class ImageBodyGlyph : FieldSelectorGlyph, IImageGlyph
		{
			private static readonly Color ImageExpressionColor = Color.Black;
			private readonly ImageDesigner _designer;

			private const string ImageExpressionFontFamily = "Arial";
			private const float ImageExpressionFontSize = 10f;
			public ImageBodyGlyph(BehaviorService a, ImageDesigner designer) : base(a, designer)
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

			/// <summary>
			/// The optional colour matrix fades the whole item; its Matrix33 (alpha scale) also
			/// drives the background, text and border opacity.
			/// </summary>
			public void Paint(PaintEventArgs pe, ColorMatrix cm)
			{
				if (PaintSelectionOnly(pe))
				{
					RenderSelectionAndBorders(pe, cm);
					return;
				}

				// Alpha scale to byte opacity, clamped to 0–255; e.g. Matrix33 = 0.5 gives
				// Math.Round(127.5) = 128, and no matrix gives 255.
				int opacity = (int)Math.Round(255*(cm != null ? cm.Matrix33 : 1f));
				opacity = Math.Min(255, Math.Max(0, opacity));

				// Always paint the background
				using( var brush = new SolidBrush( Color.FromArgb( opacity, Color.White ) ))
					pe.Graphics.FillRectangle( brush, pe.ClipRectangle );

				// Saved because ClipRectanglePadding narrows the clip; restoring it before
				// RenderBorders lets borders draw outside the padded area.
				GraphicsState oldState = pe.Graphics.Save();
				try
				{
					ImageAttributes attributes = null;
					if (cm != null)
					{
						attributes = new ImageAttributes();
						attributes.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
					}
					ExpressionInfo value = Designer.Value;
					// An empty value skips both the preview and the placeholder text, leaving only
					// the background and the field selector.
					if (!DesignerHelpers.IsEmptyExpression(value))
					{
						Rectangle clipRect = ClipRectanglePadding(pe.Graphics, pe.ClipRectangle);
						DesignImage image = Designer.Image;
						if(image != null && image != DesignImage.Empty)
						{
							// The clip rectangle is reverse-scaled and the graphics then scaled by
							// the same factor, so the image is laid out in unscaled coordinates
							// yet appears at the current zoom.
							Rectangle display = Designer.ConversionService.ReverseScale(clipRect);

							float scale = Designer.ConversionService.ScalingFactor;
							GraphicsState state = pe.Graphics.Save();
							try
							{
								pe.Graphics.ScaleTransform(scale, scale);
								DrawSizedImage(image, Designer.Sizing, pe.Graphics, _designer.MetricsProvider, display,
											   Designer.HorizontalAlignment, Designer.VerticalAlignment, attributes);
							}
							finally
							{
								pe.Graphics.Restore(state);
							}
						}
						else
						{
							// No usable image: shows "source : value", with the value text
							// shortened, in the padded area at the computed opacity.
							string s = string.Format("{0} : {1}", Designer.Source, DesignerHelpers.ShortenDisplayText((string) value));
							using (Font font = new Font(ImageExpressionFontFamily, _designer.ConversionService.ScaleFontSize(ImageExpressionFontSize)))
								using (Brush brush = new SolidBrush(Color.FromArgb(opacity, ImageExpressionColor)))
									pe.Graphics.DrawString(s, font, brush, clipRect);
						}
					}

					// The button is drawn with the same image attributes, so it fades along with
					// the item.
					if (((IFieldSelectorDesigner)Designer).ShowFieldSelector)
						pe.Graphics.DrawImage(FieldSelectorBitmap, FieldSelectorBounds, 0, 0, FieldSelectorBitmap.Width, FieldSelectorBitmap.Height,
										   GraphicsUnit.Pixel, attributes);

				}
				finally
				{
					pe.Graphics.Restore(oldState);
				}

				// Borders are drawn after the clip is restored, using the same opacity factor.
				DesignerHelpers.RenderBorders(pe.Graphics, Designer, cm != null ? cm.Matrix33 : 1f);
			}

			private static void DrawSizedImage(DesignImage image, ImageSizing sizing, Graphics graphics, ITextMetricsProvider p, Rectangle rect, ExpressionInfo hAlign, ExpressionInfo vAlign, ImageAttributes attributes)
			{
                // Converts the pixel rectangle to twips with 1440 per inch, e.g. 100 px wide at 96
                // DPI gives 1500.
                RectangleF dest = new RectangleF((float)rect.Left * 1440 / graphics.DpiX, (float)rect.Top * 1440 / graphics.DpiY, (float)rect.Width * 1440 / graphics.DpiX, (float)rect.Height * 1440 / graphics.DpiY);
                float left = 0;
				float top = 0;
				float width;
				float height;
				float imgWidth;
				float imgHeight;
				RectangleF srcRectangle;

				if (sizing == ImageSizing.Fit)
				{
					// Draw will fill all widths and heights, we just want to fit our control
					image.Draw(graphics, p, dest, new RectangleF(0, 0, image.Size.Width, image.Size.Height), attributes);
				}
				else if (sizing == ImageSizing.FitProportional)
				{
					// With a zero or negative image dimension the ratio cannot be computed, so it
					// draws the same way as Fit.
					if (image.Size.Width <= 0 || image.Size.Height <= 0)
					{
						image.Draw(graphics, p, dest, new RectangleF(0, 0, image.Size.Width, image.Size.Height), attributes);
					}
					else
					{
						// Set the size of the picture destination according to the scaling mode.
						float ratio = Math.Min(dest.Width / image.Size.Width, dest.Height / image.Size.Height);

						// The smaller ratio makes the image fit on both axes, e.g. dest 1500×750
						// and image 3000×1000 give min(0.5, 0.75) = 0.5 and a 1500×500 result.
						SizeF resizedDims = image.Size.Scale(ratio);

						// now to adjust for alignment, we move around to adjust....
						left = dest.Left;
						// Start at the destination's top-left; alignment only shifts within the
						// leftover space, e.g. "middle" in the example above adds |500 − 750| / 2
						// = 125 to top.
						top = dest.Top;
						// We don't support alignment adjustment via an expression
						if (hAlign.IsConstant)
						{
							// Values are lowercased, so "Center" and "center" both match;
							// unrecognised values and non-constant expressions leave the left
							// edge.
							switch (hAlign.ToString().ToLower())
							{
								case "center":
									left += Math.Abs(resizedDims.Width - dest.Width) / 2;
									break;
								case "right":
									left += Math.Abs(resizedDims.Width - dest.Width);
									break;
							}
						}

						if (vAlign.IsConstant)
						{
							switch (vAlign.ToString().ToLower())
							{
								case "middle":
									top += Math.Abs(resizedDims.Height - dest.Height) / 2;
									break;
								case "bottom":
									top += Math.Abs(resizedDims.Height - dest.Height);
									break;
							}
						}


						image.Draw(graphics, p, new RectangleF(left, top, resizedDims.Width, resizedDims.Height), new RectangleF(0, 0, image.Size.Width, image.Size.Height), attributes);
					}
				}
				else
				{
					// Remaining modes copy a destination-sized window out of the image instead of
					// scaling it; left and top here are offsets into the image.
					left = 0;
					top = 0;
					width = dest.Width;
					height = dest.Height;
					imgWidth = image.Size.Width;
					imgHeight = image.Size.Height;

					// AutoSize always takes the window from the image's top-left; other modes
					// align the window within the image.
					if (sizing != ImageSizing.AutoSize)
					{
						// add justified alignments
						if (hAlign.IsConstant)
						{
							switch (hAlign.ToString().ToLower())
							{
								case "center":
									// Centers the window, e.g. image width 2000 and destination
									// width 1500 give left = 250; a smaller image makes the offset
									// negative.
									left = (imgWidth - width)/2;
									break;
								case "right":
									left = imgWidth - width;
									break;
								default:
									left = 0;
									break;
							}
						}
						if (vAlign.IsConstant)
						{
							switch (vAlign.ToString().ToLower())
							{
								case "middle":
									top = (imgHeight - height)/2;
									break;
								case "bottom":
									top = imgHeight - height;
									break;
								default:
									top = 0;
									break;
							}
						}
					}
					
					srcRectangle = new RectangleF(left, top, width, height);
					image.Draw(graphics, p, dest, srcRectangle, attributes);
				}
			}

			/// <summary>
			/// Shrinks the rectangle by the evaluated padding, clips the graphics to it and returns
			/// it for drawing.
			/// </summary>
			private Rectangle ClipRectanglePadding(Graphics graphics, Rectangle rect)
			{
				int left = rect.X;
				int top = rect.Y;
				int width = rect.Width;
				int height = rect.Height;
				// if there's any padding, adjust our ultimate render size to support it. The picture doesn't
				// provide it's own padding so we'll do it here.
				IPadding padding = Designer.StyleDesigner.ComputedStyle.Padding;
				int paddingTop = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Top));
				int paddingBottom = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Bottom));
				int paddingLeft = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Left));
				int paddingRight = _designer.ConversionService.ToDisplayWidth(Designer.Evaluator.EvaluateAsLength(padding.Right));
				// If vertical padding exceeds the item height the vertical inset is skipped,
				// keeping the full height; the horizontal check below does the same against the
				// width.
				bool overLapToBottom = (paddingTop + paddingBottom > Designer.Height);

				if (paddingLeft + paddingRight <= Designer.Width)
				{
					left = rect.Left + paddingLeft;
					width = rect.Width - (paddingLeft + paddingRight);
				}

				if (!overLapToBottom)
				{
					top = rect.Top + paddingTop;
					height = rect.Height - (paddingTop + paddingBottom);
				}

				Rectangle clipRect = new Rectangle(left, top, width, height);
				// Intersects with the existing clip, so drawing stays inside both the repaint area
				// and the padded area.
				graphics.SetClip(clipRect, CombineMode.Intersect);
				return clipRect;
			}
		}

		/// <summary>
		/// Represents the action list for the image control.
		/// </summary>
		private sealed class ImageActionList : DesignerActionList
		{
			private readonly Image image;
			private readonly ImageDesigner designer;

			/// <summary>
			/// Constructor.
			/// </summary>
			/// 
			/// <param name="designer"></param>
			public ImageActionList(ImageDesigner designer)
				: base(designer.Component)
			{
				// The base constructor receives designer.Component before this check runs, so a
				// designer whose item is not an Image ends in an ArgumentException.
				this.designer = designer;
				image = designer.ReportItem;
				if (image == null)
				{
					throw new ArgumentException("designer");
				}
			}

			/// <summary>
			/// Gets the items in the action list.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection collection = new DesignerActionItemCollection();
				// Category headers come first so the property items below can be grouped under
				// them.
				collection.Add(new ActionCategoryItem("Appearance"));
				collection.Add(new ActionCategoryItem("Data"));
				// handle shadow properties specially
				foreach (PropertyDescriptor descriptor in designer.ShadowProperties.PropertyDescriptors)
				{
					if (ReportComponentDesigner.IsDesignerProperty(descriptor, typeof(Image)))
					{
						// Properties declared on the designer (shadow properties) are bound to the
						// designer; all others are bound to the report item.
						collection.Add(new PropertyActionItem(descriptor, descriptor.ComponentType == designer.GetType() ? (IComponent)designer : designer.ReportItem));
					}
				}
				// other actions
				foreach (var item in designer.GetGeneralActionList(this))
				{
					collection.Add(item);
				}
				// Adds items derived from the UICommand-marked handlers below.
				InferCommandItems(this, collection);
				return collection;
			}

			#region Command handlers

			/// <summary>
			/// This is the command handler for the report properties
			/// </summary>
			/// 
			/// <param name="selectedObjects"></param>
			/// <param name="commandParams"></param>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 0x18D, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnReportProperties(ICollection selectedObjects, out ICollection commandParams)
			{
				CommandID id = PeekExecutionContext() as CommandID;
				commandParams = null;
				if (id == null)
				{
					// Without a CommandID execution context the command is reported as
					// unsupported.
					return CommandStatus.UnsupportedCommand;
				}
				// Only the two listed IDs open the UI; other IDs return NoError without acting.
				if (id.ID == 0x18D || id.ID == 0x1c)
				{
					//use the Wizard UI to access the item properties.
					designer.SmartPanelTarget = SmartPanelPage.HomePage;
					if (Component != null && Component.Site != null)
					{
						DesignerActionUIService designerActionUISvc = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						if (designerActionUISvc != null)
						{
							designerActionUISvc.ShowUI(Component);
						}
					}
				}
				return CommandStatus.NoError;
			}

			[UICommand("25E51843-4FFF-4D70-817C-ADE01A6864A0", 0xF020)]
			private CommandStatus OnEditAction(ICollection selectedObjects, out ICollection commandParams)
			{
				CommandID id = PeekExecutionContext() as CommandID;
				commandParams = null;
				if (id == null)
				{
					return CommandStatus.UnsupportedCommand;
				}
				if (id.ID == 0xF020)
				{
					// The action page is selected only while ShowUI runs; it is reset afterwards
					// so later openings default to the home page. The reset happens only when the
					// component is sited.
					designer.SmartPanelTarget = SmartPanelPage.ActionPage;
					if (Component != null && Component.Site != null)
					{
						DesignerActionUIService designerActionUISvc = Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						if (designerActionUISvc != null)
						{
							designerActionUISvc.ShowUI(Component);
						}
						// set back to homepage, or the wizards will always show the navigation page
						designer.SmartPanelTarget = SmartPanelPage.HomePage;
					}
				}
				return CommandStatus.NoError;
			}

			#endregion
		}

		#endregion
		

		#region shadow properties 
		/// <summary>
		///    Gets or sets the MIME type of the image.
		/// </summary>
		[ShadowPropertyAttribute("PropertyMimeType", "PropertyMIMETypeDescription")]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ExpressionInfo MIMEType
		{
			get { return DesignerHelpers.GetLocalizedValue(GetReport(), ReportItem.Name, "MIMEType", ReportItem.MIMEType, ExpressionInfo.FromString); }
			set
			{
				// SetLocalizedValue returns false when the localized store does not take the
				// value; the item's own MIMEType is written only then.
				if (!DesignerHelpers.SetLocalizedValue(GetReport(), ReportItem.Name, "MIMEType", value))
					ReportItem.MIMEType = value;
			}
		}

		/// <summary>
		///    Gets or sets the source type of the image.
		/// </summary>
		[ShadowPropertyAttribute("PropertySource", "PropertySourceDescription")]
		[Category("Data")]
		[DefaultValue(ImageSource.External)]
		internal ImageSource Source
		{
			get
			{
				// Localized source values are stored as text and parsed back into the enum.
				return DesignerHelpers.GetLocalizedValue(GetReport(), ReportItem.Name, "Source",
														   ReportItem.Source, v => (ImageSource)Enum.Parse(typeof(ImageSource),v));
			}
			set
			{
				if (!DesignerHelpers.SetLocalizedValue(GetReport(), ReportItem.Name, "Source", value))
					ReportItem.Source = value;
			}
		}

		/// <summary>
		///    Gets or sets the sizing mode of the image.
		/// </summary>
		[ShadowPropertyAttribute("PropertySizing", "PropertySizingDescription")]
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
				// if we're autosizing, we need to change the value for a fpl report
				if (value == ImageSizing.AutoSize)
				{
					if (DesignerHelpers.IsFplReport(ReportItem))
						value = ImageSizing.Fit;
					else
						AdjustForAutoSize();
				}
				ReportItem.Sizing = value;
			}
		}


		/// <summary>
		///    Gets or sets the horizontal alignment of the image.
		/// </summary>
		[ShadowPropertyAttribute("PropertyImageHorizontalAlign", "PropertyImageHorizontalAlignDescription")]
		[Category("Appearance")]
		internal ExpressionInfo HorizontalAlignment
		{
			get
			{
				return ReportItem.HorizontalAlignment;
			}
			set
			{
				ReportItem.HorizontalAlignment = value;
			}
		}

		/// <summary>
		///    Gets or sets the vertical alignment of the image.
		/// </summary>
		[ShadowPropertyAttribute("PropertyImageVerticalAlign", "PropertyImageVerticalAlignDescription")]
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

		/// <summary>
		///    Gets or sets the accessible description of the image.
		/// </summary>
		[ShadowPropertyAttribute("PropertyAccessibleDescription", "PropertyAccessibleDescriptionDescription")]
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

		/// <summary>
		///    Gets or sets the value of the image.
		/// </summary>
		[ShadowPropertyAttribute("PropertyImageValue", "PropertyImageValueDescription", true)]
		[Category("Data")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal ExpressionInfo Value
		{
			get { return DesignerHelpers.GetLocalizedValue(GetReport(), ReportItem.Name, "Value", ReportItem.Value, ExpressionInfo.FromString); }
			set
			{
				// When the localized store takes the value but the item's own Value is empty, the
				// item gets it as well so its base value is not left empty.
				if (!DesignerHelpers.SetLocalizedValue(GetReport(), ReportItem.Name, "Value", value))
					ReportItem.Value = value;
				else if (ReportItem.Value == ExpressionInfo.FromString(String.Empty))
					ReportItem.Value = value;

                // An auto-sized item is resized whenever its value changes, since the new image
                // may have different dimensions.
                if (ReportItem.Sizing == ImageSizing.AutoSize)
                    AdjustForAutoSize();
			}
		}

		#endregion

		#region IFieldSelector

		/// <summary>
		/// Gets or sets a value indicating the Field Selector button's shown state.
		/// </summary>
		bool IFieldSelectorDesigner.ShowFieldSelector
		{
			get { return _showFieldSelector; }
			set
			{
				// Repaints the item's area only on a real change, so the glyph shows or hides the
				// button.
				if (_showFieldSelector == value) return;
				_showFieldSelector = value;
				BehaviorService.Invalidate(BehaviorService.ControlRectInAdornerWindow(this));
			}
		}

		bool IFieldSelectorDesigner.FieldSelectorEnabled
		{
			get
			{
				// The selector is offered only when report data exists, the item sits in the body
				// section, it is not protected and data-field display is turned on for the glyph.
				return HasReportData && ParentSectionIsBody && !DesignerHelpers.IsItemProtected(this) && DesignerHelpers.GetDesignerDataFieldVisible(ControlGlyph, GetReportDefinition());
			}
		}

		ISchemaStore IFieldSelectorDesigner.DataSourceSchemaCacheService
		{
			get
			{
				if (_dataSourceSchemaCacheService == null)
				{
					// Looked up on first use and cached; if the service is missing, null is kept
					// and the lookup is repeated on the next read.
					_dataSourceSchemaCacheService = GetService(typeof(ISchemaStore)) as ISchemaStore;
				}
				return _dataSourceSchemaCacheService;
			}
		}

		IDataObjectNavigatorFactory IFieldSelectorDesigner.DataObjectService
		{
			get
			{
				if (_dataObjectService == null)
				{
					// Same lazy lookup and caching as the schema store above.
					_dataObjectService = GetService(typeof(IDataObjectNavigatorFactory)) as IDataObjectNavigatorFactory;
				}
				return _dataObjectService;
			}
		}

		PageReport IFieldSelectorDesigner.GetReportDefinition()
		{
			return GetReportDefinition();
		}

		bool IFieldSelectorDesigner.IsFieldTypeAllowed(ISchemaField field)
		{
			// array in fact can be byte array
			var type = field.DataType;
			// Byte arrays are accepted as raw image data.
			if (type.IsArray)
			{
				var elementType = type.GetElementType();
				if (elementType != null)
				{
					if (Type.GetTypeCode(elementType) == TypeCode.Byte)
						return true;
				}
			}
			// Other fields pass only with TypeCode Object or String; other arrays also report
			// Object and pass, while e.g. Int32 or DateTime fields are rejected.
			var tc = Type.GetTypeCode(type);
			return tc == TypeCode.Object || tc == TypeCode.String;
		}

		void IFieldSelectorDesigner.OnFieldSelectorSetValue(ISchemaField f, ExpressionInfo ex)
		{
			// A null field or an array field means image data from the database; any other field
			// is treated as an external reference.
			ImageSource source = f == null || f.DataType.IsArray
				? ImageSource.Database : ImageSource.External;

			// Written through the shadow properties so the localized-value handling and the
			// AutoSize resize in the Value setter also apply; the MIME type is always set to
			// image/bmp.
			SetShadowProperty("Source", source);
			SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
			SetShadowProperty("Value", ex);
		}

		#endregion ~IFieldSelectorDesigner

		/// <summary>
		///	 Disposes the resources (other than memory) used by
		///	 the designer.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// A repeated Dispose returns at once, so the base cleanup runs only once.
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
	}
}
