/*
 * Panel base for designer layout containers. It holds a service provider, a user-message provider
 * fetched from it, a component container disposed with the panel, and a rendering helper created
 * on demand. Top and bottom controls are the first and last children in Controls order.
 * GetDesiredSize uses the bottom one, descending through nested containers, to find the height the
 * content needs.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class LayoutContainerPanel : Panel, ILayoutContainer, ILayoutIndentable, ILayoutElement
	{
		protected readonly Container _componentsToDispose;
		protected IServiceProvider _serviceProvider;
		private ControlRendering _controlRendering;
		private readonly IUserMessageProvider _userMessageProvider;
		private int _indentions;

		public LayoutContainerPanel(IServiceProvider serviceProvider)
		{
			// A null provider returns early, leaving the provider, message provider and component
			// container null and Opaque unchanged; Dispose and ControlRendering check for that.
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
			SetStyle(ControlStyles.Opaque, false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_componentsToDispose != null)
				{
					_componentsToDispose.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		protected Container ComponentsToDispose
		{
			get => _componentsToDispose;
		}

		protected IServiceProvider ServiceProvider
		{
			get => _serviceProvider;
		}

		protected ControlRendering ControlRendering
		{
			get
			{
				if (ServiceProvider == null)
				{
					return null;
				}

				// Built once on first use and cached for later calls.
				return _controlRendering ?? (_controlRendering = new ControlRendering(ServiceProvider, null));
			}
		}

		protected IUserMessageProvider UserMessageProvider
		{
			get => _userMessageProvider;
		}

		public virtual Control TopControl
		{
			get => Controls.Count == 0 ? null : Controls[0];
		}

		public virtual Control BottomControl
		{
			get
			{
				var childControlsCount = Controls.Count;
				return childControlsCount == 0 ? null : Controls[childControlsCount - 1];
			}
		}

		public int Indentions
		{
			get => _indentions;
			set => _indentions = value;
		}

		public virtual Size GetDesiredSize(Size proposedSize)
		{
			// Example: proposed width 300, client width 200 and Left 10 give 300 - (200 - 10) =
			// 110.
			proposedSize.Width -= ClientSize.Width - Left;
			var control = BottomControl;
			if(control == null)
			{
				return new Size(proposedSize.Width, 0);
			}

			// Each nested container's bottom child adds its Top, so the result reaches the bottom
			// of the deepest last child, and a container with no children ends the descent.
			// Example: a bottom child at Top 40 holding a child at Top 15 with height 20 gives 75.
			var containerOffsets = control.Top;
			while(control is ILayoutContainer container)
			{
				var inner = container.BottomControl;
				if(inner == null)
					break;
				control = inner;
				containerOffsets += control.Top;
			}
			// Leaf elements report their own desired height; other controls use their current
			// Height.
			if(control is ILayoutElement element)
			{
				var size = element.GetDesiredSize(proposedSize);
				return new Size(proposedSize.Width, containerOffsets + size.Height);
			}

			return new Size(proposedSize.Width, containerOffsets + control.Height);
		}
	}
}
