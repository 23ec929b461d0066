/*
 * Handles mouse input for the small field-selector icon that a report item shows in the designer.
 * Entering the item shows the icon if the feature is enabled, and leaving always hides it. A left
 * click on the icon opens a field menu, or a global selector outside the body section. Picking a
 * field turns the chosen dataset field into an expression that is written to the item, unless the
 * parent item's behavior handles it first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal class FieldSelectorBehavior : MoveCursorBehavior
	{
		private const int FieldSelectorYPadding = 2;

		private readonly ReportItemDesigner _designer;
		private readonly IFieldSelectorDesigner _fieldSelectorDesigner;


		public FieldSelectorBehavior(ReportItemDesigner designer) : base(designer)
		{
			if (designer == null || designer.Component == null)
			{
				return;
			}
			_designer = designer;
			_fieldSelectorDesigner = designer as IFieldSelectorDesigner;
		}

		public override bool OnMouseDown(Glyph g, MouseButtons button, Point mouseLoc)
		{
			var fieldSelectorGlyph = g as FieldSelectorGlyph;
			if (fieldSelectorGlyph != null)
			{
				// The menu opens only for a left click inside the icon rectangle while the icon is
				// shown and enabled. Every other click just goes to the base behavior.
				if (fieldSelectorGlyph.FieldSelectorBounds.Contains(mouseLoc)
					&& button == MouseButtons.Left
					&& _fieldSelectorDesigner.ShowFieldSelector
					&& _fieldSelectorDesigner.FieldSelectorEnabled)
				{
					ContextMenuStrip menuStrip;
					if (_designer.ParentSectionIsBody)
					{
						menuStrip = FieldSelectorHelper.BuildFieldSelector(_designer, OnFieldSelectorItemClick);
					}
					else
					{
						menuStrip = FieldSelectorHelper.BuildGlobalSelector(_fieldSelectorDesigner);
					}
					// Layout is forced so that menuStrip.Size is real before it is used in the
					// right-to-left position sum.
					menuStrip.PerformLayout();
					var clientRect = _designer.BehaviorService.ControlRectInAdornerWindow(_designer);
					// The offset is relative to the designer control. For left-to-right, with icon
					// Left 180 and control Left 100, x = 80. For right-to-left, with icon Left
					// 180, control Right 200, width 100 and menu width 150, x = -20 + 100 + 150 =
					// 230.
					var x = _designer.RightToLeft == RightToLeft.Yes
						? (fieldSelectorGlyph.FieldSelectorBounds.Left - clientRect.Right) + clientRect.Width + menuStrip.Size.Width
						: fieldSelectorGlyph.FieldSelectorBounds.Left - clientRect.Left;
					// The menu opens just below the icon, 2 pixels under its height.
					var point = new Point(x, fieldSelectorGlyph.FieldSelectorBounds.Height + FieldSelectorYPadding);
					menuStrip.Show(_designer, point);

					// Repaints the item's area in the adorner window once the menu is shown.
					_designer.BehaviorService.Invalidate(_designer.BehaviorService.ControlRectInAdornerWindow(_designer));
				}
			}

			return base.OnMouseDown(g, button, mouseLoc);
		}

		public override bool OnMouseEnter(Glyph g)
		{
			if (_fieldSelectorDesigner.FieldSelectorEnabled)
			{
				_fieldSelectorDesigner.ShowFieldSelector = true;
			}
			return base.OnMouseEnter(g);
		}

		public override bool OnMouseLeave(Glyph g)
		{
			_fieldSelectorDesigner.ShowFieldSelector = false;
			return base.OnMouseLeave(g);
		}

		/// <summary>
		/// Runs when a field menu item is clicked. The item's Tag holds the IDataObject for the
		/// chosen field, and items without a Tag are ignored.
		/// </summary>
		private void OnFieldSelectorItemClick(object sender, EventArgs e)
		{
			var menuItem = sender as ToolStripMenuItem;
			if (menuItem == null || menuItem.Tag == null)
			{
				return;
			}

			var dataObject = (IDataObject)menuItem.Tag;

			// A parent report item gets the first chance to take the field; if its behavior
			// returns true, this item is left unchanged.
			if (_designer.Parent != null
				&& _designer.Parent is ReportItemDesigner
				&& _designer.Parent.ControlGlyph.Behavior.OnFieldSelected(_designer.ControlGlyph, dataObject))
			{
				return;
			}

			if (_fieldSelectorDesigner.DataObjectService == null)
			{
				return;
			}

			DataObjectNavigator selectedObjectNavigator = _fieldSelectorDesigner.DataObjectService.GetDataObjectNavigator(dataObject);
			// The pick is used only when the first navigator node is a schema field and the
			// navigator's object is a dataset; anything else is silently ignored.
			SchemaField schemaField = selectedObjectNavigator.Nodes[0].GetObject() as SchemaField;
			if (!(selectedObjectNavigator.GetObject() is IDataSet) || schemaField == null)
			{
				return;
			}
			ExpressionInfo expressionInfo;
			string sortString;
			string dataElementName;
			// Items inside a custom data-region item get their field expression built by the
			// custom-report-item variant.
			if (IsInCri())
				expressionInfo = ReportDesignHelpers.GetFieldValueForCustomReportItem(_designer.ReportItem, selectedObjectNavigator, true, false, out dataElementName, out sortString);
			else
				expressionInfo = ReportDesignHelpers.GetFieldValue(_designer.ReportItem, selectedObjectNavigator, true, false, out ExpressionInfo _, out dataElementName, out sortString);
			_fieldSelectorDesigner.OnFieldSelectorSetValue(schemaField, expressionInfo);
			// The data element name produced along with the expression is stored as a shadow
			// property of the designer.
			_designer.SetShadowProperty("DataElementName", dataElementName);
		}
		private bool IsInCri()
		{
			// Walks ancestors up to but not including Body, and returns true at the first custom
			// report item that is a data region.
			for (var p = _designer.ReportItem.Parent; p != null && !(p is Body); p = p.Parent)
			{
				if (p is CustomReportItem && (p as CustomReportItem).IsDataRegion)
					return true;
			}

			return false;
		}
	}
}
