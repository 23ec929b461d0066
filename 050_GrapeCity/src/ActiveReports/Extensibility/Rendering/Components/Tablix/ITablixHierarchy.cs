namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Tablix
{
    /// <summary>
    /// Represents the ITablixHierarchy interface. This interface defines properties that return a
    ///  ITablixHierarchy object.
    /// </summary>
    public interface ITablixHierarchy
    {
        /// <summary>
        /// Returns the tablix members.
        /// </summary>
        IItemCollection<ITablixMember> MemberCollection { get; }

        /// <summary>
        /// Returns the columns dimensions including static cell widths.
        /// </summary>
        IItemCollection<int> LevelSizes { get; }
    }
}
