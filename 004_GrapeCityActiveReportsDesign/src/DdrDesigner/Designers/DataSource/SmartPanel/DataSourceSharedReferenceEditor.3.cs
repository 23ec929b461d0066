/*
 * Edits a data source's shared reference through a single typed value editor placed below its
 * label, and resizes itself to that editor's height. The editor is bound to the data source's
 * DataSourceReference property, with update notices tied to the report's DataSources collection.
 * When the user picks a value, the name is written back into the editor. DoLayout caches the
 * computed size, and OnLayout and width changes clear or use that cache.
 */
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
  internal sealed partial class DataSourceSharedReferenceEditor : DesignerActionContainer
  {
    public DataSourceSharedReferenceEditor(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
      : base(serviceProvider, false)
    {
      // An empty cached size tells DoLayout to recompute.
      this._cachedLayoutSize = Size.Empty;
      this._dataSource = dataSource;
      this.InitializeComponent();
    }

    /// <summary>
    /// _isInitialized stays false while the editor is built, so any layout that runs during
    /// construction skips DoLayout's work. The initial height is taken from the editor's bottom
    /// edge.
    /// </summary>
    private void InitializeComponent()
    {
      this._isInitialized = false;
      this.SuspendLayout();
      ComponentProperty componentProperty = ComponentProperty.Create((object) this._dataSource, "DataSourceReference", typeof (GrapeCity.ActiveReports.Design.Win.Internal.acr));
      componentProperty.AddComponentUpdateNotification(this.GetReport(), this.DataSourcesDescriptor);
      this._typedValueSharedReference = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, DataSourceSmartPanel.Reference, componentProperty);
      this._typedValueSharedReference.ValueChanged += new EventHandler(this.OnSharedReferenceValueChanged);
      this.Controls.Add((Control) this._typedValueSharedReference);
      this.Height = this._typedValueSharedReference.Bottom;
      this.ResumeLayout(false);
      this._isInitialized = true;
    }

    protected override void Dispose(bool disposing)
    {
      if (this._typedValueSharedReference != null)
        this._typedValueSharedReference.ValueChanged -= new EventHandler(this.OnSharedReferenceValueChanged);
      base.Dispose(disposing);
    }

    private void OnSharedReferenceValueChanged(object sender, EventArgs e)
    {
      object propertyValue = this._typedValueSharedReference.ComponentProperty.GetValue();
      // A null value is ignored, so clearing the reference does not write a name back.
      if (propertyValue == null)
        return;
      string name = (string) propertyValue;
      this.SetDataSourceName(name);
    }

    /// <summary>
    /// Converts the editor's current value to its string form through the expression converter, so
    /// an expression comes back as text.
    /// </summary>
    public string GetSharedRefrenceValue()
    {
      StringExpressionInfoConverter expressionInfoConverter = new StringExpressionInfoConverter();
      return expressionInfoConverter.ConvertToString(this._typedValueSharedReference.Value);
    }

    protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
    {
      // Only a change of width triggers a new layout. If the resulting height differs from the
      // requested one, the height is forced to the laid-out value.
      if (width != this.Width)
      {
        Size size = this.DoLayout();
        if (height != size.Height)
        {
          height = size.Height;
          specified |= BoundsSpecified.Height;
        }
      }
      base.SetBoundsCore(x, y, width, height, specified);
    }

    private void SetDataSourceName(string name) => this._typedValueSharedReference.Value = (object) name;

    private PropertyDescriptor DataSourcesDescriptor
    {
      get
      {
        // The descriptor for Report.DataSources is looked up once and reused for every later call.
        if (this._propertyDescriptor == null)
        {
          this._propertyDescriptor = TypeDescriptor.GetProperties(typeof (Report))["DataSources"];
        }
        return this._propertyDescriptor;
      }
    }

    private Report GetReport()
    {
      // Returns null when the designer's root component is not a page report.
      return !(this.ServiceProvider.GetService<IDesignerHost>().RootComponent is GrapeCity.ActiveReports.PageReport pageReport) ? (Report) null : pageReport.Report;
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
      base.OnLayout(e);
      // Clears the cache before calling DoLayout, so every layout pass measures again.
      this._cachedLayoutSize = Size.Empty;
      this.DoLayout();
    }

    private Size DoLayout()
    {
      // Work is skipped until initialization is done, and also while a cached size exists. In both
      // cases the last cached size is returned, which may be empty.
      if (this._isInitialized && this._cachedLayoutSize.IsEmpty)
      {
        using (new SuspendLayoutTransaction((Control) this, true))
        {
          BoundsSpecified specified = BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width;
          int y = 0;
          int indention = LayoutUtils.GetIndention(this.ControlRendering, (Control) this._typedValueSharedReference);
          // Height is left out of the bounds, so the editor keeps its own height and only its
          // position and width follow the client area.
          this._typedValueSharedReference.SetBounds(indention, y, this.ClientSize.Width - indention, 0, specified);
          int bottom = this._typedValueSharedReference.Bottom;
          this._cachedLayoutSize = new Size(this.Width, bottom);
        }
      }
      return this._cachedLayoutSize;
    }

    /// <summary>
    /// The desired size ignores the constraint and comes from the layout cache.
    /// </summary>
    public override Size GetDesiredSize(Size constrainingSize) => this.DoLayout();
  }
}
