/*
 * Holds a formula's encoded bytes together with their BIFF version and the formula length. Clone
 * copies the byte array, so changes to a clone's bytes do not reach the source.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for FormulaData.
	/// </summary>
	internal class FormulaData:ICloneable
	{
		public int BiffVersion;
		/// <summary>
		/// Token byte count, which can be smaller than Data.Length when Data was read with trailing
		/// record bytes.
		/// </summary>
		public int FormulaLength;
		public byte[] Data;

		public FormulaData(int biffVersion, int formulaLength, byte[] data)
		{
			BiffVersion = biffVersion;
			FormulaLength = formulaLength;
			Data = data;
		}
		#region ICloneable Members

		object ICloneable.Clone()
		{
			return Clone();
		}

		public FormulaData Clone()
		{
			return new FormulaData(this.BiffVersion, this.FormulaLength, (byte[])this.Data.Clone());
		}

		#endregion
	}
}
