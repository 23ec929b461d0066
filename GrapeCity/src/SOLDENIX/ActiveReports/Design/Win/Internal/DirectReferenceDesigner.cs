namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Marks a report item designer whose component an undo unit keeps by reference instead of as a
    /// serialized copy (declared nowhere in the tree; the map and table of contents designers implement
    /// it with no members, and ComponentUndoUnit only tests a designer for it).
    /// </summary>
    internal interface DirectReferenceDesigner
    {
    }
}
