using System;
using System.ComponentModel.Design;
using System.Drawing;

/// <summary>
/// Types and interfaces to support design for ActiveReports
/// </summary>
namespace GrapeCity.ActiveReports.Controls.Design
{
	/// <summary>
	/// An attribute that indicates the default size a ToolBox item should have when 
	/// a user drags it onto a designer. For example: the control toolbox shows this value.
	/// </summary>
	/// <example>FileDialog f; DefaultSizeAttribute d=TypeDescriptor.GetAttributes( f )[ typeof( DefaultSizeAttribute ) ] as DefaultSizeAttribute; // retrieve the default size value from FileDialog.</example>
	[AttributeUsage( AttributeTargets.All )]
	public class DefaultSizeAttribute : Attribute
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DefaultSizeAttribute( float width, float height )
		{
			// Width and height are in the designer's units, taken as given without checks.
			m_size.Width = width;
			m_size.Height = height;
		}

		/// <summary>
		/// Default size for a ToolBox item.
		/// </summary>
		public SizeF Size
		{
			get
			{
				return m_size;
			}
			set
			{
				m_size = value;
			}
		}

		// State.
		SizeF m_size;
	}
}
