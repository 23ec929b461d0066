/*
 * Provides a panel that measures the height its content needs by following its last child, and the
 * last children of any nested layout containers, down to the innermost one. A service provider
 * given to the constructor enables a container of components disposed with the panel and a lazily
 * created rendering helper.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class LayoutContainerPanel : Panel, ILayoutContainer, ILayoutIndentable, ILayoutElement
	{
		public LayoutContainerPanel(IServiceProvider serviceProvider) : base()
		{
			// With a null provider nothing below is set, so ComponentsToDispose and
			// UserMessageProvider stay null and ControlRendering returns null.
			if (serviceProvider != null)
			{
				_serviceProvider = serviceProvider;
				this._userMessageProvider = serviceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
				_componentsToDispose = new Container();
				this.UpdateStyle();
			}
		}

		private void UpdateStyle()
		{
			// With Opaque cleared, the base control paints the background before the control
			// itself paints.
			SetStyle(ControlStyles.Opaque, false);
		}

		protected override void Dispose(bool disposing)
		{
			// The container is null when no provider was given.
			if (disposing && _componentsToDispose != null)
			{
				_componentsToDispose.Dispose();
			}
			base.Dispose(disposing);
		}

		protected Container ComponentsToDispose => _componentsToDispose;

		protected IServiceProvider ServiceProvider => _serviceProvider;

		protected ControlRendering ControlRendering
		{
			get
			{
				if (ServiceProvider == null)
					return null;
				// Created on first read and cached for later reads.
				return _controlRendering ?? (_controlRendering = new ControlRendering(ServiceProvider, null));
			}
		}

		protected IUserMessageProvider UserMessageProvider => this._userMessageProvider;

		public virtual Control TopControl => Controls.Count > 0 ? Controls[0] : null;

		public virtual Control BottomControl
		{
			get
			{
				int count = Controls.Count;
				return count > 0 ? Controls[count - 1] : null;
			}
		}

		public int Indentions
		{
			get => this._indentions;
			set => this._indentions = value;
		}

		public virtual Size GetDesiredSize(Size proposedSize)
		{
			int width = proposedSize.Width;
			// Narrows the proposed width by the borders (Width less client width); for a width of 300,
			// panel width 204 and client width 200 this gives 296.
			proposedSize.Width = width - (Width - ClientSize.Width);
			// first check to see if we have any controls at all
			// if we don't just set the height to zero
			Control bottomControl = BottomControl;
			if (bottomControl == null)
			{
				Size result = proposedSize;
				result.Height = 0;
				return result;
			}
			int bottom = bottomControl.Top;
			// Adds each nested last child's Top to the offset; a bottom container at Top 40 whose
			// last child sits at Top 10 gives 50.
			while (bottomControl is ILayoutContainer)
			{
				Control innerControl = ((ILayoutContainer)bottomControl).BottomControl;
				// An empty nested container ends the walk and is measured itself.
				if (innerControl == null)
					break;
				bottomControl = innerControl;
				bottom += bottomControl.Top;
			}
			// Layout elements report their height for the narrowed width; other controls use their
			// current Height.
			if (bottomControl is ILayoutElement)
			{
				Size desiredSize = ((ILayoutElement)bottomControl).GetDesiredSize(proposedSize);
				return new Size(proposedSize.Width, bottom + desiredSize.Height);
			}
			return new Size(proposedSize.Width, bottom + bottomControl.Height);
		}
	}
}
