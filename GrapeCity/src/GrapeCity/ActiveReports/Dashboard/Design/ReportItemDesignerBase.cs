using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Rendering.Tools;
using Length = GrapeCity.ActiveReports.PageReportModel.Length;

namespace GrapeCity.ActiveReports.Dashboard.Design
{
	/// <summary>
	/// Base report item designer. Defines common functionality for the dashboard item designers.
	/// </summary>
	public abstract class ReportItemDesignerBase : CustomReportItemDesigner
	{
		private readonly CustomPropertyCollection2 _properties;
		private IComponentChangeService _componentChangeService;
		private GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService _evaluator;

		internal const string DocumentMapLabelPropertyName = "Label";
		internal const string BookmarkIDPropertyName = "Bookmark";
		internal const string NamePropertyName = "Name";
		internal const string TooltipPropertyName = "ToolTip";
		internal const string DataElementNamePropertyName = "DataElementName";
		internal const string DataElementOutputPropertyName = "DataElementOutput";

		/// <summary>
		/// Initializes gauge element designer
		/// </summary>
		protected ReportItemDesignerBase()
		{
			_properties = new CustomPropertyCollection2();
		}

		#region Properties

		/// <summary>
		/// Gets gauge element
		/// </summary>
		internal new GrapeCity.ActiveReports.PageReportModel.CustomReportItem ReportItem
		{
			get { return base.ReportItem; }
		}

		/// <summary>
		/// Gets the custom properties collection
		/// </summary>
		internal CustomPropertyCollection2 DesignerCustomProperties
		{
			get { return _properties; }
		}
		#endregion // Properties

		#region Methods

        /// <summary>
        /// Adds the custom properties of this control into 
        /// the properties collection for a given element designer.
        /// </summary>
        protected abstract void AddCustomProperties();

        /// <summary>
        /// Draws the item preview inside the given bounds.
        /// </summary>
        /// <param name="graphics">Graphics to draw with</param>
        /// <param name="bounds">The area to draw in</param>
        protected abstract void DrawGlyph(System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds);

        /// <summary>
        /// Initializes the elements designer.
        /// </summary>
        /// <param name="component">The element the designer is
        /// associated with</param>
        public override void Initialize(IComponent component)
        {
            // The site name is read before base.Initialize, so the component must already be sited
            // when it is passed in.
            AccessibleName = component.Site.Name;
            base.Initialize(component);
            // Custom properties are added after base initialization so that ReportItem and the
            // site are available to AddCustomProperties.
            AddCustomProperties();
        }
        
        /// <summary>
		/// Provides to the designer a second chance to make modifications to the set of properties the component exposes through a TypeDescriptor.
		/// </summary>
		/// <param name="properties">An <see cref="T:System.Collections.IDictionary"></see> containing the properties for the class of the component. The keys are property names and the values are the actual <see cref="T:System.ComponentModel.PropertyDescriptor"></see> objects. The chance to make modifications is provided after the full set of properties is determined; therefore, the changes you make affect the set of properties for the component.</param>
		public override sealed void PostFilterProperties(IDictionary properties)
		{
			// Designer custom properties are added after the base filtering and replace any entry
			// with the same name.
			base.PostFilterProperties(properties);

			foreach (PropertyDescriptor pd in DesignerCustomProperties.PropertyDescriptors)
				properties[pd.Name] = pd;
		}

        /// <summary>
		/// Service to signal it had changes on component's state or properties.
        /// </summary>
		protected IComponentChangeService ComponentChangeService
		{
			get
			{
                // The service is looked up only once a site exists; until then this returns null
                // and the lookup is retried on the next read.
                if (null == _componentChangeService)
                    if (null != this.ReportItem.Site)
                        _componentChangeService = (IComponentChangeService)this.ReportItem.Site.GetService(typeof(IComponentChangeService));
				return _componentChangeService;
			}
		}

