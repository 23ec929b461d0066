/*
 * Shows a caption heading over two side-by-side editors bound to the owner report item's Width and
 * Height properties, and reports every accepted edit to that item's component change service. The
 * controls are built while the ready flag is cleared, so editor events fired during construction
 * are ignored. Layout is computed once and cached: each layout pass clears the cache and
 * recomputes it, and GetDesiredSize returns the recomputed or cached size.
 */
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal sealed class SizeEditor : DesignerActionContainer
	{
		private readonly IServiceProvider _serviceProvider;
		private ReportItem _owner;
		private bool _handleComponentChanged;
		private string _caption;
		private bool _isInitialized;
		private ControlGroupHeadingLabel _sizeLabel;
		private TypedValueEditor _widthEditor;
		private TypedValueEditor _heightEditor;
		/// <summary>
		/// Size from the last DoLayout. Size.Empty means it must be recomputed, which OnLayout
		/// forces on every layout pass.
		/// </summary>
		private Size _cachedLayoutSize;

		public SizeEditor(IServiceProvider serviceProvider, ReportItem owner)
			: this(serviceProvider, owner, true)
		{
		}

		public SizeEditor(IServiceProvider serviceProvider, ReportItem owner, bool handleComponentChanged)
			: this(serviceProvider, owner, handleComponentChanged, ChartDataSmartPanel.Size)
		{
		}

		public SizeEditor(IServiceProvider serviceProvider, ReportItem owner, bool handleComponentChanged, string caption)
			: this(serviceProvider, owner, handleComponentChanged, caption, null)
		{
		}

		public SizeEditor(IServiceProvider serviceProvider, ReportItem owner, bool handleComponentChanged, string caption, TypedValueEditor typedValueEditor)
			: this(serviceProvider, owner, handleComponentChanged, caption, typedValueEditor, false)
		{
		}

		/// <summary>
		/// The shorter overloads all end here, with the caption defaulting to
		/// ChartDataSmartPanel.Size. The service provider and owner must be non-null. The fields
		/// are set before InitializeComponent because it reads them.
		/// </summary>
		public SizeEditor(IServiceProvider serviceProvider, ReportItem owner, bool handleComponentChanged, string caption, TypedValueEditor typedValueEditor, bool embedded)
			: base(serviceProvider, false)
		{
			if (serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			if (owner == null)
				throw new ArgumentNullException("owner");

			_serviceProvider = serviceProvider;
			_owner = owner;
			_handleComponentChanged = handleComponentChanged;
			_caption = caption;

			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_isInitialized = false;
			_sizeLabel = new ControlGroupHeadingLabel(_serviceProvider);
			_widthEditor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Width, _owner, "Width");
			_heightEditor = new TypedValueEditor(_serviceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.Height, _owner, "Height");
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();

				_sizeLabel.Dock = DockStyle.Top;
				_sizeLabel.Text = _caption;
				_sizeLabel.TabStop = false;

				_widthEditor.ValueChanged += OnExpressionEditorChangedCallback;
				_widthEditor.Indentions = 1;

				_heightEditor.ValueChanged += OnExpressionEditorChangedCallback;
				_heightEditor.Indentions = 1;

				Controls.Add(_sizeLabel);
				Controls.Add(_widthEditor);
				Controls.Add(_heightEditor);
			}

			_isInitialized = true;
		}

		void OnExpressionEditorChangedCallback(object sender, EventArgs e)
		{
			if (!_isInitialized)
				return;
			RaiseComponentChanged();
		}

		/// <summary>
		/// Passes null for member, old value and new value, so listeners learn only that the owner
		/// changed. Nothing is sent when the owner has no site or the site offers no
		/// IComponentChangeService.
		/// </summary>
		private void RaiseComponentChanged()
		{
			if (_owner != null)
			{
				if (_owner.Site != null)
				{
					IComponentChangeService service = _owner.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
					if (service == null)
						return;
					service.OnComponentChanged(_owner, null, null, null);
				}
			}
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			_cachedLayoutSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			if (_isInitialized)
			{
				if (_cachedLayoutSize.IsEmpty)
				{
					using (new SuspendLayoutTransaction(this))
					{
						int labelIndention = LayoutUtils.GetIndention(ControlRendering, _widthEditor);
						int gutter = LayoutUtils.GetGutter(ControlRendering, _widthEditor, _heightEditor);
						int gap = LayoutUtils.GetGap(ControlRendering, _sizeLabel, _widthEditor);

						// Splits the width left after the indent into two equal columns, each less
						// half a gutter. With client width 200, indent 10 and gutter 8, each
						// editor is 190 / 2 - 4 = 91 wide. Width sits at x 10 and Height at 10 +
						// 91 + 8 = 109, ending at 200.
						int width = (ClientSize.Width - labelIndention) / 2 - gutter / 2;
						int top = _sizeLabel.Bottom + gap;

						// Height is left out of BoundsSpecified, so each editor keeps its own
						// height and the 0 is ignored.
						_widthEditor.SetBounds(labelIndention, top, width, 0,
							BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
						_heightEditor.SetBounds(_widthEditor.Right + gutter, top, width, 0,
							BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
						top = _widthEditor.Bottom;

						// The desired height stops at the width editor's bottom because both
						// editors share the same top.
						_cachedLayoutSize = new Size(Width, top);
					}
				}
			}
			return _cachedLayoutSize;
		}

		public override Size GetDesiredSize(Size constrainingSize)
		{
			return DoLayout();
		}
	}
}
