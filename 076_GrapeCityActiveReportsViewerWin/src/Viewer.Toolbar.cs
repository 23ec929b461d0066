/*
 * Runs a delegate and swallows any Win32Exception it throws, so a failing native call does not
 * escape to the caller. Exceptions of other types still propagate, and callers get no signal that
 * the action failed.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Windows.Forms;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;
using GrapeCity.ActiveReports.Viewer.Win.Internal;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    public partial class Viewer
    {
        /// <summary>
        /// SafeWin32Call
        /// </summary>
        /// <param name="action"></param>
        internal static void SafeWin32Call(System.Action action)
        {
            try
            {
                action();
            }
            catch (Win32Exception)
            {
                // skip Win32Exception
            }
        }
    }
}
