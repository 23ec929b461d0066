using System;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;


namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
	/// <summary>
	/// Prepared legend entries
	/// </summary>
    internal class LegendItem2 :
        System.ICloneable
	{
		private string m_text = string.Empty;
	  private StdLegendMarkers m_style;
	  private BorderLineSpec m_line;
	  private BackdropElement m_backdrop;
	  private BorderElement m_border;
	  private DataMarker m_marker;

		public string Text
		{
			get { return m_text; }
			set { m_text = value; }
		}

		public StdLegendMarkers Style
		{
			get { return m_style; }
			set { m_style = value; }
		}

		public BorderLineSpec Line
		{
			get { return m_line; }
			set { m_line = value; }
		}

		public BackdropElement Backdrop
		{
			get { return m_backdrop; }
			set { m_backdrop = value; }
		}

		public BorderElement Border
		{
			get { return m_border; }
			set { m_border = value; }
		}

		public DataMarker Marker
		{
			get { return m_marker; }
			set { m_marker = value; }
		}
    /// <summary>
    /// Делает копию элемента списка с тем, чтобы он мог быть использован
    /// для изменения одного из атрибутов (например, цвета)
    /// </summary>
    public object Clone()
    {
      // A shallow copy: the line, backdrop, border and marker objects stay shared, so change the
      // copy by assigning new objects, not by editing the shared ones.
      return this.MemberwiseClone();
    }
  }
}
