namespace GrapeCity.Enterprise.Data.Expressions
{
    /// <summary>
    /// Handles the ItemAdded and ItemRemoved events of <see cref="ExpressionInfoCollection"/>.
    /// </summary>
    public delegate void ExpressionInfoCollectionEventHandler(object sender, ExpressionInfoCollectionEventArgs e);
}
