/*
 * Attribute, usable on any target, that stores a width and height as a SizeF, which can be read or
 * replaced through Size.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Controls.Design
{
	[AttributeUsage(AttributeTargets.All)]
	public class DefaultSizeAttribute : Attribute
	{
		SizeF m_size;

		public DefaultSizeAttribute(float width, float height)
		{
			m_size.Width = width;
			m_size.Height = height;
		}

		public SizeF Size
		{
			get { return m_size; }
			set { m_size = value; }
		}
	}
}
