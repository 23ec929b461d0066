/*
 * Wraps a chart engine object as a section report control: it keeps the chart, a user-set data
 * source, an image type and a culture, and passes most appearance properties straight through to
 * the chart. Setting DataSource, or ending ISupportInitialize, calls SetChartDataSource. In design
 * mode that only attaches a converted source. At run time it fills each bound series from data
 * read through GetDataReader and stores any failure so that Render throws it later. Database
 * sources become commands with credentials and parameter-substituted query text, and
 * UpdateParameterValues repeats this with report field values. The control persists both as XML
 * and as a length-prefixed binary quick-save stream, and renders through a GDI renderer as
 * metafile or PNG, or as SVG.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.FontResolver;
using GrapeCity.ActiveReports.ReportsCore.Data;
using GrapeCity.ActiveReports.SectionReportModel.ChartInternal;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using GrapeCity.ActiveReports.Internal;
using ChartDataSourceConverter = GrapeCity.ActiveReports.Chart.SharpGraphCore.DataSourceConverter;
using ReportImage = GrapeCity.ActiveReports.Document.Drawing.Image;
using RenderImage = GrapeCity.ActiveReports.Chart.Drawing.Image;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	using Border = GrapeCity.ActiveReports.Chart.Border;

	/// <summary>
	/// The <see cref="ChartControl"/> control plots data in a chart. It is designed to work with <see cref="DataSource"/>
	/// that was extracted in the report and loaded to the memory. 
	/// </summary>
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportChartDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[GrapeCity.ActiveReports.Controls.Design.DefaultSize(3, 1.75f)]
	[DefaultProperty("Name")]
	[ToolboxItem(false)]
	[ToolboxBitmap(typeof(Resources), "Resources.ChartControl.bmp")]
	[LocalizedDescription("Desc_ChartControl")]
	[LocalizedDisplayName("ChartDisplayName")]
	public sealed class ChartControl : ARControl, IRenderableItem, IDisposable, ISupportInitialize
	{
		/// <summary>
		/// Shared by every instance and built once in the static constructor from the default
		/// configuration; only CreateCommand uses it, for EXCEL sources.
		/// </summary>
		private static readonly GrapeCity.ActiveReports.Core.Rendering.Data.IDataProvidersFactory _factory;
		/// <summary>
		/// The ParamQuery text last parsed into _parameters; the Parameters getter compares against
		/// it to decide whether to rebuild the collection.
		/// </summary>
		private string _cachedParamQuery = null;
		private CultureInfo _cultureInfo;
		private object _dataSource;
		private bool _disposed;
		private ImageTypes _imageType;
		private ParameterCollection _parameters;
		/// <summary>
		/// The engine that holds series, areas and styles. CreateChart attaches its event handlers,
		/// QuickLoad detaches them before replacing it, and Dispose sets it to null.
		/// </summary>
		private SharpGraphCore _theChart;
		/// <summary>
		/// Exception from the last run-time fill, cleared after a successful fill. Render rethrows
		/// it, so bad data surfaces when the chart is drawn rather than when DataSource is set.
		/// </summary>
		private Exception _lastThrownExceptionByInvalidDataSource;

		/// <summary>
		/// Raised by OnChartSetDirtyFired with the chart's own sender and arguments.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public EventHandler SetDirtyFired;

		/// <summary>
		/// Runs once before first use. It registers the image converter for chart drawing
		/// process-wide and builds the shared data provider factory.
		/// </summary>
		static ChartControl()
		{
			var configuration = new ReportingConfiguration(new DefaultConfigurationProvider());
			_factory = new CustomDataProvidersFactory(configuration.DataProviders, null);
			GrapeCity.ActiveReports.Chart.Drawing.ImageConverterFactory.RegisterImageConverter(GrapeCity.ActiveReports.Internal.ImageConverter.ConvertImage);
		}

		/// <summary>
		/// Starts true, so the DataSource setter fills at once. It is false between BeginInit and
		/// EndInit and during QuickLoadDataSource, when the setter only stores the value.
		/// </summary>
		private bool _initialized = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartControl"/> class with no initial values.
		/// </summary>
		public ChartControl()
		{
			// The chart is created before anything else because most public properties read or
			// write it. The default size of 1.5 by 1.5 is in the same units that Render multiplies
			// by the device DPI.
			this._theChart = this.CreateChart();

			// Initialization
			_parameters = new ParameterCollection(this);
			m_size = new SizeF(1.5f, 1.5f);
		}

		/// <summary>
		/// (Obsolete) A collection of system and user-defined parameters which could be replaced when a chart is rendered.
		/// The collection is accessible only at run time.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public ParameterCollection Parameters
		{
			get
			{
				// Only sources implementing IQueryParameterSource supply a query. For any other
				// source paramQuery equals the cached value, so the existing collection is
				// returned unchanged.
				var dataSource = DataSource as IQueryParameterSource;
				string paramQuery = dataSource == null ? _cachedParamQuery : dataSource.ParamQuery;
				// Example: the cache is null and the source's ParamQuery is "a", so a new
				// collection is parsed and "a" is cached. Later calls while it stays "a" return
				// that same instance.
				if (paramQuery != _cachedParamQuery)
				{
					_parameters = new ParameterCollection(this);
					if (dataSource != null)
					{
						_parameters.Parse(paramQuery);
						_cachedParamQuery = paramQuery;
					}
				}

				return _parameters;
			}
		}

		/// <summary>
		/// Gets or sets the image type used while rendering the report.
		/// </summary>
		[DefaultValue(typeof(ImageTypes), "Metafile")]
		[LocalizedDescription("Desc_ChartControl_ImageType")]
		public ImageTypes ImageType
		{
			get
			{
				return _imageType;
			}
			set
			{
				if (_imageType != value)
				{
					_imageType = value;
				}
			}
		}

		/// <summary>
		/// Overridden only to hide the property from the property grid and from designer
		/// serialization; get and set pass through to the base.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public override string DataField
		{
			get { return base.DataField; }
			set { base.DataField = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="CultureInfo"/> to use for formatting chart data. 
		/// </summary>
		[DefaultValue(null)]
		[TypeConverter(typeof(CultureConverter))]
		[LocalizedDescription("CulturePropertyDescription")]
		[Category("Data")]
		[Localizable(true)]
		public CultureInfo Culture
		{
			get
			{
				return _cultureInfo;
			}
			set
			{
				if (value != _cultureInfo)
				{
					if (value != null)
					{
						// Neutral cultures are rejected.
						if (value.IsNeutralCulture)
						{
							throw new ArgumentException(Resources.ERROR_INVALID_CULTURE);
						}
					}
					_cultureInfo = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the data object that the chart is using. Can be replaced in event <see cref="SectionReport.FetchData"/> handler.
		/// </summary>
		[LocalizedDescription("Desc_ChartControl_DataSource")]
		[DefaultValue(null)]
		[LocalizedCategory("Category_Chart")]
		[TypeConverter(typeof(ChartDataSourceConverter))]
		public object DataSource
		{
			get
			{
				return _dataSource;
			}
			// Null clears the chart's source at once, whatever the init state. A non-null value is
			// only stored while _initialized is false; EndInit applies it later.
			set
			{
				_dataSource = value;
				if (value == null)
				{
					_theChart.DataSource = null;
					return;
				}

				if (_initialized)
				{
					SetChartDataSource();
				}
			}
		}

		#region report section serialization

		/// <summary>
		/// Writes a DataSources child only when a source is set. GetDataSource wraps known command
		/// types into persistable sources; if the result is not IXmlPersistable, the element stays
		/// empty.
		/// </summary>
		private void WriteXMLDataSource(XmlElement tag)
		{
			if (_dataSource == null)
				return;

			var doc = tag.OwnerDocument;
			XmlElement DSetsTag = doc.CreateElement("DataSources");
			tag.AppendChild(DSetsTag);
			IXmlPersistable udss = GetDataSource(_dataSource) as IXmlPersistable;
			udss?.XmlWrite(doc, DSetsTag);
		}

		/// <remarks>
		/// Rendering extensions that override this method should call the base method first.
		/// </remarks>
		protected override bool WriteXml(XmlElement controlNode)
		{
			// The type attribute is written before the base content. If the base write fails,
			// nothing chart-specific is added.
			ReportUtilities.WriteStringAttr(controlNode, "Type", "AR.ChartControl");

			if (!base.WriteXml(controlNode))
			{
				return false;
			}

			_theChart.WriteXml(controlNode);
			WriteXMLDataSource(controlNode);
			// ImageType is stored as its integer value. The culture is stored by name and only
			// when one is set.
			ReportUtilities.WriteI4Attr(controlNode, "ImageType", (int)_imageType);
			if (_cultureInfo != null)
			{
				ReportUtilities.WriteStringAttr(controlNode, "culture", _cultureInfo.Name);
			}
			return true;
		}
		#endregion report section serialization

		#region report section deserialization

		/// <remarks>
		/// Rendering extensions that override this method should call the base method first.
		/// </remarks>
		protected override bool ReadXml(XmlNode controlNode)
		{
			if (!base.ReadXml(controlNode))
			{
				// The component-changed notification is raised even when the base read fails.
				RaiseOnComponentChanged();
				return false;
			}
			var childNode = controlNode as XmlElement;
			// Chart styles and series are read before DataSource is assigned, because the setter
			// may fill the series that were just loaded.
			_theChart.ReadXml(childNode);

			var dsetser = controlNode["DataSources"];
			if (dsetser != null && dsetser.ChildNodes.Count != 0)
			{
				// Only the first child of DataSources is deserialized; any further children are
				// ignored.
				DataSource = ProviderSerializer.Deserialize(dsetser.ChildNodes[0], SectionReport.ConfigurationManager.DataProviders);
			}
			// If the ImageType attribute is absent, i stays 0 and that value is cast to
			// ImageTypes.
			int i = 0;

			PropertyNames2.ReadInt32(controlNode, "ImageType", ref i);
			_imageType = (ImageTypes)i;
			string s = null;
			// The culture is reset first, so a node without a culture attribute clears any culture
			// set earlier.
			_cultureInfo = null;
			PropertyNames2.ReadString(controlNode, "culture", ref s);
			if (s != null)
				_cultureInfo = CultureInfo.GetCultureInfo(s);

			RaiseOnComponentChanged();
			return true;
		}
		#endregion report section deserialization


		/// <summary>
		/// The write order is base, chart, data source, image type, then culture. QuickLoad reads
		/// in exactly this order, so both methods must change together.
		/// </summary>
		protected override void QuickSave(BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);

			_theChart.QuickSave(binWriter);

			QuickSaveDataSource(binWriter);

			binWriter.Write((int)_imageType);

			// -1 marks that no culture is set; QuickLoad maps it back to null.
			binWriter.Write(_cultureInfo != null ? _cultureInfo.LCID : -1);
		}

		protected override void QuickLoad(BinaryReader binReader)
		{
			// Discard current Chart.
			_theChart.SetDirtyFired -= this.OnChartSetDirtyFired;
			if (_theChart.Series != null)
			{
				_theChart.Series.SeriesCollectionChangedHandler -= OnSeriesChange;
			}
			_theChart = this.CreateChart();

			base.QuickLoad(binReader);

			_theChart.QuickLoad(binReader);

			QuickLoadDataSource(binReader);

			_imageType = (ImageTypes)binReader.ReadInt32();

			var lcid = binReader.ReadInt32();
			_cultureInfo = lcid == -1 ? null : CultureInfo.GetCultureInfo(lcid);
		}

		/// <summary>
		/// Builds a document whose root is DataSources. WriteXMLDataSource appends a second
		/// DataSources inside it, so the layout is root, then inner DataSources, then provider
		/// element, which QuickLoadDataSource expects. The XML is written as an Int32 length
		/// followed by the bytes.
		/// </summary>
		private void QuickSaveDataSource(BinaryWriter bwriter)
		{
			var doc = new XmlDocument();
			XmlElement dsetsTag = doc.CreateElement("DataSources");
			doc.AppendChild(dsetsTag);
			WriteXMLDataSource(dsetsTag);
			var ms = new MemoryStream();
			doc.Save(ms);
			// GetBuffer returns the stream's backing array, which can be longer than the data, so
			// only Length bytes are written.
			var ar = ms.GetBuffer();
			int iLen = (int)ms.Length;
			bwriter.Write(iLen);
			bwriter.Write(ar, 0, iLen);
		}

		private void QuickLoadDataSource(BinaryReader breader)
		{
			// _initialized is cleared so that assigning DataSource only stores the value instead
			// of querying data during a load. The previous state is restored afterwards.
			var wasInitialized = _initialized;
			_initialized = false;
			var doc = new XmlDocument();
			int iLen = breader.ReadInt32();
			var ms = new MemoryStream(breader.ReadBytes(iLen));
			doc.Load(ms);
			var root = doc.FirstChild as XmlElement;
			// root is the outer DataSources element, root.FirstChild the inner one, and its first
			// child the provider element. When no source was saved, the inner element is missing
			// or empty and DataSource is left unchanged.
			if (root != null && root.FirstChild != null && root.FirstChild.ChildNodes.Count > 0)
			{
				DataSource = ProviderSerializer.Deserialize(root.FirstChild.ChildNodes[0], SectionReport.ConfigurationManager.DataProviders);
			}
			_initialized = wasInitialized;
		}

		/// <summary>
		/// True only when the control is sited and its site reports design mode.
		/// </summary>
		private bool IsDesignMode => ((IComponent)this).Site != null && ((IComponent)this).Site.DesignMode;

		#region IRenderableItem

		protected override ControlType ControlType { get { return ControlType.Chart; } }

		void IRenderableItem.Render(DrawCanvas page, PointF offset, float maxHeight, float parentHeight)
		{
			// A failure stored during the last run-time fill is rethrown here on every render
			// until a later fill succeeds.
			if (_lastThrownExceptionByInvalidDataSource != null)
				throw _lastThrownExceptionByInvalidDataSource;
			
			_theChart.IsDesignMode = false;

			// Converts the control size to device pixels. For example, 3 by 1.75 at 96 DPI gives
			// 288 by 168, and the rectangle is then rounded to integers.
			var width = m_size.Width * DeviceInfo.DpiX;
			var height = m_size.Height * DeviceInfo.DpiY;
			var rect = RectangleF.Empty;
			rect.Width = width;
			rect.Height = height;
			var bounds = Rectangle.Round(rect);
			var imageType = _imageType;

			// PNG is forced when not in full trust, not on Windows, or in cross-platform mode,
			// overriding the configured ImageType.
			if (!ReportUtilities.IsFullTrust || !ReportUtilities.IsWindows || CompatibilityMode == CompatibilityModes.CrossPlatform)
				imageType = ImageTypes.PNG;

			// The SVG path is used in cross-platform mode or when no GDI chart renderer is
			// registered.
			if (CompatibilityMode == CompatibilityModes.CrossPlatform || SectionReport.GdiChartRenderer == null)
				RenderCrossPlatform(page, bounds, offset);
			else
			{
				try
				{
					ReportImage image = null;
					switch (imageType)
					{
						case ImageTypes.Metafile:
							try
							{
								// If metafile rendering throws, the chart is rendered again as PNG
								// at the same size.
								image = SectionReport.GdiChartRenderer.RenderToMetafile(_theChart, bounds, ((SectionReport)m_theReport).FontResolver);
							}
							catch
							{
								image = SectionReport.GdiChartRenderer.RenderToPng(
									_theChart, width, height, bounds, bounds, ((SectionReport)m_theReport).FontResolver);
							}

							// The image is placed at the control location shifted by the section
							// offset, and sized in report units rather than pixels.
							page.DrawImage(image, new RectangleF(offset + new SizeF(m_location), m_size), "", "", "");
							break;
						case ImageTypes.PNG:
							image = SectionReport.GdiChartRenderer.RenderToPng(
								_theChart, width, height, bounds, bounds, ((SectionReport)m_theReport).FontResolver);
							page.DrawImage(image, new RectangleF(offset + new SizeF(m_location), m_size), "", "", "");
							break;
					}
				}
				catch
				{
					// Any failure in the GDI path, including drawing the image, falls back to SVG
					// rendering.
					RenderCrossPlatform(page, bounds, offset);
				}
			}
		}

		public void RenderCrossPlatform(DrawCanvas page, Rectangle boundsRect, PointF pageOffset)
		{
			// Fonts come from the report's font resolver when there is one; otherwise they come
			// from the global font collection.
			var fontResolver = (m_theReport as SectionReport)?.FontResolver;
			var coreFactory = fontResolver != null
				? new CustomDocumentFontsFactory(fontResolver)
				: new CustomDocumentFontsFactory(() => GlobalFonts.Fonts);

			// Collects bitmaps created while drawing. They are disposed only after the SVG text
			// has been produced, outside the using block.
			var bitmapCache = new Dictionary<RenderImage, GcBitmap>();
			using (var svgGraphics = new GcSvgGraphics(boundsRect.Width, boundsRect.Height))
			{
				svgGraphics.ApplyLicenseKey("YOUR_LICENSE_KEY");
				var iFontCollection = (coreFactory as IDocumentGlobalFontsProvider)?.GetFonts();
				// The font collection is assigned only when it holds at least one font, so an
				// empty collection leaves the graphics defaults in place.
				if (iFontCollection?.Count > 0)
					svgGraphics.FontCollection = iFontCollection;

				// Text is emitted as paths, so the SVG does not need the fonts when it is
				// displayed.
				svgGraphics.DrawTextAsPath = true;
				svgGraphics.ShapeRendering = SvgShapeRendering.CrispEdges;
				svgGraphics.ImageRendering = SvgImageRendering.Auto;

				// The chart draws into a canvas that wraps the SVG graphics. The result is
				// serialized to a string and drawn at the control location and size.
				_theChart.DrawContent(new DorveLorCanvas(svgGraphics, coreFactory, bitmapCache), boundsRect);
				StringBuilder vectorSvg = new StringBuilder();
				var pageChartTextWriter = new StringWriter(vectorSvg);
				svgGraphics.ToSvgDocument().Save(pageChartTextWriter, null);
				page.DrawSvg(
					pageOffset.X + m_location.X,
					pageOffset.Y + m_location.Y,
					m_size.Width,
					m_size.Height,
					vectorSvg.ToString());
			}
			foreach (var pair in bitmapCache)
			{
				pair.Value.Dispose();
			}
			bitmapCache.Clear();
		}

		/// <summary>
		/// The chart is never split across pages; CalcCut reports a cut height of zero.
		/// </summary>
		bool IRenderableItem.CanCut(float parentHeight)
		{
			return false;
		}
        
		bool IRenderableItem.CalcCut(ref float cutHeight)
		{
			cutHeight = 0;
			return true;
		}

		bool IRenderableItem.SupportsFlexSize()
		{
			return true;
		}
		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
		}

		#endregion
		#region ISupportInitialize Members

		void ISupportInitialize.BeginInit()
		{
			_initialized = false;
		}

		void ISupportInitialize.EndInit()
		{
			// Applies the stored data source once when initialization ends. In design mode
			// exceptions are swallowed, because the source may be incomplete while the designer
			// loads; otherwise they propagate.
			if (!_initialized)
			{
				_initialized = true;
				try
				{
					SetChartDataSource();
				}
				catch
				{
					if (!IsDesignMode)
						throw;
				}
			}
		}

		#endregion
		/// <summary>
		/// Releases the resources used by the <see cref="ChartControl"/>.
		/// Specifies whether this method was called explicitly by a user program
		/// or by the finalize method.
		/// </summary>
		/// <param name="disposing">
		/// true means that the application requested that all resources should be released.
		/// false mens that this method is called from the Finalize method.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			// The _disposed flag makes repeated calls do nothing. The chart and the parameters are
			// released only when disposing is true.
			if (!_disposed)
			{
				if (disposing)
				{
					if (_theChart != null)
					{
						_theChart.Dispose();
						_theChart = null;
					}

					_parameters.Dispose();
				}

				base.Dispose(disposing);
			}
			_disposed = true;
		}

		internal static bool CheckIfQueryHasParams(string query)
		{
			// Null or empty text returns false; otherwise returns whether the text contains the
			// "<%" marker.
			return !string.IsNullOrEmpty(query) ? query.Contains("<%") : false;
		}

		internal object GetCompatibleDatasource(object dataSource)
		{
			if (dataSource == null)
				return null;

			// When sited in a designer, the report reference is taken from the host's root
			// component. If that root is not a SectionReport, m_theReport becomes null.
			if (((IComponent)this).Site != null)
			{
				m_theReport = ((IDesignerHost)((IComponent)this).Site.Container).RootComponent as SectionReport;
			}

			var alias = dataSource as DbDataSource;
			// Sources whose provider is "EXCEL" get their command from a query executor instead of
			// a connection.
			if (alias != null && alias.ProviderName == "EXCEL")
			{
				return CreateCommand(alias);
			}
			if (dataSource is IDbConnectionFactory)
			{
				// Each call creates a new connection. Credentials are applied only when the report
				// supplies them for this source and control name; a NotImplementedException from
				// SetCredentials is written to the console and the connection string stays as it
				// was.
				var ds = (IDbConnectionFactory)dataSource;
				var dbConnection = ds.CreateConnection();
				var connectionProperties = dataSource as IDbConnectionProperties;
				if (connectionProperties != null)
				{
					var report = m_theReport as SectionReport;
					string userName, password;
					if (report != null && report.TryGetCredentials(dataSource, Name, out userName, out password))
					{
						try
						{
							dbConnection.ConnectionString = connectionProperties.SetCredentials(userName, password);
						}
						catch (NotImplementedException exc)
						{
							Console.WriteLine(exc);
						}
					}
				}
				string commandText = ds.CommandText;
				// Parameter substitution runs only when the command text contains the parameter
				// marker.
				if (CheckIfQueryHasParams(commandText))
				{
					commandText = ParamQuery.Build((SectionReport)m_theReport, Parameters, commandText, false);
				}
				var command = dbConnection.CreateCommand();
				command.Connection = dbConnection;
				command.CommandText = commandText;
				return command;
			}
			// Sources that are neither EXCEL nor connection factories are returned unchanged.
			return dataSource;
		}

		private IDbCommand CreateCommand(DbDataSource dbDataSource)
		{
			// Builds a query executor from the shared provider factory and a default resource
			// locator, and asks it for a command for the source.
			var expressionEvaluator = (IExpressionEvaluatorService)(new ServiceContainer()).GetService(typeof(IExpressionEvaluatorService));
			var rl = new DefaultResourceLocator();
			var dsp = new QueryExecutor(_factory, expressionEvaluator, rl);
			return dsp.CreateCommand(dbDataSource, null);
		}

		private void SetChartDataSource()
		{
			// In design mode only the converted source is attached to the chart and no data is
			// read. Conversion errors leave the source null, which detaches the chart's source.
			if (IsDesignMode)
			{
				object dataSource = null;

				// Exceptions are suppressed here because the data source may be incomplete while the chart is deserialized.
				try
				{
					dataSource = GetCompatibleDatasource(_dataSource);
				}
				catch (Exception) { }


				if (dataSource == null)
				{
					_theChart.DataSource = null;
					return;
				}

				// The chart is rebound only when the converted source differs. When a previous
				// source existed, the series field names set for it are emptied first.
				if (_theChart.DataSource != dataSource)
				{
					if (_theChart.DataSource != null)
						ClearSeriesBindings();
					_theChart.DataSource = dataSource;
				}
			}
			else
			{
				try
				{
					// At run time the data is read and bound now. Success clears the stored
					// exception and failure stores it for Render.
					FillChart(); //to set Xml datasource
					_lastThrownExceptionByInvalidDataSource = null;
				}
				catch (Exception ex)
				{
					_lastThrownExceptionByInvalidDataSource = ex;
				}
			}
		}

		internal static object GetDataSource(object dataSource)
		{
			// Known command types map to persistable wrappers, checked in the order OleDb, Odbc,
			// Sql Server, then XML. Other commands are matched against the configured providers by
			// assembly. Non-commands and unmatched commands are returned as given.
			var cmd = dataSource as IDbCommand;
			if (cmd != null)
			{
				if (cmd is System.Data.OleDb.OleDbCommand)
					return new OleDBDataSource(cmd);
				if (cmd is System.Data.Odbc.OdbcCommand)
					return new OdbcDataSource(cmd);
				if (cmd is System.Data.SqlClient.SqlCommand)
					return new SqlDBDataSource(cmd);
				if (cmd is XmlDataCommand)
					return new XMLDataSource((XmlDataCommand)cmd);
				var config = new ReportingConfiguration(null);
				foreach (DataProviderInfo provider in config.DataProviders)
				{
					if (AssemblyMatcher.IsFromAssemblyOf(cmd, provider))
						return new DbDataSource(cmd, provider, "DbDataSource");
				}
			}
			return dataSource;
		}

		private bool IsChartDataSourceUpdated()
		{
			// Calling the Parameters getter can rebuild _parameters, so the loop below reads the
			// refreshed collection.
			if (Parameters == null || Parameters.Count <= 0)
				return false;

			var section = (SectionReport)m_theReport;

			var reportFieldCollection = section.DataLayer().Fields;

			if (reportFieldCollection == null || reportFieldCollection.Count == 0)
				return false;

			// Copies the value of each report field whose name equals a parameter key into that
			// parameter; a null field value becomes "". The method returns true whenever both
			// parameters and fields exist, even if no key matched.
			for (int i = 0; i < _parameters.Count; i++)
			{
				Parameter parameter = _parameters[i];
				int fieldIndex = reportFieldCollection.IndexOf(parameter.Key);
				if (fieldIndex != -1)
				{
					if (reportFieldCollection[fieldIndex].Value != null)
						parameter.Value = reportFieldCollection[fieldIndex].Value.ToString();
					else
						parameter.Value = "";
				}
			}

			return true;
		}

		private void UpdateChartDataSource()
		{
			string commandText = null;

			// Rewrites the command text of the command obtained from GetDataSource, substituting
			// the current parameter values.
			var ds = GetDataSource(_dataSource);
			if (ds is IDbCommand)
			{
				var command = (IDbCommand)ds;
				if(commandText == null)
					commandText = command.CommandText;
				if(commandText != null)
					commandText = ParamQuery.Build((SectionReport)m_theReport, Parameters, commandText, false);
				if (commandText != null)
					command.CommandText = commandText;
			}

		}

		internal void UpdateParameterValues()
		{
			// This is computed before IsChartDataSourceUpdated changes parameter values. The chart
			// is refilled when either check is true.
			var hasParameters = Parameters.Cast<Parameter>().Any(a => a.QueryCreated);
			var chartUpdated = IsChartDataSourceUpdated();

			if (hasParameters)
			{
				var cParameters = ((SectionReport)m_theReport).Parameters;
				Parameters.SetParameterQueryAsCustom(cParameters);
			}
			if (chartUpdated)
			{
				UpdateChartDataSource();
			}
			if (hasParameters || chartUpdated)
			{
				FillChart();
			}
		}

		private SharpGraphCore CreateChart()
		{
			var chart = new SharpGraphCore();
			// The culture is supplied as a delegate, so the chart reads the current culture each
			// time it needs it rather than once.
			chart.SetCultureProvider(GetCurrentCulture);
			chart.IsDesignMode = false;
			// Event handlers
			chart.SetDirtyFired += this.OnChartSetDirtyFired;
			if (chart.Series != null)
			{
				// Removing the handler before adding it keeps a single subscription.
				chart.Series.SeriesCollectionChangedHandler -= OnSeriesChange;
				// Event dispatchers
				chart.Series.SeriesCollectionChangedHandler += OnSeriesChange;
			}
			return chart;
		}

		internal void OnChartSetDirtyFired(object sender, EventArgs e)
		{
			SetDirtyFired?.Invoke(sender, e);
		}

		/// <summary>
		/// (Obsolete) Refreshes the chart with most recent data if <see cref="AutoRefresh"/> is set to false and hard refresh if 
		/// it is set to true.
		/// Does nothing
		/// </summary>
		[LocalizedDescription("Desc_ChartControl_Restart")]
		[Obsolete("Does nothing")]
		public void Restart()
		{
		}

		/// <summary>
		/// Loads the chart from a file in the XML format. Chart style data only. No data persisted.
		/// </summary>
		/// <param name="filename"></param>
		public void Load(string filename)
		{
			XmlDocument d = new XmlDocument();
			d.Load(filename);
			// Reads chart style from the document element, whatever its name; no data is loaded.
			XmlElement e = d.DocumentElement;
			_theChart.ReadXml(e);
		}

		/// <summary>
		/// Saves the chart in a file in the XML format. Chart style data only. No data persisted.
		/// </summary>
		/// <param name="filename"></param>
		public void Save(string filename)
		{
			XmlDocument xmlDocument = new XmlDocument();
			// The root element is named "SharpGraph". Load accepts any root name.
			XmlElement tag = xmlDocument.CreateElement("SharpGraph");
			xmlDocument.AppendChild(tag);
			_theChart.WriteXml(tag);
			xmlDocument.Save(filename);
		}

		private void FillChart()
		{
			// When no data can be read, for example because loading the table failed, the series
			// are left as they were.
			var ds = GetDataReader(_dataSource);

			if (ds == null)
				return;

			foreach (GrapeCity.ActiveReports.Chart.Series series in _theChart.Series)
			{
				// Only series with an X or Y member name are rebound. Points are cleared first, so
				// repeated fills do not accumulate.
				if (series != null && (!string.IsNullOrEmpty(series.ValueMembersY) || !string.IsNullOrEmpty(series.ValueMemberX)))
				{
					if (series.ValueMembersY == null && series.ValueMemberX == null)
						continue;
					series.Points.Clear();
					series.Points.DataBindXY(ds, series.ValueMemberX, ds, series.ValueMembersY);
				}
			}
		}

		private void ClearSeriesBindings()
		{
			// Empties the X and Y member names of every series, leaving the points as they are.
			foreach (GrapeCity.ActiveReports.Chart.Series series in _theChart.Series)
			{
				if (series != null)
				{
					series.ValueMemberX = string.Empty;
					series.ValueMembersY = string.Empty;
				}
			}
		}

		internal object GetDataReader(object dataSource)
		{
			// A source is first converted, which turns connection factories and EXCEL sources into
			// commands. If that is not a command, it is wrapped through GetDataSource. Any command
			// is executed into a DataTable; anything else is returned for binding as it is.
			var obj = GetCompatibleDatasource(dataSource);
			if (obj is IDbCommand)
			{
				return GetDataTableFromCommand(obj as IDbCommand);
			}
			obj = GetDataSource(dataSource);
			if (obj is IDbCommand)
			{
				return GetDataTableFromCommand(obj as IDbCommand);
			}
			return obj;
		}

		internal static DataTable GetDataTableFromCommand(IDbCommand command)
		{
			// The connection is opened only when it is not already open, and it is closed in
			// finally only when this method opened it. The command must have a connection.
			bool connectionIsOpen = false;
			if (command.Connection.State != ConnectionState.Open)
			{
				command.Connection.Open();
				connectionIsOpen = true;
			}

			DataTable dataTable;

			try
			{
				// CloseConnection closes the connection when the reader is disposed, so a
				// connection that was open before the call is also closed here.
				using (var dr = command.ExecuteReader(CommandBehavior.CloseConnection))
				{
					using (var loadAdapter = new ReportDataAdapter())
					{
						dataTable = new DataTable();
						// The invariant locale keeps table formatting independent of the current
						// culture. If filling fails, null is returned and callers skip binding.
						dataTable.Locale = CultureInfo.InvariantCulture;
						try
						{
							loadAdapter.FillFromDataReader(dataTable, dr);
							return dataTable;
						}
						catch (Exception)
						{
							return null;
						}
					}
				}
			}
			finally
			{
				if (connectionIsOpen)
				{
					if (command.Connection != null)
						command.Connection.Close();
				}
			}
		}

		private void OnSeriesChange(object sender, XYVAlueChangedEventArgs e)
		{
			// Rebinds only the changed series. It does nothing when there is no data, when the
			// value did not change, or when the new value is null.
			var ds = GetDataReader(_dataSource);
			if (ds == null)
				return;
			var series = sender as GrapeCity.ActiveReports.Chart.Series;
			if (series == null)
				return;
			if (e.OldValue == e.NewValue)
				return;
			if (e.NewValue == null)
				return;
			if (e.PropertyName == "ValueMemberX")
			{
				series.Points.Clear();
				series.Points.DataBindXY(ds, series.ValueMemberX, ds, series.ValueMembersY);
			}
			else if (e.PropertyName == "ValueMembersY")
			{
				// An empty Y member list is not rebound, while a change to X always rebinds, even
				// to an empty name.
				if (e.NewValue.Length == 0)
					return;
				series.Points.Clear();
				series.Points.DataBindXY(ds, series.ValueMemberX, ds, series.ValueMembersY);
			}
		}

		private CultureInfo GetCurrentCulture()
		{
			// Resolution order is this control's culture, then the report's current culture, then
			// the thread's current culture.
			if (_cultureInfo != null)
				return _cultureInfo;
			return (m_theReport is SectionReport) ? ((SectionReport)m_theReport).GetCurrentCulture() : CultureInfo.CurrentCulture;
		}

		/// <summary>
		/// Set credentials for the data source in case if it is a database requiring authentication.
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="password"></param>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public void SaveDataSourceCredentials(string userName, string password)
		{
			// Credentials are forwarded to the chart object unchanged.
			_theChart.SaveCredentials(userName, password);
		}

		/// <summary>
		/// Gets the chart object from the report. Is supposed to be used for fetching data only. All modifications in chart
		/// object made in runtime will be lost.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SharpGraphCore CoreChart => _theChart;

		/// <summary>
		/// Converts the chart into black and white.
		/// </summary>
		[LocalizedDescription("Desc_ChartControl_BlackAndWhiteMode")]
		[Category("Appearance"), RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool BlackAndWhiteMode
		{
			get
			{
				return _theChart.DeviceMode == DeviceModes.BlackWhite;
			}
			set
			{
				// Setting false always selects DeviceModes.None, replacing whatever mode the chart
				// had.
				_theChart.DeviceMode = value ? DeviceModes.BlackWhite : DeviceModes.None;
			}
		}

		/// <summary>
		/// Gets or sets the backdrop of the chart.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("Desc_ChartControl_Backdrop")]
		[LocalizedCategory("Category_Chart")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop), "(Default)")]
		[TypeConverter(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop.Converter))]
		[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public GrapeCity.ActiveReports.Chart.Graphics.Backdrop Backdrop
		{
			get
			{
				return _theChart.Backdrop;
			}
			set
			{
				// Values are copied into the chart's existing backdrop, so the chart keeps its own
				// instance.
				_theChart.Backdrop.CopyFrom(value);
			}
		}

		/// <summary>
		/// This string form is what designer serialization writes and reads, since Backdrop itself
		/// is hidden from it. Setting it parses the text into a backdrop item and copies that into
		/// the chart.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string BackdropOptions
		{
			get
			{
				return _theChart.Backdrop.ToXmlString();
			}
			set
			{
				_theChart.Backdrop.CopyFrom(new BackdropItem(value));
			}
		}

		/// <summary>
		/// Gets or sets the border of the chart.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("Desc_ChartControl_ChartBorder")]
		[LocalizedCategory("Category_Chart")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Border), "(Default)")]
		[TypeConverter(typeof(Border.Converter))]
		[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public Border ChartBorder
		{
			get
			{
				return _theChart.Border;
			}
			set
			{
				// Only line color, style and weight plus shadow color and weight are copied into
				// the existing border.
				_theChart.Border.Line.Color = value.Line.Color;
				_theChart.Border.Line.Style = value.Line.Style;
				_theChart.Border.Line.Weight = value.Line.Weight;
				_theChart.Border.ShadowColor = value.ShadowColor;
				_theChart.Border.ShadowWeight = value.ShadowWeight;
			}
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ChartBorderOptions
		{
			get
			{
				return _theChart.Border.ToXmlString();
			}
			set
			{
				// Unlike ChartBorder, this replaces the chart's border object with one parsed from
				// the string.
				_theChart.Border = new Border(value);
			}
		}

		/// <summary>
		/// Gets or sets the layout of the chart areas.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescription("Desc_ChartControl_GridLayout")]
		[LocalizedCategory("Category_Chart")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(GridLayout), "1; 1")]
		[TypeConverter(typeof(GridLayout.Converter))]
		public GridLayout GridLayout
		{
			get
			{
				return _theChart.GridLayout;
			}
			set
			{
				_theChart.GridLayout = value;
			}
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string GridLayoutOptions
		{
			get
			{
				return _theChart.GridLayout.ToXmlString();
			}
			set
			{
				// Replaces the chart's grid layout with one parsed from the string form used by
				// designer serialization.
				_theChart.GridLayout = new GridLayout(value);
			}
		}

		/// <summary>
		/// Gets the legends of the chart.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[LocalizedDescription("Desc_ChartControl_Legends")]
		[LocalizedCategory("Category_Chart")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(LegendsCollection))]
		public LegendsCollection Legends
		{
			get
			{
				return _theChart.Legends;
			}
		}

		/// <summary>
		/// Gets the chart areas of the chart.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[LocalizedDescription("Desc_ChartControl_ChartAreas")]
		[LocalizedCategory("Category_Chart")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(ChartAreasCollection))]
		public ChartAreasCollection ChartAreas
		{
			get
			{
				return _theChart.ChartAreas;
			}
		}

		/// <summary>
		/// Gets the series of the chart.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[LocalizedDescription("Desc_ChartControl_Series")]
		[LocalizedCategory("Category_Chart")]
		[TypeConverter(typeof(SeriesCollection))]
		public SeriesCollection Series
		{
			get
			{
				return _theChart.Series;
			}
		}

		/// <summary>
		/// Gets the titles of the chart.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[LocalizedDescription("Desc_ChartControl_Titles")]
		[LocalizedCategory("Category_Chart")]
		[RefreshProperties(RefreshProperties.All)]
		[TypeConverter(typeof(TitlesCollection))]
		public TitlesCollection Titles
		{
			get
			{
				return _theChart.Titles;
			}
		}

		/// <summary>
		/// Gets or sets whether the chart is refreshed automatically.
		/// </summary>
		[LocalizedDescription("Desc_ChartControl_AutoRefresh")]
		[LocalizedCategory("Category_Chart")]
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.All)]
		public bool AutoRefresh
		{
			get
			{
				return _theChart.AutoRefresh;
			}
			set
			{
				_theChart.AutoRefresh = value;
			}
		}

		/// <summary>
		/// Gets or sets the color palette of the chart.
		/// </summary>
		[LocalizedDescription("Desc_ChartControl_ColorPalette")]
		[LocalizedCategory("Category_Chart")]
		[DefaultValue(typeof(ColorPalette), "Default")]
		[TypeConverter(typeof(ColorPaletteTypeConverter))]
		[RefreshProperties(RefreshProperties.All)]
		public ColorPalette ColorPalette
		{
			get
			{
				return _theChart.ColorPalette;
			}
			set
			{
				_theChart.ColorPalette = value;
			}
		}

		/// <summary>
		/// Gets or sets the user interface options of the chart.
		/// </summary>
		[LocalizedDescription("Desc_ChartControl_UIOptions")]
		[LocalizedCategory("Category_Chart")]
		[DefaultValue(typeof(UIOptions), "None")]
		[TypeConverter(typeof(UIOptions))]
		[RefreshProperties(RefreshProperties.All)]
		public UIOptions UIOptions
		{
			get
			{
				return _theChart.UIOptions;
			}
			set
			{
				_theChart.UIOptions = value;
			}
		}
	}
}
