/// <summary>
/// A RelationTablePair with the schema table of the right side (JoinedTableCollection). Written
/// from its callers.
/// </summary>
internal sealed class RelationTablesPair<TPair, TTable>
{
    private readonly TPair pair;
    public readonly TTable t2;

    public RelationTablesPair(TPair pair, TTable t2)
    {
        this.pair = pair;
        this.t2 = t2;
    }

    public TPair ti()
    {
        return pair;
    }
}
