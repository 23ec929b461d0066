/*
 * Builds the design-time model for a map vector layer: property-grid descriptors, wizard pages and
 * editors that set where the layer's shapes come from, how it binds to analytical data and which
 * elements it embeds. VectorLayerDesigner holds a SpatialDataDesigner, supplied by each concrete
 * subclass, which switches the layer among embedded, shapefile, dataset and data-region sources.
 * It also holds a LayerDataDesigner, which creates or removes the map data region, its grouping
 * and its binding pairs. EmbedSpatialData reads shapes from the current external source, turns
 * their attributes into field definitions and, inside one designer transaction, switches the layer
 * to Embedded and hands the shapes to the polygon, line or point spatial-data designer. That
 * designer encodes each shape as Base64 WKB. Changes to binding pairs flow back into the data
 * region's group expressions through list-changed and component-changed events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using Ddr = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;
using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	// Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;
	/// <summary>
	/// Concrete subclasses supply SpatialData. FieldDefinitions and embedding both go through it,
	/// so it must be ready before those members are used. The class also serves
	/// IMapSpatialDataProvider to the type converters and editors that ask it for spatial fields.
	/// </summary>
	internal abstract class VectorLayerDesigner : LayerDesigner, IServiceProvider
	{
		/// <summary>
		/// Selects which shapes EmbedSpatialData keeps. All keeps every shape. OnlyVisible keeps
		/// only shapes whose bounds overlap the custom view's viewport rectangle.
		/// </summary>
		internal enum SpatialDataVisibility
		{
			All = 0,
			OnlyVisible
		}

		/// <summary>
		/// Source-neutral result of reading external spatial data. It holds the field definitions
		/// to embed and one entry per shape, with that shape's attribute values.
		/// </summary>
		private class EmbeddedDataInfo
		{
			public IEnumerable<MapFieldDefinition> FieldDefinitions { get; set; }

			public IEnumerable<EmbeddedShapeInfo> Elements { get; set; }
		}

		/// <summary>
		/// One shape and its attribute values. Fields holds only columns that have a matching
		/// definition in the surrounding EmbeddedDataInfo.
		/// </summary>
		internal class EmbeddedShapeInfo
		{
			public GeoShape Shape { get; set; }

			public IEnumerable<MapField> Fields { get; set; }
		}

		/// <summary>
		/// Pulls field names out of an expression. For "=Fields!Geo.Value" the name group captures
		/// "Geo", and for "=Fields.Item(\"Geo\")" it skips the optional Item part and also captures
		/// "Geo". Matching ignores case.
		/// </summary>
		private static readonly Regex ReferencedFieldsRegex = new Regex("\\bFields[\\W]+(?:Item[\\W]+)?(?<name>\\w+)",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		private readonly GrapeCity.ActiveReports.PageReportModel.Map _map;

		public abstract SpatialDataDesigner SpatialData { get; }

		/// <summary>
		/// LayerData is created before the properties are published, because the LayerData property
		/// descriptor reads it. DataRegionNameProperty is kept so that LayerDataDesigner can change
		/// the region name through the descriptor rather than through the raw component.
		/// </summary>
		protected VectorLayerDesigner(MapVectorLayer layer, GrapeCity.ActiveReports.PageReportModel.Map map) : base(layer)
		{
			_map = map;
			LayerData = new LayerDataDesigner(this, map);
			AddProperty(this, x => x.LayerData, Categories.Data);
			DataRegionNameProperty = AddProperty(this, x => x.DataRegionName);
		}

		internal GrapeCity.ActiveReports.PageReportModel.Map Map => _map;

		public LayerDataDesigner LayerData { get; private set; }

		public PropertyDescriptor DataRegionNameProperty { get; private set; }

		public MapFieldDefinitionCollection FieldDefinitions => SpatialData.FieldDefinitions;

		/// <summary>
		/// Hidden from the grid but still published as a descriptor. This hidden property is the
		/// key LayerDataDesigner uses to find the layer's MapDataRegion among the map's data
		/// regions.
		/// </summary>
		[Browsable(false)]
		public string DataRegionName
		{
			get => Component.MapDataRegionName;
			set => Component.MapDataRegionName = value;
		}

		/// <summary>
		/// Hides the base Component with a typed view. The cast assumes the layer passed to the
		/// constructor, which is declared as MapVectorLayer.
		/// </summary>
		[Browsable(false)]
		public new MapVectorLayer Component => (MapVectorLayer)base.Component;

		/// <summary>
		/// Answers only IMapSpatialDataProvider, with a new provider over this designer on each
		/// call. Every other service type gets null.
		/// </summary>
		public object GetService(Type serviceType)
		{
			return serviceType == typeof(IMapSpatialDataProvider) ? new SpatialDataProvider(this) : null;
		}

		/// <summary>
		/// Nothing happens when there is no spatial-data designer, when the layer is already
		/// embedded, or when the matching Retrieve method returns null (for example an empty
		/// source, an unknown dataset or a missing data provider). The source kind is detected from
		/// the runtime type of MapSpatialData.
		/// </summary>
		public void EmbedSpatialData(SpatialDataVisibility visibility)
		{
			if (SpatialData == null || SpatialData.Type == SpatialDataDesigner.SpatialDataSourceType.Embedded)
			{
				return;
			}

			EmbeddedDataInfo data = null;

			var shapefile = Component.MapSpatialData as MapShapefile;
			if (shapefile != null)
			{
				data = RetrieveDataFromShapefile(shapefile);
			}

			var spatialDataSet = Component.MapSpatialData as MapSpatialDataSet;
			if (spatialDataSet != null)
			{
				data = RetrieveDataFromDataSet(spatialDataSet);
			}

			var spatialDataRegion = Component.MapSpatialData as MapSpatialDataRegion;
			if (spatialDataRegion != null)
			{
				data = RetrieveDataFromDataRegion(spatialDataRegion);
			}

			if (data == null)
			{
				return;
			}

			// The whole switch runs in one transaction. Type is set first because switching to
			// Embedded can restore stashed field definitions and elements. The clear-and-add that
			// follows then replaces them with the freshly read ones. The shape sequences from a
			// shapefile are lazy, so the file records are projected only here, when EmbedElements
			// enumerates them.
			GrapeCity.ActiveReports.Design.Win.Internal.DesignerTransactionRunner.Invoke(Site, new System.Action(() =>
			{
				SpatialData.TypeProperty.SetValue(this, SpatialDataDesigner.SpatialDataSourceType.Embedded);
				FieldDefinitions.ClearWithNotify();
				FieldDefinitions.AddRangeWithNotify(data.FieldDefinitions);
				var viewportRect = GetViewportRect();
				SpatialData.EmbedElements(data.Elements.Where(shapeInfo =>
					visibility != SpatialDataVisibility.OnlyVisible || IsShapeVisible(shapeInfo.Shape, viewportRect)));
			}));
		}

		/// <summary>
		/// Standard overlap test for two axis-aligned rectangles. Touching edges count as visible.
		/// An empty viewport, as returned for a non-custom view, makes every shape visible.
		/// </summary>
		private static bool IsShapeVisible(GeoShape shape, RectangleF viewportRect)
		{
			if (viewportRect.IsEmpty)
			{
				return true;
			}
			var bounds = shape.Bounds;
			return bounds.Left <= viewportRect.Right && viewportRect.Left <= bounds.Right
				&& bounds.Top <= viewportRect.Bottom && viewportRect.Top <= bounds.Bottom;
		}

		/// <summary>
		/// Zoom and the centre values are evaluated as text and read as percentages. For example,
		/// zoom 200, centre X 50 and centre Y 50 give zoom 2 and centres 0.5. The width is 360/2 =
		/// 180 and the height is 180/2 = 90, so the square side is 180. The centre is x = -180 +
		/// 360*0.5 = 0 and y = -(-90 + 180*0.5) = 0, which gives the rectangle (-90, -90, 180,
		/// 180). The Y value is negated, so a centre Y of 25 puts the centre at +45.
		/// </summary>
		private RectangleF GetViewportRect()
		{
			var customView = _map.MapViewport.MapView as MapCustomView;
			if (customView == null)
			{
				return RectangleF.Empty;
			}

			var zoom = double.Parse(EvaluateAsString(_map.MapViewport.MapView.Zoom)) / 100d;
			var centerX = double.Parse(EvaluateAsString(customView.CenterX)) / 100d;
			var centerY = double.Parse(EvaluateAsString(customView.CenterY)) / 100d;

			// The whole longitude/latitude range in degrees. The viewport side is taken as the
			// larger of the zoomed width and height, so the result is always square.
			var world = new RectangleF(-180f, -90f, 360f, 180f);
			double width = world.Width / zoom;
			double height = world.Height / zoom;
			var size = Math.Max(width, height);
			var x = world.Left + world.Width * centerX;
			var y = (world.Top + world.Height * centerY) * -1d;

			return new RectangleF((float)(x - size / 2d), (float)(y - size / 2d), (float)size, (float)size);
		}

		/// <summary>
		/// Decodes every record of the shapefile named by Source. The source text is parsed as a
		/// URI and its local path is used, so it must be an absolute path or a file URI; a relative
		/// value makes the Uri constructor throw.
		/// </summary>
		private EmbeddedDataInfo RetrieveDataFromShapefile(MapShapefile shapefile)
		{
			var source = EvaluateAsString(shapefile.Source);
			if (string.IsNullOrEmpty(source))
			{
				return null;
			}

			var uri = new Uri(source);
			var records = EsriDataDecoder.Decode(uri.LocalPath).ToList();
			ICollection<MapFieldDefinition> fieldDefinitions = new List<MapFieldDefinition>();

			// Columns are judged from the first record only. A selected field name is kept only if
			// that record has a DBF column of that name and the column's type can be embedded.
			// When there are no records, there are no field definitions and no elements.
			var firstRecord = records.FirstOrDefault();
			if (firstRecord != null)
			{
				foreach (var fieldName in shapefile.MapFieldNames)
				{
					var dbfField = firstRecord.Data.Fields.FirstOrDefault(field => (ExpressionInfo)field.Name == fieldName);
					if (dbfField != null && IsCompatibleForEmbedding(dbfField.Type))
					{
						fieldDefinitions.Add(new MapFieldDefinition { Name = (string)fieldName, DataType = Convert(dbfField.Type) });
					}
				}
			}

			// Elements is a deferred Select over the decoded records, so every enumeration builds
			// new EmbeddedShapeInfo objects. Each field value is the record's value for that
			// column, converted with ToString.
			return new EmbeddedDataInfo
			{
				FieldDefinitions = fieldDefinitions,
				Elements = records.Select(record => new EmbeddedShapeInfo
				{
					Fields = fieldDefinitions.Any()
						? fieldDefinitions.Select(definition => new MapField { Name = definition.Name, Value = record.Data[definition.Name].ToString() })
						: Enumerable.Empty<MapField>(),
					Shape = record.Shape
				})
			};
		}

		/// <summary>
		/// Resolves the dataset name expression and delegates to the shared dataset reader, passing
		/// the spatial field expression and the selected field names. A blank dataset name yields
		/// null.
		/// </summary>
		private EmbeddedDataInfo RetrieveDataFromDataSet(MapSpatialDataSet spatialDataSet)
		{
			var dataSetName = EvaluateAsString(spatialDataSet.DataSetName);
			if (string.IsNullOrEmpty(dataSetName))
			{
				return null;
			}

			return RetrieveDataFromDataSet(FindDataSetByName(dataSetName), EvaluateAsString(spatialDataSet.SpatialField), spatialDataSet.MapFieldNames);
		}

		/// <summary>
		/// For a data-region source, the dataset comes from the map data region named by this
		/// layer. The spatial column is the first field referenced in VectorData; for
		/// "=Fields!Geo.Value" that column is "Geo". Field names are passed as null, so only shapes
		/// are embedded, without attributes.
		/// </summary>
		private EmbeddedDataInfo RetrieveDataFromDataRegion(MapSpatialDataRegion spatialDataRegion)
		{
			if (string.IsNullOrEmpty((string)spatialDataRegion.VectorData))
			{
				return null;
			}

			if (string.IsNullOrEmpty(DataRegionName))
			{
				return null;
			}

			var mapDataRegion = _map.MapDataRegions.FirstOrDefault(region => region.Name == DataRegionName);
			if (mapDataRegion == null || string.IsNullOrEmpty(mapDataRegion.DataSetName))
			{
				return null;
			}

			return RetrieveDataFromDataSet(FindDataSetByName(mapDataRegion.DataSetName),
				GetReferencedFieldsFromExpression((string)spatialDataRegion.VectorData).FirstOrDefault(), null);
		}

		/// <summary>
		/// Runs the dataset's own query against its data source at design time. A null result is
		/// returned when the spatial field is blank, when the dataset, query or data source name is
		/// missing, or when no provider factory is found. Connection, command and reader are all
		/// disposed by the using blocks.
		/// </summary>
		private EmbeddedDataInfo RetrieveDataFromDataSet(IDataSet dataSet, string spatialField, ICollection<ExpressionInfo> fieldNames)
		{
			if (string.IsNullOrEmpty(spatialField))
			{
				return null;
			}

			if (dataSet == null || dataSet.Query == null || dataSet.Query.DataSourceName == null)
			{
				return null;
			}

			var dataSource = FindDataSourceByName(dataSet.Query.DataSourceName);
			if (dataSource == null || string.IsNullOrEmpty(dataSource.ConnectionProperties.DataProvider))
			{
				return null;
			}

			// The provider factory is found by the provider's name alone.
			var factory = DataProviderFactories.GetFactory(dataSource.ConnectionProperties.DataProvider, GetAvailableProviders());
			if (factory == null)
			{
				return null;
			}

			IList<MapFieldDefinition> fieldDefinitions = new List<MapFieldDefinition>();
			IList<EmbeddedShapeInfo> elements = new List<EmbeddedShapeInfo>();

			using (var connection = factory.CreateConnection())
			{
				connection.ConnectionString = (string)dataSource.ConnectionProperties.ConnectString;
				connection.Open();
				using (var command = connection.CreateCommand())
				{
					command.CommandText = (string)dataSet.Query.CommandText;
					command.CommandTimeout = dataSet.Query.Timeout;
					using (var reader = command.ExecuteReader())
					{
						var rowIndex = 0;
						while (reader.Read())
						{
							// Field definitions are built once, from the column types reported for
							// the first row. A selected name must exist in the result set, because
							// GetOrdinal throws for unknown names. Columns whose type cannot be
							// embedded are dropped.
							if (rowIndex == 0 && fieldNames != null)
							{
								foreach (var fieldName in fieldNames.Select(name => EvaluateAsString(name)))
								{
									var ordinal = reader.GetOrdinal(fieldName);
									var fieldType = reader.GetFieldType(ordinal);
									if (IsCompatibleForEmbedding(fieldType))
									{
										fieldDefinitions.Add(new MapFieldDefinition { Name = fieldName, DataType = Convert(fieldType) });
									}
								}
							}

							// Rows whose spatial column does not hold a GeoShape are skipped
							// entirely, including their attributes. rowIndex still advances for
							// them, so field definitions are never rebuilt from a later row.
							var shape = reader.GetValue(reader.GetOrdinal(spatialField)) as GeoShape;
							if (shape != null)
							{
								var fields = new List<MapField>();
								foreach (var definition in fieldDefinitions)
								{
									var ordinal = reader.GetOrdinal(definition.Name);
									var value = reader.GetValue(ordinal);
									// Only non-null values become MapFields. A shape can therefore
									// carry fewer fields than there are definitions.
									if (value != null)
									{
										fields.Add(new MapField { Name = definition.Name, Value = value.ToString() });
									}
								}
								elements.Add(new EmbeddedShapeInfo { Shape = shape, Fields = fields });
							}

							rowIndex++;
						}
					}
				}
			}

			return new EmbeddedDataInfo { FieldDefinitions = fieldDefinitions, Elements = elements };
		}

		/// <summary>
		/// Looks the dataset up by exact name in the report edited by the designer host. Returns
		/// null when there is no site, host or report.
		/// </summary>
		private IDataSet FindDataSetByName(string dataSetName)
		{
			var report = GetReport();
			if (report == null)
			{
				return null;
			}
			return report.DataSets.Cast<IDataSet>().FirstOrDefault(ds => ds.Name == dataSetName);
		}

		private DataSource FindDataSourceByName(string dataSourceName)
		{
			var report = GetReport();
			if (report == null)
			{
				return null;
			}
			return report.DataSources.Cast<DataSource>().FirstOrDefault(ds => ds.Name == dataSourceName);
		}

		/// <summary>
		/// The report is reached through the site's IDesignerHost, whose root component must be a
		/// PageReport. Otherwise both this method and GetReportDefinition return null.
		/// </summary>
		private Report GetReport()
		{
			var reportDefinition = GetReportDefinition();
			if (reportDefinition != null)
			{
				return reportDefinition.Report;
			}
			return null;
		}

		private PageReport GetReportDefinition()
		{
			if (Site == null)
			{
				return null;
			}

			var host = Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (host == null)
			{
				return null;
			}
			return host.RootComponent as PageReport;
		}

		/// <summary>
		/// Returns an empty array, not null, when there is no configuration manager, so the factory
		/// lookup always gets a list.
		/// </summary>
		private static DataProviderInfo[] GetAvailableProviders()
		{
			var configurationManager = GlobalServices.Instance.EnsureConfigurationManager(null);
			if (configurationManager == null)
			{
				return new DataProviderInfo[0];
			}
			return configurationManager.DataProviders.ToArray();
		}

		/// <summary>
		/// Collects every captured field name in order. For example, "=Fields!A.Value &amp;
		/// Fields!B.Value" gives A then B, and callers that want a single field take the first.
		/// </summary>
		private static IEnumerable<string> GetReferencedFieldsFromExpression(string expression)
		{
			var result = new List<string>();
			for (var match = ReferencedFieldsRegex.Match(expression); match.Success; match = match.NextMatch())
			{
				result.Add(match.Groups["name"].Value);
			}
			return result.ToArray();
		}

		/// <summary>
		/// DBF column types that can be carried as an embedded map field. Any other DbfType value
		/// makes the column drop out of the embedded field definitions.
		/// </summary>
		private static bool IsCompatibleForEmbedding(DbfType type)
		{
			switch (type)
			{
				case DbfType.Char:
				case DbfType.Date:
				case DbfType.Float:
				case DbfType.Long:
				case DbfType.Logical:
				case DbfType.Numeric:
				case DbfType.Double:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Type.GetTypeCode yields Empty for null and Object for non-primitive types, so those are
		/// rejected, as are Char and DBNull. Only numeric, Boolean, DateTime and String columns
		/// pass.
		/// </summary>
		private static bool IsCompatibleForEmbedding(Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean:
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
				case TypeCode.Single:
				case TypeCode.Double:
				case TypeCode.Decimal:
				case TypeCode.DateTime:
				case TypeCode.String:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Maps DBF types onto map field types: Numeric becomes Decimal, Long becomes Integer, and
		/// Float and Double both become Float. Anything unlisted falls back to String, matching the
		/// default in the CLR overload below.
		/// </summary>
		private static MapDataType Convert(DbfType type)
		{
			switch (type)
			{
				case DbfType.Char:
					return MapDataType.String;
				case DbfType.Long:
					return MapDataType.Integer;
				case DbfType.Float:
				case DbfType.Double:
					return MapDataType.Float;
				case DbfType.Numeric:
					return MapDataType.Decimal;
				case DbfType.Logical:
					return MapDataType.Boolean;
				case DbfType.Date:
					return MapDataType.DateTime;
				default:
					return MapDataType.String;
			}
		}

		/// <summary>
		/// Every integral TypeCode, signed or unsigned and of any width, maps to Integer, so an
		/// Int64 or UInt64 column is declared as Integer. Types not listed fall back to String.
		/// </summary>
		private static MapDataType Convert(Type type)
		{
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean:
					return MapDataType.Boolean;
				case TypeCode.DateTime:
					return MapDataType.DateTime;
				case TypeCode.Decimal:
					return MapDataType.Decimal;
				case TypeCode.Single:
				case TypeCode.Double:
					return MapDataType.Float;
				case TypeCode.SByte:
				case TypeCode.Byte:
				case TypeCode.Int16:
				case TypeCode.UInt16:
				case TypeCode.Int32:
				case TypeCode.UInt32:
				case TypeCode.Int64:
				case TypeCode.UInt64:
					return MapDataType.Integer;
				default:
					return MapDataType.String;
			}
		}

		/// <summary>
		/// Drives the analytical side of a layer. It creates or removes a map data region for the
		/// chosen dataset, exposes that region's filters and grouping, and keeps the group's
		/// expressions in step with the binding expressions of the field pairs. It subscribes to
		/// the layer designer's SiteChanged, the binding pairs' ListChanged and the notification
		/// service's ComponentChanged, and Dispose removes all three handlers.
		/// </summary>
		internal class LayerDataDesigner : ItemDesignerBase, IWizardProvider
		{
			/// <summary>
			/// Wraps a Grouping so that its name, filters and group expressions can be edited as
			/// hidden properties and through a two-page wizard of general and filter steps.
			/// </summary>
			internal sealed class GroupDesigner : ItemDesignerBase, IWizardProvider
			{
				public readonly PropertyDescriptor NameProperty;

				private readonly Grouping _grouping;
				public GroupExpressionCollection GroupExpressions { get; private set; }
				public IList<Filter> Filters { get; private set; }

				public GroupDesigner(Grouping grouping)
				{
					_grouping = grouping;
					NameProperty = AddProperty(_grouping, x => x.Name, new BrowsableAttribute(false));
					Filters = _grouping.Filters;

					GroupExpressions = new GroupExpressionCollection(_grouping);
					AddProperty(this, x => x.GroupExpressions, new BrowsableAttribute(false));
					AddProperty(this, x => x.Filters, new BrowsableAttribute(false));
				}

				public IWizardNavigator CreateWizard()
				{
					var title = MapSmartPanel.GroupPagesTitle;
					var group = new WizardGroup(null, null, Site);
					var page1 = new SmartPanel.GroupingPages.GeneralPage(Site).Attach(this, true);
					group.AddStep(page1, title, MapSmartPanel.StepGeneral, MapSmartPanel.General_16);
					var page2 = new SmartPanel.GroupingPages.FilterPage(Site).Attach(this, true);
					group.AddStep(page2, title, MapSmartPanel.StepFilters, CommonSmartPanel.Filters_16);
					return group;
				}
			}

			/// <summary>
			/// Designer for one group expression. It holds no item of its own: it finds its item by
			/// index in the shared expression collection, and the index comes from its site name.
			/// </summary>
			internal class GroupExpressionDesigner : ItemDesignerBase, IItemDesigner<ExpressionInfo>
			{
				private readonly ExpressionInfoCollection _expressions;

				public PropertyDescriptor GroupingExpressionProperty { get; private set; }

				public GroupExpressionDesigner(ExpressionInfoCollection expressions)
				{
					_expressions = expressions;

					GroupingExpressionProperty = AddProperty(this, x => x.GroupingExpression);
				}

				/// <summary>
				/// The index is the number after the last dot in the site name, so a site named
				/// "X.2" gives 2. There is no index when there is no site or no dot. int.Parse
				/// throws if the suffix is not a number.
				/// </summary>
				private int Index
				{
					get
					{
						if (Site == null)
						{
							return -1;
						}

						int dot = Site.Name.LastIndexOf('.');
						if (dot < 0)
						{
							return -1;
						}

						return int.Parse(Site.Name.Substring(dot + 1));
					}
				}

				[Browsable(false)]
				public ExpressionInfo Component
				{
					// Out-of-range indices read as an empty expression instead of throwing, so the
					// grid can display a designer whose item has gone.
					get
					{
						int index = Index;
						if (index < 0 || index >= _expressions.Count)
						{
							return ExpressionInfo.FromString(string.Empty);
						}
						return _expressions[index];
					}
				}

				[ExpressionBaseType(typeof(string))]
				public ExpressionInfo GroupingExpression
				{
					get => Component;
					// Writes straight into the shared collection at the site-derived index.
					// Assigning without a site-derived index throws InvalidOperationException.
					set
					{
						int index = Index;
						if (index < 0)
						{
							throw new InvalidOperationException();
						}
						_expressions[index] = value;
					}
				}
			}

			/// <summary>
			/// Collection of group-expression designers over a grouping's GroupExpressions. New
			/// items start as empty expressions. Every designer is handed the grouping's own
			/// expression list and picks its item by index.
			/// </summary>
			internal sealed class GroupExpressionCollection : DesignCollection<ExpressionInfo, GroupExpressionDesigner>
			{
				private readonly Grouping _grouping;

				internal GroupExpressionCollection(Grouping grouping)
				{
					_grouping = grouping;
					Initialize(_grouping.GroupExpressions);
				}

				protected override ExpressionInfo CreateItem(Type type)
				{
					return ExpressionInfo.FromString(string.Empty);
				}

				public override GroupExpressionDesigner CreateDesigner(ExpressionInfo item)
				{
					return new GroupExpressionDesigner(_grouping.GroupExpressions);
				}
			}

			private readonly VectorLayerDesigner _layerDesigner;
			private readonly DataRegionCollection _mapDataRegions;
			private readonly GrapeCity.ActiveReports.PageReportModel.Map _map;
			private CoreNotificationService _notificationService;
			private List<ShadowProperty> _switchProperties = new List<ShadowProperty>();

			public PropertyDescriptor DataSetNameProperty { get; private set; }

			public GroupDesigner Group { get; private set; }

			public MapBindingFieldPairCollection BindingFieldPairs { get; private set; }

			public MapFieldDefinitionCollection FieldDefinitions => _layerDesigner.FieldDefinitions;

			/// <summary>
			/// The dataset name is read from the layer's data region, so it is null until a region
			/// exists.
			/// </summary>
			[TypeConverter(typeof(DataSetNameConverter))]
			[RefreshProperties(RefreshProperties.All)]
			public string DataSetName
			{
				get
				{
					if (DataRegion == null)
					{
						return null;
					}
					return DataRegion.DataSetName;
				}
				set
				{
					// Returning early on an unchanged value keeps the region's existing MapMember.
					// Without this check, re-selecting the same dataset would replace the grouping
					// and lose its expressions.
					if (DataSetName == value)
					{
						return;
					}

					// Clearing the dataset removes the layer's data region and clears the layer's
					// region name.
					if (string.IsNullOrEmpty(value))
					{
						_mapDataRegions.Remove(DataRegionDesigner);
						_layerDesigner.DataRegionNameProperty.SetValue(_layerDesigner.Component, null);
					}
					else
					{
						// A new MapMember with a fresh grouping is made for any non-empty value.
						// Names are derived from the map and layer names, so map "Map1" and layer
						// "L1" give the group "Map1_L1_Group" and the region "Map1_L1_DataRegion".
						var mapMember = new MapMember()
						{
							Group = new Grouping()
							{
								Name = string.Format("{0}_{1}_Group", _map.Name, _layerDesigner.Component.Name)
							}
						};

						if (DataRegion == null)
						{
							var dataRegionName = string.Format("{0}_{1}_DataRegion", _map.Name, _layerDesigner.Component.Name);
							_mapDataRegions.Add(new DataRegionDesigner(new MapDataRegion()
							{
								Name = dataRegionName,
								DataSetName = value,
								MapMember = mapMember
							}));
							_layerDesigner.DataRegionNameProperty.SetValue(_layerDesigner.Component, dataRegionName);
						}
						else
						{
							// An existing region is reused: its dataset is re-pointed and its
							// member replaced by the fresh one, so the old grouping is dropped.
							DataRegion.DataSetName = (string)ExpressionInfo.Parse(value, ExpressionResultType.String);
							DataRegion.MapMember = mapMember;
						}
					}

					// The set of visible properties depends on whether a dataset is now set, so it
					// is republished after every change.
					PublishOptionalProperties();
				}
			}

			/// <summary>
			/// Both arguments are required and are checked before any subscription is made. Filters
			/// starts as an empty list until a data region supplies its own.
			/// </summary>
			public LayerDataDesigner(VectorLayerDesigner layerDesigner, GrapeCity.ActiveReports.PageReportModel.Map map)
			{
				if (layerDesigner == null)
				{
					throw new ArgumentNullException("layerDesigner");
				}

				if (map == null)
				{
					throw new ArgumentNullException("map");
				}

				_map = map;
				_layerDesigner = layerDesigner;
				_layerDesigner.SiteChanged += OnLayerDesignerSiteChanged;
				_mapDataRegions = DataRegionCollection.New(map, Site);

				DataSetNameProperty = AddProperty(this, x => x.DataSetName, Categories.Data);
				BindingFieldPairs = MapBindingFieldPairCollection.New(_layerDesigner);
				BindingFieldPairs.ListChanged += OnBindingFieldPairsChanged;

				Filters = new List<Filter>();

				PublishOptionalProperties();
			}

			/// <summary>
			/// The notification service is fetched from this designer's site whenever the layer
			/// designer's site changes, and ComponentChanged is hooked so that edits to a pair's
			/// binding expression reach the grouping.
			/// </summary>
			private void OnLayerDesignerSiteChanged(ISite obj)
			{
				_notificationService = Site.GetService(typeof(CoreNotificationService)) as CoreNotificationService;
				if (_notificationService != null)
				{
					_notificationService.ComponentChanged += OnComponentChanged;
				}
			}

			/// <summary>
			/// Only a change to the BindingExpression member of a binding-pair designer matters.
			/// The old expression's group entry is removed and the new one's is added, both through
			/// the same checks used for list changes.
			/// </summary>
			private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
			{
				if (e == null)
				{
					return;
				}
				if (e.Component is MapBindingFieldPairDesigner && e.Member != null)
				{
					var mapBindingFieldPair = e.Component as MapBindingFieldPairDesigner;
					if (e.Member.Name == mapBindingFieldPair.BindingExpressionProperty.Name)
					{
						var oldValue = e.OldValue as ExpressionInfo;
						if (oldValue != null)
						{
							RemoveGrouping(oldValue);
						}
						var newValue = e.NewValue as ExpressionInfo;
						if (newValue != null)
						{
							AddGrouping(newValue);
						}
					}
				}
			}

			public override void Dispose()
			{
				BindingFieldPairs.ListChanged -= OnBindingFieldPairsChanged;

				if (_layerDesigner != null)
				{
					_layerDesigner.SiteChanged -= OnLayerDesignerSiteChanged;
				}
				if (_notificationService != null)
				{
					_notificationService.ComponentChanged -= OnComponentChanged;
				}

				base.Dispose();
			}

			/// <summary>
			/// Only notifications that carry the affected pair are handled. Adds and deletes become
			/// grouping updates, and a pair with no binding expression changes nothing.
			/// </summary>
			private void OnBindingFieldPairsChanged(object sender, ListChangedEventArgs e)
			{
				var listChangedEventArgsWithItem = e as ListChangedEventArgsWithItem<MapBindingFieldPairDesigner>;
				if (listChangedEventArgsWithItem == null)
				{
					return;
				}
				switch (listChangedEventArgsWithItem.ListChangedType)
				{
					case ListChangedType.ItemAdded:
						if (listChangedEventArgsWithItem.Item.BindingExpression != null)
						{
							AddGrouping(listChangedEventArgsWithItem.Item.BindingExpression);
						}
						break;
					case ListChangedType.ItemDeleted:
						if (listChangedEventArgsWithItem.Item.BindingExpression != null)
						{
							RemoveGrouping(listChangedEventArgsWithItem.Item.BindingExpression);
						}
						break;
				}
			}

			/// <summary>
			/// Does nothing unless the group designer and the region's member and grouping all
			/// exist, or when the expression is already grouped. Otherwise a new expression
			/// designer is added over a copy of the current expressions plus the new one.
			/// </summary>
			private void AddGrouping(ExpressionInfo bindingExpression)
			{
				if (Group == null)
				{
					return;
				}

				var mapRegion = DataRegion;
				if (mapRegion == null || mapRegion.MapMember == null || mapRegion.MapMember.Group == null)
				{
					return;
				}

				if (mapRegion.MapMember.Group.GroupExpressions.Any(by => by == bindingExpression))
				{
					return;
				}

				var expressions = new ExpressionInfoCollection();
				expressions.AddRange(mapRegion.MapMember.Group.GroupExpressions);
				expressions.Add(bindingExpression);

				Group.GroupExpressions.Add(new GroupExpressionDesigner(expressions));
			}

			/// <summary>
			/// An expression is removed from the group only when no binding pair still uses it. If
			/// two pairs share one expression, deleting one of them keeps the group entry.
			/// </summary>
			private void RemoveGrouping(ExpressionInfo bindingExpression)
			{
				if (Group == null)
				{
					return;
				}

				var mapRegion = DataRegion;
				if (mapRegion == null || mapRegion.MapMember == null || mapRegion.MapMember.Group == null)
				{
					return;
				}

				if (BindingFieldPairs.Count(by => by.BindingExpression == bindingExpression) > 0)
				{
					return;
				}

				var expression = Group.GroupExpressions.FirstOrDefault(cd => cd.GroupingExpression == bindingExpression);
				if (expression != null)
				{
					Group.GroupExpressions.Remove(expression);
				}
			}

			/// <summary>
			/// Properties published on the previous call are removed first, so calling this again
			/// does not duplicate them. With a dataset, Filters and Group are published and rebuilt
			/// from the region. BindingFieldPairs is added only when the spatial data is not a data
			/// region. Without a dataset, the pairs are cleared, detached from their site and made
			/// read-only.
			/// </summary>
			internal void PublishOptionalProperties()
			{
				foreach (var switchProperty in _switchProperties)
				{
					RemoveProperty(switchProperty.Name);
				}

				if (!string.IsNullOrEmpty(DataSetName))
				{
					if (DataRegion != null)
					{
						Filters = (List<Filter>)DataRegion.Filters;
						Group = new GroupDesigner(DataRegion.MapMember.Group);
					}

					_switchProperties = new List<ShadowProperty>
					{
						AddProperty(this, x => x.Filters, Categories.Data),
						AddProperty(this, x => x.Group, Categories.Data)
					};

					if (_layerDesigner.SpatialData.Type != SpatialDataDesigner.SpatialDataSourceType.DataRegion)
					{
						BindingFieldPairs.SetReadonly(false);
						_switchProperties.Add(AddProperty(this, x => x.BindingFieldPairs, Categories.Data));
					}
				}
				else
				{
					BindingFieldPairs.ClearWithNotify();
					BindingFieldPairs.Site = null;
					BindingFieldPairs.SetReadonly(true);
				}
			}

			[Editor(typeof(SmartPanelUITypeEditor), typeof(UITypeEditor))]
			public List<Filter> Filters { get; private set; }

			/// <summary>
			/// Three wizard steps (general, analytical and filters), all attached to the owning
			/// layer designer rather than to this object.
			/// </summary>
			public IWizardNavigator CreateWizard()
			{
				var title = MapSmartPanel.MapLayerDataProperties;
				var group = new WizardGroup(null, null, Site);
				var page1 = new SmartPanel.LayerDataPages.GeneralPage(Site).Attach(_layerDesigner, true);
				group.AddStep(page1, title, MapSmartPanel.StepGeneral, MapSmartPanel.Layers_16);
				var page2 = new SmartPanel.LayerDataPages.AnalyticalPage(Site).Attach(_layerDesigner, true);
				group.AddStep(page2, title, MapSmartPanel.AnalyticalData, MapSmartPanel.LayerDataAnalyticalIcon);
				var page3 = new SmartPanel.LayerDataPages.FilterPage(Site).Attach(_layerDesigner, true);
				group.AddStep(page3, title, MapSmartPanel.StepFilters, CommonSmartPanel.Filters_16);
				return group;
			}

			private MapVectorLayer Layer => _layerDesigner.Component;

			internal MapDataRegion DataRegion
			{
				get
				{
					if (DataRegionDesigner == null)
					{
						return null;
					}
					return DataRegionDesigner.Component;
				}
			}

			/// <summary>
			/// Matches the region by comparing each region's name with the evaluated text of the
			/// layer's region name. Returns null when the layer names no region or no region
			/// matches.
			/// </summary>
			internal DataRegionDesigner DataRegionDesigner
			{
				get
				{
					if (string.IsNullOrEmpty(Layer.MapDataRegionName))
					{
						return null;
					}
					return _mapDataRegions.FirstOrDefault(regionDesigner => regionDesigner.Component.Name == EvaluateAsString(Layer.MapDataRegionName));
				}
			}
		}

		/// <summary>
		/// Property-grid view of one pair that links a spatial field to a binding expression. Both
		/// properties get list converters, which ask this designer for IMapSpatialDataProvider
		/// through GetService.
		/// </summary>
		internal class MapBindingFieldPairDesigner : ItemDesignerBase, IItemDesigner<MapBindingFieldPair>, IServiceProvider
		{
			private readonly VectorLayerDesigner _layerDesigner;

			public MapBindingFieldPairDesigner(MapBindingFieldPair component, VectorLayerDesigner layerDesigner)
			{
				this._layerDesigner = layerDesigner;
				this.Component = component;
				AddProperty(this, x => x.Name, new BrowsableAttribute(false));
				FieldNameProperty = AddProperty(this, x => x.FieldName, Categories.Data, new TypeConverterAttribute(typeof(SpatialFieldListTypeConverter)));
				BindingExpressionProperty = AddProperty(this, c => c.BindingExpression, Categories.Data, new TypeConverterAttribute(typeof(AnalyticalFieldListTypeConverter)));
			}

			public PropertyDescriptor FieldNameProperty { get; private set; }
			public PropertyDescriptor BindingExpressionProperty { get; private set; }

			/// <summary>
			/// Display name built from the evaluated field name, so field "NAME" shows as
			/// "BindingFieldPair(NAME)".
			/// </summary>
			[Browsable(false)]
			public string Name => string.Format("BindingFieldPair({0})", EvaluateAsString(FieldName));

			[ExpressionBaseType(typeof(string))]
			public ExpressionInfo FieldName
			{
				get => Component.FieldName;
				set => Component.FieldName = value;
			}

			[ExpressionBaseType(typeof(string))]
			public ExpressionInfo BindingExpression
			{
				get => Component.BindingExpression;
				set => Component.BindingExpression = value;
			}

			[Browsable(false)]
			public MapBindingFieldPair Component { get; private set; }

			public object GetService(Type serviceType)
			{
				return serviceType == typeof(IMapSpatialDataProvider) ? new SpatialDataProvider(_layerDesigner) : null;
			}
		}

		/// <summary>
		/// Binding-pair collection of a layer. The read-only flag is set from outside by
		/// PublishOptionalProperties, depending on whether a dataset is chosen.
		/// </summary>
		internal sealed class MapBindingFieldPairCollection : DesignCollection<MapBindingFieldPair, MapBindingFieldPairDesigner>
		{
			private VectorLayerDesigner _layerDesigner;
			private ISite _site1;
			private bool _isReadonly;

			public static MapBindingFieldPairCollection New(VectorLayerDesigner layerDesigner)
			{
				// The layer designer is set in the object initializer, so it is in place before
				// Initialize runs; CreateDesigner reads it.
				var collection = new MapBindingFieldPairCollection() { _layerDesigner = layerDesigner };
				collection.Initialize(layerDesigner.Component.MapBindingFieldPairs);
				return collection;
			}

			/// <summary>
			/// A new pair defaults to the first spatial field and the first analytical field of the
			/// layer. Either stays at its base default when no such field is found.
			/// </summary>
			protected override MapBindingFieldPair CreateItem(Type type)
			{
				var item = base.CreateItem(type);

				var mapSpatialFields = MapFieldsResolver.GetMapLayerFields(_layerDesigner, LayerFieldType.Spatial);
				if (mapSpatialFields != null)
				{
					if (mapSpatialFields.Count > 0)
					{
						item.FieldName = mapSpatialFields[0];
					}
				}

				var analyticalFields = MapFieldsResolver.GetMapLayerFields(_layerDesigner, LayerFieldType.Analytical);
				if (analyticalFields != null && analyticalFields.Count > 0)
				{
					item.BindingExpression = analyticalFields[0];
				}

				return item;
			}

			public override MapBindingFieldPairDesigner CreateDesigner(MapBindingFieldPair item)
			{
				var designer = new MapBindingFieldPairDesigner(item, _layerDesigner);
				// The item site reads the collection's Site each time it is asked, so a pair
				// designer follows the collection when its site changes or is cleared.
				designer.Site = new ItemSite(() => Site, designer, null);
				return designer;
			}

			public void SetReadonly(bool state)
			{
				_isReadonly = state;
			}

			public override bool IsReadOnly => _isReadonly;
		}

		/// <summary>
		/// Embedding support for polygon layers. The Polygons property is registered at
		/// construction as a placeholder and is shown only when the source is Embedded. The real
		/// collection is created lazily on first access.
		/// </summary>
		internal class PolygonLayerSpatialDataDesigner : SpatialDataDesigner
		{
			private ShadowProperty _polygonsProperty;
			private PolygonLayerDesigner.PolygonsCollection _polygons;

			public PolygonLayerDesigner.PolygonsCollection Polygons => GetPolygonsCollection();

			public PolygonLayerSpatialDataDesigner(PolygonLayerDesigner layerDesigner) : base(layerDesigner)
			{
				_polygonsProperty = AddProperty(this, "Polygons", null, null);
			}

			protected override void UpdateOptionalPropertiesVisibility()
			{
				base.UpdateOptionalPropertiesVisibility();

				_polygonsProperty?.SetVisibility(Type == SpatialDataSourceType.Embedded);
			}

			/// <summary>
			/// Only polygons and multipolygons are embedded; any other shape yields null and is
			/// filtered out by EmbedElements. The geometry is stored as Base64 WKB in little-endian
			/// byte order, together with the shape's fields.
			/// </summary>
			protected override MapSpatialElement EmbedElement(VectorLayerDesigner layerDesigner, GeoShape shape,
				IEnumerable<MapField> mapFields)
			{
				if (!(shape is GeoPolygon || shape is GeoMultiPolygon))
				{
					return null;
				}

				var mapPolygon = new MapPolygon { VectorData = WkCoder.ToBase64String(shape, WkCoder.WkbByteOrder.LittleEndian) };
				mapPolygon.MapFields.AddRange(mapFields);

				return mapPolygon;
			}

			public override void ClearEmbeddedElements()
			{
				Polygons.ClearWithNotify();
			}

			public override void AddEmbeddedElements(IEnumerable<MapSpatialElement> elements)
			{
				Polygons.AddRangeWithNotify(elements.OfType<MapPolygon>());
			}

			/// <summary>
			/// _polygons is assigned before UpdateProperty reads Polygons again, so that second
			/// read returns the cached collection instead of recursing. If the owner is not a
			/// PolygonLayerDesigner, null is returned.
			/// </summary>
			private PolygonLayerDesigner.PolygonsCollection GetPolygonsCollection()
			{
				if (_polygons == null)
				{
					var layerDesigner = LayerDesigner as PolygonLayerDesigner;
					if (layerDesigner != null)
					{
						_polygons = PolygonLayerDesigner.PolygonsCollection.New(layerDesigner, FieldDefinitions);
						_polygonsProperty = UpdateProperty(this, _polygonsProperty, Polygons);
					}
				}
				return _polygons;
			}
		}

		/// <summary>
		/// Line-layer counterpart of the polygon designer. The Lines placeholder property is
		/// replaced by the real collection on first access and is visible only when the source is
		/// Embedded.
		/// </summary>
		internal class LineLayerSpatialDataDesigner : SpatialDataDesigner
		{
			private ShadowProperty _linesProperty;
			private LineLayerDesigner.LinesCollection _lines;

			public LineLayerDesigner.LinesCollection Lines => GetLinesCollection();

			public LineLayerSpatialDataDesigner(LineLayerDesigner layerDesigner) : base(layerDesigner)
			{
				_linesProperty = AddProperty(this, "Lines", null, null);
			}

			protected override void UpdateOptionalPropertiesVisibility()
			{
				base.UpdateOptionalPropertiesVisibility();

				_linesProperty?.SetVisibility(Type == SpatialDataSourceType.Embedded);
			}

			/// <summary>
			/// Rejects shapes unless the owner is a line layer and the shape is a line string or
			/// multi-line string; rejected shapes are dropped by EmbedElements.
			/// </summary>
			protected override MapSpatialElement EmbedElement(VectorLayerDesigner layerDesigner, GeoShape shape,
				IEnumerable<MapField> mapFields)
			{
				if (!(layerDesigner is LineLayerDesigner) ||
					!(shape is GeoLineString || shape is GeoMultiLineString))
				{
					return null;
				}

				var mapLine = new MapLine { VectorData = WkCoder.ToBase64String(shape, WkCoder.WkbByteOrder.LittleEndian) };
				mapLine.MapFields.AddRange(mapFields);
				return mapLine;
			}

			public override void ClearEmbeddedElements()
			{
				Lines.ClearWithNotify();
			}

			public override void AddEmbeddedElements(IEnumerable<MapSpatialElement> elements)
			{
				Lines.AddRangeWithNotify(elements.OfType<MapLine>());
			}

			/// <summary>
			/// The cached field is set before UpdateProperty re-reads Lines, which stops the getter
			/// from recursing.
			/// </summary>
			private LineLayerDesigner.LinesCollection GetLinesCollection()
			{
				if (_lines == null)
				{
					var layerDesigner = LayerDesigner as LineLayerDesigner;
					if (layerDesigner != null)
					{
						_lines = LineLayerDesigner.LinesCollection.New(layerDesigner, FieldDefinitions);
						_linesProperty = UpdateProperty(this, _linesProperty, Lines);
					}
				}
				return _lines;
			}
		}

		/// <summary>
		/// Point-layer counterpart. Points is shown only for embedded data and is built lazily from
		/// the owning PointLayerDesigner.
		/// </summary>
		internal class PointLayerSpatialDataDesigner : SpatialDataDesigner
		{
			private ShadowProperty _pointsProperty;
			private PointLayerDesigner.PointsCollection _points;

			public PointLayerDesigner.PointsCollection Points => GetPointsCollection();

			public PointLayerSpatialDataDesigner(PointLayerDesigner layerDesigner) : base(layerDesigner)
			{
				_pointsProperty = AddProperty(this, "Points", null, null);
			}

			protected override void UpdateOptionalPropertiesVisibility()
			{
				base.UpdateOptionalPropertiesVisibility();

				_pointsProperty?.SetVisibility(Type == SpatialDataSourceType.Embedded);
			}

			/// <summary>
			/// Accepts only points and multipoints on a point layer. Each one is encoded as Base64
			/// little-endian WKB with its fields.
			/// </summary>
			protected override MapSpatialElement EmbedElement(VectorLayerDesigner layerDesigner, GeoShape shape,
				IEnumerable<MapField> mapFields)
			{
				if (!(layerDesigner is PointLayerDesigner) ||
					!(shape is GeoPoint || shape is GeoMultiPoint))
				{
					return null;
				}

				var mapPoint = new MapPoint { VectorData = WkCoder.ToBase64String(shape, WkCoder.WkbByteOrder.LittleEndian) };
				mapPoint.MapFields.AddRange(mapFields);
				return mapPoint;
			}

			public override void ClearEmbeddedElements()
			{
				Points.ClearWithNotify();
			}

			public override void AddEmbeddedElements(IEnumerable<MapSpatialElement> elements)
			{
				Points.AddRangeWithNotify(elements.OfType<MapPoint>());
			}

			private PointLayerDesigner.PointsCollection GetPointsCollection()
			{
				if (_points == null)
				{
					var layerDesigner = LayerDesigner as PointLayerDesigner;
					if (layerDesigner != null)
					{
						_points = PointLayerDesigner.PointsCollection.New(layerDesigner, FieldDefinitions);
						_pointsProperty = UpdateProperty(this, _pointsProperty, Points);
					}
				}

				return _points;
			}
		}

		/// <summary>
		/// Switches a vector layer among four spatial sources and shows only the properties of the
		/// active one. When leaving Embedded, the current embedded elements and field definitions
		/// are stashed and cleared. They are put back when the source returns to Embedded.
		/// </summary>
		internal abstract class SpatialDataDesigner : ItemDesignerBase
		{
			internal enum SpatialDataSourceType
			{
				Embedded,
				File,
				DataSet,
				DataRegion,
			}

			private readonly MapVectorLayer _layer;

			private readonly MapShapefile _shapefileSpatialData;
			private readonly MapSpatialDataSet _dataSetSpatialData;
			private readonly MapSpatialDataRegion _dataRegionSpatialData;

			private List<MapSpatialElement> _embeddedElements;
			private List<MapFieldDefinition> _fieldDefinitions;

			public ShadowProperty ShapeFileSourceProperty { get; private set; }
			public ShadowProperty ShapeFileFieldNamesProperty { get; private set; }
			public ShadowProperty DataRegionVectorDataProperty { get; private set; }
			public ShadowProperty DataSetNameProperty { get; private set; }
			public ShadowProperty DataSetSpatialFieldProperty { get; private set; }
			public ShadowProperty DataSetFieldNamesProperty { get; private set; }
			public ShadowProperty EmbeddedFieldDefinitionsProperty { get; private set; }
			public ShadowProperty TypeProperty { get; private set; }
			protected VectorLayerDesigner LayerDesigner { get; private set; }

			/// <summary>
			/// One settings object per source kind is kept for the designer's lifetime, reusing the
			/// layer's current one when it is that kind. Switching Type away and back therefore
			/// returns the same object with the same settings.
			/// </summary>
			protected SpatialDataDesigner(VectorLayerDesigner layerDesigner)
			{
				LayerDesigner = layerDesigner;
				_layer = layerDesigner.Component;
				_shapefileSpatialData = _layer.MapSpatialData as MapShapefile ?? new MapShapefile();
				_dataSetSpatialData = _layer.MapSpatialData as MapSpatialDataSet ?? new MapSpatialDataSet();
				_dataRegionSpatialData = _layer.MapSpatialData as MapSpatialDataRegion ?? new MapSpatialDataRegion();

				TypeProperty = AddProperty(this, x => x.Type, Categories.Data, new DisplayNameAttribute(Ddr.SpatialDataDesigner_Type_DisplayName), new DescriptionAttribute(Ddr.SpatialDataDesigner_Type_Description));

				DesignerMaxRowCount = 1000;
				AddProperty(this, x => x.DesignerMaxRowCount, Categories.Data, new DisplayNameAttribute(Ddr.SpatialDataDesigner_DesignerMaxRowCount_DisplayName), new DescriptionAttribute(Ddr.SpatialDataDesigner_DesignerMaxRowCount_Description));

				ShapeFileSourceProperty = AddProperty(this, x => x.ShapefileSource, Categories.Data,
					new DisplayNameAttribute(Ddr.SpatialDataDesigner_Source_DisplayName), new DescriptionAttribute(Ddr.SpatialDataDesigner_Source_Description));

				ShapeFileFieldNames = FieldNamesCollection.New(this, _shapefileSpatialData);
				ShapeFileFieldNamesProperty = AddProperty(this, x => x.ShapeFileFieldNames, Categories.Data, new EditorAttribute(typeof(FieldNamesCollection.EsriFieldEditor), typeof(UITypeEditor)),
					new DisplayNameAttribute(Ddr.SpatialDataDesigner_FieldNames_DisplayName), new DescriptionAttribute(Ddr.SpatialDataDesigner_FieldNames_Description));

				DataSetNameProperty = AddProperty(this, x => x.DataSetName, Categories.Data,
					new DisplayNameAttribute(Ddr.SpatialDataDesigner_DataSetName_DisplayName), new DescriptionAttribute(Ddr.SpatialDataDesigner_DataSetName_Description));

				DataSetSpatialFieldProperty = AddProperty(this, x => x.DataSetSpatialField, Categories.Data,
					new EditorAttribute(typeof(SpatialFieldUITypeEditor), typeof(UITypeEditor)), new DisplayNameAttribute(Ddr.MapSpatialDataSet_SpatialField_DisplayName),
					new DescriptionAttribute(Ddr.MapSpatialDataSet_SpatialField_Description),
					new TypeConverterAttribute(typeof(SpatialFieldListTypeConverter)));

				DataSetFieldNames = FieldNamesCollection.New(this, _dataSetSpatialData);
				DataSetFieldNamesProperty = AddProperty(this, x => x.DataSetFieldNames, Categories.Data, new DisplayNameAttribute(Ddr.SpatialDataDesigner_FieldNames_DisplayName),
					new DescriptionAttribute(Ddr.SpatialDataDesigner_FieldNames_Description));

				DataRegionVectorDataProperty = AddProperty(_dataRegionSpatialData, x => x.VectorData, Categories.Data, new DisplayNameAttribute(Ddr.MapSpatialDataRegion_VectorData_DisplayName),
					new DescriptionAttribute(Ddr.MapSpatialDataRegion_VectorData_Description));

				FieldDefinitions = MapFieldDefinitionCollection.New(layerDesigner);
				EmbeddedFieldDefinitionsProperty = AddProperty(this, x => x.FieldDefinitions, Categories.Data, new DisplayNameAttribute(Ddr.SpatialDataDesigner_FieldDefinitions_DisplayName),
					new DescriptionAttribute(Ddr.SpatialDataDesigner_FieldDefinitions_Description));

				UpdateOptionalPropertiesVisibility();
			}

			/// <summary>
			/// Derived from the runtime type of MapSpatialData, with null meaning Embedded.
			/// </summary>
			[RefreshProperties(RefreshProperties.All)]
			[DefaultValue(SpatialDataSourceType.Embedded)]
			public SpatialDataSourceType Type
			{
				get
				{
					if (_layer.MapSpatialData is MapShapefile)
					{
						return SpatialDataSourceType.File;
					}

					if (_layer.MapSpatialData is MapSpatialDataSet)
					{
						return SpatialDataSourceType.DataSet;
					}

					if (_layer.MapSpatialData is MapSpatialDataRegion)
					{
						return SpatialDataSourceType.DataRegion;
					}

					return SpatialDataSourceType.Embedded;
				}
				set { SetDataSource(value); }
			}

			[DefaultValue(1000)]
			public int DesignerMaxRowCount { get; set; }

			public MapFieldDefinitionCollection FieldDefinitions { get; private set; }
			public FieldNamesCollection ShapeFileFieldNames { get; private set; }

			[ExpressionBaseType(typeof(string))]
			[RefreshProperties(RefreshProperties.All)]
			public ExpressionInfo ShapefileSource { 
				get { return _shapefileSpatialData.Source; }
				set { 
					_shapefileSpatialData.Source = value;
					ShapeFileFieldNames = FieldNamesCollection.New(this, _shapefileSpatialData, true);
				}
			}

			[TypeConverter(typeof(DataSetNameConverter))]
			[RefreshProperties(RefreshProperties.All)]
			public string DataSetName
			{
				get => EvaluateAsString(_dataSetSpatialData.DataSetName);
				set
				{
					_dataSetSpatialData.DataSetName = ExpressionInfo.Parse(value, ExpressionResultType.String);
					DataSetFieldNames = FieldNamesCollection.New(this, _dataSetSpatialData, true);
				}
			}

			[RefreshProperties(RefreshProperties.All)]
			public ExpressionInfo DataSetSpatialField
			{
				get => _dataSetSpatialData.SpatialField;
				set => _dataSetSpatialData.SpatialField = value;
			}

			public FieldNamesCollection DataSetFieldNames { get; private set; }

			/// <summary>
			/// The previous type is captured before MapSpatialData changes. A move between two
			/// non-embedded kinds leaves the stash as it is; only leaving Embedded refills it and
			/// only entering Embedded reads it. The visibility refresh and LayerData republish run
			/// after every switch, because both depend on Type.
			/// </summary>
			private void SetDataSource(SpatialDataSourceType value)
			{
				var prev = Type;
				switch (value)
				{
					case SpatialDataSourceType.Embedded:
						_layer.MapSpatialData = null;
						break;
					case SpatialDataSourceType.File:
						_layer.MapSpatialData = _shapefileSpatialData;
						break;
					case SpatialDataSourceType.DataSet:
						_layer.MapSpatialData = _dataSetSpatialData;
						break;
					case SpatialDataSourceType.DataRegion:
						_layer.MapSpatialData = _dataRegionSpatialData;
						break;
				}

				if (prev == SpatialDataSourceType.Embedded)
				{
					if (value != SpatialDataSourceType.Embedded)
					{
						_embeddedElements = _layer.Elements.ToList();
						if (_embeddedElements.Count != 0)
						{
							ClearEmbeddedElements();
						}

						_fieldDefinitions = _layer.MapFieldDefinitions.ToList();
						if (_fieldDefinitions.Count != 0)
						{
							FieldDefinitions.Clear();
						}
					}
				}
				else if (value == SpatialDataSourceType.Embedded)
				{
					if (_embeddedElements != null && _embeddedElements.Count != 0)
					{
						AddEmbeddedElements(_embeddedElements);
					}

					if (_fieldDefinitions != null && _fieldDefinitions.Count != 0)
					{
						FieldDefinitions.AddRangeWithNotify(_fieldDefinitions);
					}
				}

				UpdateOptionalPropertiesVisibility();
				LayerDesigner?.LayerData?.PublishOptionalProperties();
			}

			/// <summary>
			/// Each group of source-specific properties is visible only for its own source kind, so
			/// exactly one group is shown at a time.
			/// </summary>
			protected virtual void UpdateOptionalPropertiesVisibility()
			{
				var isEmbedded = (Type == SpatialDataSourceType.Embedded);
				var isFromFile = (Type == SpatialDataSourceType.File);
				var isDataSet = (Type == SpatialDataSourceType.DataSet);
				var isDataRegion = (Type == SpatialDataSourceType.DataRegion);
				ShapeFileSourceProperty.SetVisibility(isFromFile);
				ShapeFileFieldNamesProperty.SetVisibility(isFromFile);

				DataSetNameProperty.SetVisibility(isDataSet);
				DataSetSpatialFieldProperty.SetVisibility(isDataSet);
				DataSetFieldNamesProperty.SetVisibility(isDataSet);

				DataRegionVectorDataProperty.SetVisibility(isDataRegion);
				EmbeddedFieldDefinitionsProperty.SetVisibility(isEmbedded);
			}

			protected abstract MapSpatialElement EmbedElement(VectorLayerDesigner layerDesigner, GeoShape shape, IEnumerable<MapField> mapFields);

			/// <summary>
			/// Any stash from an earlier switch is dropped, so a later switch to Embedded cannot
			/// add old elements on top of these. Elements are then replaced by the shapes the
			/// subclass accepts.
			/// </summary>
			public void EmbedElements(IEnumerable<EmbeddedShapeInfo> shapes)
			{
				_embeddedElements = null;
				ClearEmbeddedElements();
				var mapElements = shapes.Select(shapeInfo =>
						EmbedElement(LayerDesigner, shapeInfo.Shape, shapeInfo.Fields))
					.Where(e => e != null);
				AddEmbeddedElements(mapElements);
			}

			public abstract void ClearEmbeddedElements();

			public abstract void AddEmbeddedElements(IEnumerable<MapSpatialElement> elements);

			/// <summary>
			/// Edits one selected field name. When built with supported values, the field gets a
			/// converter whose drop-down offers those names and whose validation accepts only them.
			/// </summary>
			internal class FieldNameDesigner : ItemDesignerBase, IItemDesigner<ExpressionInfo>
			{
				public sealed class FieldNameTypeConverter : StringExpressionInfoConverter
				{
					public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
					{
						return true;
					}

					public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
					{
						FieldNameDesigner d = context.Instance as FieldNameDesigner;
						if (d != null && d.SupportedValues != null)
						{
							return new StandardValuesCollection(d.SupportedValues);
						}
						return new StandardValuesCollection(null);
					}

					/// <summary>
					/// Validation is a membership test against the drop-down values, so any name
					/// outside the supported list is rejected.
					/// </summary>
					public override bool IsValid(ITypeDescriptorContext context, object value)
					{
						StandardValuesCollection supportedValues = GetStandardValues(context);
						if (supportedValues == null)
						{
							return base.IsValid(context, value);
						}

						return supportedValues.OfType<ExpressionInfo>().Contains((ExpressionInfo)value);
					}
				}

				private readonly List<ExpressionInfo> _supportedValues;

				public FieldNameDesigner(ExpressionInfo component)
				{
					Component = component;
					AddProperty(this, x => x.Name, new BrowsableAttribute(false));
					AddProperty(this, x => x.FieldName, Categories.Data);
				}

				public FieldNameDesigner(ExpressionInfo component, IEnumerable<ExpressionInfo> supportedValues)
				{
					_supportedValues = new List<ExpressionInfo>(supportedValues);
					Component = component;
					AddProperty(this, x => x.Name, new BrowsableAttribute(false));
					AddProperty(this, x => x.FieldName, Categories.Data, new TypeConverterAttribute(typeof(FieldNameTypeConverter)));
				}

				[Browsable(false)]
				public ExpressionInfo Component { get; private set; }

				[ExpressionBaseType(typeof(string))]
				public ExpressionInfo FieldName { get => Component; set => Component = value; }

				[Browsable(false)]
				public string Name
				{
					// A blank value, or the literal two-quote string, displays as "MapFieldName",
					// the same text new items start with.
					get
					{
						var value = EvaluateAsString(FieldName);
						return string.IsNullOrEmpty(value) || value == "\"\"" ? "MapFieldName" : value;
					}
				}

				internal ICollection SupportedValues => _supportedValues.AsReadOnly();
			}

			internal sealed class FieldNamesCollection : DesignCollection<ExpressionInfo, FieldNameDesigner>
			{
				private FieldNamesCollection()
				{
				}

				/// <summary>
				/// For a shapefile, the DBF columns become the supported values. For a dataset, the
				/// names come from the first report dataset with a matching name. In both cases the
				/// stored selection is rebuilt only when it is empty or need is true, so an
				/// existing selection survives an ordinary reload.
				/// </summary>
				public static FieldNamesCollection New(ItemDesignerBase designer, MapSpatialData spatialData, bool need = false)
				{
					var result = new FieldNamesCollection();

					var shapefile = spatialData as MapShapefile;
					if (shapefile != null)
					{
						var fieldNames = ReadShapefileFields(designer.EvaluateAsString(shapefile.Source));

						if (shapefile.MapFieldNames.Count == 0 | need)
						{
							shapefile.MapFieldNames.Clear();
							foreach (var fieldName in fieldNames)
							{
								shapefile.MapFieldNames.Add(fieldName);
							}
						}

						result.SupportedValues = fieldNames;
						result.Initialize(shapefile.MapFieldNames);
					}

					var dataSet = spatialData as MapSpatialDataSet;

					if (dataSet != null)
					{
						if (dataSet.MapFieldNames.Count == 0 | need)
						{
							dataSet.MapFieldNames.Clear();

							var dataSetName = designer.EvaluateAsString(dataSet.DataSetName);
							var spatialField = designer.EvaluateAsString(dataSet.SpatialField);
							if (designer.Site != null)
							{
								var report = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetReportFromServiceProvider(designer.Site);
								if (report != null)
								{
									foreach (var dataSourceSet in report.DataSets.Cast<IDataSet>().Where(ds => ds.Name == dataSetName))
									{
										foreach (var field in dataSourceSet.Fields)
										{
											dataSet.MapFieldNames.Add(field.Name);
										}

										break;
									}
								}
							}
						}
						result.Initialize(dataSet.MapFieldNames);
					}

					return result;
				}

				/// <summary>
				/// Needs an existing file whose extension is .shp in any case, plus a sibling .dbf.
				/// For example, "C:\\maps\\world.shp" reads its columns from "C:\\maps\\world.dbf".
				/// Any missing piece gives an empty list, and a failure while reading the DBF
				/// surfaces as a generic exception with a localized message.
				/// </summary>
				private static IList<ExpressionInfo> ReadShapefileFields(string shapefilePath)
				{
					var result = new List<ExpressionInfo>();
					if (string.IsNullOrEmpty(shapefilePath))
					{
						return result;
					}

					var shapeExt = Path.GetExtension(shapefilePath.TrimEnd());
					if (shapeExt != null && (!File.Exists(shapefilePath) || shapeExt.ToLowerInvariant() != ".shp"))
					{
						return result;
					}

					var dbfPath = Path.ChangeExtension(shapefilePath, "dbf");

					if (!File.Exists(dbfPath))
					{
						return result;
					}

					try
					{
						using (var dbfReader = new DbfReader(dbfPath))
						{
							result.AddRange(dbfReader.Fields.Select(field => ExpressionInfo.FromString(field.Name)));
						}
					}
					catch (Exception)
					{
						throw new Exception(Ddr.ErrorReadingGeoDatasetDataMessage);
					}

					return result;
				}

				protected override ExpressionInfo CreateItem(Type type)
				{
					return ExpressionInfo.FromString("MapFieldName");
				}

				public override FieldNameDesigner CreateDesigner(ExpressionInfo item)
				{
					if (SupportedValues != null)
					{
						return new FieldNameDesigner(item, SupportedValues);
					}
					return new FieldNameDesigner(item);
				}

				private IEnumerable<ExpressionInfo> SupportedValues { get; set; }

				/// <summary>
				/// Collection editor for shapefile field names. It remembers its form so that, on
				/// OK, the edited list is cut down to names that exist in the file.
				/// </summary>
				internal class EsriFieldEditor : GrapeCity.ActiveReports.Design.Win.Internal.ReportCollectionEditor
				{
					private System.ComponentModel.Design.CollectionEditor.CollectionForm _form;

					public EsriFieldEditor(Type type) : base(type) { }

					protected override System.ComponentModel.Design.CollectionEditor.CollectionForm CreateCollectionForm()
					{
						_form = base.CreateCollectionForm();
						return _form;
					}

					protected override object SetItems(object editValue, object[] value)
					{
						if (_form != null && _form.DialogResult == System.Windows.Forms.DialogResult.OK)
						{
							var fieldNames = editValue as FieldNamesCollection;
							return base.SetItems(editValue, Filter(fieldNames.SupportedValues, value));
						}


						return base.SetItems(editValue, value);
					}

					/// <summary>
					/// Keeps only designers whose name is a supported value, and each name only
					/// once, in order. For available {A, B} and edited [A, C, A, B], the result is
					/// [A, B].
					/// </summary>
					static object[] Filter(IEnumerable<ExpressionInfo> availableNames, IEnumerable<object> currentValue)
					{
						var availableValues = new HashSet<ExpressionInfo>(availableNames);
						var result = new List<object>();

						foreach (var item in currentValue.OfType<FieldNameDesigner>().Where(by => availableValues.Contains(by.Component)))
						{
							availableValues.Remove(item.Component);
							result.Add(item);
						}

						return result.ToArray();
					}
				}
			}

			/// <summary>
			/// Offers the base expression actions only to point layers; every other layer gets an
			/// empty action list.
			/// </summary>
			internal class SpatialFieldUITypeEditor : ExpressionInfoUITypeEditor
			{
				protected override IEnumerable<UITypeEditors.ActionTypeEditor.TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
				{
					if (context.Instance is PointLayerSpatialDataDesigner)
					{
						return base.GetActions(context, provider);
					}
					return new List<UITypeEditors.ActionTypeEditor.TypeEditorAction>();
				}
			}
		}
	}
}
