/*
 * Presents a chart data series in the property grid by wrapping the series and its parts in child
 * designers and registering each as a categorized property with its own converters and editors.
 * The plot passed to the constructor is kept as ParentPlot and shared with the value and marker
 * designers. Its type decides one border-designer flag. The Name setter validates a new name
 * against the other series in that plot before writing it. A private modal editor edits the series
 * Action by running an explorer Edit command on the owning report item. A small tooltip designer
 * exposes the tooltip value and format.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Collections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers.Converters;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart {
  // ReSharper disable once InheritdocConsiderUsage
  /// <inheritdoc />
  [TypeConverter(typeof(DataSeriesVisibilityConverter))]
  // ReSharper disable once RedundantExtendsListEntry
  internal class DataSeriesDesigner : DvChartPartDesigner<DataSeries>, IPlotItem {

    /// <inheritdoc />
    public PlotType Type => ParentPlot.Type;

    /// <inheritdoc />
    public Plot ParentPlot { get; private set; }

    public DataSeriesDesigner(DataSeries component, ReportItem parent, Plot plot, DesignerVerbCollection verbs) {
      Initialize(component, parent, verbs);
      // Type reads through ParentPlot, so it can only be used once this assignment has run.
      ParentPlot = plot;
      // The flag is true only for Pie and Funnel plots; a Line plot, for example, passes false as
      // the third LineStyleDesigner argument.
      bool isStyleDesignerAvalible = (plot.Type == PlotType.Pie || plot.Type == PlotType.Funnel);
      // Border
      Border = new LineStyleDesigner(component.Style, true, isStyleDesignerAvalible, false);
      AddProperty(this, x => x.Border, Categories.Appearance);

      // BackgroundColor
      AddProperty(this, x => BackgroundColor, Categories.Appearance,
        Attributes.Get<object, DefaultValueAttribute>(ExpressionInfo.EmptyString),
        Attributes.Get<ExpressionBaseTypeAttribute>(typeof(Color)),
        Attributes.Get<TypeConverterAttribute>(typeof(TypeConverterWrapper<ColorExpressionInfoTypeConverter>)),
        Attributes.Get<EditorAttribute>(typeof(ColorExpressionEditor)));
      // DataValues
      DataValues = new DataValueDesignersCollection(component.Values, parent, plot);
      // The values collection gets the same parent report item and plot as this series. Its items
      // therefore see the same plot type.
      AddProperty(this, x => x.DataValues, Categories.Data,
        new EditorAttribute(typeof(DataValueCollectionEditor), typeof(UITypeEditor)),
        new DescriptionAttribute(Resources.DataSeriesDesigner_DataValues_Description),
        new DisplayNameAttribute(Resources.DataSeriesDesigner_DataValues_DisplayName));

      // DataLabel
      DataLabel = new DataSeriesLabelDesigner(component.Label, parent);
      AddProperty(this, x => x.DataLabel, Categories.Appearance,
        new DescriptionAttribute(Resources.DataSeriesDesigner_DataLabel_Description),
        new DisplayNameAttribute(Resources.DataSeriesDesigner_DataLabel_DisplayName));

      // DataTooltip
      DataToolTip = new DataTooltipDesigner(component.ToolTip);
      AddProperty(this, x => x.DataToolTip, Categories.Appearance,
        new DescriptionAttribute(Resources.DataSeriesDesigner_DataToolTip_Description),
        new DisplayNameAttribute(Resources.DataSeriesDesigner_DataToolTip_DisplayName));
      // Marker
      Marker = new DataSeriesMarkerDesigner(component.Marker, plot);
      AddProperty(this, x => x.Marker, Categories.Appearance,
        new DescriptionAttribute(Resources.DataSeriesDesigner_Marker_Description),
        new DisplayNameAttribute(Resources.DataSeriesDesigner_Marker_DisplayName),
        new TypeConverterAttribute(typeof(DataSeriesMarkerVisibilityConverter)));

      // Action is exposed straight from the component and is edited through the modal
      // DataSeriesActionUITypeEditor declared below.
      ComponentProperty(x => x.Action,
        Categories.Behavior,
        new EditorAttribute(typeof(DataSeriesActionUITypeEditor), typeof(UITypeEditor)),
        new TypeConverterAttribute(typeof(ActionRootConverter)));

      //Name
      AddProperty(this, x => x.Name, Categories.Common,
        new DescriptionAttribute(Resources.DataSeriesDesigner_Name_Description),
        new DisplayNameAttribute(Resources.DataSeriesDesigner_Name_DisplayName));

      // PercentageValueConverter shows and parses Opacity in the grid as a percentage.
      ComponentProperty(x => x.Opacity, Categories.Appearance,
        new TypeConverterAttribute(typeof(PercentageValueConverter))
      );

      ComponentProperty(x => x.DataElementName, Categories.Data);
      ComponentProperty(x => x.DataElementOutput, Categories.Data);
    }

    #region Parameters
    /// <summary>
    /// Gets or sets the background color expression.
    /// </summary>
    public ExpressionInfo BackgroundColor {get => Component.Style.BackgroundColor;
      set => Component.Style.BackgroundColor = value;
    }

    /// <summary>
    /// Gets the name of the DataSeries item.
    /// </summary>
    public string Name {
      get => Component.Name;
      set {
        // A name with leading or trailing whitespace is dropped without an error: " Sales" leaves
        // the old name in place. A null value fails here on Trim before the empty check runs.
        if (value != value.Trim()) {
          return;
        }

        // Whitespace-only input already returned above, so only an empty string reaches this
        // throw.
        if (string.IsNullOrWhiteSpace(value)) {
          throw new ArgumentException(Design.Resources.CommonResources.NameCreationService_ValidateName_Name_property_can_t_be_empty, nameof(Name));
        }

        // Every series in the parent plot is compared, this one included, so assigning a series
        // its current name also throws.
        foreach (var item in ParentPlot.DataSeries) {
          if (item.Name == value) {
            throw new Exception(Design.Resources.Ddr.Resources.NotUniqueItemName);
          }
        }
        Component.Name = value;
      }
    }

    /// <summary>
    /// Gets the border designer.
    /// </summary>
    public LineStyleDesigner Border { get; private set; }
    
    /// <summary>
    /// Gets the style designer.
    /// </summary>
    public StyleDesignerEx Style { get; private set; }

    /// <summary>
    /// Gets the DataValue designer.
    /// </summary>
    public DataValueDesignersCollection DataValues { get; private set; }

    #region Child properties
    /// <summary>
    /// Gets the marker designer.
    /// </summary>
    public DataSeriesMarkerDesigner Marker { get; private set; }

    /// <summary>
    /// Gets the label designer.
    /// </summary>
    public DataSeriesLabelDesigner DataLabel { get; private set; }

    /// <summary>
    /// Gets the tooltip designer.
    /// </summary>
    public DataTooltipDesigner DataToolTip { get; private set; }
    #endregion
    #endregion

    /// <summary>
    /// The grid and the collection lists show the raw component name.
    /// </summary>
    public override string ToString() {
      return Component.Name;
    }

    /// <summary>
    /// Modal editor for the series Action. It edits through the explorer command, not through the
    /// value passed in.
    /// </summary>
    private class DataSeriesActionUITypeEditor : UITypeEditor {
      public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext? context) {
        return UITypeEditorEditStyle.Modal;
      }

      public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value) {
        // With no context there is no instance to edit, so the base editor's result is returned.
        if (context == null) {
          return base.EditValue(context, provider, value);
        }

        // PropertyItemProvider.Create needs an IComponent, so any other instance falls back to the
        // base editor as well.
        if (context.Instance == null || !(context.Instance is IComponent)) {
          return base.EditValue(context, provider, value);
        }

        var pip = PropertyItemProvider.Create((IComponent)context.Instance);

        ICollection? choices = null;
        // The provider's current component must be a data series designer, because its Parent is
        // the target of the Edit command.
        if (!(pip!.CurrentComponent is DataSeriesDesigner series)) {
          throw new Exception("Invalid current component.");
        }

        // The index argument is a one-element array holding 0.
        pip.ExecuteCommand(ExplorerCommands.Edit, series.Parent, new int[1], out choices);

        // The edited Action is read back from the instance only when that instance is a
        // ReportItem. Otherwise the incoming value is returned unchanged.
        if (!(context.Instance is ReportItem ri)) {
          return value;
        }
        return ri.Action;
      }
    }
  }

  // ReSharper disable once InheritdocConsiderUsage
  /// <inheritdoc />
  internal class DataTooltipDesigner : ItemDesignerBase<DataToolTip> {
    /// <summary>
    /// Value gets a field-list converter and no category. Format sits under Appearance with a
    /// format converter and editor.
    /// </summary>
    public DataTooltipDesigner(DataToolTip component) : base(component) {
      Component = component;

      ComponentProperty(b => b.Value, Attributes.Get<TypeConverterAttribute>(typeof(FieldsListVariantExpressionInfoConverter)));
      ComponentProperty(b => b.Format, Categories.Appearance,
        Attributes.Get<TypeConverterAttribute>(typeof(TypeConverterWrapper<FormatExpressionInfoConverter>)),
        Attributes.Get<EditorAttribute>(typeof(FormatUITypeEditor)));
    }
  }
}
