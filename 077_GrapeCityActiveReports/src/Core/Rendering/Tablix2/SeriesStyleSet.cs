namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
	/// <summary>
	/// Contains all parameters of a data source
	/// </summary>
  internal class SeriesStyleSet
  {
    /// <summary>
    /// Создает объект хранения всех неизвестных заранее параметров для ряда значений
    /// </summary>
    public SeriesStyleSet()
    {
      // Goes through the setter, which substitutes a new empty style, so Default is never null.
      Default = null;
    }

    /// <summary>
    /// Если не важны маркер и стиль, то задавать ничего не надо: Default создает сам.
    /// </summary>
    public PointStyle Default
    {
      get { return m_default; }
      set { m_default = (value == null) ? new PointStyle() : value; }
    }

    public DataMarker DefaultMarker
    {
      get { return m_default.Marker; }
      set { m_default.Marker = value; }
    }

    public SeriesStyle DefaultSeriesStyle
    {
      get { return m_default.SeriesStyle; }
      set {m_default.SeriesStyle = value;}
    }

    /// <summary>
    /// Позволяет получить или установить настройки для конкретного значения.
    /// С помощью Default можно установить настройки по-умолчанию для значений.
    /// </summary>
    public PointStyle this[int i]
    {
      get
      {
        GrapeCity.ActiveReports.Core.Rendering.Tablix2.PointStyle point = this.GetStyle(i);
        // Per-point overrides win only when they set something; otherwise the default style is
        // returned.
        return ((point != null && !point.IsBlank) ? point : Default);
      }
    }

    public bool IsStyleSpecified(int i)
    {
      PointStyle point = this.GetStyle(i);
      // Counts as specified only when the point sets its own series style; a marker alone does
      // not.
      return point != null && point.SeriesStyle != null ;
  }


  /// <summary>
  /// Part of code, connected with individual styles
  /// </summary>
	public GrapeCity.ActiveReports.Core.Rendering.Tablix2.PointStyleOverrides PerPointStyleOverrides
	{
		get { return m_perPointStyle; }
		set { m_perPointStyle = value; }
	}

	public bool HasPerPointStyles
	{
		get { return m_perPointStyle != null; }
	}

    /// <summary>
    /// Without overrides every point has no style of its own.
    /// </summary>
    private PointStyle GetStyle(int pointIndex)
    {
      if(m_perPointStyle!=null)
        return m_perPointStyle.GetPointStyle(pointIndex);
      return null;
    }

    private GrapeCity.ActiveReports.Core.Rendering.Tablix2.PointStyle m_default;
    private GrapeCity.ActiveReports.Core.Rendering.Tablix2.PointStyleOverrides m_perPointStyle = null;
  }
}
