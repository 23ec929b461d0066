/*
 * Holds host settings with defaults: VirtualDir is "ActiveReports", PhisycalDir is the process's
 * current directory at construction, and Port stays 0 until it is set.
 */
using System;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal sealed class HttpHostOptions
    {
        public HttpHostOptions()
        {
            VirtualDir = @"ActiveReports";
            PhisycalDir = System.Environment.CurrentDirectory;
        }

        public int Port { get; set; }

        public string VirtualDir { get; set; }

        public string PhisycalDir { get; set; }
    }
}
