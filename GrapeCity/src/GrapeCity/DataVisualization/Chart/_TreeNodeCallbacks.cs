namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    ///     @exclude
    /// </summary>
    public delegate N _TreeNodeGroupingTraverseCallback<N, T>(N parent, T treeNode, int level);

    /// <summary>
    ///     @exclude
    /// </summary>
    public delegate bool _TreeNodePredicateCallback<T>(T treeNode, int level);

    /// <summary>
    ///     @exclude
    /// </summary>
    public delegate void _TreeNodeTraverseCallback<T>(T treeNode, int level);

}
