using System;
using System.Linq;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Annotations;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Class containing hit-test results
	/// </summary>
	public sealed class HitTest
	{
		//==================================================
		#region ............ member vars
		//==================================================
		Item _itm;
		int _ct;
		#endregion


		//==================================================
		#region .......... constructor(s) / initializer(s)
		//==================================================
		/// <summary>
		/// private
		/// </summary>
		HitTest() { }
		internal HitTest(Item itm, int ct)
		{
			_itm = itm;
			_ct = ct;
		}
		#endregion

		//==================================================
		#region .......... public prop(s) / method(s)
		//==================================================
		/// <summary>
		/// Hit item
		/// <example>
		/// Example usage:
		/// <code>
		/// SharpGraph.HitTestEventArgs ex = e as SharpGraph.HitTestEventArgs;
		/// Label lbl = ex.HitTest.Item as Label;
		/// if (lbl != null)
		/// {
		///		ex.HitTest.Item = new Label();
		/// }
		/// </code>
		/// </example>
		/// </summary>
		/// <remarks>
		/// This property identifies the hit item.
		/// In other words this property represents the item on the position of hit test.
		/// </remarks>
		public Item Item
		{
			get
			{
				return _itm;
			}
		}
		/// <summary>
		/// Hit count
		/// </summary>
		/// <remarks>
		/// This property shows the count of items tested.<br/>
		/// For example a label item may have several hot-spots and this property indicates which one is tested in the current hit testing.
		/// </remarks>
		public int ItemCount
		{
			get
			{
				return _ct;
			}
		}
		#endregion
	}

	/// <summary>
	/// Class to encapsule properties that are applicable to the whole graph.
	/// </summary>
	public class SharpGraphPropertyHolder : IGraphItem, ICloneable
	{
		#region IGraphItem

		/// <summary>
		/// The holder is the root of the graph and cannot be cloned or attached to a parent.
		/// </summary>
		public object Clone()
		{
			throw new NotSupportedException();
		}
		bool IGraphItem.IsAttachable
		{
			get
			{
				return false;
			}
			set
			{
			}
		}
		IGraphItem IGraphItem.Parent
		{
			get
			{
				return null;
			}
		}
		void IGraphItem.AttachParent(IGraphItem parent)
		{
			throw new InvalidOperationException(Messages.ErrAttachOnlyIfRoot);
		}
		/// <summary>
		/// Starts dirty so the first draw always happens.
		/// </summary>
		private bool isDirty = true;
		internal bool isLocked;
		internal bool _forceRefresh;
		internal ISharpGraph control;
		bool IGraphItem.IsDirty
		{
			get
			{
				return isDirty;
			}
			set
			{
				// don't save info about dirty state while initializing ( cloning )
				if (value && isLocked)
				{
					return;
				}
				if (value)
				{
					// A change redraws only when AutoRefresh is on or a refresh is forced; a
					// forced refresh also marks every graph element dirty, not just this holder.
					if (AutoRefresh || _forceRefresh)
					{
						control.Invalidate();
						if (_forceRefresh)
						{
							// Update dirty state in all graph elements.
							control.SetDirty(true);
						}
					}
				}
				// The flag is stored only after any redraw has been requested, so Invalidate runs
				// while the old dirty state is still visible.
				isDirty = value;
			}
		}
		#endregion

		#region object life cycle

		private SharpGraphPropertyHolder() { }
		public SharpGraphPropertyHolder(ISharpGraph control)
		{
			this.control = control;
		}
		#endregion

		/// <summary>
		/// A non-null graph item is attached to this holder as its parent; anything else (null,
		/// bools, enums, palettes) just marks the holder dirty, which may trigger a redraw.
		/// </summary>
		private void attachProperty(Object obj)
		{
			// could be null while initializing
			// when clone, some object may not be cloned( attach to owner)
			if (obj != null && (obj is IGraphItem))
			{
				((IGraphItem)obj).AttachParent(this);
			}
			else
			{
				((IGraphItem)this).IsDirty = true;
			}
		}

		#region public properites

		#region graph elements
		/// <summary>
		/// Backdrop of the graph.
		/// </summary>
		public BackdropItem Backdrop
		{
			get
			{
				return _backdrop;
			}
			set
			{
				// Null is replaced by a fresh default item, so the getter never returns null once
				// set.
				if (value == null)
				{
					value = new BackdropItem();
				}

				_backdrop = value;
				attachProperty(value);
			}
		}
		/// <summary>
		/// Border of the graph.
		/// </summary>
		public Border Border
		{
			get
			{
				return _border;
			}
			set
			{
				if (value == null)
				{
					value = new Border();
				}

				_border = value;
				attachProperty(value);
			}
		}
		/// <summary>
		/// Line drawn between serieses
		/// </summary>
		public Line SeriesLine
		{
			get
			{
				return _seriesLine;
			}
			set
			{
				if (value == null)
				{
					value = new Line();
				}
				_seriesLine = value;
				attachProperty(value);
			}
		}
		/// <summary>
		/// Grid layout.
		/// </summary>
		public GridLayout GridLayout
		{
			get
			{
				return _gridLayout;
			}
			set
			{
				// Unlike the other elements, the raw value, possibly null, is what gets passed to
				// attachProperty, so a null here only marks the holder dirty while the field still
				// receives a new GridLayout.
				_gridLayout = value;
				if (_gridLayout == null)
				{
					_gridLayout = new GridLayout();
				}
				attachProperty(value);
			}
		}
		#endregion

		#region graph-item collections
		/// <summary>
		/// Serieses - i.e. the 'point clusters' represented by the markers on the grap, 
		/// i.e. the graph data.
		/// </summary>
		public SeriesCollection Series
		{
			get
			{
				return _seriesColl;
			}
			set
			{
				// Collections reject null instead of substituting an empty one.
				if (value == null)
				{
					throw new ArgumentNullException(Messages.ErrArgNullException);
				}
				_seriesColl = value;
				attachProperty(value);
			}
		}
		/// <summary>
		/// Chart areas.
		/// </summary>
		public ChartAreasCollection ChartAreas
		{
			get
			{
				return _chartAreaColl;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(Messages.ErrArgNullException);
				}
				_chartAreaColl = value;
				attachProperty(value);
			}
		}
		/// <summary>
		/// Legends.
		/// </summary>
		public LegendsCollection Legends
		{
			get
			{
				return _legendColl;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(Messages.ErrArgNullException);
				}
				_legendColl = value;
				attachProperty(value);
			}
		}
		/// <summary>
		/// Graph title.
		/// </summary>
		public TitlesCollection Titles
		{
			get
			{
				return _titleColl;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(Messages.ErrArgNullException);
				}
				_titleColl = value;
				attachProperty(value);
			}
		}
		#endregion

		/// <summary>
		/// Determines how the SharpChart is redrawn.
		/// </summary>
		/// <remarks>
		/// Without AutoRefresh=True
		/// the chart has to be redrawn rather manually, programmatically, from the code using Invalidate() method.
		/// With AutoRefresh=True
		/// the chart is redrawn automatically after modifying any visual properties (thus causing quite a lot of unnecessary redraws) or by calling Invalidate() method.
		/// </remarks>
		public bool AutoRefresh
		{
			get
			{
				return _autoRefresh;
			}
			set
			{
				bool autoRefreshOld = _autoRefresh;
				bool autoRefreshNew = value;
				// Setting the same value again does nothing, so no redraw is requested.
				if (autoRefreshOld != autoRefreshNew)
				{
					_autoRefresh = value;
					attachProperty(value);
				}
			}
		}
		/// <summary>
		/// Internal usage only
		/// </summary>
		public UIOptions UIOptions
		{
			get
			{
				return _uiOptions;
			}
			set
			{
				UIOptions uiOptionsOld = _uiOptions;
				UIOptions uiOptionsNew = value;
				if (uiOptionsOld != uiOptionsNew)
				{
					_uiOptions = value;
					attachProperty(value);
				}
			}
		}
		/// <summary>
		/// Internal usage only
		/// </summary>
		public DeviceModes DeviceMode
		{
			get
			{
				return _deviceMode;
			}
			set
			{
				DeviceModes deviceModeOld = _deviceMode;
				DeviceModes deviceModeNew = value;
				if (deviceModeOld != deviceModeNew)
				{
					_deviceMode = value;
					attachProperty(value);
				}
			}
		}
		/// <summary>
		/// Gets or sets a color Palette.
		/// </summary>
		public ColorPalette ColorPalette
		{
			get
			{
				return _colorPalette;
			}
			set
			{
				ColorPalette old = _colorPalette;
				ColorPalette nw = value;
				if (old != nw)
				{
					_colorPalette = value;
					// Series must exist before a palette is set, because every series is asked to
					// refresh its custom properties; a null Series collection would throw here.
					foreach (Series ser in this.Series)
					{
						ser.RefreshCustomProperties();
					}
					attachProperty(value);
				}
			}
		}
		/// <summary>
		/// Gets CultureInfo.
		/// </summary>
		public System.Globalization.CultureInfo Culture
		{
			get
			{
				// Depends on the control passed to the constructor; a holder built without one
				// cannot answer this.
				return control.GetCultureInfo();
			}
		}
		#endregion

		#region private props

		private BackdropItem _backdrop;
		private Border _border;
		private Line _seriesLine;
		private SeriesCollection _seriesColl;
		private ChartAreasCollection _chartAreaColl;
		private bool _autoRefresh;
		private UIOptions _uiOptions;
		private DeviceModes _deviceMode;
		private GridLayout _gridLayout;
		private LegendsCollection _legendColl;
		private TitlesCollection _titleColl;
		private ColorPalette _colorPalette;
		#endregion

	}
}
