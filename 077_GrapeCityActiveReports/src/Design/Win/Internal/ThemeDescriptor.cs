/*
 * Holds a theme's display name and the manifest resource name it is opened from, both fixed at
 * construction.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ThemeDescriptor
    {
        public string Name { get; }

        public string Uri { get; }

        public ThemeDescriptor(string uri, string name)
        {
            Uri = uri;
            Name = name;
        }
    }
}
