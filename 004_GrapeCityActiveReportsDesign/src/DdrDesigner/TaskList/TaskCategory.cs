/*
 * Task list categories with explicit values; after All = 1, the rest are multiples of ten, such as
 * BuildCompile = 0xA (10) and Html = 0x46 (70).
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.TaskList
{
    internal enum TaskCategory
    {
        All = 0x1,
        BuildCompile = 0xA,
        CodeSense = 0x1E,
        Comments = 0x14,
        Html = 0x46,
        Miscellaneous = 0x3C,
        Shortcuts = 0x28,
        User = 0x32,
    }
}
