namespace GrapeCity.ActiveReports.Core.Export.Svg.Internal.SvgMetaCanvas
{
    /// <summary>
    /// Group store interface
    /// </summary>
    public interface ISvgGroupStore
    {
        /// <summary>
        /// Adds group to store
        /// </summary>
        /// <param name="group">Group</param>
        /// <returns>Group id</returns>
        string AddGroup(SvgGroup group);

        /// <summary>
        /// Gets group from store
        /// </summary>
        /// <param name="id">Group id</param>
        /// <returns>Group or null if group with given id wasn't found</returns>
        /// <exception cref="System.ArgumentNullException">If input parameter is null</exception>
        SvgGroup GetGroup(string id);
    }
}
