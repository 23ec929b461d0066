/*
 * Progress and error payload for package-manager events: public fields carry the project, the
 * package, its version, the position in a batch (Index of Total) and an optional message or
 * exception. GetErrorMessage turns Error into text, expanding a rollback exception's log messages
 * through reflection.
 */
using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
    public class PackageManagerEventArgs : EventArgs
    {
        public PackageManagerEventArgs() { }

        public PackageManagerEventArgs(string prjName, string pkgName,string pkgVer = null, int index = 0, int total = 0)
        {
            ProjectName = prjName;
            PackageName = pkgName;
            PackageVersion = pkgVer;
            Index = index;
            Total = total;
        }
        public string ProjectName;
        public string PackageName;
        public string PackageVersion;
        public int Index;
        public int Total;

        public string Message;
        
        public Exception Error;

        //nuget4.x PackageReferenceRollbackException是internal的，需要反射
        public string GetErrorMessage()
        {
            Type type = Error.GetType();
            string msg = Error.Message + "\r\n";
            // The type is matched by simple name only. For example, message "M" with two log
            // entries "a" and "b" yields "M\r\na\r\nb\r\n", while any other exception gives
            // Error.Message with no trailing line break.
            if (type.Name == "PackageReferenceRollbackException")
            {
                var prop = type.GetProperty("LogMessages");
                if (prop != null)
                {
                    var logmsgs = prop.GetValue(Error);
                    // LogMessages is read as an indexed list: Count bounds the loop, the Item
                    // indexer fetches each entry, and each entry's Message property is appended.
                    var item = logmsgs.GetType().GetProperty("Item");
                    var cnt =(int) logmsgs.GetType().GetProperty("Count").GetValue(logmsgs);
                    for (int i = 0; i < cnt; i++)
                    {
                        var logmsg = item.GetValue(logmsgs, new object[] { i });
                        var pmsg = logmsg.GetType().GetProperty("Message");
                        msg += pmsg.GetValue(logmsg) + "\r\n";
                    }
                }
                return msg;
            }
            return Error.Message;
        }

        public string GetErrorStackTrace() 
        { 
            return Error.StackTrace; 
        }
    }
}
