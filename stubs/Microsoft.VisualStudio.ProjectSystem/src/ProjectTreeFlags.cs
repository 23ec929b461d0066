// Stand-in for Visual Studio's project system API (see the project file): the flags a project tree node carries.
using System;

namespace Microsoft.VisualStudio.ProjectSystem
{
    public struct ProjectTreeFlags
    {
        private readonly Common _flags;

        public ProjectTreeFlags(Common flags) => _flags = flags;

        public static ProjectTreeFlags SourceFile => new ProjectTreeFlags(Common.SourceFile);

        public bool Contains(Common flags) => (_flags & flags) == flags;

        public bool Contains(ProjectTreeFlags flags) => Contains(flags._flags);

        [Flags]
        public enum Common : long
        {
            None = 0,
            SourceFile = 1,
        }
    }
}
