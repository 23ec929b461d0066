using System;
using System.Reflection;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart
{
	/// <summary>
	/// Represents three-dimensional properties of <see cref="DesignChart"/>.
	/// </summary>
	internal class DesignThreeDProperties : DesignPropertyHost
	{
		#region Fields
		private Chart chart;

		private ThreeDProperties threeDProperties;
		#endregion

		/// <summary>
		/// Gets or sets the enabled state of three-dimensional view for charts.
		/// </summary>
		private Boolean Enabled
		{
			get { return threeDProperties.Enabled; }
			set
			{
				threeDProperties.Enabled = value;
			}
		}

		public DesignThreeDProperties(Chart chart)
			: base(chart.ThreeDProperties, "ThreeDProperties", chart)
		{
			Initialize(chart, chart.ThreeDProperties);
		}

		/// <summary>
		/// Initializes the shadow properties for the specified chart.
		/// </summary>
		/// <param name="chart">The chart that is being provided properties.</param>
		/// <param name="realThreeDProperties">The actual chart three dimension properties.</param>
		public void Initialize(Chart chart, ThreeDProperties realThreeDProperties)
		{
			this.chart = chart;
			this.threeDProperties = realThreeDProperties;

			// The name must stay "Enabled" and the property must remain a non-public instance
			// member. Otherwise GetProperty returns null and reading Name throws.
			PropertyInfo enabledProperty = typeof(DesignThreeDProperties).GetProperty("Enabled", BindingFlags.NonPublic | BindingFlags.Instance);
			ShadowProperties[enabledProperty.Name] = new DesignPropertyHost.ShadowPropertyDescriptor(this, enabledProperty, this);
		}

		#region Implicit Conversions
		/// <summary>
		/// Returns the ThreeDProperties passed to Initialize. A null argument throws
		/// NullReferenceException.
		/// </summary>
		public static implicit operator ThreeDProperties(DesignThreeDProperties designProperties)
		{
			return designProperties.threeDProperties;
		}

		#endregion
	}
}
