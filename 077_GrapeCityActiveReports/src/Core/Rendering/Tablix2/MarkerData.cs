/*
 * Holds marker layout per series and per point for one chart layer and draws the markers from it.
 * The constructor sizes a jagged array with one row per filtered series, each row as long as the
 * longest series, adjusted by RangeHelper against the X axis when the renderer is axis-ranged.
 * Prepare fills each slot with label text and measured label size, positions arrive through
 * PutPosition, and DrawMarkers draws each slot that has a position. Since construction reads the
 * layer's renderer, the layer needs a renderer before this object is built.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using GrapeCity.ActiveReports.Core.Rendering.Tablix2;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Draw;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;


namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
internal sealed class MarkerData {
	/// <summary>
	/// Owning layer; its renderer supplies the filtered series and its axes the label bounds and
	/// clip.
	/// </summary>
	private readonly ChartLayer m_layer;
    /// <summary>
    /// Indexed [series][point]; a null slot means nothing was recorded for that point and it is not
    /// drawn.
    /// </summary>
    private GrapeCity.ActiveReports.Core.Rendering.Tablix2.MarkerLayout[][] m_data;

    private GrapeCity.ActiveReports.Core.Rendering.Tablix2.ChartLayer Layer
	{
		get { return m_layer; }
	}

    public MarkerData(GrapeCity.ActiveReports.Core.Rendering.Tablix2.ChartLayer layer)
	{
		this.m_layer = layer;
		this.AllocateMarkerData();
	}

	/// <summary>
	/// max becomes the largest point count over the filtered series, 0 when there are none, and min
	/// stays 0 unless the ranged adjustment changes it; series of 5, 8 and 3 points give max 8.
	/// </summary>
	private void FindMinMaxNumPoints(out int min, out int max)
	{
		min = max = 0;
        foreach (GrapeCity.ActiveReports.Core.Rendering.Tablix2.SeriesView view in m_layer.Renderer.GetFilteredSeriesColl())
		{
			max = System.Math.Max(max, view.Series.Count);
		}
        if (m_layer.Renderer.IsAxisRanged)
			RangeHelper.bcxx(ref min, ref max, m_layer.AxisX);
	}

	private void AllocateMarkerData()
	{
		// One row per filtered series, each as long as the second value from FindMinMaxNumPoints;
		// every slot starts null.
		int SeriesNum = 0;
        foreach (GrapeCity.ActiveReports.Core.Rendering.Tablix2.SeriesView view in m_layer.Renderer.GetFilteredSeriesColl())
			SeriesNum++;
		int firstPoint, pointCount;
		this.FindMinMaxNumPoints(out firstPoint, out pointCount);

        m_data = new GrapeCity.ActiveReports.Core.Rendering.Tablix2.MarkerLayout[SeriesNum][];
		for (int i = 0; i < SeriesNum; i++)
		{
            m_data[i] = new GrapeCity.ActiveReports.Core.Rendering.Tablix2.MarkerLayout[pointCount];
		}
	}

	/// <summary>
	/// Goes through the indexer, so an empty slot is created first.
	/// </summary>
	public void PutPosition(int seriesNo, int pointNo, PointF pos)
	{
		this[seriesNo, pointNo].Position = pos;
	}

	/// <summary>
	/// Writes positions from point 0 upward; an array longer than the row throws
	/// IndexOutOfRangeException.
	/// </summary>
	public void PutPosition(int seriesNo, PointF[] pos)
	{
		for (int i = 0; i < pos.Length; i++)
			this[seriesNo, i].Position = pos[i];
	}

	/// <summary>
	/// Reads the array directly, so the check does not create a slot.
	/// </summary>
	private bool IgnorePoint(int seriesNo, int pointNo)
	{
		return m_data[seriesNo][pointNo] == null;
	}

    /// <summary>
    /// Both indices must lie inside the allocated array, else IndexOutOfRangeException; a read
    /// through it never yields null.
    /// </summary>
    private GrapeCity.ActiveReports.Core.Rendering.Tablix2.MarkerLayout this[int seriesNo, int pointNo]
	{
		get
		{
			// Auto-allocate the elements, to save space (since not all
			// slots in the array wind up needing data)
			if (m_data[seriesNo][pointNo] == null)
			{
                m_data[seriesNo][pointNo] = new GrapeCity.ActiveReports.Core.Rendering.Tablix2.MarkerLayout();
			}
			return m_data[seriesNo][pointNo];
		}
	}

  public void
    DrawMarkers(GrapeCity.ActiveReports.Core.Rendering.Tablix2.DrawingDevice device, GrapeCity.ActiveReports.Core.Rendering.Tablix2.SeriesView sv,
    int seriesIndex, GrapeCity.ActiveReports.Core.Rendering.Tablix2.PlacementContext labelRenderingContext
    )
	{
		// Starts from the full series length; for ranged axes the first point and count are
		// adjusted against the X axis.
		int firstPoint = 0;
		int pointCount = sv.Series.Count;
        // Without a shared context, one is built from the X axis line for this series alone.
        if (labelRenderingContext == null)
          labelRenderingContext = new GrapeCity.ActiveReports.Core.Rendering.Tablix2.PlacementContext(Layer.AxisX.Line);
            if (m_layer.Renderer.IsAxisRanged)
			RangeHelper.bcxx(ref firstPoint, ref pointCount, m_layer.AxisX);
		// The index map is used only when its index is above 0 and inside the series set; it turns
		// a drawn position into the data point number.
		int iSeriesIndex = sv.cbsz.Renderer.SeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.DataPointIndex);
        GrapeCity.ActiveReports.Core.Rendering.Tablix2.PointIndexMap indexes = (iSeriesIndex > 0 && sv.SeriesSet.Count > iSeriesIndex) ? sv.SeriesSet[iSeriesIndex] : null;
    // В случая, когда на плоскости одновременно размещены графики с разным количеством значений
    // MarkerInfo может быть короче чем кол-во отображаемых точек
    pointCount = Math.Min(m_data[seriesIndex].Length, pointCount);

    // In begin/end mode a marker is drawn only at the start or end of a run of drawable points;
    // for drawable points 0, 1, 2 followed by a gap, markers go at 0 and 2, and a lone point gets
    // none.
    bool l_showBeginEndMarkersOnly = sv.Point.Default.ShowBeginEndMarkersOnly;
    bool l_isFirstPoint = true;

    // для Bubble Drawer'а -- для задания клипа маркеров
    RectangleF? l_clipBackUp = device.cbtm;
    bool l_clipAssigned = false;

    for (int i = 0; i < pointCount; i++)
	    {
        GrapeCity.ActiveReports.Core.Rendering.Tablix2.DataMarker pointMarker;
        GrapeCity.ActiveReports.Core.Rendering.Tablix2.MarkerLayout MarkerInfo;
      // A point with no marker, no slot or no position ends the run, so the next drawable point
      // counts as a run start.
      if (!this.GetMarkerInfo(i, firstPoint, seriesIndex, sv, out pointMarker, out MarkerInfo))
      {
        l_isFirstPoint = true;
        continue;
      }

      if (l_showBeginEndMarkersOnly)
      {
        GrapeCity.ActiveReports.Core.Rendering.Tablix2.DataMarker pointMarker1;
        GrapeCity.ActiveReports.Core.Rendering.Tablix2.MarkerLayout MarkerInfo1;
        if (l_isFirstPoint) // Проверяем, есть ли следующие
        {
          if (i >= pointCount - 1 || !this.GetMarkerInfo(i + 1, firstPoint, seriesIndex, sv,
                                   out pointMarker1, out MarkerInfo1)) continue; // следующих нету - не рисуем
        }
        else
        {
          if (i < pointCount - 1 && this.GetMarkerInfo(i + 1, firstPoint, seriesIndex, sv,
                                   out pointMarker1, out MarkerInfo1))
            // Следующий маркер - есть?  Поздно уже - не рисуем
          continue;
        }
      }
      l_isFirstPoint = false;

      if (pointMarker.Backdrop != null)
        pointMarker.Backdrop.cbtb = true;

      // Applies whenever the marker has a label: bounds span the axes' world sizes, rotation
      // follows swapped axes, and the size measured in Prepare is passed on.
      if (MarkerInfo.Text.Length >= 0 && pointMarker.Label != null)
      {
        pointMarker.Label.OutputAreaBounds = new RectangleF(0, 0, Layer.AxisX.WorldWidth, Layer.AxisY.WorldWidth);
        pointMarker.Label.IsRotated = Layer.PlotArea.SwappedAxes;
        pointMarker.Label.Font.ExternalBounds = MarkerInfo.BoundRect;
      }

      // Loop positions are relative to firstPoint; the map, when present, converts the result to
      // the number MarkerScope receives.
      int actualPointNumber = firstPoint + i;
      if (indexes!=null)
        actualPointNumber = unchecked((int)indexes[actualPointNumber]);

      // The plot-area clip is set once, before the first drawn marker, so a series with nothing
      // drawn leaves the clip untouched.
      if(!l_clipAssigned)
      {
        device.cbtm = new RectangleF?(Layer.PlotArea.BoundRectWithOffset);
        l_clipAssigned = true; 
      }

      // The scope covers only this point's draw and is disposed right after it.
      using (new GrapeCity.ActiveReports.Core.Rendering.Tablix2.MarkerScope(sv, device, actualPointNumber))
        pointMarker.Draw(device, MarkerInfo.Position, MarkerInfo.Text, labelRenderingContext);
    }

    // для Bubble Drawer'а -- восстанавливаем клип маркеров до старого значения
    if (l_clipAssigned)
      device.cbtm = l_clipBackUp;
  }

		
	/// <summary>
	/// The per-point marker wins over the series marker. Returns false with data null when neither
	/// marker exists or the slot is empty; a slot whose position is still (0,0) is returned but
	/// reported as not drawable.
	/// </summary>
	public bool GetMarkerInfo(int index, int firstDataItem, int seriesIndex, SeriesView sv, out DataMarker pointMarker, out MarkerLayout data)
	{
        pointMarker = sv.Point[firstDataItem + index].Marker; // individual settings go first
        if (pointMarker == null)
		{
			Debug.Assert(false); // one of them has to be initialized
            pointMarker = sv.Marker;
		}
			
		// if we have no marker at all, don't even bother
		if ((pointMarker == null) || this.IgnorePoint(seriesIndex, index))
		{
			data = null;
			return false;
		}
        data = this[seriesIndex, index];
        if (data.Position == PointF.Empty)
		{ // Dont draw any marker at the origin of a chart
			return false;
		}
		return true;
	}

	/// <summary>
	/// Series are numbered in filtered order, matching the rows built in the constructor and
	/// Prepare, and all share one label placement context.
	/// </summary>
	public void DrawMarkers(GrapeCity.ActiveReports.Core.Rendering.Tablix2.DrawingDevice device)
	{
		int SeriesNum = 0;
        System.Collections.IEnumerable views = Layer.Renderer.GetFilteredSeriesColl();
        GrapeCity.ActiveReports.Core.Rendering.Tablix2.PlacementContext labelRenderingContext = new GrapeCity.ActiveReports.Core.Rendering.Tablix2.PlacementContext(Layer.AxisX.Line);
        foreach (GrapeCity.ActiveReports.Core.Rendering.Tablix2.SeriesView sv in views)
			this.DrawMarkers(device, sv, SeriesNum++, labelRenderingContext);
	}


	/// <summary>
	/// Runs before positions are stored and markers drawn; it creates a slot for each series and
	/// each point below max, so afterwards whether a point is drawn depends on its marker and
	/// position.
	/// </summary>
	public void Prepare(
    GrapeCity.ActiveReports.Core.Rendering.Tablix2.LayoutDevice device
    )
	{
    // кол-во серий = кол-ву выделенных пространств
    int min, max;
    this.FindMinMaxNumPoints(out min, out max);
    int SeriesNum = 0;
        foreach (GrapeCity.ActiveReports.Core.Rendering.Tablix2.SeriesView sv in Layer.Renderer.GetFilteredSeriesColl())
    {
      int
      xIndex = sv.cbsz.Renderer.SeriesIndex(GrapeCity.ActiveReports.Rendering.Components.Chart.Draw.SeriesIndexes.DataPointIndex);
      // Here the map is used for any index of 0 or above that is inside the series set.
      GrapeCity.ActiveReports.Core.Rendering.Tablix2.PointIndexMap
        x = xIndex >= 0 && sv.SeriesSet.Count > xIndex ? sv.SeriesSet[xIndex] : null;

      for (int pointIndex = 0; pointIndex < max; pointIndex++)
      {
        // The point is read at min plus the loop index; the per-point marker comes first and the
        // series marker is the fallback.
        GrapeCity.ActiveReports.Core.Rendering.Tablix2.DataMarker marker = sv.Point[min + pointIndex].Marker;
        if (marker == null)
          marker = sv.Marker;
        GrapeCity.ActiveReports.Core.Rendering.Tablix2.MarkerLayout markerInfo = this[SeriesNum, pointIndex];

        string text = string.Empty;
        // Text comes only from the provider, using the mapped point number; with no provider it
        // stays empty.
        if (sv.PointLabelProvider != null)
        {
          int actualPointNumber = min + pointIndex;
          if (x!=null)
            actualPointNumber = unchecked((int)x[actualPointNumber]);
          text = sv.PointLabelProvider.GetPointName(actualPointNumber).ToString();
        }
        
        markerInfo.Text = text;
        // No marker, no label or empty text leaves a zero size; otherwise the text is measured in
        // the label font bounded by the axes' world sizes.
        if (marker == null || marker.Label == null || text.Length == 0)
        {
          markerInfo.BoundRect = SizeF.Empty;
        }
        else
        {
          GrapeCity.ActiveReports.Core.Rendering.Tablix2.TextLabel meas =
            new GrapeCity.ActiveReports.Core.Rendering.Tablix2.TextLabel(
            marker.Label.Font, PointF.Empty, text);
          marker.Label.Font.ExternalBounds = new SizeF(Layer.AxisX.WorldWidth, Layer.AxisY.WorldWidth);
          markerInfo.BoundRect = device.MeasureText(meas).Bounds.Size;
        }
      }

      // The counter keeps each row matched to the series' place in filtered order.
      SeriesNum++;
    }
  }
}
}
