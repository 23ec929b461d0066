/*
 * Holds one point's style: an optional data marker, an optional series style and a flag limiting
 * markers to the start and end of each run of points.
 */
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;


namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
	/// <summary>
	/// Represents vector of properties of one value
	/// </summary>
	internal class PointStyle
	{
		public PointStyle()
		{
		}

		public PointStyle(SeriesStyle seriesStyle, DataMarker marker) : this()
		{
			this.m_seriesStyle = seriesStyle;
			this.m_marker = marker;
		}

		public DataMarker Marker
		{
			get { return m_marker; }
			set { m_marker = value; }
		}

		public SeriesStyle SeriesStyle
		{
			get { return m_seriesStyle; }
			set { m_seriesStyle = value; }
		}

		/// <summary>
		/// Blank means marker and series style are both null; the flag is not checked, so a style
		/// with only the flag set still counts as blank.
		/// </summary>
		public bool IsBlank
		{
			get { return (m_marker == null) && (m_seriesStyle == null); }
		}

    public bool ShowBeginEndMarkersOnly
    {
      get { return m_showBeginEndMarkersOnly; }
      set
      {
        m_showBeginEndMarkersOnly = value;
      }
    }

	  private bool m_showBeginEndMarkersOnly = false;
	  private DataMarker m_marker = null;

	  private SeriesStyle m_seriesStyle = null;
	}
}
