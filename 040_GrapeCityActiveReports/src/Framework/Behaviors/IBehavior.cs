using System.Windows;

namespace GrapeCity.ActiveReports.Framework.Behaviors
{
    /// <summary>
    /// Represents the public interface of an object that provides logic
    /// that can be attached to any object that inherits from <see cref="DependencyObject"/>.
    /// </summary>
    public interface IBehavior
    {
        /// <summary>
        /// Gets and object that serves as the host (context) object
        /// to which this instance is attached to.
        /// </summary>
        DependencyObject HostObject { get; set; }
    }
}
