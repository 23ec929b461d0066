/*
 * Shows a PageBreakAtEditor, a NewSection typed editor, or both, all bound to one GroupingWrapper.
 * The constructor flags decide which children are created and added. ResetGrouping later rebinds
 * only those children to a different wrapper.
 */
using System;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using System.Windows.Forms.Layout;
using GrapeCity.ActiveReports.Design.Controls;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal class LayoutCheckBoxGroup : DesignerActionContainer
	{
		#region Interface

		public LayoutCheckBoxGroup(IServiceProvider serviceProvider, GroupingWrapper grouping, bool includePageBreakEditor, bool includeNewSection) : base(serviceProvider)
		{
			// A null grouping is replaced by an empty wrapper, so the child editors always get a
			// non-null target.
			if (grouping == null)
				grouping = new GroupingWrapper();

			_grouping = grouping;
			_includePageBreakEditor = includePageBreakEditor;
			_includeNewSection = includeNewSection;
			InitializeComponent();
		}

		/// <summary>
		/// Only the editors enabled by the constructor flags are touched, because the others were
		/// never created and are null.
		/// </summary>
		public void ResetGrouping(GroupingWrapper grouping)
		{
			this._grouping = grouping;
			if (_includePageBreakEditor)
				_pageBreakAtEditor.ResetComponent(this._grouping);
			if (_includeNewSection)
				_typedValueNewSection.ComponentProperty = ComponentProperty.Create(_grouping, "NewSection");
		}

		#endregion

		#region implementation

		/// <summary>
		/// Reads the flags and _grouping, so the constructor assigns them before calling this;
		/// Clear empties the container before the selected editors are added.
		/// </summary>
		private void InitializeComponent()
		{
			if (_includePageBreakEditor)
				this._pageBreakAtEditor = new PageBreakAtEditor(ServiceProvider, this._grouping);
			if(_includeNewSection)
				this._typedValueNewSection = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Common.NewSection, _grouping, "NewSection");

			using(new SuspendLayoutTransaction(this, true))
			{
				this.Controls.Clear();
				if (_includePageBreakEditor)
					this.Controls.Add(_pageBreakAtEditor);
				if (_includeNewSection)
					this.Controls.Add(_typedValueNewSection);
			}
		}

		private PageBreakAtEditor _pageBreakAtEditor;
		private readonly Boolean _includePageBreakEditor;
		private readonly Boolean _includeNewSection;
		private TypedValueEditor _typedValueNewSection;
		private GroupingWrapper _grouping;
		#endregion
	}
}
