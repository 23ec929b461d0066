/*
 * Wraps an SVG path expression and turns it into path commands the first time the commands are
 * read. Two of these paths are equal when their expression strings match.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SvgPath : _Path, ISvgPath
    {
        private string _svgExpression;

        public _SvgPath(string expression = null) : base()
        {
            // A null expression is stored as "", which the lazy parse check in the commands getter
            // relies on.
            _svgExpression = expression == null ? "" : expression;
        }

        public override List<IPathCommand> commands
        {
            get
            {
                // The expression is parsed only while the cached list is empty and the expression
                // is non-empty, so a parse that yields no commands runs again on the next read.
                if (_pathCommands.Count == 0 && _expression != "")
                {
                    var parsedCommands = _PathCommandBuilder._defaultPathCommandBuilder._buildPathCommands(_svgExpression);

                    // A null parse result becomes an empty list, so the base getter never returns
                    // null.
                    _pathCommands = parsedCommands == null ? new List<IPathCommand>() : parsedCommands;
                }

                return base.commands;
            }
        }

        public string _expression
        {
            get { return _svgExpression; }
        }

        public override bool equalsWith(IPath other)
        {
            if (this == other)
                return true;
            if (other == null)
                return false;
            if (!(other is _SvgPath))
                return false;

            // Equality compares the raw expression strings, not the parsed commands.
            return _expression == (other as _SvgPath)._expression;
        }
    }
}
