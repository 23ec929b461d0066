/*
 * Serves as a base panel for smart-panel editor groups. It keeps the service provider, a lazily
 * created ControlRendering, a user message service and a Container whose components are disposed
 * along with the panel. It also reports a desired size to the layout system by measuring down to
 * its last child, following nested layout containers to the deepest bottom control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Dashboard.Design.SmartPanels.Controls
{
    internal class DesignerActionContainer : Panel, ILayoutContainer, ILayoutIndentable, ILayoutElement
    {
        protected readonly Container _componentsToDispose;
        protected IServiceProvider _serviceProvider;
        private ControlRendering _controlRendering;
        private readonly IUserMessageProvider _userMessageProvider;
        private int _indentions;

        public DesignerActionContainer(IServiceProvider serviceProvider)
        {
            // With a null provider the constructor stops here, leaving the provider, the message
            // service and the disposal container null; Dispose and ControlRendering both check for
            // that.
            if (serviceProvider == null) return;

            _serviceProvider = serviceProvider;
            _userMessageProvider = serviceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            _componentsToDispose = new Container();
            UpdateStyle();
        }

        private void UpdateStyle()
        {
            //do not delete this method.
            SetStyle(ControlStyles.Opaque, false);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing && _componentsToDispose != null)
            {
                _componentsToDispose.Dispose();
            }
            base.Dispose(isDisposing);
        }

        protected Container ComponentsToDispose
        {
            get { return _componentsToDispose; }
        }

        protected IServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
        }

        protected ControlRendering ControlRendering
        {
            get
            {
                if (ServiceProvider == null) return null;

                // Created on first access and reused afterwards.
                return _controlRendering ?? (_controlRendering = new ControlRendering(ServiceProvider));
            }
        }

        protected IUserMessageProvider UserMessageProvider
        {
            get { return _userMessageProvider; }
        }

        public virtual Control TopControl
        {
            get
            {
                // The top control is the first entry in Controls order, and null when there are no
                // children.
                if (Controls.Count == 0)
                    return null;
                return Controls[0];
            }
        }

        public virtual Control BottomControl
        {
            get
            {
                int controlsCount = Controls.Count;
                if (controlsCount == 0)
                    return null;
                return Controls[controlsCount - 1];
            }
        }

        /// <summary>
        /// The value is only stored here; nothing in this class reads it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Indentions
        {
            get { return _indentions; }
            set { _indentions = value; }
        }

        /// <summary>
        /// Calculates the element desired size for given available size.
        /// </summary>
        /// <param name="availableSize">Available size.</param>
        /// <returns>Desired size.</returns>
        public virtual Size GetDesiredSize(Size availableSize)
        {
            var autoWidth = availableSize.Width;

            // Subtracts the gap between the client width and Left. For example, an available width
            // of 300 with ClientSize.Width 200 and Left 10 gives 300 - 190 = 110, the width
            // returned in every branch.
            availableSize.Width -= (ClientSize.Width - Left);

            var control = BottomControl;
            // An empty panel asks for zero height.
            if (control == null) return new Size { Height = 0, Width = availableSize.Width };

            var top = control.Top;

            // Walks down through nested containers, adding each child's Top so the height counts
            // from this panel. A nested container with no children ends the walk and is measured itself.
            while (control is ILayoutContainer)
            {
                var bottom = ((ILayoutContainer)control).BottomControl;
                if (bottom == null) break;
                control = bottom;
                top += control.Top;
            }

            if (control is ILayoutElement)
            {
                // A layout element measures itself against the adjusted width; any other control
                // falls back to its current Height below.
                Size childSize = ((ILayoutElement)control).GetDesiredSize(availableSize);
                return new Size { Height = top + childSize.Height, Width = availableSize.Width };
            }

            // Example: a bottom container at Top 40 whose own bottom child sits at Top 10 with
            // Height 20 gives 40 + 10 + 20 = 70.
            return new Size { Height = top + control.Height, Width = availableSize.Width };
        }
    }
}
