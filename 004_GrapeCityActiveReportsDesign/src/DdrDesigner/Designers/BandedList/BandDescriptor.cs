/*
 * Wraps one band of a banded list so a property grid can show and edit it. Initialize must run
 * first: it stores the owning designer and the band, then builds the style designer and adds
 * shadow entries that depend on the band's type. The simple layout setters write to the band
 * inside a ComponentUpdate scope on the parent list component. The Height setter also re-syncs the
 * list with its bands. GetPropertyOwner sends the type-specific entries to the band itself and all
 * other properties to this descriptor.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	#region BandDescriptor class
	/// <summary>
	/// Descriptor for band. Who controls size and location of band.
	/// </summary>
	internal sealed class BandDescriptor : ReportItemCustomTypeDescriptor, IReportItemChild
	{
		#region Constructors

		#endregion Constructors

		/// <summary>
		/// Set only by Initialize; every property, Parent and AddShadowProxies dereference these,
		/// so using the descriptor before Initialize throws a NullReferenceException.
		/// </summary>
		private BandedListDesigner _designer;
		private Band _band;

		#region Internal members

		/// <summary>
		/// Initialize descriptor.
		/// </summary>
		/// <param name="designer">Designer ref.</param>
		/// <param name="band">Band this descriptor has ability to work with.</param>
		internal void Initialize(BandedListDesigner designer, Band band)
		{
			_designer = designer;
			_band = band;
			// The style designer is built on the band's Style with the empty StylesArray.
			// RegisterStyles and AddShadowProxies then run against the parent component.
			_styleDesigner = new StyleDesigner(_band.Style, StyleProperties, false);
			RegisterStyles(designer != null ? ((ReportComponentDesigner)designer).Component : designer as IComponent);
			AddShadowProxies(designer.Component);
		}

		internal BandedListDesigner BandedListDesigner => _designer;
		#endregion Internal members

		#region IReportItemChild members

		/// <summary>
		/// The banded list component that owns this band, taken from the designer rather than from
		/// the band.
		/// </summary>
		public ReportItem Parent => _designer.Component;
		#endregion IReportItemChild members

		#region Properties

		/// <summary>
		/// BandDescriptor Band property.
		/// </summary>
		internal Band Band => _band;

		/// <summary>
		/// A single shared empty array, so the style designer exposes no style properties for
		/// bands.
		/// </summary>
		private static readonly Styles[] StylesArray = new Styles[] { };
		protected override Styles[] StyleProperties => StylesArray;

		private StyleDesigner _styleDesigner;
		public override StyleDesigner StyleDesigner => _styleDesigner;
		#endregion Properties

		#region Public Properties

		[ShadowProperty("PropertyBandKeepTogether", "PropertyBandKeepTogetherDescription"),  Category("Layout")]
		private bool KeepTogether
		{
			get
			{
				return _band.KeepTogether;
			}
			set
			{
				// The update scope is on the parent list component, not the band, so the change is
				// grouped with the list that contains it.
				using (new ComponentUpdate(_designer.Component))
				{
					_band.KeepTogether = value;
				}
			}
		}

		[ShadowProperty("PropertyAction", "PropertyActionDescription"),  TypeConverter(typeof(ActionRootConverter)), Editor(typeof(ActionUITypeEditor<BandDescriptor>), typeof(UITypeEditor))]
		public PageReportModel.Action Action => _band.Action;

		[ShadowProperty("PropertyVisibility", "PropertyVisibilityDescription"),  LocalizedCategory("Layout")]
		private DesignVisibility Visibility
		{
			// Builds a new DesignVisibility on each read. The setter copies Hidden and ToggleItem
			// back inside one update scope.
			get { return new DesignVisibility(_band.Hidden, _band.ToggleItem);  }
			set
			{
				using (new ComponentUpdate(_designer.Component))
				{
					_band.Hidden = value.Hidden;
					_band.ToggleItem = value.ToggleItem;
				}
			}
		}

		[ShadowProperty("PropertyBandCanGrow", "PropertyBandCanGrowDescription"),  Category("Layout")]
		private bool CanGrow
		{
			get
			{
				return _band.CanGrow;
			}
			set
			{
				using (new ComponentUpdate(_designer.Component))
				{
					_band.CanGrow = value;
				}
			}
		}

		[ShadowProperty("PropertyBandCanShrink", "PropertyBandCanShrinkDescription"),  Category("Layout")]
		private bool CanShrink
		{
			get
			{
				return _band.CanShrink;
			}
			set
			{
				using (new ComponentUpdate(_designer.Component))
				{
					_band.CanShrink = value;
				}
			}
		}

		[ShadowProperty("PropertyBandHeight", "PropertyBandHeightDescription"),  Category("Layout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Length Height
		{
			get
			{
				return _band.Height;
			}
			set
			{
				// If the band's glyph behaviour refuses the move, the new height is dropped
				// silently without raising an error.
				if (!_designer.ControlGlyph.Behavior.CanMoveGlyph(_designer.ControlGlyph))
				{
					return;
				}
				// Skipping an unchanged height avoids opening an update scope and running a full
				// list resync for nothing.
				if (_band.Height == value)
					return;
				using (new ComponentUpdate(_designer.Component))
				{
					// The height is written before the sync so that SynchronizeBandedListWithBands
					// sees the new value.
					_band.SetHeight(value);
					_designer.SynchronizeBandedListWithBands(true, true);
				}
			}
		}
		#endregion Public Properties

		#region Private methods
		/// <summary>
		/// Adds entries keyed by property name, chosen by band type. A DetailBand gets
		/// BreakLocation and NewPage. A HeaderFooterBand gets RepeatOnNewPage, and also
		/// PageBreakAtStart and PageBreakAtEnd unless the report is a dashboard. For example, a
		/// footer band in a non-dashboard report ends with four entries once PrintAtBottom is
		/// added.
		/// </summary>
		private void AddShadowProxies(IComponent component)
		{
			if (_band is DetailBand)
			{
				ShadowProperties["BreakLocation"] = new ShadowProperty(
					TypeDescriptor.CreateProperty(typeof(DetailBand), "BreakLocation", typeof(BreakLocation),
						new Attribute[]
							{
								Categories.Layout, new DescriptionAttribute(CommonResources.PropertyPageBreakLocationDescription)
								}), CommonResources.PropertyPageBreakLocation, false);

				ShadowProperties["NewPage"] = new ShadowProperty(
					TypeDescriptor.CreateProperty(typeof(DetailBand), "NewPage", typeof(StartNewPage),
						new Attribute[]
							{
								Categories.Layout, new DescriptionAttribute(Ddr.PropertyNewPageDescription)
								}), Ddr.PropertyNewPage, false);
			}

			if (_band is HeaderFooterBand)
			{
				ShadowProperties["RepeatOnNewPage"] = new ShadowProperty(
					TypeDescriptor.CreateProperty(typeof(HeaderFooterBand), "RepeatOnNewPage", typeof(bool),
						new Attribute[]
							{
								Categories.Layout, new DescriptionAttribute(CommonResources.PropertyBandRepeatOnNewPageDescription),
							new DefaultValueAttribute(DesignerDefaults.RepeatOnNewPage)
								}), CommonResources.PropertyBandRepeatOnNewPage, false);
				// The page-break entries are left out for dashboard reports.
				if (!DesignerUtilities.IsDashboardReport(component))
				{
					ShadowProperties["PageBreakAtStart"] = new ShadowProperty(
						TypeDescriptor.CreateProperty(typeof(HeaderFooterBand), "PageBreakAtStart", typeof(bool),
							new Attribute[]
							{
								Categories.Layout, new DescriptionAttribute(Ddr.PropertyBandPageBreakAtStartDescription),
								new DefaultValueAttribute(DesignerDefaults.PageBreakAtStart)
							}), CommonResources.PropertyBandPageBreakAtStart, false);

					ShadowProperties["PageBreakAtEnd"] = new ShadowProperty(
						TypeDescriptor.CreateProperty(typeof(HeaderFooterBand), "PageBreakAtEnd", typeof(bool),
							new Attribute[]
							{
								Categories.Layout, new DescriptionAttribute(Ddr.PropertyBandPageBreakAtEndDescription),
								new DefaultValueAttribute(DesignerDefaults.PageBreakAtEnd)
							}), CommonResources.PropertyBandPageBreakAtEnd, false);
				}
			}

			// Only footer bands get PrintAtBottom; header bands do not.
			if (_band != null && _band is HeaderFooterBand && ((HeaderFooterBand)_band).BandType == BandType.FooterBand)
			{
				ShadowProperties["PrintAtBottom"] = new ShadowProperty(
					TypeDescriptor.CreateProperty(typeof(HeaderFooterBand), "PrintAtBottom", typeof(bool),
						new Attribute[]
							{
								Categories.Layout, new DescriptionAttribute(CommonResources.PropertyBandPrintAtBottomDescription),
								new DefaultValueAttribute(DesignerDefaults.PrintAtBottom)
								}), CommonResources.PropertyBandPrintAtBottom, false);
			}
		}
		#endregion Private methods

		#region Public methods

		/// <summary>
		/// Writes the height directly, with no glyph check, update scope or list resync, so the
		/// caller must handle those.
		/// </summary>
		internal void SetHeight(Length height)
		{
			_band.SetHeight(height);
		}

		#region Description Property section
		/// <summary>
		/// The six names match the keys added in AddShadowProxies. Those descriptors were created
		/// on DetailBand or HeaderFooterBand, so their owner must be the band instance. Any new
		/// shadow entry needs its name added here too. Every other descriptor is owned by this
		/// object.
		/// </summary>
		public override object GetPropertyOwner(PropertyDescriptor pd)
		{
			if (pd != null && (pd.Name == "RepeatOnNewPage"
				|| pd.Name == "PrintAtBottom"
				|| pd.Name == "PageBreakAtStart"
				|| pd.Name == "PageBreakAtEnd"
				|| pd.Name == "BreakLocation"
				|| pd.Name == "NewPage"))
				return _band;
			else
				return this;
		}
		#endregion Description Property section

		#endregion Public methods
	}
	#endregion BandDescriptor class
}
