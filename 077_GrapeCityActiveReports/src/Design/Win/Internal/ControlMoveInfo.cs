using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Contains common settings for the BehaviorService and the Glyph class.
    /// </summary>
    internal class ControlMoveInfo
    {
        /// <summary>
        /// Gets or sets a BehaviorService object.
        /// </summary>
        public BehaviorService BehaviorService { get; set; }

        /// <summary>
        /// Gets or sets a Type object.
        /// </summary>
        public Type ObjectType { get; set; }

        /// <summary>
        /// Gets or sets a Point object.
        /// </summary>
        public DesignPoint DesignPoint { get; set; }

        /// <summary>
        /// Service provider for the moving control's context.
        /// </summary>
        public IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// Gets or sets a Size object.
        /// </summary>
        public DesignSize DesignSize { get; set; }

        /// <summary>
        /// Gets or sets a name.
        /// </summary>
        public string Name { get; set; }
    }
}
