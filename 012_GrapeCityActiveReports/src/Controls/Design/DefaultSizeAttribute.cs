using System;
using System.Drawing;
using GrapeCity.ActiveReports.Controls;

namespace GrapeCity.ActiveReports.Controls.Design
{
	/// <summary>
	/// This allows the control writer to specify a default width/height for the control.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class DefaultSizeAttribute : System.Attribute
	{
		/// <summary>
		/// Stored as a value type, so a copy taken through Size does not change the attribute.
		/// </summary>
		private SizeF m_size;
		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultSizeAttribute"/> class.
		/// </summary>
		/// <param name="width">The width.</param>
		/// <param name="height">The height.</param>
		public DefaultSizeAttribute(float width, float height)
		{
			m_size.Width = width;
			m_size.Height = height;
		}

		/// <summary>
		/// Gets or sets the size.
		/// </summary>
		/// <value>The size.</value>
		public SizeF Size
		{
			get { return m_size; }
			set { m_size = value; }
		}
	}
}
