/*
 * Wraps a chart and a service provider for the rendering tree, rejecting null for either, and
 * exposes the chart and its type. Its layout shrinks the given rectangle by a margin before
 * storing it.
 */
using System;
using System.Drawing;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Core.Rendering.Tablix2;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;


namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
	internal sealed class ChartHost :
		ActiveReports.Core.Rendering.Tablix2.ChartElementBase
	{
		private readonly GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart
      m_chart;

    private readonly System.IServiceProvider m_services;

    public ChartHost(
      Extensibility.Rendering.Components.Chart.IChart chart,
      System.IServiceProvider services)
		{
			if (chart == null)
        throw new System.ArgumentNullException("chart");
			
			if (services == null)
        throw new System.ArgumentNullException("services");

			m_chart = chart;
			m_services = services;
		}

    internal GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart 
      Chart
    {
      get { return m_chart; }
		}


		public System.IServiceProvider ServiceProvider
		{
			get{ return m_services; }
		}

		public override void SetBoundRect(LayoutDevice device, System.Drawing.RectangleF rc)
		{
			// Negative Inflate removes 3.2% of the width from each side and of the height from top
			// and bottom; a 1000x500 rect at (0,0) becomes 936x468 at (32,16).
			RectangleF newBounds = RectangleF.Inflate(rc, -rc.Width * 0.032f, -rc.Height * 0.032f);
			base.SetBoundRect(device, newBounds);
		}

		public GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.ChartType Type
		{
			get { return m_chart.Type; }
		}
	}
}
