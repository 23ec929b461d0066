/*
 * Wraps a chart engine in a Windows Forms control, passing almost every chart property, data,
 * initialization and persistence call straight to one shared SharpGraphCore instance. Painting
 * builds a canvas from an optional factory, or a GDI canvas by default, and lets the engine draw
 * it. The engine returns an image map, which later hit tests and design-mode mouse routing use to
 * find the shape under the pointer and call its handler. When the engine raises its dirty event,
 * the control repaints. Commands, context menus and XML save and load open designer dialogs or
 * rebuild content, bracketing changes with the attached designer's changing and changed
 * notifications.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Exchange;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using GrapeCity.ActiveReports.Chart.Win.Internal;

namespace GrapeCity.ActiveReports.Chart.Win
{
	/// <summary>
	/// The control is sealed and hidden from the toolbox. Its own state is mostly the paint result
	/// (the image map) and the mouse-tracking pair of current handler and arguments; chart content
	/// lives in the engine.
	/// </summary>
	[ToolboxItem(false)]
	[Designer(typeof(ChartDesigner), typeof (IDesigner))]
	public sealed class SharpGraph : Control, ISupportInitialize, ISharpGraph
	{
		/// <summary>
		/// Engine that owns all chart content. It is injected or created once in the constructor
		/// and never replaced, so every forwarding member reads the same instance.
		/// </summary>
		private readonly SharpGraphCore _engine;
		/// <summary>
		/// Optional factory for the drawing canvas. While it is null, both DrawContent and OnPaint
		/// fall back to a GDI canvas over the supplied Graphics.
		/// </summary>
		private Func<System.Drawing.Graphics, Canvas> _canvasFactory;
		private IChartDesigner _currentDesigner;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetCanvasFactory(Func<System.Drawing.Graphics, Canvas> canvasFactory)
		{
			this._canvasFactory = canvasFactory;
		}

		internal Func<System.Drawing.Graphics, Canvas> CanvasFactory => this._canvasFactory;

		private System.Drawing.Font _defaultFont = DefaultFontFactory.GetDefaultWinFormsFont(9f, System.Drawing.FontStyle.Regular);
		/// <summary>
		/// One tooltip component bound to this control. SetTooltipText replaces its text rather
		/// than creating a new tooltip.
		/// </summary>
		private ToolTip _ttipRect;
		/// <summary>
		/// Shape map from the most recent OnPaint. It stays null until the first paint, so hit
		/// testing, context menus and mouse routing do nothing before then.
		/// </summary>
		private ImageMap _imageMap;
		/// <summary>
		/// Backing value for IsRegistryCheckDisabled. When true, IsARDeveloper returns false
		/// without reading the registry.
		/// </summary>
		private bool _trustedSource;
		public object ParentHost;
		/// <summary>
		/// Handler of the shape the pointer is over, or the one that keeps receiving events while
		/// the mouse is captured. It is always set and cleared together with _currentHandlerArgs.
		/// </summary>
		private IMouseHandler _currentHandler;
		private GraphMouseEventArgs _currentHandlerArgs;
		/// <summary>
		/// Hover timer, armed only when the pointer enters a new handler. The tick disables it
		/// again, so each entry produces at most one hover call.
		/// </summary>
		private System.Windows.Forms.Timer _hoverTimer = new System.Windows.Forms.Timer();

		public System.Globalization.CultureInfo GetCultureInfo()
		{
			return _engine.GetCultureInfo();
		}

		[Browsable(false)]
		public void SetCultureProvider(Func<System.Globalization.CultureInfo> provider)
		{
			_engine.SetCultureProvider(provider);
		}

		public SharpGraph(SharpGraphCore graph = null)
		{
			// The subscription lets changes in the engine trigger DrawSetDirty, which invalidates
			// the control so it repaints.
			_engine = graph ?? new SharpGraphCore();
			_engine.SetDirtyFired += DrawSetDirty;
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			UpdateStyles();
			// Assigns the base property, because the overridden BackColor setter below discards
			// every value.
			base.BackColor = Color.Transparent;
			_hoverTimer.Enabled = false;
			_hoverTimer.Tick += HoverTimerTick;
			_ttipRect = new ToolTip();
			_ttipRect.Active = true;
			_ttipRect.ShowAlways = false;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object DataSourceDirect
		{
			get { return _engine.DataSourceDirect; }
			set { _engine.DataSourceDirect = value; }
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[GraphXmlNonSerializable]
		public IDictionary<object, string> RegisteredComponents => _engine.RegisteredComponents;

		protected override void Dispose(bool disposing)
		{
			_engine.Dispose(disposing);
			base.Dispose(disposing);
		}

		public void RefreshData()
		{
			_engine.RefreshData();
		}

		public void SetTooltipText(String text)
		{
			_ttipRect.SetToolTip(this, text);
		}

		public void DrawContent(System.Drawing.Graphics graphics, Rectangle rectangle)
		{
			// The canvas is disposed after drawing only if it implements IDisposable, whichever
			// way it was created.
			var exc = _canvasFactory?.Invoke(graphics) ?? new GrapeCity.ActiveReports.Chart.Graphics.Devices.CanvasGdi(graphics);
			_engine.DrawContent(exc, rectangle);
			(exc as IDisposable)?.Dispose();
		}

		/// <summary>
		/// Paints the chart into the client rectangle and keeps the returned image map for later
		/// mouse hit tests.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			// Double buffering is switched on only while the backdrop has transparency. It is
			// changed only when it differs, to avoid needless style updates on every paint.
			var buffered = GetStyle(ControlStyles.DoubleBuffer);
			var opaqueBackdrop = Backdrop.HasTransparency;
			if (buffered != opaqueBackdrop)
			{
				SetStyle(ControlStyles.DoubleBuffer, Backdrop.HasTransparency);
			}
			// The base paint runs only for a transparent backdrop, so parent content shows
			// through; an opaque backdrop is drawn entirely by the engine.
			if (Backdrop.HasTransparency)
			{
				base.OnPaint(pe);
			}
			var canvas = _canvasFactory?.Invoke(pe.Graphics) ?? new GrapeCity.ActiveReports.Chart.Graphics.Devices.CanvasGdi(pe.Graphics);
			_imageMap = _engine.SgDrawContent(canvas, ClientRectangle, GrapeCity.ActiveReports.Chart.Core.DrawParts.All);
			(canvas as IDisposable)?.Dispose();
		}

		/// <summary>
		/// Background painting is skipped for opaque backdrops because the engine covers the whole
		/// area, and skipping it avoids an extra fill before the chart.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			if (Backdrop.HasTransparency)
				base.OnPaintBackground(pe);
		}

		protected override void OnResize(EventArgs e)
		{
			// Marks the engine dirty before the base raises Resize; the ResizeRedraw style then
			// repaints the control at the new size.
			_engine.IsDirty = true;
			base.OnResize(e);
		}

		#region Properties

		[LocalizedDescription("Description_SharpGraph_Backdrop")]
		[LocalizedCategory("Category_Chart")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(BackdropItem), "(Default)")]
		public BackdropItem Backdrop { get { return _engine.Backdrop; } set { _engine.Backdrop = value; } }

		[LocalizedDescription("Description_SharpGraph_Border")]
		[LocalizedCategory("Category_Chart")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Border), "(Default)")]
		public Border Border { get { return _engine.Border; } set { _engine.Border = value; } }

		[LocalizedDescription("Description_SharpGraph_Titles")]
		[LocalizedCategory("Category_Chart")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TitlesCollection Titles => _engine.Titles;

		[LocalizedDescription("Description_SharpGraph_Series")]
		[LocalizedCategory("Category_Chart")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public SeriesCollection Series => _engine.Series;

		[LocalizedDescription("Description_SharpGraph_DataSource")]
		[LocalizedCategory("Category_Chart")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(null)]
		[TypeConverter(typeof(SharpGraphCore.DataSourceConverter))]
		[GraphXmlNonSerializable]
		public Object DataSource
		{
			get { return _engine.DataSource; }
			set { _engine.DataSource = value; }
		}


		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SaveCredentials(string username, string password)
		{
			_engine.SaveCredentials(username, password);
		}

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_ChartAreas")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ChartAreasCollection ChartAreas => _engine.ChartAreas;

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_GridLayout")]
		[DefaultValue(typeof(GridLayout), "1; 1")]
		public GridLayout GridLayout { get { return _engine.GridLayout; } set { _engine.GridLayout = value; } }

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_Legends")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public LegendsCollection Legends => _engine.Legends;

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_AutoRefresh")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(true)]
		public bool AutoRefresh { get { return _engine.AutoRefresh; } set { _engine.AutoRefresh = value; } }

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_UIOptions")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(UIOptions.None)]
		public UIOptions UIOptions { get { return _engine.UIOptions; } set { _engine.UIOptions = value; } }

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_DeviceMode")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(DeviceModes.None)]
		public DeviceModes DeviceMode { get { return _engine.DeviceMode; } set { _engine.DeviceMode = value; } }

		[Browsable(false)]
		[DefaultValue(null)]
		[GraphXmlNonSerializable]
		public ICustomBorderDrawer ChartCustomBorderDrawer { get { return _engine.ChartCustomBorderDrawer; } set { _engine.ChartCustomBorderDrawer = value; } }

		[Browsable(false)]
		[DefaultValue(null)]
		[GraphXmlNonSerializable]
		public ICustomBorderDrawer AreaCustomBorderDrawer { get { return _engine.AreaCustomBorderDrawer; } set { _engine.AreaCustomBorderDrawer = value; } }

		[LocalizedCategory("Category_Chart")]
		[LocalizedDescription("Description_SharpGraph_ColorPalette")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(ColorPalette), "Default")]
		[TypeConverter(typeof(ColorPaletteTypeConverter))]
		public ColorPalette ColorPalette
		{
			get { return _engine.ColorPalette; }
			set { _engine.ColorPalette = value; }
		}

		#endregion

		[Browsable(false)]
		public bool IsDesignMode
		{
			get { return _engine.IsDesignMode; }
			set { _engine.IsDesignMode = value; }
		}

		public void SetDesignMode(bool isDesignMode)
		{
			_engine.IsDesignMode = isDesignMode;
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IChartDesigner CurrentDesigner
		{
			// Attaching a designer turns design mode on and setting null turns it off. Because of
			// this, mouse routing and context menus follow whether a designer is present.
			get => _currentDesigner;
			set
			{
				_currentDesigner = value;
				_engine.IsDesignMode = _currentDesigner != null;
			}
		}

		/// <summary>
		/// The getter reports Transparent whenever the backdrop has transparency, otherwise the
		/// base color. The setter ignores every assigned value.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Color BackColor { get => Backdrop != null && Backdrop.HasTransparency ? Color.Transparent : base.BackColor; set { } }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue(null)]
		public string AccessibleDescription { get => base.AccessibleDescription; set => base.AccessibleDescription = value; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DefaultValue(null)]
		public string AccessibleName { get => base.AccessibleName; set => base.AccessibleName = value; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public AccessibleRole AccessibleRole { get => base.AccessibleRole; set => base.AccessibleRole = value; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override System.Drawing.Image BackgroundImage { get => base.BackgroundImage; set => base.BackgroundImage = value; }

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public override System.Drawing.Font Font { get => _defaultFont; set => _defaultFont = value; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override Color ForeColor { get => base.ForeColor; set => base.ForeColor = value; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override RightToLeft RightToLeft { get => base.RightToLeft; set => base.RightToLeft = value; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override string Text { get => base.Text; set => base.Text = value; }

		[LocalizedCategory("Category_Chart")]
		[GraphXmlNonSerializable]
		public override Cursor Cursor { get => base.Cursor; set => base.Cursor = value; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ImeMode ImeMode { get => base.ImeMode; set => base.ImeMode = value; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new bool CausesValidation { get => base.CausesValidation; set => base.CausesValidation = value; }

		#region XML

		public void WriteXml(XmlElement controlNode)
		{
			Exchange.Persistence.ToXml(this, controlNode, true);
		}

		public void ReadXml(XmlElement controlNode)
		{
			Exchange.Persistence.FromXml(this, controlNode);
		}

		/// <summary>
		/// Writes a 32-bit byte count followed by that many bytes of serialized XML, under a root
		/// element named "sg". GetBuffer can return an array longer than the data, so only Length
		/// bytes are written; for example, a 256-byte buffer holding 180 bytes writes 180 and then
		/// 180 bytes.
		/// </summary>
		public void QuickSave(BinaryWriter binWriter)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement rootNode = xmlDoc.CreateElement("sg");
			xmlDoc.AppendChild(rootNode);
			Exchange.Persistence.ToXml(this, rootNode, true);
			MemoryStream ms = new MemoryStream();
			using (ms)
			{
				xmlDoc.Save(ms);
				byte[] bytes = ms.GetBuffer();
				int length = (int) ms.Length;
				binWriter.Write(length);
				binWriter.Write(bytes, 0, length);
			}
		}

		/// <summary>
		/// Reads the format QuickSave writes: a 32-bit length, then exactly that many bytes parsed
		/// as XML. The document's first child is then loaded as the root element.
		/// </summary>
		public void QuickLoad(BinaryReader binReader)
		{
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver, external resources referenced by the XML are not fetched while
			// loading.
			xmlDoc.XmlResolver = null;
			int length = binReader.ReadInt32();
			using (MemoryStream ms = new MemoryStream(binReader.ReadBytes(length)))
			{
				xmlDoc.Load(ms);
			}
			XmlElement rootNode = xmlDoc.FirstChild as XmlElement;
			Exchange.Persistence.FromXml(this, rootNode);
		}

		#endregion

		internal IDesignerHost GetDesignerHost()
		{
			// Looks for a designer host through the control's own site first, then through the
			// site of ParentHost when that is a component. It returns null if neither provides
			// one.
			return (GetService(typeof (IDesignerHost)) as IDesignerHost) ??
				(ParentHost as IComponent)?.Site?.GetService(typeof(IDesignerHost)) as IDesignerHost;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void OnContextMenu(Point p)
		{
			if (_imageMap != null)
			{
				var sa = _imageMap.FindArea(p.X, p.Y);
				var handler = sa?.Handler as IMouseEnabled;
				var proxy = new ChartDesignerLauncher(this, null);
				if (handler != null)
					proxy.MouseEnabled = handler;
				else
					proxy.MouseEnabled = null;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearInvalidBindings()
		{
			_engine.ClearInvalidBindings();
		}

		internal bool IsRegistryCheckDisabled { get => _trustedSource; set => _trustedSource = value; }

        /// <summary>
        /// Returns false at once when the check is disabled. Otherwise it defaults to true, and
        /// only a present "Developer" value of 0 makes it false.
        /// </summary>
        private bool IsARDeveloper()
        {
            if (IsRegistryCheckDisabled)
            {
                return false;
            }
            bool result = true;
            try
            {
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\GrapeCity" + ProductInfo.ActiveReportsKey + @"\General"))
                {
                    if (key != null)
                    {
                        // A missing value is treated as 1. A value that is not an int throws here,
                        // the catch swallows the error, and result stays true.
                        result = ((int)key.GetValue("Developer", 1) != 0);
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

		/// <summary>
		/// Runs a UI command, raising the designer's changing notification before commands that
		/// alter content. The finally block then raises changed even when the command throws or a
		/// dialog is cancelled.
		/// </summary>
		public void DoCommand(UICommand command, params object[] parameters)
		{
			var changed = false;
			try
			{
				switch (command)
				{
					case UICommand.RefreshData:
						RefreshData();
						break;
					case UICommand.Clear:
						if (CurrentDesigner != null)
						{
							CurrentDesigner.RaiseChanging();
							// Setting changed here pairs each RaiseChanging with exactly one
							// RaiseChanged in the finally block.
							changed = true;
						}
						_engine.ResetContent();
						break;
					case UICommand.New:
						if (CurrentDesigner != null)
						{
							CurrentDesigner.RaiseChanging();
							changed = true;
						}
						// New reloads a default chart from a localized XML template after clearing
						// content. The wizard is shown afterwards only when IsARDeveloper returns
						// true.
						var xdoc = new XmlDocument();
						using (var stream = new StringReader(ControlTemplates.LocalizedText))
                        xdoc.Load(stream);
						_engine.ResetContent();
						Persistence.FromXml(this, xdoc.DocumentElement);
						if (IsARDeveloper())
						{
							var menuProxy = new ChartDesignerLauncher(this, null);
							menuProxy.ShowWizard(parameters);
						}
						break;
					case UICommand.OpenXml:
						if (CurrentDesigner != null)
						{
							// Changing is raised before the dialog opens, so cancelling it still
							// produces a changed notification with no actual change.
							CurrentDesigner.RaiseChanging();
							changed = true;
						}
						var dlgOpen = new OpenFileDialog();
						dlgOpen.Filter = string.Format(Globalization.strings.bnas);
						if (dlgOpen.ShowDialog() == DialogResult.OK)
						{
							// Content is reset before loading so no earlier series or areas remain
							// mixed with the file's contents.
							_engine.ResetContent();
							Persistence.FromXml(this, dlgOpen.FileName);
							_engine.TransferToCore(null);
						}
						break;
					case UICommand.SaveXml:
						// Saving does not modify the chart, so it raises no designer
						// notifications.
						var dlgSave = new SaveFileDialog();
						dlgSave.Filter = string.Format(Globalization.strings.bnas);
						if (dlgSave.ShowDialog() == DialogResult.OK)
						{
							var saveData = true;
							Persistence.ToXml(this, dlgSave.FileName, saveData);
						}
						break;
					case UICommand.Designer:
						if (CurrentDesigner != null)
						{
							CurrentDesigner.RaiseChanging();
							changed = true;
						}
						var menuProxyDesigner = new ChartDesignerLauncher(this, null);
						menuProxyDesigner.ShowChartDesigner(parameters);
						break;
					case UICommand.Wizard:
						if (CurrentDesigner != null)
						{
							CurrentDesigner.RaiseChanging();
							changed = true;
						}
						var menuProxyWizard = new ChartDesignerLauncher(this, null);
						menuProxyWizard.ShowWizard(parameters);
						break;
					default:
						// An unknown command throws; changed is still false, so the finally block
						// raises nothing.
						throw new InvalidEnumArgumentException(nameof(command), (int)command, typeof (UICommand));
				}
			}
			finally
			{
				if (changed)
					CurrentDesigner.RaiseChanged();
			}
		}

		/// <summary>
		/// Returns null when nothing has been painted yet, when no shape lies under (x, y), or when
		/// the shape's handler is not an Item. The item index is -1 when the shape has no draw
		/// parameters.
		/// </summary>
		public HitTest HitTest(int x, int y)
		{
			HitTest retval = null;
			if (_imageMap != null)
			{
				var sa = _imageMap.FindArea(x, y);
				if (sa != null)
				{
					int itemIndex = -1;
					var item = sa.Handler as Item;
					if (sa.DrawParams != null)
						itemIndex = sa.DrawParams.ItemIndex;
					if (item != null)
						retval = new HitTest(item, itemIndex);
				}
			}
			return retval;
		}

		/// <summary>
		/// Outside design mode only the base event runs. In design mode, a captured mouse keeps
		/// feeding the current handler; otherwise the shape under the pointer gets the move, and
		/// enter or leave calls are raised when the handler changes.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!_engine.IsDesignMode)
			{
				base.OnMouseMove(e);
				return;
			}
			if (Capture && _currentHandler != null && _currentHandlerArgs != null)
			{
				// During capture the original shape area is reused and the item index is -1, so a
				// drag continues against the shape where it started even if the pointer leaves it.
				var newargs = new GraphMouseEventArgs(this, _currentHandlerArgs.ShapeArea, e.Location,
												   e.Button == MouseButtons.Left, -1);
				_currentHandler.OnMouseMove(newargs);
			}
			else if (_imageMap != null)
			{
				// Find current area now. If there is some area under the mouse pointer, call OnMouseMove.
				// The OnMouseEnter will also be called if the area changed.
				IMouseHandler newHandler = null;
				ShapeArea foundArea = _imageMap.FindArea(e.X, e.Y);
				GraphMouseEventArgs gmea = null;
				if (foundArea != null)
				{
					int itemIndex = foundArea.DrawParams != null ? foundArea.DrawParams.ItemIndex : -1;

					gmea = new GraphMouseEventArgs(this, foundArea, e.Location, e.Button == MouseButtons.Left, itemIndex);
					newHandler = foundArea.Handler;

					newHandler.OnMouseMove(gmea);
				}

				var oldHandler = _currentHandler;
				var oldArgs = _currentHandlerArgs;
				if (foundArea == null)
				{
					_currentHandler = null;
					_currentHandlerArgs = null;
				}
				else
				{
					_currentHandler = newHandler;
					_currentHandlerArgs = gmea;
				}
				// Handlers are compared by reference, so moving between two shapes that share one
				// handler raises no leave or enter calls and does not restart the hover timer.
				if (!ReferenceEquals(newHandler, oldHandler))
				{
					// mouse moved from oldHandler to newHandler
					if (oldHandler != null)
						oldHandler.OnMouseLeave(oldArgs);

					if (newHandler != null)
					{
						newHandler.OnMouseEnter(gmea);
						// Restarts the hover countdown at 500 ms for the newly entered handler;
						// HoverTimerTick then sends one hover call if the pointer is still over a
						// handler.
						_hoverTimer.Interval = 500;
						_hoverTimer.Enabled = true;
					}
				}
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!_engine.IsDesignMode)
			{
				base.OnMouseDown(e);
				return;
			}
			if (Capture && _currentHandler != null && _currentHandlerArgs != null)
			{
				var newargs = new GraphMouseEventArgs(this, _currentHandlerArgs.ShapeArea, e.Location,
												   e.Button == MouseButtons.Left, -1);
				_currentHandler.OnMouseDown(newargs);
				// After the handler processes the press, a non-left button may open a context menu
				// at the press location.
				ShowContextMenu(_currentHandler, newargs);
			}
			else if (_imageMap != null)
			{
				var foundArea = _imageMap.FindArea(e.X, e.Y);
				if (foundArea != null)
				{
					var handler = foundArea.Handler;
					var itemIndex = foundArea.DrawParams != null ? foundArea.DrawParams.ItemIndex : -1;
					var gmea = new GraphMouseEventArgs(this, foundArea, e.Location, e.Button == MouseButtons.Left, itemIndex);
					handler.OnMouseDown(gmea);
					ShowContextMenu(handler, gmea);
				}
			}
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Shows a menu only for handlers that implement IMouseEnabled and only on a non-left
		/// button. It prefers the handler's own ContextMenuStrip and otherwise builds a default
		/// one.
		/// </summary>
		private void ShowContextMenu(IMouseHandler handler, GraphMouseEventArgs args)
		{
			var enabled = handler as IMouseEnabled;
			if (enabled == null)
				return;
			if (!args.IsLeftMouseButton)
			{
				var menu = enabled.ContextMenu as ContextMenuStrip ?? CreateContextMenu(this, enabled);
				if (menu != null)
					menu.Show(this, args.SourcePoint);
			}
		}

		private static ContextMenuStrip CreateContextMenu(SharpGraph self, IMouseEnabled enabled)
		{
			// Returns no menu at runtime unless UIOptions includes ContextMenus; in design mode a
			// menu is always built.
			if ((!self.IsDesignMode) && ((self.UIOptions & UIOptions.ContextMenus) == 0))				return null;
			ContextMenuStrip menu = new ContextMenuStrip();
			string name = GetTransformedName(enabled.GetType().Name);
			var proxy = new ChartDesignerLauncher(self, enabled);
			menu.Items.Add(string.Format(Globalization.strings.bmio, name), null, proxy.CreateDesignerHandler());
			return menu;
		}

		/// <summary>
		/// Uses a localized display name from resources when one exists. Otherwise it inserts a
		/// space before each uppercase letter after the first, e.g. "ChartArea" becomes "Chart
		/// Area".
		/// </summary>
		private static string GetTransformedName(string name)
		{
			string result = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.ResourceManager.GetString(string.Format(GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bmxp, name));
			if (result != null && result.Length > 0) return result;					
			// A name of n characters gains at most n−1 spaces, so the maximum capacity of 2n
			// always fits the result.
			StringBuilder sb = new StringBuilder(name.Length, name.Length*2);
			foreach (char ch in name)
			{
				if (char.IsUpper(ch) && sb.Length > 0)
					sb.Append(' ');
				sb.Append(ch);
			}
			return sb.ToString();
		}

		private void HoverTimerTick(object sender, EventArgs e)
		{
			var timer = _hoverTimer;
			// The timer is stopped first so the hover fires once per entry rather than every
			// interval.
			timer.Enabled = false;
			if (_currentHandler != null && _currentHandlerArgs != null)
				_currentHandler.OnMouseHover(_currentHandlerArgs);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!_engine.IsDesignMode)
			{
				base.OnMouseUp(e);
				return;
			}
			if (Capture && _currentHandler != null && _currentHandlerArgs != null)
			{
				var newargs = new GraphMouseEventArgs(this, _currentHandlerArgs.ShapeArea, e.Location,
												   e.Button == MouseButtons.Left, -1);
				_currentHandler.OnMouseUp(newargs);
			}
			else if (_imageMap != null)
			{
				ShapeArea foundArea = _imageMap.FindArea(e.X, e.Y);
				if (foundArea != null)
				{
					int itemIndex = foundArea.DrawParams != null ? foundArea.DrawParams.ItemIndex : -1;

					IMouseHandler newHandler = foundArea.Handler;
					var gmea = new GraphMouseEventArgs(this, foundArea, e.Location, e.Button == MouseButtons.Left,
													   itemIndex);
					newHandler.OnMouseUp(gmea);
				}
			}
			base.OnMouseUp(e);
		}


		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (!_engine.IsDesignMode)
			{
				base.OnMouseWheel(e);
				return;
			}
			if (Capture && _currentHandler != null && _currentHandlerArgs != null)
			{
				var newargs = new GraphMouseEventArgs(this, _currentHandlerArgs.ShapeArea, e.Location,
													  e.Button == MouseButtons.Left, -1);
				_currentHandler.OnMouseWheel(newargs);
			}
			else if (_imageMap != null)
			{
				ShapeArea foundArea = _imageMap.FindArea(e.X, e.Y);
				if (foundArea != null)
				{
					int itemIndex = foundArea.DrawParams != null ? foundArea.DrawParams.ItemIndex : -1;

					IMouseHandler newHandler = foundArea.Handler;
					var gmea = new GraphMouseEventArgs(this, foundArea, e.Location, e.Button == MouseButtons.Left, itemIndex);
					newHandler.OnMouseWheel(gmea);
				}					
			}
			base.OnMouseWheel(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (!_engine.IsDesignMode)
			{
				base.OnMouseLeave(e);
				return;
			}
			// The current handler is released only when the mouse is not captured with stored
			// arguments. During a drag the handler is kept so events still reach it after the
			// pointer leaves.
			if (_currentHandler != null && !(Capture && _currentHandlerArgs != null))
			{
				IMouseHandler oldHandler = _currentHandler;
				GraphMouseEventArgs oldArgs = _currentHandlerArgs;
				// The fields are cleared before OnMouseLeave is called, so the handler sees the
				// control already detached from it.
				_currentHandler = null;
				_currentHandlerArgs = null;
				oldHandler.OnMouseLeave(oldArgs);
			}
			base.OnMouseLeave(e);
		}
		private EventHandler _setDirtyHandler;

		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public event EventHandler SetDirtyFired
		{
			// Adds the handler without a lock: it combines delegates and swaps the result in with
			// CompareExchange, retrying if another thread changed the field since it was read.
			add
			{
				EventHandler eh;
				EventHandler eventHandler = _setDirtyHandler;
				do
				{
					eh = eventHandler;
					EventHandler v2 = (EventHandler) Delegate.Combine(eh, value);
					eventHandler = Interlocked.CompareExchange(ref _setDirtyHandler, v2, eh);
				} while (eventHandler != eh);
			}
			// Removal uses the same compare-and-swap retry loop as add.
			remove
			{
				EventHandler eh;
				EventHandler eventHandler = _setDirtyHandler;
				do
				{
					eh = eventHandler;
					EventHandler v2 = (EventHandler) Delegate.Remove(eh, value);
					eventHandler = Interlocked.CompareExchange(ref _setDirtyHandler, v2, eh);
				} while (eventHandler != eh);
			}
		}

		/// <summary>
		/// Raises SetDirtyFired only when f is true; passing false does nothing.
		/// </summary>
		public void SetDirty(Boolean f)
		{
			if (f)
			{
				_setDirtyHandler?.Invoke(this, new EventArgs());
			}
		}

		public void BeginInit()
		{
			_engine.BeginInit();
		}

		public void EndInit()
		{
			_engine.EndInit();
		}

		public void FixReferences()
		{
			_engine.FixReferences();
		}

		public void TransferToCore(Object engine)
		{
			_engine.TransferToCore(engine);
		}

		void ISharpGraph.Invalidate()
		{
			Invalidate();
		}

		/// <summary>
		/// Invalidates only when a window handle exists and the control is not disposed, so engine
		/// changes before creation or after disposal are ignored.
		/// </summary>
		void DrawSetDirty(object sender, EventArgs e)
		{
			if (IsHandleCreated && !IsDisposed)
			{
				Invalidate();
			}
		}

		/// <summary>
		/// A designer that can be attached through CurrentDesigner. DoCommand brackets content
		/// changes with RaiseChanging and RaiseChanged.
		/// </summary>
		public interface IChartDesigner : IDesigner, IDisposable
		{
			void RaiseChanging();
			void RaiseChanged();
		}
	}
}
