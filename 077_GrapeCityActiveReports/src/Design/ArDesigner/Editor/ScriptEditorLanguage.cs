namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
    /// <summary>
    /// Define the language to be highlighted and evaluated.
    /// </summary>
    internal enum ScriptEditorLanguage
    {
        /// <summary>
        /// The C# language.
        /// </summary>
        CSharp = 0,

        /// <summary>
        /// The VB .NET language.
        /// </summary>
        VbNet = 1,
    }
}
