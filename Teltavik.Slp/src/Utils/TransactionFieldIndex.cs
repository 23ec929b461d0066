// Written for the build: the columns of the transaction production table (TableTranProd) that
// TWCSTC_MeatCutTest reads: ScaleId (2) and SalesMode (9).
namespace Teltavik.Slp.Utils
{
	public enum TransactionFieldIndex
	{
		m_ScaleId = 2,
		m_PriceMode = 9,
	}
}
