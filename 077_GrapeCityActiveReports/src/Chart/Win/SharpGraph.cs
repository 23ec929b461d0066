/*
 * Hosts a chart in a Windows Forms control: nearly every chart property and method forwards to one
 * SharpGraphCore held in _graph, and the core's dirty notifications become Invalidate calls.
 * OnPaint wraps the paint Graphics in a Canvas, taken from an optional factory or else a GDI
 * canvas, and keeps the ImageMap the core returns. That image map drives HitTest, the context menu
 * and the design-mode mouse routing, which tracks the element under the pointer in prevHandler and
 * prevCme. DoCommand runs UI commands and brackets content changes with the current designer's
 * Changing and Changed calls. State round-trips as XML, either into an element or as a
 * length-prefixed binary blob.
 */
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Chart.Exchange;
using GrapeCity.ActiveReports.Chart.Framework;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Graphics.Devices;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using GrapeCity.ActiveReports.Chart.Win.Internal;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace GrapeCity.ActiveReports.Chart.Win
{
	[ToolboxItem(false)]
	[Designer(typeof(ChartDesigner), typeof(System.ComponentModel.Design.IDesigner))]
	public sealed class SharpGraph : Control, ISupportInitialize, ISharpGraph
	{
		/// <summary>
		/// Holds all chart content and settings; the public chart properties below only forward to
		/// it, so the control itself holds little chart state.
		/// </summary>
		private readonly SharpGraphCore _graph;

		/// <summary>
		/// Optional Canvas factory; when null, or when it returns null, painting falls back to a
		/// CanvasGdi over the same Graphics.
		/// </summary>
		private Func<System.Drawing.Graphics, Canvas> _canvasFactory;

		private ToolTip systemTooltip;

		/// <summary>
		/// Shape areas from the most recent OnPaint, in client coordinates. It stays null until the
		/// first paint, and until then HitTest returns null and the mouse handlers skip hit
		/// testing.
		/// </summary>
		private ImageMap _imageMap;

		/// <summary>
		/// Fallback source for a designer host: GetDesignerHost asks this object's site when the
		/// control's own services give none.
		/// </summary>
		public object ParentHost;

		/// <summary>
		/// Handler of the element last found under the pointer in design mode. The mouse handlers
		/// and the hover timer share it with prevCme, and the two are set and cleared together.
		/// </summary>
		private IMouseHandler prevHandler;

		/// <summary>
		/// Event arguments last sent to prevHandler; reused for hover and leave calls, and its
		/// ShapeArea is reused while the mouse is captured.
		/// </summary>
		private GraphMouseEventArgs prevCme;

		public System.Globalization.CultureInfo GetCultureInfo()
		{
			return _graph.GetCultureInfo();
		}

		[Browsable(false)]
		public void SetCultureProvider(Func<System.Globalization.CultureInfo> provider)
		{
			_graph.SetCultureProvider(provider);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetCanvasFactory(Func<System.Drawing.Graphics, Canvas> canvasFactory)
		{
			_canvasFactory = canvasFactory;
		}

		internal Func<System.Drawing.Graphics, Canvas> CanvasFactory
		{
			get { return _canvasFactory; }
		}

		/// <summary>
		/// Fires once per element entered, because MouseHoverTimer disables it on the first tick.
		/// </summary>
		private Timer hoverTimer = new Timer();

		public SharpGraph(SharpGraphCore graph = null)
		{
			// A caller-supplied core is used as is, so several wrappers could share one core;
			// otherwise a fresh core is made.
			_graph = graph ?? new SharpGraphCore();
			_graph.SetDirtyFired += (sender, args) =>
			{
				// Dirty notifications can arrive before the window exists or after disposal; in
				// those states no repaint is requested.
				if (IsHandleCreated && !IsDisposed)
				{
					Invalidate();
				}
			};

			// Continuous resizing needs redraw.
			SetStyle(ControlStyles.ResizeRedraw, true);
			// Tell the Control class to use OnPaint to handle the paint events.
			SetStyle(ControlStyles.UserPaint, true);
			// Prevent the background from being erased so that transparent background can be realized.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			// Enable transparent background.
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			// Applies the SetStyle flags above to the window.
			UpdateStyles();

			// Dithering bug can be seen if the background color
			// is not set to transparent.
			base.BackColor = Color.Transparent;

			hoverTimer.Enabled = false;
			hoverTimer.Tick += MouseHoverTimer;

			systemTooltip = new ToolTip();
			systemTooltip.Active = true;
			systemTooltip.ShowAlways = false;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object DataSourceDirect
		{
			get    { return _graph.DataSourceDirect; }
			set    { _graph.DataSourceDirect = value; }
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[GraphXmlNonSerializable]
		public IDictionary<object, string> RegisteredComponents
		{
			get { return _graph.RegisteredComponents; }
		}

		protected override void Dispose(bool disposing)
		{
			// The core is released before the base control so its resources go whether or not the
			// handle still exists.
			_graph.Dispose(disposing);
			base.Dispose(disposing);
		}

		public void RefreshData()
		{
			_graph.RefreshData();
		}

		/// <summary>
		/// Sets the text shown in the system tooltip of this control.
		/// </summary>
		public void SetTooltipText(string text)
		{
			systemTooltip.SetToolTip(this, text);
		}

		/// <summary>
		/// Draws the chart content to the specified graphic context at
		/// the specified rectangle.
		/// </summary>
		/// <param name="graphics">The graphic context.</param>
		/// <param name="rectangle">The target rectangle.</param>
		public void DrawContent(System.Drawing.Graphics graphics, Rectangle rectangle)
		{
			// Draws to any Graphics, such as a printer or bitmap, and unlike OnPaint it leaves
			// _imageMap untouched, so hit testing still reflects the on-screen drawing.
			Canvas canvas = CanvasFactory?.Invoke(graphics) ?? new CanvasGdi(graphics);
			_graph.DrawContent(canvas, rectangle);
			(canvas as IDisposable)?.Dispose();
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// Double buffering is switched on only while the backdrop has transparency, and the
			// style is set only when it differs from the current one.
			if (GetStyle(ControlStyles.DoubleBuffer) != Backdrop.HasTransparency)
			{
				SetStyle(ControlStyles.DoubleBuffer, Backdrop.HasTransparency);
			}
			if (Backdrop.HasTransparency)
			{
				// With a transparent backdrop the base paint runs first, and OnPaintBackground
				// lets the base background show through beneath the chart.
				base.OnPaint(pe);
			}

			System.Drawing.Graphics graphics = pe.Graphics;

			Canvas canvas = CanvasFactory?.Invoke(graphics) ?? new CanvasGdi(graphics);
			// The image map returned here is what HitTest and the mouse handlers search, so each
			// repaint refreshes the clickable regions.
			_imageMap = _graph.SgDrawContent(canvas, ClientRectangle, DrawParts.All);
			(canvas as IDisposable)?.Dispose();
		}

		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			if (Backdrop.HasTransparency)
			{
				base.OnPaintBackground(pe);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// Marks the core dirty so the next paint recomputes layout for the new size;
			// ResizeRedraw then triggers that paint.
			_graph.IsDirty = true;
			base.OnResize(e);
		}

		[LocalizedDescription("Description_SharpGraph_Backdrop")]
		[LocalizedCategory("Category_Chart")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(BackdropItem), "(Default)")]
		public BackdropItem Backdrop
		{
			get => _graph.Backdrop;
			set => _graph.Backdrop = value;
		}

		[LocalizedDescription("Description_SharpGraph_Border")]
		[LocalizedCategory("Category_Chart")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Border), "(Default)")]
		public Border Border
		{
			get => _graph.Border;
			set => _graph.Border = value;
		}

		[LocalizedDescription("Description_SharpGraph_Titles")]
		[LocalizedCategory("Category_Chart")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TitlesCollection Titles => _graph.Titles;

		[LocalizedDescription("Description_SharpGraph_Series")]
		[LocalizedCategory("Category_Chart")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SeriesCollection Series => _graph.Series;

		[LocalizedDescription("Description_SharpGraph_DataSource")]
		[LocalizedCategory("Category_Chart")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(null)]
		[TypeConverter(typeof(SharpGraphCore.DataSourceConverter))]
		[GraphXmlNonSerializable]
		public object DataSource
		{
			get { return _graph.DataSource; }
			set { _graph.DataSource = value; }
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public void SaveCredentials(string username, string password)
		{
			_graph.SaveCredentials(username, password);
		}

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_ChartAreas")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ChartAreasCollection ChartAreas => _graph.ChartAreas;

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_GridLayout")]
		[DefaultValue(typeof(GridLayout), "1; 1")]
		public GridLayout GridLayout
		{
			get => _graph.GridLayout;
			set => _graph.GridLayout = value;
		}

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_Legends")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public LegendsCollection Legends => _graph.Legends;

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_AutoRefresh")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		public bool AutoRefresh
		{
			get => _graph.AutoRefresh;
			set => _graph.AutoRefresh = value;
		}

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_UIOptions")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(UIOptions.None)]
		public UIOptions UIOptions
		{
			get => _graph.UIOptions;
			set => _graph.UIOptions = value;
		}

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_DeviceMode")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(DeviceModes.None)]
		public DeviceModes DeviceMode
		{
			get => _graph.DeviceMode;
			set => _graph.DeviceMode = value;
		}

		internal bool HideWizard { get; set; }

		[Browsable(false)]
		[DefaultValue(null)]
		[GraphXmlNonSerializable]
		public ICustomBorderDrawer ChartCustomBorderDrawer
		{
			get { return _graph.ChartCustomBorderDrawer; }
			set { _graph.ChartCustomBorderDrawer = value; }
		}

		[Browsable(false)]
		[DefaultValue(null)]
		[GraphXmlNonSerializable]
		public ICustomBorderDrawer AreaCustomBorderDrawer
		{
			get { return _graph.AreaCustomBorderDrawer; }
			set { _graph.AreaCustomBorderDrawer = value; }
		}

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_ColorPalette")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(ColorPalette), "Default")]
		[TypeConverter(typeof(ColorPaletteTypeConverter))]
		public ColorPalette ColorPalette
		{
			get { return _graph.ColorPalette; }
			set { _graph.ColorPalette = value; }
		}

		[Browsable(false)]
		public bool IsDesignMode
		{
			get
			{
				return _graph.IsDesignMode;
			}
			set
			{
				_graph.IsDesignMode = value;
			}
		}

		/// <summary>
		/// Designer notified around commands that change content in DoCommand; see CurrentDesigner.
		/// </summary>
		private IChartDesigner designer;

		public void SetDesignMode(bool isDesignMode)
		{
			// Only sets the core flag; CurrentDesigner also sets it, so a later assignment of
			// CurrentDesigner overrides this call.
			_graph.IsDesignMode = isDesignMode;
		}

		/// <summary>
		/// Current VS designer to raise Changing/Changed events per Undo/Redo support
		/// Used by properties editors etc. But may be used for any designer code
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IChartDesigner CurrentDesigner
		{
			get
			{
				return designer;
			}
			set
			{
				// Design mode follows the designer: assigning null switches design mode off, and
				// with it the design-mode mouse handling and the design-mode default context menu.
				designer = value;
				_graph.IsDesignMode = designer != null;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Color BackColor
		{
			get
			{
				// Reports Transparent while the backdrop has transparency, so the parent
				// background shows through; otherwise the base color.
				if (Backdrop != null)
				{
					if (Backdrop.HasTransparency)
					{
						return Color.Transparent;
					}
				}
				return base.BackColor;
			}
			set
			{
			}
		}

		[Browsable(false)]
		[DefaultValue(null)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new string AccessibleDescription
		{
			get
			{
				return base.AccessibleDescription;
			}
			set
			{
				base.AccessibleDescription = value;
			}
		}

		[Browsable(false)]
		[DefaultValue(null)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new string AccessibleName
		{
			get
			{
				return base.AccessibleName;
			}
			set
			{
				base.AccessibleName = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new AccessibleRole AccessibleRole
		{
			get
			{
				return base.AccessibleRole;
			}
			set
			{
				base.AccessibleRole = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Image BackgroundImage
		{
			get
			{
				return base.BackgroundImage;
			}
			set
			{
				base.BackgroundImage = value;
			}
		}

		/// <summary>
		/// Kept in this control's own field and not passed to the base Font, so the base control's
		/// font stays unchanged by this property.
		/// </summary>
		private Font _font = DefaultFontFactory.GetDefaultWinFormsFont(9f, FontStyle.Regular);

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Font Font
		{
			get
			{
				return _font;
			}
			set
			{
				_font = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				base.ForeColor = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override RightToLeft RightToLeft
		{
			get
			{
				return base.RightToLeft;
			}
			set
			{
				base.RightToLeft = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		[LocalizedCategory("Category_Chart")]
		[GraphXmlNonSerializable]
		public override Cursor Cursor
		{
			get
			{
				return base.Cursor;
			}
			set
			{
				base.Cursor = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new ImeMode ImeMode
		{
			get
			{
				return base.ImeMode;
			}
			set
			{
				base.ImeMode = value;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new bool CausesValidation
		{
			get
			{
				return base.CausesValidation;
			}
			set
			{
				base.CausesValidation = value;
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
		/// Writes a 32-bit byte count followed by the UTF XML bytes, the layout that QuickLoad
		/// reads back.
		/// </summary>
		public void QuickSave(BinaryWriter binWriter)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("SharpGraph");
			doc.AppendChild(root);
			Persistence.ToXml(this, root, true);
			MemoryStream ms = new MemoryStream();
			doc.Save(ms);
			// GetBuffer can return more bytes than were written, so only the first ms.Length bytes
			// are written after the count.
			byte[] b = ms.GetBuffer();
			int Length = (int)ms.Length;
			binWriter.Write(Length);
			binWriter.Write(b, 0, Length);
		}

		public void QuickLoad(BinaryReader binReader)
		{
			XmlDocument doc = new XmlDocument();

			// Reads the count written by QuickSave and then exactly that many bytes; ReadBytes
			// returns fewer if the stream ends early.
			int nSize = binReader.ReadInt32();
			byte[] data = binReader.ReadBytes(nSize);

			XmlReaderSettings settings = new XmlReaderSettings();
			// DTDs are refused and no resolver is set, so the loaded XML cannot pull in external
			// entities or resources.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;

			using (var reader = XmlReader.Create(new MemoryStream(data), settings))
			{
				doc.Load(reader);
				// The root is taken as the document's first child, matching the single root
				// element QuickSave creates.
				XmlElement root = doc.FirstChild as XmlElement;
				Persistence.FromXml(this, root);
			}
		}

		internal System.ComponentModel.Design.IDesignerHost GetDesignerHost()
		{
			// Tries the control's own site first, then ParentHost's site; returns null when
			// neither offers an IDesignerHost.
			var designerHost = this.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;

			if (designerHost == null)
			{
				var component = ParentHost as System.ComponentModel.IComponent;
				if (component != null)
				{
					if (component.Site != null)
					{
						designerHost = component.Site.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
					}
				}
			}
			return designerHost;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void OnContextMenu(Point p)
		{
			// Does nothing before the first paint, because no image map exists to hit test.
			if (_imageMap != null)
			{
				ShapeArea fa = _imageMap.FindArea(p.X, p.Y);
				GrapeCity.ActiveReports.Chart.Win.Internal2.DesignerLauncher dcc = new GrapeCity.ActiveReports.Chart.Win.Internal2.DesignerLauncher(this, null);
				if (fa != null)
				{
					// Only elements implementing IMouseEnabled become the launcher's item; a hit
					// on any other element, or on no element, gives a null item.
					IMouseEnabled ds = fa.Handler as IMouseEnabled;
					if (ds != null)
						dcc.Item = ds;
					else
						dcc.Item = null;
				}
				else
					dcc.Item = null;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearInvalidBindings()
		{
			_graph.ClearInvalidBindings();
		}

		private bool isWizardAutoStart()
		{
			// HideWizard wins over the registry setting.
			if (HideWizard)
				return false;
			// Defaults to true, so a missing key, a missing value or any error while reading gives
			// auto start.
			bool b = true;
			try
			{
				using (RegistryKey k =
					Registry.CurrentUser.OpenSubKey(@"SOFTWARE\"
						+ GrapeCity.ActiveReports.Chart.Win.Internal2.RegistryKeys.ActiveReportsKey
						+ @"\Windows"))
				{
					if (k != null)
					{
						// The value is read as an int with a default of 1; any nonzero value
						// enables auto start, and a non-int value throws and falls through to the
						// default.
						b = ((int)k.GetValue("AutoRunWizard", 1)) != 0;
					}
				}
			}
			catch (Exception)
			{ }
			return b;
		}

		public void DoCommand(UICommand command, params object[] parameters)
		{
			// Set only by commands that raised Changing, so the finally block pairs every Changing
			// with one Changed, even when the command throws.
			var designerChanged = false;
			try
			{
				switch (command)
				{
				case UICommand.RefreshData:
					RefreshData();
					break;

				// Clears the content without loading a template, unlike New below.
				case UICommand.Clear:
					if (CurrentDesigner != null)
					{
						CurrentDesigner.RaiseChanging();
						designerChanged = true;
					}

					_graph.ResetContent();
					break;

				case UICommand.New:
					if (CurrentDesigner != null)
					{
						CurrentDesigner.RaiseChanging();
						designerChanged = true;
					}

					// The default template is parsed with DTDs refused and no resolver, like
					// QuickLoad.
					XmlDocument doc = new XmlDocument();
					XmlReaderSettings settings = new XmlReaderSettings();
					settings.DtdProcessing = DtdProcessing.Prohibit;
					settings.XmlResolver = null;
					using (var reader = XmlReader.Create(new StringReader(ControlTemplates.DefaultTemplate), settings))
						doc.Load(reader);

					// Content is reset before the template loads, so the template replaces the
					// chart rather than merging into it.
					_graph.ResetContent();
					GrapeCity.ActiveReports.Chart.Exchange.Persistence.FromXml(this, doc.DocumentElement);
					if (isWizardAutoStart())
					{
						GrapeCity.ActiveReports.Chart.Win.Internal2.DesignerLauncher dcc = new GrapeCity.ActiveReports.Chart.Win.Internal2.DesignerLauncher(this, null);
						dcc.DisplayWizardForm(parameters);
					}
					break;

				case UICommand.OpenXml:
					// Changing is raised before the dialog, so cancelling still produces a
					// matching Changed with no content change.
					if (CurrentDesigner != null)
					{
						CurrentDesigner.RaiseChanging();
						designerChanged = true;
					}

					OpenFileDialog od = new OpenFileDialog();
					od.Filter = String.Format(strings.SharpGraphFileFilter);
					if (od.ShowDialog() == DialogResult.OK)
					{
						_graph.ResetContent();
						GrapeCity.ActiveReports.Chart.Exchange.Persistence.FromXml(this, od.FileName);
						_graph.TransferToCore(null); // should run here, because format processed during xml load. !!!!!!!
					}
					break;

				case UICommand.SaveXml:
					// Saving leaves the content unchanged, so no designer notifications are
					// raised.
					SaveFileDialog sd = new SaveFileDialog();
					sd.Filter = String.Format(strings.SharpGraphFileFilter);
					if (sd.ShowDialog() == DialogResult.OK)
					{
						Boolean bExcel = true;
						bool bSaveFormulas = true;
						bSaveFormulas = bExcel;
						GrapeCity.ActiveReports.Chart.Exchange.Persistence.ToXml(
							this, sd.FileName, bSaveFormulas);
					}
					break;

				case UICommand.Designer:
					if (CurrentDesigner != null)
					{
						CurrentDesigner.RaiseChanging();
						designerChanged = true;
					}

					GrapeCity.ActiveReports.Chart.Win.Internal2.DesignerLauncher dcc2 = new GrapeCity.ActiveReports.Chart.Win.Internal2.DesignerLauncher(this, null);
					dcc2.DisplayCustomizeForm(parameters);
					break;

				case UICommand.Wizard:
					if (CurrentDesigner != null)
					{
						CurrentDesigner.RaiseChanging();
						designerChanged = true;
					}

					GrapeCity.ActiveReports.Chart.Win.Internal2.DesignerLauncher dccx = new GrapeCity.ActiveReports.Chart.Win.Internal2.DesignerLauncher(this, null);
					dccx.DisplayWizardForm(parameters);
					break;

				default:
					// Unknown commands throw before any designer notification, so the finally
					// block raises nothing for them.
					throw new InvalidEnumArgumentException("command", (int)command, typeof(UICommand));
				} // switch ( command )
			}
			finally
			{
				if (designerChanged)
					CurrentDesigner.RaiseChanged();
			}
		}

		public HitTest HitTest(int x, int y)
		{
			// Returns null before the first paint, when no area lies under the point, or when the
			// area's handler is not an Item.
			HitTest retVal = null;
			if (_imageMap != null)
			{
				ShapeArea area = _imageMap.FindArea(x, y);
				if (area != null)
				{
					// Stays -1 when the area has no draw parameters, meaning no item within the
					// element.
					int item = -1;
					Item createItem = area.Handler as Item;
					if (area.DrawParams != null)
						item = area.DrawParams.ItemIndex;
					if (createItem != null)
					{
						retVal = new HitTest(createItem, item);
					}
				}
			}
			return retVal;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Outside design mode the chart elements get no mouse calls; only the base events are
			// raised.
			if (!_graph.IsDesignMode)
			{
				base.OnMouseMove(e);
				return;
			}

			// While the mouse is captured, moves go to the element already tracked, with its old
			// ShapeArea and item index -1, so a drag stays with that element even when the pointer
			// leaves its area.
			if (Capture && (prevHandler != null) & (prevCme != null))
			{
				GraphMouseEventArgs cme = new GraphMouseEventArgs(this, prevCme.ShapeArea,
					e.Location, (e.Button == MouseButtons.Left), -1);
				prevHandler.OnMouseMove(cme);
			}
			else if (_imageMap != null)
			{
				IMouseHandler newHandler = null;
				ShapeArea fa = _imageMap.FindArea(e.X, e.Y);
				GraphMouseEventArgs cme = null;
				if (fa != null)
				{
					int i = fa.DrawParams != null ? fa.DrawParams.ItemIndex : -1;
					cme = new GraphMouseEventArgs(this, fa,
						e.Location, (e.Button == MouseButtons.Left), i);
					newHandler = fa.Handler;
					// The element under the pointer gets the move before any enter or leave calls
					// below.
					newHandler.OnMouseMove(cme);
				}
				IMouseHandler oldHandler = prevHandler;
				GraphMouseEventArgs oldCme = prevCme;
				// The tracked state is updated before leave and enter are sent, so those handlers
				// already see the new element as current.
				if (fa != null)
				{
					prevHandler = newHandler;
					prevCme = cme;
				}
				else
				{
					prevHandler = null;
					prevCme = null;
				}
				// For example, moving from a legend to empty space sends leave to the legend and
				// clears the tracking; moving onto a title then sends enter to the title and arms
				// the 500 ms hover timer.
				if (!ReferenceEquals(newHandler, oldHandler))
				{
					if (oldHandler != null)
						oldHandler.OnMouseLeave(oldCme);
					if (newHandler != null)
					{
						newHandler.OnMouseEnter(cme);
						hoverTimer.Interval = 500;
						hoverTimer.Enabled = true;
					}
				}
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (_graph.IsDesignMode)
			{
				// Capture routes the press to the tracked element, as in OnMouseMove, and then it
				// may show a context menu.
				if (Capture && (prevHandler != null) & (prevCme != null))
				{
					GraphMouseEventArgs cme = new GraphMouseEventArgs(this, prevCme.ShapeArea,
						e.Location, (e.Button == MouseButtons.Left), -1);
					prevHandler.OnMouseDown(cme);
					OnShowContextMenu(prevHandler, cme);
				}
				else if (_imageMap != null)
				{
					ShapeArea fa = _imageMap.FindArea(e.X, e.Y);
					if (fa != null)
					{
						IMouseHandler newHandler = fa.Handler;
						int i = fa.DrawParams != null ? fa.DrawParams.ItemIndex : -1;
						GraphMouseEventArgs cme = new GraphMouseEventArgs(this, fa,
							e.Location, (e.Button == MouseButtons.Left), i);
						newHandler.OnMouseDown(cme);
						// The context menu is considered only after the element has handled the
						// press.
						OnShowContextMenu(newHandler, cme);
					}
				}
			}
			base.OnMouseDown(e);
		}

		private void OnShowContextMenu(IMouseHandler handler, GraphMouseEventArgs args)
		{
			// Only IMouseEnabled elements can carry a context menu.
			var item = handler as IMouseEnabled;
			if (item == null)
				return;

			// Menus open only for non-left buttons.
			if (args.IsLeftMouseButton)
				return;

			// The element's own menu is used when it is a ContextMenuStrip; otherwise a default
			// customize menu is built, which may be null.
			var contextMenu = item.ContextMenu as ContextMenuStrip ?? GetDefaultContextMenu(this, item);

			if (contextMenu == null)
				return;

			contextMenu.Show(this, args.SourcePoint);
		}

		private static ContextMenuStrip GetDefaultContextMenu(SharpGraph control, IMouseEnabled item)
		{
			var uiOptions = control.UIOptions;
			// The default menu is offered only when UIOptions has ContextCustomize or the control
			// is in design mode.
			if ((uiOptions & UIOptions.ContextCustomize) == 0)
			{
				if (!control.IsDesignMode)
					return null;
			}

			var contextMenu = new ContextMenuStrip();
			var label = GetLocalizedTypeName(item.GetType().Name);

			var handler = new DesignerLauncher(control, item);
			// The one menu item opens the customize form for this element through the launcher's
			// handler.
			contextMenu.Items.Add(string.Format(Globalization.strings.ContextMenuCustomize, label),
				null, handler.GetHandler());

			return contextMenu;
		}

		private static string GetLocalizedTypeName(string typeName)
		{
			// Looks up a resource string keyed by the type name; an empty or missing entry falls
			// back to splitting the name at capitals.
			var key = string.Format(Globalization.strings.LocalizedClassNameTemplate, typeName);
			var localizedTypeName = strings.ResourceManager.GetString(key);

			if (localizedTypeName != null && localizedTypeName.Length > 0)
				return localizedTypeName;

			// Spaces go before each capital except the first character, so "ChartArea" becomes
			// "Chart Area"; a name of n characters gains at most n-1 spaces, which fits the 2n
			// limit.
			var sb = new StringBuilder(typeName.Length, typeName.Length * 2);
			foreach (var ch in typeName)
			{
				if (char.IsUpper(ch) && sb.Length > 0)
					sb.Append(' ');
				sb.Append(ch);
			}

			return sb.ToString();
		}

		private void MouseHoverTimer(object sender, EventArgs e)
		{
			// Disabled first so the hover fires only once until a new element is entered.
			hoverTimer.Enabled = false;
			if (prevHandler != null)
			{
				if (prevCme != null)
				{
					prevHandler.OnMouseHover(prevCme);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (_graph.IsDesignMode)
			{
				// Releases go to the tracked element while the mouse is captured, so the element
				// that handled the press also sees the release.
				if (Capture && (prevHandler != null) & (prevCme != null))
				{
					GraphMouseEventArgs cme = new GraphMouseEventArgs(this, prevCme.ShapeArea,
						e.Location, (e.Button == MouseButtons.Left), -1);
					prevHandler.OnMouseUp(cme);
				}
				else if (_imageMap != null)
				{
					ShapeArea fa = _imageMap.FindArea(e.X, e.Y);
					if (fa != null)
					{
						int i = fa.DrawParams != null ? fa.DrawParams.ItemIndex : -1;
						IMouseHandler newHandler = fa.Handler;
						GraphMouseEventArgs cme = new GraphMouseEventArgs(this, fa,
							e.Location, (e.Button == MouseButtons.Left), i);
						newHandler.OnMouseUp(cme);
					}
				}
			}
			base.OnMouseUp(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (_graph.IsDesignMode)
			{
				// Wheel input follows the same routing as the other mouse handlers: the tracked
				// element while captured, otherwise the element under the pointer.
				if (Capture && (prevHandler != null) & (prevCme != null))
				{
					GraphMouseEventArgs cme = new GraphMouseEventArgs(this, prevCme.ShapeArea,
						e.Location, (e.Button == MouseButtons.Left), -1);
					prevHandler.OnMouseWheel(cme);
				}
				else if (_imageMap != null)
				{
					ShapeArea fa = _imageMap.FindArea(e.X, e.Y);
					if (fa != null)
					{
						int i = fa.DrawParams != null ? fa.DrawParams.ItemIndex : -1;
						IMouseHandler newHandler = fa.Handler;
						GraphMouseEventArgs cme = new GraphMouseEventArgs(this, fa,
							e.Location, (e.Button == MouseButtons.Left), i);
						newHandler.OnMouseWheel(cme);
					}
				}
			}
			base.OnMouseWheel(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (_graph.IsDesignMode)
			{
				// While the mouse is captured with a tracked element, leave is suppressed so a
				// drag outside the control keeps its target.
				if (!Capture || !((prevHandler != null) & (prevCme != null)))
				{
					if (prevHandler != null)
					{
						IMouseHandler oldHandler = prevHandler;
						GraphMouseEventArgs oldcme = prevCme;
						// Tracking is cleared before calling the handler, so the handler's own
						// code sees no current element.
						prevHandler = null;
						prevCme = null;
						oldHandler.OnMouseLeave(oldcme);
					}
				}
			}
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// Backing delegate for SetDirtyFired below; SetDirty raises it. It is separate from the
		/// core's SetDirtyFired event, which the constructor handles.
		/// </summary>
		private EventHandler setDirtyFiredHandler = null;

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public event EventHandler SetDirtyFired
		{
			add
			{
				EventHandler eventHandler;
				EventHandler eventHandlerIn = setDirtyFiredHandler;
				// Combines in a compare-and-swap loop: when another thread changed the delegate
				// between read and swap, the loop retries with the newer value, so no subscription
				// is lost without a lock.
				do
				{
					eventHandler = eventHandlerIn;
					EventHandler eventHandlerNext = (EventHandler)System.Delegate.Combine(eventHandler, value);
					eventHandlerIn = System.Threading.Interlocked.CompareExchange<EventHandler>(ref setDirtyFiredHandler, eventHandlerNext, eventHandler);
				} while ((object)eventHandlerIn != (object)eventHandler);
			}
			remove
			{
				EventHandler eventHandler;
				EventHandler eventHandlerIn = setDirtyFiredHandler;
				// Same retry loop as add, using Delegate.Remove.
				do
				{
					eventHandler = eventHandlerIn;
					EventHandler eventHandlerNext = (EventHandler)System.Delegate.Remove(eventHandler, value);
					eventHandlerIn = System.Threading.Interlocked.CompareExchange<EventHandler>(ref setDirtyFiredHandler, eventHandlerNext, eventHandler);
				} while ((object)eventHandlerIn != (object)eventHandler);
			}
		}

		public void SetDirty(bool f)
		{
			// Only true raises SetDirtyFired; false does nothing and does not clear anything.
			if (f == true)
			{
				if (setDirtyFiredHandler != null)
				{
					setDirtyFiredHandler(this, new EventArgs());
				}
			}
		}

		public void BeginInit()
		{
			// Forwards to the core; EndInit must follow, as with any ISupportInitialize.
			_graph.BeginInit();
		}

		public void EndInit()
		{
			_graph.EndInit();
		}

		public void FixReferences()
		{
			_graph.FixReferences();
		}

		public void TransferToCore(object engine)
		{
			// Passing null is the form OpenXml uses after loading a file.
			_graph.TransferToCore(engine);
		}

		void ISharpGraph.Invalidate()
		{
			// Explicit interface member, so callers holding an ISharpGraph can request a repaint
			// of this control.
			this.Invalidate();
		}

		/// <summary>
		/// Designer contract used by DoCommand: RaiseChanging is called before a content change and
		/// RaiseChanged after it, in pairs.
		/// </summary>
		public interface IChartDesigner : System.ComponentModel.Design.IDesigner, IDisposable
		{
			void RaiseChanging();
			void RaiseChanged();
		}
	}
}
