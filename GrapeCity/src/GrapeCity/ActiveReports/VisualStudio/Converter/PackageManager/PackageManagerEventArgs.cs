/*
 * Carries the project, the package and the progress position of a package-manager operation to
 * event handlers, along with an optional message and captured exception. GetErrorMessage and
 * GetErrorStackTrace both read Error, so they expect it to have been set.
 */
using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
    public class PackageManagerEventArgs : EventArgs
    {
        public string ProjectName;
        public string PackageName;
        public string PackageVersion;

        public int Index;
        public int Total;

        public string Message;
        public Exception Error;

        public PackageManagerEventArgs()
        {
        }

        public PackageManagerEventArgs(string prjName, string pkgName, string pkgVer = null, int index = 0, int total = 0)
        {
            ProjectName = prjName;
            PackageName = pkgName;
            PackageVersion = pkgVer;
            Index = index;
            Total = total;
        }

        /// <summary>
        /// When the exception's type is named PackageReferenceRollbackException, this reads its
        /// LogMessages collection by reflection through Count and the Item indexer, then appends
        /// each entry's Message after the exception message, each line ending in CRLF. For example,
        /// message "A" with log entries "x" and "y" gives "A\r\nx\r\ny\r\n". Any other exception
        /// returns only its Message, with no trailing CRLF.
        /// </summary>
        public string GetErrorMessage()
        {
            var type = Error.GetType();
            var result = Error.Message + "\r\n";
            if (type.Name == "PackageReferenceRollbackException")
            {
                var prop = type.GetProperty("LogMessages");
                if (prop != null)
                {
                    var values = prop.GetValue(Error);
                    var item = values.GetType().GetProperty("Item");

                    var count = (int)values.GetType().GetProperty("Count").GetValue(values);

                    for (int i = 0; i < count; i++)
                    {
                        var message = item.GetValue(values, new object[] { i });

                        var propMessage = message.GetType().GetProperty("Message");
                        result += $"{propMessage.GetValue(message)}" + "\r\n";
                    }

                }

                return result;
            }

            return Error.Message;
        }

        public string GetErrorStackTrace()
        {
            return Error.StackTrace;
        }
    }
}
