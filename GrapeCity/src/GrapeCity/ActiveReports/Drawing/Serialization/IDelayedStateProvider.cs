namespace GrapeCity.ActiveReports.Drawing.Serialization
{
    /// <summary>
    /// Answers, when a recorded page is replayed, the ids that the delayed content store gave out.
    /// </summary>
    public interface IDelayedStateProvider
    {
        bool GroupVisible(string groupId);
        DelayedStringUpdated GetDelayedString(string textBoxId);
    }
}
