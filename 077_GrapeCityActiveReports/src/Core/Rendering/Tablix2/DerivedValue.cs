/*
 * Pairs a double value with a flag marking whether it was derived.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
	internal struct DerivedValue
	{
		public bool IsDerived;
		public double Value;
    
    public DerivedValue(bool isDerived, double val)
		{
			this.IsDerived = isDerived;
			this.Value = val;
		}
	}
}
