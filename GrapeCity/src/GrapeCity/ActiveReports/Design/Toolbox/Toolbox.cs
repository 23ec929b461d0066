using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
	/// <summary>
	/// Represents the toolbox containing tools, for introducing non-standard elements into the report design.
	/// </summary>
	/// <remarks>
	/// <para>The <see cref="Toolbox"/> is one of the main parts of the <see cref="DesignSurface"/>. This <see cref="Control"/> displays <see cref="Tool"/>s in several groups.
	/// To use the tools, drag them onto the design surface.</para>
	/// <seealso cref="BaseToolbox"/>
	/// <seealso cref="Group"/>
	/// </remarks>
	[Serializable]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(CommonResources), "CommonResources.Toolbox.bmp")]
	[LocalizedDescriptionAttribute2("Desc_Toolbox")]
	public sealed class Toolbox : BaseToolbox
	{
		/// <summary>
		/// Initializes a new instance of the ActiveReports <see cref="Toolbox"/> class.
		/// </summary>
		/// <seealso cref="BaseToolbox"/>
		/// <seealso cref="Group"/>
		/// <seealso cref="GrapeCity.ActiveReports.Design.DesignSurface"/>
		public Toolbox()
		{
		}

		/// <summary>
		/// Creates a the tool button with given tool item.
		/// </summary>
		/// <param name="toolboxItem">The toolbox item to use on this tool.</param>
		/// <returns>The new tool button with given tool item.</returns>
		internal override Button CreateButton(System.Drawing.Design.ToolboxItem toolboxItem)
		{
			// The classic toolbox uses plain check-style buttons, so selecting a tool keeps it
			// pressed.
			return new Button()
			{
				Text = toolboxItem.DisplayName,
				ButtonStyle = ButtonStyle.Check,
				ToolboxItem = toolboxItem
			};
		}
	}
}
