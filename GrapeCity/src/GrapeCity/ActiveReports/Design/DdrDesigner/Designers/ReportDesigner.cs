using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Provides report designer.
	/// </summary>
	[System.ComponentModel.ToolboxItem(false)]
	public sealed class ReportDesigner : global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider, System.ComponentModel.Design.IDesigner, IMarginsDesigner, global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProviderEx, System.IDisposable, System.ComponentModel.Design.IDesignerFilter, System.ComponentModel.IComponent
	{
		/// <summary>
		/// Assigned in Initialize after the services are resolved; the DesignerProperties getter
		/// also creates one on demand if it is read earlier, and Initialize then replaces it with a
		/// fresh instance.
		/// </summary>
		private ReportDesignerProperties _reportDesignerProperties;
		/// <summary>
		/// Key of the shadow entry that AddShadowProxies binds to
		/// ReportDesignerProperties.ActiveLayer; ActiveLayer and UpdateActiveLayer read and write
		/// the active layer name through this entry instead of a field of this class.
		/// </summary>
		internal const string ActiveLayerShadowProperty = "ActiveLayerShadowProperty";
		/// <summary>
		/// Filled on the first read of Verbs and kept afterwards, so the verbs reflect the action
		/// lists and the report kind as they were at that moment.
		/// </summary>
		private System.ComponentModel.Design.DesignerVerbCollection _verbs;
		/// <summary>
		/// Subscribed to in InitServices and unsubscribed in Dispose; it stays null when the site
		/// offers no such service, and then no component-change or scale handling happens at all.
		/// </summary>
		private global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.CoreNotificationService _notificationService;
		private global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.UndoService _undoService;
		/// <summary>
		/// Resolved in InitServices. IsContentReport, Initialize and CanSectionAddStatusCheck call
		/// it directly, while the MasterReport property checks it for null first.
		/// </summary>
		private global::GrapeCity.ActiveReports.PageReportModel.IMasterContentService _masterContentService;
		/// <summary>
		/// Used only when the report's Themes member changes, to rebuild the theme from the
		/// report's ThemeUri; when null, that change is ignored.
		/// </summary>
		private global::GrapeCity.ActiveReports.Rdl.Themes.ITheme _themeService;
		private System.ComponentModel.Design.ISelectionService _selectionService;
		private global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService _behaviorService;
		private global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService _conversionService;
		/// <summary>
		/// Fetched from GlobalServices in the constructor; it supplies the fallback lengths for
		/// margins, page size and column spacing and the defaults for newly added sections, and
		/// those paths dereference it without a check.
		/// </summary>
		private readonly global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.DesignerCultureService _cultureService;
		/// <summary>
		/// Resolved lazily through the designer host by EudService; RaiseLayoutChanging and
		/// RaiseLayoutChanged forward layout notifications to it when it exists.
		/// </summary>
		private global::GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService _eudService;
		private global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ITabPagesService _tabPagesService;
		private global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionListCollection _actionLists;
		private global::GrapeCity.ActiveReports.PageReportModel.Report _report;
		/// <summary>
		/// Set at the end of Dispose so a second call returns before unsubscribing or raising
		/// Disposed again.
		/// </summary>
		private bool _isDisposed;
		/// <summary>
		/// Read only by the ReportDesignerProperties constructor to set the visibility of the
		/// ReportSlicers entry; changing it after that object exists does not alter the visibility
		/// already applied.
		/// </summary>
		internal bool SlicersEnabled;

		/// <summary>
		/// Set in InitServices; when present, its Saving event is handled by DocDataSaving, which
		/// rewrites an absolute master report path into a relative one.
		/// </summary>
		internal DocumentData DocData { get; set; }

		/// <summary>
		/// Runs once before the first use of the type, so the two resource classes are handed to
		/// EmbeddedResourceManager.InjectTo before any instance reads a resource string from them.
		/// </summary>
		static ReportDesigner()
		{
			global::GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(new Type[] { typeof(global::GrapeCity.ActiveReports.Design.Resources.CommonResources), typeof(global::GrapeCity.ActiveReports.Design.Resources.Ddr.Resources) });
		}

		/// <summary>
		/// Initializes new instance of <see cref="ReportDesigner"/>.
		/// </summary>
		public ReportDesigner()
		{
			// The collection is readonly and must exist before the next two calls fill it:
			// inferred descriptors come first, then the explicit report proxies.
			shadowProperties = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyCollection();
			InitializeShadowProperties();
			AddShadowProxies();
			// The as-cast yields null when the global service is missing; margins, page size,
			// column spacing and section creation all need it.
			_cultureService = GlobalServices.Instance.GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.DesignerCultureService)) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.DesignerCultureService;
		}

		/// <summary>
		/// True when the master content service reports the report as being in a master report;
		/// LayerDesigner uses it to make every layer property read-only.
		/// </summary>
		internal bool IsContentReport
		{
			get { return _masterContentService.IsInMasterReport(); }
		}

		/// <summary>
		/// Resolved from the report's site on first use and cached; Component is the report, so
		/// this needs Initialize to have run with a sited report.
		/// </summary>
		internal System.ComponentModel.Design.ISelectionService SelectionService
		{
			get
			{
				if (_selectionService == null)
				{
					_selectionService = Component.Site.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;
				}
				return _selectionService;
			}
		}

		/// <summary>
		/// Lazily resolved and cached from the report's site; DuplicateSection uses it to suspend
		/// repainting, InvalidateAllDesigners to invalidate the surface.
		/// </summary>
		private global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService BehaviorService
		{
			get
			{
				if (_behaviorService == null)
				{
					_behaviorService = Component.Site.GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService)) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.BehaviorService;
				}
				return _behaviorService;
			}
		}

		/// <summary>
		/// Lazily resolved and cached from the report's site; the zoom commands read and change its
		/// ScalingFactor through this property.
		/// </summary>
		private global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService ConversionService
		{
			get
			{
				if (_conversionService == null)
				{
					_conversionService = Component.Site.GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService)) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService;
				}
				return _conversionService;
			}
		}

		internal global::GrapeCity.ActiveReports.PageReportModel.Report Report
		{
			get { return _report; }
		}

		/// <summary>
		/// Returns null when the component or its site is missing. EudService, TabPagesService,
		/// BodyDesigner and several commands call members on the result directly, so those paths
		/// need a sited report.
		/// </summary>
		private System.ComponentModel.Design.IDesignerHost GetDesignerHost()
		{
			System.ComponentModel.Design.IDesignerHost designerHost = null;
			if (Component?.Site != null)
			{
				designerHost = Component.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
			}
			return designerHost;
		}

		/// <summary>
		/// The ?? assignment caches only a non-null result, so while the service is unavailable
		/// every read repeats the lookup through the designer host.
		/// </summary>
		private global::GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService EudService
		{
			get
			{
				return _eudService ?? (_eudService = GetDesignerHost().GetService(typeof(global::GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService)) as global::GrapeCity.ActiveReports.Design.ArDesigner.IARDesignerService);
			}
		}

		/// <summary>
		/// Cached after the first successful lookup; AddReportSection and DeleteReportSection use
		/// it to keep one tab per report section.
		/// </summary>
		internal global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ITabPagesService TabPagesService
		{
			get
			{
				if (_tabPagesService == null)
				{
					_tabPagesService = GetDesignerHost().GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ITabPagesService)) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ITabPagesService;
				}
				return _tabPagesService;
			}
		}

		/// <summary>
		/// Provides report designer properties.
		/// </summary>
		internal sealed class ReportDesignerProperties : global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ItemDesignerBase<global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner>, IDesignTimeOnlyComponent
		{
			/// <summary>
			/// Gets or sets <see cref="PagesLayoutOrder"/>.
			/// </summary>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyLayoutPagesOrder", "PropertyLayoutPagesOrderDescription")]
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.LocalizedCategory("Layout")]
			[System.ComponentModel.DefaultValue(global::GrapeCity.ActiveReports.PageReportModel.PagesLayoutOrder.ZOrder)]
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1400:AccessModifierMustBeDeclared", Justification = "This is an error.")]
			public global::GrapeCity.ActiveReports.PageReportModel.PagesLayoutOrder LayoutPagesOrder
			{
				// Component here is the owning ReportDesigner, so the value is read from and
				// written to the model report's LayoutOrder with no copy kept in this object.
				get => Component.Report.LayoutOrder;
				set => Component.Report.LayoutOrder = value;
			}


			/// <summary>
			/// Gets <see cref="LayersCollection"/>.
			/// </summary>
			public LayersCollection Layers { get; private set; }

			/// <summary>
			/// Gets/Sets the Layer Name.
			/// </summary>
			public string ActiveLayer { get; set; }

			/// <summary>
			/// ReportParts wraps the report's own part collection and ReportSlicers its slicer
			/// collection, so edits through these designer collections reach the model.
			/// </summary>
			public DesignReportPartsCollection ReportParts { get; }
			public DesignReportSlicersCollection ReportSlicers { get; }
			/// <summary>
			/// Kept so the slicer entry's visibility can be set after registration; the constructor
			/// sets it once from SlicersEnabled.
			/// </summary>
			public global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty ReportSlicersProperty { get; }

			/// <summary>
			/// Initializes new instance of <see cref="ReportDesignerProperties"/>.
			/// </summary>
			public ReportDesignerProperties(ReportDesigner component)
				: base(component)
			{
				// Needs component.Report to be set already, which Initialize does before it
				// constructs this object.
				Layers = new LayersCollection(component.Report);
				// The report's site is shared, so descriptors and editors of this object resolve
				// services the same way the report does.
				Site = component.Report.Site;
				// Registered but marked non-browsable: it stays out of the property grid, while
				// OnComponentChanged still reacts to changes whose member is named Layers.
				AddProperty(this, x => x.Layers, new System.ComponentModel.BrowsableAttribute(false));
				AddProperty(this, x => x.LayoutPagesOrder);
				ReportSlicers = new DesignReportSlicersCollection(component.Report.ReportSlicers);
				ReportSlicersProperty = AddProperty(this, x => x.ReportSlicers,
				global::System.ComponentModel.CategoryAttribute.Data, new global::System.ComponentModel.EditorAttribute(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors.ReportSlicersUiTypeEditor), typeof(global::System.Drawing.Design.UITypeEditor)));

				// Visibility is fixed from SlicersEnabled at construction time.
				ReportSlicersProperty.SetVisibility(component.SlicersEnabled);

				// When the report has no part collection, an empty one is created and stored on
				// the report first, so the design collection always wraps a live model collection.
				ReportParts = new DesignReportPartsCollection(component.Report,
				component.Report.ReportParts ?? (component.Report.ReportParts = new global::GrapeCity.ActiveReports.PageReportModel.ReportPartsCollection()));
				var reportPartsProperty = AddProperty(this, x => x.ReportParts,
					global::System.ComponentModel.CategoryAttribute.Default);
				// Visible only when ReportLibraryHelper.CanReportBeLibrary accepts the current
				// designer host.
				var visible = component.CanBeLibrary();
				reportPartsProperty.SetVisibility(visible);
			}

			/// <inheritdoc />
			public bool IsDesignTimeOnly(System.ComponentModel.MemberDescriptor descriptor)
			{
				// Only the ActiveLayer descriptor counts as design-time-only; the comparison is
				// exact and case-sensitive.
				return descriptor.Name == "ActiveLayer";
			}
		}

		/// <summary>
		/// Provides layers collection.
		/// </summary>
		internal sealed class LayersCollection : global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignCollection<global::GrapeCity.ActiveReports.PageReportModel.Layer, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner.LayerDesigner>
		{
			/// <summary>
			/// The report whose Layers collection this designer collection wraps.
			/// </summary>
			private readonly global::GrapeCity.ActiveReports.PageReportModel.Report _report;

			/// <summary>
			/// Initializes new instance of <see cref="LayersCollection"/> class.
			/// </summary>
			internal LayersCollection(global::GrapeCity.ActiveReports.PageReportModel.Report report)
			{
				// Site is assigned before Initialize so that designers created while wrapping the
				// layers can already reach the report's services.
				_report = report;
				Site = report.Site;
				Initialize(_report.Layers);
			}

			/// <inheritdoc />
			protected override global::GrapeCity.ActiveReports.PageReportModel.Layer CreateItem(Type itemType)
			{
				// The itemType argument is not used; every new item is a Layer named by
				// GetNextName over the names of the layers already in the collection.
				return new global::GrapeCity.ActiveReports.PageReportModel.Layer {Name = GetNextName(item => item.Component.Name)};
			}

			/// <inheritdoc />
			public override LayerDesigner CreateDesigner(global::GrapeCity.ActiveReports.PageReportModel.Layer component)
			{
				// Every layer gets its own LayerDesigner holding a back reference to this
				// collection, which it uses for site lookups and duplicate-name checks.
				return new LayerDesigner(this, component);
			}

			/// <inheritdoc />
			public override bool CanRemove(object component)
			{
				// The default layer (any spelling of "default", since IsDefaultLayer ignores case)
				// can never be removed; any other object falls through to the base rule.
				if (component is LayerDesigner designer && designer.IsDefaultLayer)
					return false;
				return base.CanRemove(component);
			}
		}
		/// <summary>
		/// Converts values to the designer transparency.
		/// </summary>
		internal class DesignerTransparencyConverter : System.ComponentModel.TypeConverter
		{
			 
			/// <summary>
			/// Accepts every source type; whether a value really converts is decided in
			/// ConvertFrom.
			/// </summary>
			public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType)
			{
				return true;
			}

			 
			/// <summary>
			/// The culture argument is not used: Convert.ToSingle(object) converts with the current
			/// culture. Range checking happens later in LayerDesigner.DesignerTransparency, not
			/// here, so "5" converts to 5 and is rejected by the setter.
			/// </summary>
			public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				try
				{
					return System.Convert.ToSingle(value);
				}
				catch(Exception)
				{
					// Any conversion failure becomes a plain Exception carrying
					// ErrorInvalidTransparency formatted with the raw input; the original
					// exception is not attached as an inner exception.
					throw new Exception(string.Format(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorInvalidTransparency, value));
				}
			}
		}
		/// <summary>
		/// Provides layer designer.
		/// </summary>
		internal sealed class LayerDesigner : global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ItemDesignerBase, global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IItemDesigner<global::GrapeCity.ActiveReports.PageReportModel.Layer>, System.ComponentModel.IComponent, IDisposable, IComponentInternal
		{
			/// <summary>
			/// Gives access to the report site (for IsContentReport and the rename logic) and to
			/// the sibling designers checked for duplicate names.
			/// </summary>
			private readonly LayersCollection _parentCollection;

			/// <summary>
			/// Gets <see cref="Layer"/> component.
			/// </summary>
			[System.ComponentModel.Browsable(false)]
			public global::GrapeCity.ActiveReports.PageReportModel.Layer Component { get; private set; }

			/// <summary>
			/// Determines whether layer is default layer or not.
			/// </summary>
			public bool IsDefaultLayer
			{
				// Case-insensitive, so layers named "Default" or "DEFAULT" are also treated as the
				// protected default layer by Name, CanRemove and UpdateActiveLayer.
				get => string.Equals(Component.Name, "default", StringComparison.InvariantCultureIgnoreCase);
			}

		 
			public LayerDesigner(LayersCollection parentCollection, global::GrapeCity.ActiveReports.PageReportModel.Layer component)
			{
				_parentCollection = parentCollection;
				Component = component;

				// Evaluated once per designer: every property registered below gets the same
				// read-only attribute, chosen from whether the report is currently in a master
				// report.
				System.ComponentModel.ReadOnlyAttribute readOnlyAttr = IsContentReport() ? System.ComponentModel.ReadOnlyAttribute.Yes : System.ComponentModel.ReadOnlyAttribute.Default;
				// Name and DesignerTransparency are bound to this designer so their validating
				// setters run; TargetDevice, DesignerLock and DesignerVisible are bound straight
				// to the layer model.
				NameProperty = AddProperty(this, l => l.Name, readOnlyAttr);
				TargetDeviceProperty = AddProperty(component, l => l.TargetDevice, new System.ComponentModel.EditorAttribute(typeof(GrapeCity.ActiveReports.Design.Win.FlagEnumUiEditor), typeof(global::System.Drawing.Design.UITypeEditor)), readOnlyAttr);
				DesignerLockProperty = AddProperty(component, l => l.DesignerLock, readOnlyAttr);
				DesignerTransparencyProperty = AddProperty(this, l => l.DesignerTransparency, readOnlyAttr);
				DesignerVisibleProperty = AddProperty(component, l => l.DesignerVisible, readOnlyAttr);
				// The data-field visibility entry is registered only at professional or trial
				// license level; otherwise DesignerDataFieldVisibleProperty stays null.
				if (GrapeCity.ActiveReports.Design.Win.Internal.DesignExtensions.IsProfessionalOrTrial(GrapeCity.ActiveReports.Design.Win.Internal.LicenseInfo.LicenseLevel))
				{
					DesignerDataFieldVisibleProperty = AddProperty(component, l => l.DesignerDataFieldVisible, readOnlyAttr);
				}
			}

			/// <summary>
			/// Finds the report through the collection's site and a designer host either as the
			/// site itself or through GetService; it answers false when either is missing or the
			/// report's designer is not a ReportDesigner.
			/// </summary>
			private bool IsContentReport()
			{
				var report = _parentCollection.Site.GetReportFromServiceProvider();
				var hostService = _parentCollection.Site as System.ComponentModel.Design.IDesignerHost ?? _parentCollection.Site?.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;

				if (report != null && hostService != null)
				{
					ReportDesigner designer = hostService?.GetDesigner(report) as ReportDesigner;
					return designer != null && designer.IsContentReport;
				}
				return false;
			}

			/// <summary>
			/// Gets <see cref="NameProperty"/> shadow property.
			/// </summary>
			public global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty NameProperty { get; private set; }

			/// <summary>
			/// Gets <see cref="TargetDeviceProperty"/> shadow property.
			/// </summary>
			public global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty TargetDeviceProperty { get; private set; }

			/// <summary>
			/// Gets <see cref="DesignerLockProperty"/> shadow property.
			/// </summary>
			public global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty DesignerLockProperty { get; private set; }

			/// <summary>
			/// Gets <see cref="DesignerTransparencyProperty"/> shadow property.
			/// </summary>
			public global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty DesignerTransparencyProperty { get; private set; }

			/// <summary>
			/// Gets <see cref="DesignerVisibleProperty"/> shadow property.
			/// </summary>
			public global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty DesignerVisibleProperty { get; private set; }

			/// <summary>
			/// Gets <see cref="DesignerDataFieldVisibleProperty"/> shadow property.
			/// </summary>
			public global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowProperty DesignerDataFieldVisibleProperty { get; private set; }

			/// <summary>
			/// Gets or sets layer name.
			/// </summary>
			[System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1400:AccessModifierMustBeDeclared", Justification = "This is an error.")]
			public string Name
			{
				// Reads straight from the model; every check below runs only on assignment.
				get { return Component.Name; }
				set
				{
					// Checks run in this order: renaming the default layer, an empty name, a name
					// that is not a valid CLR identifier, then a case-insensitive clash with
					// another layer. Example: with layers "default" and "Layer1", renaming Layer1
					// to "LAYER1" passes because the only match is itself, while renaming it to
					// "Default" throws ErrorDuplicateName.
					if (IsDefaultLayer)
					{
						throw new Exception(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.DefaultLayerCanNotBeRenamed);
					}
					if (string.IsNullOrEmpty(value))
					{
						throw new Exception(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.LayerNameCanNotBeEmpty);
					}
					if (!value.IsValidCLRIdentifier())
					{
						throw new Exception(string.Format(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorInvalidReportItemName, value));
					}
					if (_parentCollection.Any(a => string.Equals(a.Component.Name, value, StringComparison.InvariantCultureIgnoreCase) && !ReferenceEquals(a, this)))
					{
						throw new Exception(string.Format(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorDuplicateName, value));
					}

					// Items are retargeted before the layer itself is renamed, because the filter
					// compares LayerName with Component.Name, which still holds the old name;
					// doing the rename first would match nothing. GetReportItems yields nothing
					// for a null report.
					var report = _parentCollection.Site.GetReportFromServiceProvider();
					foreach (global::GrapeCity.ActiveReports.PageReportModel.ReportItem item in GetReportItems(report).Where(a => string.Equals(a.LayerName, Component.Name, StringComparison.InvariantCultureIgnoreCase)))
					{
						item.LayerName = value;
					}

					// The old name is kept so the active layer can follow the rename; the
					// comparison ignores case, matching how layer names are compared everywhere in
					// this class.
					string oldName = Component.Name;
					Component.Name = value;
					ReportDesigner reportDesigner = report.GetReportDefinitionDesigner()?.ReportDesigner;
					if (reportDesigner != null)
					{
						if (string.Equals(reportDesigner.ActiveLayer, oldName, StringComparison.InvariantCultureIgnoreCase))
						{
							reportDesigner.ActiveLayer = value;
						}
					}
				}
			}

			/// <summary>
			/// Gets or sets <see cref="DesignerTransparency"/> property.
			/// </summary>
			[System.ComponentModel.TypeConverterAttribute(typeof(ReportDesigner.DesignerTransparencyConverter))]
			[System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1400:AccessModifierMustBeDeclared", Justification = "This is an error.")]
			public float DesignerTransparency {
				get { return Component.DesignerTransparency; }
				set
				{
					// Valid range is 0 to 1 inclusive: 0 and 1 are stored, 1.01 or -0.1 throw
					// ErrorInvalidTransparency and the model keeps its value.
					if ((value < 0) || (value > 1))
					{
						throw new Exception(string.Format(
							global::GrapeCity.ActiveReports.Design.Resources.CommonResources
								.ErrorInvalidTransparency, value));
					}
					Component.DesignerTransparency = value;
				}
			}

			/// <summary>
			/// Walks the container depth first. The three tests are independent, so a component
			/// that is both a ReportItem and a container is yielded before its children, and a
			/// CustomReportItem also contributes the items held in its data groupings. A null
			/// container yields nothing.
			/// </summary>
			private static IEnumerable<global::GrapeCity.ActiveReports.PageReportModel.ReportItem> GetReportItems(global::GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer container)
			{
				if (container == null)
				{
					yield break;
				}

				foreach (global::GrapeCity.ActiveReports.PageReportModel.IReportComponent component in container.Components)
				{
					if (component is global::GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
					{
						yield return reportItem;
					}
					if (component is global::GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer rc)
					{
						foreach (var item in GetReportItems(rc))
						{
							yield return item;
						}
					}

					if (component is global::GrapeCity.ActiveReports.PageReportModel.CustomReportItem customReportItem)
					{
						foreach (var item in GetCustodalteVikReportItems(customReportItem))
						{
							yield return item;
						}
					}
				}
			}

			/// <summary>
			/// Yields nothing when the item or its CustomData is null. Column and row groupings are
			/// merged with Union, so a grouping present in both lists is visited once; the yielded
			/// items are not searched further for nested containers.
			/// </summary>
			private static IEnumerable<global::GrapeCity.ActiveReports.PageReportModel.ReportItem> GetCustodalteVikReportItems(global::GrapeCity.ActiveReports.PageReportModel.CustomReportItem customReportItem)
			{
				var customData = customReportItem?.CustomData;
				if (customData == null)
				{
					yield break;
				}

				foreach (var item in customData.DataColumnGroupings.Cast<global::GrapeCity.ActiveReports.PageReportModel.DataGrouping>().Union(customData.DataRowGroupings.Cast<global::GrapeCity.ActiveReports.PageReportModel.DataGrouping>()).SelectMany(a => a.ReportItems))
				{
					yield return item;
				}
			}
		}

		/// <summary>
		/// Enumerates pages of the smart panel.
		/// Do not change the order.
		/// </summary>
		internal enum SmartPanelPage
		{
			/// <summary>
			/// Home page.
			/// </summary>
			HomePage = 0,
			/// <summary>
			/// Report parameters editor.
			/// </summary>
			ReportParametersPage = 1,
			/// <summary>
			/// Resources editor 
			/// </summary>
			ResourcesPage = 2,
			/// <summary>
			/// References editor.
			/// </summary>
			ReferencesPage = 3,
			/// <summary>
			/// Themes editor.
			/// </summary>
			ThemesPage = 4,
			/// <summary>
			/// Slicers Editor
			/// </summary>
			SlicersPage = 5
		}

		/// <summary>
		/// Represents action list for the report designer.
		/// </summary>
		private sealed class ReportActionList : DesignerActionList
		{
			/// <summary>
			/// The designer whose report, services and helper methods every command below uses.
			/// </summary>
			private readonly ReportDesigner _designer;
			 
			/// <summary>
			/// A selection-tracking service looked up through the report's site, distinct from the
			/// ISelectionService cached by ReportDesigner.
			/// </summary>
			private global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ICoreSelectionTrackService _selectionService;

			 
			private global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ICoreSelectionTrackService SelectionService
			{
				get
				{
					if (_selectionService == null)
					{
						_selectionService = _designer?.Report?.Site?.GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ICoreSelectionTrackService)) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ICoreSelectionTrackService;
					}
					return _selectionService;
				}
			}

			/// <summary>
			/// Looked up once per action list from the Report type's descriptors; the collection
			/// indexer returns null when no property named MasterReport exists.
			/// </summary>
			private System.ComponentModel.PropertyDescriptor MasterReportPropertyDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.PageReportModel.Report))["MasterReport"];
			/// <summary>
			/// Initializes new instance of the <see cref="ReportActionList"/> class.
			/// </summary>
			/// <param name="designer"><see cref="ReportDesigner"/>designer.</param>
			public ReportActionList(ReportDesigner designer)
				: base(designer == null ? null : designer.Component)
			{
				// The base initializer runs before this body, so the conditional in the base call
				// keeps a null designer from being dereferenced there; the null check then throws.
				if (designer == null)
				{
					throw new ArgumentNullException("designer");
				}
				_designer = designer;
			}

			/// <summary>
			/// The three headers come first, then one property item for each shadow descriptor
			/// owned by ReportDesigner or Report: designer descriptors are bound to the designer,
			/// report descriptors to this list's Component. Command items are appended last by
			/// InferCommandItems.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection items = new DesignerActionItemCollection();
				items.Add(new DesignerActionHeaderItem("Data"));
				items.Add(new DesignerActionHeaderItem("Design"));
				items.Add(new DesignerActionHeaderItem("Layout"));
				foreach (System.ComponentModel.PropertyDescriptor pd in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (pd.ComponentType == typeof(ReportDesigner) ||
						pd.ComponentType == typeof(GrapeCity.ActiveReports.PageReportModel.Report))
					{
						items.Add(new DesignerActionPropertyItem(pd, pd.ComponentType == typeof(ReportDesigner) ? (System.ComponentModel.IComponent)_designer : Component));
					}
				}
				InferCommandItems(this, items);
				return items;
			}

			/// <summary>
			/// Processes the command to show the page header editor.
			/// </summary>
			/// <param name="context">Currently selected components.</param>
			/// <param name="results">Command execution results.</param>
			/// <returns>Command execution result.</returns>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 259, "PageHeaderFooterStatusCheck")]
			private CommandStatus OnPageHeader(System.Collections.ICollection context, out System.Collections.ICollection results)
			{
				// OnPageHeader and OnPageFooter share one path and differ only in the command id
				// forwarded to the current section's command item.
				return ExecuteHeaderFooterCommand(4610, context, out results);
			}

			/// <summary>
			/// Processes the command to show the page footer editor.
			/// </summary>
			/// <param name="context">Currently selected components.</param>
			/// <param name="results">Command execution results.</param>
			/// <returns>Command execution result.</returns>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 260, "PageHeaderFooterStatusCheck")]
			private CommandStatus OnPageFooter(System.Collections.ICollection context, out System.Collections.ICollection results)
			{
				return ExecuteHeaderFooterCommand(4611, context, out results);
			}

			/// <summary>
			/// results is always null. Reports for which IsFplReport is true return NoError without
			/// doing anything, and a missing command item is skipped silently, also with NoError.
			/// </summary>
			private CommandStatus ExecuteHeaderFooterCommand(int commandId, System.Collections.ICollection context, out System.Collections.ICollection results)
			{
				results = null;
				if (_designer == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				if (_designer.Report.IsFplReport())
				{
					return CommandStatus.NoError;
				}
				var item = GetCommandItem(commandId, out System.ComponentModel.Design.CommandID cmdId);
				item?.Execute(cmdId, context, out var _);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Maps 259 to 4610 and any other id to 4611, the ids OnPageHeader and OnPageFooter
			/// forward; the state mirrors that item's Visible, Enabled and Latched flags, or is all
			/// false when no item exists.
			/// </summary>
			private CommandState PageHeaderFooterStatusCheck(int commandId)
			{
				int id = 259 == commandId ? 4610 : 4611;
				var commandItem = GetCommandItem(id, out var _);
				if (commandItem != null)
				{
					return new CommandState(commandItem.Visible, commandItem.Enabled, commandItem.Latched);
				}
				return new CommandState(false, false, false);
			}

			/// <summary>
			/// The CommandID uses the same group GUID as the UICommand attributes above, and the
			/// item is looked up for the root designer's current section; this requires the root
			/// designer to be a ReportDefinitionDesigner.
			/// </summary>
			private CommandActionItem GetCommandItem(int id, out System.ComponentModel.Design.CommandID commandId)
			{
				var designerHost = _designer.GetDesignerHost();
				var reportDefinitionDesigner = designerHost.GetDesigner(designerHost.RootComponent) as ReportDefinitionDesigner;
				commandId = new System.ComponentModel.Design.CommandID(new Guid("15A1F97F-378D-43FA-BF6C-171F3B473B29"), id);
				return ReportDesignerCommandHandler.GetCommandItemForComponent(
					designerHost.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService,
					reportDefinitionDesigner.CurrentReportSection, commandId);
			}

			/// <summary>
			/// Processes the command to add new section to report.
			/// </summary>
			/// <param name="context">Currently selected components.</param>
			/// <param name="results">Command execution results.</param>
			/// <returns>Command execution result.</returns>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 4608, "CanSectionAddStatusCheck")]
			private CommandStatus OnReportSectionAdd(System.Collections.ICollection context, out System.Collections.ICollection results)
			{
				// Like the header and footer commands, this does nothing for reports where
				// IsFplReport is true; otherwise AddReportSection builds, names and selects a new
				// section.
				results = null;
				if (_designer == null)
				{
					return CommandStatus.CreateExecutionError("Unknown error");
				}
				if (_designer.Report.IsFplReport())
				{
					return CommandStatus.NoError;
				}
				_designer.AddReportSection();

				return CommandStatus.NoError;
			}

			/// <summary>
			/// C# binds &amp;&amp; tighter than ||, so the flag is (not IsFplReport and not in a
			/// master report and MultiSection mode) or Dashboard mode; in Dashboard mode the other
			/// checks do not matter. The first CommandState argument is always true and the flag is
			/// passed as the second.
			/// </summary>
			private CommandState CanSectionAddStatusCheck(int commandId)
			{
				var designer = _designer.GetDesignerHost();
				var reportDefinitionDesigner = designer.GetDesigner(designer.RootComponent) as ReportDefinitionDesigner;
				bool visible = !_designer.Report.IsFplReport()
						&& !_designer._masterContentService.IsInMasterReport()
						&& reportDefinitionDesigner.Mode == DesignMode.MultiSection
						|| reportDefinitionDesigner.Mode == DesignMode.Dashboard;
				return new CommandState(true, visible, false);
			}

			/// <summary>
			/// Processes the command to select all components.
			/// </summary>
			/// <param name="context">Currently selected components.</param>
			/// <param name="results">Command execution results.</param>
			/// <returns>Command execution result.</returns>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 31)]
			private CommandStatus OnSelectAll(System.Collections.ICollection context, out System.Collections.ICollection results)
			{
				// With no designer or selection-tracking service the command succeeds without
				// selecting anything.
				results = null;
				if (_designer == null || SelectionService == null)
				{
					return CommandStatus.NoError;
				}
				List<global::GrapeCity.ActiveReports.PageReportModel.ReportItem> itemsToSelect = new List<global::GrapeCity.ActiveReports.PageReportModel.ReportItem>();
				// For reports where IsFplReport is true only the active page's items are gathered;
				// otherwise the current section's header, body and footer items are, each passing
				// the IsActiveItem filter.
				if (_designer.Report.IsFplReport())
				{
					var page = _designer.Report.GetFplDesigner(_designer.GetDesignerHost()).ActivePage;
					itemsToSelect.AddRange(page.ReportItems.Where(ReportDesignHelpers.IsActiveItem));
				}
				else
				{
					var designerHost = _designer.GetDesignerHost();
					var reportDesigner = designerHost.GetDesigner(designerHost.RootComponent) as ReportDefinitionDesigner;
					if (reportDesigner?.CurrentReportSection != null)
					{
						if (reportDesigner.CurrentReportSection.Page.PageHeader != null)
						{
							itemsToSelect.AddRange(reportDesigner.CurrentReportSection.Page.PageHeader.ReportItems.Where(ReportDesignHelpers.IsActiveItem));
						}
						itemsToSelect.AddRange(reportDesigner.CurrentReportSection.Body.ReportItems.Where(ReportDesignHelpers.IsActiveItem));
						if (reportDesigner.CurrentReportSection.Page.PageFooter != null)
						{
							itemsToSelect.AddRange(reportDesigner.CurrentReportSection.Page.PageFooter.ReportItems.Where(ReportDesignHelpers.IsActiveItem));
						}
					}
				}

				// When a master report is set, the gathered list is replaced by the children of
				// items whose custom Type is exactly "ContentPlaceHolder"; all other items are
				// dropped and the children are not passed through IsActiveItem. If no placeholder
				// is found the list is empty.
				if (!string.IsNullOrEmpty(_designer.Report.MasterReport))
				{
					// filter placeholders to prevent movement of items from master to here
					var contentPlaceHolders = itemsToSelect.ToList();
					itemsToSelect = new List<global::GrapeCity.ActiveReports.PageReportModel.ReportItem>();
					foreach (var reportItem in contentPlaceHolders)
					{
						if (reportItem is global::GrapeCity.ActiveReports.PageReportModel.CustomReportItem customReportItem && customReportItem.Type == "ContentPlaceHolder")
						{
							itemsToSelect.AddRange(customReportItem.ReportItems);
						}
					}
				}
				// Replace discards the previous selection, so an empty list clears it.
				SelectionService.SetSelectedComponents(itemsToSelect, System.ComponentModel.Design.SelectionTypes.Replace);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Processes the command to show the report smart panel.
			/// </summary>
			/// <param name="context">Currently selected components.</param>
			/// <param name="results">Command execution results.</param>
			/// <returns>Command execution result.</returns>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 258)]
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 257)]
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 256)]
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61464)]
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 61465)]
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 528)]
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 545)]
			private CommandStatus OnReportProperties(System.Collections.ICollection context, out System.Collections.ICollection results)
			{
				results = null;
				// Only the command ID is switched on, not the GUID: 257 opens resources, 256
				// parameters, 61464 or 61465 references, 528 themes, 545 slicers, and any other id
				// (397 or 258 here) the home page.
				ReportDesigner.SmartPanelPage smartPanel = (PeekExecutionContext() as System.ComponentModel.Design.CommandID).ID switch
				{
					257 => ReportDesigner.SmartPanelPage.ResourcesPage,
					256 => ReportDesigner.SmartPanelPage.ReportParametersPage,
					61464 or 61465 => ReportDesigner.SmartPanelPage.ReferencesPage,
					528 => ReportDesigner.SmartPanelPage.ThemesPage,
					545 => ReportDesigner.SmartPanelPage.SlicersPage,
					_ => ReportDesigner.SmartPanelPage.HomePage
				};
				if (Component?.Site != null)
				{
					var actionUI = Component.Site.GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService)) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
					var packageService = Component.Site.GetService(typeof(ArDesigner.IPackageService)) as ArDesigner.IPackageService;
					// The page travels as the single element of the argument array, the shape
					// IWizardProviderEx.CreateWizard unpacks; with a package service present the
					// panel is shown inside its system-aware DPI scope.
					if (packageService == null)
						actionUI.ShowUi(Component, new object[] { smartPanel });
					else
						packageService.RunInSystemAwareDpiScope(() => actionUI.ShowUi(Component, new object[] { smartPanel }));
				}
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Processes the command to show the report parts editor.
			/// </summary>
			/// <param name="context">Currently selected components.</param>
			/// <param name="results">Command execution results.</param>
			/// <returns>Command execution result.</returns>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 546)]
			private CommandStatus OnPropertyEditor(System.Collections.ICollection context, out System.Collections.ICollection results)
			{
				results = null;
				// A missing ResourceLocator service is reported as InternalError before any editor
				// opens.
				if (!(Component.Site.GetService(typeof(ResourceLocator)) is ResourceLocator))
				{
					return CommandStatus.CreateExecutionError(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.InternalError);
				}

				// isGlobalScope is false here, so the editor works on the designer's ReportParts
				// collection and nothing is written back afterwards; OpenReportPartsEditor returns
				// false only when no IUIService exists.
				if (_designer.OpenReportPartsEditor(_designer.DesignerProperties.ReportParts, false))
				{
					return CommandStatus.NoError;
				}
				return CommandStatus.CreateExecutionError(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.InternalError);
			}

			/// <summary>
			/// Processes the command to show the style sheet editor.
			/// </summary>
			/// <param name="context">Currently selected components.</param>
			/// <param name="results">Command execution results.</param>
			/// <returns>Command execution result.</returns>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 527)]
			private CommandStatus OnStyleSheetEditor(System.Collections.ICollection context, out System.Collections.ICollection results)
			{
				results = null;
				// Both ResourceLocator and IUIService must be available; either missing returns
				// InternalError.
				if (!(Component.Site.GetService(typeof(ResourceLocator)) is ResourceLocator))
				{
					return CommandStatus.CreateExecutionError(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.InternalError);
				}

				if (!(Component.Site.GetService(typeof(System.Windows.Forms.Design.IUIService)) is System.Windows.Forms.Design.IUIService uiService))
				{
					return CommandStatus.CreateExecutionError(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.InternalError);
				}

				var target = _designer.Report;
				var editor = new StyleSheetEditor2(target, target.StyleSheetSource, target.StyleSheetValue);
				// The dialog's result is not inspected: UpdateReport runs after the dialog closes
				// however it was closed.
				uiService.ShowDialog(editor);
				StyleSheetDesigner.UpdateReport(target);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Processes the command to show the fixed layout properties editor.
			/// </summary>
			/// <param name="context">Currently selected components.</param>
			/// <param name="results">Command execution results.</param>
			/// <returns>Command execution result.</returns>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 373, "FixedLayoutPropertiesStatusCheck")]
			private CommandStatus OnFixedLayoutProperties(System.Collections.ICollection context, out System.Collections.ICollection results)
			{
				results = null;
				// Delegates to OpenFixedPageSmartDialog, which temporarily selects the fixed page
				// definition and restores the previous selection afterwards.
				_designer.OpenFixedPageSmartDialog();
				return CommandStatus.NoError;
			}

			private CommandState FixedLayoutPropertiesStatusCheck(int _)
			{
				// Visible only for reports where IsFplReport is true and the primary selection is
				// the Report itself; always enabled, never latched.
				return new CommandState(_designer.Component.IsFplReport() && SelectionService.PrimarySelection is GrapeCity.ActiveReports.PageReportModel.Report, true, false);
			}

			/// <summary>
			/// Processes the command to zoom in.
			/// </summary>
			/// <param name="context">Currently selected components.</param>
			/// <param name="results">Command execution results.</param>
			/// <returns>Command execution result.</returns>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 384, "UpdateOnZoomIn")]
			private CommandStatus OnZoomIn(System.Collections.ICollection context, out System.Collections.ICollection results)
			{
				results = null;
				// Steps the scale by one unit through the conversion service; the status check
				// below disables the command from 4 upward.
				_designer.ConversionService.IncrementScale(1f);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Processes the command to zoom out.
			/// </summary>
			/// <param name="context">Currently selected components.</param>
			/// <param name="results">Command execution results.</param>
			/// <returns>Command execution result.</returns>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 385, "UpdateOnZoomOut")]
			private CommandStatus OnZoomOut(System.Collections.ICollection context, out System.Collections.ICollection results)
			{
				results = null;
				// Steps down by one unit; disabled once the scale reaches 0.5 or less.
				_designer.ConversionService.IncrementScale(-1f);
				return CommandStatus.NoError;
			}

			/// <summary>
			/// Processes the command to set zoom value.
			/// </summary>
			/// <param name="context">Currently selected components.</param>
			/// <param name="results">Command execution results.</param>
			/// <returns>Command execution result.</returns>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 386)]
			private CommandStatus OnZoomValue(System.Collections.ICollection context, out System.Collections.ICollection results)
			{
				results = null;
				// Two modes: with a non-empty context the first string in it is parsed by
				// SetScaleFactor, starting from the current scale, and applied; with no context
				// the current scale is returned as a percent string in results, so callers can
				// query the value.
				float zoom = _designer.ConversionService.ScalingFactor;
				if (context != null && context.Count > 0)
				{
					if (!global::GrapeCity.ActiveReports.Design.Win.Internal.ZoomConverter.SetScaleFactor(context.OfType<string>().First(), ref zoom))
					{
						// A string SetScaleFactor rejects leaves the scale untouched and reports
						// InvalidZoomValue.
						return CommandStatus.CreateExecutionError(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.InvalidZoomValue);
					}
					_designer.ConversionService.ScalingFactor = zoom;
				}
				else
				{
					results = new string[] {global::GrapeCity.ActiveReports.Design.Win.Internal.ZoomConverter.FloatToPercent(zoom)};
				}

				return CommandStatus.NoError;
			}

			/// <summary>
			/// Processes the command to reset zoom to normal.
			/// </summary>
			/// <param name="context">Currently selected components.</param>
			/// <param name="results">Command execution results.</param>
			/// <returns>Command execution result.</returns>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 388, "UpdateOnZoomReset")]
			private CommandStatus OnicmdZoomReset(System.Collections.ICollection context, out System.Collections.ICollection results)
			{
				results = null;
				// ResetScale is expected to bring the factor back to 1, the only value at which
				// UpdateOnZoomReset disables this command.
				_designer.ConversionService.ResetScale();
				return CommandStatus.NoError;
			}

			private CommandState UpdateOnZoomIn(int commandId)
			{
				// Always visible; the flag goes into the second argument. At a scale of exactly 4
				// zoom-in is disabled, at 3.9 enabled.
				bool visible = (_designer.ConversionService.ScalingFactor < 4f);
				return new CommandState(true, visible, false);
			}

			private CommandState UpdateOnZoomOut(int commandId)
			{
				// Zoom-out stays available while the scale is above 0.5; at 0.5 exactly it is
				// disabled.
				bool visible = (_designer.ConversionService.ScalingFactor > 0.5f);
				return new CommandState(true, visible, false);
			}

			private CommandState UpdateOnZoomReset(int commandId)
			{
				// Exact float comparison: any scale other than exactly 1 enables reset.
				bool visible = (_designer.ConversionService.ScalingFactor != 1f);
				return new CommandState(true, visible, false);
			}
			/// <summary>
			/// Open chart wizard
			/// </summary>
			[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.UICommand("15A1F97F-378D-43FA-BF6C-171F3B473B29", 531)]
			private CommandStatus OnChartWizard(System.Collections.ICollection ctx, out System.Collections.ICollection results)
			{
				results = null;
				// An empty or null context makes this a no-op that still reports NoError;
				// otherwise the first Chart in it is looked up, and a missing host or chart
				// designer returns InternalError.
				if (ctx != null && ctx.Count > 0)
				{
					var designer = _designer.GetDesignerHost();
					if (designer == null)
						return CommandStatus.CreateExecutionError(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.InternalError);
					var chart = ctx.OfType<global::GrapeCity.ActiveReports.PageReportModel.DV.Chart>().First();
					if (chart == null)
						return CommandStatus.CreateExecutionError(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.InternalError);
					GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DvChartDesigner chartDesigner = designer.GetDesigner(chart) as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DvChartDesigner;
					if (chartDesigner == null)
						return CommandStatus.CreateExecutionError(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.InternalError);
					chartDesigner.OpenChartWizard();
				}
				return CommandStatus.NoError;
			}
		}
		#region Shadow properties

		/// <summary>
		/// Gets or sets <see cref="DocumentMap"/>.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyDocumentMap", "PropertyDocumentMapDescription")]
		[System.ComponentModel.Category("Data")]
		internal DocumentMapDesigner DocumentMap { get; private set; }

		/// <summary>
		/// Gets or sets grid mode.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyGridMode", "PropertyGridModeDescription")]
		[System.ComponentModel.Category("Design")]
		internal GridMode GridMode
		{
			get
			{
				// GridMode and the grid settings below live in GridSettings2, not in the report
				// model, so changing them never marks the report as modified.
				return GridSettings2.GridMode;
			}
			set
			{
				// Setting the current value returns early, which avoids repainting every designer
				// for a no-op.
				if (GridSettings2.GridMode == value)
				{
					return;
				}
				GridSettings2.GridMode = value;
				InvalidateAllDesigners();
			}
		}

		/// <summary>
		/// Gets or sets showing dimension lines.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyDimensionLines", "PropertyDimensionLinesDescription")]
		[System.ComponentModel.Category("Design")]
		internal bool DimensionLines
		{
			get
			{
				// Read from ShowDimensionLines but written through the DimHelperLines flag of
				// LayoutMode; the getter is assumed to follow that flag.
				return GridSettings2.ShowDimensionLines;
			}
			set
			{
				if (GridSettings2.ShowDimensionLines == value)
				{
					return;
				}
				// Sets or clears one bit so the other LayoutMode flags, such as SnapGrid and
				// SnapLines, keep their values.
				GridSettings2.LayoutMode = value ? GridSettings2.LayoutMode | LayoutMode.DimHelperLines : GridSettings2.LayoutMode & ~LayoutMode.DimHelperLines;
				InvalidateAllDesigners();
			}
		}

		/// <summary>
		/// Gets or sets <see cref="DrawGrid"/> property.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyDrawGrid", "PropertyDrawGridDescription")]
		[System.ComponentModel.Category("Design")]
		internal bool DrawGrid
		{
			get
			{
				return GridSettings2.DrawGrid;
			}
			set
			{
				if (GridSettings2.DrawGrid == value)
				{
					return;
				}
				GridSettings2.DrawGrid = value;
				InvalidateAllDesigners();
			}
		}

		/// <summary>
		/// Gets or sets grid spacing.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyGridSpacing", "PropertyGridSpacingDescription")]
		[System.ComponentModel.Category("Design")]
		[System.ComponentModel.TypeConverterAttribute(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.LengthConverter))]
		internal global::GrapeCity.ActiveReports.PageReportModel.Length GridSpacing
		{
			get
			{
				// The getter clamps the stored spacing into the MinGridSpacing to MaxGridSpacing
				// range for display without writing it back, so an out-of-range stored value is
				// still reported as a valid one.
				if (GridSettings2.GridSpacing < global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService.MinGridSpacing)
					return global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService.MinGridSpacing;
				if (GridSettings2.GridSpacing > global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService.MaxGridSpacing)
					return global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService.MaxGridSpacing;
				return GridSettings2.GridSpacing;
			}
			set
			{
				// The setter rejects any value outside the same inclusive range with
				// ArgumentOutOfRangeException naming both bounds, rather than clamping as the
				// getter does.
				if (value < global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService.MinGridSpacing || value > global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService.MaxGridSpacing)
				{
					string msg = string.Format(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorInvalidGridSpacingFormat, global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService.MinGridSpacing, global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService.MaxGridSpacing);
					throw new ArgumentOutOfRangeException("value", msg);
				}
				if (value == GridSettings2.GridSpacing)
				{
					return;
				}
				GridSettings2.GridSpacing = value;
				InvalidateAllDesigners();
			}
		}

		/// <summary>
		/// Sizing steps follow the grid only while snapping to it: Length.Empty when SnapToGrid is
		/// off, otherwise the clamped GridSpacing.
		/// </summary>
		internal global::GrapeCity.ActiveReports.PageReportModel.Length MinimalSizingIncrement => !SnapToGrid ? global::GrapeCity.ActiveReports.PageReportModel.Length.Empty : GridSpacing;

		/// <summary>
		/// Gets or sets <see cref="SnapToGrid"/> property.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertySnapToGrid", "PropertySnapToGridDescription")]
		[System.ComponentModel.Category("Design")]
		internal bool SnapToGrid
		{
			get
			{
				return GridSettings2.SnapGrid;
			}
			set
			{
				// Toggles one LayoutMode bit; unlike the grid settings above there is no
				// equal-value check and no repaint.
				GridSettings2.LayoutMode = value ? GridSettings2.LayoutMode | LayoutMode.SnapGrid : GridSettings2.LayoutMode & ~LayoutMode.SnapGrid;
			}
		}

		/// <summary>
		/// Gets or sets <see cref="SnapToLines"/> property.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertySnapToLines", "PropertySnapToLinesDescription")]
		[System.ComponentModel.Category("Design")]
		internal bool SnapToLines
		{
			get
			{
				return GridSettings2.SnapLines;
			}
			set
			{
				// Same bit-toggling pattern for line snapping; no repaint is triggered.
				GridSettings2.LayoutMode = value ? GridSettings2.LayoutMode | LayoutMode.SnapLines : GridSettings2.LayoutMode & ~LayoutMode.SnapLines;
			}
		}

		/// <summary>
		/// Gets or sets <see cref="PreviewPages"/> property.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyPreviewPages", "PropertyPreviewPagesDescription")]
		[System.ComponentModel.Category("Design")]
		internal int PreviewPages
		{
			get
			{
				return GridSettings2.PreviewPages;
			}
			set
			{
				// The limits come from integer resource values, so the valid range is whatever
				// CommonResources defines; both bounds are inclusive.
				int min = global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyPreviewPagesMinValue;
				int max = global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyPreviewPagesMaxValue;

				if (value < min || value > max)
				{
					string msg = string.Format(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.ErrorInvalidPreviewPagesValue, min, max);
					throw new ArgumentOutOfRangeException("value", msg);
				}
				GridSettings2.PreviewPages = value;
			}
		}

		/// <summary>
		/// Gets or sets <see cref="RulerUnits"/> property.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyRulerUnits", "PropertyRulerUnitsDescription")]
		[System.ComponentModel.Category("Design")]
		[System.ComponentModel.TypeConverterAttribute(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.RulerUnitsConverter))]
		internal MeasurementUnits RulerUnits
		{
			get
			{
				return GridSettings2.DesignUnits;
			}
			set
			{
				// Equal values return early so the repaint below happens only on a real change of
				// unit.
				if (value == GridSettings2.DesignUnits)
				{
					return;
				}
				GridSettings2.DesignUnits = value;
				InvalidateAllDesigners();
			}
		}

		/// <summary>
		/// Gets or sets <see cref="Code"/> property.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("ReportCustomCode", "ReportCustomCodeDescription")]
		[System.ComponentModel.Browsable(false)]
		private string Code
		{
			get
			{
				// Proxies the report's Code so the shadow property can expose it.
				return Report.Code;
			}
			set
			{
				Report.Code = value;
			}
		}

		/// <summary>
		/// Gets or sets <see cref="Columns"/> property.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyColumns", "PropertyColumnsDescription")]
		[System.ComponentModel.Browsable(false)]
		private int Columns
		{
			get
			{
				// Delegates to the current body designer's own Columns shadow property; 1 is
				// returned when that designer, the entry or an int value is missing.
				var columns = BodyDesigner?.ShadowProperties["Columns"];
				if (columns == null)
				{
					return 1;
				}
				object value = columns.GetValue(BodyDesigner.Component);
				if (!(value is int))
				{
					return 1;
				}
				return (int)value;
			}
			set
			{
				// Without a body designer or a Columns entry the assignment is silently ignored.
				var columns = BodyDesigner?.ShadowProperties["Columns"];
				if (columns == null)
				{
					return;
				}
				columns.SetValue(BodyDesigner.Component, value);
			}
		}

		/// <summary>
		/// Gets or sets <see cref="ColumnSpacing"/> property.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyColumnSpacing", "PropertyColumnSpacingDescription")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.TypeConverterAttribute(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.LengthConverter))]
		private global::GrapeCity.ActiveReports.PageReportModel.Length ColumnSpacing
		{
			get
			{
				// Each missing link, whether the body designer, its ColumnSpacing entry, a Length
				// value or a defined length, falls back to the culture service's
				// ColumnSpacingDefault.
				var bodyDesigner = BodyDesigner;
				if (bodyDesigner == null)
				{
					return _cultureService.ColumnSpacingDefault;
				}

				var columnSpacingProperty = bodyDesigner.ShadowProperties["ColumnSpacing"];
				if (columnSpacingProperty == null)
				{
					return _cultureService.ColumnSpacingDefault;
				}

				object value = columnSpacingProperty.GetValue(BodyDesigner.Component);
				if (!(value is global::GrapeCity.ActiveReports.PageReportModel.Length))
				{
					return _cultureService.ColumnSpacingDefault;
				}

				var columnSpacing = (global::GrapeCity.ActiveReports.PageReportModel.Length)value;
				if (columnSpacing.IsUndefined)
				{
					return _cultureService.ColumnSpacingDefault;
				}

				return columnSpacing;
			}
			set
			{
				// Ignored when there is no body designer; the entry lookup is null-conditional as
				// well.
				if (BodyDesigner == null)
				{
					return;
				}

				var columnSpacingProperty = BodyDesigner.ShadowProperties["ColumnSpacing"];
				columnSpacingProperty?.SetValue(BodyDesigner.Component, value);
			}
		}

		private BodyDesigner BodyDesigner
		{
			get
			{
				// Needs a designer host whose root designer is a ReportDefinitionDesigner with a
				// current section; the null-conditionals in Columns only cover a null result from
				// GetDesigner.
				var host = GetDesignerHost();
				var reportDesigner = host.GetDesigner(host.RootComponent) as ReportDefinitionDesigner;
				return host.GetDesigner(reportDesigner.CurrentReportSection.Body) as BodyDesigner;
			}
		}

		private string MasterReport
		{
			// Reads as an empty string and ignores writes when the master content service is
			// missing; DocDataSaving relies on the empty string to skip path rewriting.
			get => _masterContentService is null ? string.Empty : _masterContentService.MasterReport;
			set
			{
				if (_masterContentService is null)
				{
					return;
				}

				_masterContentService.MasterReport = value;
			}
		}

		/// <summary>
		/// Expression-bodied, so each access builds a new ShadowProperty over the Report type's
		/// MasterReport property.
		/// </summary>
		private static PropertyDescriptor MasterReportPropertyDescriptor
			=> new ShadowProperty(TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report), "MasterReport", typeof(string), Categories.Design, new System.ComponentModel.DescriptionAttribute("MasterReport")), "MasterReport");

		/// <summary>
		/// Static, so every designer instance shares the descriptor once it is found.
		/// </summary>
		private static PropertyDescriptor _themeDescriptor;
		internal static PropertyDescriptor ThemePropertyDescriptor
		{
			get
			{
				if (_themeDescriptor is null)
				{
					// Looked up by the name ThemeUri; if the Report type has no such property the
					// indexer yields null and the lookup repeats on later reads.
					_themeDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report))["ThemeUri"];
				}

				return _themeDescriptor;
			}
		}

		/// <summary>
		/// Gets or sets <see cref="Themes"/> property.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyThemes", "PropertyThemesDescription")]
		[System.ComponentModel.Editor(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors.ReportThemesUiTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		internal System.Collections.Specialized.StringCollection Themes
		{
			get
			{
				// Returns the report's live StringCollection; there is no setter, so changes are
				// made on the collection itself, which the ReportThemesUiTypeEditor is attached
				// to.
				return Report.Themes;
			}
		}

		/// <summary>
		/// Gets or sets <see cref="StyleSheet"/> property.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyStyleSheet", "PropertyStyleSheetDescription")]
		[System.ComponentModel.TypeConverterAttribute(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.StyleSheetConverter))]
		internal StyleSheetDesigner StyleSheet { get; private set; }

		private void AddShadowProxies()
		{
			// Each proxy below wraps a property of the Report type under a resource display name,
			// so the grid edits the model directly while this designer owns the property list.
			ShadowProperties["DataElementName"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"DataElementName", typeof(string),
					Categories.Data,
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyDataElementNameDescription)),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataElementName);
			ShadowProperties["DataElementStyle"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"DataElementStyle", typeof(global::GrapeCity.ActiveReports.PageReportModel.DataElementStyle),
					Categories.Data,
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyDataElementStyleDescription)),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataElementStyle);
			ShadowProperties["DataSchema"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"DataSchema", typeof(string),
					Categories.Data,
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyDataSchemaDescription)),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataSchema);
			ShadowProperties["DataTransform"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"DataTransform", typeof(string),
					Categories.Data,
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyDataTransformDescription)),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDataTransform);
			ShadowProperties["ReportParameters"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"ReportParameters", typeof(global::GrapeCity.ActiveReports.PageReportModel.ReportParameterCollection),
					Categories.Data,
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyReportParametersDescription)),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyReportParameters);
			ShadowProperties["Author"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report), "Author",
					typeof(string),
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyAuthorDescription)),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyAuthor);
			ShadowProperties["AutoRefresh"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"AutoRefresh", typeof(int),
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyAutoRefreshDescription)),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyAutoRefresh);
			ShadowProperties["Classes"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report), "Classes",
					typeof(global::GrapeCity.ActiveReports.PageReportModel.CodeClassCollection),
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyClassesDescription)),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyClasses);
			ShadowProperties["Description"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"Description", typeof(string),
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyDescriptionDescription)),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyDescription);
			ShadowProperties["EmbeddedImages"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"EmbeddedImages", typeof(global::GrapeCity.ActiveReports.PageReportModel.EmbeddedImageCollection),
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyEmbeddedImagesDescription)),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyEmbeddedImages);
			// The only report proxy here whose display name is an empty string.
			ShadowProperties["EmbeddedStyleSheets"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"EmbeddedStyleSheets", typeof(List<global::GrapeCity.ActiveReports.PageReportModel.EmbeddedStyleSheet>),
					new System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyEmbeddedStyleSheetsDescription)), string.Empty);
			ShadowProperties["Language"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"Language", typeof(global::GrapeCity.Enterprise.Data.Expressions.ExpressionInfo),
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyLanguageDescription)),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyLanguage);
			// The key References differs from the wrapped property, CodeModules; code that looks
			// entries up must use the key, not the property name.
			ShadowProperties["References"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"CodeModules", typeof(System.Collections.Specialized.StringCollection),
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyCodeModulesDescription)),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyCodeModules);
			// Carries FplOnlyAttribute, while ConsumeContainerWhitespace below carries
			// CplOnlyAttribute; those attributes mark which report kind each entry belongs to.
			ShadowProperties["CollateBy"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"CollateBy", typeof(global::GrapeCity.ActiveReports.PageReportModel.CollateBy),
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyCollateByDescription), new global::GrapeCity.ActiveReports.PageReportModel.FplOnlyAttribute()),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyCollateBy);
			// Declares a default of 1; Initialize makes this entry read-only when the report is in
			// a master report.
			ShadowProperties["StartPageNumber"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"StartPageNumber", typeof(int),
					new System.ComponentModel.DefaultValueAttribute(1),
					new System.ComponentModel.DescriptionAttribute(
						global::GrapeCity.ActiveReports.Design.Resources.CommonResources
							.PropertyStartPageNumberDescription)),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyStartPageNumber);
			// Targets ReportDesignerProperties rather than the report, is hidden from the grid and
			// has a null display name; ActiveLayer reads and writes it on the DesignerProperties
			// instance.
			ShadowProperties[ActiveLayerShadowProperty] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(ReportDesignerProperties), "ActiveLayer", typeof(string),
					new System.ComponentModel.BrowsableAttribute(false)), null);
			ShadowProperties["ConsumeContainerWhitespace"] = new ShadowProperty(
				TypeDescriptor.CreateProperty(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report),
					"ConsumeContainerWhitespace", typeof(bool),
					new System.ComponentModel.DescriptionAttribute(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyConsumeWhiteSpaceDescription), new global::GrapeCity.ActiveReports.PageReportModel.CplOnlyAttribute()),
				global::GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyConsumeWhiteSpace);
		}

		/// <summary>
		/// Gets or sets report properties.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("", "")]
		[System.ComponentModel.Browsable(false)]
		private global::GrapeCity.ActiveReports.PageReportModel.CustomPropertyDefinitionCollection CustomProperties
		{
			// Returns the report's live collection; the setter discards any value, so changes are
			// made on the collection itself.
			get { return _report.CustomProperties; }
			set { }
		}

		/// <summary>
		/// Gets shadow properties collection.
		/// </summary>
		internal global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyCollection ShadowProperties { get { return shadowProperties; } }

		/// <summary>
		/// Filled in three stages: inferred descriptors in the constructor, report proxies in
		/// AddShadowProxies, then the descriptors of ReportDesignerProperties copied in by
		/// Initialize.
		/// </summary>
		private readonly global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyCollection shadowProperties;

		private void InitializeShadowProperties()
		{
			// Infers entries from the runtime type of this designer; it runs before
			// AddShadowProxies writes its explicit entries.
			shadowProperties.InferShadowProperties(this.GetType());
		}

		#endregion
		#region IComponent Implementation
		/// <summary>
		/// Gets component.
		/// </summary>
		public System.ComponentModel.IComponent Component
		{
			get { return _report; }
		}

		/// <summary>
		/// Initializes the component.
		/// </summary>
		/// <param name="component"><see cref="System.ComponentModel.IComponent"/></param>
		public void Initialize(System.ComponentModel.IComponent component)
		{
			// _report is assigned before the check, so a non-Report argument leaves it null and
			// then throws ArgumentException.
			_report = component as global::GrapeCity.ActiveReports.PageReportModel.Report;
			if (_report == null)
			{
				throw new ArgumentException("Invalid component type", "component");
			}
			// An unsited report stops here: services, DocumentMap, StyleSheet and the designer
			// properties remain unset.
			if (component.Site == null)
			{
				return;
			}

			// InitServices fails only when DesignerActionService is missing, and initialization
			// then stops at the same point.
			if (!InitServices(component.Site))
			{
				return;
			}
			DocumentMap = new DocumentMapDesigner(_report.DocumentMap);
			// ItemSite takes a delegate, so the site always reflects the report's current site
			// rather than a snapshot.
			DocumentMap.Site = new ItemSite(() => _report.Site, DocumentMap, "DocumentMap");
			StyleSheet = new StyleSheetDesigner(_report);
			StyleSheet.Site = new ItemSite(() => _report.Site, StyleSheet, "StyleSheet");
			// The nested properties object needs _report and the services set above; its
			// descriptors are then copied into the shadow collection by name, overwriting entries
			// with the same key.
			_reportDesignerProperties = new ReportDesignerProperties(this);
			foreach (PropertyDescriptor property in _reportDesignerProperties.GetProperties().OfType<PropertyDescriptor>())
			{
				ShadowProperties[property.Name] = property;
			}
			// Pages numbering and layout order are governed by the master report, so those two
			// entries become read-only here.
			if (_masterContentService.IsInMasterReport())
			{
				MakePropertyReadOnly("StartPageNumber");
				MakePropertyReadOnly("LayoutPagesOrder");
			}
			// Must follow the creation of _reportDesignerProperties because the value is stored
			// through the ActiveLayer shadow entry on that object.
			ActiveLayer = "default";
			// The host must also implement IServiceContainer. Removing the old registration first
			// lets a re-initialized designer replace the handler instead of meeting an existing
			// one.
			var designerHost = (System.ComponentModel.Design.IServiceContainer)GetDesignerHost();
			designerHost.RemoveService(typeof(IReportDesignerServiceKey));
			designerHost.AddService(typeof(IReportDesignerServiceKey), new ReportPartCommandHandler(this));
		}

		private bool InitServices(IServiceProvider serviceProvider)
		{
			// Only this service is mandatory; every service fetched afterwards may be null and is
			// checked where it is used.
			var service = serviceProvider.GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService)) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService;
			if (service == null)
			{
				return false;
			}
			_actionLists = new global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionListCollection(Component, service);
			// The action list built here is what GetSortedActionItems, the commands and the Verbs
			// getter draw on.
			_actionLists.Add(new ReportActionList(this));

			_notificationService = serviceProvider.GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.CoreNotificationService)) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.CoreNotificationService;
			if (_notificationService != null)
			{
				_notificationService.ComponentChanged += OnComponentChanged;
				_notificationService.ScaleChanged += OnScaleChanged;
			}

			// Subscribed unconditionally; this assumes the report's site provides an
			// ISelectionService.
			SelectionService.SelectionChanged += SelectionServiceOnSelectionChanged;
			_undoService = serviceProvider.GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.UndoService)) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.UndoService;
			_masterContentService = serviceProvider.GetService(typeof(global::GrapeCity.ActiveReports.PageReportModel.IMasterContentService)) as global::GrapeCity.ActiveReports.PageReportModel.IMasterContentService;
			_themeService = serviceProvider.GetService(typeof(global::GrapeCity.ActiveReports.Rdl.Themes.ITheme)) as global::GrapeCity.ActiveReports.Rdl.Themes.ITheme;

			DocData = serviceProvider.GetService(typeof(DocumentData)) as DocumentData;
			if (DocData != null)
			{
				DocData.Saving += DocDataSaving;
			}
			return true;
		}

		/// <summary>
		/// Missing entries and entries that are not ShadowProperty instances are skipped silently.
		/// </summary>
		private void MakePropertyReadOnly(string name)
		{
			(ShadowProperties[name] as ShadowProperty)?.SetReadonly(true);
		}

		private void SelectionServiceOnSelectionChanged(object sender, EventArgs e)
		{
			// Selecting a report item makes its layer active; selecting anything else, such as a
			// section, leaves the active layer as it was.
			if (SelectionService.PrimarySelection is global::GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem)
			{
				ActiveLayer = reportItem.LayerName;
			}
		}

		/// <summary>
		/// Gets the verbs.
		/// </summary>
		public System.ComponentModel.Design.DesignerVerbCollection Verbs
		{
			get
			{
				// Built once: method items flagged IncludeAsDesignerVerb from every action list,
				// then the smart-panel verb, then, for reports where IsFplReport is true, the
				// fixed-layout verb.
				if (_verbs == null)
				{
					_verbs = new System.ComponentModel.Design.DesignerVerbCollection();
					var actionLists = _actionLists;
					if (actionLists != null && actionLists.Count > 0)
					{
						foreach (global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList dal in actionLists)
						{
							foreach (var actionItem in dal.GetSortedActionItems())
							{
								if (actionItem is global::GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionMethodItem methodItem && methodItem.IncludeAsDesignerVerb)
								{
									_verbs.Add(new System.ComponentModel.Design.DesignerVerb(methodItem.DisplayName, methodItem.Handler, methodItem.CommandID));
								}
							}
						}
					}

					_verbs.Add(new System.ComponentModel.Design.DesignerVerb(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.OpenSmartPanelLinkText, (sender, _) => OpenSmartPanel()));
					if (_report.IsFplReport())
					{
						_verbs.Add(new System.ComponentModel.Design.DesignerVerb(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.ReportMenuFixedLayoutProperties, (sender, _) => OpenFixedPageSmartDialog()));
					}
				}
				return _verbs;
			}
		}

		/// <summary>
		/// Opens the report smart panel.
		/// </summary>
		private void OpenSmartPanel()
		{
			// Returns quietly without a site or a DesignerActionUIService.
			if (Component == null || Component.Site == null)
				return;
			var actionUI = Component.Site.GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService)) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;
			if (actionUI == null)
				return;
			// Resetting the target before ShowUI makes IWizardProvider.CreateWizard build the main
			// panel even if an earlier command left another page selected.
			SmartPanelTarget = SmartPanelPage.HomePage;
			var packageService = Component.Site.GetService(typeof(ArDesigner.IPackageService)) as ArDesigner.IPackageService;
			if (packageService == null)
				actionUI.ShowUI(Component);
			else
				packageService.RunInSystemAwareDpiScope(() => actionUI.ShowUI(Component));
		}

		/// <summary>
		/// Opens the <see cref="GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner"/> smart panel.
		/// </summary>
		private void OpenFixedPageSmartDialog()
		{
			// The fixed page definition is selected only for the duration of the Properties
			// command, then the previous selection is put back; without a selection-tracking
			// service the command runs without touching the selection.
			var fixedPage = (Component as global::GrapeCity.ActiveReports.PageReportModel.Report).GetFixedPageDefinition();
			ICollection selection = null;
			var selService = GetDesignerHost().GetService(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ICoreSelectionTrackService)) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ICoreSelectionTrackService;
			if (selService != null)
			{
				selection = selService.GetSelectedComponents();
				selService.SetSelectedComponents(new global::GrapeCity.ActiveReports.PageReportModel.FixedPage[] { fixedPage }, System.ComponentModel.Design.SelectionTypes.Replace);
			}
			global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.PropertyItemProvider.Create(fixedPage)
				.ExecuteCommand(ReportDesignerCommands.Properties,
				new int[1], out var _);
			if (selService != null)
			{
				selService.SetSelectedComponents(selection, System.ComponentModel.Design.SelectionTypes.Replace);
			}
		}

		/// <summary>
		/// Shows report parts editor.
		/// </summary>
		/// <param name="items">Shadow property editor items.</param>
		/// <param name="isGlobalScope">Shows whether the report parts are applied to the report.</param>
		/// <returns>Returns false if the UI service is not available, otherwise true.</returns>
		internal bool OpenReportPartsEditor(IDesignCollectionInternal items, bool isGlobalScope)
		{
			// Returns false only when IUIService is missing; a missing ReportParts descriptor or
			// editor, a cancelled editor or a local-scope edit all return true.
			System.Windows.Forms.Design.IUIService uiService = Component.Site.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
			if (uiService == null)
			{
				return false;
			}

			var property = DesignerProperties.GetProperties().Cast<PropertyDescriptor>().FirstOrDefault(ch => ch.Name == "ReportParts");
			if (property == null)
			{
				return true;
			}

			// The container is parented to the report's site, so the editor sees the site's
			// services plus the Windows Forms editor service added here.
			System.ComponentModel.Design.ServiceContainer serviceContainer = new System.ComponentModel.Design.ServiceContainer(Component.Site);
			serviceContainer.AddService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService), uiService.ToWindowsFormsEditorService());
			// The context instance is null in global scope and the report otherwise.
			var context = new TypeDescriptorContext(Component.Site, isGlobalScope ? null : _report, property, this.GetDesignerHost() as System.ComponentModel.IContainer);
			var editor = property.GetEditor(typeof(System.Drawing.Design.UITypeEditor)) as ReportCollectionEditor;
			if (editor == null)
			{
				return true; // no editor, no need to show failure
			}
			IDesignCollectionInternal result = editor.EditValue(context, serviceContainer, items) as IDesignCollectionInternal;
			// In local scope, or after a cancel, nothing is copied back here.
			if (editor.IsCancelled || !isGlobalScope)
			{
				return true;
			}

			// In global scope the designer collection is cleared and rebuilt from the editor's
			// result inside one ComponentUpdate on the report.
			using (new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(Component))
			{
				DesignerProperties.ReportParts.Clear();
				foreach (GrapeCity.ActiveReports.PageReportModel.ReportPart part in result.Components)
				{
					// Compares model components by reference, so a part appearing twice in the
					// result is added only once.
					if (!DesignerProperties.ReportParts.Any(cp => cp.Component == part))
					{
						var designItem = DesignerProperties.ReportParts.CreateDesigner(part);

						DesignerProperties.ReportParts.AddWithNotify(designItem);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Does default action of the designer.
		/// </summary>
		public void DoDefaultAction()
		{
		}

		/// <summary>
		/// Only PostFilterProperties alters anything; the other five filter hooks leave the
		/// dictionaries unchanged.
		/// </summary>
		void System.ComponentModel.Design.IDesignerFilter.PreFilterAttributes(global::System.Collections.IDictionary attributes)
		{
		}

		void System.ComponentModel.Design.IDesignerFilter.PreFilterEvents(global::System.Collections.IDictionary events)
		{
		}

		void System.ComponentModel.Design.IDesignerFilter.PostFilterAttributes(global::System.Collections.IDictionary attributes)
		{
		}

		void System.ComponentModel.Design.IDesignerFilter.PreFilterProperties(global::System.Collections.IDictionary properties)
		{
		}

		void System.ComponentModel.Design.IDesignerFilter.PostFilterEvents(global::System.Collections.IDictionary events)
		{
		}

		void System.ComponentModel.Design.IDesignerFilter.PostFilterProperties(global::System.Collections.IDictionary properties)
		{
			// Every descriptor supplied by reflection is discarded and the grid sees only the
			// shadow collection, minus paper orientation, margins and page size.
			properties.Clear();
			System.ComponentModel.Design.IDesignerHost designerHost = GetDesignerHost();

			// The excluded keys are compared with localized resource strings, so the shadow keys
			// must equal those resource values for the exclusion to apply.
			IEnumerable<KeyValuePair<string, PropertyDescriptor>> propertiesToSet =
				ShadowProperties.Properties.Where(cc => cc.Key != global::GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyPaperOrientation
					&& cc.Key != global::GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyMargins
					&& cc.Key != global::GrapeCity.ActiveReports.Design.Resources.Ddr.Resources.PropertyPageSize);
			// IsApplicable accepts every name, so BrowsableFilter and the host decide what
			// remains.
			BrowsableFilter.Apply(properties, propertiesToSet, IsApplicable, designerHost);
		}

		private static bool IsApplicable(string propertyName)
		{
			return true;
		}

		/// <summary>
		/// Raised once from Dispose, after the event handlers have been removed.
		/// </summary>
		public event EventHandler Disposed;

		/// <summary>
		/// Gets or sets the site.
		/// </summary>
		public ISite Site
		{
			// The designer itself is never sited: the getter always returns null and assignments
			// are discarded; services come from Component.Site instead.
			get { return null; }
			set { }
		}

		/// <summary>
		/// Disposes of the resources (other than memory) used by the <see cref="GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner"/>.
		/// </summary>
		public void Dispose()
		{
			// Guarded by _isDisposed so unsubscribing and raising Disposed happen once.
			if (_isDisposed)
			{
				return;
			}

			if (_notificationService != null)
			{
				_notificationService.ComponentChanged -= OnComponentChanged;
				_notificationService.ScaleChanged -= OnScaleChanged;
			}

			// Reading SelectionService resolves it through the report's site if it was never used
			// before.
			SelectionService.SelectionChanged -= SelectionServiceOnSelectionChanged;
			if (DocData != null)
			{
				DocData.Saving -= DocDataSaving;
			}

			if (Disposed != null)
			{
				Disposed(this, EventArgs.Empty);
			}

			_isDisposed = true;
		}
		#endregion

		#region IWizardProvider Implementation
		/// <summary>
		/// Gets or sets which page should be displayed as a target
		/// </summary>
		internal SmartPanelPage SmartPanelTarget { get; set; }

		/// <summary>
		/// Creates wizard object.
		/// </summary>
		/// <returns>Instance of <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator"/>.</returns>
		GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProvider.CreateWizard()
		{
			// Uses the page stored in SmartPanelTarget; OpenSmartPanel resets it to HomePage
			// before showing the panel.
			return CreateWizard(SmartPanelTarget);
		}

		/// <summary>
		/// HomePage and any value not listed build the main panel; the slicers panel is built with
		/// a null second argument.
		/// </summary>
		private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizard(SmartPanelPage page) => page switch
		{
			SmartPanelPage.ReportParametersPage => ReportSmartPanelBuilder.BuildReportParametersSmartPanel(this),
			SmartPanelPage.ResourcesPage => ReportSmartPanelBuilder.BuildReportResourcesSmartPanel(this),
			SmartPanelPage.ReferencesPage => ReportSmartPanelBuilder.BuildReportReferencesSmartPanel(this),
			SmartPanelPage.ThemesPage => ReportSmartPanelBuilder.BuildReportThemesSmartPanel(this),
			SmartPanelPage.SlicersPage => ReportSmartPanelBuilder.BuildReportSlicersSmartPanel(this, null),
			_ => ReportSmartPanelBuilder.BuildMainSmartPanel(this),
		};

		/// <inheritdoc/>
		GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.IWizardProviderEx.CreateWizard(object[] args)
		{
			// A null or empty argument array selects the default value, HomePage; otherwise
			// args[0] is unboxed as a SmartPanelPage.
			return CreateWizard(args?.Length > 0 ? (SmartPanelPage)args[0] : default);
		}

		#endregion

		#region Layers

		/// <summary>
		/// Gets or sets the active layer name.
		/// </summary>
		public string ActiveLayer
		{
			get
			{
				// The value is stored on DesignerProperties through the shadow entry, so reading
				// it creates that object if needed; no validation happens on either side.
				return (string)shadowProperties[ActiveLayerShadowProperty].GetValue(DesignerProperties);
			}
			set
			{
				shadowProperties[ActiveLayerShadowProperty].SetValue(DesignerProperties, value);
			}
		}

		private void UpdateActiveLayer()
		{
			// If no layer matches the stored name (ignoring case) the default layer's Name is
			// used; if there is no default layer the stale name stays. Example: active "Layer2" is
			// deleted, layers are "default" and "Layer1", so the active layer becomes "default".
			string currentActiveLayer = (string)shadowProperties[ActiveLayerShadowProperty].GetValue(DesignerProperties);
			if (DesignerProperties.Layers.FirstOrDefault(layer => string.Equals(layer.Name, currentActiveLayer, StringComparison.InvariantCultureIgnoreCase)) == null)
			{
				var defaultLayer = DesignerProperties.Layers.FirstOrDefault(layer => layer.IsDefaultLayer);
				if (defaultLayer != null)
				{
					shadowProperties[ActiveLayerShadowProperty].SetValue(DesignerProperties, defaultLayer.Name);
				}
			}
		}

		internal ReportDesignerProperties DesignerProperties
		{
			get
			{
				// Lazily created so ActiveLayer and UpdateActiveLayer work even if read before
				// Initialize; Initialize later assigns its own instance.
				return _reportDesignerProperties ?? (_reportDesignerProperties = new ReportDesignerProperties(this));
			}
		}

		#endregion

		#region Page layout

		/// <summary>
		/// Gets the current report section.
		/// </summary>
		public global::GrapeCity.ActiveReports.PageReportModel.ReportSection CurrentReportSection
		{
			get
			{
				// Resolved through the report's definition designer on every read, so the section
				// follows whichever tab is active.
				return Report.GetReportDefinitionDesigner().CurrentReportSection;
			}
		}

		/// <summary>
		/// Gets or sets margins of the current report section page.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyMargins", "PropertyMarginsDescription")]
		[LocalizedCategory("Layout")]
		[System.ComponentModel.TypeConverterAttribute(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignMarginsConverter))]
		internal DesignMargins Margins
		{
			get
			{
				// Each undefined side is replaced on its own by the culture service's
				// MarginDefault, so a page with only a left margin set reports that value plus
				// three defaults.
				var page = CurrentReportSection.Page;
				var left = page.LeftMargin;
				if (left.IsUndefined)
				{
					left = _cultureService.MarginDefault;
				}
				var right = page.RightMargin;
				if (right.IsUndefined)
				{
					right = _cultureService.MarginDefault;
				}
				var top = page.TopMargin;
				if (top.IsUndefined)
				{
					top = _cultureService.MarginDefault;
				}
				var bottom = page.BottomMargin;
				if (bottom.IsUndefined)
				{
					bottom = _cultureService.MarginDefault;
				}
				return new DesignMargins(left, right, top, bottom);
			}
			set
			{
				// For reports where IsFplReport is true, the value is cut back for every page in
				// turn; RestrictMargins only shrinks margins, so a later page never undoes room
				// made for an earlier one.
				if (Report.IsFplReport())
				{
					var fixedPage = (Component as global::GrapeCity.ActiveReports.PageReportModel.Report).GetFixedPageDefinition();
					foreach (global::GrapeCity.ActiveReports.PageReportModel.Page page in fixedPage.Pages)
					{
						value = RestrictMargins(value, page);
					}
					(GetDesignerHost().GetDesigner(fixedPage) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner)?.UpdateChildDesignersPlacement();
				}
				// All four sides are written to the current section's page, whichever report kind
				// it is.
				CurrentReportSection.Page.LeftMargin = value.Left;
				CurrentReportSection.Page.RightMargin = value.Right;
				CurrentReportSection.Page.TopMargin = value.Top;
				CurrentReportSection.Page.BottomMargin = value.Bottom;
			}
		}

		DesignMargins IMarginsDesigner.Margins
		{
			get
			{
				return Margins;
			}
			set
			{
				// Routed through the Margins shadow entry with the report as target instead of the
				// property directly; without such an entry the assignment does nothing.
				ShadowProperties["Margins"]?.SetValue(Component, value);
			}
		}

		/// <summary>
		/// Gets or sets page size of the current report section.
		/// </summary>
		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("PropertyPageSize", "PropertyPageSizeDescription")]
		[LocalizedCategory("Layout")]
		[System.ComponentModel.TypeConverterAttribute(typeof(global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.PageSizeTypeConverter))]
		internal PageDesignSize PageSize
		{
			get
			{
				// The name half of the size comes from DesignPaperSizeName, which only this
				// designer stores.
				return PageSizeInternal;
			}
			set
			{
				if (Report.IsFplReport())
				{
					// Validation throws before any dimension is written, so a rejected size leaves
					// the page unchanged.
					ValidateFplSize(value);
					CurrentReportSection.Page.PageWidth = value.Width;
					CurrentReportSection.Page.PageHeight = value.Height;
					var fixedPage = (Component as global::GrapeCity.ActiveReports.PageReportModel.Report).GetFixedPageDefinition();
					var fixedPageDesigner = GetDesignerHost().GetDesigner(fixedPage) as global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner;
					if (fixedPageDesigner != null)
					{
						// After the page dimensions change, the fixed page designer is
						// synchronized and the body designer is resized to the active page.
						fixedPageDesigner.SynchronizeFixedPageWithPages(true, true);
					}
					UpdateBodyDesignerSize(fixedPage);
				}
				else
				{
					CurrentReportSection.Page.PageWidth = value.Width;
					CurrentReportSection.Page.PageHeight = value.Height;
				}
				// Uses the stored size after the write, with undefined dimensions already replaced
				// by culture defaults.
				DetermineReadOnlyForPaperOrientation(PageSizeInternal.Height);
				// A null name is stored as an empty string.
				DesignPaperSizeName = value.Name ?? string.Empty;
			}
		}

		private void ValidateFplSize(PageDesignSize size)
		{
			foreach (global::GrapeCity.ActiveReports.PageReportModel.Page page in (Component as global::GrapeCity.ActiveReports.PageReportModel.Report).GetFixedPageDefinition().Pages)
			{
				// Pages whose own width and height are valid are skipped; for the others, the
				// requested size must already fit the page's items within the current margins.
				if (page.Height.IsValid && page.Width.IsValid)
				{
					continue;
				}
				// RestrictSize only ever enlarges, so any difference means items would fall
				// outside and the switch is refused with CannotSwitchPaperSize.
				if (RestrictSize(size.Size, page) != size.Size)
				{
					throw new ArgumentException(global::GrapeCity.ActiveReports.Design.Resources.CommonResources.CannotSwitchPaperSize);
				}
			}
		}

		private void DetermineReadOnlyForPaperOrientation(global::GrapeCity.ActiveReports.PageReportModel.Length height)
		{
			(ShadowProperties["PaperOrientation"] as ShadowProperty)?.SetReadonly(height.IsZero);
		}

		/// <summary>
		/// Held only in this designer; it is not written to the report model.
		/// </summary>
		internal string DesignPaperSizeName { get; set; }

		internal PageDesignSize PageSizeInternal
		{
			get
			{
				// Undefined width and height fall back independently to the culture service's page
				// defaults.
				var width = CurrentReportSection.Page.PageWidth;
				if (width.IsUndefined)
				{
					width = _cultureService.PageDefaultWidth;
				}
				var height = CurrentReportSection.Page.PageHeight;
				if (height.IsUndefined)
				{
					height = _cultureService.PageDefaultHeight;
				}
				return new PageDesignSize(DesignPaperSizeName, width, height);
			}
		}

		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("Header", "Header")]
		[System.ComponentModel.Browsable(false)]
		private global::GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter Header
		{
			// Non-browsable shadow entry for the current section's page header; no setter.
			get { return CurrentReportSection.Page.PageHeader; }
		}

		[global::GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ShadowPropertyAttribute("Footer", "Footer")]
		[System.ComponentModel.Browsable(false)]
		private global::GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter Footer
		{
			// Same as Header for the page footer; null when the page has none.
			get { return CurrentReportSection.Page.PageFooter; }
		}

		internal void UpdateBodyDesignerSize(global::GrapeCity.ActiveReports.PageReportModel.FixedPage fixedPage)
		{
			// The report's own fixed page definition wins; the argument is used only when the
			// report has none.
			fixedPage = (Component as global::GrapeCity.ActiveReports.PageReportModel.Report).GetFixedPageDefinition() ?? fixedPage;
			if (GetDesignerHost().GetDesigner(fixedPage) is global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner fixedPageDesigner)
			{
				DesignSize pageSize = fixedPageDesigner.GetActivePageSize();
				ReportDefinitionDesigner reportDefinitionDesigner = ReportDesignHelpers.GetReportDefinitionDesigner(Component);
				if (GetDesignerHost().GetDesigner(reportDefinitionDesigner.CurrentReportSection.Body) is BodyDesigner bodyDesigner)
				{
					// The body designer receives the size of the fixed page designer's active
					// page.
					bodyDesigner.SetFixedPageSize(pageSize.Width, pageSize.Height);
				}
			}
		}

		private DesignMargins RestrictMargins(DesignMargins margins, global::GrapeCity.ActiveReports.PageReportModel.Page page)
		{
			// Uses the margins in effect before the edit and the current page size as the
			// reference.
			return RestrictMargins(Margins, PageSizeInternal.Width, PageSizeInternal.Height, margins, page);
		}

		internal static DesignMargins RestrictMargins(DesignMargins currentMargins, global::GrapeCity.ActiveReports.PageReportModel.Length pageWidth, global::GrapeCity.ActiveReports.PageReportModel.Length pageHeight, DesignMargins margins, global::GrapeCity.ActiveReports.PageReportModel.Page page)
		{
			// Content extent from GetBottomRight is compared with the room between margins.
			// Example: page 8.5in wide, items reaching 7in, old margins 1in and 1in, new left 2in:
			// room is 5.5in, delta 1.5in; only the left changed, so left becomes 0.5in and the
			// room is exactly 7in.
			var left = margins.Left;
			var right = margins.Right;
			var top = margins.Top;
			var bottom = margins.Bottom;
			DesignSize bottomRight = GetBottomRight(page);
			var availableWidth = pageWidth - left - right;
			var availableHeight = pageHeight - top - bottom;
			if (ReportDesignHelpers.ApproxLess(availableWidth, bottomRight.Width))
			{
				var delta = bottomRight.Width - availableWidth;
				// The side that the edit changed absorbs the shortfall; when both or neither
				// changed, the branch below splits it.
				if (!ReportDesignHelpers.ApproxEquals(left, currentMargins.Left) && ReportDesignHelpers.ApproxEquals(right, currentMargins.Right))
				{
					left = SubtractLength(left, delta);
				}
				else if (ReportDesignHelpers.ApproxEquals(left, currentMargins.Left) && !ReportDesignHelpers.ApproxEquals(right, currentMargins.Right))
				{
					right = SubtractLength(right, delta);
				}
				else
				{
					// Half the delta, computed in twips and kept in the delta's original unit,
					// comes off each side. Example: delta 1in takes 0.5in from left and 0.5in from
					// right.
					var half = global::GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(delta.ToTwips() / 2f, delta.OriginalUnit);
					left = SubtractLength(left, half);
					right = SubtractLength(right, half);
				}
			}
			if (ReportDesignHelpers.ApproxLess(availableHeight, bottomRight.Height))
			{
				// Same rule for height: the edited side among top and bottom gives way, otherwise
				// both shrink by half.
				var delta = bottomRight.Height - availableHeight;
				if (!ReportDesignHelpers.ApproxEquals(top, currentMargins.Top) && ReportDesignHelpers.ApproxEquals(bottom, currentMargins.Bottom))
				{
					top = SubtractLength(top, delta);
				}
				else if (ReportDesignHelpers.ApproxEquals(top, currentMargins.Top) && !ReportDesignHelpers.ApproxEquals(bottom, currentMargins.Bottom))
				{
					bottom = SubtractLength(bottom, delta);
				}
				else
				{
					var half = global::GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(delta.ToTwips() / 2f, delta.OriginalUnit);
					top = SubtractLength(top, half);
					bottom = SubtractLength(bottom, half);
				}
			}
			return new DesignMargins(left, right, top, bottom);
		}

		private static global::GrapeCity.ActiveReports.PageReportModel.Length SubtractLength(global::GrapeCity.ActiveReports.PageReportModel.Length value, global::GrapeCity.ActiveReports.PageReportModel.Length subtrahend)
		{
			// Works in twips and clamps at zero, keeping the value's own unit. Example: 0.3in
			// minus 0.5in gives 0in, not a negative margin.
			return global::GrapeCity.ActiveReports.PageReportModel.Length.FromTwips(Math.Max(value.ToTwips() - subtrahend.ToTwips(), 0f), value.OriginalUnit);
		}

		private DesignSize RestrictSize(DesignSize size, global::GrapeCity.ActiveReports.PageReportModel.Page page)
		{
			// Checks the size against the margins currently in effect.
			return RestrictSize(Margins, size, page);
		}

		internal static DesignSize RestrictSize(DesignMargins margins, DesignSize size, global::GrapeCity.ActiveReports.PageReportModel.Page page)
		{
			// Grows the size until the items fit between the margins and never shrinks it.
			// Example: width 8in, margins 1in and 1in, items reaching 7in: room 6in, so width
			// becomes 9in.
			var width = size.Width;
			var height = size.Height;
			DesignSize bottomRight = GetBottomRight(page);
			var availableWidth = width - margins.Left - margins.Right;
			var availableHeight = height - margins.Top - margins.Bottom;
			if (ReportDesignHelpers.ApproxLess(availableWidth, bottomRight.Width))
			{
				width += bottomRight.Width - availableWidth;
			}
			if (ReportDesignHelpers.ApproxLess(availableHeight, bottomRight.Height))
			{
				height += bottomRight.Height - availableHeight;
			}
			return new DesignSize(width, height);
		}

		private static DesignSize GetBottomRight(global::GrapeCity.ActiveReports.PageReportModel.Page page)
		{
			// Both start as default(Length); the IsUndefined checks treat that as no value yet,
			// and a page without items returns them unchanged.
			var right = default(global::GrapeCity.ActiveReports.PageReportModel.Length);
			var bottom = default(global::GrapeCity.ActiveReports.PageReportModel.Length);
			foreach (global::GrapeCity.ActiveReports.PageReportModel.ReportItem item in page.ReportItems)
			{
				// Items are measured at their fixed size from GetFixedSize; a negative width or
				// height means only the item's Left or Top counts toward the extent.
				DesignSize itemSize = ReportDesignHelpers.GetFixedSize(item, new DesignSize(item.Width, item.Height));
				if (itemSize.Width.ToTwips() >= 0f)
				{
					if (right.IsUndefined || item.Left + itemSize.Width > right)
					{
						right = item.Left + itemSize.Width;
					}
				}
				else if (right.IsUndefined || item.Left > right)
				{
					right = item.Left;
				}
				if (itemSize.Height.ToTwips() >= 0f)
				{
					if (bottom.IsUndefined || item.Top + itemSize.Height > bottom)
					{
						bottom = item.Top + itemSize.Height;
					}
				}
				else if (bottom.IsUndefined || item.Top > bottom)
				{
					bottom = item.Top;
				}
			}
			return new DesignSize(right, bottom);
		}

		#endregion
		#region Internal methods

		private bool RaiseLayoutChanging(LayoutChangeType layoutChange, string target, object newValue, object oldValue)
		{
			// The EudService can veto by clearing confirm through the ref argument; without the
			// service every change is allowed.
			bool confirm = true;
			if (EudService != null)
			{
				EudService.OnLayoutChanging(layoutChange, SelectionType.Control, target, newValue, oldValue, string.Empty, string.Empty, ref confirm);
			}
			return confirm;
		}

		private void RaiseLayoutChanged(LayoutChangeType layoutChange)
		{
			// Sent only after a change passed RaiseLayoutChanging, as the PageSize handling in
			// OnComponentChanged does.
			if (EudService != null)
			{
				EudService.OnLayoutChanged(layoutChange);
			}
		}
		/// <summary>
		/// Adds a new report section to this report.
		/// </summary>
		internal void AddReportSection(global::GrapeCity.ActiveReports.PageReportModel.ReportSection section = null, int? index = null)
		{
			// Returns quietly without a designer host or a root ReportDefinitionDesigner.
			var designerHost = GetDesignerHost();
			if (designerHost == null)
			{
				return;
			}
			ReportDefinitionDesigner currentSectionDesigner = designerHost.GetDesigner(designerHost.RootComponent) as ReportDefinitionDesigner;
			if (currentSectionDesigner == null)
			{
				return;
			}
			// Without a supplied section a new one is built from culture defaults; only outside
			// Dashboard mode does its page get the default margins and page size.
			if (section == null)
			{
				bool isDashboard = (currentSectionDesigner.Mode == DesignMode.Dashboard);
				// With no sections yet this name is null, so the first section gets no generated
				// name.
				string newName = GetNextSectionName(isDashboard);
				section = new global::GrapeCity.ActiveReports.PageReportModel.ReportSection();
				section.Width = _cultureService.DefaultReportWidth;
				section.Name = newName;
				section.Body.Height = _cultureService.DefaultReportHeight;
				if (!isDashboard)
				{
					section.Page.LeftMargin = _cultureService.FplMarginDefault;
					section.Page.RightMargin = _cultureService.FplMarginDefault;
					section.Page.TopMargin = _cultureService.FplMarginDefault;
					section.Page.BottomMargin = _cultureService.FplMarginDefault;
					section.Page.PageWidth = _cultureService.DefaultFplReportWidth;
					section.Page.PageHeight = _cultureService.DefaultFplReportHeight;
				}
			}

			// Parent is set before insertion so the section belongs to the report while designers
			// are created for it.
			section.Parent = Report;
			// Insertion and designer creation happen inside one ComponentUpdate on the
			// ReportSections property.
			using (new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(Report, TypeDescriptor.GetProperties(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report))["ReportSections"]))
			{
				if (index != null)
				{
					Report.ReportSections.Insert(index.Value, section);
				}
				else
				{
					Report.ReportSections.Add(section);
				}
				(currentSectionDesigner as IReportDesignerFactory)?.GetDesigner(section.Body);
				designerHost.SiteReportComponent(section.Page);
				(currentSectionDesigner as IReportDesignerFactory)?.GetDesigner(section);
			}
			// The new section becomes the active one only after the update scope closes; its index
			// is looked up again because it may have been inserted in the middle.
			currentSectionDesigner.ActiveSectionIndex = Report.ReportSections.IndexOf(section);
			// One tab is added per section, keeping tab order aligned with section order.
			TabPagesService.AddNewTab();
			// The new section replaces the current selection.
			SelectionService.SetSelectedComponents(new object[] { section }, System.ComponentModel.Design.SelectionTypes.Replace);
		}

		/// <summary>
		/// Deletes given report section from this report.
		/// </summary>
		internal void DeleteReportSection(global::GrapeCity.ActiveReports.PageReportModel.ReportSection section)
		{
			// Like AddReportSection, this returns quietly without a host or a root
			// ReportDefinitionDesigner.
			var designerHost = GetDesignerHost();
			if (designerHost == null)
			{
				return;
			}

			ReportDefinitionDesigner designer = designerHost.GetDesigner(designerHost.RootComponent) as ReportDefinitionDesigner;
			if (designer == null)
			{
				return;
			}
			// The index is taken before removal and reused for the tab, which sits at the same
			// position.
			int index = Report.ReportSections.IndexOf(section);
			using (new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(Report, TypeDescriptor.GetProperties(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report))["ReportSections"]))
			{
				Report.ReportSections.RemoveAt(index);
			}
			// The last remaining section becomes active whichever one was deleted. Example: with
			// three sections, deleting the first makes index 1 active.
			designer.ActiveSectionIndex = Report.ReportSections.Count - 1;
			// Designers are torn down after the model removal: body, header and footer
			// recursively, then the page and finally the section component.
			designerHost.DestroyRecursively(section.Body, null, true);
			if (section.Page.PageHeader != null)
			{
				designerHost.DestroyRecursively(section.Page.PageHeader, null, true);
			}
			if (section.Page.PageFooter != null)
			{
				designerHost.DestroyRecursively(section.Page.PageFooter, null, true);
			}
			designerHost.DestroyComponent(section.Page);
			designerHost.DestroyComponent(section);
			// The tab at the section's former index is removed, keeping tabs aligned with the
			// remaining sections.
			TabPagesService.RemoveTab(index);
			// Selection moves to the section that is now current.
			SelectionService.SetSelectedComponents(new object[] { designer.CurrentReportSection }, System.ComponentModel.Design.SelectionTypes.Replace);
		}

		internal bool CanBeLibrary()
		{
			// Decided entirely by ReportLibraryHelper from the designer host.
			return ReportLibraryHelper.CanReportBeLibrary(GetDesignerHost());
		}

		private string GetNextSectionName(bool isDashboard)
		{
			// Returns null when the report has no sections. Otherwise the name is the culture
			// service's dashboard or multi-section prefix plus the count plus one. Example: two
			// sections in multi-section mode give the prefix followed by "3".
			string newName = null;
			if (Report.ReportSections.Count > 0)
			{
				newName = isDashboard ? _cultureService.DefaultDashboardSectionName : _cultureService.DefaultMultiSectionSectionName;
				newName += (Report.ReportSections.Count + 1).ToString();
			}
			return newName;
		}

		/// <summary>
		/// Duplicates the report section with the given index.
		/// </summary>
		internal void DuplicateSection(int activeSectionIndex)
		{
			// An index equal to Count is accepted and duplicates the last section. The copy is
			// then inserted right after the copied section. Example: with 3 sections and index 3, section 2 is
			// copied.
			if (activeSectionIndex < 0 || activeSectionIndex > Report.ReportSections.Count)
			{
				return;
			}
			// Selects the source section and keeps the index the copy will be inserted after.
			int reportSectionToDuplicate = activeSectionIndex == Report.ReportSections.Count ? activeSectionIndex - 1 : activeSectionIndex;
			var sourceSection = Report.ReportSections[reportSectionToDuplicate];
			var destinationSection = new global::GrapeCity.ActiveReports.PageReportModel.ReportSection();

			// The host must be a DesignerHost2; layer name changes are suppressed from duplication
			// through insertion and re-enabled in the finally block.
			DesignerHost2 host = (DesignerHost2)GetDesignerHost();
			host.PreventLayerNameChanges = true;
			CreateDuplicate(host, sourceSection, destinationSection);

			// The previous repaint state is restored afterwards rather than forced on, so an outer
			// caller that already disabled repainting keeps it disabled.
			bool isRepaintingDisabled = BehaviorService.RepaintingDisabled;
			try
			{
				BehaviorService.RepaintingDisabled = true;
				// This outer ComponentUpdate on the whole report encloses the ReportSections scope
				// that AddReportSection opens.
				using (new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(Component))
				{
					// The copy goes right after its source.
					AddReportSection(destinationSection, reportSectionToDuplicate + 1);
				}
			}
			finally
			{
				BehaviorService.RepaintingDisabled = isRepaintingDisabled;
				host.PreventLayerNameChanges = false;
			}
		}

		private void CreateDuplicate(DesignerHost2 host, global::GrapeCity.ActiveReports.PageReportModel.ReportSection source, global::GrapeCity.ActiveReports.PageReportModel.ReportSection destination)
		{
			// Without a root ReportDefinitionDesigner nothing is copied.
			if (host.GetDesigner(host.RootComponent) is not ReportDefinitionDesigner reportDefinitionDesigner)
			{
				return;
			}

			bool isDashboard = reportDefinitionDesigner.Mode == DesignMode.Dashboard;
			// Settings and name come first; Parent is set before items are added, matching
			// AddReportSection.
			DuplicateReportSectionSettings(source, destination, isDashboard);
			destination.Parent = Report;
			foreach (global::GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem in source.Body.ReportItems)
			{
				// Each body item goes through SerializedReportItem and DeserializeWithoutSiting,
				// and the result is added to the destination body.
				var item = new Services.Data.SerializedReportItem(reportItem, null).DeserializeWithoutSiting(host);
				destination.Body.ReportItems.Add(item);
			}

			// A header or footer is created on the destination only when the source has one; its
			// items are handled like the body items.
			if (source.Page.PageHeader != null)
			{
				destination.Page.PageHeader = new global::GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter();
				foreach (global::GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem in source.Page.PageHeader.ReportItems)
				{
					var item = new Services.Data.SerializedReportItem(reportItem, null).DeserializeWithoutSiting(host);
					destination.Page.PageHeader.ReportItems.Add(item);
				}
			}
			if (source.Page.PageFooter != null)
			{
				destination.Page.PageFooter = new global::GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter();
				foreach (global::GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem in source.Page.PageFooter.ReportItems)
				{
					var item = new Services.Data.SerializedReportItem(reportItem, null).DeserializeWithoutSiting(host);
					destination.Page.PageFooter.ReportItems.Add(item);
				}
			}
		}

		private void DuplicateReportSectionSettings(global::GrapeCity.ActiveReports.PageReportModel.ReportSection source, global::GrapeCity.ActiveReports.PageReportModel.ReportSection destination, bool isDashboard)
		{
			if (source == null || destination == null)
			{
				return;
			}
			// The name is generated before the copy is inserted, so it uses the current count plus
			// one.
			string newName = GetNextSectionName(isDashboard);
			// Width, body height and hidden state are copied in every mode; page geometry,
			// orientation and columns only outside Dashboard mode.
			destination.Width = source.Width;
			destination.Name = newName;
			destination.Body.Height = source.Body.Height;
			destination.Visibility.Hidden = source.Visibility.Hidden;
			if (!isDashboard)
			{
				destination.Page.PaperOrientation = source.Page.PaperOrientation;
				destination.Page.LeftMargin = source.Page.LeftMargin;
				destination.Page.RightMargin = source.Page.RightMargin;
				destination.Page.TopMargin = source.Page.TopMargin;
				destination.Page.BottomMargin = source.Page.BottomMargin;
				destination.Page.PageWidth = source.Page.PageWidth;
				destination.Page.PageHeight = source.Page.PageHeight;
				destination.Page.Columns = source.Page.Columns;
				destination.Page.ColumnSpacing = source.Page.ColumnSpacing;
			}
		}

		/// <summary>
		/// Performs drag and drop of the report section with the given index to the given position.
		/// </summary>
		internal void DoDragDropReportSection(int from, int to)
		{
			// An invalid source index or fewer than two sections makes this a no-op; the target
			// index is passed on unchecked.
			if (from < 0 || from >= Report.ReportSections.Count || Report.ReportSections.Count < 2)
			{
				return;
			}

			// Despite its name, destination holds the section being moved.
			global::GrapeCity.ActiveReports.PageReportModel.ReportSection destination = Report.ReportSections[from];
			var designerHost = GetDesignerHost();
			if (designerHost.GetDesigner(designerHost.RootComponent) is not ReportDefinitionDesigner reportDefinitionDesigner)
			{
				return;
			}
			using (new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(Report, TypeDescriptor.GetProperties(typeof(global::GrapeCity.ActiveReports.PageReportModel.Report))["ReportSections"]))
			{
				// After the move, the section's designer is destroyed and recreated so it matches
				// the section's new position, all inside one ReportSections update.
				Report.ReportSections.Move(from, to);
				designerHost.DestroyComponent(destination);
				(reportDefinitionDesigner as IReportDesignerFactory)?.GetDesigner(destination);
				// The moved section becomes active at its new index.
				reportDefinitionDesigner.ActiveSectionIndex = to;
			}
			// The moved section replaces the current selection.
			SelectionService.SetSelectedComponents(new object[] { destination }, System.ComponentModel.Design.SelectionTypes.Replace);
		}
		#endregion

		#region Change handling

		private void OnComponentChanged(object sender, System.ComponentModel.Design.ComponentChangedEventArgs e)
		{
			// Events without a member are ignored.
			if ((e == null) || (e.Member == null))
			{
				return;
			}

			// Changes to the layer list or to ActiveLayer itself trigger a check that the active
			// layer still exists.
			if (((e.Member.Name == "Layers") && (e.Component == DesignerProperties.Layers))
				|| (e.Member.Name == "ActiveLayer" && e.Component == DesignerProperties))
			{
				UpdateActiveLayer();
			}

			if (e.Component is LayerDesigner layer)
			{
				// Only visibility or transparency of a layer changes what is drawn, so only those
				// repaint; any change to a layer designer returns here and never reaches undo
				// recording.
				if ((e.Member.Name == layer.DesignerVisibleProperty.Name) || (e.Member.Name == layer.DesignerTransparencyProperty.Name))
				{
					InvalidateAllDesigners();
				}
				return;
			}

			// From here on, only changes to this designer's report are handled.
			if (e.Component != Report)
			{
				return;
			}

			var member = e.Member as PropertyDescriptor;

			if (e.Member.Name == "Themes")
			{
				// Without a theme service the handler returns at this point, skipping the
				// remaining checks, including undo recording, for this change.
				if (_themeService == null)
				{
					return;
				}
				_themeService.CreateTheme(Report.ThemeUri);
				InvalidateAllDesigners();
			}

			if (e.Member.Name == "EmbeddedStyleSheets")
			{
				// Runs only while an undo is in progress and the values differ by reference,
				// reapplying the restored style sheets to the report.
				if (e.OldValue != e.NewValue && _undoService != null && _undoService.UndoInProgress)
				{
					StyleSheetDesigner.UpdateReport(Report);
				}
			}

			if (e.Member.Name == "DataSets")
			{
				global::GrapeCity.ActiveReports.PageReportModel.DataSetCollection oldList = e.OldValue as global::GrapeCity.ActiveReports.PageReportModel.DataSetCollection;
				global::GrapeCity.ActiveReports.PageReportModel.DataSetCollection newList = e.NewValue as global::GrapeCity.ActiveReports.PageReportModel.DataSetCollection;


				// Only when both the old and new lists are DataSetCollection instances.
				if (oldList is not null && newList is not null)
				{
					// Records, by data set name, the site name each sited data set in the new list
					// currently has.
					Dictionary<string, string> currentSiteNames = new Dictionary<string, string>();
					foreach (global::GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet in newList)
					{
						if (dataSet.Site != null)
						{
							currentSiteNames[dataSet.Name] = dataSet.Site.Name;
						}
					}

					// Every sited data set from either list is removed from the container while
					// its site object is kept; Union removes repeated references, so one present
					// in both lists is handled once.
					foreach (global::GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet in oldList.Cast<global::GrapeCity.ActiveReports.PageReportModel.IDataSet>().Union(newList.Cast<global::GrapeCity.ActiveReports.PageReportModel.IDataSet>()))
					{
						if (dataSet.Site != null)
						{
							IComponent component = GetDesignerHost().Container.Components[dataSet.Site.Name];
							if (component is not null)
							{
								// A data set with a plain component designer (no control) keeps its own site.
								ISite currentSite = component.Site = (GetDesignerHost().GetDesigner(component) as System.Windows.Forms.Control)?.Site ?? component.Site;
								GetDesignerHost().Container.Remove(component);
								component.Site = currentSite;
							}
						}
					}

					// Data sets of the new list are added back under the site names recorded
					// earlier; their Site is cleared first so the container can site them again.
					foreach (global::GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet in newList)
					{
						if (currentSiteNames.TryGetValue(dataSet.Name, out var value))
						{
							dataSet.Site = null;
							GetDesignerHost().Container.Add(dataSet, value);
						}
					}

					// Data sets with no designer are added under a name the container generates.
					// Those with a control designer take back the designer's site.
					foreach (global::GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet in newList)
					{
						// One re-added above with a plain component designer stays as it is.
						var designer = GetDesignerHost().GetDesigner(dataSet);
						if (designer is null)
						{
							dataSet.Site = null;
							GetDesignerHost().Container.Add(dataSet);
						}
						else if (designer is System.Windows.Forms.Control control)
						{
							dataSet.Site = control.Site;
						}
					}
				}
			}

			// Later handling needs a property descriptor and a changed value; the comparison is by
			// reference because the values are typed as object.
			if (member is null || e.OldValue == e.NewValue)
			{
				return;
			}
			if (e.Member.Name == "PageSize")
			{
				// A veto from the EudService writes the old value back, refreshes the UI for
				// reports where IsFplReport is true, and records no undo unit.
				if (!RaiseLayoutChanging(LayoutChangeType.ReportSize, "Report", e.NewValue, e.OldValue))
				{
					member.SetValue(Component, e.OldValue);
					UpdateFplUI();
					return;
				}
				RaiseLayoutChanged(LayoutChangeType.ReportSize);
			}
			// Undo units are recorded only outside undo and outside loading; properties typed as
			// ReportComponent or as any ICollection are left out here.
			if (_undoService != null && !_undoService.UndoInProgress && !GetDesignerHost().Loading)
			{
				if (typeof(global::GrapeCity.ActiveReports.PageReportModel.ReportComponent).IsAssignableFrom(member.PropertyType) ||
					typeof(System.Collections.ICollection).IsAssignableFrom(member.PropertyType))
				{
					return;
				}
				// The unit keeps component, member and both values.
				_undoService.AddUndoUnit(new ComponentChangeUndoUnit(e.Component as IComponent, e.Member, e.OldValue, e.NewValue));
			}
		}

		private void UpdateFplUI()
		{
			// Only reports where IsFplReport is true get their root designer UI refreshed.
			if (!_report.IsFplReport())
			{
				return;
			}
			var designerHost = GetDesignerHost();
			var rootDesigner = designerHost.GetDesigner(designerHost.RootComponent) as ReportDefinitionDesigner;
			rootDesigner?.UpdateUI();
		}

		private void OnScaleChanged(object sender, EventArgs e)
		{
			// Any scale change repaints every designer.
			InvalidateAllDesigners();
		}

		private void DocDataSaving(object sender, EventArgs e)
		{
			// Runs only when the document has a path and the master report path is absolute.
			if (DocData is null || string.IsNullOrEmpty(DocData.Path) || string.IsNullOrEmpty(MasterReport) || !Path.IsPathRooted(MasterReport))
			{
				return;
			}

			// The master path is rewritten relative to the document's directory. Example: master
			// C:\r\m\Master with document C:\r\d\Doc; if the helper yields ..\m, the stored value
			// becomes ..\m\Master.
			string relativeMasterPath = ReportDesignHelpers.GetPathRelativeTo(Path.GetDirectoryName(MasterReport), Path.GetDirectoryName(DocData.Path));
			MasterReportPropertyDescriptor?.SetValue(Component, Path.Combine(relativeMasterPath, Path.GetFileName(MasterReport)));
		}

		/// <summary>
		/// Invalidate all designers.
		/// </summary>
		private void InvalidateAllDesigners()
		{
			// Repaints the current section's body, header and footer designers (drop rendering
			// objects, update visuals, then clear children) and finally invalidates the behavior
			// service.
			try
			{
				var designerHost = GetDesignerHost();

				// With no host or no root component nothing is repainted.
				if (designerHost != null)
					if (designerHost.RootComponent != null)
					{
						var reportDesigner = designerHost.GetDesigner(designerHost.RootComponent) as ReportDefinitionDesigner;
						if (reportDesigner?.CurrentReportSection?.Body != null)
						{
							if (designerHost.GetDesigner(reportDesigner.CurrentReportSection.Body) is SectionDesigner designer)
							{
								designer.DeleteRenderingObjects();
								designer.UpdateVisuals();
								InvalidateChildDesigners(designer.Controls);
							}
						}
						if (reportDesigner?.CurrentReportSection?.Page.PageHeader != null)
						{
							if (designerHost.GetDesigner(reportDesigner.CurrentReportSection.Page.PageHeader) is SectionDesigner designer)
							{
								designer.DeleteRenderingObjects();
								designer.UpdateVisuals();
								InvalidateChildDesigners(designer.Controls);
							}
						}
						if (reportDesigner?.CurrentReportSection?.Page.PageFooter != null)
						{
							if (designerHost.GetDesigner(reportDesigner.CurrentReportSection.Page.PageFooter) is SectionDesigner designer)
							{
								designer.DeleteRenderingObjects();
								designer.UpdateVisuals();
								InvalidateChildDesigners(designer.Controls);
							}
						}
						if (Component?.Site != null)
						{
							if (BehaviorService != null)
							{
								BehaviorService.Invalidate();
							}
						}
					}
			}
			catch (NullReferenceException) { }
		}

		/// <summary>
		/// Recurses through the whole control tree; only ReportComponentDesigner children drop
		/// their rendering objects, but children of any control are visited.
		/// </summary>
		private static void InvalidateChildDesigners(System.Windows.Forms.Control.ControlCollection controls)
		{
			foreach (System.Windows.Forms.Control child in controls)
			{
				if (child is ReportComponentDesigner childDesigner)
				{
					childDesigner.DeleteRenderingObjects();
				}
				if (child.Controls.Count > 0)
					InvalidateChildDesigners(child.Controls);
			}
		}
		#endregion
	}
}
