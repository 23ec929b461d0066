namespace GrapeCity.ActiveReports.Design
{
    /// <summary>
    /// Represents the delegate that is used to handle the opening of a context menu.
    /// </summary>
    public delegate void ContextMenuOpenEventHandler(object sender, ContextMenuOpenArgs e);
}
