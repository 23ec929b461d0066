using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Field ids of the traceability report list (columns of TRACEABILITYPROD_FIELDS).
	/// </summary>
	public enum SlpTraceabilityProdFieldId : int
	{
		slpTraceabilityProdTotalCount = TRACEABILITYPROD_FIELDS.PRICE,
		slpTraceabilityProdCount = TRACEABILITYPROD_FIELDS.QUANTITY,
		slpTraceabilityProdFixedWeight = TRACEABILITYPROD_FIELDS.WEIGHT,
	}
}
