using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Rendering.Components.Barcode;
using GrapeCity.Enterprise.Data.Expressions;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Stores all options that define EAN128Fnc1Options.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct DesignEan128Fnc1Options
	{
		/// <summary>
		/// Dpi, module size and bar adjust are stored as plain ints with no range checks; zero or
		/// negative values are kept.
		/// </summary>
		private readonly int _dpi;
		private readonly int _moduleSize;
		private readonly int _barAdjust;
		/// <summary>
		/// Initializes a new instance of the DesignEan128Fnc1Options class.
		/// </summary>
		/// <param name="dpi">Dpi</param>
		/// <param name="moduleSize">Module size</param>
		/// <param name="barAdjust">bar adjust</param>
		public DesignEan128Fnc1Options(int dpi, int moduleSize, int barAdjust)
		{
			this._dpi = dpi;
			this._moduleSize = moduleSize;
			this._barAdjust = barAdjust;
		}
		/// <summary>
		/// Gets the Dpi value of the barcode symbol.
		/// </summary>
		[DescriptionAttribute("Desc_Code128Options_Dpi")]
		public int Dpi
		{
			get
			{
				return this._dpi;
			}
		}
		/// <summary>
		/// Gets the module size of the barcode symbol.
		/// </summary>
		[DescriptionAttribute("Desc_Code128Options_ModuleSize")]
		public int ModuleSize
		{
			get
			{
				return this._moduleSize;
			}
		}
		/// <summary>
		/// Gets the bar adjust of the barcode symbol.
		/// </summary>
		[DescriptionAttribute("Desc_Code128Options_BarAdjust")]
		public int BarAdjust
		{
			get
			{
				return this._barAdjust;
			}
		}
}
} 
