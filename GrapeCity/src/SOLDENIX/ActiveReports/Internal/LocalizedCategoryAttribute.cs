#if allrendering
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Internal
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(String category) : base(category)
        {
        }

        protected override String GetLocalizedString(String value)
        {
            String s = base.GetLocalizedString(value);
            if (s == null)
            {
                s = Resources.ResourceManager.GetString(value);
            }
            return s;
        }
    }

    internal class ResourceDefaultValueAttribute : DefaultValueAttribute
    {
        private readonly String _resourceName;
        private readonly Type _type;
        public ResourceDefaultValueAttribute(String resName, Type t)
            : base(resName)
        {
            _resourceName = resName;
            _type = t;
        }
        public override Object Value
        {
            get { return Convert.ChangeType(Resources.ResourceManager.GetString(_resourceName), _type, System.Globalization.CultureInfo.InvariantCulture); }
        }
    }
}
#endif
