/*
 * Describes a legend for an overlay, holding the plot definition and legend type given at
 * construction. Because every setter is private, the visual type stays "Default" and the label,
 * format and data model builder stay null.
 */
using GrapeCity.DataVisualization.Options;
using System;

namespace GrapeCity.DataVisualization.Chart
{
  public class _LegendOverlayDefinition :
    ILegendDefinition,
    IEquatable<ILegendDefinition>,
    IQueryInterface
  {
    private IPlotDefinition plotDefinition;
    private LegendType legendType;
    private string legendVisualType;
    private string label;
    private string format;
    /// <summary>
    /// Stays null, since no member of this class assigns a builder.
    /// </summary>
    private ILegendDataModelBuilder legendDataModelBuilder;

    public _LegendOverlayDefinition(IPlotDefinition plotDefinition, LegendType legendType)
    {
      this._plotDefinition = plotDefinition;
      this._legendType = legendType;
      this._legendVisualType = "Default";
      this._label = null;
      this._format = null;
      this._legendDataModelBuilder = null;
    }

    public IPlotDefinition _plotDefinition
    {
      get => plotDefinition;
      private set => plotDefinition = value;
    }

    public LegendType _legendType
    {
      get => legendType;
      private set => legendType = value;
    }

    public string _legendVisualType
    {
      get => legendVisualType;
      private set => legendVisualType = value;
    }

    public string _label
    {
      get => label;
      private set => label = value;
    }

    public string _format
    {
      get => format;
      private set => format = value;
    }

    public ILegendDataModelBuilder _legendDataModelBuilder
    {
      get => legendDataModelBuilder;
      private set => legendDataModelBuilder = value;
    }

    /// <summary>
    /// Returns false for any argument, the same instance included, so no two definitions ever
    /// compare equal.
    /// </summary>
    public bool equalsWith(ILegendDefinition other) => false;

    /// <summary>
    /// Answers null for every name, including the interfaces this class implements.
    /// </summary>
    public IQueryInterface queryInterface(string name) => (IQueryInterface) null;
  }
}
