using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.BandedList;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.ActiveReports.Rendering.Components.Bullet;
using GrapeCity.ActiveReports.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Matrix;
using GrapeCity.ActiveReports.Rendering.Components.Sparkline;
using GrapeCity.ActiveReports.Rendering.Components.Table;
using GrapeCity.ActiveReports.Rendering.Properties;
using GrapeCity.ActiveReports.Rendering.Tools.Image;
using GrapeCity.ActiveReports.ReportsCore.DataBuilder;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	using Resources = GrapeCity.ActiveReports.Rendering.Properties.Resources;
	/// <summary>
	/// Rendering-component factory; the public methods are virtual so a subclass can replace item
	/// creation, custom item creation or resource texts.
	/// </summary>
	public class RenderReportItemFactory : IRenderReportItemFactory
	{
		/// <summary>
		/// Contains information about resource rendering.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected enum ResourceType
		{
			/// <summary>
			/// Resource of Table of Contents preview.
			/// </summary>
			TocLicenseBanner,
			/// <summary>
			/// Resource of Map preview.
			/// </summary>
			MapLicenseBanner,
			/// <summary>
			/// Message of Barcode OverflowException.
			/// </summary>
			BarcodeFitError
		}
		/// <summary>
        /// Creates an RenderReportItemFactory instance.
        /// </summary>
        public static readonly RenderReportItemFactory Instance = new RenderReportItemFactory();
		/// <summary>
		/// Creates an IPropertyBag instance for the specified report item.
		/// </summary>
		/// <param name="reportItemDefinition">The RDL report item.</param>
		/// <param name="renderingContext">Instance of the IReportRenderingContext interface containing the report rendering context.</param>
		/// <param name="dataScope">The data context.</param>
		/// <param name="program">The corresponding report item program.</param>
		/// <returns>The IPropertyBag instance for the specified report item.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected IPropertyBag CreatePropertiesBag(ReportItem reportItemDefinition, IReportRenderingContext renderingContext, IDataScopeInternal dataScope, IReportItemProgram<ReportItem> program)
		{
			// CreateCustomReportItem builds the same bag directly with the same four arguments
			// instead of calling this method.
			return new ReportItemPropertyBag(reportItemDefinition, renderingContext, dataScope, program);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual string GetResource(RenderReportItemFactory.ResourceType resourceType, IReportItemProgram<ReportItem> program)
		{
			// The service may be missing from the rendering context; the banner cases below then
			// format a null-replaced text instead of failing.
			ILocalizedTextService localizedTextService = (ILocalizedTextService)program.RenderingContext.GetService(typeof(ILocalizedTextService));
			switch (resourceType)
			{
			case RenderReportItemFactory.ResourceType.TocLicenseBanner:
			{
				string text = (localizedTextService != null) ? localizedTextService.GetLocalizedText("TocLicenseBanner") : null;
				// string.Format throws on a null format string, so a missing service or missing
				// key becomes an empty format here.
				if (text == null)
				{
					text = string.Empty;
				}
				// The version resource and a fixed literal fill placeholders {0} and {1} of the
				// localized text; texts without placeholders simply ignore them.
				return string.Format(text, Resources.ArVersion, "sales@vendor.example");
			}
			case RenderReportItemFactory.ResourceType.MapLicenseBanner:
			{
				string localizedText = (localizedTextService != null) ? localizedTextService.GetLocalizedText("MapLicenseBanner") : null;
				if (localizedText == null)
				{
					localizedText = string.Empty;
				}
				return string.Format(localizedText, Resources.ArVersion, "sales@vendor.example");
			}
			case RenderReportItemFactory.ResourceType.BarcodeFitError:
				return Resources.ErrBarcodeFit;
			default:
				// Any ResourceType value beyond the three handled above throws rather than
				// returning a default text.
				throw new NotImplementedException();
			}
		}
		/// <summary>
		/// Resolves a data region's scope in up to three tries: FindRegion with the region and
		/// namespace, then a direct GetRegion by region name, then a lookup under the namespace.
		/// Create passes the data set name as namespaceName. If all tries yield null, it throws
		/// InvalidOperationException naming the region.
		/// </summary>
		private IDataScopeInternal GetDataRegionScope(IDataScopeInternal currentDataContext, string regionName, string namespaceName)
		{
			DataScopeBase dataScope = currentDataContext as DataScopeBase;
			if (dataScope != null)
			{
				// Only scopes derived from DataScopeBase offer FindRegion; other
				// IDataScopeInternal implementations skip straight to GetRegion.
				IDataScopeInternal region = dataScope.FindRegion(regionName, namespaceName, null);
				if (region != null)
				{
					return region;
				}
			}
			IDataScopeInternal result = currentDataContext.GetRegion(regionName);
			if (result == null)
			{
				DataScopeBase namespaceScope = currentDataContext as DataScopeBase;
				if (namespaceScope != null)
				{
					// Here the namespace goes first and the region name last, the reverse of the
					// first FindRegion call.
					result = namespaceScope.FindRegion(namespaceName, null, regionName);
				}
				else
				{
					// The null-conditional lets a missing namespace region fall through to the
					// exception below instead of causing a NullReferenceException.
					result = currentDataContext.GetRegion(namespaceName)?.GetRegion(regionName);
				}
				if (result == null)
				{
					throw new InvalidOperationException(string.Format("Cannot find region '{0}'", regionName));
				}
			}
			return result;
		}
		/// <summary>
		/// This virtual method creates an IReportItem instance for the specified report item.
		/// </summary>
		/// <param name="reportRenderingContext">Instance of the IReportRenderingContext interface containing the report rendering context.</param>
		/// <param name="rdlItem">The RDL specification of the report item for which IReportItem is created.</param>
		/// <param name="currentDataContext">The data context.</param>
		/// <returns>The IReportItem instance for the specified item.</returns>
		public virtual IReportItem Create(IReportRenderingContext reportRenderingContext, ReportItem rdlItem, IDataScopeInternal currentDataContext)
		{
			// Both values are set on every branch below, so the compiler accepts them as
			// definitely assigned before the isRegion test.
			bool isRegion;
			string dataSetName;
			if (rdlItem is DataRegion)
			{
				isRegion = true;
				dataSetName = ((DataRegion)rdlItem).DataSetName;
			}
			else
			{
				CustomReportItem customReportItem = rdlItem as CustomReportItem;
				if (customReportItem == null)
				{
					// Plain report items are never regions and carry an empty data set name.
					ValueTuple<bool, string> valueTuple = new ValueTuple<bool, string>(false, string.Empty);
					isRegion = valueTuple.Item1;
					dataSetName = valueTuple.Item2;
				}
				else
				{
					bool isDataRegion = customReportItem.IsDataRegion;
					PageReportModel.CustomData customData = customReportItem.CustomData;
					// A custom item with no CustomData yields a null data set name, which
					// GetDataRegionScope then passes on as namespaceName.
					string customDataSetName = (customData != null) ? customData.DataSetName : null;
					ValueTuple<bool, string> valueTuple = new ValueTuple<bool, string>(isDataRegion, customDataSetName);
					isRegion = valueTuple.Item1;
					dataSetName = valueTuple.Item2;
				}
			}
			if (isRegion)
			{
				IDataScopeInternal dataRegionScope = this.GetDataRegionScope(currentDataContext, rdlItem.Name, dataSetName);
				GrapeCity.ActiveReports.PageReportModel.Tablix tablix = rdlItem as GrapeCity.ActiveReports.PageReportModel.Tablix;
				if (tablix != null)
				{
					// The tablix is swapped for the one returned by GetTablixWithToggleTotals
					// before the program is fetched, so the program and every type check below see
					// the returned item.
					rdlItem = ReportBuilder.GetTablixWithToggleTotals(reportRenderingContext.ReportStore, tablix, RomUtils.GetReportFrodalteVik(rdlItem));
				}
				// The program is fetched with the region scope, not the outer scope, so it
				// evaluates against the region's data.
				IReportItemProgram<ReportItem> program = reportRenderingContext.GetProgram(rdlItem, dataRegionScope);
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.Table)
				{
					return new GrapeCity.ActiveReports.Rendering.Components.Table.Table((TableProgram)program, dataRegionScope);
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.List)
				{
					return new List((ListProgram)program, dataRegionScope);
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.Chart)
				{
					// The cast to TablixScope throws InvalidCastException if the resolved scope is
					// of another kind; Matrix and Tablix below rely on the same cast.
					return new GrapeCity.ActiveReports.Rendering.Components.Chart.Chart(program, (TablixScope)dataRegionScope);
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.DV.Chart)
				{
					return new ChartComponent(program, dataRegionScope);
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.Matrix)
				{
					return new GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix(program, (TablixScope)dataRegionScope);
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.Tablix)
				{
					return new GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix(program, (TablixScope)dataRegionScope);
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.FixedPage)
				{
					return new FixedPage((FixedPage.ProgramImpl)program, dataRegionScope, false);
				}
				if (rdlItem is CustomReportItem)
				{
					// A custom item flagged as a data region is built with its region scope rather
					// than the outer one.
					return this.CreateCri(reportRenderingContext, rdlItem, dataRegionScope, program);
				}
				// A data region of an unrecognized type produces no component.
				return null;
			}
			else
			{
				// Maps and subreports get their program from a child region named after the item;
				// that lookup can return null, and CreateSubreport repeats it and throws if it is
				// missing.
				IReportItemProgram<ReportItem> program2 = (rdlItem is GrapeCity.ActiveReports.PageReportModel.Map || rdlItem is GrapeCity.ActiveReports.PageReportModel.Subreport) ? reportRenderingContext.GetProgram(rdlItem, currentDataContext.GetRegion(rdlItem.Name)) : reportRenderingContext.GetProgram(rdlItem, currentDataContext);
				if (rdlItem is TableOfContents)
				{
					return new TableOfContentsItem(program2, currentDataContext, this.GetResource(RenderReportItemFactory.ResourceType.TocLicenseBanner, program2));
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.TextBox)
				{
					return RenderReportItemFactory.CreateTextBox(reportRenderingContext, rdlItem, currentDataContext, program2);
				}
				GrapeCity.ActiveReports.PageReportModel.Map map = rdlItem as GrapeCity.ActiveReports.PageReportModel.Map;
				if (map != null)
				{
					// The map gets the map license banner text, which is empty when no localized
					// text is found.
					return RenderReportItemFactory.CreateMap(program2, currentDataContext, map, this.GetResource(RenderReportItemFactory.ResourceType.MapLicenseBanner, program2));
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.CheckBox)
				{
					return new CheckBox((CheckBoxProgram)program2, currentDataContext);
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.Image)
				{
					return RenderReportItemFactory.CreateImage(rdlItem, currentDataContext, program2);
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.Line)
				{
					return new Line(program2, currentDataContext);
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.Shape)
				{
					return new Shape(program2, currentDataContext);
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.Container)
				{
					return new Rectangle((ContainerProgram)program2, currentDataContext);
				}
				if (rdlItem is PartItem)
				{
					return new ReportPartItemWrapper((PartItemProgram)program2, currentDataContext);
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.OverflowPlaceHolder)
				{
					return new OverflowPlaceHolder(program2, currentDataContext);
				}
				if (rdlItem is CustomReportItem)
				{
					// A custom item that is not a data region is built with the current scope.
					return this.CreateCri(reportRenderingContext, rdlItem, currentDataContext, program2);
				}
				if (rdlItem is GrapeCity.ActiveReports.PageReportModel.Subreport)
				{
					return RenderReportItemFactory.CreateSubreport(rdlItem, currentDataContext, program2);
				}
				// Unrecognized item types produce no component, and the caller must handle null.
				return null;
			}
		}
		private static IReportItem CreateSubreport(ReportItem rdlItem, IDataScopeInternal currentDataContext, IReportItemProgram<ReportItem> program)
		{
			// A null or empty localized message falls back to the built-in SubreportErrorMessage
			// resource below.
			string localizedText = ((ILocalizedTextService)program.RenderingContext.GetService(typeof(ILocalizedTextService)))?.GetLocalizedText("SubreportErrorMessage");
			IDataScopeInternal region = currentDataContext.GetRegion(rdlItem.Name);
			if (region == null)
			{
				throw new InvalidOperationException(string.Format("Cannot find region '{0}'", rdlItem.Name));
			}
			// The region is cast to SubreportScope, so a region of another type throws
			// InvalidCastException.
			return new Subreport((SubreportProgram)program, (SubreportScope)region, string.IsNullOrEmpty(localizedText) ? Resources.SubreportErrorMessage : localizedText);
		}
		private static IReportItem CreateImage(ReportItem rdlItem, IDataScopeInternal currentDataContext, IReportItemProgram<ReportItem> program)
		{
			ImageProgram imageProgram = (ImageProgram)program;
			// One Image is shared only for a static image with no drillthrough whose nearest
			// TableGroup ancestor has a constant grouping label; in every other case each call
			// builds a new Image.
			if (imageProgram.IsStatic && !imageProgram.HasDrillthroughAction && !RenderReportItemFactory.NotInTableOrIsInLabeledTableGrouping(rdlItem))
			{
				Image result;
				// The first qualifying call creates the Image and stores it on the program, and
				// later calls return that same object with its first data scope.
				if ((result = (Image)imageProgram.StaticInstance) == null)
				{
					result = (Image)(imageProgram.StaticInstance = new Image(imageProgram, currentDataContext));
				}
				return result;
			}
			return new Image(imageProgram, currentDataContext);
		}
		private static IReportItem CreateTextBox(IReportRenderingContext context, ReportItem rdlItem, IDataScopeInternal currentDataContext, IReportItemProgram<ReportItem> program)
		{
			TextBoxProgram textBoxProgram = (TextBoxProgram)program;
			// Same sharing rule as CreateImage, plus a text box that acts as a toggle is never
			// shared, since its state can differ per instance.
			if (textBoxProgram.IsStatic && !context.ReportStore.ToggleMap.IsToggle(rdlItem as GrapeCity.ActiveReports.PageReportModel.TextBox) && !textBoxProgram.HasDrillthroughAction && !RenderReportItemFactory.NotInTableOrIsInLabeledTableGrouping(rdlItem))
			{
				TextBox result;
				if ((result = (TextBox)textBoxProgram.StaticInstance) == null)
				{
					result = (TextBox)(textBoxProgram.StaticInstance = new TextBox(textBoxProgram, currentDataContext));
				}
				return result;
			}
			return new TextBox(textBoxProgram, currentDataContext);
		}
		private IReportItem CreateCri(IReportRenderingContext context, ReportItem definition, IDataScopeInternal dataContext, IReportItemProgram<ReportItem> program)
		{
			CustomReportItem customReportItem = (CustomReportItem)definition;
			IReportItem reportItem = this.CreateCustomReportItem(context, customReportItem, dataContext, program);
			// A null from CreateCustomReportItem, which can be overridden, passes straight through
			// as null.
			if (reportItem != null)
			{
				return RenderReportItemFactory.WrapCustomReportItem(context, definition, reportItem as ICustomReportItem, reportItem, dataContext, program);
			}
			return null;
		}
		/// <summary>
		/// Gets a dictionary containing all default CustomReportItem types.
		/// </summary>
		/// <returns>A dictionary containing all default CustomReportItem types.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IDictionary<string, Type> GetBuildInCustomReportItemTypes()
		{
			// A new dictionary is built on every call, so callers may change it freely. Its keys
			// match the Type strings tested in CreateCustomReportItem, where InputField resolves
			// to TextInputField or CheckBoxField rather than InputFieldBase.
			return new Dictionary<string, Type>
			{
				{
					"BandedList",
					typeof(GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList)
				},
				{
					"ContentPlaceHolder",
					typeof(ContentPlaceHolder)
				},
				{
					"Barcode",
					typeof(GrapeCity.ActiveReports.Rendering.Components.Barcode.Barcode)
				},
				{
					"Bullet",
					typeof(BulletChart)
				},
				{
					"Sparkline",
					typeof(SparklineChart)
				},
				{
					"FormattedText",
					typeof(GrapeCity.ActiveReports.FormattedText.FormattedTextReportItem)
				},
				{
					"InputField",
					typeof(InputFieldBase)
				}
			};
		}
		/// <summary>
		/// Creates an ICustomReportItem for the specified report item.
		/// </summary>
		/// <param name="context">Instance of the IReportRenderingContext interface containing the report rendering context.</param>
		/// <param name="definition">The RDL definition of the CustomReportItem for which ICustomReportItem is created.</param>
		/// <param name="dataContext">The data context.</param>
		/// <param name="program">The corresponding report item program.</param>
		/// <returns>The ICustomReportItem instance for the specified item.</returns>
		public virtual IReportItem CreateCustomReportItem(IReportRenderingContext context, CustomReportItem definition, IDataScopeInternal dataContext, IReportItemProgram<ReportItem> program)
		{
			// Type matching uses string ==, so it is ordinal and case-sensitive: "barcode" matches
			// nothing and takes the fallback path below.
			string type = definition.Type;
			IReportItem result;
			if (!(type == "BandedList"))
			{
				if (!(type == "ContentPlaceHolder"))
				{
					if (!(type == "Barcode"))
					{
						if (!(type == "Bullet"))
						{
							if (!(type == "Sparkline"))
							{
								if (!(type == "FormattedText"))
								{
									if (!(type == "InputField"))
									{
										// Unknown types leave result null, which triggers the
										// AltReportItem fallback further down.
										result = null;
									}
									else
									{
										result = this.CreateInputField(definition, program, dataContext);
									}
								}
								else
								{
									result = new GrapeCity.ActiveReports.FormattedText.FormattedTextReportItem(program, dataContext);
								}
							}
							else
							{
								// Sparkline and Bullet get no program or scope in their
								// constructors; if they implement ICustomReportItem, their data
								// arrive through Initialize below.
								result = new SparklineChart();
							}
						}
						else
						{
							result = new BulletChart();
						}
					}
					else
					{
						// The barcode receives its fit-error message from GetResource, so an
						// override of GetResource can change it.
						result = new GrapeCity.ActiveReports.Rendering.Components.Barcode.Barcode(program, dataContext)
						{
							ErrorText = this.GetResource(RenderReportItemFactory.ResourceType.BarcodeFitError, program)
						};
					}
				}
				else
				{
					result = new ContentPlaceHolder(program, dataContext);
				}
			}
			else
			{
				result = new GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList(program, dataContext);
			}
			IReportItem reportItem = result;
			// Only components that implement ICustomReportItem are initialized; the others must
			// already hold their data from their constructors.
			ICustomReportItem customReportItem = reportItem as ICustomReportItem;
			if (customReportItem != null)
			{
				ReportItemPropertyBag propertyBag = new ReportItemPropertyBag(definition, context, dataContext, program);
				// With CustomData present, the scope is adapted by CustomDataAdapter for this
				// definition before it is handed over; otherwise the raw scope is passed.
				if (definition.CustomData != null)
				{
					customReportItem.Initialize(CustomDataAdapter.AsCustomData(dataContext, definition), propertyBag);
				}
				else
				{
					customReportItem.Initialize(dataContext, propertyBag);
				}
			}
			// Result is null for an unknown Type or an InputField whose InputType has no matching
			// case.
			if (reportItem != null)
			{
				return reportItem;
			}
			ReportItem altReportItem = definition.AltReportItem;
			// With no AltReportItem, a Container copying the item's name, position, size,
			// visibility and data-element settings takes its place, so Create renders an empty
			// Rectangle of the same size. An AltReportItem that is itself an unknown custom item
			// recurses through this method again.
			return this.Create(context, altReportItem ?? new GrapeCity.ActiveReports.PageReportModel.Container
			{
				Name = definition.Name,
				Top = definition.Top,
				Left = definition.Left,
				Width = definition.Width,
				Height = definition.Height,
				Visibility = definition.Visibility,
				DataElementName = definition.DataElementName,
				DataElementOutput = definition.DataElementOutput
			}, dataContext);
		}
		private IInputField CreateInputField(CustomReportItem definition, IReportItemProgram<ReportItem> program, IDataScopeInternal dataContext)
		{
			// A missing InputType custom property defaults to Text; any value other than Text or
			// CheckBox returns null and so reaches the fallback in CreateCustomReportItem.
			switch (definition.GetCustomPropertyAsEnum("InputType", InputType.Text))
			{
			case InputType.Text:
				return new TextInputField(program, dataContext);
			case InputType.CheckBox:
				return new CheckBoxField(program, dataContext);
			default:
				return null;
			}
		}
		/// <summary>
		/// Walks up the Parent chain to the nearest TableGroup and reports true unless that group's
		/// label is constant. Example: a text box in a cell under a TableGroup with a constant
		/// label gives false, so the callers may share its static component; a top-level item gives
		/// true.
		/// </summary>
		private static bool NotInTableOrIsInLabeledTableGrouping(ReportComponent reportComponent)
		{
			// A null component or one with no parent counts as not being in a table.
			if (((reportComponent != null) ? reportComponent.Parent : null) == null)
			{
				return true;
			}
			TableGroup tableGroup = reportComponent.Parent as TableGroup;
			if (tableGroup != null)
			{
				return !tableGroup.Grouping.Label.IsConstant;
			}
			// A parent that is not a ReportComponent becomes a null argument, so the recursion
			// ends with true.
			return RenderReportItemFactory.NotInTableOrIsInLabeledTableGrouping(reportComponent.Parent as ReportComponent);
		}
		private static IReportItem WrapCustomReportItem(IReportRenderingContext context, ReportItem definition, ICustomReportItem iCustomReportItem, IReportItem iReportItem, IDataScopeInternal dataScopeInternal, IReportItemProgram<ReportItem> program)
		{
			// Components that already implement IReportItedalteVik are returned as they are.
			// Only bare custom items are wrapped, and fixed-size data regions get a wrapper of
			// their own.
			if (iCustomReportItem != null && !(iReportItem is IReportItedalteVik))
			{
				// Both interfaces are required; an item with only one of them gets the generic
				// wrapper.
				if (iReportItem is IFixedSizeItem && iReportItem is IDataRegion)
				{
					return new FixedSizeDataRegion(iCustomReportItem, context, definition, dataScopeInternal, program);
				}
				return new CustomReportItemWrapper(iCustomReportItem, context, definition, dataScopeInternal, program);
			}
			return iReportItem;
		}
		private static GrapeCity.ActiveReports.Rendering.Components.Map.Map CreateMap(IReportItemProgram<ReportItem> program, IDataScopeInternal currentDataContext, GrapeCity.ActiveReports.PageReportModel.Map map, string licenseBannerText)
		{
			// Keeps only vector layers whose spatial data is a MapSpatialDataSet with a non-empty
			// data set name; other layers get no scope entry.
			var array = (from cr in map.MapLayers.OfType<MapVectorLayer>()
			select new { Name = cr.Name, DataSet = cr.MapSpatialData as MapSpatialDataSet } into cs
			where cs.DataSet != null && !string.IsNullOrEmpty((string)cs.DataSet.DataSetName)
			select cs).ToArray();
			Dictionary<string, IDataScopeInternal> dictionary = new Dictionary<string, IDataScopeInternal>();
			foreach (MapDataRegion mapDataRegion in map.MapDataRegions)
			{
				// Scopes for map data regions are looked up as "<map>.<region>" but stored under
				// the bare region name. Example: map "M" and region "R" read "M.R" and store key
				// "R". Missing scopes are skipped.
				IDataScopeInternal region = currentDataContext.GetRegion(map.Name + "." + mapDataRegion.Name);
				if (region != null)
				{
					dictionary.Add(mapDataRegion.Name, region);
				}
			}
			foreach (var layerDataSet in array)
			{
				// Layer scopes are looked up as "<map>.<layer>.<dataset>" and stored as
				// "<layer>.<dataset>". Because Dictionary.Add throws on a duplicate key, two
				// layers with the same name and data set would fail here.
				IDataScopeInternal region2 = currentDataContext.GetRegion(map.Name + "." + layerDataSet.Name + "." + (string)layerDataSet.DataSet.DataSetName);
				if (region2 != null)
				{
					dictionary.Add(layerDataSet.Name + "." + (string)layerDataSet.DataSet.DataSetName, region2);
				}
			}
			// The map's own scope is the region named after the map. The image locator wraps the
			// report's IImageLocatorService, which the as cast leaves null if the service is
			// missing or of another type.
			return new GrapeCity.ActiveReports.Rendering.Components.Map.Map(program, currentDataContext.GetRegion(map.Name), new MapImageLocator(program.Report.GetService(typeof(IImageLocatorService)) as IImageLocatorService), dictionary, licenseBannerText);
		}
	}
}
