/*
 * Provides the report designer's design-time surface for a barcode, which is stored as a
 * CustomReportItem. Initialize wraps that item in a BarcodeComponent and adds a smart-tag action
 * list. Every barcode setting is exposed as a shadow property that reads from and writes to that
 * component, and several option setters adjust values for GS1 symbologies before validating and
 * storing them. BarcodeBodyGlyph paints a preview metafile cached in _barcodeImage; the
 * BarcodeImage getter rebuilds it lazily through BarcodeDesignHelper after component changes or
 * pixel-size changes clear the cache. Initialize must run before the action list or any property
 * is used, because they all dereference _barcodeComponent.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.CustomReportItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources.Toolbox;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Rendering.Text;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionHeaderItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionHeaderItem;
using DesignerActionPropertyItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionPropertyItem;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode
{
	// Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using Image = System.Drawing.Image;
	/// <summary>
	/// Design-time designer for the barcode report item; it also implements validation, font-style
	/// tracking and the smart-panel wizard entry point.
	/// </summary>
	[ToolboxItem(false), ToolboxBitmap(typeof(ToolboxResources), "barcode.bmp"),
	 Guid("7091AB59-DDA5-4173-99C8-BAA5F3E7F7AD"), ControlName("Barcode")]
	internal sealed class BarcodeDesigner : ReportItemDesigner, IValidateable, IFontStyleDesigner, IWizardProvider
	{
		#region BarcodeDesigner internal types

		/// <summary>
		/// Body glyph that paints a white background, then the cached barcode preview, then the
		/// item's borders, and uses MoveCursorBehavior for dragging.
		/// </summary>
		internal sealed class BarcodeBodyGlyph : ControlBodyGlyph
		{
			private readonly BarcodeDesigner _designer;

			public BarcodeBodyGlyph(BehaviorService service, BarcodeDesigner designer)
			: base(service, designer, new MoveCursorBehavior(designer))
			{
				_designer = designer;
			}

			public override Guid UIContext => UIContexts.BarcodeUIContext;

			BarcodeDesigner Designer => _designer;

			public override void Paint(PaintEventArgs e)
			{
				base.Paint(e);

				// When PaintSelectionOnly is true, only what base.Paint drew is shown, and no
				// background, image or borders are painted.
				if (PaintSelectionOnly(e))
					return;

				using (var brush = GetBackgroundBrush())
				{
					e.Graphics.FillRectangle(brush, e.ClipRectangle);
					// The graphics state is saved so that the intersected clip set below does not
					// carry over to RenderBorders; Restore runs in finally, so the clip is reset
					// even if drawing the image throws.
					var state = e.Graphics.Save();
					try
					{
						// This read may rebuild the metafile; it returns null when Width or Height
						// is zero, and then only the background and borders appear.
						var img = Designer.BarcodeImage;
						if (img != null)
						{
							e.Graphics.SetClip(e.ClipRectangle, CombineMode.Intersect);
							// DrawImage with a destination rectangle scales the image to fill the
							// clip rectangle.
							e.Graphics.DrawImage(img, e.ClipRectangle);
						}
					}
					finally
					{
						e.Graphics.Restore(state);
					}

					// Borders are drawn after the restore, so they sit on top of the image and are
					// not limited by the intersected clip.
					ReportDesignHelpers.RenderBorders(e.Graphics, Designer);
				}
			}

			/// <summary>
			/// A new brush is returned on each call; Paint disposes it through its using block.
			/// </summary>
			private static Brush GetBackgroundBrush()
			{
				return new SolidBrush(Color.White);
			}
		}

		/// <summary>
		/// Smart-tag action list for the barcode; its property items target either the designer or
		/// the BarcodeComponent, depending on where each property is declared.
		/// </summary>
		private sealed class BarcodeActionList : TextFormattingDesigner
		{
			private readonly BarcodeComponent _component;
			private readonly BarcodeDesigner _designer;

			/// <summary>
			/// The designer's _barcodeComponent must already exist, so this list can only be built
			/// after Initialize has created the component.
			/// </summary>
			public BarcodeActionList(BarcodeDesigner designer)
				: base(designer.Component)
			{
				_designer = designer;
				_component = _designer._barcodeComponent;
				if (_component == null)
					throw new ArgumentException("designer");
			}

			/// <summary>
			/// Builds the list in a fixed order: the two headers, property items for shadow
			/// properties declared on BarcodeComponent, BarcodeDesigner or CustomReportItem, the
			/// designer's general actions, and finally the inferred command items.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				var list = new DesignerActionItemCollection();

				list.Add(new DesignerActionHeaderItem("Appearance"));
				list.Add(new DesignerActionHeaderItem("Data"));

				foreach (PropertyDescriptor descriptor in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (IsDesignerProperty(descriptor, typeof(BarcodeComponent)) ||
						IsDesignerProperty(descriptor, typeof(BarcodeDesigner)) ||
						IsDesignerProperty(descriptor, typeof(CustomReportItem)))
					{
						// Descriptors declared on BarcodeDesigner are bound to the designer; all
						// others, including those declared on CustomReportItem, are bound to the
						// BarcodeComponent.
						list.Add(new DesignerActionPropertyItem(descriptor, descriptor.ComponentType == typeof(BarcodeDesigner) ? (IComponent)_designer : _component));
					}
				}

				foreach (var item in _designer.GetGeneralActionList(this))
				{
					list.Add(item);
				}

				InferCommandItems(this, list);

				return list;
			}

			/// <summary>
			/// Opens the expression editor prefilled with the current Value. Only an OK result
			/// stores the edited text, through SetShadowProperty, so the change goes through the
			/// shadow-property path. The command returns NoError whether the dialog is accepted or
			/// cancelled.
			/// </summary>
			[UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 298)]
			CommandStatus OnExpressionEdit(ICollection selection, out ICollection transformedSelection)
			{
				transformedSelection = null;
				var service = _designer.Component.Site;
				var host = service.GetService<IDesignerHost>();
				var ui = service.GetService<IUIService>();
				var exprForm = new ExpressionForm(host);
				exprForm.Expression = (string)_designer.Value;
				if (ui.ShowDialog(exprForm) == DialogResult.OK)
					_designer.SetShadowProperty("Value", ExpressionInfo.FromString(exprForm.Expression));
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Opens the designer action UI for the component only when the executing command ID is
			/// 397 or 28; for any other ID it does nothing and returns NoError.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397, "UpdateGridItemsPropertiesStatus")]
			private CommandStatus OnReportProperties(ICollection selection, out ICollection transformedSelection)
			{
				var id = PeekExecutionContext() as CommandID;
				transformedSelection = null;
				if (id.ID == 397 || id.ID == 28)
				{
					// Without a component or site there is no service to ask, so the command
					// silently does nothing.
					if (Component != null && Component.Site != null)
					{
						var service = (DesignerActionUIService)Component.Site.GetService(typeof(DesignerActionUIService));
						service.ShowUI(Component);
					}
				}
				return CommandStatus.NoError;
			}

		}

		#endregion

		/// <summary>
		/// Wrapper around the CustomReportItem, created in Initialize; all shadow properties read
		/// and write through it.
		/// </summary>
		private BarcodeComponent _barcodeComponent;
		/// <summary>
		/// Created on first read of ControlGlyph and reused after that.
		/// </summary>
		private BarcodeBodyGlyph _controlGlyph;
		/// <summary>
		/// Created on first read of DesignerHelper, bound to the ReportItem at that moment.
		/// </summary>
		private BarcodeDesignHelper _designerHelper;
		/// <summary>
		/// Cached preview metafile sized in pixels as Width and Height divided by the scaling
		/// factor; null means the next read of BarcodeImage rebuilds it.
		/// </summary>
		private Image _barcodeImage;

		/// <summary>
		/// The order matters: base initialization first, then the wrapper component, then the
		/// action list, because the action list constructor reads _barcodeComponent.
		/// </summary>
		public override void Initialize(IComponent comp)
		{
			base.Initialize(comp);
			AccessibleName = comp.Site.Name;
			_barcodeComponent = new BarcodeComponent((object)comp as CustomReportItem);
			ActionLists.Add(new BarcodeActionList(this));
		}

		/// <summary>
		/// Hides the base Component and yields null when the component is not a CustomReportItem.
		/// </summary>
		public new CustomReportItem Component => base.Component as CustomReportItem;

		internal BarcodeComponent BarcodeComponent => _barcodeComponent;

		internal new CustomReportItem ReportItem => base.ReportItem as CustomReportItem;

		/// <summary>
		/// Runs once for the type: it fills the style list shared by every instance and, when a
		/// culture service is registered, records a default drop size of 4cm by 1.5cm in metric
		/// cultures or 1.5in by 0.5in otherwise.
		/// </summary>
		static BarcodeDesigner()
		{
			StylesArray = new[] { Styles.BorderColor, Styles.BorderStyle, Styles.BorderWidth, Styles.BackgroundColor, Styles.Color, Styles.Padding, Styles.Font, Styles.TextAlign, Styles.TextDecoration, Styles.Format };
			var cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (cultureService != null)
			{
				cultureService.AddPreferableComponentSize(typeof(BarcodeDesigner),
					cultureService.IsMetric
						? new DesignSize((Length)"4cm", (Length)"1.5cm")
						: new DesignSize((Length)"1.5in", (Length)"0.5in")
						);
			}
		}

		/// <summary>
		/// Returns the cached preview or builds a new one. Example: with Width 300, Height 90 and a
		/// scaling factor of 1.5, the target is 200 by 60 pixels, and a cached image of exactly
		/// that size is reused. Otherwise a new metafile is recorded and rendered through
		/// DesignerHelper. On a render error, the image is cleared to white and the error text is
		/// drawn instead.
		/// </summary>
		private Image BarcodeImage
		{
			get
			{
				float scalingFactor = ConversionService.ScalingFactor;
				// A zero dimension produces no image; the glyph then shows only background and
				// borders.
				if (Width == 0 || Height == 0)
					return null;
				int width = (int)(Width / scalingFactor);
				int height = (int)(Height / scalingFactor);
				if (_barcodeImage != null && width == _barcodeImage.Width &&
					height == _barcodeImage.Height)
					return _barcodeImage;
				
				using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
				{
					// The screen device context only serves as the metafile's reference device and
					// is released right after the metafile is constructed; drawing into it happens
					// afterwards through Graphics.FromImage.
					IntPtr hdc = g.GetHdc();
					var dest = new Rectangle(0, 0, width, height);
					_barcodeImage = new Metafile(hdc, dest, MetafileFrameUnit.Pixel);
					g.ReleaseHdc(hdc);
				}

				using (Graphics g = Graphics.FromImage(_barcodeImage))
				{
					string error;
					// The render size is the component's own Width and Height converted to twips,
					// while the metafile frame is the pixel rectangle computed above.
					DesignerHelper.Render(g, FontsFactory, MetricsProvider, new SizeF(_barcodeComponent.Width.ToTwips(), _barcodeComponent.Height.ToTwips()), out error);
					// A non-empty error replaces whatever was drawn with the error text, wrapped
					// inside the pixel rectangle.
					if (!string.IsNullOrEmpty(error))
					{
						g.Clear(Color.White);
						var rect = new RectangleF(0, 0, width, height);
						g.DrawString(error, Font, Brushes.Black, rect);
					}
				}

				return _barcodeImage;
			}
		}

		/// <summary>
		/// Changes to the report item or its style designer drop the cached preview and set
		/// _styleChanged. Changes raised for the BarcodeComponent also drop the cache and
		/// invalidate the behavior service so the glyph repaints. A null argument skips both
		/// branches, and every call is forwarded to base.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e != null && (e.Component == (object)Component || IsComponentStyleDesigner(e.Component)))
			{
				_barcodeImage = null;
				this._styleChanged = true;
			}
			else if (e != null && e.Component == (object)_barcodeComponent)
			{
				_barcodeImage = null;
				BehaviorService.Invalidate();
			}
			base.OnComponentChanged(sender, e);
		}

		protected override void OnResize(EventArgs e)
		{
			// Uses the same pixel computation as BarcodeImage, so the cache is kept when a resize
			// leaves the pixel size unchanged and is dropped when it changes.
			float scalingFactor = ConversionService.ScalingFactor;
			int width = (int)(Width / scalingFactor);
			int height = (int)(Height / scalingFactor);
			if (_barcodeImage != null)
			{
				if (width != _barcodeImage.Width || height != _barcodeImage.Height)
					_barcodeImage = null;
			}
			base.OnResize(e);
		}

		/// <summary>
		/// Built once with the ReportItem and the site's expression evaluator service, and reused
		/// for every later render.
		/// </summary>
		BarcodeDesignHelper DesignerHelper
		{
			get
			{
				if (_designerHelper == null)
				{
					var expressionService = Component.Site.GetService<IExpressionEvaluatorService>();
					_designerHelper = new BarcodeDesignHelper(ReportItem, expressionService);
				}
				return _designerHelper;
			}
		}

		/// <summary>
		/// The wizard entry point is the smart panel's home page.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			return BarcodeSmartPanelBuilder.CreateHomePageWizard(this);
		}

		/// <summary>
		/// Copies barcode data from another CustomReportItem and does nothing if either side is not
		/// one. Scalar members are overwritten, but CustomProperties are appended with AddRange, so
		/// entries already present stay.
		/// </summary>
		public override void CopyReportItemProperties(GrapeCity.ActiveReports.PageReportModel.ReportItem item)
		{
			var barcode = item as CustomReportItem;
			if (Component == null || barcode == null)
			{
				return;
			}
			Component.Type = barcode.Type;
			Component.AltReportItem = barcode.AltReportItem;
			Component.Custom = barcode.Custom;
			Component.CustomData = barcode.CustomData;
			Component.CustomProperties.AddRange(barcode.CustomProperties);
			Component.InnerXml = barcode.InnerXml;
		}

		/// <summary>
		/// The glyph is created on first access and the same instance is returned afterwards.
		/// </summary>
		public override Glyph ControlGlyph => _controlGlyph ?? (_controlGlyph = new BarcodeBodyGlyph(BehaviorService, this));

		public override Styles[] StyleProperties => StylesArray;

		#region Properties

		/// <summary>
		/// RefreshProperties.All makes the property grid re-read every property after a change,
		/// because the option setters below depend on the symbology.
		/// </summary>
		[ShadowProperty("BarcodePropertySymbology", "BarcodePropertySymbologyDescription"),
		Category("Data"), DefaultValue(BarCodeStyle.Ansi39), RefreshProperties(RefreshProperties.All)]
		internal BarCodeStyle Symbology
		{
			get
			{
				return _barcodeComponent.Symbology;
			}
			set
			{
				// The symbology is stored before the options are reassigned, so their setters see
				// the new GS1 value. Reassigning DataMatrixOptions or QRCodeOptions to themselves
				// runs their coercion; for example, switching to GS1QRCode while Model1 is set
				// stores Model2 with connection off.
				_barcodeComponent.Symbology = value;
				if (value == BarCodeStyle.GS1DataMatrix)
				{
					DataMatrixOptions = DataMatrixOptions;
				}
				if (value == BarCodeStyle.GS1QRCode)
				{
					QRCodeOptions = QRCodeOptions;
				}
			}
		}

		[ShadowProperty("PropertyAccessibleDescriptionName", "PropertyAccessibleDescriptionDescription"),
		Category("Misc")]
		internal ExpressionInfo AccessibleInfo
		{
			// Unlike the other properties, this reads and writes the ReportItem directly rather
			// than the BarcodeComponent.
			get { return ReportItem.AccessibleDescription; }
			set { ReportItem.AccessibleDescription = value; }
		}

		[ShadowProperty("PropertyDataElementStyle", "PropertyDataElementStyleDescription"),
		 Category("Data"), DefaultValue(DataElementStyle.Auto)]
		internal DataElementStyle DataElementStyle
		{
			get { return _barcodeComponent.DataElementStyle; }
			set { _barcodeComponent.DataElementStyle = value; }
		}

		[ShadowProperty("BarcodePropertyCaptionGrouping", "BarcodePropertyCaptionGroupingDescription"),
		 Category("Appearance"), DefaultValue(true)]
		internal bool CaptionGrouping
		{
			get { return _barcodeComponent.CaptionGrouping; }
			set { _barcodeComponent.CaptionGrouping = value; }
		}

		[ShadowProperty("BarcodePropertyCaptionLocation", "BarcodePropertyCaptionLocationDescription"),
		 Category("Appearance"), DefaultValue(BarCodeCaptionPosition.None)]
		internal BarCodeCaptionPosition CaptionLocation { get { return _barcodeComponent.CaptionLocation; } set { _barcodeComponent.CaptionLocation = value; } }

		[ShadowProperty("BarcodePropertyRotation", "BarcodePropertyRotationDescription"),
		 Category("Appearance"), DefaultValue(Rotation.None)]
		internal Rotation Rotation { get { return _barcodeComponent.Rotation; } set { _barcodeComponent.Rotation = value; } }

		[ShadowProperty("BarcodePropertyCheckSum", "BarcodePropertyCheckSumDescription"),
		 Category("Data"), DefaultValue(true)]
		internal bool CheckSum { get { return _barcodeComponent.CheckSum; } set { _barcodeComponent.CheckSum = value; } }

		[ShadowProperty("BarcodePropertyBarHeight", "BarcodePropertyBarHeightDescription"),
		 Category("Appearance")]
		internal Length BarHeight { get { return _barcodeComponent.BarHeight; } set { _barcodeComponent.BarHeight = value; } }

		[ShadowProperty("BarcodePropertyNarrowBarWidth", "BarcodePropertyNarrowBarWidthDescription"),
		 Category("Appearance")]
		internal Length NarrowBarWidth { get { return _barcodeComponent.NarrowBarWidth; } set { _barcodeComponent.NarrowBarWidth = value; } }

		[ShadowProperty("BarcodePropertyValue", "BarcodePropertyValueDescription"),
		 Category("Data")]
		internal ExpressionInfo Value { get { return _barcodeComponent.Value; } set { _barcodeComponent.Value = value; } }

		[ShadowProperty("BarcodePropertyInvalidBarcodeText", "BarcodePropertyInvalidBarcodeTextDescription"),
		 Category("Data")]
		internal ExpressionInfo InvalidBarcodeText { get { return _barcodeComponent.InvalidBarcodeText; } set { _barcodeComponent.InvalidBarcodeText = value; } }

		[ShadowProperty("BarcodePropertyNWRatio", "BarcodePropertyNWRatioDescription"),
		 Category("Appearance")]
		internal float NWRatio { get { return _barcodeComponent.NWRatio; } set { _barcodeComponent.NWRatio = value; } }

		/// <summary>
		/// Each read builds a new DesignQuietZone from the four side values; the setter writes all
		/// four sides back.
		/// </summary>
		[ShadowProperty("BarcodePropertyQuietZone", "BarcodePropertyQuietZoneDescription"),
		 Category("Appearance")]
		public DesignQuietZone QuietZone
		{
			get
			{
				return new DesignQuietZone(_barcodeComponent.QuietZoneLeft, _barcodeComponent.QuietZoneRight, _barcodeComponent.QuietZoneTop, _barcodeComponent.QuietZoneBottom);
			}
			set
			{
				_barcodeComponent.QuietZoneLeft = value.Left;
				_barcodeComponent.QuietZoneRight = value.Right;
				_barcodeComponent.QuietZoneTop = value.Top;
				_barcodeComponent.QuietZoneBottom = value.Bottom;
			}
		}

		/// <summary>
		/// Only the row count is carried between the design object and the component.
		/// </summary>
		[ShadowProperty("BarcodePropertyRssExpandedStackedOptions", "BarcodePropertyRssExpandedStackedOptionsDescription"),
		 Category("Appearance")]
		public DesignRssExpandedStackedOptions RssExpandedStacked { get {return new DesignRssExpandedStackedOptions(_barcodeComponent.RssExpandedStackedRowCount);} set {
					_barcodeComponent.RssExpandedStackedRowCount = value.RowCount;
				}
		}

		[ShadowProperty("BarcodePropertyPdf417Options", "BarcodePropertyPdf417OptionsDescription"),
		 Category("Appearance")]
		public DesignPdf417Options Pdf417Options { get {return new DesignPdf417Options(_barcodeComponent.Pdf417OptionsColumns, _barcodeComponent.Pdf417OptionsRows, _barcodeComponent.Pdf417OptionsErrorCorrectionLevel, _barcodeComponent.Pdf417OptionsType);} set {
					// Columns and rows go through the component's validators before any field is
					// stored; error correction level and type are stored without a check here.
					_barcodeComponent.ValidatePdf417OptionsColumns(value.Columns);
					_barcodeComponent.ValidatePdf417OptionsRows(value.Rows);
					_barcodeComponent.Pdf417OptionsColumns = value.Columns;
					_barcodeComponent.Pdf417OptionsRows = value.Rows;
					_barcodeComponent.Pdf417OptionsErrorCorrectionLevel = value.ErrorCorrectionLevel;
					_barcodeComponent.Pdf417OptionsType = value.Type;
				}
		}

		[ShadowProperty("BarcodePropertySupplementOptions", "BarcodePropertySupplementOptionsDescription"),
		 Category("Appearance")]
		public DesignSupplementOptions SupplementOptions { get {return new DesignSupplementOptions(_barcodeComponent.SupplementValue, _barcodeComponent.SupplementCaptionLocation, _barcodeComponent.SupplementBarHeight, _barcodeComponent.SupplementSpacing);} set {
					_barcodeComponent.SupplementValue = value.Value;
					_barcodeComponent.SupplementCaptionLocation = value.CaptionLocation;
					_barcodeComponent.SupplementBarHeight = value.BarHeight;
					_barcodeComponent.SupplementSpacing = value.Spacing;
				}
		}

		/// <summary>
		/// For GS1QRCode, requesting connection or any model other than Model2 forces Model2, turns
		/// connection off and keeps the component's current version instead of the requested one;
		/// the connection number is always 0. Example: Model1, version 5, connection on, number 3
		/// is stored as Model2, the current version, off, 0. Mask, error level and encoding are
		/// stored as given.
		/// </summary>
		[ShadowProperty("BarcodePropertyQRCodeOptions", "BarcodePropertyQRCodeOptionsDescription"),
		 Category("Appearance")]
		public DesignQRCodeOptions QRCodeOptions { get {return new DesignQRCodeOptions(_barcodeComponent.QRCodeConnection, _barcodeComponent.QRCodeConnectionNumber, _barcodeComponent.QRCodeVersion, _barcodeComponent.QRCodeErrorLevel, _barcodeComponent.QRCodeMask, _barcodeComponent.QRCodeModel, _barcodeComponent.QRCodeEncodingCodePage);} set {
					var model = value.Model;
					var connection = value.Connection;
					var version = value.Version;
					var connectionNumber = value.ConnectionNumber;
					if (_barcodeComponent.Symbology == BarCodeStyle.GS1QRCode)
					{
						if (value.Connection || value.Model != Rendering.Components.Barcode.Model.Model2)
						{
							model = Rendering.Components.Barcode.Model.Model2;
							connection = false;
							version = _barcodeComponent.QRCodeVersion;
						}
						connectionNumber = 0;
					}
					// Validation runs on the adjusted values, before any assignment, so the
					// version is checked against the model that will actually be stored.
					_barcodeComponent.ValidateQRCodeVersion(version, model);
					_barcodeComponent.ValidateQRCodeConnectionNumber(connectionNumber, connection);
					_barcodeComponent.QRCodeModel = model;
					_barcodeComponent.QRCodeMask = value.Mask;
					_barcodeComponent.QRCodeVersion = version;
					_barcodeComponent.QRCodeConnection = connection;
					_barcodeComponent.QRCodeConnectionNumber = connectionNumber;
					_barcodeComponent.QRCodeErrorLevel = value.ErrorLevel;
					_barcodeComponent.QRCodeEncodingCodePage = value.Encoding;
				}
		}

		/// <summary>
		/// All four Micro QR fields are stored as given, with no validation in this setter.
		/// </summary>
		[ShadowProperty("BarcodePropertyMicroQRCodeOptions", "BarcodePropertyMicroQRCodeOptionsDescription"),
		 Category("Appearance")]
		public DesignMicroQRCodeOptions MicroQRCodeOptions { get {return new DesignMicroQRCodeOptions(_barcodeComponent.MicroQRCodeVersion, _barcodeComponent.MicroQRCodeErrorLevel, _barcodeComponent.MicroQRCodeMask, _barcodeComponent.MicroQRCodeEncodingCodePage);} set {
					_barcodeComponent.MicroQRCodeMask = value.Mask;
					_barcodeComponent.MicroQRCodeVersion = value.Version;
					_barcodeComponent.MicroQRCodeErrorLevel = value.ErrorLevel;
					_barcodeComponent.MicroQRCodeEncodingCodePage = value.Encoding;
				}
		}

		/// <summary>
		/// Dpi, module size and bar adjust are copied straight to the component.
		/// </summary>
		[ShadowProperty("BarcodePropertyEan128Fnc1Options", "BarcodePropertyEan128Fnc1OptionsDescription"),
		 Category("Appearance")]
		public DesignEan128Fnc1Options Ean128Fnc1Options { get {return new DesignEan128Fnc1Options(_barcodeComponent.Ean128Fnc1Dpi, _barcodeComponent.Ean128Fnc1ModuleSize, _barcodeComponent.Ean128Fnc1BarAdjust);} set {
					_barcodeComponent.Ean128Fnc1Dpi = value.Dpi;
					_barcodeComponent.Ean128Fnc1ModuleSize = value.ModuleSize;
					_barcodeComponent.Ean128Fnc1BarAdjust = value.BarAdjust;
				}
		}

		[ShadowProperty("BarcodePropertyCode49Options", "BarcodePropertyCode49OptionsDescription"),
		 Category("Appearance")]
		public DesignCode49Options Code49Options { get {return new DesignCode49Options(_barcodeComponent.Code49Grouping, _barcodeComponent.Code49GroupNumber);} set {
					// The group number is validated together with the grouping flag before either
					// is stored.
					_barcodeComponent.ValidateCode49GroupNumber(value.GroupNumber, value.Grouping);
					_barcodeComponent.Code49Grouping = value.Grouping;
					_barcodeComponent.Code49GroupNumber = value.GroupNumber;
				}
		}

		/// <summary>
		/// For GS1DataMatrix, any ECC mode other than ECC200 is replaced by ECC200 with SquareAuto
		/// size and ASCII encoding mode. When ECC200 is requested, the given size and mode are
		/// kept. The file identifier and structure number are validated before storing, and the
		/// ECC000-140 size and encoding are stored as given.
		/// </summary>
		[ShadowProperty("BarcodePropertyDataMatrixOptions", "BarcodePropertyDataMatrixOptionsDescription"),
		 Category("Appearance")]
		public DesignDataMatrixOptions DataMatrixOptions { get {return new DesignDataMatrixOptions(_barcodeComponent.DataMatrixEcc000_140SymbolSize, _barcodeComponent.DataMatrixEcc200EncodingMode, _barcodeComponent.DataMatrixEcc200SymbolSize, _barcodeComponent.DataMatrixEccMode, _barcodeComponent.DataMatrixFileIdentifier, _barcodeComponent.DataMatrixStructureNumber, _barcodeComponent.DataMatrixStructuredAppend, _barcodeComponent.DataMatrixEncodingCodePage);} set {
					var eccMode = value.EccMode;
					var ecc200SS = value.Ecc200SymbolSize;
					var ecc200EM = value.Ecc200EncodingMode;
					if (_barcodeComponent.Symbology == BarCodeStyle.GS1DataMatrix && value.EccMode != BarCodes.DataMatrixEccMode.ECC200)
					{
						eccMode = BarCodes.DataMatrixEccMode.ECC200;
						ecc200SS = BarCodes.DataMatrixEcc200SymbolSize.SquareAuto;
						ecc200EM = BarCodes.DataMatrixEcc200EncodingMode.ASCII;
					}
					_barcodeComponent.ValidateDataMatrixFileIdentifier(value.FileIdentifier);
					_barcodeComponent.ValidateDataMatrixStructureNumber(value.StructureNumber);
					_barcodeComponent.DataMatrixStructureNumber = value.StructureNumber;
					_barcodeComponent.DataMatrixStructuredAppend = value.StructuredAppend;
					_barcodeComponent.DataMatrixFileIdentifier = value.FileIdentifier;
					_barcodeComponent.DataMatrixEcc000_140SymbolSize = value.Ecc000_140SymbolSize;
					_barcodeComponent.DataMatrixEcc200EncodingMode = ecc200EM;
					_barcodeComponent.DataMatrixEcc200SymbolSize = ecc200SS;
					_barcodeComponent.DataMatrixEccMode = eccMode;
					_barcodeComponent.DataMatrixEncodingCodePage = value.Encoding;
				}
		}

		/// <summary>
		/// The five MicroPDF417 fields are copied directly, with no validation in this setter.
		/// </summary>
		[ShadowProperty("BarcodePropertyMicroPDF417Options", "BarcodePropertyMicroPDF417OptionsDescription"),
		 Category("Appearance")]
		public DesignMicroPdf417Options MicroPDF417Options { get {return new DesignMicroPdf417Options(_barcodeComponent.MicroPDF417CompactionMode, _barcodeComponent.MicroPDF417Version, _barcodeComponent.MicroPDF417SegmentIndex, _barcodeComponent.MicroPDF417SegmentCount, _barcodeComponent.MicroPDF417FileID);} set {
					_barcodeComponent.MicroPDF417CompactionMode = value.CompactionMode;
					_barcodeComponent.MicroPDF417Version = value.Version;
					_barcodeComponent.MicroPDF417SegmentIndex = value.SegmentIndex;
					_barcodeComponent.MicroPDF417SegmentCount = value.SegmentCount;
					_barcodeComponent.MicroPDF417FileID = value.FileID;
				}
		}

		/// <summary>
		/// Composite type and value are stored as a pair.
		/// </summary>
		[ShadowProperty("BarcodePropertyGS1CompositeOptions", "BarcodePropertyGS1CompositeOptionsDescription"),
		 Category("Appearance")]
		public DesignGS1CompositeOptions GS1CompositeOptions { get {return new DesignGS1CompositeOptions(_barcodeComponent.GS1CompositeType, _barcodeComponent.GS1CompositeValue);} set {
					_barcodeComponent.GS1CompositeType = value.Type;
					_barcodeComponent.GS1CompositeValue = value.Value;
				}
		}

		/// <summary>
		/// Only the MaxiCode mode is carried.
		/// </summary>
		[ShadowProperty("BarcodePropertyMaxiCodeOptions", "BarcodePropertyMaxiCodeOptionsDescription"),
		 Category("Appearance")]
		public DesignMaxiCodeOptions MaxiCodeOptions { get {return new DesignMaxiCodeOptions(_barcodeComponent.MaxiCodeMode);} set {
					_barcodeComponent.MaxiCodeMode = value.Mode;
				}
		}

		[ShadowProperty("BarcodePropertyAztecOptions", "BarcodePropertyAztecOptionsDescription"),
		 Category("Appearance")]
		public DesignAztecOptions AztecOptions { get {return new DesignAztecOptions(_barcodeComponent.AztecErrorCorrection, _barcodeComponent.AztecLayers, _barcodeComponent.AztecEncodingCodePage);} set {
					// Error correction and layer count are validated before storing; the encoding
					// code page is not checked.
					_barcodeComponent.ValidateAztecErrorCorrection(value.ErrorCorrection);
					_barcodeComponent.ValidateAztecLayers(value.Layers);
					_barcodeComponent.AztecErrorCorrection = value.ErrorCorrection;
					_barcodeComponent.AztecLayers = value.Layers;
					_barcodeComponent.AztecEncodingCodePage = value.Encoding;
				}
		}

		#endregion

		/// <summary>
		/// Assigned once in the static constructor; StyleProperties returns this same array for
		/// every instance.
		/// </summary>
		private static readonly Styles[] StylesArray;

		#region IValidateable Members

		/// <summary>
		/// Always returns an empty array, so this designer adds no validation entries.
		/// </summary>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			return new ValidationEntry[] { };
		}

		/// <summary>
		/// Plain auto-properties implementing IFontStyleDesigner, holding whatever value is
		/// assigned.
		/// </summary>
		public bool? FontStyleChanged { get; set; }
		public bool FontStyleResult { get; set; }

		#endregion
	}
}
