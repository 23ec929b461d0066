namespace GrapeCity.ActiveReports.Internal
{
    /// <summary>
    /// Base of the product's licence record (LicenseValidator), declared nowhere in the tree; written
    /// from its one subclass, which holds all the members its callers use.
    /// </summary>
    internal abstract class LicenseBase<TProduct> where TProduct : LicenseProduct, new()
    {
    }
}
