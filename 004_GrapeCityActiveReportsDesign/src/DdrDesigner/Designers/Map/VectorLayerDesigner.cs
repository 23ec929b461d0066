/*
 * Lets a map vector layer's data be edited at design time and can copy its spatial data into the
 * report as embedded shapes. The outer designer publishes two child designers. LayerDataDesigner
 * binds the layer to a data set through a generated MapDataRegion, and keeps that region's group
 * expressions in step with the layer's binding field pairs as pairs are added, removed or edited.
 * SpatialDataDesigner and its polygon, line and point subclasses switch the layer's spatial source
 * between shapefile, data set, data region and embedded, holding one settings object per source so
 * a switch does not lose what was entered. EmbedSpatialData reads shapes and attribute values from
 * the current source, optionally drops those outside the custom viewport, and hands them to the
 * spatial designer, which encodes each shape as Base64 WKB.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Drawing.Design;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Configuration;
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.LayerDataPages;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Design.Tools;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
	using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Rdl;
	using GrapeCity.ActiveReports.Rendering.Components.Map;
	using GrapeCity.ActiveReports.Rendering.Components.Map.Data.Dbf;
	using GrapeCity.ActiveReports.Rendering.Components.Map.Data.ESRI;
	using GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;
	using GrapeCity.ActiveReports.ReportsCore.Data.DataProviders;
	using GrapeCity.Enterprise.Data.Expressions;
	using Rsrc = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;

	internal abstract partial class VectorLayerDesigner : LayerDesigner, IServiceProvider
	{
		#region Privates

		/// <summary>
		/// Captures the field name from references such as Fields!Geo.Value or Fields.Item("Geo");
		/// with ExplicitCapture only the "name" group captures, and IgnoreCase lets "fields!geo"
		/// match too. Example: "=Fields!Geo.Value" yields "Geo", because \w+ stops at the dot.
		/// </summary>
		private static readonly Regex ReferencedFieldsRegex = new Regex(@"\bFields[\W]+(?:Item[\W]+)?(?<name>\w+)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture);

		#endregion Privates

		/// <summary>
		/// The map is kept for viewport and data-region lookups that reach beyond this layer, and
		/// DataRegionNameProperty is stored so LayerDataDesigner can write the layer's region name
		/// through the property descriptor rather than directly.
		/// </summary>
		protected VectorLayerDesigner(MapVectorLayer mapVectorLayer, Map map)
			: base(mapVectorLayer)
		{
			_map = map;
			LayerData = new LayerDataDesigner(this, map);
			AddProperty(this, x => x.LayerData, Categories.Data);
			DataRegionNameProperty = AddProperty(this, x => x.DataRegionName);
		}

		#region Public members

		internal Map Map { get { return _map; } }
		public LayerDataDesigner LayerData { get; private set; }
		public PropertyDescriptor DataRegionNameProperty { get; private set; }

		/// <summary>
		/// The same collection that SpatialData holds; LayerDataDesigner.FieldDefinitions also
		/// reads through here, so both views share one list.
		/// </summary>
		public MapFieldDefinitionCollection FieldDefinitions
		{
			get
			{
				return SpatialData.FieldDefinitions;
			}
		}

		/// <summary>
		/// Hidden from the grid; it is set when LayerData.DataSetName creates or removes the
		/// generated data region, and read to find that region again.
		/// </summary>
		[Browsable(false)]
		public string DataRegionName
		{
			get
			{
				return Component.MapDataRegionName;
			}
			set
			{
				Component.MapDataRegionName = value;
			}
		}

		/// <summary>
		/// Narrows the base component to the MapVectorLayer that the constructor passed to the base
		/// class.
		/// </summary>
		[Browsable(false)]
		public new MapVectorLayer Component
		{
			get
			{
				return (MapVectorLayer)base.Component;
			}
		}

		/// <summary>
		/// Only IMapSpatialDataProvider is served, with a new SpatialDataProvider for each request;
		/// every other service type gets null.
		/// </summary>
		public object GetService(Type serviceType)
		{
			if (serviceType == typeof(IMapSpatialDataProvider))
			{
				return new SpatialDataProvider(this);
			}

			return null;
		}

		/// <summary>
		/// Does nothing when there is no spatial designer or the layer is already embedded;
		/// otherwise reads shapes from whichever source type the layer uses and replaces the
		/// embedded elements and field definitions with them.
		/// </summary>
		public void EmbedSpatialData(SpatialDataVisibility visibility)
		{
			if (SpatialData == null || SpatialData.Type == SpatialDataDesigner.SpatialDataSourceType.Embedded)
			{
				return;
			}

			// Each branch casts the same MapSpatialData object, and a later branch would overwrite
			// data set by an earlier one.
			EmbeddedDataInfo data = null;
			var shapefile = Component.MapSpatialData as MapShapefile;
			if (shapefile != null)
			{
				data = RetrieveDataFromShapefile(shapefile);
			}

			var dataSet = Component.MapSpatialData as MapSpatialDataSet;
			if (dataSet != null)
			{
				data = RetrieveDataFromDataSet(dataSet);
			}

			var dataRegion = Component.MapSpatialData as MapSpatialDataRegion;
			if (dataRegion != null)
			{
				data = RetrieveDataFromDataRegion(dataRegion);
			}

			// Null means the source was incomplete, for example an empty shapefile path, an
			// unknown data set or no data provider, and the layer is then left unchanged.
			if (data == null)
			{
				return;
			}

			#region Embed all spatial elements
			// Order matters. Setting Type to Embedded runs SetDataSource, which may restore
			// elements it had set aside. The definitions are then replaced, and EmbedElements
			// discards that saved list and clears the current elements before adding, so only the
			// retrieved shapes remain.
			SiteInvoker.Invoke(Site, () =>
			{
				SpatialData.TypeProperty.SetValue(this, SpatialDataDesigner.SpatialDataSourceType.Embedded);
				FieldDefinitions.ClearWithNotify();
				FieldDefinitions.AddRangeWithNotify(data.FieldDefinitions);

				// The viewport is computed once before filtering. An empty rectangle, which is
				// returned when there is no custom view, keeps every shape. The Where clause is
				// deferred and runs while EmbedElements enumerates it.
				var viewportRect = this.GetViewportRect();
				SpatialData.EmbedElements(data.Elements.Where(b => visibility != SpatialDataVisibility.OnlyVisible || IsShapeVisible(b.Shape, viewportRect)));
			});
			#endregion
		}

		/// <summary>
		/// Overlap test on closed intervals, so shapes that only touch the box count as visible.
		/// Example: a box with Right 90 and a shape with Left 90 passes on the X axis.
		/// </summary>
		private static bool IsShapeVisible(GeoShape shape, RectangleF boundingBox)
		{
			if (boundingBox.IsEmpty)
			{
				return true;
			}

			var shapeBounds = shape.Bounds;
			bool result = shapeBounds.Left <= boundingBox.Right && boundingBox.Left <= shapeBounds.Right
				&& shapeBounds.Top <= boundingBox.Bottom && boundingBox.Top <= shapeBounds.Bottom;

			return result;
		}

		/// <summary>
		/// Evaluates visible viewport rectangle in map coordinates system.
		/// </summary>
		/// <returns>Visible viewport rect.</returns>
		private RectangleF GetViewportRect()
		{
			// Only a custom view gives a rectangle; other view types return RectangleF.Empty,
			// which IsShapeVisible treats as showing everything.
			var customView = _map.MapViewport.MapView as MapCustomView;
			if (customView == null)
			{
				return RectangleF.Empty;
			}

			// The base rectangle is the whole world in degrees. Zoom and centre are percentages.
			// Example: Zoom 200 and centre 50/50 give zoom 2 and a visible 180 x 90 area, centred
			// at (0, 0), so the result is (-90, -90, 180, 180).
			var baseRect = new RectangleF(-180.0f, -90.0f, 360.0f, 180.0f);
			var zoom = double.Parse(EvaluateAsString(_map.MapViewport.MapView.Zoom)) / 100.0;
			var viewCentreX = double.Parse(EvaluateAsString(customView.CenterX)) / 100.0;
			var viewCentreY = double.Parse(EvaluateAsString(customView.CenterY)) / 100.0;
			var visibleWidth = baseRect.Width / zoom;
			var visibleHeight = baseRect.Height / zoom;
			// A square built on the larger side. Since the base is 360 x 180, for any positive
			// zoom this is 360 / zoom.
			var size = Math.Max(visibleWidth, visibleHeight);
			var centreX = baseRect.Left + (baseRect.Width * viewCentreX);
			// The sign flip turns a percentage measured down from the top into a latitude: CenterY
			// 0 gives 90, 25 gives (-90 + 45) * -1 = 45, and 50 gives 0.
			var centreY = (baseRect.Top + (baseRect.Height * viewCentreY)) * -1.0;
			var result = new RectangleF((float)(centreX - (size / 2.0)), (float)(centreY - (size / 2.0)), (float)size, (float)size);

			return result;
		}

		/// <summary>
		/// Decodes every record of the shapefile and keeps as attribute fields only the listed
		/// names that exist in the DBF with an embeddable type; an empty source expression returns
		/// null.
		/// </summary>
		private EmbeddedDataInfo RetrieveDataFromShapefile(MapShapefile shapeFileSpatialData)
		{
			var sourceFilePath = EvaluateAsString(shapeFileSpatialData.Source);
			if (string.IsNullOrEmpty(sourceFilePath))
			{
				return null;
			}

			// The evaluated source must form an absolute Uri; LocalPath turns a file URI back into
			// a file-system path for the decoder.
			var sourceFile = new Uri(sourceFilePath);
			var records = EsriDataDecoder.Decode(sourceFile.LocalPath).ToList();
			ICollection<MapFieldDefinition> fieldDefinitions = new List<MapFieldDefinition>();
			// Field types are taken from the first record only; with no records there are no field
			// definitions, and the element list is empty anyway.
			var sampleRecord = records.FirstOrDefault();
			if (sampleRecord != null)
			{
				foreach (var fieldName in shapeFileSpatialData.MapFieldNames)
				{
					// Each configured name is compared as an ExpressionInfo against the DBF field
					// names; names not found or with a type that IsCompatibleForEmbedding rejects
					// are left out.
					var dbfField = sampleRecord.Data.Fields.FirstOrDefault(f => (ExpressionInfo)f.Name == fieldName);
					if (dbfField != null && IsCompatibleForEmbedding(dbfField.Type))
					{
						fieldDefinitions.Add(new MapFieldDefinition { Name = fieldName, DataType = Convert(dbfField.Type) });
					}
				}
			}

			// Elements are a deferred projection over the decoded records: each record gets one
			// MapField per kept definition, with its value turned into text, and the projection
			// only runs when EmbedElements enumerates it.
			return new EmbeddedDataInfo
			{
				FieldDefinitions = fieldDefinitions,
				Elements = records.Select(rec =>
					new EmbeddedShapeInfo
					{
						Fields = fieldDefinitions.Any()
							? fieldDefinitions.Select(b => new MapField { Name = b.Name, Value = rec.Data[b.Name].ToString() })
							: Enumerable.Empty<MapField>(),
						Shape = rec.Shape
					})
			};
		}

		/// <summary>
		/// Evaluates the configured data set name, spatial field and field names and runs the data
		/// set's query; an empty data set name returns null.
		/// </summary>
		private EmbeddedDataInfo RetrieveDataFromDataSet(MapSpatialDataSet dataSet)
		{
			var dataSetName = EvaluateAsString(dataSet.DataSetName);
			if (string.IsNullOrEmpty(dataSetName))
			{
				return null;
			}

			return RetrieveDataFromDataSet(FindDataSetByName(dataSetName), EvaluateAsString(dataSet.SpatialField), dataSet.MapFieldNames);
		}

		/// <summary>
		/// Needs the VectorData expression, the layer's data region name and a matching map data
		/// region that names a data set; any gap returns null.
		/// </summary>
		private EmbeddedDataInfo RetrieveDataFromDataRegion(MapSpatialDataRegion dataRegion)
		{
			if (string.IsNullOrEmpty(dataRegion.VectorData))
			{
				return null;
			}

			if (string.IsNullOrEmpty(DataRegionName))
			{
				return null;
			}

			var innerRegion = _map.MapDataRegions.FirstOrDefault(ir => ir.Name == DataRegionName);
			if (innerRegion == null || string.IsNullOrEmpty(innerRegion.DataSetName))
			{
				return null;
			}

			// The spatial column is the first field referenced in VectorData, so
			// "=Fields!Geo.Value" reads column "Geo". Field names are null here, so shapes are
			// embedded without attribute fields.
			return RetrieveDataFromDataSet(FindDataSetByName(innerRegion.DataSetName), GetReferencedFieldsFromExpression(dataRegion.VectorData).FirstOrDefault(), null);
		}

		/// <summary>
		/// Runs the data set's query through its data source's provider and collects every row
		/// whose spatial column holds a GeoShape, together with the compatible requested fields.
		/// </summary>
		private EmbeddedDataInfo RetrieveDataFromDataSet(IDataSet designerDataSet, string spatialField, ICollection<ExpressionInfo> fieldNames)
		{
			if (string.IsNullOrEmpty(spatialField))
			{
				return null;
			}

			// A query naming a data source is required, because the provider and connection string
			// come from that source.
			if (designerDataSet == null || designerDataSet.Query == null || designerDataSet.Query.DataSourceName == null)
			{
				return null;
			}

			var dataSource = FindDataSourceByName(designerDataSet.Query.DataSourceName);
			if (dataSource == null || string.IsNullOrEmpty(dataSource.ConnectionProperties.DataProvider))
			{
				return null;
			}

			// The resource locator is optional; when the designer is not sited the factory lookup
			// gets null.
			ResourceLocator rl = null;
			if (Site != null)
			{
				rl = Site.GetService<ResourceLocator>();
			}

			// The factory is chosen by the data source's provider name from the providers the
			// configuration manager lists.
			var factory = DataProviderFactories.GetFactory(dataSource.ConnectionProperties.DataProvider, GetAvailableProviders(), rl);
			if (factory == null)
			{
				return null;
			}

			IList<MapFieldDefinition> fieldDefinitions = new List<MapFieldDefinition>();
			IList<EmbeddedShapeInfo> elements = new List<EmbeddedShapeInfo>();

			// Nested using blocks dispose the reader, command and connection in reverse order,
			// including when a read throws.
			using (var connection = factory.CreateConnection())
			{
				connection.ConnectionString = dataSource.ConnectionProperties.ConnectString;
				connection.Open();
				using (var command = connection.CreateCommand())
				{
					command.CommandText = designerDataSet.Query.CommandText;
					command.CommandTimeout = designerDataSet.Query.Timeout;
					using (var reader = command.ExecuteReader())
					{
						int i = 0;
						while (reader.Read())
						{
							// Definitions are built once, on the first row, and only when names
							// were given; every later row reuses that list, so the counter only
							// has to tell the first row apart.
							if (i == 0 && fieldNames != null)
							{
								// Each name expression is evaluated to a column name; GetOrdinal
								// and GetFieldType describe the column, and types that
								// IsCompatibleForEmbedding rejects are skipped.
								foreach (var fieldName in fieldNames.Select(@as => EvaluateAsString(@as)))
								{
									int ordinal = reader.GetOrdinal(fieldName);
									Type fieldType = reader.GetFieldType(ordinal);
									if (IsCompatibleForEmbedding(fieldType))
									{
										fieldDefinitions.Add(new MapFieldDefinition { Name = fieldName, DataType = Convert(fieldType) });
									}
								}
							}

							// Rows whose spatial value is not a GeoShape add no element, but the
							// counter still advances, so the definitions are not built again.
							var shape = reader.GetValue(reader.GetOrdinal(spatialField)) as GeoShape;
							if (shape != null)
							{
								var fields = new List<MapField>();
								foreach (var mapFieldDefinition in fieldDefinitions)
								{
									var ordinal = reader.GetOrdinal(mapFieldDefinition.Name);
									var value = reader.GetValue(ordinal);
									// A null value leaves that field out of this element only, so
									// elements can carry fewer fields than there are definitions.
									if (value != null)
									{
										fields.Add(new MapField { Name = mapFieldDefinition.Name, Value = value.ToString() });
									}
								}

								elements.Add(new EmbeddedShapeInfo
								{
									Shape = shape,
									Fields = fields
								});
							}

							i++;
						}
					}
				}
			}

			return new EmbeddedDataInfo
			{
				FieldDefinitions = fieldDefinitions,
				Elements = elements
			};
		}

		/// <summary>
		/// Returns the first data set whose name matches exactly, or null when the designer is not
		/// sited or has no report.
		/// </summary>
		private IDataSet FindDataSetByName(string dataSetName)
		{
			var report = GetReport();
			if (report == null)
			{
				return null;
			}

			var dataSet = report.DataSets.Cast<IDataSet>().FirstOrDefault(b => b.Name == dataSetName);
			return dataSet;
		}

		/// <summary>
		/// Same lookup as FindDataSetByName, over the report's data sources.
		/// </summary>
		private DataSource FindDataSourceByName(string dataSourceName)
		{
			var report = GetReport();
			if (report == null)
			{
				return null;
			}

			var dataSource = report.DataSources.Cast<DataSource>().FirstOrDefault(b => b.Name == dataSourceName);
			return dataSource;
		}

		private Report GetReport()
		{
			var pageReport = GetReportDefinition();
			return pageReport != null ? pageReport.Report : null;
		}

		/// <summary>
		/// The report is the designer host's root component when that is a PageReport; an unsited
		/// designer, a missing host or another root type gives null.
		/// </summary>
		private PageReport GetReportDefinition()
		{
			if (Site == null)
			{
				return null;
			}

			var designerHost = Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (designerHost == null)
			{
				return null;
			}

			var result = designerHost.RootComponent as PageReport;
			return result;
		}

		/// <summary>
		/// Falls back to an empty array when no configuration manager is available, so the factory
		/// lookup still gets a non-null list.
		/// </summary>
		private static DataProviderInfo[] GetAvailableProviders()
		{
			var manager = GlobalServices.Instance.EnsureConfigurationManager();
			return manager != null ? manager.DataProviders.ToArray() : new DataProviderInfo[0];
		}

		/// <summary>
		/// Returns every captured name in order of appearance; an expression with no field
		/// reference gives an empty array, so FirstOrDefault yields null and the caller returns
		/// null.
		/// </summary>
		private static IEnumerable<string> GetReferencedFieldsFromExpression(string value)
		{
			List<string> names = new List<string>();
			for (Match match = ReferencedFieldsRegex.Match(value); match.Success; match = match.NextMatch())
			{
				names.Add(match.Groups["name"].Value);
			}

			return names.ToArray();
		}

		/// <summary>
		/// DBF field types whose values are embedded; every other DbfType value is dropped from
		/// field definitions.
		/// </summary>
		private static bool IsCompatibleForEmbedding(DbfType dt)
		{
			switch (dt)
			{
				case DbfType.Character:
				case DbfType.Date:
				case DbfType.Float:
				case DbfType.Integer:
				case DbfType.Logical:
				case DbfType.Number:
				case DbfType.OleObject:
					return true;
			}

			return false;
		}

		/// <summary>
		/// Accepts Boolean, numeric, DateTime and String type codes; Char, Object, DBNull and Empty
		/// are rejected, so a byte[] column, whose type code is Object, is not embedded.
		/// </summary>
		private static bool IsCompatibleForEmbedding(Type t)
		{
			switch (Type.GetTypeCode(t))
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
			}

			return false;
		}

		/// <summary>
		/// OleObject is mapped to Float alongside Float; unlisted types default to Text.
		/// </summary>
		private static MapDataType Convert(DbfType dt)
		{
			switch (dt)
			{
				case DbfType.Character:
					return MapDataType.Text;
				case DbfType.Logical:
					return MapDataType.Boolean;
				case DbfType.Float:
				case DbfType.OleObject:
					return MapDataType.Float;
				case DbfType.Number:
					return MapDataType.Decimal;
				case DbfType.Integer:
					return MapDataType.Integer;
				case DbfType.Date:
					return MapDataType.DateTime;
			}

			return MapDataType.Text;
		}

		/// <summary>
		/// Every integer width, signed or unsigned, maps to Integer; String has no case of its own
		/// and reaches the Text default.
		/// </summary>
		private static MapDataType Convert(Type t)
		{
			switch (Type.GetTypeCode(t))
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
			}

			return MapDataType.Text;
		}

		#endregion Privates

		#region Nested classes

		/// <summary>
		/// The result of the retrieval methods; Elements may be a deferred query that only runs
		/// when it is enumerated.
		/// </summary>
		private class EmbeddedDataInfo
		{
			public IEnumerable<MapFieldDefinition> FieldDefinitions { get; set; }
			public IEnumerable<EmbeddedShapeInfo> Elements { get; set; }
		}

		/// <summary>
		/// One shape and its attribute values, later turned into a map element by the spatial
		/// designer's EmbedElement.
		/// </summary>
		internal class EmbeddedShapeInfo
		{
			public GeoShape Shape { get; set; }
			public IEnumerable<MapField> Fields { get; set; }
		}

		internal partial class LayerDataDesigner : ItemDesignerBase, IWizardProvider
		{
			#region Designer's Constructor

			/// <summary>
			/// Both arguments are required. The constructor wires up the region collection and the
			/// binding pairs, then publishes properties according to whether a data set is already
			/// bound.
			/// </summary>
			public LayerDataDesigner(VectorLayerDesigner layerDesigner, Map map)
				: base()
			{
				// Created before the argument checks because PublishOptionalProperties, called at
				// the end, iterates it to remove earlier properties.
				_switchProperties = new List<ShadowProperty>();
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
				// The notification service can only be fetched once the layer designer is sited,
				// so it is obtained in the SiteChanged handler.
				_layerDesigner.SiteChanged += OnLayerDesignerSiteChanged;
				_mapDataRegions = DataRegionCollection.New(map, Site);

				DataSetNameProperty = AddProperty(this, x => x.DataSetName, Categories.Data);
				// ListChanged keeps the group expressions in step when binding pairs are added or
				// deleted; OnComponentChanged covers edits to an existing pair.
				BindingFieldPairs = MapBindingFieldPairCollection.New(_layerDesigner);
				BindingFieldPairs.ListChanged += OnBindingFieldPairsChanged;
				Filters = new List<Filter>();

				PublishOptionalProperties();
			}

			/// <summary>
			/// Subscribes to ComponentChanged so edits to a pair's binding expression can update
			/// the grouping.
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
			/// Reacts only to changes of a binding pair's BindingExpression member. The old
			/// expression is dropped from the grouping before the new one is added, and
			/// RemoveGrouping keeps it if another pair still uses it.
			/// </summary>
			private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
			{
				if (e == null)
				{
					return;
				}

				var designer = e.Component as MapBindingFieldPairDesigner;
				if (designer != null)
				{
					if (e.Member != null)
					{
						if (e.Member.Name == designer.BindingExpressionProperty.Name)
						{
							var oldExpression = e.OldValue as ExpressionInfo;
							if (oldExpression != (ExpressionInfo)null)
							{
								RemoveGrouping(oldExpression);
							}

							var newExpression = e.NewValue as ExpressionInfo;
							if (newExpression != (ExpressionInfo)null)
							{
								AddGrouping(newExpression);
							}
						}
					}
				}
			}
			#endregion Designer's Constructor

			#region Public members

			public PropertyDescriptor DataSetNameProperty { get; private set; }
			/// <summary>
			/// Null until PublishOptionalProperties finds a data region, so AddGrouping and
			/// RemoveGrouping do nothing before that.
			/// </summary>
			public GroupDesigner Group { get; private set; }
			public MapBindingFieldPairCollection BindingFieldPairs { get; private set; }

			public MapFieldDefinitionCollection FieldDefinitions
			{
				get
				{
					return _layerDesigner.FieldDefinitions;
				}
			}

			/// <summary>
			/// Backed by the generated MapDataRegion: reading gives null when there is none, and
			/// setting creates, updates or removes that region.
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
					// An unchanged value returns early, so re-entering the same name does not
					// replace the region's member and grouping.
					if (DataSetName == value)
					{
						return;
					}

					if (string.IsNullOrEmpty(value))
					{
						// Clearing the name removes the generated region and clears the layer's
						// region name, which makes DataRegion null again.
						_mapDataRegions.Remove(DataRegionDesigner);
						_layerDesigner.DataRegionNameProperty.SetValue(_layerDesigner.Component, null);
					}
					else
					{
						// A new MapMember is built on every change, so the grouping, with its
						// expressions, is replaced. Example: map "Map1" and layer "Layer1" give
						// group "Map1_Layer1_Group".
						MapMember mapMember = new MapMember
						{
							Group = new Grouping
							{
								Name = string.Format("{0}_{1}_Group", _map.Name, _layerDesigner.Component.Name)
							}
						};

						// Without a region one is added as "{map}_{layer}_DataRegion" and the
						// layer points to it by name; otherwise the existing region gets the new
						// data set and member.
						if (DataRegion == null)
						{
							string dataRegionName = string.Format("{0}_{1}_DataRegion", _map.Name, _layerDesigner.Component.Name);
							_mapDataRegions.Add(new DataRegionDesigner(new MapDataRegion
							{
								Name = dataRegionName,
								DataSetName = value,
								MapMember = mapMember,
							}));
							_layerDesigner.DataRegionNameProperty.SetValue(_layerDesigner.Component, dataRegionName);
						}
						else
						{
							DataRegion.DataSetName = (string)ExpressionInfo.FromString(value, ExpressionResultType.Text);
							DataRegion.MapMember = mapMember;
						}
					}

					// Republishing rebuilds Group and Filters from the region that has just
					// changed.
					PublishOptionalProperties();
				}
			}

			/// <summary>
			/// Unhooks every handler the constructor or the SiteChanged handler attached, so the
			/// pair collection and notification service stop referring to this designer.
			/// </summary>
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
			#endregion Public members

			#region Privates

			/// <summary>
			/// Only the typed event args carry the affected pair; resets and other change types do
			/// nothing.
			/// </summary>
			private void OnBindingFieldPairsChanged(object sender, ListChangedEventArgs e)
			{
				var typedEventArgs = e as ListChangedEventArgsWithItem<MapBindingFieldPairDesigner>;
				if (typedEventArgs == null)
				{
					return;
				}

				switch (typedEventArgs.ListChangedType)
				{
					case ListChangedType.ItemAdded:
						if (typedEventArgs.Item.BindingExpression != (ExpressionInfo)null)
						{
							AddGrouping(typedEventArgs.Item.BindingExpression);
						}

						break;

					case ListChangedType.ItemDeleted:

						if (typedEventArgs.Item.BindingExpression != (ExpressionInfo)null)
						{
							RemoveGrouping(typedEventArgs.Item.BindingExpression);
						}

						break;
				}
			}

			/// <summary>
			/// Adds the binding expression as a group expression unless no Group exists, the region
			/// has no grouping, or the expression is already grouped.
			/// </summary>
			private void AddGrouping(ExpressionInfo bindingExpression)
			{
				if (Group == null)
				{
					return;
				}

				MapDataRegion region = DataRegion;
				if (region == null || region.MapMember == null || region.MapMember.Group == null)
				{
					return;
				}

				if (region.MapMember.Group.GroupExpressions.Any(b => b == bindingExpression))
				{
					return;
				}

				// The new designer gets a list holding the existing group expressions followed by
				// bindingExpression, so index Count of the existing list resolves to the new
				// expression.
				var groupingExpressions = new ExpressionInfoCollection();
				groupingExpressions.AddRange(region.MapMember.Group.GroupExpressions);
				groupingExpressions.Add(bindingExpression);
				Group.GroupExpressions.Add(new GroupExpressionDesigner(groupingExpressions));
			}

			/// <summary>
			/// Removes the group expression only when no binding pair still refers to it.
			/// </summary>
			private void RemoveGrouping(ExpressionInfo bindingExpression)
			{
				if (Group == null)
				{
					return;
				}

				MapDataRegion region = DataRegion;
				if (region == null || region.MapMember == null || region.MapMember.Group == null)
				{
					return;
				}

				// Example: two pairs both bound to =Fields!State.Value; deleting one leaves a
				// count of 1, so the grouping stays.
				var connectedPairs = BindingFieldPairs.Count(b => b.BindingExpression == bindingExpression);
				if (connectedPairs > 0)
				{
					return;
				}

				var expressionDesigner = Group.GroupExpressions.FirstOrDefault(e => e.GroupingExpression == bindingExpression);
				if (expressionDesigner != null)
				{
					Group.GroupExpressions.Remove(expressionDesigner);
				}
			}

			/// <summary>
			/// Removes the properties published last time, then republishes Filters, Group and,
			/// when allowed, BindingFieldPairs for the current data set; with no data set the pairs
			/// are cleared and made read-only.
			/// </summary>
			internal void PublishOptionalProperties()
			{
				foreach (ShadowProperty property in _switchProperties)
				{
					RemoveProperty(property.Name);
				}

				if (!string.IsNullOrEmpty(DataSetName))
				{
					if (DataRegion != null)
					{
						// The cast through object compiles for any collection type and succeeds
						// only when the region's Filters collection is a List<Filter>.
						Filters = (List<Filter>)(object)DataRegion.Filters;
						Group = new GroupDesigner(DataRegion.MapMember.Group);
					}

					this._switchProperties = new List<ShadowProperty>
					{
						AddProperty(this, x => x.Filters, Categories.Data),
						AddProperty(this, x => x.Group, Categories.Data),
					};

					// With a DataRegion spatial source the pairs are neither published nor
					// unlocked; other sources make them editable.
					if (_layerDesigner.SpatialData.Type != SpatialDataDesigner.SpatialDataSourceType.DataRegion)
					{
						BindingFieldPairs.SetReadonly(false);

						_switchProperties.Add(AddProperty(this, x => x.BindingFieldPairs, Categories.Data));
					}
				}
				else
				{
					// The site is detached after clearing so the emptied collection no longer
					// reaches the designer host.
					BindingFieldPairs.ClearWithNotify();
					BindingFieldPairs.Site = null;

					BindingFieldPairs.SetReadonly(true);
				}
			}

			public List<Filter> Filters { get; private set; }

			/// <summary>
			/// Three wizard steps, general, analytical data and filters, each attached to the
			/// owning layer designer rather than to this one.
			/// </summary>
			public IWizardNavigator CreateWizard()
			{
				var caption = MapSmartPanel.MapLayerDataProperties;

				var wizard = new WizardGroup(null, null, Site);

				DesignerActionPage generalPage = new GeneralPage(Site).Attach(_layerDesigner, true);
				wizard.AddStep(generalPage, caption, MapSmartPanel.StepGeneral, MapSmartPanel.Layers_16);

				DesignerActionPage analyticalPage = new AnalyticalPage(Site).Attach(_layerDesigner, true);
				wizard.AddStep(analyticalPage, caption, MapSmartPanel.AnalyticalData, MapSmartPanel.LayerDataAnalyticalIcon);

				DesignerActionPage filterPage = new FilterPage(Site).Attach(_layerDesigner, true);
				wizard.AddStep(filterPage, caption, MapSmartPanel.StepFilters, CommonSmartPanel.Filters_16);

				return wizard;
			}

			#endregion

			private MapVectorLayer Layer
			{
				get
				{
					return _layerDesigner.Component;
				}
			}

			#region Public Members

			/// <summary>
			/// The generated region's model object, or null when none is linked.
			/// </summary>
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
			/// Evaluates the layer's region name and returns the first designer in the map's region
			/// collection with that name; an empty name returns null.
			/// </summary>
			internal DataRegionDesigner DataRegionDesigner
			{
				get
				{
					if (string.IsNullOrEmpty(Layer.MapDataRegionName))
					{
						return null;
					}

					return _mapDataRegions.FirstOrDefault(a => a.Component.Name == EvaluateAsString(Layer.MapDataRegionName));
				}
			}

			#endregion

			#region Nested Classes
			internal sealed partial class GroupDesigner : ItemDesignerBase, IWizardProvider
			{
				/// <summary>
				/// The name is published hidden; expressions and filters are also hidden from the
				/// grid and edited through the wizard pages.
				/// </summary>
				public GroupDesigner(Grouping grouping)
				{
					_grouping = grouping;
					NameProperty = AddProperty(_grouping, x => x.Name, new BrowsableAttribute(false));

					Filters = _grouping.Filters;
					GroupExpressions = new GroupExpressionCollection(_grouping);

					AddProperty(this, x => x.GroupExpressions, new BrowsableAttribute(false));
					AddProperty(this, x => x.Filters, new BrowsableAttribute(false));
				}

				public GroupExpressionCollection GroupExpressions { get; private set; }
				public IList<Filter> Filters { get; private set; }

				/// <summary>
				/// Two steps, general and filters, both attached to this group designer.
				/// </summary>
				public IWizardNavigator CreateWizard()
				{
					var caption = MapSmartPanel.GroupPagesTitle;
					var wizard = new WizardGroup(null, null, Site);

					DesignerActionPage generalPage = new SmartPanel.GroupingPages.GeneralPage(Site).Attach(this, true);
					wizard.AddStep(generalPage, caption, MapSmartPanel.StepGeneral, MapSmartPanel.General_16);

					DesignerActionPage filterPage = new SmartPanel.GroupingPages.FilterPage(Site).Attach(this, true);
					wizard.AddStep(filterPage, caption, MapSmartPanel.StepFilters, CommonSmartPanel.Filters_16);

					return wizard;
				}
			}

			internal partial class GroupExpressionDesigner : ItemDesignerBase, IItemDesigner<ExpressionInfo>
			{
				public PropertyDescriptor GroupingExpressionProperty { get; private set; }

				/// <summary>
				/// The list is shared; the designer picks its own entry by the index taken from its
				/// site name.
				/// </summary>
				public GroupExpressionDesigner(IList<ExpressionInfo> expressions)
				{
					_expressions = expressions;
					GroupingExpressionProperty = AddProperty(this, x => x.GroupingExpression);
				}

				/// <summary>
				/// Parses the text after the last Type.Delimiter in the site name, so a name ending
				/// in ".2" gives 2; no site or no delimiter gives -1, and a non-numeric suffix
				/// makes Int32.Parse throw.
				/// </summary>
				private int Index
				{
					get
					{
						if (Site == null)
						{
							return -1;
						}

						int pos = Site.Name.LastIndexOf(Type.Delimiter);
						if (pos < 0)
						{
							return -1;
						}

						return Int32.Parse(Site.Name.Substring(pos + 1));
					}
				}

				[Browsable(false)]
				public ExpressionInfo Component
				{
					// An index outside the list yields a new empty expression instead of throwing.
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
					get
					{
						return Component;
					}
					// Writes into the shared list at the site index; an unsited designer throws
					// InvalidOperationException because it has no index.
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

			internal sealed partial class GroupExpressionCollection : DesignCollection<ExpressionInfo, GroupExpressionDesigner>
			{
				/// <summary>
				/// Wraps the grouping's own GroupExpressions list, so edits go straight to the
				/// report model.
				/// </summary>
				internal GroupExpressionCollection(Grouping grouping)
				{
					_grouping = grouping;
					Initialize(_grouping.GroupExpressions);
				}

				protected override ExpressionInfo CreateItem(Type type)
				{
					// New group expressions start as empty expressions.
					return ExpressionInfo.FromString(string.Empty);
				}

				/// <summary>
				/// The item argument is not used; every designer shares the grouping's list and
				/// finds its entry through its site index.
				/// </summary>
				public override GroupExpressionDesigner CreateDesigner(ExpressionInfo item)
				{
					return new GroupExpressionDesigner(_grouping.GroupExpressions);
				}
			}
			#endregion

		}

		internal partial class MapBindingFieldPairDesigner : ItemDesignerBase, IItemDesigner<MapBindingFieldPair>, IServiceProvider
		{
			/// <summary>
			/// FieldName offers spatial fields and BindingExpression offers analytical fields
			/// through their type converters, which reach the layer through GetService.
			/// </summary>
			public MapBindingFieldPairDesigner(MapBindingFieldPair component, VectorLayerDesigner layerDesigner)
			{
				_layerDesigner = layerDesigner;
				Component = component;
				AddProperty(this, x => x.Name, new BrowsableAttribute(false));
				FieldNameProperty = AddProperty(this, x => x.FieldName, Categories.Data, new TypeConverterAttribute(typeof(SpatialFieldListTypeConverter)));

				BindingExpressionProperty = AddProperty(this, x => x.BindingExpression, Categories.Data, new TypeConverterAttribute(typeof(AnalyticalFieldListTypeConverter)));
			}

			public PropertyDescriptor FieldNameProperty { get; private set; }
			public PropertyDescriptor BindingExpressionProperty { get; private set; }

			/// <summary>
			/// Display name such as "BindingFieldPair(State)" when FieldName evaluates to State.
			/// </summary>
			[Browsable(false)]
			public string Name
			{
				get
				{
					return string.Format("BindingFieldPair({0})", EvaluateAsString(FieldName));
				}
			}

			[ExpressionBaseType(typeof(string))]
			public ExpressionInfo FieldName
			{
				get
				{
					return Component.FieldName;
				}
				set
				{
					Component.FieldName = value;
				}
			}

			[ExpressionBaseType(typeof(string))]
			public ExpressionInfo BindingExpression
			{
				get
				{
					return Component.BindingExpression;
				}
				set
				{
					Component.BindingExpression = value;
				}
			}

			[Browsable(false)]
			public MapBindingFieldPair Component { get; private set; }

			/// <summary>
			/// Gives the type converters a spatial data provider for the owning layer; any other
			/// service type gets null.
			/// </summary>
			public object GetService(Type serviceType)
			{
				if (serviceType == typeof(IMapSpatialDataProvider))
				{
					return new SpatialDataProvider(_layerDesigner);
				}

				return null;
			}
		}

		internal sealed partial class MapBindingFieldPairCollection : DesignCollection<MapBindingFieldPair, MapBindingFieldPairDesigner>
		{
			/// <summary>
			/// Wraps the layer's own MapBindingFieldPairs list, so changes go straight to the
			/// layer.
			/// </summary>
			public static MapBindingFieldPairCollection New(VectorLayerDesigner layerDesigner)
			{
				var c = new MapBindingFieldPairCollection { _layerDesigner = layerDesigner };
				c.Initialize(layerDesigner.Component.MapBindingFieldPairs);
				return c;
			}

			/// <summary>
			/// Presets a new pair with the first spatial field and the first analytical field;
			/// either stays as created when no such field exists.
			/// </summary>
			protected override MapBindingFieldPair CreateItem(Type type)
			{
				var result = base.CreateItem(type);
				var mapSpatialFields = MapFieldsResolver.GetMapLayerFields(_layerDesigner, LayerFieldType.Spatial);
				if (mapSpatialFields != null)
				{
					if (mapSpatialFields.Count > 0)
					{
						result.FieldName = (ExpressionInfo)mapSpatialFields[0];
					}
				}

				var mapAnalyticalFields = MapFieldsResolver.GetMapLayerFields(_layerDesigner, LayerFieldType.Analytical);
				if (mapAnalyticalFields != null && mapAnalyticalFields.Count > 0)
				{
					result.BindingExpression = (ExpressionInfo)mapAnalyticalFields[0];
				}

				return result;
			}

			public override MapBindingFieldPairDesigner CreateDesigner(MapBindingFieldPair item)
			{
				// The site is a lambda, so each pair designer follows the collection's current
				// Site, including when PublishOptionalProperties sets it to null.
				var designer = new MapBindingFieldPairDesigner(item, _layerDesigner) { Site = new ItemSite(() => Site) };
				return designer;
			}

			/// <summary>
			/// Only PublishOptionalProperties calls this: read-only without a data set, editable
			/// once one is bound outside DataRegion mode.
			/// </summary>
			public void SetReadonly(bool isReadonly)
			{
				_isReadonly = isReadonly;
			}

			public override bool IsReadOnly
			{
				get
				{
					return _isReadonly;
				}
			}
		}

		internal partial class PolygonLayerSpatialDataDesigner : SpatialDataDesigner
		{
			/// <summary>
			/// Created on first access, since the polygon layer's collection must be built from
			/// this designer's FieldDefinitions.
			/// </summary>
			public PolygonLayerDesigner.PolygonsCollection Polygons
			{
				get
				{
					return GetPolygonsCollection();
				}
			}

			public PolygonLayerSpatialDataDesigner(PolygonLayerDesigner layerDesigner)
				: base(layerDesigner)
			{
				// A placeholder named "Polygons" is published now and swapped for the real
				// collection on first access.
				_polygonsProperty = AddProperty(this, "Polygons", null, null);
			}

			protected override void UpdateOptionalPropertiesVisibility()
			{
				base.UpdateOptionalPropertiesVisibility();
				// The base constructor calls this before the derived constructor assigns
				// _polygonsProperty, so the field is null on that first call.
				if (_polygonsProperty != null)
				{
					_polygonsProperty.SetVisibility(Type == SpatialDataDesigner.SpatialDataSourceType.Embedded);
				}
			}

			/// <summary>
			/// Only polygons and multipolygons become MapPolygon elements; other shapes return
			/// null, which EmbedElements drops.
			/// </summary>
			protected override MapSpatialElement EmbedElement(VectorLayerDesigner layerDesigner, GeoShape shape, IEnumerable<MapField> fields)
			{
				if (!(shape is GeoPolygon) && !(shape is GeoMultiPolygon))
				{
					return null;
				}

				// The shape is stored as Base64 text of little-endian well-known binary.
				var polygon = new MapPolygon
				{
					VectorData = WkCoder.ToBase64String(shape, WkCoder.WkbByteOrder.LittleEndian)
				};

				polygon.MapFields.AddRange(fields);
				return polygon;
			}

			public override void ClearEmbeddedElements()
			{
				Polygons.ClearWithNotify();
			}

			public override void AddEmbeddedElements(IEnumerable<MapSpatialElement> elements)
			{
				// OfType keeps only MapPolygon items from the mixed element list.
				Polygons.AddRangeWithNotify(elements.OfType<MapPolygon>());
			}

			#region Privates

			/// <summary>
			/// Builds the collection once, then replaces the placeholder property with one bound to
			/// it; if LayerDesigner is not a PolygonLayerDesigner it stays null.
			/// </summary>
			private PolygonLayerDesigner.PolygonsCollection GetPolygonsCollection()
			{
				if (_polygons == null)
				{
					var polygonLayer = LayerDesigner as PolygonLayerDesigner;
					if (polygonLayer != null)
					{
						_polygons = PolygonLayerDesigner.PolygonsCollection.New(polygonLayer, FieldDefinitions);
						_polygonsProperty = UpdateProperty(this, _polygonsProperty, Polygons);
					}
				}

				return _polygons;
			}

			#endregion Privates
		}

		internal partial class LineLayerSpatialDataDesigner : SpatialDataDesigner
		{
			public LineLayerDesigner.LinesCollection Lines
			{
				get
				{
					return GetLinesCollection();
				}
			}

			public LineLayerSpatialDataDesigner(LineLayerDesigner layerDesigner)
				: base(layerDesigner)
			{
				_linesProperty = AddProperty(this, "Lines", null, null);
			}

			protected override void UpdateOptionalPropertiesVisibility()
			{
				base.UpdateOptionalPropertiesVisibility();
				if (_linesProperty != null)
				{
					_linesProperty.SetVisibility(Type == SpatialDataDesigner.SpatialDataSourceType.Embedded);
				}
			}

			protected override MapSpatialElement EmbedElement(VectorLayerDesigner layerDesigner, GeoShape shape, IEnumerable<MapField> fields)
			{
				// Besides the shape kind, the owning designer must be a LineLayerDesigner;
				// otherwise nothing is embedded.
				if (!(layerDesigner is LineLayerDesigner) || (!(shape is GeoLineString) && !(shape is GeoMultiLineString)))
				{
					return null;
				}

				var polygon = new MapLine
				{
					VectorData = WkCoder.ToBase64String(shape, WkCoder.WkbByteOrder.LittleEndian)
				};

				polygon.MapFields.AddRange(fields);
				return polygon;
			}

			public override void ClearEmbeddedElements()
			{
				Lines.ClearWithNotify();
			}

			public override void AddEmbeddedElements(IEnumerable<MapSpatialElement> elements)
			{
				// OfType keeps only MapLine items from the mixed element list.
				Lines.AddRangeWithNotify(elements.OfType<MapLine>());
			}

			#region Privates

			/// <summary>
			/// Lazy build as for polygons; the placeholder "Lines" property is replaced on first
			/// access.
			/// </summary>
			private LineLayerDesigner.LinesCollection GetLinesCollection()
			{
				if (_lines == null)
				{
					var lineLayer = LayerDesigner as LineLayerDesigner;
					if (lineLayer != null)
					{
						_lines = LineLayerDesigner.LinesCollection.New(lineLayer, FieldDefinitions);
						_linesProperty = UpdateProperty(this, _linesProperty, Lines);
					}
				}

				return _lines;
			}

			#endregion Privates
		}

		internal partial class PointLayerSpatialDataDesigner : SpatialDataDesigner
		{
			public PointLayerDesigner.PointsCollection Points
			{
				get
				{
					return GetPointsCollection();
				}
			}

			public PointLayerSpatialDataDesigner(PointLayerDesigner layerDesigner)
				: base(layerDesigner)
			{
				_pointsProperty = AddProperty(this, "Points", null, null);
			}

			protected override void UpdateOptionalPropertiesVisibility()
			{
				base.UpdateOptionalPropertiesVisibility();
				if (_pointsProperty != null)
				{
					_pointsProperty.SetVisibility(Type == SpatialDataDesigner.SpatialDataSourceType.Embedded);
				}
			}

			protected override MapSpatialElement EmbedElement(VectorLayerDesigner map, GeoShape shape, IEnumerable<MapField> fields)
			{
				// Needs a PointLayerDesigner and a point or multipoint shape; anything else
				// returns null and is skipped.
				if (!(map is PointLayerDesigner) || (!(shape is GeoPoint) && !(shape is GeoMultiPoint)))
				{
					return null;
				}

				var polygon = new MapPoint
				{
					VectorData = WkCoder.ToBase64String(shape, WkCoder.WkbByteOrder.LittleEndian)
				};

				polygon.MapFields.AddRange(fields);
				return polygon;
			}

			public override void ClearEmbeddedElements()
			{
				Points.ClearWithNotify();
			}

			public override void AddEmbeddedElements(IEnumerable<MapSpatialElement> elements)
			{
				// OfType keeps only MapPoint items from the mixed element list.
				Points.AddRangeWithNotify(elements.OfType<MapPoint>());
			}

			#region Privates

			/// <summary>
			/// Lazy build as for polygons; the placeholder "Points" property is replaced on first
			/// access.
			/// </summary>
			private PointLayerDesigner.PointsCollection GetPointsCollection()
			{
				if (_points == null)
				{
					var pointLayer = LayerDesigner as PointLayerDesigner;
					if (pointLayer != null)
					{
						_points = PointLayerDesigner.PointsCollection.New(pointLayer, FieldDefinitions);
						_pointsProperty = UpdateProperty(this, _pointsProperty, Points);
					}
				}

				return _points;
			}

			#endregion Privates
		}

		internal abstract partial class SpatialDataDesigner : ItemDesignerBase
		{
			#region Public Fileds
			/// <summary>
			/// These descriptors are kept so UpdateOptionalPropertiesVisibility can show only those
			/// for the current source type.
			/// </summary>
			public ShadowProperty ShapeFileSourceProperty { get; private set; }
			public ShadowProperty ShapeFileFieldNamesProperty { get; private set; }
			public ShadowProperty DataRegionVectorDataProperty { get; private set; }
			public ShadowProperty DataSetNameProperty { get; private set; }
			public ShadowProperty DataSetSpatialFieldProperty { get; private set; }
			public ShadowProperty DataSetFieldNamesProperty { get; private set; }
			public ShadowProperty EmbeddedFieldDefinitionsProperty { get; private set; }
			public ShadowProperty TypeProperty { get; private set; }
			#endregion

			protected VectorLayerDesigner LayerDesigner { get; private set; }

			#region Constructor
			/// <summary>
			/// Publishes the properties for every source type at once and hides the unused ones at
			/// the end.
			/// </summary>
			protected SpatialDataDesigner(VectorLayerDesigner layerDesigner)
			{
				LayerDesigner = layerDesigner;
				_layer = layerDesigner.Component;
				// Each source type keeps one settings object: the layer's current one when it is
				// of that type, otherwise a new one, so switching away and back keeps what was
				// entered.
				_shapefileSpatialData = _layer.MapSpatialData as MapShapefile ?? new MapShapefile();
				_dataSetSpatialData = _layer.MapSpatialData as MapSpatialDataSet ?? new MapSpatialDataSet();
				_dataRegionSpatialData = _layer.MapSpatialData as MapSpatialDataRegion ?? new MapSpatialDataRegion();
				TypeProperty = AddProperty(this, x => x.Type,
					Categories.Data,
					new DisplayNameAttribute(Rsrc.SpatialDataDesigner_Type_DisplayName),
					new DescriptionAttribute(Rsrc.SpatialDataDesigner_Type_Description));

				// Set before publishing, matching the DefaultValue of 1000 so the grid does not
				// show it as changed.
				DesignerMaxRowCount = 1000;
				AddProperty(this, x => x.DesignerMaxRowCount,
							Categories.Data,
							new DisplayNameAttribute(Rsrc.SpatialDataDesigner_DesignerMaxRowCount_DisplayName),
							new DescriptionAttribute(Rsrc.SpatialDataDesigner_DesignerMaxRowCount_Description));

				ShapeFileSourceProperty = AddProperty(this, x => x.ShapefileSource,
					Categories.Data,
					new DisplayNameAttribute(Rsrc.SpatialDataDesigner_Source_DisplayName),
					new DescriptionAttribute(Rsrc.SpatialDataDesigner_Source_Description));

				// Built without reset, so field names already stored on the shapefile are kept and
				// filled from the DBF only when empty.
				ShapeFileFieldNames = FieldNamesCollection.New(this, _shapefileSpatialData, false);
				ShapeFileFieldNamesProperty = AddProperty(this, x => x.ShapeFileFieldNames,
					Categories.Data,
                    new EditorAttribute(typeof(FieldNamesCollection.EsriFieldEditor), typeof(UITypeEditor)),
					new DisplayNameAttribute(Rsrc.SpatialDataDesigner_FieldNames_DisplayName),
					new DescriptionAttribute(Rsrc.SpatialDataDesigner_FieldNames_Description));

				DataSetNameProperty = AddProperty(this, x => x.DataSetName,
					Categories.Data,
					new DisplayNameAttribute(Rsrc.SpatialDataDesigner_DataSetName_DisplayName),
					new DescriptionAttribute(Rsrc.SpatialDataDesigner_DataSetName_Description));
				DataSetSpatialFieldProperty = AddProperty(this, x => x.DataSetSpatialField,
					Categories.Data,
                    new EditorAttribute(typeof(SpatialFieldUITypeEditor), typeof(UITypeEditor)),
					new DisplayNameAttribute(Rsrc.MapSpatialDataSet_SpatialField_DisplayName),
					new DescriptionAttribute(Rsrc.MapSpatialDataSet_SpatialField_Description), new TypeConverterAttribute(typeof(SpatialFieldListTypeConverter)));
				DataSetFieldNames = FieldNamesCollection.New(this, _dataSetSpatialData, false);
				DataSetFieldNamesProperty = AddProperty(this, x => x.DataSetFieldNames,
					Categories.Data,
					new DisplayNameAttribute(Rsrc.SpatialDataDesigner_FieldNames_DisplayName),
					new DescriptionAttribute(Rsrc.SpatialDataDesigner_FieldNames_Description));

				var dataRegion = _dataRegionSpatialData;
				// VectorData is published straight from the data-region settings object rather
				// than through a wrapper property here.
				DataRegionVectorDataProperty = AddProperty(dataRegion, x => x.VectorData,
					Categories.Data,
					new DisplayNameAttribute(Rsrc.MapSpatialDataRegion_VectorData_DisplayName),
					new DescriptionAttribute(Rsrc.MapSpatialDataRegion_VectorData_Description));

				FieldDefinitions = MapFieldDefinitionCollection.New(layerDesigner);
				EmbeddedFieldDefinitionsProperty = AddProperty(this, c => c.FieldDefinitions,
					Categories.Data,
					new DisplayNameAttribute(Rsrc.SpatialDataDesigner_FieldDefinitions_DisplayName),
					new DescriptionAttribute(Rsrc.SpatialDataDesigner_FieldDefinitions_Description));
				// Initial visibility; a derived override also runs here before the derived
				// constructor body.
				UpdateOptionalPropertiesVisibility();
			}

			#endregion Constructor

			#region Public properties

			/// <summary>
			/// Derived from the runtime type of the layer's MapSpatialData: shapefile, data set or
			/// data region, and Embedded for null or any other type.
			/// </summary>
			[RefreshProperties(RefreshProperties.All)]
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

				set
				{
					SetDataSource(value);
				}
			}

			[DefaultValue(1000)]
			public int DesignerMaxRowCount { get; set; }

			public MapFieldDefinitionCollection FieldDefinitions { get; private set; }
			public FieldNamesCollection ShapeFileFieldNames { get; private set; }

			[ExpressionBaseType(typeof(string))]
			[RefreshProperties(RefreshProperties.All)]
			public ExpressionInfo ShapefileSource
			{
				get
				{
					return _shapefileSpatialData.Source;
				}

				// A new source rebuilds the field names with reset, so they are replaced by every
				// field of the new file's DBF.
				set
				{
					_shapefileSpatialData.Source = value;
					ShapeFileFieldNames = FieldNamesCollection.New(this, _shapefileSpatialData, true);
				}
			}

			[TypeConverter(typeof(DataSetNameConverter))]
			[RefreshProperties(RefreshProperties.All)]
			public string DataSetName
			{
				get
				{
					return EvaluateAsString(_dataSetSpatialData.DataSetName);
				}

				// A new data set rebuilds the field names with reset, so they become that data
				// set's fields.
				set
				{
					_dataSetSpatialData.DataSetName = ExpressionInfo.Parse(value, ExpressionResultType.Text);
					DataSetFieldNames = FieldNamesCollection.New(this, _dataSetSpatialData, true);
				}
			}

			[RefreshProperties(RefreshProperties.All)]
			public ExpressionInfo DataSetSpatialField
			{
				get
				{
					return _dataSetSpatialData.SpatialField;
				}

				set
				{
					_dataSetSpatialData.SpatialField = value;
				}
			}

			public FieldNamesCollection DataSetFieldNames { get; private set; }
			#endregion
			#region Privates

			/// <summary>
			/// Points the layer at the settings object for the chosen type, moves embedded content
			/// aside or back, then refreshes visibility and the layer data properties.
			/// </summary>
			private void SetDataSource(SpatialDataSourceType value)
			{
				var initialType = Type;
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

				// Leaving Embedded saves the layer's elements and field definitions and clears
				// them. Example: three embedded polygons are saved, removed, and restored when
				// Embedded is chosen again.
				if (initialType == SpatialDataSourceType.Embedded && value != SpatialDataSourceType.Embedded)
				{
					_embeddedElements = _layer.Elements.ToList();
					if (_embeddedElements.Count > 0)
					{
						ClearEmbeddedElements();
					}

					_fieldDefinitions = _layer.MapFieldDefinitions.ToList();
					if (_fieldDefinitions.Count > 0)
					{
						FieldDefinitions.Clear();
					}
				}
				else if (initialType != SpatialDataSourceType.Embedded && value == SpatialDataSourceType.Embedded)
				{
					// Coming back to Embedded re-adds what was saved; switches between
					// non-embedded types keep the saved lists untouched.
					if (_embeddedElements != null && _embeddedElements.Count > 0)
					{
						AddEmbeddedElements(_embeddedElements);
					}

					if (_fieldDefinitions != null && _fieldDefinitions.Count > 0)
					{
						FieldDefinitions.AddRangeWithNotify(_fieldDefinitions);
					}
				}

				UpdateOptionalPropertiesVisibility();

				// LayerData's published properties depend on Type, because binding pairs are
				// hidden in DataRegion mode, so it republishes too.
				if (LayerDesigner != null && LayerDesigner.LayerData != null)
				{
					LayerDesigner.LayerData.PublishOptionalProperties();
				}
			}

			/// <summary>
			/// Shows the properties of the active source type and hides all the others.
			/// </summary>
			protected virtual void UpdateOptionalPropertiesVisibility()
			{
				var embedded = Type == SpatialDataSourceType.Embedded;
				var file = Type == SpatialDataSourceType.File;
				var dataSet = Type == SpatialDataSourceType.DataSet;
				var dataRegion = Type == SpatialDataSourceType.DataRegion;

				ShapeFileSourceProperty.SetVisibility(file);
				ShapeFileFieldNamesProperty.SetVisibility(file);

				DataSetNameProperty.SetVisibility(dataSet);
				DataSetSpatialFieldProperty.SetVisibility(dataSet);
				DataSetFieldNamesProperty.SetVisibility(dataSet);

				DataRegionVectorDataProperty.SetVisibility(dataRegion);

				EmbeddedFieldDefinitionsProperty.SetVisibility(embedded);
			}

			/// <summary>
			/// Dropping the saved list means a later switch to Embedded does not bring back the
			/// elements that were replaced here.
			/// </summary>
			public void EmbedElements(IEnumerable<EmbeddedShapeInfo> fromElements)
			{
				_embeddedElements = null;
				ClearEmbeddedElements();

				// Conversion is deferred; shapes the subclass cannot hold give null and are
				// filtered out before they are added.
				var es = fromElements.Select(c => EmbedElement(LayerDesigner, c.Shape, c.Fields)).Where(d => d != null);
				AddEmbeddedElements(es);
			}

			#endregion

			#region Nested classes

			internal partial class FieldNameDesigner : ItemDesignerBase, IItemDesigner<ExpressionInfo>
			{
				public sealed class FieldNameTypeConverter : StringExpressionInfoConverter
				{
					/// <summary>
					/// Always reports a list of standard values, so the grid shows a drop-down of
					/// the field names.
					/// </summary>
					public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
					{
						return true;
					}

					/// <summary>
					/// The standard values are the designer's supported field names; other
					/// instances get a collection built from null.
					/// </summary>
					public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
					{
						var designer = context.Instance as FieldNameDesigner;
						if (designer != null)
						{
							if (designer.SupportedValues != null)
							{
								return new TypeConverter.StandardValuesCollection(designer.SupportedValues);
							}
						}

						return new TypeConverter.StandardValuesCollection((ICollection)null);
					}

					/// <summary>
					/// A value is valid only when it equals one of the supported field names.
					/// </summary>
					public override bool IsValid(ITypeDescriptorContext context, object value)
					{
						TypeConverter.StandardValuesCollection values = GetStandardValues(context);
						if (values == null)
						{
							return base.IsValid(context, value);
						}

						return values.OfType<ExpressionInfo>().Contains((ExpressionInfo)value);
					}
				}

				/// <summary>
				/// Plain editor without a drop-down; no supported values are stored.
				/// </summary>
				public FieldNameDesigner(ExpressionInfo expressionInfo)
				{
					Component = expressionInfo;
					AddProperty(this, x => x.Name, new BrowsableAttribute(false));
					AddProperty(this, x => x.FieldName, Categories.Data);
				}

				/// <summary>
				/// Copies the supported values and attaches FieldNameTypeConverter so the field is
				/// picked from them.
				/// </summary>
				public FieldNameDesigner(ExpressionInfo expressionInfo, IEnumerable<ExpressionInfo> supportedValues)
				{
					_supportedValues = new List<ExpressionInfo>(supportedValues);
					Component = expressionInfo;
					AddProperty(this, x => x.Name, new BrowsableAttribute(false));
					AddProperty(this, x => x.FieldName, Categories.Data, new TypeConverterAttribute(typeof(FieldNameTypeConverter)));
				}

				[Browsable(false)]
				public ExpressionInfo Component { get; private set; }

				[ExpressionBaseType(typeof(string))]
				public ExpressionInfo FieldName { get { return Component; } set { Component = value; } }

				/// <summary>
				/// An empty name, or one that evaluates to a literal pair of quotes, shows as
				/// "MapFieldName".
				/// </summary>
				[Browsable(false)]
				public string Name
				{
					get
					{
						string member = EvaluateAsString(FieldName);
						if (string.IsNullOrEmpty(member) || member == "\"\"")
						{
							return "MapFieldName";
						}

						return member;
					}
				}

				/// <summary>
				/// A read-only view of the values given to the second constructor.
				/// </summary>
				internal ICollection SupportedValues
				{
					get
					{
						return _supportedValues.AsReadOnly();
					}
				}
			}

			internal sealed partial class FieldNamesCollection : DesignCollection<ExpressionInfo, FieldNameDesigner>
			{
				private FieldNamesCollection()
				{
				}

				private IEnumerable<ExpressionInfo> SupportedValues { get; set; }

				/// <summary>
				/// Wraps the field name list of a shapefile or data set source; when that list is
				/// empty, or isReset is true, it is first filled from the DBF fields or from the
				/// report data set's fields.
				/// </summary>
				public static FieldNamesCollection New(ItemDesignerBase parentDesigner, MapSpatialData spatialData, bool isReset)
				{
					var result = new FieldNamesCollection();
					var shapeFileSpatialBind = spatialData as MapShapefile;
					if (shapeFileSpatialBind != null)
					{
						IList<ExpressionInfo> fields = ReadShapefileFields(parentDesigner.EvaluateAsString(shapeFileSpatialBind.Source));
						if (shapeFileSpatialBind.MapFieldNames.Count == 0 || isReset)
						{
							shapeFileSpatialBind.MapFieldNames.Clear();
							foreach (var field in fields)
							{
								shapeFileSpatialBind.MapFieldNames.Add(field);
							}
						}

						// Only shapefile sources get supported values, so only their field name
						// designers get the drop-down editor.
						result.SupportedValues = fields;
						result.Initialize(shapeFileSpatialBind.MapFieldNames);
					}

					var dataSetSpatialBind = spatialData as MapSpatialDataSet;
					if (dataSetSpatialBind != null)
					{
						if (dataSetSpatialBind.MapFieldNames.Count == 0 || isReset)
						{
							dataSetSpatialBind.MapFieldNames.Clear();
							var dataSetName = parentDesigner.EvaluateAsString(dataSetSpatialBind.DataSetName);
							parentDesigner.EvaluateAsString(dataSetSpatialBind.SpatialField);
							if (parentDesigner.Site != null)
							{
								Report reportFromServiceProvider = DesignerHelper.GetReportFromServiceProvider(parentDesigner.Site);
								if (reportFromServiceProvider != null)
								{
									// Only the first data set with a matching name is used; break
									// stops after its fields are copied.
									foreach (var dataSet in reportFromServiceProvider.DataSets.Cast<IDataSet>().Where(b => b.Name == dataSetName))
									{
										foreach (Field field in dataSet.Fields)
										{
											dataSetSpatialBind.MapFieldNames.Add(field.Name);
										}

										break;
									}
								}
							}
						}

						result.Initialize(dataSetSpatialBind.MapFieldNames);
					}

					return result;
				}

				/// <summary>
				/// Returns the DBF field names next to a .shp file; an empty path, a missing file,
				/// an extension other than .shp (compared case-insensitively) or a missing .dbf
				/// gives an empty list.
				/// </summary>
				private static IList<ExpressionInfo> ReadShapefileFields(string path)
				{
					List<ExpressionInfo> names = new List<ExpressionInfo>();
					if (string.IsNullOrEmpty(path))
					{
						return names;
					}

					string extension = System.IO.Path.GetExtension(path.TrimEnd());
					if (!File.Exists(path) || extension == null || extension.ToLowerInvariant() != ".shp")
					{
						return names;
					}

					// The attribute table is the same path with a dbf extension, so "states.shp"
					// reads "states.dbf".
					string dbf = System.IO.Path.ChangeExtension(path, "dbf");
					if (!File.Exists(dbf))
					{
						return names;
					}

					try
					{
						using (DbfReader shapefileFieldReader = new DbfReader(dbf))
						{
							names.AddRange(shapefileFieldReader.Fields.Select(f => ExpressionInfo.FromString(f.Name)));
						}
					}
					catch (Exception)
					{
						// Any read failure surfaces as a general Exception carrying the resource
						// error message.
						throw new Exception(Rsrc.ErrorReadingGeoDatasetDataMessage);
					}

					return names;
				}

				/// <summary>
				/// New entries start with the name "MapFieldName".
				/// </summary>
				protected override ExpressionInfo CreateItem(Type type)
				{
					return ExpressionInfo.FromString("MapFieldName");
				}

				/// <summary>
				/// Designers get the drop-down only when the collection has supported values.
				/// </summary>
				public override FieldNameDesigner CreateDesigner(ExpressionInfo item)
				{
					if (SupportedValues != null)
					{
						return new FieldNameDesigner(item, SupportedValues);
					}

					return new FieldNameDesigner(item);
				}

				internal partial class EsriFieldEditor : DesignCollectionEditor
				{
					public EsriFieldEditor(Type type)
						: base(type)
					{
					}

					/// <summary>
					/// The form is kept so SetItems can tell whether the dialog was closed with OK.
					/// </summary>
					protected override CollectionEditor.CollectionForm CreateCollectionForm()
					{
						return _form = base.CreateCollectionForm();
					}

					/// <summary>
					/// On OK the edited list is filtered against the supported values; otherwise
					/// the items pass through unchanged.
					/// </summary>
					protected override object SetItems(object editValue, object[] values)
					{
						if (_form != null)
						{
							if (_form.DialogResult == DialogResult.OK)
							{
								return base.SetItems(editValue, Filter(((FieldNamesCollection)editValue).SupportedValues, values));
							}
						}

						return base.SetItems(editValue, values);
					}

					/// <summary>
					/// Keeps only supported names and each one once. Example: items A, A, X with
					/// supported A and B give just A, since A is removed from the set after its
					/// first use.
					/// </summary>
					private static object[] Filter(IEnumerable<ExpressionInfo> availableValues, IEnumerable<object> values)
					{
						HashSet<ExpressionInfo> availableValuesSet = new HashSet<ExpressionInfo>(availableValues);
						List<object> selectedValues = new List<object>();
						foreach (FieldNameDesigner field in values.OfType<FieldNameDesigner>().Where(c => availableValuesSet.Contains(c.Component)))
						{
							availableValuesSet.Remove(field.Component);
							selectedValues.Add(field);
						}

						return selectedValues.ToArray();
					}
				}
			}

			internal class SpatialFieldUITypeEditor : ExpressionInfoUITypeEditor
			{
				/// <summary>
				/// Expression editor actions are offered only for point layers; other layers get an
				/// empty action list.
				/// </summary>
				protected override IEnumerable<TypeEditorAction> GetActions(ITypeDescriptorContext context, IServiceProvider provider)
				{
					if (context.Instance is PointLayerSpatialDataDesigner)
					{
						return base.GetActions(context, provider);
					}

					return new List<TypeEditorAction>();
				}
			}
			#endregion
		}
		#endregion
	}
}
