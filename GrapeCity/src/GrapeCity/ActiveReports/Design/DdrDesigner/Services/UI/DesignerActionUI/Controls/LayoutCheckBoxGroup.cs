/*
 * Hosts up to two editors for a grouping, page break start/end and NewSection, chosen once by the
 * constructor flags, and lets the grouping they edit be swapped later without recreating them.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal class LayoutCheckBoxGroup : DesignerActionContainer
	{
		private PageBreakAtEditor _pageBreakAtEditor;
		private readonly bool _includePageBreakEditor;
		private readonly bool _includeNewSection;
		private TypedValueEditor _typedValueNewSection;
		private GroupingWrapper _grouping;

		public LayoutCheckBoxGroup(IServiceProvider serviceProvider, GroupingWrapper grouping, bool includePageBreakEditor, bool includeNewSection)
			: base(serviceProvider)
		{
			// A null grouping is replaced by an empty GroupingWrapper, so the editors always have
			// a target.
			if (grouping == null)
				grouping = new GroupingWrapper();

			this._grouping = grouping;
			this._includePageBreakEditor = includePageBreakEditor;
			this._includeNewSection = includeNewSection;
			this.InitializeComponent();
		}

		public void ResetGrouping(GroupingWrapper grouping)
		{
			_grouping = grouping;

			// The flags are readonly, so an editor is rebound only when InitializeComponent
			// created it.
			if (_includePageBreakEditor)
				_pageBreakAtEditor.ResetComponent(_grouping);
			if (_includeNewSection)
				_typedValueNewSection.ComponentProperty = ComponentProperty.Create(_grouping, "NewSection");
		}

		private void InitializeComponent()
		{
			if (_includePageBreakEditor)
				_pageBreakAtEditor = new PageBreakAtEditor(ServiceProvider,_grouping);
			if (_includeNewSection)
				_typedValueNewSection = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.NewSection, _grouping, "NewSection");
			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				if (_includePageBreakEditor)
				{
					Controls.Add(_pageBreakAtEditor);
				}
				if(_includeNewSection)
					Controls.Add(_typedValueNewSection);
			}
		}
	}
}
