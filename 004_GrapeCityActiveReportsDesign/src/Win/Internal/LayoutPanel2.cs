/*
 * Supplies a base panel for layout containers. It keeps the service provider, a user-message
 * service, a lazily created ControlRendering and a Container of components that are disposed with
 * the panel. TopControl and BottomControl return the first and last child, or null when the panel
 * has no children. GetDesiredSize uses them to measure the panel's height, following the bottom
 * child down through any nested containers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class LayoutPanel2 : Panel, ILayoutContainer, ILayoutIndentable, ILayoutElement
    {
        /// <summary>
        /// A null provider makes the constructor return early. The service provider, message
        /// provider and disposal container then stay null, and ControlRendering returns null.
        /// </summary>
        public LayoutPanel2(IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
            {
                return;
            }
            _serviceProvider = serviceProvider;
            _userMessageProvider = serviceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            _componentsToDispose = new Container();
            UpdateStyle();
        }

        private void UpdateStyle()
        {
            // The panel is marked as not opaque, so WinForms paints its background and does not
            // leave that painting to the control.
            SetStyle(ControlStyles.Opaque, value: false);
        }

        protected override void Dispose(bool disposing)
        {
            // The null check is needed because the constructor skips creating the container when
            // it gets no service provider.
            if (disposing && _componentsToDispose != null)
            {
                _componentsToDispose.Dispose();
            }
            base.Dispose(disposing);
        }

        protected Container ComponentsToDispose
        {
            get
            {
                return _componentsToDispose;
            }
        }

        protected IServiceProvider ServiceProvider
        {
            get
            {
                return _serviceProvider;
            }
        }

        protected ControlRendering ControlRendering
        {
            get
            {
                if (ServiceProvider == null)
                {
                    return null;
                }
                // The ControlRendering is built on first access and then reused for later reads.
                return _controlRendering ?? (_controlRendering = new ControlRendering(ServiceProvider, null));
            }
        }

        protected IUserMessageProvider UserMessageProvider
        {
            get
            {
                return _userMessageProvider;
            }
        }

        public virtual Control TopControl
        {
            get
            {
                // Children are read in collection order, so the first child counts as the top one
                // and the last child as the bottom one.
                if (((Control.ControlCollection)this.Controls).Count != 0)
                {
                    return base.Controls[0];
                }
                return null;
            }
        }

        public virtual Control BottomControl
        {
            get
            {
                // Returns null for an empty panel, in the same way as TopControl.
                int count = ((Control.ControlCollection)this.Controls).Count;
                if (count != 0)
                {
                    return base.Controls[count - 1];
                }
                return null;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int Indentions
        {
            get
            {
                return _indentions;
            }
            set
            {
                _indentions = value;
            }
        }

        public virtual Size GetDesiredSize(Size available)
        {
            int width = available.Width;
            Control bottomControl;
            int num;
            Size clientSize = base.ClientSize;
            // The width is cut by the client width less Left. For example, available 300, client
            // width 200 and Left 10 give 300 − 190 = 110.
            available.Width = width - (clientSize.Width - base.Left);
            bottomControl = BottomControl;
            if (bottomControl == null)
            {
                // An empty panel keeps the adjusted width and asks for zero height.
                clientSize = available;
                clientSize.Height = 0;
                return clientSize;
            }
            // num adds up the Top offsets of the bottom control at each level of nesting, so it
            // ends as the deepest control's offset.
            num = bottomControl.Top;
            // This walks into nested containers through their BottomControl. An empty nested
            // container returns null, and the walk then stops at that container.
            while (bottomControl is ILayoutContainer)
            {
                Control nextControl = ((ILayoutContainer)(object)bottomControl).BottomControl;
                if (nextControl == null)
                {
                    break;
                }
                bottomControl = nextControl;
                num += bottomControl.Top;
            }
            // A layout element is asked for its own desired height. Any other control adds its
            // current Height.
            if (bottomControl is ILayoutElement)
            {
                Size desiredSize = ((ILayoutElement)(object)bottomControl).GetDesiredSize(available);
                return new Size(available.Width, num + desiredSize.Height);
            }
            return new Size(available.Width, num + bottomControl.Height);
        }
    }
}
