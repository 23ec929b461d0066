/*
 * Carries a report's custom code, code module assembly names and named class instances as one
 * serializable bundle. IsEmpty is true only when all three are null or empty. CodeClassInstance
 * pairs a class name with the instance name it is exposed under.
 */
using System;
using System.Drawing.Design;
using System.Numerics;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace GrapeCity.ActiveReports.Core.Rendering.Remote
{
    [Serializable]
    internal sealed class CustomCode
    {
        public string Code { get; set; }
        public string[] CodeModules { get; set; }
        public CodeClassInstance[] ClassInstances { get; set; }

        public bool IsEmpty => string.IsNullOrEmpty(Code) && (CodeModules == null || CodeModules.Length == 0) && (ClassInstances == null || ClassInstances.Length == 0);

        public CustomCode()
        {
        }
    }

    [Serializable]
    internal struct CodeClassInstance
    {
        internal CodeClassInstance(string className, string instanceName)
        {
            ClassName = className;
            InstanceName = instanceName;
        }
        public string ClassName { get; set; }
        public string InstanceName { get; set; }
    }


}
