/*
 * Keeps a list of path commands and compares paths by those commands.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _Path : IPath
    {
        protected List<IPathCommand> _pathCommands;

        public _Path(List<IPathCommand> commands = null)
        {
            // A null argument gives an empty list, so the commands list is never null.
            _pathCommands = commands ?? new List<IPathCommand>();
        }

        [Obsolete("The \"expression\" has been deprecated.")]
        public string expression => _PathCommandUtility._getPathExpression(this, false);

        /// <summary>
        /// This is virtual so that a subclass can fill the list on first read.
        /// </summary>
        public virtual List<IPathCommand> commands => _pathCommands;

        public virtual bool equalsWith(IPath other)
        {
            if (this == other)
                return true;
            if (other == null)
                return false;
            // Only other _Path instances can be equal, and they are compared command by command.
            if (!(other is _Path))
                return false;

            return _PathCommandEqualityComparer._pathCommandArrayEqualityComparer._equalsWith(commands, (other as _Path).commands);
        }
    }
}
