using System;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Internal;
using System.Globalization;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Object that allow retrieve whole stream of the chart packaged in TypeConverted way.
	/// </summary>
	public class SharpGraphPropertyHolder : IGraphItem, ICloneable
	{
		/// <summary>
		/// While true, requests to mark the holder dirty are ignored, so no invalidation happens;
		/// clearing the flag still applies.
		/// </summary>
		internal bool IsSupressInitialize;
		internal bool IsDesignMode;
		internal ISharpGraph control;//internal for usage in TXExpandableObjectConverter 
		private BackdropItem backdrop;
		private Border border;
		private Line seriesLine;
		private SeriesCollection series;
		private ChartAreasCollection chartAreas;
		private bool autoRefresh;
		private UIOptions uiOptions;
		private DeviceModes deviceMode;
		private GridLayout gridLayout;
		private LegendsCollection legends;
		private TitlesCollection titles;
		private ColorPalette colorPalette;

        public object Clone()
        {
			// The main chart object cannot be cloned, so any caller that falls back to
			// ICloneable.Clone gets NotSupportedException here.
			throw new NotSupportedException();
        }

        bool isDirty = true;
		private SharpGraphPropertyHolder()
		{
		}

		/// <summary>
		/// Construct a new SharpGraphPropertyHolder initialized with given control.
		/// This control can has null value, but some features will not work correctly in this case.
		/// </summary>
		/// <param name="control">Control to initialize</param>
		public SharpGraphPropertyHolder(ISharpGraph control)
		{
			this.control = control;
		}

		/// <summary>
		/// Graph items are attached to this holder and the method returns, so only other values
		/// mark the holder dirty directly.
		/// </summary>
		private void notifyOnAnyPropertyChange(object newValue)
		{
			if (newValue != null)
			{
				if (newValue is IGraphItem)
				{
					((IGraphItem)newValue).AttachParent(this);
					return;
				}
			}
			((IGraphItem)this).IsDirty = true;
		}

		bool IGraphItem.IsAttachable
		{
			get { return false; }
			set { }
		}

		IGraphItem IGraphItem.Parent
		{
            get { return null; }
        }

        void IGraphItem.AttachParent(IGraphItem parent)
        {
            throw new System.InvalidOperationException("Main chart object can't be attached to parent.");
        }


        bool IGraphItem.IsDirty
        {
            get {
                return isDirty;
            }
            set {

                // Only setting true is suppressed; setting false always reaches the field.
                if (value && IsSupressInitialize) { return; }
                // Needs a non-null control whenever AutoRefresh or IsDesignMode is on, because
                // Invalidate is called on it.
                if (value && (AutoRefresh || IsDesignMode))
                {
                    control.Invalidate();
                    if (IsDesignMode)
                    {
                        // Only in design mode is the control itself told that it has changed.
                        control.SetDirty(true);
                    }
                }
                isDirty = value;
            }
        }

        /// <summary>
        /// Gets or sets the background settings and control over its appearance.
        /// </summary>
        public BackdropItem Backdrop
        {
			get { return backdrop; }
            set
            {
                // Null is replaced by a default instance, so the getter never returns null after a
                // set.
                if (value == null)
                    value = new BackdropItem();

                this.backdrop = value;
                notifyOnAnyPropertyChange(value);
            }
        }

        /// <summary>
        /// Gets or sets the border settings and control over its appearance.
        /// </summary>
        public Border Border
        {
            get { return this.border; }
            set
            {
                if (value == null)
                    value = new Border();

                this.border = value;
                notifyOnAnyPropertyChange(value);
            }
        }

        /// <summary>
        /// Gets or sets the line settings and control over its appearance.
        /// </summary>
        public Line SeriesLine
        {
            get { return this.seriesLine; }
            set
            {
                if (value == null)
                    value = new Line();

                this.seriesLine = value;
                notifyOnAnyPropertyChange(value);
            }
        }

        /// <summary>
        /// Gets or sets the grid layout used for chart rendering on multiple devices modes.
        /// </summary>
        public GridLayout GridLayout
        {
            get { return this.gridLayout; }
            set
            {
                gridLayout = value;
                if (gridLayout == null)
                    gridLayout = new GridLayout();
                notifyOnAnyPropertyChange(value);
            }
        }

        /// <summary>
        /// Gets or sets the series collection.
        /// </summary>
        public SeriesCollection Series
        {
            get { return this.series; }
            set
            {
                // The collection properties reject null instead of substituting an empty
                // collection.
                if (value == null) throw new ArgumentNullException("Series");
                series = value;
                notifyOnAnyPropertyChange(value);
            }
        }

        /// <summary>
        /// Gets or sets the chart areas collection.
        /// </summary>
        public ChartAreasCollection ChartAreas
        {
            get { return this.chartAreas; }
            set
            {
                if (value == null) throw new ArgumentNullException("ChartAreas");
                this.chartAreas = value;
                notifyOnAnyPropertyChange(value);
            }
        }

        /// <summary>
        /// Gets or sets the legends collection.
        /// </summary>
        public LegendsCollection Legends
        {
            get { return this.legends; }
            set
            {
                if (value == null) throw new ArgumentNullException("Legends");
                this.legends = value;
                notifyOnAnyPropertyChange(value);
            }
        }

        /// <summary>
        /// Gets or sets the titles collection.
        /// </summary>
        public TitlesCollection Titles
        {
            get { return this.titles; }
            set
            {
                if (value == null) throw new ArgumentNullException("Titles");
                this.titles = value;
                notifyOnAnyPropertyChange(value);
            }
        }

        /// <summary>
        /// Get or set the mode that determine if chart should update itself after each property change.
        /// <para>Default value of this property for the main chart object is false.</para>
        /// </summary>
        public bool AutoRefresh
        {
            get { return this.autoRefresh; }
            set
            {
                if (autoRefresh != value)
                {
                    // The field is updated before the notification, so switching AutoRefresh to
                    // true invalidates the chart at once.
                    autoRefresh = value;
                    notifyOnAnyPropertyChange(value);
                }
            }
        }

		/// <summary>
		/// Gets or sets the properties of the chart that determine how UI is organized.
		/// </summary>
		public UIOptions UIOptions
		{
			get { return this.uiOptions; }
			set
			{
				if (uiOptions != value)
				{
					uiOptions = value;
					notifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the mode that the chart should render itself with.
		/// Allows to create a chart that will have different appearance on different devices.
		/// </summary>
		public DeviceModes DeviceMode
		{
			get { return this.deviceMode; }
			set
			{
				if (deviceMode != value)
				{
					deviceMode = value;
					notifyOnAnyPropertyChange(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the color palette used for colorizing chart.
		/// </summary>
		public ColorPalette ColorPalette
		{
			get { return this.colorPalette; }
			set
			{
				// Assigning the same palette instance does nothing, so series are not reconfigured
				// again.
				if (colorPalette != value)
				{
					colorPalette = value;

					// Series must already be assigned; each series rebuilds its custom properties
					// before the change notification goes out.
					foreach (Series series in this.Series)
					{
                        series.ReconfigureCustomProperties();
					}

					notifyOnAnyPropertyChange(value);
				}
			}
		}

        /// <summary>
        /// Gets the culture used for creation and display of the chart.
        /// </summary>
        public CultureInfo Culture
        {
            // Needs a non-null control.
            get { return control.GetCultureInfo(); }
        }
    }
}
