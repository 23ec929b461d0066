/// <summary>
/// A TablePairForeignKeys with the foreign keys from the right table back to the left one
/// (JoinedTableCollection). Written from its callers.
/// </summary>
internal sealed class PairWithForeignKeys<TPair, TKeys>
{
    private readonly TPair pair;
    public readonly TKeys fks2;

    public PairWithForeignKeys(TPair pair, TKeys fks2)
    {
        this.pair = pair;
        this.fks2 = fks2;
    }

    public TPair tp()
    {
        return pair;
    }
}
