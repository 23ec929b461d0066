/*
 * A WinForms control that displays a chart held by a SharpGraphCore. Nearly every chart property,
 * and the refresh, init and dispose calls, are passed straight to that core. Each paint builds a
 * Canvas, from an injected factory or GDI, draws the core onto it, and keeps the returned image
 * map. In design mode the mouse overrides use that map to find the shape under the cursor and
 * route events to its handler, tracking the current handler for enter, leave, drag and hover.
 * DoCommand wraps each editing command in designer change notifications, and persistence goes
 * through Persistence as XML, either directly or as a length-prefixed blob.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Chart.Exchange;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;
using GrapeCity.ActiveReports.Chart.Win.Internal;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using LocalizedCategoryAttribute = GrapeCity.ActiveReports.Chart.Win.Internal2.LocalizedCategoryAttribute;
using LocalizedDescriptionAttribute = GrapeCity.ActiveReports.Chart.Win.Dpi.LocalizedDescriptionAttribute;
using Microsoft.Win32;

namespace GrapeCity.ActiveReports.Chart.Win
{
  [Designer(typeof(ChartDesigner), typeof(IDesigner))]
  [ToolboxItem(false)]
  public sealed class SharpGraph : Control, ISupportInitialize, ISharpGraph
  {
    /// <summary>
    /// Holds all chart state. It is supplied to the constructor or created there, and every chart
    /// property below reads and writes through it.
    /// </summary>
    private readonly SharpGraphCore _graph;
    /// <summary>
    /// Optional canvas factory. When it is null, DrawContent and OnPaint fall back to a CanvasGdi
    /// over the given Graphics.
    /// </summary>
    private Func<System.Drawing.Graphics, Canvas> _canvasFactory;
    /// <summary>
    /// Backing field for CurrentDesigner. Assigning a non-null designer also switches the core into
    /// design mode.
    /// </summary>
    private IChartDesigner designer;
    private ToolTip systemTooltip;
    /// <summary>
    /// Image map returned by the last OnPaint. It stays null until the first paint, and HitTest,
    /// OnContextMenu and the mouse overrides all search it, so they reflect the chart as it was
    /// last drawn.
    /// </summary>
    private ImageMap _imageMap;

    /// <summary>
    /// Host where the designer is located in.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
    public object ParentHost;

    public System.Globalization.CultureInfo GetCultureInfo()
    {
      return _graph.GetCultureInfo();
    }

    [Browsable(false)]
    public void SetCultureProvider(Func<CultureInfo> provider)
    {
      _graph.SetCultureProvider(provider);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void SetCanvasFactory(Func<System.Drawing.Graphics, Canvas> canvasFactory)
    {
      _canvasFactory = canvasFactory;
    }

    /// <summary>
    /// Lets other code in this assembly reuse the same canvas factory as this control.
    /// </summary>
    internal Func<System.Drawing.Graphics, Canvas> CanvasFactory => _canvasFactory;

    /// <summary>
    /// Backing store for the Font override. A value set on Font is kept here and never passed to
    /// the base Control.
    /// </summary>
    private Font _font = DefaultFontFactory.DefaultWinFormsFont;

    #region Constructor

    /// <summary>
    /// Creates an instance of SharpGraph
    /// </summary>
    public SharpGraph(SharpGraphCore graph = null)
    {
      // A null argument gets a fresh core, so _graph is never null after construction.
      _graph = graph ?? new SharpGraphCore();

      // Repaints when the core reports a change, but only once a window handle exists and the
      // control is not disposed.
      _graph.SetDirtyFired += (sender, args) =>
      {
        if (IsHandleCreated)
        {
          if (!IsDisposed)
            Invalidate();
        }
      };

      // UserPaint with AllPaintingInWmPaint routes all drawing through OnPaint and
      // OnPaintBackground. ResizeRedraw repaints the whole client area on resize.
      // SupportsTransparentBackColor is needed before Transparent may be assigned below.
      SetStyle(ControlStyles.ResizeRedraw, true);
      SetStyle(ControlStyles.UserPaint, true);
      SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      UpdateStyles();

      // Written to base directly because the overridden BackColor setter discards every value.
      base.BackColor = Color.Transparent;

      // The hover timer stays off until OnMouseMove enters a new handler. MouseHoverTimer turns it
      // off again, so each entry produces at most one hover.
      hoverTimer.Enabled = false;
      hoverTimer.Tick += MouseHoverTimer;


      // Starts with no text. SetTooltipText attaches the text to this control.
      systemTooltip = new ToolTip();
      systemTooltip.Active = true;
      systemTooltip.ShowAlways = false;
    }

    #endregion

    #region Properties

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public object DataSourceDirect
    {
      get { return _graph.DataSourceDirect; }
      set { _graph.DataSourceDirect = value; }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [GraphXmlNonSerializable]
    public System.Collections.Generic.IDictionary<object, string> RegisteredComponents => _graph.RegisteredComponents;

    #endregion

    #region Methods

    /// <summary>
    /// Clear up resources, and clean up Chart and its serie and points
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
      // The core is disposed first, then the Control itself.
      _graph.Dispose(disposing);
      base.Dispose(disposing);
    }

    /// <summary>
    /// Public accessor for refreshing the chart data.
    /// </summary>
    public void RefreshData()
    {
      _graph.RefreshData();
    }

    /// <summary>
    /// Adds a tooltip that will show up when mouse hovers over the sharpgraph control
    /// </summary>
    /// <param name="text"></param>
    public void SetTooltipText(string text)
    {
      systemTooltip.SetToolTip(this, text);
    }

    /// <summary>
    /// Draws chart on a Graphics. Does NOT invalidate the image cache.
    /// </summary>
    /// <param name="graphics">Graphics</param>
    /// <param name="rectangle">Target rectangle</param>
    public void DrawContent(System.Drawing.Graphics graphics, Rectangle rectangle)
    {
      // Uses a new canvas for each call and disposes it afterwards when it is IDisposable. Unlike
      // OnPaint, the image map is left as it was.
      Canvas c = _canvasFactory?.Invoke(graphics) ?? new Graphics.Devices.CanvasGdi(graphics);
      _graph.DrawContent(c, rectangle);
      (c as IDisposable)?.Dispose();
    }

    protected override void OnPaint(PaintEventArgs pe)
    {
      // Double buffering is switched on only for a transparent backdrop, and is checked again on
      // each paint so later Backdrop changes take effect. For a transparent backdrop, base.OnPaint
      // also runs, which raises the Paint event.
      if (GetStyle(ControlStyles.DoubleBuffer) != Backdrop.HasTransparency)
        SetStyle(ControlStyles.DoubleBuffer, Backdrop.HasTransparency);
      if (Backdrop.HasTransparency)
        base.OnPaint(pe);

      Canvas c = _canvasFactory?.Invoke(pe.Graphics) ?? new Graphics.Devices.CanvasGdi(pe.Graphics);
      // Draws every part and replaces _imageMap. Mouse routing and hit tests then use this latest
      // layout.
      _imageMap = _graph.SgDrawContent(c, ClientRectangle, DrawParts.All);
      (c as IDisposable)?.Dispose();
    }

    /// <summary>
    /// The background pass runs only for a transparent backdrop. Otherwise it is skipped entirely.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs pe)
    {
      if (Backdrop.HasTransparency)
        base.OnPaintBackground(pe);
    }

    /// <summary>
    /// Marks the core dirty so the next paint lays the chart out for the new size. ResizeRedraw
    /// takes care of requesting that paint.
    /// </summary>
    protected override void OnResize(EventArgs e)
    {

      _graph.IsDirty = true;
      base.OnResize(e);
    }

    #endregion Methods

    #region Persistency

    #region Properties

    [LocalizedDescription("Description_SharpGraph_Backdrop")]
    [LocalizedCategory("Category_Chart")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(typeof(BackdropItem), "(Default)")]
    public BackdropItem Backdrop
    {
      // OnPaint, OnPaintBackground and the BackColor getter all read Backdrop.HasTransparency, so
      // changing the backdrop changes how the control paints.
      get { return _graph.Backdrop; }
      set { _graph.Backdrop = value; }
    }

    [LocalizedCategory("Category_Chart")]
    [LocalizedDescription("Description_SharpGraph_Border")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(typeof(Border), "(Default)")]
    public Border Border
    {
      get { return _graph.Border; }
      set { _graph.Border = value; }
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

    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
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
      get { return _graph.GridLayout; }
      set { _graph.GridLayout = value; }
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
      get { return _graph.AutoRefresh; }
      set { _graph.AutoRefresh = value; }
    }

    [LocalizedCategory("Category_Chart")]
    [LocalizedDescription("Description_SharpGraph_UIOptions")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(UIOptions.None)]
    public UIOptions UIOptions
    {
      get { return _graph.UIOptions; }
      set { _graph.UIOptions = value; }
    }

    [LocalizedCategory("Category_Chart")]
    [LocalizedDescription("Description_SharpGraph_DeviceMode")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue(DeviceModes.Default)]
    public DeviceModes DeviceMode
    {
      get { return _graph.DeviceMode; }
      set { _graph.DeviceMode = value; }
    }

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

    /// <summary>
    /// When a Chart object is on the designer or else.
    /// </summary>
    /// <remarks>When the Chart is not longer needed, this value should be set to false to release
    /// some unnecessary resource.</remarks>
    [Browsable(false)]
    public bool IsDesignMode
    {
      // Also set by SetDesignMode and by the CurrentDesigner setter. The mouse overrides route
      // events to chart handlers only while this is true.
      set { _graph.IsDesignMode = value; }
      get { return _graph.IsDesignMode; }
    }

    /// <summary>
    /// Set IsDesignMode
    /// </summary>
    public void SetDesignMode(bool isDesignMode)
    {
      IsDesignMode = isDesignMode;
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public IChartDesigner CurrentDesigner
    {
      get { return designer; }
      set
      {
        // Assigning null leaves design mode, which stops mouse routing and hides the default
        // context menu unless UIOptions include Customization.
        designer = value;
        IsDesignMode = designer != null;
      }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override Color BackColor
    {
      // Reports Transparent whenever the backdrop has transparency. Otherwise it returns the base
      // value, which the constructor set to Transparent.
      get {
        if (Backdrop != null)
        {
          if (Backdrop.HasTransparency)
            return Color.Transparent;
        }

        return base.BackColor;
      }
      // Values are ignored, so callers cannot change the colour through this property.
      set { }
    }

    [Browsable(false), DefaultValue(null)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string AccessibleDescription
    {
      get { return base.AccessibleDescription; }
      set { base.AccessibleDescription = value; }
    }

    [Browsable(false), DefaultValue(null)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string AccessibleName
    {
      get { return base.AccessibleName; }
      set { base.AccessibleName = value; }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public AccessibleRole AccessibleRole
    {
      get { return base.AccessibleRole; }
      set { base.AccessibleRole = value; }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override Image BackgroundImage
    {
      get { return base.BackgroundImage; }
      set { base.BackgroundImage = value; }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override Font Font
    {
      // Returns the control's own stored font, not the base Control's font.
      get { return _font; }
      set { _font = value; }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override Color ForeColor
    {
      get { return base.ForeColor; }
      set { base.ForeColor = value; }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override RightToLeft RightToLeft
    {
      get { return base.RightToLeft; }
      set { base.RightToLeft = value; }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public override string Text
    {
      get { return base.Text; }
      set { base.Text = value; }
    }

    [LocalizedCategory("Category_Chart")]
    [GraphXmlNonSerializable]
    public override Cursor Cursor
    {
      get { return base.Cursor; }
      set { base.Cursor = value; }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public ImeMode ImeMode
    {
      get { return base.ImeMode; }
      set { base.ImeMode = value; }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public bool CausesValidation
    {
      get { return base.CausesValidation; }
      set { base.CausesValidation = value; }
    }

    #endregion Properties

    #region WriteXml

    public void WriteXml(XmlElement controlNode)
    {
      // Writes the whole chart into the given element, with the flag set to true as QuickSave also
      // does.
      Persistence.ToXml(this, controlNode, true);
    }

    #endregion WriteXml

    #region ReadXml

    public void ReadXml(XmlElement controlNode)
    {
      // Reads chart settings from the given element into this control, the counterpart of
      // WriteXml.
      Persistence.FromXml(this, controlNode);
    }

    #endregion ReadXml

    #endregion Persistency

    #region IUndoable & IQuickSave

    /// <summary>
    /// Saves the chart as XML under a SharpGraph root element, then writes an Int32 byte count
    /// followed by that many bytes.
    /// </summary>
    public void QuickSave(BinaryWriter binWriter)
    {
      XmlDocument doc = new XmlDocument();
      XmlElement ele = doc.CreateElement("SharpGraph");
      doc.AppendChild(ele);
      Persistence.ToXml(this, ele, true);

      MemoryStream memStr = new MemoryStream();
      doc.Save(memStr);
      // GetBuffer returns the stream's whole internal array, which can be longer than its content.
      // Only Length bytes are written; for example, 1,200 bytes of XML in a 2,048-byte buffer
      // writes 1200 and then those 1,200 bytes.
      var memBuf = memStr.GetBuffer();
      var lenBuf = (int)memStr.Length;
      binWriter.Write(lenBuf);
      binWriter.Write(memBuf, 0, lenBuf);
    }

    /// <summary>
    /// Reads back what QuickSave wrote: a length prefix, then that many bytes of XML.
    /// </summary>
    public void QuickLoad(BinaryReader binReader)
    {
      XmlDocument doc = new XmlDocument();
      var len = binReader.ReadInt32();
      var buffer = binReader.ReadBytes(len);
      // Prohibiting DTDs and clearing the resolver stops the parser from fetching or expanding
      // external content while it reads the buffer.
      var xmlReaderSettings = new XmlReaderSettings()
      {
        DtdProcessing = DtdProcessing.Prohibit,
        XmlResolver = null
      };

      using (var reader = XmlReader.Create(new MemoryStream(buffer), xmlReaderSettings))
      {
        doc.Load(reader);

        // Takes the first child of the document as the root element that QuickSave wrote.
        XmlElement ele = doc.FirstChild as XmlElement;

        Persistence.FromXml(this, ele);
      }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Asks this control's own site first, then the site of ParentHost when it is a component with
    /// a site. It returns null if neither supplies a designer host.
    /// </summary>
    internal IDesignerHost GetDesignerHost()
    {

      IDesignerHost result = GetService(typeof(IDesignerHost)) as IDesignerHost;
      if (result == null)
      {
        var comp = ParentHost as IComponent;
        if (comp?.Site != null)
          result = comp.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
      }
      return result;
    }

    #endregion Helpers

    #region  Mouse and ContextMenu

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void OnContextMenu(Point p)
    {
      if (_imageMap != null)
      {
        // Looks up the area under the point and gives the launcher that area's handler when it is
        // IMouseEnabled. In every other case Item is set to null.
        ShapeArea sa = _imageMap.FindArea(p.X, p.Y);
        Internal2.DesignerLauncher mc = new Internal2.DesignerLauncher(this, null);
        if (sa != null)
        {
          IMouseEnabled handler = sa.Handler as IMouseEnabled;
          if (handler != null)
            mc.Item = handler;
          else
            mc.Item = null;
        }
        else
          mc.Item = null;
      }
    }

    #region  Hover

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void ClearInvalidBindings()
    {
      _graph.ClearInvalidBindings();
    }

    #endregion

    #endregion

    #region  Designer bridged to Core's drawing functions

    /// <summary>
    /// When true, isWizardAutoStart returns false without reading the registry.
    /// </summary>
    internal bool HideWizard { get; set; }

    /// <summary>
    /// Reads AutoRunWizard from the current user's registry key. A missing key or value yields the
    /// default 1, and so true. A stored 0 yields false. Any exception, including a value that
    /// cannot be cast to int, leaves the result true.
    /// </summary>
    private bool isWizardAutoStart()
    {
      if (HideWizard)
        return false;

      bool autorun = true;
      try
      {
        using (RegistryKey rkey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + RegistryKeys.ActiveReportsKey + @"\Windows"))
        {
          if (rkey != null)
            autorun = ((int)rkey.GetValue("AutoRunWizard", 1) != 0);
        }
      }
      catch (Exception)
      {
      }
      return autorun;
    }

    /// <summary>
    /// Runs a designer command. Reset, Default, Open, Customize and Wizard call RaiseChanging first
    /// when a designer is attached, and the finally block always pairs that with RaiseChanged, even
    /// when the command throws or a dialog is cancelled. Refresh and Save never raise either
    /// notification.
    /// </summary>
    public void DoCommand(UICommand command, params object[] parameters)
    {
      bool dirty = false;
      try
      {
        switch (command)
        {
          case UICommand.Refresh:
            RefreshData();
            break;
          case UICommand.Reset:
            if (CurrentDesigner != null)
            {
              CurrentDesigner.RaiseChanging();
              dirty = true;
            }
            _graph.ResetContent();
            break;

          case UICommand.Default:
            {
              if (CurrentDesigner != null)
              {
                CurrentDesigner.RaiseChanging();
                dirty = true;
              }

              // Parses the built-in default template with the same DTD and resolver restrictions
              // as QuickLoad.
              XmlDocument doc = new XmlDocument();
              var xmlReaderSettings = new XmlReaderSettings()
              {
                DtdProcessing = DtdProcessing.Prohibit
                  ,
                XmlResolver = null
              };
              using (var reader = XmlReader.Create(new StringReader(ControlTemplates.DefaultTemplate), xmlReaderSettings))
              {
                doc.Load(reader);
              }
              // Clears the current content before loading the template, so no old series or areas
              // remain mixed with it.
              _graph.ResetContent();
              Persistence.FromXml(this, doc.DocumentElement);
              // The wizard opens after the template loads, unless HideWizard is set or the
              // registry turns auto-run off.
              if (isWizardAutoStart())
              {
                Internal2.DesignerLauncher mc = new Internal2.DesignerLauncher(this, null);
                mc.DisplayWizardForm(parameters);
              }
              break;
            }
          case UICommand.Open:
            {
              if (CurrentDesigner != null)
              {
                CurrentDesigner.RaiseChanging();
                dirty = true;
              }
              // RaiseChanging has already run, so cancelling this dialog still raises RaiseChanged
              // with no change made.
              System.Windows.Forms.OpenFileDialog openf = new System.Windows.Forms.OpenFileDialog();
              openf.Filter = string.Format(ResourceStrings.Filter, Array.Empty<object>());
              if (openf.ShowDialog(this) == DialogResult.OK)
              {
                _graph.ResetContent();
                Persistence.FromXml(this, openf.FileName);
                // Called after loading a file, with no engine.
                _graph.TransferToCore(null);
              }
              break;
            }
          case UICommand.Save:
            {
              System.Windows.Forms.SaveFileDialog savef = new System.Windows.Forms.SaveFileDialog();
              savef.Filter = string.Format(ResourceStrings.Filter, Array.Empty<object>());
              if (savef.ShowDialog(this) == DialogResult.OK)
              {
                // Passes true as the third argument, the same flag WriteXml and QuickSave use.
                bool binary = true;
                Persistence.ToXml(this, savef.FileName, binary);
              }
            }
            break;
          case UICommand.Customize:
            if (CurrentDesigner != null)
            {
              CurrentDesigner.RaiseChanging();
              dirty = true;
            }
            {
              Internal2.DesignerLauncher mc = new Internal2.DesignerLauncher(this, null);
              mc.DisplayCustomizeForm(parameters);
            }
            break;
          case UICommand.Wizard:
            if (CurrentDesigner != null)
            {
              CurrentDesigner.RaiseChanging();
              dirty = true;
            }
            {
              Internal2.DesignerLauncher mc = new Internal2.DesignerLauncher(this, null);
              mc.DisplayWizardForm(parameters);
            }
            break;
          default:
            // An undefined enum value throws here. The finally block still runs, but dirty is
            // false, so no notification is raised.
            throw new InvalidEnumArgumentException("command", (int)command, typeof(UICommand));
        }
      }
      finally
      {
        // dirty is true only if a designer was attached when RaiseChanging was called.
        if (dirty)
          CurrentDesigner.RaiseChanged();
      }
    }

    #endregion

    #region HitTest

    /// <summary>
    /// HitTest with designer including mouse commands.
    /// </summary>
    public HitTest HitTest(int x, int y)
    {
      // Returns null when nothing has been painted yet, no area contains the point, or the area's
      // handler is not an Item. The item index is -1 when the area has no DrawParams.
      HitTest result = null;
      if (_imageMap != null)
      {
        ShapeArea sa = _imageMap.FindArea(x, y);
        if (sa != null)
        {
          int itemIndex = -1;
          Item item = sa.Handler as Item;
          if (sa.DrawParams != null)
            itemIndex = sa.DrawParams.ItemIndex;
          if (item != null)
            result = new HitTest(item, itemIndex);
        }
      }
      return result;
    }

    #endregion

    #region Mouse Commands

    protected override void OnMouseMove(MouseEventArgs e)
    {
      // Outside design mode, mouse moves go only to the base Control.
      if (!_graph.IsDesignMode)
      {
        base.OnMouseMove(e);
        return;
      }

      // Handle dragging event here.
      if (Capture && prevHandler != null && prevCme != null)
      {
        GraphMouseEventArgs args = new GraphMouseEventArgs(this, prevCme.ShapeArea, e.Location, (e.Button == MouseButtons.Left), -1);

        prevHandler.OnMouseMove(args);
      }
      else if (_imageMap != null)
      {
        var newHandler = null as IMouseHandler;
        var area = _imageMap.FindArea(e.X, e.Y);
        GraphMouseEventArgs args = null;
        if (area != null)
        {
          int itemIndex = (area.DrawParams != null ? area.DrawParams.ItemIndex : -1);
          args = new GraphMouseEventArgs(this, area, e.Location, (e.Button == MouseButtons.Left), itemIndex);
          newHandler = area.Handler;
          // The new area's handler gets OnMouseMove before any OnMouseEnter fires for it below.
          newHandler.OnMouseMove(args);
        }
        // The previous handler and its arguments are saved before the fields are overwritten, so
        // OnMouseLeave receives the arguments from that handler's own area.
        IMouseHandler oldHandler = prevHandler;
        GraphMouseEventArgs oldArgs = prevCme;

        if (area != null)
        {
          prevHandler = newHandler;
          prevCme = args;
        }
        else
        {
          prevHandler = null;
          prevCme = null;
        }

        // On a change of handler, the old one gets OnMouseLeave and then the new one gets
        // OnMouseEnter. A hover follows after 500 ms unless the timer is restarted or stopped
        // first. Moving within the same handler does not restart the timer.
        if (newHandler != oldHandler)
        {
          if (oldHandler != null)
            oldHandler.OnMouseLeave(oldArgs);
          if (newHandler != null)
          {
            newHandler.OnMouseEnter(args);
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
        // Under capture, the press goes to the tracked handler, using the same rules as dragging
        // in OnMouseMove. Either path then offers a context menu.
        if (Capture && prevHandler != null && prevCme != null)
        {
          var args = new GraphMouseEventArgs(this, prevCme.ShapeArea, e.Location, (e.Button == MouseButtons.Left), -1);

          prevHandler.OnMouseDown(args);

          OnShowContextMenu(prevHandler, args);
        }
        else if (_imageMap != null)
        {
          var area = _imageMap.FindArea(e.X, e.Y);
          if (area != null)
          {
            IMouseHandler handler = area.Handler;
            int itemIndex = (area.DrawParams != null ? area.DrawParams.ItemIndex : -1);

            GraphMouseEventArgs args = new GraphMouseEventArgs(this, area, e.Location, (e.Button == MouseButtons.Left), itemIndex);

            handler.OnMouseDown(args);

            OnShowContextMenu(handler, args);
          }
        }
      }
      base.OnMouseDown(e);
    }

    /// <summary>
    /// Only handlers that are IMouseEnabled can show a menu, and only for a button other than left.
    /// The item's own ContextMenuStrip is used when present; otherwise the default menu, which may
    /// be null, in which case nothing is shown.
    /// </summary>
    private void OnShowContextMenu(IMouseHandler handler, GraphMouseEventArgs args)
    {
      IMouseEnabled item = handler as IMouseEnabled;
      if (item == null) return;

      if (!args.IsLeftMouseButton)
      {
        ContextMenuStrip popup = item.ContextMenu as ContextMenuStrip ?? GetDefaultContextMenu(this, item);
        popup?.Show(this, args.SourcePoint);
      }
    }

    private static ContextMenuStrip GetDefaultContextMenu(SharpGraph control, IMouseEnabled item)
    {
      // Returns null unless UIOptions include Customization or the control is in design mode. The
      // menu it builds has a single Customize entry for the item.
      if ((control.UIOptions & UIOptions.Customization) == 0 && !control.IsDesignMode)
        return null;

      var menu = new ContextMenuStrip { Font = DefaultFontFactory.DefaultWinFormsFont};
      var typeName = GetLocalizedTypeName(item.GetType().Name);
      var mouseCommand = new Internal2.DesignerLauncher(control, item);
      menu.Items.Add(string.Format(ResourceStrings.Customize_Item, typeName), null, mouseCommand.GetHandler());
      return menu;
    }

    private static string GetLocalizedTypeName(string typeName)
    {
      // A resource string found under the formatted key is used as-is. Otherwise a space goes
      // before each capital letter after the first, so "ChartArea" becomes "Chart Area".
      string name = string.Format(ResourceStrings.Type_Fmt, typeName);
      string s = ResourceStrings.ResourceManager.GetString(name);
      if (s != null && s.Length > 0)
        return s;
      // A name of n characters gains at most n - 1 spaces, so the result always fits the 2n
      // maximum capacity.
      StringBuilder builder = new StringBuilder(typeName.Length, typeName.Length * 2);
      foreach (char c in typeName)
      {
        if (char.IsUpper(c) && builder.Length > 0)
          builder.Append(' ');
        builder.Append(c);
      }
      return builder.ToString();
    }

    private Timer hoverTimer = new Timer();

    /// <summary>
    /// One-shot timer: it stops itself, then sends a hover to the handler still tracked, using its
    /// stored arguments.
    /// </summary>
    private void MouseHoverTimer(object sender, EventArgs args)
    {
      hoverTimer.Enabled = false;
      if (prevHandler != null)
      {
        if (prevCme != null)
          prevHandler.OnMouseHover(prevCme);
      }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      if (_graph.IsDesignMode)
      {
        // Releases follow the same capture and hit-test rules as OnMouseDown, without the context
        // menu.
        if (Capture && prevHandler != null && prevCme != null)
        {
          var args = new GraphMouseEventArgs(this, prevCme.ShapeArea, e.Location, (e.Button == MouseButtons.Left), -1);

          prevHandler.OnMouseUp(args);
        }
        else if (_imageMap != null)
        {
          var area = _imageMap.FindArea(e.X, e.Y);
          if (area != null)
          {
            int itemIndex = (area.DrawParams != null ? area.DrawParams.ItemIndex : -1);
            IMouseHandler handler = area.Handler;
            GraphMouseEventArgs args = new GraphMouseEventArgs(this, area, e.Location, (e.Button == MouseButtons.Left), itemIndex);
            handler.OnMouseUp(args);
          }
        }
      }
      base.OnMouseUp(e);
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      if (_graph.IsDesignMode)
      {
        // Wheel events are routed by the same capture and hit-test rules as OnMouseUp.
        if (Capture && prevHandler != null && prevCme != null)
        {
          var args = new GraphMouseEventArgs(this, prevCme.ShapeArea, e.Location, (e.Button == MouseButtons.Left), -1);

          prevHandler.OnMouseWheel(args);
        }
        else if (_imageMap != null)
        {
          var area = _imageMap.FindArea(e.X, e.Y);
          if (area != null)
          {
            int itemIndex = (area.DrawParams != null ? area.DrawParams.ItemIndex : -1);
            IMouseHandler handler = area.Handler;
            GraphMouseEventArgs args = new GraphMouseEventArgs(this, area, e.Location, (e.Button == MouseButtons.Left), itemIndex);
            handler.OnMouseWheel(args);
          }
        }
      }
      base.OnMouseWheel(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      if (_graph.IsDesignMode)
      {
        // During a captured drag the tracked handler is kept, so it still receives the drag after
        // the cursor leaves the control. Otherwise both fields are cleared before the leave
        // callback runs.
        if (!Capture || !(prevHandler != null && prevCme != null))
        {
          if (prevHandler != null)
          {
            var oldHandler = prevHandler;
            var oldArgs = prevCme;
            prevHandler = null;
            prevCme = null;
            oldHandler.OnMouseLeave(oldArgs);
          }
        }
      }
      base.OnMouseLeave(e);
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public event EventHandler SetDirtyFired;

    /// <summary>
    /// False is ignored. True raises this control's own SetDirtyFired event, which is separate from
    /// the core event that triggers repaints.
    /// </summary>
    public void SetDirty(bool f)
    {
      if (!f)
        return;
      SetDirtyFired?.Invoke(this, new EventArgs());
    }

    #endregion

    #region ISupportInitialize Members

    public void BeginInit()
    {
      // Passes initialization bracketing to the core, which owns any deferred work between
      // BeginInit and EndInit.
      _graph.BeginInit();
    }

    public void EndInit()
    {
      _graph.EndInit();
    }

    #endregion

    #region Internal methods

    public void FixReferences()
    {
      _graph.FixReferences();
    }

    public void TransferToCore(object engine)
    {
      _graph.TransferToCore(engine);
    }

    /// <summary>
    /// Explicit interface implementation, so the core can request a repaint through ISharpGraph.
    /// </summary>
    void ISharpGraph.Invalidate()
    {
      base.Invalidate();
    }

    #endregion

    #region IChartDesigner Interface

    /// <summary>
    /// DoCommand calls RaiseChanging before an editing command and RaiseChanged in its finally
    /// block.
    /// </summary>
    public interface IChartDesigner : IDesigner, IDisposable
    {
      void RaiseChanging();

      void RaiseChanged();
    }

    /// <summary>
    /// The handler under the cursor and the event arguments from its last move. OnMouseMove and
    /// OnMouseLeave always set or clear the two together. Drags, presses, releases, wheel events
    /// and the hover timer all read them.
    /// </summary>
    private IMouseHandler prevHandler;
    private GraphMouseEventArgs prevCme;

    #endregion
  }
}
