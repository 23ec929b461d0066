/// <summary>
/// A table reference with the schema table it names (JoinedTableCollection). Written from its
/// callers.
/// </summary>
internal sealed class RelationTablePair<TLeft, TTable>
{
    public readonly TLeft left;
    public readonly TTable t1;

    public RelationTablePair(TLeft left, TTable t1)
    {
        this.left = left;
        this.t1 = t1;
    }
}
