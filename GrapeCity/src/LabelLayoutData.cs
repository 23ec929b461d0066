/*
 * Groups one dimension value with the text point views of its labels and a parallel list of their
 * sizes; all three are plain settable properties with no checks.
 */
using GrapeCity.DataVisualization.Chart;
using System.Collections.Generic;

/// <summary>
/// Holds the text label views and their sizes for a dimension value.
/// </summary>
internal class LabelLayoutData
{
    private IDimensionValue _dimensionValue;

	private List<_TextCartesianPointView> _textPointViews = null;

	private List<ISize> _sizes = null;

	/// <summary>
	/// Stores the arguments as given, without copying the lists or checking for null; null lists
	/// are also the field default.
	/// </summary>
	public LabelLayoutData(IDimensionValue dimensionValue, List<_TextCartesianPointView> textPointViews, List<ISize> sizes)
	{
        this.DimensionValue = dimensionValue;
        this.TextPointViews = textPointViews;
        this.Sizes = sizes;
	}

	public IDimensionValue DimensionValue
	{
        get
        {
            return this._dimensionValue;
        }
        set
        {
            this._dimensionValue = value;
        }
    }

	public List<_TextCartesianPointView> TextPointViews
	{
        get
        {
            return this._textPointViews;
        }
        set
        {
            this._textPointViews = value;
        }
    }

	public List<ISize> Sizes
	{
        get
        {
            return this._sizes;
        }
        set
        {
            this._sizes = value;
        }
    }

}
