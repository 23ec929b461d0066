/*
 * Base for command bar entries that carry text, an optional image and a command ID, ordered by
 * GroupPriority and then Priority. Dispose sets Image to null once and ignores any later calls.
 */
using System;
using System.Diagnostics;
using System.ComponentModel.Design;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    [DebuggerDisplay("CommandBar {CommandId}: {Text}")]
    internal abstract class CommandBarItem : IComparable, IDisposable
    {
        private bool _isDisposed;
        protected CommandBarItem(string text)
        {
            Text = text;
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;

            Image = null;
            _isDisposed = true;
        }

        public Image Image { get; set; }
        public string Text { get; set; }

        internal CommandID CommandId { get; set; }

        internal int Priority { private get; set; }

        internal int GroupPriority { get; set; }

        /// <summary>
        /// Orders by GroupPriority, then Priority. Any object that is not a CommandBarItem, null
        /// included, gets -1. For example, group 1 with priority 5 compared against group 1 with
        /// priority 2 returns 1.
        /// </summary>
        public int CompareTo(object item)
        {
            if (!(item is CommandBarItem))
                return -1;

            var other = item as CommandBarItem;

            if (GroupPriority != other.GroupPriority)
            {
                if (GroupPriority < other.GroupPriority)
                    return -1;
                else
                    return 1;
            }
            else
            {
                if (Priority == other.Priority)
                    return 0;
                else if (Priority < other.Priority)
                    return -1;
                else
                    return 1;
            }
        }
    }
}
