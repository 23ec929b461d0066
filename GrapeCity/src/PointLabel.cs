/*
 * Pairs a label's text and key with the IPoint it belongs to. It is a plain mutable holder whose
 * three properties read and write their backing fields, first set by the constructor.
 */
using GrapeCity.DataVisualization.Chart;

#region PointLabel

internal class PointLabel
{
    private string _text;
    private string _key;
    private IPoint _point;

    /// <summary>
    /// No argument is checked, so a null text, key or point is stored as given.
    /// </summary>
    public PointLabel(string text, string key, IPoint point)
    {
        this.Text = text;
        this.Key = key;
        this.Point = point;
    }

    public string Text
    {
        get
        {
            return this._text;
        }
        set
        {
            this._text = value;
        }
    }

    public string Key
    {
        get
        {
            return this._key;
        }
        set
        {
            this._key = value;
        }
    }

    public IPoint Point
    {
        get
        {
            return this._point;
        }
        set
        {
            this._point = value;
        }
    }
}

#endregion
