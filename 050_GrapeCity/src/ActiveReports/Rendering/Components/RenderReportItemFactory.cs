/*
 * Turns RDL report item definitions into renderable item objects. Create first splits items into
 * data regions, which get a nested region scope from GetDataRegionScope, and plain items, which
 * use the current scope. Maps and subreports are the exception and use the child region named
 * after the item. It then asks the rendering context for the item's program and builds the
 * matching component. Custom items go through CreateCustomReportItem, which picks a built-in type
 * by its Type string, initializes it with a property bag, and falls back to an alternate item or a
 * bare container. WrapCustomReportItem then adapts items that cannot render themselves. Static
 * text boxes and images may be cached on their program and reused.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rendering.Extensibility;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.FormattedText;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Barcode;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Rendering.Components.Map;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.Rendering.Tools.Image;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>.
	/// Factory for objects that implement ReportItems .
	/// </summary>
	public class RenderReportItemFactory : IRenderReportItemFactory
	{
		/// <summary>.
		/// Singleton instance
		/// </summary>
		public static readonly RenderReportItemFactory Instance = new RenderReportItemFactory();

		/// <summary>
		/// Builds the same kind of property bag that CreateCustomReportItem creates inline for
		/// custom items.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected IPropertyBag CreatePropertiesBag(ReportItem reportItemDefinition, IReportRenderingContext renderingContext, IDataScopeInternal dataScope, IReportItemProgram<ReportItem> program)
		{
			return new ReportItemPropertyBag(reportItemDefinition, renderingContext, dataScope, program);
		}

		/// <summary>
		/// Represents type of the resource we are requesting from the <see cref="IReportRenderingContext"/>. 
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected enum ResourceType
		{
			/// <summary>
			/// Table of Contents license banner resource.
			/// </summary>
			TocLicenseBanner,
			/// <summary>
			/// Map license banner resource.
			/// </summary>
			MapLicenseBanner,
			/// <summary>
			/// Barcode fit error banner.
			/// </summary>
			BarcodeFitError
		}

		/// <summary>
		/// Override for the item's resource methods.
		/// </summary>
		/// <exception cref="System.NotImplementedException"></exception>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected virtual string GetResource(ResourceType resourceType, IReportItemProgram<ReportItem> program)
		{
			// The service is looked up once for every case; if it is missing or has no text, the
			// format string is empty and the banner comes out empty.
			object service = program.RenderingContext.GetService(typeof(ILocalizedTextService));
			switch (resourceType)
			{
				case ResourceType.TocLicenseBanner:
					string localizedText;
					if ((localizedText = ((ILocalizedTextService)service)?.GetLocalizedText("TocLicenseBanner")) == null)
					{
						localizedText = string.Empty;
					}
					// The localized text is a composite format string whose placeholders are
					// filled, in order, with the resource value and a fixed string.
					return string.Format(localizedText, Properties.Resources.rzw, "sales@vendor.example");
				case ResourceType.MapLicenseBanner:
					if ((localizedText = ((ILocalizedTextService)service)?.GetLocalizedText("MapLicenseBanner")) == null)
					{
						localizedText = string.Empty;
					}
					// This banner takes four arguments; placeholder index 1 is always filled with
					// an empty string.
					return string.Format(localizedText, Properties.Resources.rzw, string.Empty, "sales@vendor.example", "portal.vendor.example/account/support");
				case ResourceType.BarcodeFitError:
					// The barcode error does not go through the localized text service; it comes
					// straight from the resources.
					return Properties.Resources.sah;
				default:
					// Any enum value not handled above throws, so adding a ResourceType member
					// requires a new case here.
					throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Finds the scope of a data region by trying, in order: the region under the data set (for
		/// DataScopeBase), the region by item name, then the data set's region nested around the
		/// item. For example, item "Table1" on data set "Orders" tries Table1 under Orders, then
		/// Table1 directly, then Orders containing Table1. If none of these lookups succeeds, it
		/// throws.
		/// </summary>
		private IDataScopeInternal GetDataRegionScope(IDataScopeInternal currentScope, string itemName, string dataSetName)
		{
			if (currentScope is DataScopeBase dataScopeBase)
			{
				IDataScopeInternal region = dataScopeBase.GetRegion(itemName, dataSetName, null);
				if (region != null)
				{
					return region;
				}
			}
			IDataScopeInternal dataScopeInternal = currentScope.GetRegion(itemName);
			if (dataScopeInternal == null)
			{
				if (currentScope is DataScopeBase dataScopeBase2)
				{
					dataScopeInternal = dataScopeBase2.GetRegion(dataSetName, null, itemName);
				}
				else
				{
					IDataScopeInternal region2 = currentScope.GetRegion(dataSetName);
					dataScopeInternal = region2?.GetRegion(itemName);
				}
				if (dataScopeInternal == null)
				{
					throw new System.InvalidOperationException(string.Format("Cannot find region '{0}'", itemName));
				}
			}
			return dataScopeInternal;
		}

		/// <summary>.
		/// Creates implementations for ReportItems.
		/// </summary>
		/// <param name="rdlItem">RDL elemnt for which implementation will be used.</param>
		/// <returns>An implementation.</returns>
		public virtual IReportItem Create(IReportRenderingContext reportRenderingContext, ReportItem rdlItem, IDataScopeInternal currentDataContext)
		{
			// item marks whether the definition acts as a data region and item2 holds its data set
			// name; a custom item with no CustomData yields a null data set name.
			bool item;
			string item2;
			if (rdlItem is DataRegion dataRegion)
			{
				(item, item2) = (true, dataRegion.DataSetName);
			}
			else if (rdlItem is CustomReportItem customReportItem)
			{
				(item, item2) = (customReportItem.IsDataRegion, customReportItem.CustomData?.DataSetName);
			}
			else
			{
				(item, item2) = (false, string.Empty);
			}
			if (item)
			{
				IDataScopeInternal dataRegionScope = GetDataRegionScope(currentDataContext, rdlItem.Name, item2);
				// The definition is replaced by the store's query version before the program is
				// fetched, so the type tests below run on the replaced object.
				rdlItem = reportRenderingContext.ReportStore.GetQueryReportItem(rdlItem);
				IReportItemProgram<ReportItem> program = reportRenderingContext.GetProgram(rdlItem, dataRegionScope);
				if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.Table)
				{
					return new global::GrapeCity.ActiveReports.Rendering.Components.Table.Table((TableProgram)program, dataRegionScope);
				}
				if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.List)
				{
					return new List((ListProgram)program, dataRegionScope);
				}
				if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.Chart)
				{
					// Chart, Matrix and Tablix cast the region scope to TablixData, and the cast
					// throws if the region is of another scope type.
					return new global::GrapeCity.ActiveReports.Rendering.Components.Chart.Chart(program, (TablixData)dataRegionScope);
				}
				if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.Matrix)
				{
					return new global::GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix(program, (TablixData)dataRegionScope);
				}
				if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.Tablix)
				{
					return new global::GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix(program, (TablixData)dataRegionScope);
				}
				if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.FixedPage)
				{
					return new FixedPage((FixedPage.ProgramImpl)program, dataRegionScope, renderAsCri: false);
				}
				if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.CustomReportItem)
				{
					// Custom items flagged as data regions reach CreateCri here with the region
					// scope; those that are not flagged reach it further down with the current
					// scope.
					return CreateCri(reportRenderingContext, rdlItem, dataRegionScope, program);
				}
				return ReportItemsFactories.CreateReportItem(rdlItem, program, dataRegionScope);
			}
			// Maps and subreports get their program built against the child region named after the
			// item; every other plain item uses the current scope unchanged.
			IReportItemProgram<ReportItem> program2 = ((rdlItem is global::GrapeCity.ActiveReports.PageReportModel.Map || rdlItem is global::GrapeCity.ActiveReports.PageReportModel.Subreport) ? reportRenderingContext.GetProgram(rdlItem, currentDataContext.GetRegion(rdlItem.Name)) : reportRenderingContext.GetProgram(rdlItem, currentDataContext));
			if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.TableOfContents)
			{
				// The table of contents receives its license banner text at construction.
				return new TableOfContentsItem(program2, currentDataContext, GetResource(ResourceType.TocLicenseBanner, program2));
			}
			if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.TextBox)
			{
				// Text boxes and images go through helpers that may return a shared cached
				// instance instead of a new object.
				return CreateTextBox(reportRenderingContext, rdlItem, currentDataContext, program2);
			}
			if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.Map rdlItem2)
			{
				return CreateMap(program2, currentDataContext, rdlItem2, GetResource(ResourceType.MapLicenseBanner, program2));
			}
			if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.CheckBox)
			{
				return new CheckBox((CheckBoxProgram)program2, currentDataContext);
			}
			if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.Image)
			{
				return CreateImage(rdlItem, currentDataContext, program2);
			}
			if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.Line)
			{
				return new Line(program2, currentDataContext);
			}
			if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.Shape)
			{
				return new Shape(program2, currentDataContext);
			}
			if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.Container)
			{
				return new Rectangle((ContainerProgram)program2, currentDataContext);
			}
			if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.PartItem)
			{
				return new ReportPartItem((PartItemProgram)program2, currentDataContext);
			}
			if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.OverflowPlaceHolder)
			{
				return new OverflowPlaceHolder(program2, currentDataContext);
			}
			if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.CustomReportItem)
			{
				return CreateCri(reportRenderingContext, rdlItem, currentDataContext, program2);
			}
			if (rdlItem is global::GrapeCity.ActiveReports.PageReportModel.Subreport)
			{
				return CreateSubreport(rdlItem, currentDataContext, program2);
			}
			// Types not matched above are passed to ReportItemsFactories with the program and
			// current scope.
			return ReportItemsFactories.CreateReportItem(rdlItem, program2, currentDataContext);
		}

		/// <summary>
		/// Looks up the region named after the subreport again and throws if it is missing; the
		/// region is then cast to SubreportScope.
		/// </summary>
		private static IReportItem CreateSubreport(ReportItem rdlItem, IDataScopeInternal currentDataContext, IReportItemProgram<ReportItem> program)
		{
			object service = program.RenderingContext.GetService(typeof(ILocalizedTextService));
			string text = ((ILocalizedTextService)service)?.GetLocalizedText("SubreportErrorMessage");
			IDataScopeInternal region = currentDataContext.GetRegion(rdlItem.Name);
			if (region == null)
			{
				throw new System.InvalidOperationException(string.Format("Cannot find region '{0}'", rdlItem.Name));
			}
			// A null or empty localized message falls back to the resource value.
			return new Subreport((SubreportProgram)program, (SubreportScope)region, string.IsNullOrEmpty(text) ? Properties.Resources.sbg : text);
		}

		/// <summary>
		/// One Image is shared per program only when the image is static, has no drillthrough
		/// action, and its nearest table grouping has a constant label.
		/// </summary>
		private static IReportItem CreateImage(ReportItem rdlItem, IDataScopeInternal currentDataContext, IReportItemProgram<ReportItem> program)
		{
			ImageProgram imageProgram = (ImageProgram)program;
			if (imageProgram.IsStatic && !imageProgram.HasDrillthroughAction && !NotInTableOrIsInLabeledTableGrouping(rdlItem))
			{
				// The first qualifying call creates and stores the instance; later calls return
				// that same object, built with the first call's data context.
				return imageProgram.StaticInstance ?? (imageProgram.StaticInstance = new Image(imageProgram, currentDataContext));
			}
			return new Image(imageProgram, currentDataContext);
		}

		private static IReportItem CreateTextBox(IReportRenderingContext reportRenderingContext, ReportItem rdlItem, IDataScopeInternal currentDataContext, IReportItemProgram<ReportItem> program)
		{
			TextBoxProgram textBoxProgram = (TextBoxProgram)program;
			// Text boxes have one more condition for sharing: they must not be toggle items in the
			// store's toggle map.
			if (textBoxProgram.IsStatic && !reportRenderingContext.ReportStore.ToggleMap.IsToggle(rdlItem as global::GrapeCity.ActiveReports.PageReportModel.TextBox) && !textBoxProgram.HasDrillthroughAction && !NotInTableOrIsInLabeledTableGrouping(rdlItem))
			{
				return textBoxProgram.StaticInstance ?? (textBoxProgram.StaticInstance = new TextBox(textBoxProgram, currentDataContext));
			}
			return new TextBox(textBoxProgram, currentDataContext);
		}

		/// <summary>
		/// Creates a CustomReportItem (CRI) from an RDL custom report itm (ie 'special' report item) definition.
		/// Now this is only a wrapper around <see cref="CreateCustomReportItem"/>.
		/// </summary>
		private IReportItem CreateCri(IReportRenderingContext context, ReportItem rdlItem, IDataScopeInternal data, IReportItemProgram<ReportItem> program)
		{
			// The cast assumes the definition is a CustomReportItem; callers reach this only after
			// that type test.
			CustomReportItem definition = (CustomReportItem)rdlItem;
			IReportItem reportItem = CreateCustomReportItem(context, definition, data, program);
			if (reportItem != null)
			{
				ICustomReportItem customReportItem = reportItem as ICustomReportItem;
				// The as-cast yields null for items that do not implement ICustomReportItem, and
				// WrapCustomReportItem then returns them unchanged.
				return WrapCustomReportItem(context, rdlItem, customReportItem, reportItem, data, program);
			}
			return null;
		}

		/// <summary>
		/// Gets a map of built-in custom report items where key is a name of the implementation and value is a type of the implementation.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static IDictionary<string, System.Type> GetBuildInCustomReportItemTypes()
		{
			// A new dictionary is built on each call, so callers may change it freely; the keys
			// match the Type strings tested in CreateCustomReportItem.
			return new Dictionary<string, System.Type>
			{
				{
					"BandedList",
					typeof(global::GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList)
				},
				{
					"ContentPlaceHolder",
					typeof(ContentPlaceHolder)
				},
				{
					"Barcode",
					typeof(global::GrapeCity.ActiveReports.Rendering.Components.Barcode.Barcode)
				},
				{
					"Bullet",
					typeof(global::GrapeCity.ActiveReports.Rendering.Components.Bullet.BulletChart)
				},
				{
					"Sparkline",
					typeof(global::GrapeCity.ActiveReports.Rendering.Components.Sparkline.SparklineChart)
				},
				{
					"FormattedText",
					typeof(FormattedTextReportItem)
				},
				{
					"InputField",
					typeof(InputReportItem)
				}
			};
		}

		/// <summary>
		/// Creates a CustomReportItem (CRI) with given data context.
		/// </summary>
		public virtual IReportItem CreateCustomReportItem(IReportRenderingContext context, CustomReportItem definition, IDataScopeInternal dataContext, IReportItemProgram<ReportItem> program)
		{
			IReportItem reportItem = null;
			// Type is compared with exact, case-sensitive string equality; an unmatched Type
			// leaves reportItem null. Sparkline takes no arguments, Bullet takes only the context,
			// and Barcode gets its fit error text set.
			reportItem = ((definition.Type == "BandedList") ? new global::GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList(program, dataContext) : ((!(definition.Type == "ContentPlaceHolder")) ? ((!(definition.Type == "Barcode")) ? ((!(definition.Type == "Bullet")) ? ((!(definition.Type == "Sparkline")) ? ((!(definition.Type == "FormattedText")) ? ((!(definition.Type == "InputField")) ? null : CreateInputField(definition, program, dataContext)) : ((IReportItem)new FormattedTextReportItem(program, dataContext))) : ((IReportItem)new global::GrapeCity.ActiveReports.Rendering.Components.Sparkline.SparklineChart())) : ((IReportItem)new global::GrapeCity.ActiveReports.Rendering.Components.Bullet.BulletChart(context))) : ((IReportItem)new global::GrapeCity.ActiveReports.Rendering.Components.Barcode.Barcode(program, dataContext)
			{
				ErrorText = GetResource(ResourceType.BarcodeFitError, program)
			})) : ((IReportItem)new ContentPlaceHolder(program, dataContext))));
			// Only items implementing ICustomReportItem are initialized; when the definition
			// carries CustomData, the scope is first adapted through CustomDataAdapter.
			if (reportItem is ICustomReportItem customReportItem)
			{
				IPropertyBag propertyBag = new ReportItemPropertyBag(definition, context, dataContext, program);
				if (definition.CustomData != null)
				{
					customReportItem.Initialize(CustomDataAdapter.AsCustomData(dataContext, definition), propertyBag);
				}
				else
				{
					customReportItem.Initialize(dataContext, propertyBag);
				}
			}
			// A null item, either an unknown Type or an unsupported input type, is replaced by
			// AltReportItem. If that is missing too, a Container copying only the item's layout,
			// visibility and data-element settings is used, and it is built through Create again.
			if (reportItem == null)
			{
				ReportItem reportItem2 = definition.AltReportItem;
				if (reportItem2 == null)
				{
					reportItem2 = new Container
					{
						Name = definition.Name,
						Top = definition.Top,
						Left = definition.Left,
						Width = definition.Width,
						Height = definition.Height,
						Visibility = definition.Visibility,
						DataElementName = definition.DataElementName,
						DataElementOutput = definition.DataElementOutput
					};
				}
				return Create(context, reportItem2, dataContext);
			}
			return reportItem;
		}

		private IInputField CreateInputField(CustomReportItem definition, IReportItemProgram<ReportItem> program, IDataScopeInternal dataContext)
		{
			// Text is the default passed when the InputType property cannot supply a value; any
			// type other than Text or CheckBox returns null, which triggers the alternate-item
			// fallback in CreateCustomReportItem.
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
		/// Walks up the parents to the nearest TableGroup and returns true unless that group's
		/// label is constant. For example, a text box in a group with a constant label returns
		/// false, which allows sharing.
		/// </summary>
		private static bool NotInTableOrIsInLabeledTableGrouping(ReportComponent item)
		{
			// A missing item or parent ends the walk with true; this also happens when a parent is
			// not a ReportComponent, since the as-cast yields null.
			if (item?.Parent == null)
			{
				return true;
			}
			if (item.Parent is TableGroup tableGroup)
			{
				return !tableGroup.Grouping.Label.IsConstant;
			}
			return NotInTableOrIsInLabeledTableGrouping(item.Parent as ReportComponent);
		}

		internal static IReportItem WrapCustomReportItem(IReportRenderingContext reportRenderingContext, ReportItem rdlItem, ICustomReportItem customReportItem, IReportItem reportItem, IDataScopeInternal newContext, IReportItemProgram<ReportItem> program)
		{
			// Only custom items that cannot render themselves are wrapped; items that are both
			// fixed-size and data regions get the fixed-size region adapter, and all others get
			// the general adapter.
			if (customReportItem != null && !(reportItem is IReportItemRender))
			{
				IReportItem reportItem2 = ((!(reportItem is IFixedSizeItem) || !(reportItem is IDataRegion)) ? ((IReportItem)new CustomReportItemAdapter(customReportItem, reportRenderingContext, rdlItem, newContext, program)) : ((IReportItem)new FixedSizeDataRegionAdapter(customReportItem, reportRenderingContext, rdlItem, newContext, program)));
				return reportItem2;
			}
			return reportItem;
		}

		/// <summary>
		/// Collects the map's child scopes into one dictionary. A data region "Sales" on map "Map1"
		/// is looked up as "Map1.Sales" and stored under "Sales". A vector layer "States" on data
		/// set "Geo" is looked up as "Map1.States.Geo" and stored under "States.Geo".
		/// </summary>
		private static global::GrapeCity.ActiveReports.Rendering.Components.Map.Map CreateMap(IReportItemProgram<ReportItem> program, IDataScopeInternal currentDataContext, global::GrapeCity.ActiveReports.PageReportModel.Map mapDef, string mapLicenseBanner)
		{
			// Keeps only vector layers whose spatial data is a MapSpatialDataSet with a non-empty
			// data set name, so the name concatenation below never meets a null data set.
			eh<string, MapSpatialDataSet>[] array = (from t in (from t in mapDef.MapLayers.OfType<MapVectorLayer>()
					select new eh<string, MapSpatialDataSet>(t.Name, t.MapSpatialData as MapSpatialDataSet)).Where(delegate(eh<string, MapSpatialDataSet> t)
				{
					if (t.DataSet != null)
					{
						return !string.IsNullOrEmpty(t.DataSet.DataSetName);
					}
					return false;
				})
				select t).ToArray();
			Dictionary<string, IDataScopeInternal> dictionary = new Dictionary<string, IDataScopeInternal>();
			foreach (MapDataRegion mapDataRegion in mapDef.MapDataRegions)
			{
				IDataScopeInternal region = currentDataContext.GetRegion(mapDef.Name + "." + mapDataRegion.Name);
				if (region != null)
				{
					// Dictionary.Add throws on a repeated key, so region names and layer/data set
					// pairs must be unique within the map.
					dictionary.Add(mapDataRegion.Name, region);
				}
			}
			eh<string, MapSpatialDataSet>[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				eh<string, MapSpatialDataSet> layerData = array2[i];
				IDataScopeInternal region2 = currentDataContext.GetRegion(mapDef.Name + "." + layerData.Name + "." + layerData.DataSet.DataSetName);
				if (region2 != null)
				{
					dictionary.Add(layerData.Name + "." + layerData.DataSet.DataSetName, region2);
				}
			}
			// The map itself gets the region named after the map; the image locator wraps whatever
			// IImageLocatorService the report provides, which is null if the service is absent or
			// of another type.
			return new global::GrapeCity.ActiveReports.Rendering.Components.Map.Map(program, currentDataContext.GetRegion(mapDef.Name), new MapImageLocator(program.Report.GetService(typeof(IImageLocatorService)) as IImageLocatorService), dictionary, mapLicenseBanner);
		}
	}
}
