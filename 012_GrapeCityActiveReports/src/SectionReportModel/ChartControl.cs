/*
 * Wraps a chart engine object as a section report control: it forwards appearance properties to
 * the engine, persists the engine with its data source, image type and culture to XML and to a
 * binary stream, and draws the chart onto a page canvas. Data moves from the DataSource property
 * through GetCompatibleDatasource and GetDataSource, which turn database sources into commands.
 * GetDataTableFromCommand executes those commands into a table, and FillChart and OnSeriesChange
 * bind that table to each series' X and Y members. Between BeginInit and EndInit, setting
 * DataSource only stores it, and EndInit binds it. Outside design mode a binding failure is kept
 * and rethrown when the control renders, not when the source is assigned.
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
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Svg;
using GrapeCity.Documents.Text;
using GrapeCity.ActiveReports.Internal;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gc;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel.ChartInternal;
using GrapeCity.ActiveReports.FontResolver;
using ChartImage = GrapeCity.ActiveReports.Chart.Drawing.Image;
using DocumentImage = GrapeCity.ActiveReports.Document.Drawing.Image;

namespace GrapeCity.ActiveReports.SectionReportModel
{
	/// <summary>
	/// The ChartControl control.
	/// </summary>
	[ToolboxItem(false),
	DefaultProperty("Name"),
	DefaultSize(3.0f, 1.75f),
	Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ReportChartDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner)),
	ToolboxBitmap(typeof(ChartControl), "GrapeCity.ActiveReports.Assets.VSToolbox.GrapeCity_ActiveReports_SectionReportModel_ChartControl.bmp"),
	DescriptionKey("Desc_ChartControl"),
	DisplayNameKey("ChartDisplayName")]
	public sealed class ChartControl : ARControl, IRenderableControl, IDisposable, ISupportInitialize
	{
		/// <summary>
		/// Registers the chart image conversion callback with the drawing layer once for the type,
		/// before any instance exists.
		/// </summary>
		static ChartControl() { Chart.Drawing.ImageConverterFactory.RegisterImageConverter(ChartImageConverter.ConvertImage); }
		public ChartControl()
		{
			// CreateChart also subscribes this control to the engine's dirty and series-change
			// notifications.
			_theChart = CreateChart();
			_parameters = new ParameterCollection(this);
			// Render multiplies this size by the device DPI, so the size is in inches.
			m_size = new SizeF(1.5f, 1.5f);
		}

		#region ChartParams
		/// <summary>
		/// Rebuilt by the Parameters getter whenever the data source's parameter query differs from
		/// _cachedParamQuery.
		/// </summary>
		private ParameterCollection _parameters;
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public ParameterCollection Parameters
		{
			// The collection is replaced and re-parsed only when an IParamQueryProvider source
			// reports a different ParamQuery. For example, a change from query A to query B yields
			// a new collection parsed from B, and B is cached. Any other source compares the cache
			// with itself, so the existing collection is returned.
			get
			{
				IParamQueryProvider dataSource = DataSource as IParamQueryProvider;
				string activeQuery = (dataSource != null ? dataSource.ParamQuery : _cachedParamQuery);

				if (activeQuery != _cachedParamQuery)
				{
					_parameters = new ParameterCollection(this);
					if (dataSource != null)
					{
						_parameters.Parse(activeQuery);
						_cachedParamQuery = activeQuery;
					}
				}
				return _parameters;
			}
		}
		#endregion ChartParams

		#region ChartSpecificImple members
		/// <summary>
		/// The engine that holds all chart state. QuickLoad replaces it and Dispose sets it to
		/// null.
		/// </summary>
		private SharpGraphCore _theChart;
		/// <summary>
		/// Render can still force PNG in place of this value, depending on the platform and
		/// compatibility mode.
		/// </summary>
		private ImageTypes _imageType;

		/// <summary>
		/// Gets or sets the type of the image.
		/// </summary>
		/// <value>The type of the image.</value>
		[DefaultValue(typeof(ImageTypes), "Metafile")]
		[DescriptionKey("Desc_ChartControl_ImageType")]
		public ImageTypes ImageType
		{
			get { return _imageType; }
			set
			{
				if (_imageType == value)
					return;
				_imageType = value;
			}
		}

		/// <summary>
		/// Gets or sets the data field.
		/// </summary>
		[Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string DataField
		{
			// Hidden from the designer and from serialization, but still passed through to the
			// base control.
			get { return base.DataField; }
			set { base.DataField = value; }
		}

		private CultureInfo _cultureInfo;
		/// <summary>
		/// Gets or sets the culture info to use for rendering charts. This settings
		/// is to be used when charts need to be rendered in multiple cultures.
		/// </summary>
		[DefaultValue(null), TypeConverter(typeof(AR.TypeConverters.CultureStringConverter)),
		DescriptionKey("CulturePropertyDescription"), Category("Data"), Localizable(true)]
		public CultureInfo Culture
		{
			get
			{
				return this._cultureInfo;
			}

			set
			{
				// Setting the same instance again is a no-op, so the neutral-culture check only
				// runs for new values.
				if (value == this._cultureInfo) return;

				// Neutral cultures are rejected with an ArgumentException. Null is accepted and
				// makes GetCurrentCulture fall back to the report culture, then the thread
				// culture.
				if (value != null && value.IsNeutralCulture)
				{
					throw new ArgumentException(Resources.ERROR_INVALID_CULTURE);
				}

				this._cultureInfo = value;
			}
		}

		[DescriptionKey("Desc_ChartControl_DataSource")]
		[DefaultValue(null)]
		[LocalizedCategory("Category_Chart")]
		[TypeConverter(typeof(SharpGraphCore.DataSourceConverter))]
		public object DataSource
		{
			get { return _dataSource; }
			set
			{
				// The value is stored even during initialization, so EndInit can bind it later.
				_dataSource = value;

				// Null clears the engine's source at once, whatever the initialization state.
				if (value == null)
				{
					_theChart.DataSource = null;
					return;
				}

				// Inside a BeginInit/EndInit pair, or during QuickLoadDataSource, binding is
				// deferred.
				if (_initialized)
					SetChartDataSource();
			}
		}

		/// <summary>
		/// Appends a DataSources element and converts the stored source through GetDataSource into
		/// a provider wrapper. If the wrapper is not IXmlPersistable, the element stays empty.
		/// Nothing is written when no source is set.
		/// </summary>
		private void WriteXMLDataSource(XmlElement controlNode)
		{
			if (_dataSource == null)
				return;

			XmlDocument doc = controlNode.OwnerDocument;
			XmlElement dataSourceNode = doc.CreateElement("DataSources");
			controlNode.AppendChild(dataSourceNode);

			if (GetDataSource(_dataSource, ((SectionReport)m_theReport)?.DataProviders) is IXmlPersistable ds)
				ds.XmlWrite(doc, dataSourceNode);
		}

		/// <summary>
		/// Writes in this order: the type attribute, the base control, the engine, the data source,
		/// then the image type and culture. ReadXml reads the same pieces back.
		/// </summary>
		protected override bool WriteXml(XmlElement controlNode)
		{
			PlatformInfo.WriteStringAttr(controlNode, "Type", "AR.ChartControl");
			if (!base.WriteXml(controlNode))
				return false;
			_theChart.WriteXml(controlNode);
			WriteXMLDataSource(controlNode);
			PlatformInfo.WriteI4Attr(controlNode, "ImageType", (int)_imageType);
			if (_cultureInfo != null)
			{
				PlatformInfo.WriteStringAttr(controlNode, "culture", _cultureInfo.Name);
			}
			return true;
		}

		protected override bool ReadXml(XmlNode controlNode)
		{
			if (!base.ReadXml(controlNode))
			{
				// Listeners are notified even when the base read fails.
				RaiseOnComponentChanged();
				return false;
			}
			XmlElement rootNode = controlNode as XmlElement;

			_theChart.ReadXml(rootNode);

			XmlNode dataSourceNode = controlNode["DataSources"];
			// Only the first provider under DataSources is deserialized. Assigning DataSource
			// binds it immediately unless initialization is in progress.
			if (dataSourceNode != null && dataSourceNode.ChildNodes.Count != 0)
			{
				DataSource = ProviderSerializer.Deserialize(dataSourceNode.ChildNodes[0], ((SectionReport)m_theReport)?.DataProviders);
			}
			// If the ImageType attribute is absent, tmpVal stays 0 and that enum value is used.
			int tmpVal = 0;
			XmlAttributeReader.ReadInt32(controlNode, "ImageType", ref tmpVal);
			_imageType = (ImageTypes)tmpVal;

			string tmpStr = null;
			// The culture is cleared first, so a node without a culture attribute removes any
			// earlier setting.
			_cultureInfo = null;
			XmlAttributeReader.ReadString(controlNode, "culture", ref tmpStr);
			if (tmpStr != null)
			{
				// GetCultureInfo throws for a name it does not recognize.
				_cultureInfo = CultureInfo.GetCultureInfo(tmpStr);
			}

			RaiseOnComponentChanged();
			return true;
		}

		/// <summary>
		/// The write order must match QuickLoad exactly: base, engine, a length-prefixed data
		/// source block, the image type as an int, then the culture LCID, or -1 for none.
		/// </summary>
		protected override void QuickSave(BinaryWriter binWriter)
		{
			base.QuickSave(binWriter);
			_theChart.QuickSave(binWriter);
			QuickSaveDataSource(binWriter);
			binWriter.Write((int)_imageType);
			binWriter.Write(_cultureInfo != null ? _cultureInfo.LCID : -1);
		}

		protected override void QuickLoad(BinaryReader binReader)
		{
			// Remove the current attached delegate because the _theChart object will be discarded
			_theChart.SetDirtyFired -= OnChartSetDirtyFired;

			// The series handler is detached too, so the discarded engine no longer calls back
			// into this control.
			if (_theChart.Series != null)
				_theChart.Series.SeriesCollectionChangedHandler -= OnSeriesChange;

			// A fresh engine, already wired to this control's handlers, must exist before its
			// state is read from the stream.
			_theChart = CreateChart();

			base.QuickLoad(binReader);
			_theChart.QuickLoad(binReader);
			QuickLoadDataSource(binReader);
			_imageType = (ImageTypes)binReader.ReadInt32();
			int lcid = binReader.ReadInt32();
			// -1 is the marker QuickSave writes for "no culture".
			_cultureInfo = lcid == -1 ? null : CultureInfo.GetCultureInfo(lcid);
		}

		/// <summary>
		/// Builds an XML document whose root is DataSources. WriteXMLDataSource adds a second
		/// DataSources element inside it, so the provider sits two levels down, which is where
		/// QuickLoadDataSource looks for it.
		/// </summary>
		private void QuickSaveDataSource(BinaryWriter binWriter)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement dataSourceNode = doc.CreateElement("DataSources");
			doc.AppendChild(dataSourceNode);

			WriteXMLDataSource(dataSourceNode);

			MemoryStream myStream = new MemoryStream();
			doc.Save(myStream);
			// GetBuffer can return more bytes than were written. Only Length bytes follow the
			// length prefix; for example, 300 bytes of XML in a 512-byte buffer writes 300, then
			// those 300 bytes.
			byte[] byteArray = myStream.GetBuffer();
			int length = (int)myStream.Length;

			binWriter.Write(length);
			binWriter.Write(byteArray, 0, length);
		}

		private void QuickLoadDataSource(BinaryReader binReader)
		{
			// Clearing _initialized stops the DataSource setter from binding while the stream is
			// being loaded. The previous flag is restored at the end.
			bool initVal = _initialized;
			_initialized = false;
			XmlDocument doc = new XmlDocument();
			int length = binReader.ReadInt32();
			MemoryStream myStream = new MemoryStream(binReader.ReadBytes(length));

			// DTD processing is prohibited and no resolver is set, so loading fetches no external
			// definitions.
			XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
			using (XmlReader reader = XmlReader.Create(myStream, readerSettings))
			{
				doc.Load(reader);
			}
			XmlElement rootNode = doc.FirstChild as XmlElement;
			// Expects root, then the inner DataSources, then the provider. When no source was
			// saved, the inner element is missing and DataSource is left unchanged.
			if (rootNode != null && rootNode.FirstChild != null && rootNode.FirstChild.ChildNodes.Count > 0)
			{
				DataSource = ProviderSerializer.Deserialize(rootNode.FirstChild.ChildNodes[0], ((SectionReport)m_theReport)?.DataProviders);
			}
			_initialized = initVal;
		}

		private bool IsDesignMode
		{
			// True only when the control is sited in a container that reports design mode.
			get { return ((IComponent)this).Site != null && ((IComponent)this).Site.DesignMode; }
		}

		#endregion ChartSpecificImple members

		#region ARControl members

		protected override ControlType ControlType
		{
			get { return ControlType.TYPE_CHART; }
		}

		void IRenderableControl.Render(DrawCanvas page, PointF pageOffset, float startPos, float endPos)
		{
			// A failure stored by SetChartDataSource during runtime binding surfaces here.
			if (_lastThrownExceptionByInvalidDataSource != null)
				throw _lastThrownExceptionByInvalidDataSource;

			_theChart.IsDesignMode = false;
			// Converts inches to device pixels. With a DpiX of 96, a width of 1.5 gives 144
			// pixels.
			float width = m_size.Width * DeviceInfo.DpiX;
			float height = m_size.Height * DeviceInfo.DpiY;
			RectangleF scaledSz = RectangleF.Empty;
			scaledSz.Width = width;
			scaledSz.Height = height;
			Rectangle rect = Rectangle.Round(scaledSz);

			ImageTypes imageType = _imageType;
			// The Metafile setting is honored only under full trust on Windows outside
			// cross-platform mode; every other case uses PNG.
			if (!PlatformInfo.IsFullTrust || !PlatformInfo.IsWindows || CompatibilityMode == CompatibilityModes.CrossPlatform)
			{
				imageType = ImageTypes.PNG;
			}
			// The SVG path is used in cross-platform mode or when no GDI renderer has been
			// registered.
			if (CompatibilityMode == CompatibilityModes.CrossPlatform || //crosplatform
				SectionReport.GdiChartRenderer == null) //if gdi renderer is not set
			{
				RenderCrossPlatform(page, rect, pageOffset);
				return;
			}
			try
			{
				DocumentImage img = null;
				switch (imageType)
				{
					case ImageTypes.Metafile:
						// If metafile rendering throws, the chart is rendered again as a PNG of
						// the same pixel size.
						try
						{
							img = SectionReport.GdiChartRenderer.RenderToMetafile(_theChart, rect, ((SectionReport)this.m_theReport).FontResolver);
						}
						catch
						{
							img = SectionReport.GdiChartRenderer.RenderToPng(_theChart, width, height, rect, rect, ((SectionReport)this.m_theReport).FontResolver);
						}
						// The image is placed in control units (inches) at the control location,
						// shifted by the page offset, not in the pixel size used to render it.
						page.DrawImage(img, new RectangleF(pageOffset + new SizeF(m_location), m_size), "", "", "");
						break;
					case ImageTypes.PNG:
						img = SectionReport.GdiChartRenderer.RenderToPng(_theChart, width, height, rect, rect, ((SectionReport)this.m_theReport).FontResolver);
						page.DrawImage(img, new RectangleF(pageOffset + new SizeF(m_location), m_size), "", "", "");
						break;
					// Any other image type draws nothing.
					default:
						break;
				}
			}
			catch
			{
				// Any failure in the GDI path falls back to SVG output.
				RenderCrossPlatform(page, rect, pageOffset);
			}
		}

		/// <summary>
		/// Draws the engine into an SVG graphics surface sized in pixels, serializes it to a string
		/// and places it on the page at the control's location and size. The font source is the
		/// report's resolver when one exists, otherwise the global fonts.
		/// </summary>
		public void RenderCrossPlatform(DrawCanvas page, Rectangle boundsRect, PointF pageOffset)
		{
			IFontResolver fontResolver = (m_theReport as SectionReport)?.FontResolver;

			CustomDocumentFontsFactory cf = fontResolver != null
				? new CustomDocumentFontsFactory(fontResolver)
				: new CustomDocumentFontsFactory(() => GlobalFonts.Fonts);

			Dictionary<ChartImage, GcBitmap> imagesDictionary = new Dictionary<ChartImage, GcBitmap>();

			using (var g = new GcSvgGraphics((float)boundsRect.Width, (float)boundsRect.Height))
			{
				g.ApplyLicenseKey("<license-key>");
				// The surface's font collection is replaced only when the factory supplies at
				// least one font.
				FontCollection collection = cf != null ? ((IDocumentGlobalFontsProvider)cf).GetFonts() : null;
				if (collection != null && collection.Count > 0)
				{
					g.FontCollection = collection;
				}
				// Text is drawn as paths, so the SVG output does not depend on fonts being
				// available where it is shown.
				g.DrawTextAsPath = true;
				g.ShapeRendering = SvgShapeRendering.GeometricPrecisionOptimized;
				g.ImageRendering = SvgImageRendering.Auto;
				// The canvas adapter stores every bitmap it creates in imagesDictionary so they
				// can be released after drawing.
				_theChart.DrawContent(new DorveLorCanvas(g, cf, imagesDictionary), boundsRect);

				StringBuilder sb = new StringBuilder();
				g.ToSvgDocument().Save(new StringWriter(sb), null);

				page.DrawSvg(pageOffset.X + m_location.X, pageOffset.Y + m_location.Y, m_size.Width, m_size.Height, sb.ToString());
			}

			// Bitmaps are disposed only after the SVG string has been produced and handed to the
			// page.
			foreach (var item in imagesDictionary)
			{
				item.Value.Dispose();
			}
			imagesDictionary.Clear();
		}

		/// <summary>
		/// A chart is never split across a page break.
		/// </summary>
		bool IRenderableControl.CanCut(float pos)
		{
			return false;
		}

		bool IRenderableControl.CalcCut(ref float pos)
		{
			// Cut position 0 with true: the whole control moves as one piece.
			pos = 0;
			return true;
		}

		bool IRenderableControl.SupportsFlexSize()
		{
			return true;
		}
		#endregion ARControl members

		#region DisposableObject
		public void Dispose()
		{
			Dispose(true);
		}

		void ISupportInitialize.BeginInit()
		{
			// Defers data binding: the DataSource setter will only store values until EndInit.
			this._initialized = false;
		}

		void ISupportInitialize.EndInit()
		{
			// Binds only on the transition to initialized, so an EndInit without a matching
			// BeginInit does nothing.
			if (this._initialized == false)
			{
				this._initialized = true;
				try
				{
					SetChartDataSource();
				}
				catch
				{
					// Binding errors are swallowed in the designer and rethrown at run time.
					if (!IsDesignMode)
						throw;
				}
			}
		}

		/// <summary>
		/// The _disposed flag makes repeated calls skip the engine, parameter and base disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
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

		#endregion DisposableObject

		#region Chart Specific Methods
		private string _cachedParamQuery;
		private bool _disposed;
		private object _dataSource;

		/// <summary>
		/// Parameters are marked with "&lt;%". For example, "SELECT * FROM T WHERE Id=&lt;%Id%&gt;"
		/// returns true; null or empty text returns false.
		/// </summary>
		internal static bool CheckIfQueryHasParams(string sql)
		{
			return !string.IsNullOrEmpty(sql) && sql.Contains("<%");
		}

		/// <summary>
		/// Returns null for null input. An EXCEL DbDataSource becomes a command built by
		/// CreateCommand. Any IDbDataSource becomes a new, unopened connection with a command whose
		/// text has parameters substituted. Any other source is returned unchanged.
		/// </summary>
		internal object GetCompatibleDatasource(object source)
		{
			if (source == null)
				return null;
			IComponent component = this;
			// In the designer, the owning report is taken from the designer host's root component
			// before credentials and parameters are looked up.
			if (component.Site != null)
				m_theReport = ((IDesignerHost)component.Site.Container).RootComponent as SectionReport;

			DbDataSource ds = source as DbDataSource;
			if (ds != null && ds.ProviderName == "EXCEL")
				return CreateCommand(ds);

			if (source is IDbDataSource)
			{
				var defSource = (IDbDataSource)source;
				var dbConnection = defSource.CreateConnection();

				SectionReport report = m_theReport as SectionReport;
				var connectionProperties = source as IDbConnectionProperties;
				if (connectionProperties != null && report != null)
				{
					string username;
					string password;
					// Credentials stored on the report replace those in the connection string. A
					// provider that throws NotImplementedException keeps its original connection
					// string.
					if (report.TryGetCredentials(source, Name, out username, out password))
					{
						try
						{
							dbConnection.ConnectionString = connectionProperties.SetCredentials(username, password);
						}
						catch (NotImplementedException)
						{
							//ignore
						}
					}
				}

				var query = defSource.CommandText;
				// Check if query contains params. If so build param query.
				if (CheckIfQueryHasParams(query))
					query = ParamQuery.Build((SectionReport)m_theReport, Parameters, query, false);

				// The connection is not opened here; GetDataTableFromCommand opens it when it runs
				// the command.
				var dbCommand = dbConnection.CreateCommand();
				dbCommand.Connection = dbConnection;
				dbCommand.CommandText = query;
				return dbCommand;
			}

			return source;
		}

		private IDbCommand CreateCommand(DbDataSource dbDataSource)
		{
			IExpressionEvaluatorService expressionEvaluatorService = (IExpressionEvaluatorService)new ServiceContainer().GetService(typeof(IExpressionEvaluatorService));
			// The resource locator and data providers come from the report when present, otherwise
			// from the default locator and the configured providers.
			ResourceLocator locator = ((SectionReport)m_theReport).ResourceLocator ?? new DefaultResourceLocator();
			var dataFactory = new DataSourceExecutor(new ReportsCore.Data.CustomDataProvidersFactory(
				((SectionReport)m_theReport)?.DataProviders ?? SectionReport.ConfigurationManager.DataProviders, null), expressionEvaluatorService, locator);

			return dataFactory.CreateCommand(dbDataSource, null);
		}

		private Exception _lastThrownExceptionByInvalidDataSource;

		/// <summary>
		/// In design mode, only the engine's DataSource is pointed at a compatible source; any
		/// error there clears it. At run time, points are filled at once, and any exception is
		/// stored for Render to rethrow, while a success clears the stored one.
		/// </summary>
		void SetChartDataSource()
		{
			if (IsDesignMode)
			{
				object res = null;
				try
				{
					res = GetCompatibleDatasource(_dataSource);
				}
				catch (Exception)
				{
				}
				if (res == null)
				{
					_theChart.DataSource = null;
					return;
				}
				// Only a different object is assigned, so setting the same source again leaves the
				// engine untouched.
				if (_theChart.DataSource != res)
				{
					_theChart.DataSource = res;
				}
			}
			else
			{
				try
				{
					FillChart();
					_lastThrownExceptionByInvalidDataSource = null;
				}
				catch (Exception ex)
				{
					_lastThrownExceptionByInvalidDataSource = ex;
				}
			}
		}

		/// <summary>
		/// Wraps a command in a persistable provider object, testing OLE DB, ODBC, SQL and XML
		/// commands in that order. It then tries the configured providers by the command's
		/// assembly, or the given list when one is passed. Non-commands and unmatched commands are
		/// returned unchanged.
		/// </summary>
		internal static object GetDataSource(object source, IList<DataProviderInfo> dataProviders = null)
		{
			var command = source as IDbCommand;
			if (command != null)
			{
				if (command.IsOledbCommand())
				{
					return new OleDBDataSource(command);
				}

				if (command.IsOdbcCommand())
				{
					return new OdbcDataSource(command);
				}

				if (command.IsSqlCommand())
				{
					return new SqlDBDataSource(command);
				}

				if (command is XmlDataCommand)
				{
					return new GrapeCity.ActiveReports.Data.XMLDataSource((XmlDataCommand)command);
				}

				foreach (var dataProviderInfo in dataProviders ?? SectionReport.ConfigurationManager.DataProviders)
				{
					if (AssemblyMatcher.IsFromAssemblyOf(command, dataProviderInfo))
						return new DbDataSource(command, dataProviderInfo, "DbDataSource");
				}
			}

			return source;
		}

		/// <summary>
		/// Takes parameter value from report datalayer. Returns false if no parameters
		/// found in datalayer
		/// </summary>
		/// <returns></returns>
		private bool IsChartDataSourceUpdated()
		{
			if (Parameters == null || Parameters.Count <= 0)
				return false;

			FieldCollection infos = ((SectionReport)m_theReport).DataLayer().Fields;
			if (infos == null || infos.Count == 0)
				return false;

			for (int i = 0; i < _parameters.Count; i++)
			{
				Parameter parameter = _parameters[i];
				int index = infos.IndexOf(parameter.Key);
				if (index != -1)
				{
					if (infos[index].Value != null)
						parameter.Value = infos[index].Value.ToString();
					else
						parameter.Value = "";
				}
			}
			return true;

		}

		/// <summary>
		/// Build command text from query and parameters decalred
		/// in query
		/// </summary>
		private void UpdateChartDataSource()
		{
			string sql = null;
			object temp = GetDataSource(_dataSource);

			if (temp is IDbCommand)
			{
				IDbCommand command = (IDbCommand)temp;

				if (sql == null)
					sql = command.CommandText;
				if (sql != null)
					sql = ParamQuery.Build((SectionReport)m_theReport, Parameters, sql, false);
				if (sql != null)
					command.CommandText = sql;
			}
		}

		internal void UpdateParameterValues()
		{
			// Both flags are computed before either branch runs, so field values are always copied
			// into the parameters.
			bool paramQueryCreated = Parameters.Cast<Parameter>().Any(parameter => parameter.QueryCreated);
			bool chartDataSourceUpdated = IsChartDataSourceUpdated();

			if (paramQueryCreated)
			{
				var parameterCollection = ((SectionReport)m_theReport).Parameters;
				Parameters.SetParameterQueryAsCustom(parameterCollection);
			}

			if (chartDataSourceUpdated)
				UpdateChartDataSource();

			// The chart is refilled from the data source if either step changed something.
			if (paramQueryCreated || chartDataSourceUpdated)
				FillChart();

		}

		private SharpGraphCore CreateChart()
		{
			SharpGraphCore chart = new SharpGraphCore();
			// The engine calls GetCurrentCulture each time it needs a culture, so later changes to
			// Culture or to the report culture take effect.
			chart.SetCultureProvider(this.GetCurrentCulture);
			chart.IsDesignMode = false;

			chart.SetDirtyFired += OnChartSetDirtyFired;
			if (chart.Series != null)
			{
				// Removing before adding keeps the handler from being attached twice.
				chart.Series.SeriesCollectionChangedHandler -= OnSeriesChange;
				chart.Series.SeriesCollectionChangedHandler += OnSeriesChange;
			}

			return chart;
		}

		/// <summary>
		/// Relays the engine's dirty notification to whatever delegate is stored in SetDirtyFired.
		/// </summary>
		internal void OnChartSetDirtyFired(object sender, EventArgs e)
		{
			if (SetDirtyFired != null)
				SetDirtyFired(sender, e);
		}

		/// <summary>
		/// A public delegate field rather than an event: any code can replace or clear it.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public EventHandler SetDirtyFired;

		[Obsolete("Does nothing")]
		public void Restart() { }

		/// <summary>
		/// Reads only the engine layout from a standalone file. The data source, image type and
		/// culture are not affected.
		/// </summary>
		public void Load(string filename)
		{
			XmlDocument doc = new XmlDocument();
			XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

			using (XmlReader reader = XmlReader.Create(filename, readerSettings))
			{
				doc.Load(reader);
			}

			XmlElement rootNode = doc.DocumentElement;
			_theChart.ReadXml(rootNode);
		}

		public void Save(string filename)
		{
			XmlDocument doc = new XmlDocument();
			// The file root is a SharpGraph element, and Load passes the document element straight
			// to the engine.
			XmlElement rootNode = doc.CreateElement("SharpGraph");
			doc.AppendChild(rootNode);

			_theChart.WriteXml(rootNode);

			doc.Save(filename);
		}

		void FillChart()
		{
			// Runs any query once, then binds every series that names an X or Y member. Old points
			// are cleared first, so points are replaced, not appended.
			object source = GetDataReader(this._dataSource);

			if (source == null)
				return;

			foreach (Series series in _theChart.Series)
			{
				if (series == null)
					continue;

				if (string.IsNullOrEmpty(series.ValueMembersY) && string.IsNullOrEmpty(series.ValueMemberX))
					continue;

				if (series.ValueMembersY != null || series.ValueMemberX != null)
				{
					series.Points.Clear();
					series.Points.DataBindXY(source, series.ValueMemberX, source, series.ValueMembersY);
				}
			}
		}

		/// <summary>
		/// Tries the runtime conversion first, which handles EXCEL and IDbDataSource sources, then
		/// the provider-wrapper path. Any resulting command is executed into a table. Other
		/// sources, such as an existing table, are returned as they are.
		/// </summary>
		internal object GetDataReader(object ds)
		{
			// Is this a runtime datasource?
			object source = GetCompatibleDatasource(ds);
			if (source is IDbCommand)
			{
				return GetDataTableFromCommand(source as IDbCommand);
			}

			source = GetDataSource(ds);

			if (source is IDbCommand)
			{
				return GetDataTableFromCommand(source as IDbCommand);
			}

			return source;
		}

		/// <summary>
		/// Opens the connection only if it is not already open, and closes it afterward only in
		/// that case. The reader is created with CloseConnection, so disposing it also closes the
		/// connection. The table uses the invariant culture. A failure while filling returns null.
		/// </summary>
		internal static DataTable GetDataTableFromCommand(IDbCommand command)
		{
			bool connectionOpened = false;
			if (command.Connection.State != ConnectionState.Open)
			{
				command.Connection.Open();
				connectionOpened = true;
			}

			try
			{
				using (var dataReader = command.ExecuteReader(CommandBehavior.CloseConnection))
				using (var loader = new ReportDataAdapter())
				{
					var table = new DataTable { Locale = CultureInfo.InvariantCulture };
					try
					{
						loader.FillFromDataReader(table, dataReader);
						return table;
					}
					catch (Exception)
					{
					}
				}
			}
			finally
			{
				if (connectionOpened)
					command.Connection?.Close();
			}

			return null;
		}

		/// <summary>
		/// Rebinds one series when its ValueMemberX or ValueMembersY changes to a new non-null
		/// value; an empty Y value is ignored. The data source is read before these checks, so any
		/// query runs even when the change is then ignored.
		/// </summary>
		private void OnSeriesChange(object sender, XYVAlueChangedEventArgs e)
		{
			object source = GetDataReader(this._dataSource);

			if (source == null)
				return;

			Series series = sender as Series;
			if (series == null)
				return;

			if (e.OldValue == e.NewValue)
				return;

			if (e.NewValue == null)
				return;

			if (e.PropertyName == "ValueMemberX")
			{
				series.Points.Clear();
				series.Points.DataBindXY(source, series.ValueMemberX, source, series.ValueMembersY);
			}
			else if (e.PropertyName == "ValueMembersY")
			{
				if (e.NewValue.Length == 0)
					return;

				series.Points.Clear();
				series.Points.DataBindXY(source, series.ValueMemberX, source, series.ValueMembersY);
			}
		}

		/// <summary>
		/// Precedence: the control's own culture, then the report's current culture, then the
		/// thread's culture.
		/// </summary>
		private CultureInfo GetCurrentCulture()
		{
			if (this._cultureInfo != null)
			{
				return this._cultureInfo;
			}

			if (this.m_theReport is SectionReport sectionReport)
			{
				return sectionReport.GetCurrentCulture();
			}

			return CultureInfo.CurrentCulture;
		}

		#endregion Chart Specific Methods

		#region Chart Properties
		/// <summary>
		/// Sets the username and password that will be used to access the data source.
		/// </summary>
		/// <param name="userName">the username</param>
		/// <param name="password">the password</param>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public void SaveDataSourceCredentials(string userName, string password)
		{
			// The credentials are stored on the engine, not on the report.
			_theChart.SaveCredentials(userName, password);
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SharpGraphCore CoreChart
		{
			// QuickLoad replaces the engine, so a reference taken earlier keeps pointing at the
			// discarded instance.
			get { return _theChart; }
		}

		[
			DescriptionKey("Desc_ChartControl_BlackAndWhiteMode"),
			Category("Appearance"),
			RefreshProperties(RefreshProperties.All),
			DefaultValue(false)
		]
		public bool BlackAndWhiteMode
		{
			// Maps to the engine's monochrome device mode; false selects color.
			get { return _theChart.DeviceMode == DeviceModes.Monochrome; }
			set { _theChart.DeviceMode = value ? DeviceModes.Monochrome : DeviceModes.Color; }
		}

		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			DescriptionKey("Desc_ChartControl_Backdrop"),
			LocalizedCategory("Category_Chart"),
			RefreshProperties(RefreshProperties.All),
			DefaultValue(typeof(Backdrop), "(Default)"),
			TypeConverter(typeof(Backdrop.Converter))
		]
		[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win", typeof(System.Drawing.Design.UITypeEditor))]
		public Backdrop Backdrop
		{
			get { return _theChart.Backdrop; }
			// Copies the values into the engine's existing backdrop instead of replacing it.
			// BackdropOptions carries the same data as an XML string for designer serialization.
			set { ((Backdrop)_theChart.Backdrop).CopyFrom(value); }
		}
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string BackdropOptions
		{
			get { return _theChart.Backdrop.ToXmlString(); }
			set { ((Backdrop)_theChart.Backdrop).CopyFrom(new BackdropItem(value)); }
		}


		/// <summary>
		/// The ChartBorder property.
		/// </summary>
		[
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			DescriptionKey("Desc_ChartControl_ChartBorder"),
			LocalizedCategory("Category_Chart"),
			RefreshProperties(RefreshProperties.All),
			DefaultValue(typeof(Border), "(Default)"),
			TypeConverter(typeof(Border.Converter))
		]
		[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win", typeof(System.Drawing.Design.UITypeEditor))]
		public Border ChartBorder
		{
			get { return _theChart.Border; }
			set
			{
				// The values are copied field by field into the existing border, whereas
				// ChartBorderOptions replaces the border object.
				_theChart.Border.Line.Color = value.Line.Color;
				_theChart.Border.Line.Style = value.Line.Style;
				_theChart.Border.Line.Weight = value.Line.Weight;
				_theChart.Border.ShadowColor = value.ShadowColor;
				_theChart.Border.ShadowWeight = value.ShadowWeight;
			}
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string ChartBorderOptions
		{
			get { return _theChart.Border.ToXmlString(); }
			set { _theChart.Border = new Border(value); }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		DescriptionKey("Desc_ChartControl_GridLayout"),
		LocalizedCategory("Category_Chart"),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(typeof(GridLayout), "1; 1"),
		TypeConverter(typeof(GridLayout.Converter))]
		public GridLayout GridLayout
		{
			get { return _theChart.GridLayout; }
			// The layout object is replaced here, and the string form below rebuilds it from XML.
			set { _theChart.GridLayout = value; }
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string GridLayoutOptions
		{
			get { return _theChart.GridLayout.ToXmlString(); }
			set { _theChart.GridLayout = new GridLayout(value); }
		}

		[DescriptionKey("Desc_ChartControl_Legends"),
		LocalizedCategory("Category_Chart"),
		RefreshProperties(RefreshProperties.All),
		TypeConverter(typeof(LegendsCollection)),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public LegendsCollection Legends
		{
			// The collection objects belong to the engine and are serialized by content, so they
			// have no setters.
			get { return _theChart.Legends; }
		}

		[DescriptionKey("Desc_ChartControl_ChartAreas"),
		LocalizedCategory("Category_Chart"),
		RefreshProperties(RefreshProperties.All),
		TypeConverter(typeof(ChartAreasCollection)),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ChartAreasCollection ChartAreas
		{
			get { return _theChart.ChartAreas; }
		}

		[DescriptionKey("Desc_ChartControl_Series"),
		LocalizedCategory("Category_Chart"),
		TypeConverter(typeof(SeriesCollection)),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SeriesCollection Series
		{
			get { return _theChart.Series; }
		}

		[DescriptionKey("Desc_ChartControl_Titles"),
		LocalizedCategory("Category_Chart"),
		RefreshProperties(RefreshProperties.All),
		TypeConverter(typeof(TitlesCollection)),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TitlesCollection Titles
		{
			get { return _theChart.Titles; }
		}

		[DescriptionKey("Desc_ChartControl_AutoRefresh"),
		LocalizedCategory("Category_Chart"),
		DefaultValue(false),
		RefreshProperties(RefreshProperties.All)]
		public bool AutoRefresh
		{
			get { return _theChart.AutoRefresh; }
			set { _theChart.AutoRefresh = value; }
		}

		[DescriptionKey("Desc_ChartControl_ColorPalette"),
		LocalizedCategory("Category_Chart"),
		DefaultValue(typeof(ColorPalette), "Default"),
		TypeConverter(typeof(ColorPaletteTypeConverter)), RefreshProperties(RefreshProperties.All)]
		public ColorPalette ColorPalette
		{
			get { return _theChart.ColorPalette; }
			set { _theChart.ColorPalette = value; }
		}

		/// <summary>
		/// Get or set the UI Options to use in the Chart Editor.
		/// </summary>
		[DescriptionKey("Desc_ChartControl_UIOptions"),
		LocalizedCategory("Category_Chart"),
		DefaultValue(typeof(UIOptions), "None"),
		TypeConverter(typeof(UIOptions)),
		RefreshProperties(RefreshProperties.All)]
		public UIOptions UIOptions
		{
			get { return _theChart.UIOptions; }
			set { _theChart.UIOptions = value; }
		}

		#endregion Chart Properties

		/// <summary>
		/// Starts true so DataSource binds at once when no BeginInit has been called.
		/// </summary>
		private bool _initialized = true;
	}
}
