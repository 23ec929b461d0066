using System.Collections;
using System.Diagnostics;
using GrapeCity.ActiveReports.Core.Rendering.Tablix2;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;


namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
	/// <summary>
	/// One plane of a chart: a set of series views drawn against an X and a Y axis at depth Z.
	/// </summary>
	internal sealed class ChartLayer :
        AntiAliasedObject
    {
        private SeriesViewCollection m_seriesViews;
        private BoundedRegion m_plotArea;
        private AxisBase2 m_axisX;
        private AxisBase2 m_axisY;
        private float m_z;
        private ChartRenderer2 m_renderer;
        private MarkerData m_markerData;
        internal float zDepth;
        internal float zScaleFactor;
    /// <summary>
    /// Orders layers by Z; non-layer objects sort first, and the result is negated for descending
    /// order.
    /// </summary>
    internal class LayerZComparer :
    System.Collections.IComparer
    {
      /// <summary>
      /// Flag whether to sort ascending or descending
      /// </summary>
      private int ascending = 1;

      /// <summary>
      /// Constructor for a Comparer object
      /// </summary>
      /// <param name="accending">True to sort
      /// ascending, false to sort descending</param>
      public LayerZComparer(bool accending)
      {
        ascending = (accending ? 1 : -1);
      }

      /// <summary>
      /// Compare two objects and determine their relative ordering
      /// </summary>
      /// <param name="x">First object to compare</param>
      /// <param name="y">Second object to compare</param>
      /// <returns>-1 if expression x is less than expression y,
      /// 1 if x is greater than y, and 0 (zero) if no 
      /// comparison can be made</returns>
      public int Compare(object x, object y)
      {
        ChartLayer l_x = x as ChartLayer;
        ChartLayer l_y = y as ChartLayer;
        if (l_x == null)
          return -1;
        if (l_y == null)
          return 1;
        // Sign of the difference keeps the result in -1..1, and a NaN difference gives 0 rather
        // than an arbitrary order.
        float diff = l_x.Z - l_y.Z;
        return float.IsNaN(diff) ? 0 : ascending * System.Math.Sign(diff);
      }
    }
    private bool m_bVisible = true;

    /// <summary>
    /// Устанавливает и возвращает статус отображения слоя
    /// </summary>
    public bool Visible
    {
      get { return m_bVisible; }
      set { m_bVisible = value; }
    }

		public ChartLayer(AxisBase2 axisX, AxisBase2 axisY, float z)
		{
			m_axisX = axisX;
			m_axisY = axisY;
			m_z = z;
    }

    public BoundedRegion PlotArea
    {
      get { return m_plotArea; }
      set { m_plotArea = value; }
		}

    /// <summary>
    /// Выбирает и настраивает рисователь слоя.
    /// IMPORTANT: обязательно первый раз - перед вызовом Draw() 
    /// </summary>
    public ChartRenderer2 Renderer
    {
      get { return m_renderer; }
      set
      {
        m_renderer = value;
        // The renderer is bound to this layer on assignment, so it must be set before Prepare or
        // Draw; a null value throws here.
        m_renderer.bdcd(this);
      }
    }

    /// <summary>
    /// Оси, которые использует данный слой
    /// </summary>
    public AxisBase2 AxisX
    {
      get { return m_axisX; }
    }

    public AxisBase2 AxisY
    {
      get { return m_axisY; }
    }

    public float Z
    {
      get { return m_z; }
      set { m_z = value; }
    }

    /// <summary>
    /// Коллекция SeriesView этого слоя
    /// </summary>
    public SeriesViewCollection SeriesViews
    {
      get
      {
        if (m_seriesViews == null)
        {
          m_seriesViews = new SeriesViewCollection(this);
        }
        return m_seriesViews;
      }
    }

    /// <summary>
    /// Инициализирует рисователь перед отрисовкой
    /// </summary>
    /// <param name="device"></param>
    public void Prepare(GrapeCity.ActiveReports.Core.Rendering.Tablix2.LayoutDevice device)
    {
      // Marker data is dropped so it is rebuilt for the current series set on first access.
      m_markerData = null;
            // Marker data must exist before the renderer prepares, since renderers write marker
            // positions into it.
            MarkerData.Prepare(device);
            m_renderer.Prepare(device);
    }

		/// <summary>
		/// Рисует (или делегирует) "схему" данных точек на плоскости
		/// </summary>
		public void Draw(GrapeCity.ActiveReports.Core.Rendering.Tablix2.DrawingDevice device, float z, float zDepth, float zScaleFactor)
		{
            // Draw returns quietly without a renderer even though Prepare would throw.
            if (Renderer == null || !this.Visible)
				return;

            this.zDepth = zDepth;
            this.zScaleFactor = zScaleFactor;
			// The drawing plane is moved along Z by the layer depth scaled by zScaleFactor and
			// spanned by the two axis vectors.
			device.SetPlane(Vector3d.OrtZ * z * zScaleFactor, this.AxisX.AxisWorldVector, this.AxisY.AxisWorldVector);
            using (new DrawingDevice.kmf(device))
            {
                device.cbtk = true;
                // A failing renderer only asserts in debug builds; the exception is swallowed so
                // the remaining layers are still drawn.
                try
                {
                    Renderer.Draw(device);
                }
                catch (System.Exception)
                {
                    System.Diagnostics.Debug.Assert(false, string.Format("Failed to Draw layer, Z={0}", this.Z));
                }
            }
		}

		public MarkerData MarkerData
		{
			get
			{
				if (m_markerData == null)
					m_markerData = new MarkerData(this);
				return m_markerData;
			}
		}

		/// <summary>
		/// The format argument is ignored; without a label provider the text is empty.
		/// </summary>
		public string GetLabelText(SeriesView view, int pointIndex, string format)
		{
			string retVal = string.Empty;
			if (view.PointLabelProvider != null)
				retVal = view.PointLabelProvider.GetPointName(pointIndex).ToString();
			return retVal;
		}
	}
}
