using System;
using System.Collections;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    /// <summary>
    /// Produces instances of <see cref="ControlInfo"/> classes associated with
    /// specific types of controls.
    /// </summary>
    internal sealed class ControlInfoFactory
    {
        /// <summary>
        /// Lookup table between control types and their rendering info.
        /// </summary>
        private readonly Hashtable _controlInfoLookup;

        /// <summary>
        /// Default control info to be used if a control type has no associated <see cref="ControlInfo"/>
        /// class.
        /// </summary>
        private readonly DefaultControlInfo _defaultControlInfo;

        /// <summary>
        /// Creates an instance of the <see cref="ControlInfoFactory"/> class.
        /// </summary>
        /// <param name="serviceProvider">Service provider.</param>
        /// <param name="controlRendering">Rendering service.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="serviceProvider"/> is <see langword="null"/>.
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="controlRendering"/> is <see langword="null"/>.
        /// </exception>
        internal ControlInfoFactory(IServiceProvider serviceProvider, IControlRendering controlRendering)
        {
            // Both arguments are checked before any info object is built, so a failure leaves
            // nothing partly created.
            if (serviceProvider == null)
                throw new ArgumentNullException("serviceProvider");
            if (controlRendering == null)
                throw new ArgumentNullException("controlRendering");

            // The initial capacity of 6 is a hint only; the Hashtable grows to hold the eleven
            // entries added below.
            _controlInfoLookup = new Hashtable(6);
            // Keys are exact types, so a subclass of a listed control does not match and gets the
            // default info.
            _controlInfoLookup[typeof(TextBoxEx)] = new TextBoxInfo(serviceProvider, controlRendering);
            _controlInfoLookup[typeof(ListBoxEx)] = new ListBoxInfo(serviceProvider, controlRendering);
            _controlInfoLookup[typeof(ListViewEx)] = new ListViewInfo(serviceProvider, controlRendering);
            _controlInfoLookup[typeof(ComboBoxEx)] = new ComboBoxInfo(serviceProvider, controlRendering);
            _controlInfoLookup[typeof(CheckBoxEx)] = new CheckBoxInfo(serviceProvider, controlRendering);
            _controlInfoLookup[typeof(RadioButtonEx)] = new RadioButtonInfo(serviceProvider, controlRendering);
            _controlInfoLookup[typeof(LabelEx)] = new LabelInfo(serviceProvider, controlRendering);
            _controlInfoLookup[typeof(DataGridEx)] = new DataGridInfo(serviceProvider, controlRendering);
            _controlInfoLookup[typeof(NumericUpDownEx)] = new NumericUpDownInfo(serviceProvider, controlRendering);
            _controlInfoLookup[typeof(TrackBarEx)] = new TrackBarInfo(serviceProvider, controlRendering);
            _controlInfoLookup[typeof(ButtonEx)] = new ButtonInfo(serviceProvider, controlRendering);
            _defaultControlInfo = new DefaultControlInfo(serviceProvider, controlRendering);
        }

        /// <summary>
        /// Gets information about the rendering and behavior of a control.
        /// </summary>
        /// <param name="controlType">Type of the widget for which to get info.</param>
        /// <param name="serviceProvider">Service provider.</param>
        /// <param name="controlRendering">Rendering service.</param>
        public ControlInfo GetControlInfo(Type controlType, IServiceProvider serviceProvider, IControlRendering controlRendering)
        {
            // A null type returns the shared default instead of throwing; the serviceProvider and
            // controlRendering arguments are not used.
            if (controlType == null)
                return this._defaultControlInfo;

            // A missing key yields null from the Hashtable, so unknown types fall through to the
            // default info.
            ControlInfo result = this._controlInfoLookup[controlType] as ControlInfo;
            return result ?? this._defaultControlInfo;
        }
    }
}
