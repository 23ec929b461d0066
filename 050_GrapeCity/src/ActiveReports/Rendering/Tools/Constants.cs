namespace GrapeCity.ActiveReports.Rendering.Tools
{
/// <exclude />
#if COREBUILD
    /// <exclude />
#endif
    public class Constants
    {
        public const float TWIPSPERINCH = 1440f;
    }
}
