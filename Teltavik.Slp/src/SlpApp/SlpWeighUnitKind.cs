namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// Weigh unit of a PLU (PLU_FIELDS.SALEMODE) as the UNI serializers name it. The host import
	/// stores 1 for a normal and 4 for a 100 g sale mode. No file shows the codes of g and lb;
	/// they take 0 and 2, the codes left beside kg and 100 g.
	/// </summary>
	public enum SlpWeighUnitKind : int
	{
		g = 0,
		kg = 1,
		lb = 2,
		g100 = 4,
	}
}
