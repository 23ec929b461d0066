/// <summary>
/// A pair of tables with the foreign keys from the left table to the right one
/// (JoinedTableCollection). Written from its callers.
/// </summary>
internal sealed class TablePairForeignKeys<TPair, TKeys>
{
    private readonly TPair pair;
    public readonly TKeys fks1;

    public TablePairForeignKeys(TPair pair, TKeys fks1)
    {
        this.pair = pair;
        this.fks1 = fks1;
    }

    public TPair tl()
    {
        return pair;
    }
}
