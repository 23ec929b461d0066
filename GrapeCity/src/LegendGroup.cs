/*
 * Pairs a legends option with the legend views it applies to; both are set once in the constructor
 * and exposed read-only.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

internal class LegendGroup
{
    /// <summary>
    /// The setters are private, so outside code cannot replace these fields, though the returned
    /// list itself stays mutable.
    /// </summary>
    private List<ILegendView> _vs;

    private ILegendsOption _option;

    public List<ILegendView> LegendViews { 
        get
        {
            return this._vs;
        }
        private set
        {
            this._vs = value;
        }
    }

    public ILegendsOption Options
    {
        get
        {
            return this._option;
        }
        private set
        {
            this._option = value;
        }
    }

    public LegendGroup(ILegendsOption option, List<ILegendView> legendViews)
    {
        this.Options = option;
        this.LegendViews = legendViews;
    }
}
