/*
 * Keeps a chart's settings (titles, series, chart areas, legends, backdrop, border, palette, data
 * source) in a property holder and turns them into the ChartPainter's core model when the chart is
 * drawn. Drawing redoes that transfer only when the holder is marked dirty. The transfer places
 * chart-level titles and legends, then the grid of chart areas with their own docked items, then
 * floating legends, and finally builds series layers and legend entries. A generation counter is
 * passed to every GetCoreObject call and is raised by RefreshData and by palette or UI-option
 * changes. Settings persist as XML, either into an element or as a length-prefixed binary blob.
 */
using System;
using AntiAliasMode = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Chart.Globalization;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart.Exchange;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// ISupportInitialize brackets bulk loading: between BeginInit and EndInit, DataSource
	/// assignments are stored without validation, and EndInit marks the model dirty so the next
	/// draw transfers everything.
	/// </summary>
	public sealed class SharpGraphCore : ISharpGraph, ISupportInitialize, IDisposable
	{
		public interface IChartDesigner : IDesigner, IDisposable
		{
			void RaiseChanging();
			void RaiseChanged();
		}

		/// <summary>
		/// The one painter that receives the transferred model; DrawContentInternal gives it a new
		/// canvas on every draw call.
		/// </summary>
		private readonly ChartPainter coreEngine = new ChartPainter();
		/// <summary>
		/// Backs every public chart property; ResetContent replaces it with a new holder, so
		/// collections fetched before a reset no longer belong to the chart.
		/// </summary>
		private SharpGraphPropertyHolder props;

		//user variables
		private int generation = 1;
		/// <summary>
		/// Assigning either drawer marks the model dirty; only the chart-level drawer is read by
		/// transferToCore, where it is wrapped in a CustomBorderDrawerAdapter.
		/// </summary>
		private ICustomBorderDrawer chartCustomBorderDrawer;
		private ICustomBorderDrawer areaCustomBorderDrawer;

		/// <summary>
		/// The value last assigned through DataSource or DataSourceDirect; the getters may return a
		/// rebuilt command instead of it.
		/// </summary>
		private object dataSource;
		/// <summary>
		/// A mutable struct held in a field, so Clear changes the stored credentials in place; the
		/// default value has null strings and counts as empty.
		/// </summary>
		private Credentials _cachedCredentials;
		private Func<CultureInfo> _cultureProvider;
		private readonly IDictionary<object, string> _registeredComponents;

		/// <summary>
		/// Falls back to CultureInfo.CurrentCulture when no provider has been set, and calls the
		/// provider again on every request.
		/// </summary>
		public CultureInfo GetCultureInfo()
		{
			return _cultureProvider != null ? _cultureProvider() : CultureInfo.CurrentCulture;
		}

		[Browsable(false)]
		public void SetCultureProvider(Func<CultureInfo> provider)
		{
			_cultureProvider = provider;
		}

		/// <summary>
		/// ResetContent builds the property holder and its default collections; the component
		/// dictionary is made separately because ResetContent does not touch it.
		/// </summary>
		public SharpGraphCore()
		{
			ResetContent();
			_registeredComponents = new Dictionary<object, string>();
		}

		/// <summary>
		/// Same getter as DataSource, but the setter skips validation, RefreshData and the tooltip
		/// and label checks, and only clears cached credentials.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public object DataSourceDirect
		{
			get
			{
				return SQLDataSourceWithCachedCredentials ?? dataSource;
			}
			set
			{
				// Reference comparison of two objects, so assigning the same instance again
				// changes nothing and keeps the credentials.
				if (dataSource != value)
				{
					dataSource = value;
					_cachedCredentials.Clear();
				}
			}
		}

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), GraphXmlNonSerializable]
		public IDictionary<object, string> RegisteredComponents
		{
			get
			{
				return _registeredComponents;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// The flag only decides whether the component map and credentials are cleared; no other
		/// resources are released here.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (disposing)
			{
				_registeredComponents.Clear();
				_cachedCredentials.Clear();
			}
		}

		#endregion

		/// <summary>
		/// Values go through the public setters on the new holder, so UIOptions and ColorPalette
		/// raise the generation if they differ from the holder's defaults.
		/// </summary>
		public void ResetContent()
		{
			props = new SharpGraphPropertyHolder(this);
			props.Titles = new TitlesCollection();
			Backdrop = new BackdropItem();
			Border = new Border();
			props.Series = new SeriesCollection();
			props.ChartAreas = new ChartAreasCollection();
			props.Legends = new LegendsCollection();
			AutoRefresh = true;
			GridLayout = new GridLayout();
			UIOptions = UIOptions.None;
			DeviceMode = DeviceModes.None;
			ColorPalette = ColorPalette.Default;
		}


		/// <summary>
		/// Raising the generation makes later GetCoreObject(generation) calls see a new value, each
		/// series' bind-data generation is raised, and the dirty flag makes the next draw re-run
		/// the transfer.
		/// </summary>
		public void RefreshData()
		{
			generation++;
			foreach (Series ds in Series)
			{
				ds.IncreaseBindDataGeneration(false);
			}
			((IGraphItem)props).IsDirty = true;
		}

		#region Donw World

		public void DrawContent(Canvas canvas, System.Drawing.Rectangle rectangle)
		{
			var g2I = new Renderer3d(canvas);
			// In black-and-white device mode a BackdropLineTranslator is attached; otherwise the
			// translator is cleared.
			g2I.Translator = (DeviceMode & DeviceModes.BlackWhite) != 0
				? new BackdropLineTranslator()
				: null;
			DrawContentInternal(g2I, rectangle, DrawParts.Chart);
		}

		/// <summary>
		/// The input region is a Bar sized width by height by 100 and the output region starts at
		/// the origin, so drawing uses the rectangle's size, not its position. Any exception from
		/// the transfer or the draw is caught and painted as an error by DrawError, never passed to
		/// the caller.
		/// </summary>
		void DrawContentInternal(ProjectionRenderer g, System.Drawing.Rectangle rectangle, DrawParts drawnItems)
		{
			g.InputRegion = new Bar(rectangle.Width, rectangle.Height, 100);
			g.OutputRegion = new System.Drawing.Rectangle(0, 0, rectangle.Width, rectangle.Height);

			coreEngine.Canvas = g;

			try
			{
				//do updates
				if (((IGraphItem)props).IsDirty)
				{
					// A DbException is swallowed in design mode so the chart still draws whatever
					// was transferred; elsewhere it is rethrown as a plain Exception, which the
					// outer catch draws as an error. The dirty flag is cleared in both cases.
					try
					{
						transferToCore(coreEngine);
					}
					catch (DbException ex)
					{
						// At the moment we don't have a better place where we can
						// catch the exception and show it. So the exception appears
						// on image only.
						if (!IsDesignMode)
							throw new Exception(ex.Message, ex.InnerException);
					}
					((IGraphItem)props).IsDirty = false;
				}

				coreEngine.Draw(rectangle, drawnItems);
			}
			catch (Exception ex)
			{
				coreEngine.DrawError(ex, rectangle);
			}
		}
		#endregion

		#region Chart InterACTIVEVE Interfaces

		/// <summary>
		/// The image map is only attached to the renderer when the Chart part is requested; for
		/// other parts the returned map stays empty.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ImageMap SgDrawContent(Canvas canvas,
			System.Drawing.Rectangle rectangle, DrawParts drawItems)
		{
			var g2I = new Renderer3d(canvas);

			var imageMap = new ImageMap();
			if ((drawItems & DrawParts.Chart) != 0)
				g2I.ImageMap = imageMap;

			g2I.Translator = (DeviceMode & DeviceModes.BlackWhite) != 0
				? new BackdropLineTranslator()
				: null;

			DrawContentInternal(g2I, rectangle, drawItems);

			return imageMap;
		}

		#endregion

		#region public GraphMisc

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(BackdropItem), "(Default)")]
		public BackdropItem Backdrop
		{
			get
			{
				return props.Backdrop;
			}
			set
			{
				props.Backdrop = value;
			}
		}


		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Border), "(Default)")]
		public Border Border
		{
			get
			{
				return props.Border;
			}
			set
			{
				props.Border = value;
			}
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TitlesCollection Titles
		{
			get
			{
				return props.Titles;
			}
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SeriesCollection Series
		{
			get
			{
				return props.Series;
			}
		}


		/// <summary>
		/// Setting a new source outside initialization checks it with BindingUtil, then checks
		/// every series' bindings against it. A failing series restores the previous source and
		/// rethrows. Tooltips and marker labels that no longer fit are reset to the "{Value}"
		/// format instead of failing. On every accepted change the data is refreshed and cached
		/// credentials are dropped.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(null)]
		[TypeConverter(typeof(DataSourceConverter))]
		[GraphXmlNonSerializable]
		public object DataSource
		{
			get
			{
				// Returns a copy of the command rebuilt with cached credentials when one can be
				// built, otherwise the stored value.
				return SQLDataSourceWithCachedCredentials ?? dataSource;
			}
			set
			{
				if (dataSource != value)
				{
					// Between BeginInit and EndInit the value is stored unchecked;
					// ClearInvalidBindings can repair bindings later.
					if (!props.IsSupressInitialize)
					{
						BindingUtil.CheckDataSource(value);

						// The new source must be in place before CheckPropertiesValidity runs,
						// because the series checks read it from this chart; the saved value
						// allows rollback.
						var previousSource = dataSource;
						try
						{
							dataSource = value;

							// Check compatibility between bindings and the new source
							foreach (Series ds in Series)
							{
								ds.CheckPropertiesValidity();
							}
						}
						catch (ArgumentException argEx)
						{
							dataSource = previousSource;
							throw argEx;
						}

						// Check tooltips and DataPoint labels too
						foreach (Series ds in Series)
						{
							if (ds.Tooltip != null)
							{
								try
								{
									ds.Tooltip.CheckPropertiesValidity();
								}
								catch (ArgumentException)
								{
									ds.Tooltip.Format = "{Value}";
								}
							}
							if (ds.Marker != null && ds.Marker.Label != null)
							{
								try
								{
									ds.Marker.Label.CheckPropertiesValidity();
								}
								catch (ArgumentException)
								{
									ds.Marker.Label.Format = "{Value}";
								}
							}
						}
					}
					else dataSource = value;

					RefreshData();
					_cachedCredentials.Clear();
				}
			}
		}

		/// <summary>
		/// The credentials last until DataSource or DataSourceDirect is given a different value, or
		/// Dispose(true) runs.
		/// </summary>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public void SaveCredentials(string username, string password)
		{
			_cachedCredentials = new Credentials(username, password);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ChartAreasCollection ChartAreas
		{
			get
			{
				return props.ChartAreas;
			}
		}


		[DefaultValue(typeof(GridLayout), "1; 1")]
		public GridLayout GridLayout
		{
			get
			{
				return props.GridLayout;
			}
			set
			{
				props.GridLayout = value;
			}
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public LegendsCollection Legends
		{
			get
			{
				return props.Legends;
			}
		}


		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		public bool AutoRefresh
		{
			get
			{
				return props.AutoRefresh;
			}
			set
			{
				props.AutoRefresh = value;
			}
		}


		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(UIOptions.None)]
		public UIOptions UIOptions
		{
			get
			{
				return props.UIOptions;
			}
			set
			{
				// The generation only moves on a real change, so setting the same options again
				// does not force new core objects.
				if (props.UIOptions != value)
					generation++;

				props.UIOptions = value;
			}
		}

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(DeviceModes.None)]
		public DeviceModes DeviceMode
		{
			get
			{
				return props.DeviceMode;
			}
			set
			{
				props.DeviceMode = value;
			}
		}

		[Browsable(false)]
		[DefaultValue(null)]
		[GraphXmlNonSerializable]
		public ICustomBorderDrawer ChartCustomBorderDrawer
		{
			get { return chartCustomBorderDrawer; }
			// The dirty flag is set but the generation is left unchanged.
			set
			{
				((IGraphItem)props).IsDirty = true;
				chartCustomBorderDrawer = value;
			}
		}


		[Browsable(false)]
		[DefaultValue(null)]
		[GraphXmlNonSerializable]
		public ICustomBorderDrawer AreaCustomBorderDrawer
		{
			get { return areaCustomBorderDrawer; }
			set
			{
				((IGraphItem)props).IsDirty = true;
				areaCustomBorderDrawer = value;
			}
		}
		#endregion

		#region public Common

		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(ColorPalette), "Default")]
		[TypeConverter(typeof(ColorPaletteTypeConverter))]
		public ColorPalette ColorPalette
		{
			get
			{
				return props.ColorPalette;
			}
			set
			{
				// Like UIOptions, only an actual palette change raises the generation.
				if (props.ColorPalette != value)
					generation++;

				props.ColorPalette = value;
			}
		}

		[Browsable(false)]
		public bool IsDesignMode
		{
			get
			{
				return props.IsDesignMode;
			}
			set
			{
				props.IsDesignMode = value;
			}
		}

		public void WriteXml(XmlElement controlNode)
		{
			Persistence.ToXml(this, controlNode, true);
		}

		public void ReadXml(XmlElement controlNode)
		{
			Persistence.FromXml(this, controlNode);
		}

		/// <summary>
		/// Writes an Int32 byte count followed by that many bytes of the XML document whose root is
		/// a "SharpGraph" element. GetBuffer can return an array longer than the data, which is why
		/// only Length bytes are written.
		/// </summary>
		public void QuickSave(BinaryWriter binWriter)
		{
			var xmlDoc = new XmlDocument();
			var node = xmlDoc.CreateElement("SharpGraph");
			xmlDoc.AppendChild(node);

			Persistence.ToXml(this, node, true);

			var ms = new MemoryStream();
			xmlDoc.Save(ms);
			var buf = ms.GetBuffer();
			var len = (int)ms.Length;
			binWriter.Write(len);
			binWriter.Write(buf, 0, len);
		}

		public void QuickLoad(BinaryReader binReader)
		{
			// Reads the layout QuickSave writes: the length prefix, then exactly that many bytes.
			var len = binReader.ReadInt32();
			var buf = binReader.ReadBytes(len);
			var ms = new MemoryStream(buf);

			var xmlDoc = new XmlDocument();

			// DTD processing is prohibited and no resolver is set, so the loaded XML cannot pull
			// in external entities or documents.
			var settings = new XmlReaderSettings
			{
				DtdProcessing = DtdProcessing.Prohibit,
				XmlResolver = null
			};

			using (XmlReader reader = XmlReader.Create(ms, settings))
			{
				xmlDoc.Load(reader);
			}

			// Expects the root element to be the document's first child; Persistence.FromXml
			// receives null if it is not.
			var sharpGraphNode = xmlDoc.FirstChild as XmlElement;
			Persistence.FromXml(this, sharpGraphNode);
		}

		/// <summary>
		/// Resets bindings if they are invalid (it can be after loading SharpGraph Control from file).
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearInvalidBindings()
		{
			//clear series bindings
			foreach (Series s in Series)
			{
				// A series whose bindings fail against this chart with data index 0 loses its
				// value members; tooltip and label formats that fail are reset to "{Value}", the
				// same fallback the DataSource setter uses.
				try
				{
					s.checkDataBinding(this, 0);
				}
				catch (ArgumentException)
				{
					s.ClearValueMembers();
				}

				//Check tooltips and DataPoint labels too
				if (s.Tooltip != null)
				{
					try
					{
						s.Tooltip.CheckPropertiesValidity();
					}
					catch (ArgumentException)
					{
						s.Tooltip.Format = "{Value}";
					}
				}
				if (s.Marker != null && s.Marker.Label != null)
				{
					try
					{
						s.Marker.Label.CheckPropertiesValidity();
					}
					catch (ArgumentException)
					{
						s.Marker.Label.Format = "{Value}";
					}
				}
			}
		}

		/// <summary>
		/// Needed to rebuild a credentialed command; without a factory the stored data source is
		/// always returned as it is.
		/// </summary>
		public DbProviderFactory SqlDbFactory { get; set; }

		/// <summary>
		/// Builds a command only when the source is a DbCommand with a connection, credentials are
		/// not empty, and SqlDbFactory is set. The connection string is copied with its "user id"
		/// and "password" keys replaced by the cached values, and the command text is copied. Each
		/// read creates a new connection and command; null means "use the stored source".
		/// </summary>
		private object SQLDataSourceWithCachedCredentials
		{
			get
			{
				DbCommand sqlDataSource = dataSource as DbCommand;
				if (sqlDataSource != null && sqlDataSource.Connection != null)
				{
					if (!_cachedCredentials.AreEmpty && SqlDbFactory != null)
					{
						var builder = SqlDbFactory.CreateConnectionStringBuilder();
						builder.ConnectionString = sqlDataSource.Connection.ConnectionString;
						builder["user id"] = _cachedCredentials.UserName;
						builder["password"] = _cachedCredentials.Password;

						var connection = SqlDbFactory.CreateConnection();
						connection.ConnectionString = builder.ConnectionString;
						var command = SqlDbFactory.CreateCommand();
						command.Connection = connection;
						command.CommandText = sqlDataSource.CommandText;
						return command;
					}
				}
				return null;
			}
		}

		#endregion

		#region ISharpGraph Members

		/// <summary>
		/// Converts between a data source and its display text: a sited component's name, or
		/// "DataSetName - TableName" for a table of a sited DataSet.
		/// </summary>
		public sealed class DataSourceConverter : TypeConverter
		{
			// Overrides the CanConvertFrom method of TypeConverter.
			// The ITypeDescriptorContext interface provides the context for the
			// conversion. Typically, this interface is used at design time to 
			// provide information about the design-time container.
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
				{
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}

			// Overrides the CanConvertTo method of TypeConverter.
			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(string))
				{
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}

			// Overrides the ConvertFrom method of TypeConverter.
			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value is string)
				{
					// some plain cases before using IndexOf
					string valueStr = (string)value;
					// Empty text and "(None)" in any case give null, so the "(none)" written by
					// ConvertTo converts back to null.
					if (valueStr.Length == 0 || String.Compare(valueStr, "(None)", true, culture) == 0)
					{
						return null;
					}

					// The first dash splits the text: "ds1 - Orders" looks up component "ds1" as a
					// DataSet and then its table "Orders"; without a dash the whole trimmed text
					// is a component name.
					int dashIndex = valueStr.IndexOf("-");
					if (dashIndex == -1)
					{
						// the selected data source is a component of the design-time container
						string selectedDataSourceName = valueStr.Trim();
						// Requires a design-time context with a container; the found component
						// must pass the same BindingUtil check the DataSource setter uses.
						IComponent selectedDataSource = context.Container.Components[selectedDataSourceName];

						if (selectedDataSource == null)
							throw new ArgumentException("Can't find Data Source " + selectedDataSourceName);

						BindingUtil.CheckDataSource(selectedDataSource);
						return selectedDataSource;
					}
					else
					{
						string datasetName = valueStr.Substring(0, dashIndex).Trim();
						string datatableName = valueStr.Substring(dashIndex + 1).Trim();
						DataSet dataSet = context.Container.Components[datasetName] as DataSet;
						if (dataSet == null)
							throw new ArgumentException("Can't find DataSet " + datasetName);

						DataTable table = dataSet.Tables[datatableName];
						if (table == null)
							throw new ArgumentException("Can't find DataTable " + datatableName);

						return table;
					}
				}

				return base.ConvertFrom(context, culture, value);
			}

			// Overrides the ConvertTo method of TypeConverter.
			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == typeof(string))
				{
					if (value == null)
					{
						return "(none)";
					}

					// A table is shown by its DataSet's site name only when that DataSet is sited;
					// any other unsited value becomes an empty string.
					if (value is DataTable && ((DataTable)value).DataSet != null && ((DataTable)value).DataSet.Site != null)
					{
						DataTable table = (DataTable)value;
						return table.DataSet.Site.Name + " - " + table.TableName;
					}

					if (value is IComponent && ((IComponent)value).Site != null)
					{
						return ((IComponent)value).Site.Name;
					}

					return "";
				}

				return base.ConvertTo(context, culture, value, destinationType);
			}
		}

		private struct Credentials
		{
			public string UserName { get; private set; }
			public string Password { get; private set; }

			public Credentials(string name, string password)
				: this()
			{
				UserName = name;
				Password = password;
			}

			public bool AreEmpty
			{
				// True only when both user name and password are null or empty, which includes the
				// default struct value and the state after Clear.
				get { return string.IsNullOrEmpty(UserName) && string.IsNullOrEmpty(Password); }
			}

			public void Clear()
			{
				UserName = string.Empty;
				Password = string.Empty;
			}
		}
		#endregion

		#region Chart Interface Implementation

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler SetDirtyFired;

		public bool IsDirty { get { return ((IGraphItem)props).IsDirty; } set { ((IGraphItem)props).IsDirty = value; } }

		/// <summary>
		/// Only raises SetDirtyFired when the flag is true; it never changes the model's dirty flag
		/// itself.
		/// </summary>
		public void SetDirty(bool f)
		{
			if (f && SetDirtyFired != null)
				SetDirtyFired(this, EventArgs.Empty);
		}

		public void BeginInit()
		{
			props.IsSupressInitialize = true;
		}

		/// <summary>
		/// Clearing suppression before setting dirty means later DataSource assignments are
		/// validated again and the next draw rebuilds the core model.
		/// </summary>
		public void EndInit()
		{
			props.IsSupressInitialize = false;
			//initialization completes
			((IGraphItem)props).IsDirty = true;
		}

		/// <summary>
		/// References found on legends, titles, series and wall ranges are remapped by Name to the
		/// objects in this chart's own collections when the current instance is not contained
		/// there. Only instances that are missing are looked up again.
		/// </summary>
		public void FixReferences()
		{
			//update Area (and Legend) references
			foreach (Legend lg in Legends)
				if (lg.DockArea != null && !ChartAreas.Contains(lg.DockArea))
					lg.DockArea = ChartAreas[lg.DockArea.Name];

			foreach (Title t in Titles)
				if (t.DockArea != null && !ChartAreas.Contains(t.DockArea))
					t.DockArea = ChartAreas[t.DockArea.Name];

			foreach (Series s in Series)
			{
				if (s.ChartArea != null && !ChartAreas.Contains(s.ChartArea))
				{
					AxisBase oldAxisX = s.AxisX;
					AxisBase oldAxisY = s.AxisY;
					// When the area is found by name, each axis the series used is replaced by
					// that area's axis of the same name if the original instance is missing; when
					// no area is found, both axes are cleared.
					s.ChartArea = ChartAreas[s.ChartArea.Name];
					if (s.ChartArea != null)
					{
						if (!s.ChartArea.Axes.Contains(oldAxisX))
							s.AxisX = s.ChartArea.Axes[oldAxisX.Name];
						if (!s.ChartArea.Axes.Contains(oldAxisY))
							s.AxisY = s.ChartArea.Axes[oldAxisY.Name];
					}
					else
					{
						s.AxisY = s.AxisX = null;
					}
				}
				if (s.Legend != null && !Legends.Contains(s.Legend))
					s.Legend = Legends[s.Legend.Name];
			}

			foreach (ChartArea ca in ChartAreas)
			{
				foreach (WallRange wr in ca.WallRanges)
				{
					AxisBase primeAxis = wr.PrimaryAxis;
					if (wr.PrimaryAxis != null && !ca.Axes.Contains(primeAxis))
						wr.PrimaryAxis = ca.Axes[primeAxis.Name];
					// Walks backwards so RemoveAt does not shift entries that are still to be
					// checked; an adjacent axis with no same-named match in the area is dropped.
					for (int i = wr.AdjacentAxes.Count; --i >= 0; )
					{
						primeAxis = wr.AdjacentAxes[i];
						if (!ca.Axes.Contains(primeAxis))
						{
							if (ca.Axes[primeAxis.Name] != null)
								wr.AdjacentAxes[i] = ca.Axes[primeAxis.Name];
							else
								wr.AdjacentAxes.RemoveAt(i);
						}
					}
				}
			}
		}

		// Transfers all the data and formatting properties to the internal core object with a generation id
		public void TransferToCore(object engine)
		{
			// Any engine that is not a ChartPainter, including null, falls back to this chart's
			// own painter.
			transferToCore(engine as ChartPainter ?? coreEngine);
		}

		/// <summary>
		/// Unlike SetDirty, this raises SetDirtyFired unconditionally when there are subscribers.
		/// </summary>
		public void Invalidate()
		{
			if (SetDirtyFired != null)
				SetDirtyFired(this, EventArgs.Empty);
		}

		public void SetTooltipText(string tooltipText)
		{
			// ignore;
		}

		#endregion

		/// <summary>
		/// The first area is the default; null when there are none.
		/// </summary>
		internal ChartArea GetDefaultChartArea()
		{
			if (ChartAreas.Count > 0)
				return ChartAreas[0];
			return null;
		}

		internal Legend GetDefaultLegend()
		{
			if (Legends.Count > 0)
				return Legends[0];
			return null;
		}

		/// <summary>
		/// Compiled in only for DEBUG builds; it runs the same checks as FixReferences without
		/// changing anything and writes one line per broken reference to debug output.
		/// </summary>
		[Conditional("DEBUG")]
		void ValidateReferences()
		{
			var sb = new StringBuilder();
			foreach (Legend lg in Legends)
				if (lg.DockArea != null && !ChartAreas.Contains(lg.DockArea))
					sb.Append("wrong legend.DockArea reference\n");

			foreach (Title t in Titles)
				if (t.DockArea != null && !ChartAreas.Contains(t.DockArea))
					sb.Append("wrong title.DockArea reference\n");
			foreach (Series s in Series)
			{
				if (s.ChartArea != null)
				{
					if (!ChartAreas.Contains(s.ChartArea))
						sb.Append("wrong series.ChartArea reference\n");
					if (s.AxisX != null && !s.ChartArea.Axes.Contains(s.AxisX))
						sb.Append("wrong series.AxisX reference\n");
					if (s.AxisY != null && !s.ChartArea.Axes.Contains(s.AxisY))
						sb.Append("wrong series.AxisY reference\n");
				}
				if (s.Legend != null && !Legends.Contains(s.Legend))
					sb.Append("wrong series.Legend reference\n");
			}
			foreach (ChartArea ca in ChartAreas)
			{
				foreach (WallRange wr in ca.WallRanges)
				{
					if (wr.PrimaryAxis != null && !ca.Axes.Contains(wr.PrimaryAxis))
						sb.Append("wrong range.PrimaryAxis reference\n");
					foreach (Axis ax in wr.AdjacentAxes)
					{
						if (!ca.Axes.Contains(ax))
							sb.Append("wrong range.AdjacentAxis reference\n");
					}
				}
			}

			if (sb.Length > 0)
				Debug.WriteLine(sb.ToString());
		}

		// Transfers all the data and formatting properties to the internal core object
		internal void transferToCore(ChartPainter coreEngine)
		{
			// main
			coreEngine.Model.Backdrop = (BackdropElement)Backdrop.GetCoreObject(generation);
			// Chart-level steps run in a fixed order because each docking pass fills the region
			// left over by the one before it.
			coreEngine.Model.Border = Border.getCoreBorder(generation);
			if (ChartCustomBorderDrawer != null)
				coreEngine.Model.CustomBorderDrawer = new CustomBorderDrawerAdapter(ChartCustomBorderDrawer);
			// transfer titles
			LayoutElement remainingArea;
			// Titles with no DockArea dock first around the whole model, chart-level legends then
			// dock inside the space left, the area grid fills what remains, and floating legends
			// are placed over that same region.
			transferDockedObjects(Titles, null, coreEngine.Model, out remainingArea);
			transferDockedObjects(Legends, null, remainingArea, out remainingArea);
			transferChartAreas(remainingArea);
			transferFloatingLegends(null, remainingArea);

			// clear core series and layers
			foreach (ChartArea a in ChartAreas)
				((PlotArea3D)a.GetCoreObject(generation)).Layers.Clear();
			// Layers and legend series lists are emptied before transferSeries, so each transfer
			// starts them empty.
			foreach (Legend l in Legends)
				((LegendContainer)findLayoutObject(l.GetCoreObject(generation) as LayoutElement, typeof(LegendContainer))).SeriesViews.Clear();
			// transfer series
			foreach (ChartArea a in ChartAreas)
				transferSeries(a);

			// Set only after the whole model has been transferred.
			coreEngine.DrawingEnabled = true;
		}

		/// <summary>
		/// Doughnut, funnel and pyramid types, 2D and 3D, which draw one figure without axes or
		/// walls.
		/// </summary>
		internal static bool IsOneFigureChart(ChartType type)
		{
			switch (type)
			{
				case ChartType.Doughnut:
				case ChartType.Doughnut3D:
				case ChartType.Funnel:
				case ChartType.Funnel3D:
				case ChartType.Pyramid:
				case ChartType.Pyramid3D:
					return true;
				default:
					return false;
			}
		}

		internal void transferChartAreas(LayoutElement chartAreasHolder)
		{
			// Two passes: first collect areas with a visible one-figure series, then drop any of
			// them that also has a visible axis-based series. An area with a pie-like series and a
			// line series keeps its axes.
			var chartAreasWithNoAxes = new ArrayList();

			// optimize-out invisible in series, and make a list of hidden areas
			foreach (Series s in Series)
				if (s.Visible && s.ChartArea != null && IsOneFigureChart(s.Type) && !chartAreasWithNoAxes.Contains(s.ChartArea))
					chartAreasWithNoAxes.Add(s.ChartArea);
			foreach (Series s in Series)
				if (s.Visible && s.ChartArea != null && !IsOneFigureChart(s.Type) && chartAreasWithNoAxes.Contains(s.ChartArea))
					chartAreasWithNoAxes.Remove(s.ChartArea);
			// With no chart areas the holder shows the localized "no chart areas" text, centred
			// between two spacers.
			if (ChartAreas.Count == 0)
			{
				chartAreasHolder.Layout = new DockPanel(DockPanel.Orientation.Vertical);
				var warning = new TextElement2();
				warning.Text = strings.StringNoChartAreas;
				warning.IsVertical = false;
				warning.Visible = true;
				warning.Alignment = GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Center;
				chartAreasHolder.Layout.AddComponent((LayoutElement)new SpacerElement(), DockPanel.Alignment.Near);
				chartAreasHolder.Layout.AddComponent(warning, DockPanel.Alignment.Near);
				chartAreasHolder.Layout.AddComponent((LayoutElement)new SpacerElement(), DockPanel.Alignment.Near);
			}
			else
			{
				// create and ordered set of areas
				chartAreasHolder.Layout = new DockPanel(DockPanel.Orientation.Horizontal);
				// Areas fill the grid column by column: areaIndex = column * Rows + row, so with 2
				// columns and 3 rows area 4 sits in column 1, row 1. Grid cells with no area get
				// an empty spacer, and areas past Columns * Rows are not placed.
				for (int column = 0; column < GridLayout.Columns; column++) // column
				{
					LayoutElement columnCont = new SpacerElement();
					chartAreasHolder.Layout.AddComponent(columnCont, DockPanel.Alignment.Near);
					columnCont.Layout = new DockPanel(DockPanel.Orientation.Vertical);

					for (int row = 0; row < GridLayout.Rows; row++) // row
					{

						LayoutElement rowCont = new SpacerElement();

						int areaIndex = column * GridLayout.Rows + row;
						if (areaIndex < ChartAreas.Count)
						{
							ChartArea a = ChartAreas[areaIndex];
							rowCont.Layout = new DockPanel(DockPanel.Orientation.Vertical);

							// add area core object
							LayoutElement areaCon = (LayoutElement)a.GetCoreObject(generation);
							PlotArea3D areaConI = areaCon as PlotArea3D;
							areaConI.HideWallsAndAxes = chartAreasWithNoAxes.Contains(a);
							ChartType onlyType;
							bool allTheSame = AreAllSeriesHaveTheSameType(a, out onlyType);
							// Doughnut-only areas have no feet and a z-depth ratio of 0; other
							// single-type one-figure areas use a ratio of 1.
							areaConI.NoFeetWorld = allTheSame && (onlyType == ChartType.Doughnut || onlyType == ChartType.Doughnut3D);
							if (allTheSame && IsOneFigureChart(onlyType))
							{
								// When the area's X rotation has the same sign as the projection's
								// vertical rotation it is negated: 20 with 30 becomes -20. Zero
								// matches zero and stays 0.
								areaConI.ZDepthRatio = areaConI.NoFeetWorld ? 0 : 1;
								// invert X rotation to make display more smart
								if ((Math.Sign(areaConI.RotationAngleX) == Math.Sign(a.Projection.VerticalRotation)))
									// Inverts angle always except 0 where 0 == (+0 == -0) in Math.Sign
									areaConI.RotationAngleX = areaConI.RotationAngleX * -1;
							}

							// optimize text spaces (titles and legends should not be outside the area)
							LayoutElement innerArea = new LayoutElement();
							// Area-docked titles and legends nest inside innerArea; when nothing
							// is docked and no floating legend targets this area, the plot area is
							// added directly without a wrapper.
							LayoutElement realContainer;
							transferDockedObjects(Titles, a, innerArea, out realContainer);
							transferDockedObjects(Legends, a, realContainer, out realContainer);
							if (realContainer == innerArea && !isAnyFloatingLegendDocked(a))
								rowCont.Layout.AddComponent(areaCon, DockPanel.Alignment.Near); // no field for titles
							else
							{
								// create a real container
								realContainer.Layout = new DockPanel(DockPanel.Orientation.Vertical);
								realContainer.Layout.AddComponent(areaCon, DockPanel.Alignment.Near); // we have titles fields
								rowCont.Layout.AddComponent(innerArea, DockPanel.Alignment.Near);
							}
							// In the direct case no floating legend matches this area, so the loop
							// adds nothing; otherwise realContainer already has the vertical panel
							// it needs.
							transferFloatingLegends(a, realContainer);
						}
						columnCont.Layout.AddComponent(rowCont, DockPanel.Alignment.Near);

					}// rows
				}// columns
			}
		}

		/// <summary>
		/// Columns win over Rows: Columns 3 and Rows 2 give at most 3 columns and unlimited rows.
		/// With neither set, a horizontal legend gets 2 rows and a vertical one 2 columns. Legends
		/// docked inside an area are returned unwrapped; others are wrapped in a panel with 50-unit
		/// spacers.
		/// </summary>
		internal TextElement transferLegendSpecificData(Legend legend, LayoutElement coreObject, bool isHorizontal)
		{
			LegendContainer legendContent = findLayoutObject(coreObject, typeof(LegendContainer)) as LegendContainer;

			legendContent.IsHorizontal = isHorizontal;
			if (legend.GridLayout.Columns > 0)
			{
				legendContent.MaxColumnCount = legend.GridLayout.Columns;
				legendContent.MaxRowCount = 0;
			}
			else if (legend.GridLayout.Rows > 0)
			{
				legendContent.MaxRowCount = legend.GridLayout.Rows;
				legendContent.MaxColumnCount = 0;
			}
			else
			{
				legendContent.MaxRowCount = legendContent.IsHorizontal ? 2 : 0;
				legendContent.MaxColumnCount = legendContent.IsHorizontal ? 0 : 2;
			}

			if (legend.DockInsideArea)
			{
				return coreObject;
			}
			else
			{
				LayoutElement con = new LayoutElement();
				con.Layout = new DockPanel(isHorizontal ? DockPanel.Orientation.Horizontal : DockPanel.Orientation.Vertical);

				//not Alignment.TopRight
				if ((legend.Alignment != Alignment.TopRight)
						&& (legend.Alignment != Alignment.TopLeft))
				{
					// The leading spacer is left out for top alignments and the trailing one for
					// bottom alignments, which pushes the legend towards that edge of its docking
					// side.
					con.Layout.AddComponent((LayoutElement)new SpacerElement(50.0f), DockPanel.Alignment.Near);
				}
				//this
				con.Layout.AddComponent(coreObject, DockPanel.Alignment.Near);
				//not Alignment.BottomRight
				if ((legend.Alignment != Alignment.BottomRight)
						&& (legend.Alignment != Alignment.BottomLeft))
				{
					con.Layout.AddComponent((LayoutElement)new SpacerElement(50.0f), DockPanel.Alignment.Near);
				}
				con.Visible = legend.Visible;

				return con;
			}
		}

		/// <summary>
		/// True when some legend floats inside the given area; a null area matches legends floating
		/// at chart level.
		/// </summary>
		internal bool isAnyFloatingLegendDocked(ChartArea areaDocked)
		{
			foreach (Legend l in Legends)
			{
				if (l.DockInsideArea && l.DockArea == areaDocked)
				{
					return true;
				}
			}
			return false;
		}

		internal void transferFloatingLegends(ChartArea areaDocked, LayoutElement container)
		{
			foreach (Legend l in Legends)
			{
				if (l.DockInsideArea && l.DockArea == areaDocked)
				{
					TextElement layoutElement = (TextElement)l.GetCoreObject(generation);
					// Top and Bottom docking give a vertical panel, and that case is passed on as
					// a horizontal legend layout.
					DockPanel.Orientation orient = ((IDockable)l).Docking == DockType.Bottom
							|| ((IDockable)l).Docking == DockType.Top
										? DockPanel.Orientation.Vertical : DockPanel.Orientation.Horizontal;

					layoutElement = transferLegendSpecificData(l, layoutElement as LayoutElement, orient == DockPanel.Orientation.Vertical);
					// Floating legends are placed by their alignment and margins inside the
					// container's existing layout, so that layout must already be set.
					container.Layout.AddComponent(
						layoutElement as LayoutElement,
						new DockPlacement((GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment)l.Alignment, l.MarginX, l.MarginY));
				}
			}
		}

		/// <summary>
		/// Consecutive items with the same orientation share one DockPanel. When the orientation
		/// changes, the panel is closed with a new empty element in the middle and later items nest
		/// inside that element. Left and Top items go before the middle and Right and Bottom items
		/// after it. For Top, Bottom, Left this gives vertical [Top, inner1, Bottom], then inner1 =
		/// horizontal [Left, inner2], and innerRegion is inner2. With no matching items, the region
		/// itself is returned with its layout cleared.
		/// </summary>
		internal void transferDockedObjects(ICollection objects, ChartArea areaDocked, LayoutElement region, out LayoutElement innerRegion)
		{
			// Cast of -1 used as "no orientation yet", so the first matching item opens a panel.
			DockPanel.Orientation lastOrent = (DockPanel.Orientation)(-1);
			LayoutElement currentRegion = region;
			currentRegion.Layout = null;
			// build ordered layout from title components
			var objectList = new ArrayList();
			var orderMap = new Hashtable();
			foreach (IDockable t in objects)
			{
				// Only objects docked to the requested area are placed; null selects chart-level
				// objects, and floating legends are left for transferFloatingLegends.
				if (t.DockArea != areaDocked)
					continue; // dock type or area is not appropriate
				if (t is Legend && ((Legend)t).DockInsideArea)
					continue; // this is an inside area legend - will be added to container later

				DockPanel.Orientation thisOrient = t.Docking == DockType.Bottom
						|| t.Docking == DockType.Top
									? DockPanel.Orientation.Vertical : DockPanel.Orientation.Horizontal;
				TextElement item = (TextElement)((DrawCustomizableItem)t).GetCoreObject(generation);
				// Titles docked left or right are switched to vertical text.
				if (item is TextElement2)
				{
					((TextElement2)item).IsVertical = thisOrient == DockPanel.Orientation.Horizontal;
				}
				else if (t is Legend)
					item = transferLegendSpecificData(t as Legend, item as LayoutElement,
							thisOrient == DockPanel.Orientation.Vertical);

				// optimize layout
				if (lastOrent != thisOrient)
				{
					if (currentRegion.Layout != null)
					{
						var lastRegion = new LayoutElement();
						objectList.Add(lastRegion);
						orderMap[lastRegion] = 1;
						orderedAddComponents(currentRegion.Layout, objectList, orderMap);
						objectList.Clear();
						orderMap.Clear();
						currentRegion = lastRegion;
					}
					currentRegion.Layout = new DockPanel(thisOrient);
					lastOrent = thisOrient;
				}

				objectList.Add(item);
				// 0 goes before the middle region, 2 after it; orderedAddComponents sorts by these
				// values.
				orderMap[item] = t.Docking == DockType.Left || t.Docking == DockType.Top ? 0 : 2;
			}
			if (currentRegion.Layout != null)
			{
				var lastRegion = new LayoutElement();
				objectList.Add(lastRegion);
				orderMap[lastRegion] = 1;
				orderedAddComponents(currentRegion.Layout, objectList, orderMap);
				objectList.Clear();
				orderMap.Clear();
				currentRegion = lastRegion;
			}
			innerRegion = currentRegion;
		}

		/// <summary>
		/// Visible series of this area are grouped into layers keyed by X axis, Y axis, type and
		/// depth; ClusteredBar always gets its own layer. A layer's anti-alias mode becomes Both
		/// when graphics and text modes meet, otherwise the larger mode of its series. Legend
		/// entries are then filled from the layers.
		/// </summary>
		internal void transferSeries(ChartArea areaBound)
		{
			PlotArea3D bound = (PlotArea3D)areaBound.GetCoreObject(generation);

			var layerLookup = new Hashtable();

			// see if all series with visible=true are of same type
			ChartType onlyType;
			bool allTheSame = AreAllSeriesHaveTheSameType(areaBound, out onlyType);
			CategoryAxis axisX = bound.AxisX as CategoryAxis;
			// Cleared so the first series below that has a name provider supplies it again.
			if (axisX != null && axisX.DataPointNameProvider != null)
				axisX.DataPointNameProvider = null;  // Data point names should be provided by series if at least one is used

			// XOR: an area showing only horizontal bars or Gantt types is inverted unless
			// SwapAxesDirection is also set, which cancels it.
			bool inverseAxis = areaBound.SwapAxesDirection ^ DisplayHorizontally(areaBound);
			areaBound.SetInversedAxes(inverseAxis);


			// transfer each layer individually, adding new ones if necessary
			for (int i = 0; i < this.Series.Count; i++)
			{
				Series s = this.Series[i];
				// Hidden series are marked clean and skipped in every area, not only this one.
				if (!s.Visible) { ((IGraphItem)s).IsDirty = false; continue; }
				if (s.ChartArea != areaBound) continue;

				ChartType t = s.Type;
				// In a mixed area horizontal bar types fall back to vertical bars, because axis
				// inversion applies to the whole area.
				if (!allTheSame)
				{
					if (t == ChartType.HorizontalBar)
						t = ChartType.Bar2D;
					else if (t == ChartType.HorizontalBar3D)
						t = ChartType.Bar3D;
				}
				// With walls and axes hidden every series shares depth 0.5, so same-typed series
				// on the same axes land in one layer.
				float depth = bound.HideWallsAndAxes ? 0.5f : s.ZOrder;
				var ticket = new LayerTicket(s.AxisX, s.AxisY, t, depth);
				SeriesView layer = (SeriesView)layerLookup[ticket];
				if (layer == null || s.Type == ChartType.ClusteredBar)
				{
					layer = s.createCoreLayer(this, generation, areaBound.SeriesLine);
					layer.Z = depth;
					bound.Layers.Add(layer);
					layerLookup[ticket] = layer;
				}
				s.PrepareCustomDrawings(layer);
				if (s.Annotations != null)
				{
					AnnotationContainer coreAnnotationPlane = s.Annotations.getCoreAnnotationPlane(generation);
					if (coreAnnotationPlane != null)
					{
						// A second series joining the layer adds its annotations to those already
						// present.
						if (layer._annotations == null)
							layer._annotations = coreAnnotationPlane;
						else
							layer._annotations.Annotations.AddRange(coreAnnotationPlane.Annotations.ToArray());
					}
				}
				ChartSeries2 series = s.GetCoreSeries(generation, i, layer);
				layer.SeriesViews.Add(series);

				// pass the data point names to the X axis
				CategoryAxis coreAxisX = s.AxisX.GetCoreObject(generation) as CategoryAxis;
				if (coreAxisX != null && coreAxisX.DataPointNameProvider == null)
					coreAxisX.DataPointNameProvider = series.PointNameProvider;

				// if any series requests the text anti-aliasing we should change the layer renderer antialias mode
				if (layer.AAMode == AntiAliasMode.Graphics && s.AntiAliasMode == AntiAliasMode.Text)
					layer.AAMode = AntiAliasMode.Both;
				else if (s.AntiAliasMode > layer.AAMode)
					layer.AAMode = s.AntiAliasMode;
			}
			// Called after all layers are added.
			bound.Layers.AutoLayoutZ();

			// fill legends...
			for (int i = 0; i < bound.Layers.Count; i++)
			{
				SeriesView layerI = bound.Layers.Item(i);
				// Each core series in the layer is matched by reference to the chart series whose
				// GetCoreSeries result is the same; only a matched series with a legend is listed,
				// in that legend's container.
				foreach (ChartSeries2 dsI in layerI.Renderer.GetFilteredSeriesColl())
				{
					// find appropriate visible series to add into the legend
					Series s = null;
					bool found = false;
					for (int j = 0; j < this.Series.Count; j++)
					{
						s = this.Series[j];
						ChartSeries2 seriesJ = s.GetCoreSeries(generation, j, layerI);
						if (dsI == seriesJ)
						{
							found = true;
							break;
						}
					}
					if (found) // series is visible
					{
						if (s.Legend != null)
						{
							LegendContainer theLegend = (LegendContainer)findLayoutObject(s.Legend.GetCoreObject(generation) as LayoutElement, typeof(LegendContainer));
							theLegend.SeriesViews.Add(dsI);
						}
					}
				}
			}
		}

		/// <summary>
		/// Three passes add items with order 0, then 1, then 2, keeping list order within each
		/// group; every item must have an entry in orderMap.
		/// </summary>
		internal void orderedAddComponents(DockPanel layout, ArrayList objectList, Hashtable orderMap)
		{
			Int32[] prior = new[] { 0 /*top/left*/, 1 /*other*/, 2 /*bottom/right*/ };
			for (int p = 0; p < 3; p++)
			{
				foreach (LayoutElement obj in objectList)
					if ((int)orderMap[obj] == prior[p])
						layout.AddComponent(obj, DockPanel.Alignment.Near);
			}
		}
		/// <summary>
		/// Returns the first component whose runtime type is exactly the given type, so subclasses
		/// do not match; null when the region has no layout.
		/// </summary>
		internal object findLayoutObject(LayoutElement region, Type type)
		{
			if (region.Layout == null)
				return null;
			foreach (object o in region.Layout.Components)
				if (o.GetType() == type)
					return o;
			return null;
		}

		private bool DisplayHorizontally(ChartArea chartArea)
		{
			ChartType type;

			// Only an area whose visible series are all horizontal bar or Gantt types, 2D or 3D,
			// counts as horizontal.
			if (AreAllSeriesHaveTheSameType(chartArea, out type))
				return type == ChartType.HorizontalBar ||
							 type == ChartType.HorizontalBar3D ||
							 type == ChartType.Gantt ||
							 type == ChartType.Gantt3D;
			return false;
		}

		/// <summary>
		/// Looks only at visible series in the given area. With none it returns true with chartType
		/// set to (ChartType)(-1), which matches no named type in the callers' checks.
		/// </summary>
		private bool AreAllSeriesHaveTheSameType(ChartArea areaBound, out ChartType chartType)
		{
			bool result = true;

			ChartType type = (ChartType)(-1);
			for (int i = 0; i < this.Series.Count; i++)
			{
				Series s = this.Series[i];
				if (s.Visible && s.ChartArea == areaBound)
				{
					if (type < 0)
						type = s.Type;
					else if (type != s.Type)
					{
						result = false;
						break;
					}
				}
			}

			chartType = type;
			return result;
		}

		#region Nested type: LayerTicket

		/// <summary>
		/// Hashtable key used to share layers: axes are compared by reference, and zOrder values
		/// match when equal or when both are NaN, since NaN never equals itself.
		/// </summary>
		private class LayerTicket
		{
			private AxisBase axisX;

			private AxisBase axisY;
			private readonly ChartType chartType;
			private readonly float zOrder;

			private LayerTicket()
			{
			}

			public LayerTicket(AxisBase axisX, AxisBase axisY, ChartType chartType, float zOrder)
			{
				this.axisX = axisX;
				this.axisY = axisY;
				this.chartType = chartType;
				this.zOrder = zOrder;
			}

			public override bool Equals(object obj)
			{
				var ticket = obj as LayerTicket;
				if (obj == null)
					return false;
				return axisX == ticket.axisX && axisY == ticket.axisY && chartType == ticket.chartType
							 && (zOrder == ticket.zOrder ||
									 (float.IsNaN(zOrder) && float.IsNaN(ticket.zOrder)));
			}

			public override int GetHashCode()
			{
				// The hash uses only type and depth; tickets that differ only in axes share a
				// bucket and Equals tells them apart.
				return chartType.GetHashCode() ^ zOrder.GetHashCode();
			}
		}
		#endregion
	}

}