        /// <summary>
        /// Callback from design surface to support element painting
        /// Override this to provide your own element painting
        /// </summary>
        /// <param name="pe">Information about the paint event</param>
        protected sealed override bool OnItemPaint(PaintEventArgs pe)
        {
            // Fail silently if the clip rectangle is 0.
            // This happens at design time and it breaks the scale calculation
            if (pe.ClipRectangle.Width <= 0 || pe.ClipRectangle.Height <= 0)
            {
                // Returning false means nothing was painted for this event.
                return false;
            }

            // The graphics state is saved because SetClip and any transforms made in DrawGlyph
            // must not leak into later painting.
            GraphicsState state = pe.Graphics.Save();
            try
            {
                pe.Graphics.SetClip(pe.ClipRectangle, CombineMode.Intersect);
                pe.Graphics.FillRectangle(Brushes.White, pe.ClipRectangle);
                Rectangle rect = pe.ClipRectangle;
                // DrawRectangle covers Width+1 by Height+1 pixels, so the rectangle is shrunk by
                // one to keep the silver border inside the clip.
                rect.Width -= 1;
                rect.Height -= 1;
                pe.Graphics.DrawRectangle(Pens.Silver, rect);
                System.Drawing.Rectangle overViewArea = pe.ClipRectangle;
                // A 2-pixel inset keeps the glyph off the border; for a 100x50 clip the glyph gets
                // 96x46 starting at (2,2).
                overViewArea.Inflate(-2, -2);
                DrawGlyph(pe.Graphics, overViewArea);
            }
            finally
            {
                // Restore the original clipping region
                pe.Graphics.Restore(state);
            }
            return true;
        }

        /// <summary>
        /// Scales graphics to twips 
        /// </summary>
        /// <param name="graphics">Graphics instance to adjust</param>
        /// <param name="bounds">The area to draw the overview drawings in</param>
        protected void ScaleToTwipsGraphicsAndBound(System.Drawing.Graphics graphics, ref System.Drawing.RectangleF bounds)
        {
            // adjusts origin to target resolution
            graphics.PageUnit = GraphicsUnit.Point;			// Point = 1/72 * inch
            // Point with scale 0.05 makes one page unit equal one twip: 72 points × 20 = 1440
            // units per inch.
            graphics.PageScale = 0.05f; 	// 1/20 point = 1 twip


            // adjusts bounds
            float transformX;
            float transformY;
            {
                // Calculate a scaling factor so that we derive to twips resolution
                float scaling = 1440f / graphics.DpiX; // 1 inch = 1440 twips
                transformX = scaling;
                // Pixels become twips at 1440/DPI per axis; at 96 DPI a 100-pixel width becomes
                // 1500 twips.
                transformY = 1440f / graphics.DpiY;

            }

            bounds.X *= transformX;
            bounds.Y *= transformY;
            bounds.Width *= transformX;
            bounds.Height *= transformY;

            // Align the bounds with the designer model scale
            bounds = ConversionService.ReverseScale(bounds);
            // Calculate the scale the elements graphics needs to match the designer model scale
            float samplingFactor = ConversionService.ScalingFactor;

            // Apply the scaling
            graphics.ScaleTransform(samplingFactor, samplingFactor);

        }
		#endregion

		#region Rendering related helpers
		internal static bool IsEmptyExpression(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expressionInfo)
		{
            // Only an expression equal to the one built from null counts as empty.
            return EmptyExpression.Equals(expressionInfo);
		}

        /// <summary>
        /// To get the ExpressionEvaluatorService service
        /// </summary>
        /// <param name="currentComponent"></param>
        /// <returns></returns>
        static GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService GetEvaluatorService(IComponent currentComponent)
        {
            GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService evaluator = null;
            if (currentComponent != null)
            {
                if (currentComponent.Site != null)
                {
                    evaluator = currentComponent.Site.GetService(typeof(GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService)) as GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService;
                }
            }
            return evaluator;
        }

        /// <summary>
        /// ExpressionEvaluatorService member
        /// </summary>
        protected GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService Evaluator
        {
            get
            {
                // A null result is not cached, so the lookup is repeated until the service becomes
                // available.
                if (_evaluator == null)
                    _evaluator = GetEvaluatorService(this.Component);
                return _evaluator;
            }

        }

