/*
 * Base pages for designer action panels that are filled with property editors. The non-generic
 * class gives helpers that create TypedValueEditor controls with the label above and add editors,
 * headings or editor tables to Controls. The generic class binds a designer. Attach stores it, can
 * register a vertical stack layout manager, and calls the abstract InitializeControls with layout
 * suspended. Update later points the existing editors at a new designer without rebuilding them,
 * so it has nothing to rebind until Attach has created the controls.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal abstract class ItemBasePage : DesignerActionPage
	{
		protected ItemBasePage(IServiceProvider serviceProvider, string panelName = "") : base(serviceProvider, panelName)
		{
		}

		/// <summary>
		/// Builds one container from the two-dimensional editor grid, adds it, and returns it so
		/// callers can adjust it.
		/// </summary>
		protected TableLayoutContainer AddTable(TypedValueEditor[,] editors)
		{
			var table = TableLayoutContainer.Create(ServiceProvider, editors);
			Controls.Add(table);
			return table;
		}

		protected void AddHeader(string label)
		{
			Controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = label });
		}

		/// <summary>
		/// Creates the editor and adds it to the page. CreateEditor alone leaves the editor
		/// unattached, so it can be placed in a table instead.
		/// </summary>
		protected TypedValueEditor AddEditor(string labelText, object component, string propertyName)
		{
			TypedValueEditor editor = CreateEditor(labelText, component, propertyName);
			Controls.Add(editor);
			return editor;
		}

		protected TypedValueEditor CreateEditor(string labelText, object component, string propertyName)
		{
			return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, labelText, component, propertyName);
		}

		protected TypedValueEditor CreateEditor(string labelText, object component, string propertyName, object parentComponent, string parentPropertyName)
		{
			return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, labelText, component, propertyName, parentComponent, parentPropertyName);
		}

		/// <summary>
		/// The enum value's name is used as the property name, so each Styles member used here must
		/// match a property on the component.
		/// </summary>
		protected TypedValueEditor CreateEditor(string labelText, object component, Styles style)
		{
			string styleName = style.ToString();
			return CreateEditor(labelText, component, styleName);
		}

		protected TypedValueEditor AddEditor(string labelText, object component, Styles style)
		{
			TypedValueEditor editor = CreateEditor(labelText, component, style);
			Controls.Add(editor);
			return editor;
		}
	}

	internal abstract class ItemBasePage<T> : ItemBasePage where T : ItemDesignerBase
	{
		protected T Designer { get; private set; }
		protected abstract void InitializeControls(Control.ControlCollection controls, T designer);

		protected ItemBasePage(IServiceProvider serviceProvider, string panelName) : base(serviceProvider, panelName)
		{
		}

		/// <summary>
		/// Returns the page itself, so a caller can build and attach it in one expression.
		/// </summary>
		public DesignerActionPage Attach(T designer, bool useStackLayoutManager = true)
		{
			Designer = designer;
			if (useStackLayoutManager)
			{
				// The manager is added only when requested, and goes into ComponentsToDispose so
				// it is released with the page.
				ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider)
				{
					Direction = StackLayoutDirection.Vertical
				});
			}
			using (new SuspendLayoutTransaction(this, true))
			{
				InitializeControls(Controls, designer);
			}
			return this;
		}

		public void Update(T designer)
		{
			Designer = designer;
			// Only editors whose property is browsable are rebound. Each gets a new
			// ComponentProperty with the same property name, created on the designer object
			// itself.
			foreach (TypedValueEditor editor in Controls.OfType<TypedValueEditor>().Where(control => control.ComponentProperty.PropertyIsBrowsable))
			{
				editor.ComponentProperty = ComponentProperty.Create(designer, editor.ComponentProperty.PropertyName);
			}
			// Also rebinds editors held in TableLayoutContainers that sit directly in Controls.
			// Editors nested deeper are not visited.
			foreach (TypedValueEditor editor in Controls.OfType<TableLayoutContainer>().SelectMany(i => i.Items).Where(control => control.ComponentProperty.PropertyIsBrowsable))
			{
				editor.ComponentProperty = ComponentProperty.Create(designer, editor.ComponentProperty.PropertyName);
			}
		}
	}
}
