using DataElementOutput = GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput;
using System;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// A report item.
    /// </summary>
    public abstract class MemoryReportItem : IReportItem, IToggleReceiver
    {
        /// <summary>
        /// Returns a service object for specified type.
        /// </summary>
        public abstract object GetService(Type serviceType);

        /// <summary>
        /// A scope of the data.
        /// </summary>
        protected IDataScope DataScope { get; private set; }

        /// <summary>
        /// Gets the render components that make up this report item.
        /// </summary>
        public virtual IEnumerable<IRenderComponent> RenderComponents => Enumerable.Empty<IRenderComponent>();

        /// <summary>
        /// Invoked after all component of this instance have been initialized.
        /// </summary>
        /// <param name="dataContext">A data context.</param>
        /// <param name="properties">Properties.</param>
        public virtual void Initialize(IDataScope dataContext, IPropertyBag properties)
        {
            // The scope is stored before anything else so that subclasses overriding Initialize
            // can read DataScope once the base call returns.
            DataScope = dataContext;
            // The property bag must hold a "Target" entry castable to TargetDeviceKind; a missing
            // or differently typed value makes this cast throw.
            TargetDevice = (TargetDeviceKind)properties.GetValue("Target");
        }

        /// <summary>
        /// Invoked when a report item is clicked.
        /// </summary>
        /// <param name="reportItem">A report item.</param>
        /// <param name="xPosition">X position relative to the clicked item.</param>
        /// <param name="yPosition">Y position relative to the clicked item.</param>
        /// <param name="imageMapId">A URL encoded string that represents the imagemap id.</param>
        /// <param name="button">Shows, what mouse button was pressed</param>
        /// <returns>An instance of the <see cref="ChangeResult"/> structure indicating the type of changes that the click had caused to the report model.</returns>
        public virtual ChangeResult OnClick(IReportItem reportItem, int xPosition, int yPosition, string imageMapId, MouseButton button) => ChangeResult.None;

        /// <summary>
        /// Gets Name of report object.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the data element name of report object.
        /// </summary>
        public string DataElementName { get; set; }

        /// <summary>
        /// Gets the data element ouput of report object.
        /// </summary>
        public DataElementOutput DataElementOutput { get; set; }

        /// <summary>
        /// Gets Offset from the top of the parent container (relative coordinate). If the parent container is body of the report, Y coordinate of the item top relative to top of the report body is gained.
        /// </summary>
        public Length Top { get; set; }

        /// <summary>
        /// Gets Offset from the left of the parent container (relative coordinate). If the parent container is body of the report, X coordinate of the item left relative to left of the report body is gained.
        /// </summary>
        public Length Left { get; set; }

        /// <summary>
        /// Gets the thickness of the object, horizontal side.
        /// </summary>
        public Length Width { get; set; }

        /// <summary>
        /// Gets the thickness of the object, vertical side.
        /// </summary>
        public Length Height { get; set; }

        /// <summary>
        /// Gets Bookmark assigned for this item.
        /// </summary>
        public string Bookmark { get; set; }

        /// <summary>
        /// Gets Description text assigned for the item.
        /// </summary>
        public string ToolTip { get; set; }

        /// <summary>
        /// Gets Label text assigned for the item.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Gets Determines the display order relative to other report items in the same report definition container.
        /// </summary>
        public int ZIndex { get; set; }

        /// <summary>
        /// Gets options to display various parts of the report item.
        /// </summary>
        public virtual IStyle Style { get; set; }

        /// <summary>
        /// Gets Determines whether or not a report item should display in a rendered report. General options: true, false.
        /// </summary>
        public bool Hidden { get; set; }

        /// <summary>
        /// Gets action assigned to report item.
        /// </summary>
        public IAction Action { get; set; }

        /// <summary>
        /// Gets the name of another item to use as a 'twisty' for controlling visibility of the current item.
        /// </summary>
        public string ToggleItem { get; set; }

        /// <summary>
        /// Gets a value that indicates that item hidden by the style visibility expression.
        /// </summary>
        public bool IsDynamicallyHidden { get; set; }

        /// <summary>
        /// Gets style name of the style used for the item.
        /// </summary>
        public string StyleName { get; set; }

        /// <summary>
        /// Gets Target device of the item.
        /// </summary>
        public TargetDeviceKind TargetDevice { get; protected set; }

        /// <summary>
        /// Only derived classes can set this; the base class leaves it false.
        /// </summary>
        public bool KeepTogether { get; protected set; }

        /// <summary>Initializes a new instance of the <see cref="MemoryReportItem" /> class.</summary>
        protected MemoryReportItem()
        {
        }
    }
}
