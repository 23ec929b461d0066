/*
 * Dialog that wraps an ExpressionEditor with OK and Cancel buttons. Each constructor picks an
 * editor setup from its arguments, such as a descriptor context, a designer host, a data set or
 * nothing. Only the context-based constructors store context. OnClosing uses it to test the edited
 * text with the property's converter before an OK close is allowed. Expression reads and writes
 * the editor text, and is how callers pass values in and out.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Security.Permissions;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Editors;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

/// <summary>
/// The form holding an ExpressionEditor.
/// </summary>
internal class ExpressionForm : Form
{
	private FlowLayoutPanel pnlBottomButtons;
	private ButtonEx btnOk;
	private ButtonEx btnCancel;
	private ExpressionEditor expressionEditor;
	// Stores the context to use in the OnClosing method.
	private readonly IServiceProvider serviceProvider;
	/// <summary>
	/// Null unless a constructor taking a context was used. OnClosing skips validation when it is
	/// null.
	/// </summary>
	private readonly ITypeDescriptorContext context;
	private ControlRendering _controlRendering;
	private readonly System.ComponentModel.Container components;

	/// <summary>
	/// Created on first use from serviceProvider. Each constructor assigns serviceProvider before
	/// InitializeComponent, which calls this property to scale button and form sizes.
	/// </summary>
	private ControlRendering ControlRendering =>
		_controlRendering ??= new ControlRendering(serviceProvider);

	/// <summary>
	/// Constructor for an MSFT control property.
	/// </summary>
	/// <param name="context"></param>
	/// <param name="provider"></param>
	public ExpressionForm(ITypeDescriptorContext context, IServiceProvider provider)
	{
		// The form font is not set here, unlike in the other constructors.
		this.context = context;
		serviceProvider = provider;
		InitializeComponent();

		expressionEditor.Initialize(context);

		KeyPreview = true;
	}

	/// <summary>
	/// Constructor without initial expression.
	/// </summary>
	/// <param name="service"></param>
	public ExpressionForm(System.ComponentModel.Design.IDesignerHost service)
	{
		serviceProvider = service;
		InitializeComponent();
		Font = DefaultFontFactory.ApplicationDefaultFont;

		expressionEditor.Initialize(service, null, null);
		KeyPreview = true;
	}

	/// <summary>
	/// Constructor without initial expression and with answer requirements.
	/// </summary>
	/// <param name="service"></param>
	/// <param name="targetExpectedValueTypes"></param>
	public ExpressionForm(System.ComponentModel.Design.IDesignerHost service, ICollection targetExpectedValueTypes)
	{
		serviceProvider = service;
		InitializeComponent();
		Font = DefaultFontFactory.ApplicationDefaultFont;

		expressionEditor.Initialize(service, targetExpectedValueTypes, null);
		KeyPreview = true;
	}

	/// <summary>
	/// Constructor for an MSFT control property.
	/// </summary>
	/// <param name="host"></param>
	/// <param name="context"></param>
	public ExpressionForm(System.ComponentModel.Design.IDesignerHost host, ITypeDescriptorContext context)
	{
		this.context = context;
		serviceProvider = host;
		InitializeComponent();
		Font = DefaultFontFactory.ApplicationDefaultFont;

		// The editor is initialised only when the context has a property descriptor. Constants
		// come from the converter's standard values, and node filtering from an
		// ExpressionNodeFilterAttribute on the property.
		var descriptor = context.PropertyDescriptor;
		if (descriptor != null)
		{
			var nodeFilter = AttributeLookup.FindAttribute<ExpressionNodeFilterAttribute>(descriptor);
			expressionEditor.Initialize(host, GetConstants(context), nodeFilter?.Nodes);
		}

		// The MapPoint node is dropped when the edited object is a report parameter or parameter
		// value.
		if (context.Instance is DesignParameterValue || context.Instance is DesignReportParameter)
		{
			expressionEditor.RemoveNode("MapPoint");
		}

		KeyPreview = true;
	}

	/// <summary>
	/// Constructor without initial expression.
	/// </summary>
	internal ExpressionForm()
	{
		serviceProvider = new DefaultServiceProvider();
		InitializeComponent();
		Font = DefaultFontFactory.ApplicationDefaultFont;

		expressionEditor.Initialize();
		KeyPreview = true;
	}

	/// <summary>
	/// Constructor for editing DataSet Filter for <see cref="IDataSet"/>
	/// </summary>
	internal ExpressionForm(IDataSet dataset)
	{
		serviceProvider = new DefaultServiceProvider();
		InitializeComponent();
		Font = DefaultFontFactory.ApplicationDefaultFont;

		expressionEditor.Initialize(dataset);
		KeyPreview = true;
	}

	/// <summary>
	/// Checks cancel event and finds <see cref="IExpressionEvaluatorService"/> and, if found, checks result expression.
	/// </summary>
	/// <param name="e"></param>
	protected override void OnClosing(CancelEventArgs e)
	{
		if (context != null)
		{
			// The evaluator service only gates the check. The converter does the actual
			// validation, by parsing the text into the property's type.
			if (DesignerHelpers.GetServiceFromTypeDescriptorContext(typeof(IExpressionEvaluatorService), context) is IExpressionEvaluatorService)
			{
				try
				{
					context.PropertyDescriptor.Converter?.ConvertFromString(context, Expression);
				}
				catch (Exception ex)
				{
					// A parse error blocks closing and is shown only for an OK result. Cancel or
					// Escape closes silently.
					if (DialogResult == DialogResult.OK)
					{
						e.Cancel = true;
						MessageBox.Show(this, ex.Message, Resources.CommonResources.ErrorString, MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
			}
		}

		base.OnClosing(e);
	}

	/// <summary>
	/// Handles closure of form.
	/// </summary>
	/// <param name="disposing"></param>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
			components?.Dispose();
		base.Dispose(disposing);
	}

	/// <summary>
	/// Buttons are sized 80 by 24 and the form 609 by 405, scaled to the current DPI. The
	/// right-to-left panel puts Cancel at the far right and OK to its left.
	/// </summary>
	private void InitializeComponent()
	{
		SuspendLayout();

		var buttonSize = new Size(ControlRendering.ScaleToCurrentDpiX(80), ControlRendering.ScaleToCurrentDpiY(24));

		btnCancel = new ButtonEx(serviceProvider)
		{
			Text = Resources.CommonResources.ExpressionEditorFormCancelButtonText,
			Width = buttonSize.Width,
			Height = buttonSize.Height,
			DialogResult = DialogResult.Cancel,
			TabIndex = 1
		};
		btnOk = new ButtonEx(serviceProvider)
		{
			Text = Resources.CommonResources.ExpressionEditorFormOKButtonText,
			Width = buttonSize.Width,
			Height = buttonSize.Height,
			DialogResult = DialogResult.OK,
			TabIndex = 0
		};

		pnlBottomButtons = new FlowLayoutPanel
		{
			AutoSize = true,
			Dock = DockStyle.Bottom,
			FlowDirection = FlowDirection.RightToLeft,
			Padding = new Padding(8),
			AccessibleName = "buttonsPanel",
			Controls = { btnCancel, btnOk }
		};

		expressionEditor = new ExpressionEditor(serviceProvider) { Dock = DockStyle.Fill, Expression = "", Name = "expressionEditor", TabIndex = 0 };

		ClientSize = new Size(ControlRendering.ScaleToCurrentDpiX(609), ControlRendering.ScaleToCurrentDpiY(405));
		Controls.Add(expressionEditor);

		Controls.Add(pnlBottomButtons);
		FormBorderStyle = FormBorderStyle.FixedToolWindow;
		Name = "ExpressionForm";
		SizeGripStyle = SizeGripStyle.Hide;
		StartPosition = FormStartPosition.CenterParent;
		Text = Resources.CommonResources.ExpressionEditorFormTitle;
		ShowInTaskbar = false;

		pnlBottomButtons.ResumeLayout(false);
		ResumeLayout(false);
	}

	/// <summary>
	/// Property for the expression inside this editor.
	/// </summary>
	public string Expression
	{
		get => expressionEditor.Expression;
		set => expressionEditor.Expression = value;
	}

	/// <summary>
	/// If escape pressed - closes form.
	/// </summary>
	/// <param name="keyData"></param>
	/// <returns></returns>
	[UIPermission(SecurityAction.LinkDemand, Window = UIPermissionWindow.AllWindows)]
	protected override bool ProcessDialogKey(Keys keyData)
	{
		// Close runs OnClosing with the DialogResult as it stands. Escape is then still handed to
		// the base handler.
		if (keyData == Keys.Escape)
			Close();

		return base.ProcessDialogKey(keyData);
	}

	/// <summary>
	/// Returns the property's standard values as converter strings. It returns null when the
	/// converter has no standard values, or when an ExpressionEditorAttribute sets FillConstants to
	/// false.
	/// </summary>
	private ICollection GetConstants(ITypeDescriptorContext context)
	{
		ICollection collection = null;
		PropertyDescriptor descriptor = context.PropertyDescriptor;
		if (descriptor != null && descriptor.Converter.GetStandardValuesSupported(context))
		{
			var att = descriptor.Attributes[typeof(ExpressionEditorAttribute)] as ExpressionEditorAttribute;
			if (att == null || att.FillConstants)
			{
				collection = descriptor.Converter.GetStandardValues(context);
			}

			if (collection != null)
			{
				collection = collection.Cast<object>().Select(value => descriptor.Converter.ConvertToString(context, value)).ToArray();
			}
		}

		return collection;
	}
}
