using System;

namespace GrapeCity.Licenses
{
    /// <summary>
    /// Coded features for dropdown key and disabled features.
    /// </summary>
    [Flags]
    internal enum Features
    {
        /// <summary>No feature.</summary>
        None = 0,
        /// <summary>The feature Engine.</summary>
        Engine = 0x01,
        /// <summary>The feature Enginepro.</summary>
        EnginePro = 0x03,
        /// <summary>The feature Export.</summary>
        Export = 0x04,
        /// <summary>The feature Exportpro.</summary>
        ExportPro = 0x0C,
        /// <summary>Web viewer license feature</summary>
        WebViewer = 0x10,
        /// <summary>Web designer license feature</summary>
        WebDesigner = 0x20,
        /// <summary>Windows viewer license feature</summary>
        WinViewer = 0x40,
        /// <summary>Windows designer license feature</summary>
        WinDesigner = 0x80,
        /// <summary>Windows editor pane rich text box</summary>
        EditorPane = 0x100,
        /// <summary>Web Forms viewer license feature</summary>
        WebFormsViewer = 0x200,
        /// <summary>Professional</summary>
        Professional = 0x1FFF,
        /// <summary>Standard version</summary>
        Standard = Export | WinViewer | Engine | EditorPane
    }
}
