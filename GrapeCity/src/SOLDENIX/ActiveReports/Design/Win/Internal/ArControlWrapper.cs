/*
 * Wraps a component as an IComponent and exposes a report control's name, position and z-order,
 * reading them through ReflectionUtils and not by a direct cast. Site and Dispose forward to the
 * wrapped component and tolerate a null one.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.Win;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// A wrapper around a report control component.
    /// </summary>
    internal class ArControlWrapper : IComponent
    {
        #region state
        /// <summary>
        /// Set once by the constructor and may be null. Dispose and Site check for null. The
        /// reflection members pass it to ReflectionUtils as it is.
        /// </summary>
        public readonly IComponent Component;
        #endregion

        #region constructors

        public ArControlWrapper(IComponent component)
        {
            Component = component;
        }
        #endregion

        #region overrides

        /// <summary>
        /// Overriden.
        /// </summary>
        public void Dispose()
        {
            // Disposes the wrapped component first, then raises Disposed with the wrapper, not the
            // component, as sender. Calling Dispose twice repeats both steps.
            if (Component != null)
            {
                Component.Dispose();
            }
            if (Disposed != null)
            {
                Disposed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Overriden.
        /// </summary>
        public ISite Site
        {
            get
            {
                // With no component, reads give null and writes are dropped.
                return (Component == null ? null : Component.Site);
            }
            set
            {
                if (Component != null)
                {
                    Component.Site = value;
                }
            }
        }

        /// <summary>
        /// Overriden.
        /// </summary>
        public event EventHandler Disposed;
        #endregion

        #region own members

        /// <summary>
        /// An element name.
        /// </summary>
        public string Name
        {
            get
            {
                GrapeCity.ActiveReports.SectionReportModel.ARControl control = null;
                // The typed null local only names the ARControl property inside the lambda.
                // ReflectionUtils is given Component and returns the value as a string.
                return ReflectionUtils.GetPropertyValue<GrapeCity.ActiveReports.SectionReportModel.ARControl, string>(Component, _ => control.Name);
            }
        }

        /// <summary>
        /// An element top position.
        /// </summary>
        public float Top
        {
            get
            {
                GrapeCity.ActiveReports.SectionReportModel.ARControl control = null;
                // Read the same way as Name, but typed as float. Left below does the same.
                return ReflectionUtils.GetPropertyValue<GrapeCity.ActiveReports.SectionReportModel.ARControl, float>(Component, _ => control.Top);
            }
        }

        /// <summary>
        /// An element left position.
        /// </summary>
        public float Left
        {
            get
            {
                GrapeCity.ActiveReports.SectionReportModel.ARControl control = null;
                return ReflectionUtils.GetPropertyValue<GrapeCity.ActiveReports.SectionReportModel.ARControl, float>(Component, _ => control.Left);
            }
        }

        /// <summary>
        /// Moves element to foreground.
        /// </summary>
        public void BringToFront()
        {
            // The call is made through ReflectionUtils on Component and is typed against
            // ARControl. SendToBack works the same way.
            ReflectionUtils.CallMethod<GrapeCity.ActiveReports.SectionReportModel.ARControl>(Component, _ => _.BringToFront());
        }

        /// <summary>
        /// Moves element to the back.
        /// </summary>
        public void SendToBack()
        {
            ReflectionUtils.CallMethod<GrapeCity.ActiveReports.SectionReportModel.ARControl>(Component, _ => _.SendToBack());
        }
        #endregion
    }
}