		/// <summary>
		/// Wrapper for ExpressionEvaluatorService Evaluate
		/// </summary>
		/// <param name="expression"></param>
		/// <returns></returns>
        protected object EvaluateExpression(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
        {
            if (this.Evaluator == null)
            {
                // With no evaluator every Evaluate helper sees null; the string helper then yields
                // an empty string.
                return null;
            }
            else
            {
                return this.Evaluator.Evaluate(expression);
            }

        }

        #region Evaluate method helpers

		protected string EvaluateStringExpression(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
        {
            return Convert.ToString(EvaluateExpression(expression), System.Globalization.CultureInfo.InvariantCulture);
        }

        protected int EvaluateInt32Expression(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
        {
            // An empty or non-numeric result throws FormatException; the empty case also covers a
            // missing evaluator.
            return Convert.ToInt32(EvaluateStringExpression(expression), System.Globalization.CultureInfo.InvariantCulture);
        }

        protected double EvaluateDoubleExpression(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
        {

            // An empty string gives 0 rather than an exception; the expression is evaluated twice
            // when it is not empty.
            if (EvaluateStringExpression(expression).Length > 0)
            {
                return Convert.ToDouble(EvaluateStringExpression(expression), System.Globalization.CultureInfo.InvariantCulture);
            }
            return 0;
        }

        protected bool EvaluateBooleanExpression(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
        {
            // Only "True" or "False", ignoring case, parse; anything else throws, including an
            // empty result.
            return Convert.ToBoolean(EvaluateStringExpression(expression), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Helper for the enums
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        protected Enum EvaluateEnumExpression(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression, Enum defaultValue)
        {
            string stringValue = EvaluateStringExpression(expression);
            Enum evalValue = defaultValue;
            Type enumType = defaultValue.GetType();
            // An undefined or empty name keeps the default; defaultValue must not be null because
            // its type decides the enum.
            if (Enum.IsDefined(enumType, stringValue))
            {
                evalValue =(Enum)Enum.Parse(enumType, stringValue);
            }
            return evalValue;
        }
        #endregion //helpers

        internal GrapeCity.ActiveReports.Rendering.Components.Dashboard.LineStyle EvaluateDesignLineStyle(LineProperties designLineStyle)
        {
            System.Drawing.Color color = ColorExtension.ToColor(ReportDesignHelpers.Evaluate<string>(this.Evaluator, designLineStyle.DefaultLineColor), System.Drawing.Color.Transparent);
            // The explicit color overrides the default, and the default color is the fallback when
            // it cannot be converted.
            if (designLineStyle.LineColor != null)
            {
                color = ColorExtension.ToColor(ReportDesignHelpers.Evaluate<string>(this.Evaluator, designLineStyle.LineColor), color);
            }
            string width = this.EvaluateStringExpression(designLineStyle.DefaultLineWidth);
            // Only a constant width whose value is a valid Length overrides the default;
            // expression widths keep the default at design time.
            if (designLineStyle.LineWidth != null && designLineStyle.LineWidth.IsConstant)
            {
                Length length = (Length)this.EvaluateStringExpression(designLineStyle.LineWidth);
                if (length.IsValid)
                {
                    width = length.ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            return new GrapeCity.ActiveReports.Rendering.Components.Dashboard.LineStyle(color, (Length)width);
        }

        internal GrapeCity.ActiveReports.Rendering.Components.Dashboard.FillStyle EvaluateDesignFillStyle(GradientProperties designFillStyle)
        {
            GrapeCity.ActiveReports.Rendering.Components.Dashboard.GradientType gradientStyle = (GrapeCity.ActiveReports.Rendering.Components.Dashboard.GradientType)EvaluateEnumExpression(designFillStyle.DefaultGradientStyle, GrapeCity.ActiveReports.Rendering.Components.Dashboard.GradientType.None);
            // A non-constant style keeps the default, and a constant that is not an enum name also
            // falls back to it.
            if (designFillStyle.GradientStyle != null && designFillStyle.GradientStyle.IsConstant)
            {
                gradientStyle = (GrapeCity.ActiveReports.Rendering.Components.Dashboard.GradientType)EvaluateEnumExpression(designFillStyle.GradientStyle, gradientStyle);
            }
            System.Drawing.Color color = ColorExtension.ToColor(ReportDesignHelpers.Evaluate<string>(this.Evaluator, designFillStyle.DefaultFillColor), System.Drawing.Color.Transparent);
            color = ColorExtension.ToColor(ReportDesignHelpers.Evaluate<string>(this.Evaluator, designFillStyle.FillColor), color);
            // A solid fill needs no end color, so end colors are evaluated only for gradients.
            if (gradientStyle == GrapeCity.ActiveReports.Rendering.Components.Dashboard.GradientType.None)
            {
                return new GrapeCity.ActiveReports.Rendering.Components.Dashboard.FillStyle(color);
            }
            System.Drawing.Color gradientEndColor = ColorExtension.ToColor(ReportDesignHelpers.Evaluate<string>(this.Evaluator, designFillStyle.DefaultGradientEndColor), System.Drawing.Color.Transparent);
            gradientEndColor = ColorExtension.ToColor(ReportDesignHelpers.Evaluate<string>(this.Evaluator, designFillStyle.GradientEndColor), gradientEndColor);
            return new GrapeCity.ActiveReports.Rendering.Components.Dashboard.FillStyle(gradientStyle, color, gradientEndColor);
        }

        internal GrapeCity.ActiveReports.Rendering.Components.Dashboard.TextStyle EvaluateDesignTextStyle(FontProperties designTextStyle)
        {
            string fontFamily = this.EvaluateStringExpression(designTextStyle.DefaultFontFamily);
            if (designTextStyle.FontFamily != null && designTextStyle.FontFamily.IsConstant)
            {
                fontFamily = this.EvaluateStringExpression(designTextStyle.FontFamily);
            }
            string fontSizeConst = this.EvaluateStringExpression(designTextStyle.DefaultFontSize);
            // A constant font size is used only when it parses as a valid Length; otherwise the
            // default size stays.
            if (designTextStyle.FontSize != null && designTextStyle.FontSize.IsConstant && ((Length)this.EvaluateStringExpression(designTextStyle.FontSize)).IsValid)
            {
                fontSizeConst = this.EvaluateStringExpression(designTextStyle.FontSize);
            }
            GrapeCity.ActiveReports.Drawing.FontStyleEx fontStyle = (GrapeCity.ActiveReports.Drawing.FontStyleEx)EvaluateEnumExpression(designTextStyle.DefaultFontStyle, GrapeCity.ActiveReports.Drawing.FontStyleEx.Regular);
            if (designTextStyle.FontStyle != null && designTextStyle.FontStyle.IsConstant)
            {
                fontStyle = (GrapeCity.ActiveReports.Drawing.FontStyleEx)EvaluateEnumExpression(designTextStyle.FontStyle, fontStyle);
            }
            System.Drawing.Color color = ColorExtension.ToColor(ReportDesignHelpers.Evaluate<string>(this.Evaluator, designTextStyle.DefaultFontColor), System.Drawing.Color.Black);
            string fontColor = ReportDesignHelpers.Evaluate<string>(this.Evaluator, designTextStyle.FontColor);
            // A null font color keeps the default; otherwise it is trimmed before conversion, with
            // the default as fallback.
            color = fontColor == null ? color : ColorExtension.ToColor(fontColor.Trim(), color);
            return new GrapeCity.ActiveReports.Rendering.Components.Dashboard.TextStyle(fontFamily, (Length)fontSizeConst, fontStyle, color);
        }

        /// <summary>
        /// Empty expression
        /// </summary>
        static readonly GrapeCity.Enterprise.Data.Expressions.ExpressionInfo EmptyExpression = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(null);
		#endregion

		/// <summary>
		/// The base class for all report item UI related classes
		/// </summary>
		internal abstract class ReportItemBaseUI : IDisposable
		{
			private readonly ReportItemDesignerBase _designer;
			private readonly Adorner _adorner;
			private CoreNotificationService notificationService;

			#region Constants
			/// <summary>
			/// Dpi used for the design time controls
			/// </summary>
			const int DPI = 96;

			/// <summary>
			/// Horizontal space between the data adorner items
			/// </summary>
			internal const int FieldItemsHorzSpace = 1;

			/// <summary>
			/// Vertical space between the data adorner items
			/// </summary>
			internal const int FieldItemsVertSpace = 1;

			/// <summary>
			/// Horizontal space between the data adorner items and text
			/// </summary>
			internal const int FieldItemsHorzPadding = 2;

			/// <summary>
			/// Vertical space between the data adorner items and text
			/// </summary>
			internal const int FieldItemsVertPadding = 2;

			/// <summary>
			/// Width of adorner border
			/// </summary>
			internal const int AdornerBorderWidth = 4;

			/// <summary>
			/// Width of the adorner
			/// </summary>
			internal const int DataAdornerWidth = 96;
			#endregion

			#region Fields
			/// <summary>
			/// Height of the data adorner
			/// </summary>
			static int adornerHeight;

			/// <summary>
			/// Brush to draw the background
			/// </summary>
			Brush backgroundBrush;

			/// <summary>
			/// Brush to draw the foreground
			/// </summary>
			Brush foregroundBrush;

			/// <summary>
			/// Brush to draw the text stored in the items of the adorner
			/// </summary>
			Brush textBrush;

			/// <summary>
			/// Brush to draw the text of the item values
			/// </summary>
			Brush itemTextBrush;

			/// <summary>
			/// Adorner font
			/// </summary>
			Font font;

			/// <summary>
			/// Border pen
			/// </summary>
			Pen borderPen;

			/// <summary>
			/// Adorner pen to draw the adorner border
			/// </summary>
			Pen selectedAdornerPen;

			/// <summary>
			/// Format to draw the text stored in the fields
			/// </summary>
			StringFormat textFormat;

			/// <summary>
			/// Format to draw the text stored in the items of the adorner horizontally
			/// </summary>
			StringFormat horizonatlTextFormat;

			/// <summary>
			/// A size used to compute the missing field item stats line
			/// </summary>
			internal static readonly Size ItemTextPadding = new Size(1, 1);

			/// <summary>
			/// Indicates whether the object has been disposed
			/// </summary>
			private bool isDisposed;
			#endregion

			/// <summary>
			/// The glyph of the control
			/// </summary>
			public abstract Glyph ControlGlyph { get; }

			#region Constructor

			/// <summary>
			/// Initializes the instance of ReportItemBaseUI class
			/// </summary>
			/// <param name="designer"> The designer for the report item.</param>
			protected ReportItemBaseUI(ReportItemDesignerBase designer)
			{
				// A BehaviorService is required because the adorner is created on it and every
				// add, remove and invalidate goes through it.
				if (designer == null)
				{
					throw new System.ArgumentNullException("designer");
				}
				if (designer.BehaviorService == null)
				{
					throw new System.ArgumentException("Behavior service is underfined for the designer", "designer");
				}

				_designer = designer;
				_adorner = new Adorner(designer.BehaviorService);

				// Subscribing in the constructor means the instance stays referenced by the
				// notification service until Dispose detaches it.
				AttachEvents();
			}
			#endregion

			#region Properties

			/// <summary>
			/// The report item designer.
			/// </summary>
			protected ReportItemDesignerBase Designer
			{
				get { return _designer; }
			}

			/// <summary>
			/// Adorner used for this element
			/// </summary>
			public Adorner Adorner
			{
				get { return _adorner; }
			}

			/// <summary>
			/// Indicates whether the adornes are visible or not
			/// </summary>
			public bool AreAdornersVisible
			{
				get
				{
					return _designer.BehaviorService.Adorners.Contains(Adorner);
				}
			}
			#endregion

			#region Methods
			/// <summary>
			/// Adds Data Adorner
			/// </summary>
			public void AddDataAdorner()
			{
				// Adding twice is a no-op; Insert(0) places this adorner ahead of those already
				// present.
				if (_designer.BehaviorService.Adorners.Contains(Adorner))
					return;

				// Adds custom field item adorner to behavior service
				_designer.BehaviorService.Adorners.Insert(0, Adorner);
				InvalidateChart();
			}

			/// <summary>
			/// Removes Data Adorner
			/// </summary>
			public void RemoveDataAdorner()
			{
				if (!_designer.BehaviorService.Adorners.Contains(Adorner))
					return;

				// Removes custom field item adorner from behavior service
				OnRemoveDataAdorner();
				_designer.BehaviorService.Adorners.Remove(Adorner);
				InvalidateChart();
			}
			/// <summary>
			/// Force chart redrawing
			/// </summary>
			public void InvalidateChart()
			{
				Rectangle rect = ControlGlyph.Bounds;
				// The selection frame is drawn outside the glyph, so the area is grown by twice
				// its size to repaint it fully.
				rect.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
				Region region = new Region(rect);
				// Take in count data adorner control glyph
				foreach (object obj in _adorner.Glyphs)
				{
					Glyph glyph = (Glyph)obj;
					rect = glyph.Bounds;
					rect.Inflate(ControlBodyGlyph.SelectionFrameSize);
					region.Union(rect);
				}

				_designer.BehaviorService.Invalidate(region);
			}
			#endregion

			#region OnremoveDataAdorner

			/// <summary>
			/// Derived classes have to implement this method to perform necessary clean up 
			/// when the field item container adorner is being removed from the control
			/// </summary>
			protected abstract void OnRemoveDataAdorner();

			#endregion

			#region Component event handlers

			/// <summary>
			/// Notification service of the designer's component
			/// </summary>
			private CoreNotificationService NotificationService
			{
				get
				{
					if (notificationService == null)
					{
						// With no designer or component this returns null and events are neither
						// attached nor detached; the Site is assumed to be non-null.
						if (_designer == null || _designer.Component == null)
						{
							return null;
						}
						notificationService = _designer.Component.Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
					}
					return notificationService;
				}
			}

			/// <summary>
			/// attach events for this control.
			/// </summary>
			private void AttachEvents()
			{
				if (this.NotificationService != null)
				{
					this.NotificationService.SelectionChanged += this.SelectionChangedCallback;
				}
			}

			/// <summary>
			/// detach events for this control.
			/// </summary>
			private void DetachEvents()
			{
				if (this.NotificationService != null)
				{
					this.NotificationService.SelectionChanged -= this.SelectionChangedCallback;
				}
			}

			#endregion

			#region Private Methods

			/// <summary>
			/// Callback on selection changed event.
			/// </summary>
			/// <param name="sender"></param>
			/// <param name="e"></param>
			private void SelectionChangedCallback(object sender, EventArgs e)
			{
				bool selected;

				// this method returns false if the selection service is null.
				if (!this.GetSelectionStatus(out selected))
				{
					// When there is no selection service the adorner is removed; a deselected
					// component keeps its adorner here.
					this.RemoveDataAdorner();
					return;
				}

				if (selected)
				{
					this.AddDataAdorner();
				}
			}

			/// <summary>
			/// get selection status of the designer's component.
			/// </summary>
			/// <param name="selected"></param>
			/// <returns></returns>
			private bool GetSelectionStatus(out bool selected)
			{
				ICoreSelectionTrackService selectionService =
					_designer.GetService(typeof(ICoreSelectionTrackService)) as ICoreSelectionTrackService;

				selected = false;
				if (selectionService == null)
				{
					return false;
				}

				// selected is true only when this component is the logical selection; the return
				// value reports whether it is selected at all.
				selected = selectionService.LogicalSelection == _designer.Component;
				return selectionService.GetComponentSelected(_designer.Component);
			}

			#endregion

			#region Properties

			/// <summary>
			/// Returns a height of the data adorner
			/// </summary>
			internal int DataAdornerHeight
			{
				get
				{
					// The height is static, so it is computed once from the first instance's font
					// and shared by all instances.
					if (adornerHeight == 0)
					{
						// With a font 16 pixels high: 16*3/2 + 2*2 + 4 = 32.
						adornerHeight = this.AdornerFont.Height * 3 / 2 + FieldItemsVertPadding * 2 + 4;
					}
					return adornerHeight;
				}
			}

			/// <summary>
			/// The brush to paint the background of the adorner
			/// </summary>
			protected Brush AdornerBackgroundBrush
			{
				get { return this.backgroundBrush ?? (this.backgroundBrush = new SolidBrush(System.Drawing.Color.FromKnownColor(KnownColor.Window))); }
			}

			/// <summary>
			/// The brush to paint the foreground of the adorner
			/// </summary>
			protected Brush AdornerForegroundBrush
			{
				get { return this.foregroundBrush ?? (this.foregroundBrush = new SolidBrush(System.Drawing.Color.FromKnownColor(KnownColor.Control))); }
			}

			/// <summary>
			/// The brush to paint the text of the adorner items
			/// </summary>
			protected Brush AdornerTextBrush
			{
				get { return this.textBrush ?? (this.textBrush = new SolidBrush(System.Drawing.Color.FromKnownColor(KnownColor.ControlDarkDark))); }
			}

			/// <summary>
			/// The brush to paint the text that the items display
			/// </summary>
			protected Brush AdornerItemTextBrush
			{
				get { return this.itemTextBrush ?? (this.itemTextBrush = new SolidBrush(System.Drawing.Color.FromKnownColor(KnownColor.WindowText))); }
			}

			/// <summary>
			/// The font to draw the adorner data
			/// </summary>
			protected Font AdornerFont
			{
				get { return this.font ?? (this.font = new Font("Tahoma", 10)); }
			}

			/// <summary>
			/// The pen used to draw a border
			/// </summary>
			protected Pen AdornerBorderPen
			{
				get { return this.borderPen ?? (this.borderPen = new Pen(AdornerForegroundBrush, AdornerBorderWidth)); }
			}

			/// <summary>
			/// The pen used to draw a border an adorned indicating it is selected
			/// </summary>
			protected Pen SelectedAdornerPen
			{
				get { return this.selectedAdornerPen ?? (this.selectedAdornerPen = new Pen(Brushes.DarkBlue, 2)); }
			}

			/// <summary>
			/// Rules for text trimming
			/// </summary>
			protected StringFormat TextFormat
			{
				get
				{
					if (this.textFormat == null)
					{
						this.textFormat = (StringFormat)StringFormat.GenericDefault.Clone();
						this.textFormat.Trimming = StringTrimming.EllipsisCharacter;
						this.textFormat.LineAlignment = StringAlignment.Center;
						this.textFormat.Alignment = StringAlignment.Center;
					}
					return this.textFormat;
				}
			}

			/// <summary>
			/// Rules for horizontal text drawing
			/// </summary>
			protected StringFormat HorizontalTextFormat
			{
				get
				{
					if (this.horizonatlTextFormat == null)
					{
						this.horizonatlTextFormat = (StringFormat)StringFormat.GenericDefault.Clone();
						this.horizonatlTextFormat.Trimming = StringTrimming.EllipsisCharacter;
						this.horizonatlTextFormat.LineAlignment = StringAlignment.Center;
						this.horizonatlTextFormat.Alignment = StringAlignment.Center;
						this.horizonatlTextFormat.FormatFlags = StringFormatFlags.NoWrap;

					}
					return this.horizonatlTextFormat;
				}
			}

			#endregion

			#region Horizontal data adorner related

			/// <summary>
			/// Returns measurements for strings to be arranged into the data adorner
			/// </summary>
			/// <param name="itemWidths">Item widths split</param>
			/// <param name="strings">Text strings</param>
			/// <returns>Total adorner width required measured in pixels</returns>
			protected int MeasureStringsHorizontally(out int[] itemWidths, params string[] strings)
			{
				itemWidths = new int[0];
				if (strings == null || strings.Length == 0)
				{
					return 0;
				}

				itemWidths = new int[strings.Length];
				int adornerWidth = 0;

				// The shared adorner window graphics is changed to pixels for measuring only, and
				// its state is restored afterwards.
				Graphics g = this.Designer.BehaviorService.AdornerWindowGraphics;
				GraphicsState state = g.Save();

				try
				{
					g.PageUnit = GraphicsUnit.Pixel;
					for (int i = 0; i < strings.Length; i++)
					{
						// Each width includes padding on both sides; "ab" measured at 13 pixels
						// gives 15.
						itemWidths[i] = this.MeasureStringHorizontally(g, strings[i]) +
							ItemTextPadding.Width * 2;
						adornerWidth += itemWidths[i];
					}
				}
				finally
				{
					g.Restore(state);
				}

				return adornerWidth;
			}

			/// <summary>
			/// Helper to measures measurements for string if drawn horizontally
			/// </summary>
			/// <param name="g">Graphics to draw with</param>
			/// <param name="s">String to draw</param>
			/// <returns>Width required to draw string</returns>
			protected int MeasureStringHorizontally(Graphics g, string s)
			{
				if (s == null || g == null)
				{
					return 0;
				}

				return (int)Math.Ceiling(g.MeasureString(s, this.AdornerFont, new Point(), HorizontalTextFormat).Width);
			}

			/// <summary>
			/// Computes widths for each item in the adorner
			/// </summary>
			/// <param name="adornerWidth">Width of adorner</param>
			/// <param name="strings">Strings array</param>
			/// <returns>Width of items in adorner</returns>
			protected int[] GetItemWidths(int adornerWidth, params string[] strings)
			{
				int[] itemWidths;
				int width = this.MeasureStringsHorizontally(out itemWidths, strings);
				// The one-pixel gaps between items plus two border pixels are counted; if the
				// total does not fit, every item gets the same share.
				if (width + (strings.Length - 1 + 2) >= adornerWidth)
				{
					// The space is divided by Length+1, not Length; three strings in width 96 give
					// (96-2-2)/4 = 23 each, and a 0 becomes 2.
					itemWidths[0] = (adornerWidth - (strings.Length - 1) - 2) / (strings.Length + 1);
					if (itemWidths[0] == 0)
					{
						itemWidths[0] = 2;
					}

					for (int i = 1; i < itemWidths.Length; i++)
					{
						itemWidths[i] = itemWidths[0];
					}
				}

				return itemWidths;
			}
			#endregion

			#region IDisposable Members

			#region Public Methods

			/// <summary>
			/// Releases all resources used by the UI
			/// </summary>
			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Releases the unmanaged resources used by behaviors service adorner collection
			/// and optionally releases the managed resource behaviors service adorner collection.
			/// </summary>
			/// <param name="disposing">
			/// true to release both managed and unmanaged resources; false to release only unmanaged resources.
			/// </param>
			protected virtual void Dispose(bool disposing)
			{
				if (this.isDisposed)
				{
					return;
				}
				if (disposing)
				{
					if (_designer != null)
					{
						// Removing the adorner is done even when it is absent; the designer's
						// BehaviorService must still exist at this point.
						_designer.BehaviorService.Adorners.Remove(Adorner);
					}
					this.DetachEvents();

					#region Cleaning Resources

					// The lazily created GDI+ objects are released here; reading a property after
					// Dispose creates them again.
					if (font != null)
					{
						font.Dispose();
						font = null;
					}

					if (backgroundBrush != null)
					{
						backgroundBrush.Dispose();
						backgroundBrush = null;
					}

					if (foregroundBrush != null)
					{
						foregroundBrush.Dispose();
						foregroundBrush = null;
					}

					if (borderPen != null)
					{
						borderPen.Dispose();
						borderPen = null;
					}

					if (textBrush != null)
					{
						textBrush.Dispose();
						textBrush = null;
					}

					if (itemTextBrush != null)
					{
						itemTextBrush.Dispose();
						itemTextBrush = null;
					}

					if (selectedAdornerPen != null)
					{
						selectedAdornerPen.Dispose();
						selectedAdornerPen = null;
					}

					if (textFormat != null)
					{
						textFormat.Dispose();
						textFormat = null;
					}

					if (horizonatlTextFormat != null)
					{
						horizonatlTextFormat.Dispose();
						horizonatlTextFormat = null;
					}

					#endregion // Cleaning Resources
				}

				// indicates that this object has been disposed
				this.isDisposed = true;
			}
			#endregion

			#endregion

			/// <summary>
			/// Supporting interface handling changes to the selection
			/// </summary>
			protected interface IObjectSelector
			{
				/// <summary>
				/// Selects the object at the specified point
				/// </summary>
				/// <param name="location">Point to hit test the objects</param>
				void SelectObjectAtPoint(Point location);
			}
		}
	}
}
