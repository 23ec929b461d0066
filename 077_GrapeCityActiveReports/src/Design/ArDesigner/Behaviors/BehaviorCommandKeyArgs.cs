/*
 * Wraps a command key's code in behavior event arguments, so behaviors can read it and share the
 * handled flag.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
    internal class BehaviorCommandKeyArgs : BehaviorEventArgs
    {
        private readonly Keys _keyCode;

        public BehaviorCommandKeyArgs(Keys keyCode)
        {
            _keyCode = keyCode;
        }

        public Keys KeyCode
        {
            get { return _keyCode; }
        }
    }
}
