/*
 * Edits a component's name in a text editor bound to its Name property, checking the proposed name
 * as it is typed and when the editor validates. CheckName builds a UserMessage that is sent to the
 * IUserMessageProvider obtained from the service provider, and an error message cancels
 * validation. After validation succeeds, and only when a DesignerActionService is available, the
 * name is written through the site component's ComponentName property and a component change is
 * reported. Dispose detaches the three handlers that InitializeComponent attaches.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
	using DesignerActionService = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionService;
	/// <summary>
	///		Provides an editor for the name of a report item referred to as a result of
	///		<c>ReportItem.Site(For Components).Name</c>.
	/// </summary>
	/// <seealso cref="GrapeCity.ActiveReports.Design.Controls.DesignerActionContainer" />
	internal sealed class ReportItemNameEditor : DesignerActionContainer
	{
		private TypedValueEditor _reportItemNameEditor;
		private readonly System.ComponentModel.Container components = null;
		private readonly IComponent _reportItem;
		private readonly IUserMessageProvider _userMessageProvider;
		
		/// <summary>
		///		Initializes a new instance of the <see cref="ReportItemNameEditor"/> class.
		/// </summary>
		/// <param name="serviceProvider">The service provider.</param>
		/// <param name="reportItem">The report item.</param>
		/// <exception cref="System.ArgumentNullException">The reportItem cannot be a null reference.</exception>
		public ReportItemNameEditor(IServiceProvider serviceProvider, IComponent reportItem)
			: base(serviceProvider)
		{
			if (reportItem == null)
			{
				throw new ArgumentNullException("reportItem");
			}

			_reportItem = reportItem;
			// Obtained with as, so it is null when no IUserMessageProvider is registered.
			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
			InitializeComponent();
		}
		/// <summary>
		///		Initialize subcomponents.
		/// </summary>
		private void InitializeComponent()
		{
			var nameProperty = ComponentProperty.Create(ReportItem, "Name");

			_reportItemNameEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.ReportItemNameLabel, nameProperty);
			_reportItemNameEditor.Validating += txtName_Validating;
			_reportItemNameEditor.Validated += txtName_Validated;
			_reportItemNameEditor.EditControl.Control.TextChanged += txtName_TextChanged;
			this.SuspendLayout();
			this.Controls.Add(_reportItemNameEditor);
			this.ResumeLayout(false);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_reportItemNameEditor.Validating -= txtName_Validating;
				_reportItemNameEditor.Validated -= txtName_Validated;
				_reportItemNameEditor.EditControl.Control.TextChanged -= txtName_TextChanged;
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region UI EventHandlers

		public IComponent ReportItem
		{
			get { return _reportItem; }
		}

		internal void txtName_Validated(object sender, EventArgs e)
		{
			// The rename is committed only when a DesignerActionService is registered; otherwise
			// validation completes without writing anything.
			if (ServiceProvider.GetService(typeof(DesignerActionService)) is DesignerActionService)
			{
				// Writes through the ComponentName property descriptor of the site's component,
				// not through the editor's Name binding.
				TypeDescriptor.GetProperties(ReportItem.Site.Component)["ComponentName"].SetValue(ReportItem.Site.Component, _reportItemNameEditor.Value.ToString());
				RaiseComponentChanged();
			}
		}

		private void RaiseComponentChanged()
		{
			if (_reportItem == null || _reportItem.Site == null)
			{
				return;
			}
			IComponentChangeService changeService = _reportItem.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (changeService == null)
			{
				return;
			}
			// Passing null for the member and the old and new values reports a general change of
			// the report item to the change service.
			changeService.OnComponentChanged(_reportItem, null, null, null);
		}

		private void txtName_Validating(object sender, CancelEventArgs e)
		{
			var result = this.CheckName(this._reportItemNameEditor.Value.ToString());
			// Cancelling keeps the focus in the name editor until the name passes CheckName; a
			// message is posted in either case, and a valid name posts an empty None message.
			e.Cancel = result.Kind == MessageKind.Error;
			_userMessageProvider.SetMessage(result);
		}

		private void txtName_TextChanged(object sender, EventArgs e)
		{
			var result = this.CheckName(this._reportItemNameEditor.Value.ToString());
			this._userMessageProvider.SetMessage(result);
		}

		private UserMessage CheckName(string proposedName)
		{
			// A name that is not a valid CLR identifier is rejected before any duplicate lookup is
			// made.
			if (!ReportDesignHelpers.IsValidCLRIdentifier(proposedName))
			{
				return new UserMessage(MessageKind.Error, String.Format(CommonResources.ErrorInvalidReportItemName, proposedName), this._reportItemNameEditor.EditControl.Control);
			}
			// The duplicate check runs only when the name differs from the current site name,
			// ignoring case, so keeping the name or changing only its casing, such as TextBox1 to
			// textbox1, is not reported as a duplicate.
			if (String.Compare(this.ReportItem.Site.Name, proposedName, true, System.Globalization.CultureInfo.InvariantCulture) != 0)
			{
				if (NameCreationService2.NameExists(this.ReportItem.Site.Container, proposedName))
				{
					return new UserMessage(MessageKind.Error, String.Format(CommonResources.ErrorDuplicateName, proposedName), this._reportItemNameEditor.EditControl.Control);
				}
			}
			return new UserMessage(MessageKind.None, String.Empty, this._reportItemNameEditor.EditControl.Control);
		}

		#endregion

		#region Utility Functions

		internal void SetReportItemNameValue(string value)
		{
			_reportItemNameEditor.Value = value;
		}

		#endregion
	}
}
