/*
 * Holds one meat cut test record for a scale, with every value except ScaleId kept as text.
 */
namespace Teltavik.Slp.Utils
{
    public class MeatCutTestEntity
    {
        public int ScaleId;
        public string Test_No;
        public string Operator_No;
        public string Vendor_No;
        public string Product_No;
        public string ProductCost;
        public string ProductWeight;
    }
}
