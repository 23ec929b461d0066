/*
 * Supplies the fixed product identity the license code keys on: a constant Guid, a display name
 * built from the major version, and a version cut to this assembly's major.minor. All three are
 * computed once in static fields and returned unchanged by the overriding properties.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ActiveReportsProductInfo : ProductInfo
    {

        private static readonly Version ProductVersion = new Version(typeof(ActiveReportsProductInfo).Assembly.GetName().Version.Major, typeof(ActiveReportsProductInfo).Assembly.GetName().Version.Minor);
        private static readonly Guid ProductId = new Guid("463c4179-288c-48fe-a4df-3b609586667d");
        private static readonly string ProductName = string.Format("ActiveReports {0}", ProductVersion.Major);

        //ProductId

        public override Guid Guid
        {
            get { return ProductId; }
        }

        //ProductName

        public override string Name
        {
            get { return ProductName; }
        }

        //ProductVersion

        public override Version Version
        {
            get { return ProductVersion; }
        }
    }
}
