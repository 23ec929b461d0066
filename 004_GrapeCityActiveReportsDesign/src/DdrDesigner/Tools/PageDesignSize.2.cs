/*
 * Holds a named page size as a value pairing a name with a width and height, offering a rotated
 * copy and a landscape test; ToString returns only the name.
 */
using GrapeCity.ActiveReports.Core;
using GrapeCity.ActiveReports.PageReportModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    // struct so no one can change the value of an item from the collection
    [StructLayout(LayoutKind.Auto)]
    internal struct PageDesignSize
    {
        public PageDesignSize(string name, Length width, Length height)
        {
            Name = name;
            Size = new DesignSize(width, height);
        }

        [System.ComponentModel.Browsable(false)]
        public string Name { get; private set; }

        public Length Width => Size.Width;
        public Length Height => Size.Height;

        [System.ComponentModel.Browsable(false)]
        public DesignSize Size { get; }

        public override string ToString() => Name;

        /// <summary>
        /// Swaps the dimensions but keeps the name, so 8.5 by 11 becomes 11 by 8.5.
        /// </summary>
        public PageDesignSize Rotate() => new(Name, Height, Width);

        /// <summary>
        /// A zero height is never landscape, even when the width exceeds it.
        /// </summary>
        public bool IsLandscape() => Width > Height && !Height.IsZero;
    }
}
