/*
 * Carries progress data for package operations: the project and the package, the position Index
 * out of Total, a message and an optional exception. GetErrorMessage turns the exception into
 * text. For one exception type it adds log lines that it reads by reflection.
 */
using System;
using System.Collections;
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

        public string GetErrorMessage()
        {
            // When there is no error, this returns an empty string, while GetErrorStackTrace
            // returns null.
            if(Error == null)
                return string.Empty;

            var type = Error.GetType();
            var msg = Error.Message + "\r\n";

            // The type is matched by its simple name and its properties are read by reflection, so
            // no reference to the exception's assembly is needed.
            if (type.Name == "PackageReferenceRollbackException")
            {
                if (type.GetProperty("LogMessages")?.GetValue(Error) is IEnumerable enumerable)
                {
                    foreach (var item in enumerable)
                    {
                        // Each log item that has a Message property adds one line: "Failed" with
                        // logs "A" and "B" gives "Failed\r\nA\r\nB\r\n".
                        if (item?.GetType().GetProperty("Message") is { } prop)
                        {
                            msg += prop.GetValue(item)?.ToString() + "\r\n";
                        }
                    }
                }

                return msg;
            }

            // Any other exception yields its Message alone, with no trailing line break.
            return Error.Message;
        }

        public string GetErrorStackTrace()
        {
            return Error?.StackTrace;
        }
    }
}
