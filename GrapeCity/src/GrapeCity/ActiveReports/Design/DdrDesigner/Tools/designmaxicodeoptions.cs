using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.BarCodes;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Structure containing maxicode mode.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct DesignMaxiCodeOptions
	{
		/// <summary>
		/// This is the only field; a default instance holds the zero value of MaxiCodeMode.
		/// </summary>
		private readonly MaxiCodeMode _mode;


		/// <summary>
		/// Gets the mode of MaxiCode or Sets the mode of MaxiCode through constructor of DesignMaxiCodeOptions class.
		/// </summary>
		[DescriptionAttribute("Desc_MaxiCode_Mode")]
		public MaxiCodeMode Mode
		{
			get
			{
				return this._mode;
			}
		}

		/// <summary>
		/// Initializes a new instance of the DesignMaxiCodeOptions class.
		/// </summary>
		/// <param name="mode">MaxiCode mode.</param>
		public DesignMaxiCodeOptions(MaxiCodeMode mode)
		{
			// The mode can only be set here, since Mode has no setter.
			this._mode = mode;
		}
}
} 
