/*
 * Hosts up to two editors for a grouping: a page-break editor and a NewSection value editor. Each
 * is created only when its constructor flag is set, and the flags never change afterwards.
 * ResetGrouping rebinds just the editors that exist.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	internal partial class LayoutCheckBoxGroup : DesignerActionContainer
	{
		public LayoutCheckBoxGroup(IServiceProvider serviceProvider, GroupingWrapper grouping, bool includePageBreakEditor, bool includeNewSection) : base(serviceProvider)
		{
			// A null grouping is replaced by an empty GroupingWrapper, so both editors always have
			// an object to bind to.
			if (grouping == null)
			{
				grouping = new GroupingWrapper();
			}
			this._grouping = grouping;
			this._includePageBreakEditor = includePageBreakEditor;
			this._includeNewSection = includeNewSection;
			this.InitializeComponent();
		}

		public void ResetGrouping(GroupingWrapper grouping)
		{
			this._grouping = grouping;
			// Checks the flags because the editor fields stay null when their flag was false.
			if (this._includePageBreakEditor)
			{
				this._pageBreakAtEditor.ResetComponent(this._grouping);
			}
			if (this._includeNewSection)
			{
				this._typedValueNewSection.ComponentProperty = ComponentProperty.Create(this._grouping, "NewSection");
			}
		}

		private void InitializeComponent()
		{
			if (this._includePageBreakEditor)
			{
				this._pageBreakAtEditor = new PageBreakAtEditor(this.ServiceProvider, this._grouping);
			}
			if (this._includeNewSection)
			{
				this._typedValueNewSection = new TypedValueEditor(this.ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.NewSection, this._grouping, "NewSection");
			}
			using (new SuspendLayoutTransaction(this, true))
			{
				base.Controls.Clear();
				if (this._includePageBreakEditor)
				{
					base.Controls.Add(this._pageBreakAtEditor);
				}
				if (this._includeNewSection)
				{
					base.Controls.Add(this._typedValueNewSection);
				}
			}
		}
	}
}
