using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.BarCodes;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Structure holding aztec property bags.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct DesignAztecOptions
	{
		/// <summary>
		/// The three values are plain ints stored unchecked; a default instance holds zero for
		/// each.
		/// </summary>
		private readonly int _errorCorrection;
		private readonly int _layers;
		private readonly int _encoding;

		/// <summary>
		/// Gets the percentage of error correction to be included in the symbol or Sets the ratio of error correction data codewords through the constructor of DesignAztecOptions class.
		/// </summary>
		[DescriptionAttribute("Desc_AztecOptions_ErrorCorrection")]
		public int ErrorCorrection
		{
			get
			{
				return this._errorCorrection;
			}
		}
		/// <summary>
		/// Gets the number of codewords the symbol is made up of.
		/// </summary>
		[DescriptionAttribute("Desc_AztecOptions_Layers")]
		public int Layers
		{
			get
			{
				return this._layers;
			}
		}
		/// <summary>
		/// Gets the framework assigned character encoding name. Or Sets the framework assigned character encoding name.
		/// </summary>
		[DescriptionAttribute("Desc_AztecOptions_Encoding")]
		public int Encoding
		{
			get
			{
				return this._encoding;
			}
		}

		/// <summary>
		/// Initializes a new instance of the DesignAztecOptions class.
		/// </summary>
		/// <param name="errorCorrection">Ratio of error correction data codewords.</param>
		/// <param name="layers">Number of codewords the symbol is made up of.</param>
		/// <param name="encoding">Character encoding name.</param>
		public DesignAztecOptions(int errorCorrection, int layers, int encoding)
		{
			this._errorCorrection = errorCorrection;
			this._layers = layers;
			this._encoding = encoding;
		}
}
} 
