/*
 * Builds a scrolling panel of WinForms controls for editing an OLE DB connection and keeps it in
 * two-way sync with an OleDbConnectionBuilder. User edits flow from the controls' Validated
 * events, and from the password box's TextChanged, through OnControlValidated and
 * UpdatePropertyValue into keys of the builder. Builder change events flow back through UpdateUI
 * into the controls. The shared _suppressUIUpdate flag breaks this loop: each handler that writes
 * to the builder sets it inside try/finally, so any change event raised in the meantime leaves the
 * controls alone. Layout is done by hand in DoLayout, which stacks rows top to bottom and runs
 * only after InitializeComponents has set _isInitialized.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// Smart-panel editor whose controls mirror the provider, data source, location, logon and
	/// initial catalog keys of the builder it is given.
	/// </summary>
	internal sealed class OleDbConnectionEditor : DesignerActionContainer
	{
		/// <summary>
		/// Null builder or data source throws ArgumentNullException. The controls are filled from
		/// the builder only when its connection string is constant; otherwise they keep the
		/// defaults set in InitializeComponents.
		/// </summary>
		public OleDbConnectionEditor(IServiceProvider serviceProvider, OleDbConnectionBuilder oleDbConnectionBuilder, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource) : base( serviceProvider, false )
		{
			_oleDbConnectionBuilder = oleDbConnectionBuilder ?? throw new ArgumentNullException( "oleDbConnectionBuilder" );
			// Both handlers end in UpdateUI, so builder changes made anywhere are reflected here
			// until Dispose detaches them.
			_oleDbConnectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
			_oleDbConnectionBuilder.ConnectionPropertyChanged += OnConnectionPropertyChanged;
			_dataSource = dataSource ?? throw new ArgumentNullException( "dataSource" );
			InitializeComponents();
			if( _oleDbConnectionBuilder.ConnectionString.IsConstant )
			{
				UpdateUI();
				// Runs after UpdateUI because it reads the password text that UpdateUI has just
				// filled in.
				SetInitialSavePasswordState();
			}
		}

		/// <summary>
		/// Ticks the box exactly when the password box is non-empty, so an empty password leaves it
		/// unticked. A change of state raises CheckedChanged, which writes or removes the password
		/// key in the builder.
		/// </summary>
		public void SetInitialSavePasswordState()
		{
			_checkBoxAllowSavingPassword.Checked = _textBoxPassword.Text.Length > 0;
		}

		/// <summary>
		/// Detaching the two handlers stops the builder from calling UpdateUI on controls that have
		/// been disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				_oleDbConnectionBuilder.ConnectionStringChanged -= OnConnectionStringChanged;
				_oleDbConnectionBuilder.ConnectionPropertyChanged -= OnConnectionPropertyChanged;
			}
			base.Dispose( disposing );
		}

		#region Initialize Components

		private void InitializeComponents()
		{
			// Kept false while controls are created and added, so layout passes raised during
			// construction return early from DoLayout.
			_isInitialized = false;
			_openDialog = new OpenFileDialog();
			_labelOleDbProvider = new LabelEx( ServiceProvider );
			_oleDbProviderComboBox = new OleDbProviderComboBox( ServiceProvider );
			_labelServerFileNameCaption = new ControlGroupHeadingLabel( ServiceProvider );
			_labelServerFileName = new LabelEx( ServiceProvider );
			_textBoxServerFileName = new TextBoxEx( ServiceProvider );
			_buttonFileName = new ButtonEx( ServiceProvider );
			_labelLocation = new LabelEx( ServiceProvider );
			_textBoxLocation = new TextBoxEx( ServiceProvider );
			_labelLogonCaption = new ControlGroupHeadingLabel( ServiceProvider );
			_radioButtonIntegratedSecurity = new RadioButtonEx( ServiceProvider );
			_radioButtonUseUserNameAndPassword = new RadioButtonEx( ServiceProvider );
			_labelUserName = new LabelEx( ServiceProvider );
			_textBoxUserName = new TextBoxEx( ServiceProvider );
			_labelPassword = new LabelEx( ServiceProvider );
			_textBoxPassword = new TextBoxEx( ServiceProvider );
			_checkBoxBlankPassword = new CheckBoxEx( ServiceProvider );
			_checkBoxAllowSavingPassword = new CheckBoxEx( ServiceProvider );
			_labelInitialCatalog = new LabelEx( ServiceProvider );
			_initialCatalogComboBox = new InitialCatalogComboBox( ServiceProvider, _oleDbConnectionBuilder );

			using( new SuspendLayoutTransaction( this ) )
			{
				AutoScroll = true;
				Controls.Clear();
				// 
				// openDialog
				// 
				_openDialog.CheckFileExists = true;
				_openDialog.RestoreDirectory = true;
				_openDialog.Title = Resources.DataSourceSmartPanel.AccessDatabaseFileDialogTitle;
				// 
				// lblOleDbProvider
				// 
				_labelOleDbProvider.Text = Resources.DataSourceSmartPanel.OleDbProvider;
				// 
				// cmbOleDbProvider
				// 
				_oleDbProviderComboBox.Validated += OnControlValidated;
				// Uses TextChanged rather than Validated, so provider-specific adjustments also
				// run when UpdateUI assigns the provider text.
				_oleDbProviderComboBox.TextChanged += OnDbProviderChanged;
				// 
				// oleDbProviderControlGroup
				// 
				_oleDbProviderControlGroup = new AssociatedControlGroup( _labelOleDbProvider, _oleDbProviderComboBox, ServiceProvider );
				// 
				// lblServerFileNameCaption
				// 
				_labelServerFileNameCaption.Text = Resources.DataSourceSmartPanel.EnterServerOrFileNameHeading;
				// 
				// txtServerFileName
				// 
				_textBoxServerFileName.Validated += OnControlValidated;
				// 
				// btnFileName
				// 
				_buttonFileName.Text = "...";
				// Stays hidden until OnDbProviderChanged recognises one of the two file-based
				// provider names.
				_buttonFileName.Visible = false;
				_buttonFileName.Click += ( sender, args ) =>

				                         {
					                         // Cancelling the dialog leaves the text box
					                         // unchanged.
					                         if( _openDialog.ShowDialog( this ) != DialogResult.OK )
					                         {
						                         return;
					                         }
					                         _textBoxServerFileName.Text = _openDialog.FileName;
					                         // Assigning Text in code raises no Validated event,
					                         // so the handler is called directly to push the
					                         // chosen file into "Data Source".
					                         OnControlValidated( _textBoxServerFileName, EventArgs.Empty );
				                         };
				// 
				// lblServerFileName
				// 
				_labelServerFileName.Text = Resources.DataSourceSmartPanel.ServerOrFileName;
				_labelServerFileName.AutoSize = true;
				_labelServerFileName.Indentions = 1;
				_labelServerFileName.TextAlign = ContentAlignment.MiddleRight;
				// 
				// lblLocation
				// 
				_labelLocation.Text = Resources.DataSourceSmartPanel.ServerLocation;
				_labelLocation.AutoSize = true;
				_labelLocation.Indentions = 1;
				_labelLocation.TextAlign = ContentAlignment.MiddleRight;
				// 
				// txtLocation
				// 
				_textBoxLocation.Validated += OnControlValidated;
				// 
				// grpLogOnCaption
				// 
				_labelLogonCaption.Text = Resources.DataSourceSmartPanel.LogonToServer;
				// 
				// rbIntegratedSecurity
				// 
				_radioButtonIntegratedSecurity.Text = Resources.DataSourceSmartPanel.UseNTIntegratedSecurity;
				_radioButtonIntegratedSecurity.CheckedChanged += OnRadioButtonCheckedChanged;
				_radioButtonIntegratedSecurity.Indentions = 1;
				// 
				// rbUseUserNameAndPassword
				//
				_radioButtonUseUserNameAndPassword.Text = Resources.DataSourceSmartPanel.UseUserNameAndPassword;
				// Set before the CheckedChanged handler is attached, so no logon keys are written
				// here and the logon controls start enabled.
				_radioButtonUseUserNameAndPassword.Checked = true;
				_radioButtonUseUserNameAndPassword.CheckedChanged += OnRadioButtonCheckedChanged;
				_radioButtonUseUserNameAndPassword.Indentions = 1;
				// 
				// lblUserName
				// 
				_labelUserName.Text = Resources.DataSourceSmartPanel.UserName;
				_labelUserName.AutoSize = true;
				_labelUserName.Indentions = 1;
				// 
				// txtUserName
				// 
				_textBoxUserName.Validated += OnControlValidated;
				// 
				// lblPassword
				// 
				_labelPassword.Text = Resources.DataSourceSmartPanel.Password;
				_labelPassword.AutoSize = true;
				_labelPassword.Indentions = 1;
				// 
				// txtPassword
				// 
				_textBoxPassword.PasswordChar = '*';
				_textBoxPassword.Validated += OnControlValidated;
				_textBoxPassword.TextChanged += OnTextBoxPassword_TextChanged;
				// 
				// chkBlankPassword
				// 
				_checkBoxBlankPassword.Text = Resources.DataSourceSmartPanel.BlankPassword;
				_checkBoxBlankPassword.CheckedChanged += OnBlankPasswordCheckedChanged;
				// 
				// chkAllowSavingPassword
				// 
				_checkBoxAllowSavingPassword.Text = Resources.DataSourceSmartPanel.AllowSavingPassword;
				_checkBoxAllowSavingPassword.CheckedChanged += OnAllowSavingPasswordCheckedChanged;
				// 
				// lblInitialCatalog
				// 
				_labelInitialCatalog.Text = Resources.DataSourceSmartPanel.InitialCatalog;
				// 
				// cmbInitialCatalog
				// 
				_initialCatalogComboBox.Validated += OnControlValidated;
				_initialCatalogComboBox.Indentions = 1;
				// 
				// initialCatalogControlGroup
				// 
				_initialCatalogControlGroup = new AssociatedControlGroup( _labelInitialCatalog, _initialCatalogComboBox, ServiceProvider );

				// The panel is this container's only child, so AutoScroll scrolls the whole form
				// once DoLayout has given the panel its full height.
				_layout = new Panel
				          {
					          Margin = Padding.Empty,
					          Padding = Padding.Empty,
					          Controls =
					          {
						          _oleDbProviderControlGroup,
						          _labelServerFileNameCaption,
						          _labelServerFileName,
						          _textBoxServerFileName,
						          _buttonFileName,
						          _labelLocation,
						          _textBoxLocation,
						          _labelLogonCaption,
						          _radioButtonIntegratedSecurity,
						          _radioButtonUseUserNameAndPassword,
						          _labelUserName,
						          _textBoxUserName,
						          _labelPassword,
						          _textBoxPassword,
						          _checkBoxBlankPassword,
						          _checkBoxAllowSavingPassword,
						          _initialCatalogControlGroup
					          }
				          };
				// Each layout pass of the panel re-runs the manual layout.
				_layout.Layout += ( sender, args ) => DoLayout();
				_layout.PerformLayout();
				Controls.Add( _layout );
			}
			_isInitialized = true;
		}

		#endregion

		/// <summary>
		/// Fires on every keystroke and also when UpdateUI or the blank-password handler assigns
		/// the text.
		/// </summary>
		private void OnTextBoxPassword_TextChanged( Object sender, EventArgs e )
		{
			// The password is also sent through UpdatePropertyValue under the provider's key from
			// GetPasswordKey, as validation sends it.
			_oleDbConnectionBuilder.StorePassword( _textBoxPassword.Text );
			// UpdatePropertyValue writes the key only when SavePassword is on; otherwise it just
			// stores the value again.
			UpdatePropertyValue( _textBoxPassword.Text, _oleDbConnectionBuilder.GetPasswordKey() );
		}

		private void OnDbProviderChanged( Object sender, EventArgs e )
		{
			// Exact, case-sensitive comparisons against the two provider names.
			Boolean isMdb = _oleDbProviderComboBox.Text == "Microsoft.Jet.OLEDB.4.0";
			Boolean isAce = _oleDbProviderComboBox.Text == "Microsoft.ACE.OLEDB.12.0";
			// For either named provider the "Password" key is dropped; for any other provider the
			// "Jet OLEDB:Database Password" key is dropped instead.
			_oleDbConnectionBuilder.Remove( isMdb || isAce ? "Password" : "Jet OLEDB:Database Password" );
			// Both are reset before the branches, so switching to another provider re-enables
			// integrated security and hides the browse button.
			_radioButtonIntegratedSecurity.Enabled = true;
			_buttonFileName.Visible = false;
			if( isMdb )
			{
				_buttonFileName.Visible = true;
				_openDialog.Filter = Resources.DataSourceSmartPanel.MdbFileDialogFilter;
				// Only the first provider name disables integrated security; the second keeps it
				// available.
				DisableIntegratedSecurity();
			}

			if( isAce )
			{
				_buttonFileName.Visible = true;
				_openDialog.Filter = Resources.DataSourceSmartPanel.AceFileDialogFilter;
			}
		}

		/// <summary>
		/// Checking the user/password radio raises its handler only if it was not already checked.
		/// The explicit UpdateLogonInfo call writes the user and password keys either way, and the
		/// data source's IntegratedSecurity flag is cleared too.
		/// </summary>
		private void DisableIntegratedSecurity()
		{
			_radioButtonIntegratedSecurity.Enabled = false;
			_radioButtonIntegratedSecurity.Checked = false;
			_radioButtonUseUserNameAndPassword.Checked = true;
			_dataSource.ConnectionProperties.IntegratedSecurity = false;
			UpdateLogonInfo( LogonSecurityOption.UserNameAndPassword );
		}

		/// <summary>
		/// CheckedChanged fires for the radio being unchecked as well as the one being checked.
		/// Acting only on the checked one means a single switch updates the builder once.
		/// </summary>
		private void OnRadioButtonCheckedChanged( Object sender, EventArgs e )
		{
			if( sender.Equals( _radioButtonUseUserNameAndPassword ) )
			{
				if( _radioButtonUseUserNameAndPassword.Checked && _radioButtonUseUserNameAndPassword.Checked )
				{
					SetDisabledStates( LogonSecurityOption.UserNameAndPassword );
					UpdateLogonInfo( LogonSecurityOption.UserNameAndPassword );
				}
			}
			else if( sender.Equals( _radioButtonIntegratedSecurity ) )
			{
				if( _radioButtonIntegratedSecurity.Checked && _radioButtonIntegratedSecurity.Checked )
				{
					SetDisabledStates( LogonSecurityOption.IntegratedSecurity );
					UpdateLogonInfo( LogonSecurityOption.IntegratedSecurity );
				}
			}
		}

		/// <summary>
		/// Maps the control that lost focus to its builder key. The user name and password keys are
		/// asked of the builder instead of being fixed. The flag stops builder events from
		/// rewriting the controls while the value is being stored.
		/// </summary>
		private void OnControlValidated( Object sender, EventArgs e )
		{
			try
			{
				_suppressUIUpdate = true;
				if( sender.Equals( _oleDbProviderComboBox ) )
				{
					UpdatePropertyValue( _oleDbProviderComboBox.Text, "Provider" );
				}
				else if( sender.Equals( _textBoxServerFileName ) )
				{
					UpdatePropertyValue( _textBoxServerFileName.Text, "Data Source" );
				}
				else if( sender.Equals( _textBoxLocation ) )
				{
					UpdatePropertyValue( _textBoxLocation.Text, "Location" );
				}
				else if( sender.Equals( _textBoxUserName ) )
				{
					UpdatePropertyValue( _textBoxUserName.Text, _oleDbConnectionBuilder.GetUsernameKey() );
				}
				else if( sender.Equals( _textBoxPassword ) )
				{
					UpdatePropertyValue( _textBoxPassword.Text, _oleDbConnectionBuilder.GetPasswordKey() );
				}
				else if( sender.Equals( _initialCatalogComboBox ) )
				{
					UpdatePropertyValue( _initialCatalogComboBox.Text, "Initial Catalog" );
				}
			}
			finally
			{
				_suppressUIUpdate = false;
			}
		}

		/// <summary>
		/// Ticked: the kept password is copied into the password key, and "Persist Security Info"
		/// is set to True. Unticked: both keys are removed. Either way SavePassword follows the
		/// box.
		/// </summary>
		private void OnAllowSavingPasswordCheckedChanged( Object sender, EventArgs e )
		{
			try
			{
				_suppressUIUpdate = true;
				if( _checkBoxAllowSavingPassword.Checked )
				{
					_oleDbConnectionBuilder[_oleDbConnectionBuilder.GetPasswordKey()] = _oleDbConnectionBuilder.GetPassword();
					_oleDbConnectionBuilder["Persist Security Info"] = "True";
				}
				else
				{
					_oleDbConnectionBuilder.Remove( _oleDbConnectionBuilder.GetPasswordKey() );
					_oleDbConnectionBuilder.Remove( "Persist Security Info" );
				}
				_oleDbConnectionBuilder.SavePassword = _checkBoxAllowSavingPassword.Checked;
			}
			finally
			{
				_suppressUIUpdate = false;
				// Update is called after the flag is cleared, so any change event it raises
				// reaches UpdateUI.
				_oleDbConnectionBuilder.Update();
			}
		}

		/// <summary>
		/// Unticking only re-enables the password box; the earlier password is not restored.
		/// </summary>
		private void OnBlankPasswordCheckedChanged( Object sender, EventArgs e )
		{
			try
			{
				_suppressUIUpdate = true;
				_textBoxPassword.Enabled = !_checkBoxBlankPassword.Checked;
				if( _checkBoxBlankPassword.Checked )
				{
					// Clearing the text raises the password TextChanged handler while the flag is
					// set. The password key is then set to an empty string whatever SavePassword
					// is.
					_textBoxPassword.Text = string.Empty;
					_oleDbConnectionBuilder[_oleDbConnectionBuilder.GetPasswordKey()] = string.Empty;
				}
			}
			finally
			{
				_suppressUIUpdate = false;
			}
		}

		private void OnConnectionStringChanged( Object sender, EventArgs e )
		{
			// A non-constant connection string is not copied into the controls.
			if( _oleDbConnectionBuilder.ConnectionString.IsConstant )
			{
				UpdateUI();
			}
		}

		private void OnConnectionPropertyChanged( Object sender, EventArgs e )
		{
			UpdateUI();
		}

		/// <summary>
		/// Copies builder values into the controls unless a handler is writing to the builder.
		/// </summary>
		private void UpdateUI()
		{
			if( _suppressUIUpdate )
			{
				return;
			}
			_textBoxServerFileName.Text = _oleDbConnectionBuilder["Data Source"];
			_textBoxLocation.Text = _oleDbConnectionBuilder["Location"];
			_textBoxUserName.Text = _oleDbConnectionBuilder[_oleDbConnectionBuilder.GetUsernameKey()];

			// The data source's IntegratedSecurity flag wins. Otherwise an "Integrated Security"
			// value of True or SSPI, in any letter case, selects integrated security. An empty or
			// False value selects user name and password, and any other value leaves the radios as
			// they are.
			if( _dataSource.ConnectionProperties.IntegratedSecurity )
			{
				_radioButtonIntegratedSecurity.Checked = true;
			}
			else
			{
				string value = _oleDbConnectionBuilder["Integrated Security"];
				if( String.Compare( value, "True", true, System.Globalization.CultureInfo.InvariantCulture ) == 0
					|| String.Compare( value, "SSPI", true, System.Globalization.CultureInfo.InvariantCulture ) == 0 )
				{
					_radioButtonIntegratedSecurity.Checked = true;
				}
				else if( value.Length == 0 || String.Compare( value, "False", true, System.Globalization.CultureInfo.InvariantCulture ) == 0 )
				{
					if( !_radioButtonUseUserNameAndPassword.Checked )
						_radioButtonUseUserNameAndPassword.Checked = true;
				}
			}

			// GetPassword is used rather than the key, so a password held by the builder shows
			// even when it is not saved in the connection string.
			_textBoxPassword.Text = _oleDbConnectionBuilder.GetPassword();
			_initialCatalogComboBox.Text = _oleDbConnectionBuilder["Initial Catalog"];
			// Each box is changed only when it differs, so CheckedChanged, which writes to the
			// builder, fires only on a real change.
			if( _oleDbConnectionBuilder.SavePassword )
			{
				if( !_checkBoxAllowSavingPassword.Checked )
					_checkBoxAllowSavingPassword.Checked = true;
			}
			else
			{
				if( _checkBoxAllowSavingPassword.Checked )
					_checkBoxAllowSavingPassword.Checked = false;
			}
			// Set last because OnDbProviderChanged runs on this assignment and may disable
			// integrated security or remove a password key after the other fields are filled.
			_oleDbProviderComboBox.Text = _oleDbConnectionBuilder["Provider"];
		}

		/// <summary>
		/// Writes one key into the builder, skipping values equal to the current one ignoring case.
		/// For example, "sspi" over "SSPI" writes nothing, and a password differing only in letter
		/// case is treated as unchanged.
		/// </summary>
		private void UpdatePropertyValue( String value, String key )
		{
			String val = _oleDbConnectionBuilder[key];
			if( String.Compare( value, val, true, System.Globalization.CultureInfo.InvariantCulture ) == 0 )
				return;

			if( key == _oleDbConnectionBuilder.GetPasswordKey() )
			{
				// With saving off, the password goes only to StorePassword and the connection
				// string is left untouched.
				if( !_oleDbConnectionBuilder.SavePassword )
				{
					_oleDbConnectionBuilder.StorePassword( value );
					return;
				}
			}
			else if( value == String.Empty )
			{
				_oleDbConnectionBuilder.Remove( key );
				_oleDbConnectionBuilder.Update();
				return;
			}

			_oleDbConnectionBuilder[key] = value;
		}

		/// <summary>
		/// The user name, password and both check boxes are enabled only for user-name-and-password
		/// logon.
		/// </summary>
		private void SetDisabledStates( LogonSecurityOption securityOption )
		{
			Boolean enableLogonControls = securityOption == LogonSecurityOption.UserNameAndPassword;
			_textBoxUserName.Enabled = enableLogonControls;
			_textBoxPassword.Enabled = enableLogonControls;
			_checkBoxBlankPassword.Enabled = enableLogonControls;
			_checkBoxAllowSavingPassword.Enabled = enableLogonControls;
		}

		/// <summary>
		/// Integrated: empties the user and password through UpdatePropertyValue, then sets
		/// "Integrated Security" to SSPI and "Persist Security Info" to False. User/password:
		/// writes the current box texts and removes "Integrated Security" by passing an empty
		/// value.
		/// </summary>
		private void UpdateLogonInfo( LogonSecurityOption securityOption )
		{
			try
			{
				_suppressUIUpdate = true;
				if( securityOption == LogonSecurityOption.IntegratedSecurity )
				{
					UpdatePropertyValue( String.Empty, _oleDbConnectionBuilder.GetUsernameKey() );
					UpdatePropertyValue( String.Empty, _oleDbConnectionBuilder.GetPasswordKey() );
					UpdatePropertyValue( "SSPI", "Integrated Security" );
					UpdatePropertyValue( "False", "Persist Security Info" );
				}
				else if( securityOption == LogonSecurityOption.UserNameAndPassword )
				{
					UpdatePropertyValue( _textBoxUserName.Text, _oleDbConnectionBuilder.GetUsernameKey() );
					UpdatePropertyValue( _textBoxPassword.Text, _oleDbConnectionBuilder.GetPasswordKey() );
					UpdatePropertyValue( String.Empty, "Integrated Security" );
				}
			}
			finally
			{
				_suppressUIUpdate = false;
			}
		}

		/// <summary>
		/// Rows depend only on the width, so a height-only resize skips the relayout.
		/// </summary>
		protected override void OnResize( EventArgs e )
		{
			if( _layout.Width != ClientSize.Width )
			{
				_layout.PerformLayout();
			}
			base.OnResize( e );
		}

		/// <summary>
		/// Each row starts at the previous row's bottom plus the gap LayoutUtils gives for that
		/// pair of controls. Labels get a quarter of the indented width less a quarter of the
		/// gutter. For example, width 400, indention 10 and gutter 8 give 390 / 4 - 8 / 4 = 97 - 2
		/// = 95.
		/// </summary>
		private void DoLayout()
		{
			if( !_isInitialized )
			{
				return;
			}
			using( new SuspendLayoutTransaction( _layout, true ) )
			{
				// The width is set first; heights come from the controls themselves
				// (allExcepHeight), except the two control groups, which take their desired
				// height.
				_layout.SetBounds( 0, 0, ClientSize.Width, 0, BoundsSpecified.Width );

				const BoundsSpecified allExcepHeight = BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width;
				const BoundsSpecified all = allExcepHeight | BoundsSpecified.Height;
				Int32 y = 0;
				Int32 indention = LayoutUtils.GetIndention( ControlRendering, _oleDbProviderControlGroup );
				Int32 width = ClientSize.Width;
				var gap = 0;

				_oleDbProviderControlGroup.SetBounds( indention, y, width - indention, _oleDbProviderControlGroup.GetDesiredSize( Size ).Height, all );
				gap = LayoutUtils.GetGap( ControlRendering, _oleDbProviderControlGroup, _labelServerFileNameCaption );
				y = _oleDbProviderControlGroup.Bottom + gap;

				indention = LayoutUtils.GetIndention( ControlRendering, _labelServerFileNameCaption );
				_labelServerFileNameCaption.SetBounds( indention, y, width - indention, 0, allExcepHeight );
				gap = LayoutUtils.GetGap( ControlRendering, _labelServerFileNameCaption, _labelServerFileName );
				y = _labelServerFileNameCaption.Bottom + gap;

				indention = LayoutUtils.GetIndention( ControlRendering, _labelServerFileName );
				var gutter = LayoutUtils.GetGutter( ControlRendering as IControlRendering, _labelServerFileName, _textBoxServerFileName );
				Int32 labelWidth = ( ClientSize.Width - indention ) / 4 - gutter / 4;
				_labelServerFileName.SetBounds( indention, y, labelWidth, 0, allExcepHeight );

				// The browse button is 30 pixels wide at the right edge. When it is visible, the
				// text box loses its width plus half a gutter. For example, width 400, label right
				// 105 and gutter 8 give 400 - 113 - (4 + 30) = 253, or 287 when it is hidden.
				var buttonFileNameWidth = 30;
				_buttonFileName.Height = _textBoxServerFileName.Height;
				_buttonFileName.SetBounds(
					width - buttonFileNameWidth,
					y + ( _textBoxServerFileName.Height - _buttonFileName.Height ) / 2,
					buttonFileNameWidth,
					_textBoxServerFileName.Height,
					allExcepHeight );

				_textBoxServerFileName.SetBounds(
					_labelServerFileName.Right + gutter,
					y,
					width - ( _labelServerFileName.Right + gutter ) - ( !_buttonFileName.Visible ? 0 : ( gutter / 2 ) + _buttonFileName.Width ),
					0,
					allExcepHeight );

				gap = LayoutUtils.GetGap( ControlRendering, _labelServerFileName, _labelLocation );
				y = _textBoxServerFileName.Bottom + gap;

				indention = LayoutUtils.GetIndention( ControlRendering, _labelLocation );
				gutter = LayoutUtils.GetGutter( ControlRendering as IControlRendering, _labelLocation, _textBoxLocation );
				labelWidth = ( ClientSize.Width - indention ) / 4 - gutter / 4;
				_labelLocation.SetBounds( indention, y, labelWidth, 0, allExcepHeight );
				_textBoxLocation.SetBounds( _labelServerFileName.Right + gutter, y, width - ( _labelServerFileName.Right + gutter ), 0, allExcepHeight );

				gap = LayoutUtils.GetGap( ControlRendering, _labelLocation, _labelLogonCaption );
				y = _textBoxLocation.Bottom + gap;

				indention = LayoutUtils.GetIndention( ControlRendering, _labelLogonCaption );
				_labelLogonCaption.SetBounds( indention, y, width, 0, allExcepHeight );

				gap = LayoutUtils.GetGap( ControlRendering, _labelLogonCaption, _radioButtonIntegratedSecurity );
				y = _labelLogonCaption.Bottom + gap;

				indention = LayoutUtils.GetIndention( ControlRendering, _radioButtonIntegratedSecurity );
				_radioButtonIntegratedSecurity.SetBounds( indention, y, width, 0, allExcepHeight );

				gap = LayoutUtils.GetGap( ControlRendering, _radioButtonIntegratedSecurity, _radioButtonUseUserNameAndPassword );
				y = _radioButtonIntegratedSecurity.Bottom + gap;

				indention = LayoutUtils.GetIndention( ControlRendering, _radioButtonUseUserNameAndPassword );
				_radioButtonUseUserNameAndPassword.SetBounds( indention, y, width, 0, allExcepHeight );


				gap = LayoutUtils.GetGap( ControlRendering, _radioButtonUseUserNameAndPassword, _labelUserName );
				y = _radioButtonUseUserNameAndPassword.Bottom + gap;

				indention = LayoutUtils.GetIndention( ControlRendering, _labelUserName );
				gutter = LayoutUtils.GetGutter( ControlRendering as IControlRendering, _labelUserName, _textBoxUserName );
				labelWidth = ( ClientSize.Width - indention ) / 4 - gutter / 4;
				_labelUserName.SetBounds( indention, y + ( _textBoxUserName.Height - _labelUserName.Height ), labelWidth, 0, allExcepHeight );
				_textBoxUserName.SetBounds( _labelUserName.Right + gutter, y, width - ( _labelUserName.Right + gutter ), 0, allExcepHeight );

				gap = LayoutUtils.GetGap( ControlRendering, _labelUserName, _labelPassword );
				y = _textBoxUserName.Bottom + gap;

				indention = LayoutUtils.GetIndention( ControlRendering, _labelUserName );
				gutter = LayoutUtils.GetGutter( ControlRendering as IControlRendering, _labelUserName, _textBoxUserName );
				labelWidth = ( ClientSize.Width - indention ) / 4 - gutter / 4;
				_labelPassword.SetBounds( indention, y + ( _textBoxPassword.Height - _labelPassword.Height ), labelWidth, 0, allExcepHeight );
				_textBoxPassword.SetBounds( _labelUserName.Right + gutter, y, width - ( _labelUserName.Right + gutter ), 0, allExcepHeight );

				gap = LayoutUtils.GetGap( ControlRendering, _labelPassword, _checkBoxBlankPassword );
				y = _textBoxPassword.Bottom + gap;

				// Preferred sizes are asked with unlimited width so each check box measures as a
				// single line.
				Size sz = _checkBoxBlankPassword.GetPreferredSize( new Size( Int32.MaxValue, 0 ) );
				Size checkAllowSavingPasswordSize = _checkBoxAllowSavingPassword.GetPreferredSize( new Size( Int32.MaxValue, 0 ) );
				gutter = LayoutUtils.GetGutter( ControlRendering as IControlRendering, _checkBoxBlankPassword, _checkBoxAllowSavingPassword );
				_checkBoxBlankPassword.SetBounds( _textBoxPassword.Left, y, sz.Width + 4, 0, allExcepHeight );
				// Both check boxes share a row when the second fits beside the first. Otherwise
				// each gets its own full-width row under the password box.
				if( width - ( _checkBoxBlankPassword.Right + gutter ) >= checkAllowSavingPasswordSize.Width )
				{
					_checkBoxAllowSavingPassword.SetBounds( _checkBoxBlankPassword.Right + gutter, y, width - ( _checkBoxBlankPassword.Right + gutter ), 0, allExcepHeight );
				}
				else
				{
					_checkBoxBlankPassword.SetBounds( _textBoxPassword.Left, y, width, 0, allExcepHeight );
					gap = LayoutUtils.GetGap( ControlRendering, _textBoxPassword, _checkBoxBlankPassword );
					y = _checkBoxBlankPassword.Bottom + gap;
					_checkBoxAllowSavingPassword.SetBounds( _textBoxPassword.Left, y, width, 0, allExcepHeight );
				}

				gap = LayoutUtils.GetGap( ControlRendering, _checkBoxAllowSavingPassword, _checkBoxBlankPassword );
				y = _checkBoxAllowSavingPassword.Bottom + gap;

				indention = LayoutUtils.GetIndention( ControlRendering, _initialCatalogControlGroup );
				_initialCatalogControlGroup.SetBounds( indention, y, width, _initialCatalogControlGroup.GetDesiredSize( Size ).Height, all );

				y = _initialCatalogControlGroup.Bottom;

				// The panel's height becomes the bottom of the last row, so AutoScroll sees the
				// full content height.
				_layout.SetBounds( 0, 0, 0, y, BoundsSpecified.Height );

				// The width is applied again if it no longer matches the client width at the end
				// of the pass.
				if( _layout.Width != ClientSize.Width )
				{
					_layout.SetBounds( 0, 0, ClientSize.Width, 0, BoundsSpecified.Width );
				}
			}
		}
		#region Fields

		private ControlGroupHeadingLabel _labelServerFileNameCaption;
		private AssociatedControlGroup _oleDbProviderControlGroup;
		private LabelEx _labelServerFileName;
		private TextBoxEx _textBoxServerFileName;
		private ButtonEx _buttonFileName;
		private LabelEx _labelOleDbProvider;
		private LabelEx _labelLocation;
		private TextBoxEx _textBoxLocation;
		private ControlGroupHeadingLabel _labelLogonCaption;
		private RadioButtonEx _radioButtonIntegratedSecurity;
		private RadioButtonEx _radioButtonUseUserNameAndPassword;
		private LabelEx _labelUserName;
		private TextBoxEx _textBoxUserName;
		private LabelEx _labelPassword;
		private TextBoxEx _textBoxPassword;
		private CheckBoxEx _checkBoxBlankPassword;
		private CheckBoxEx _checkBoxAllowSavingPassword;
		private OpenFileDialog _openDialog;
		private OleDbProviderComboBox _oleDbProviderComboBox;
		private LabelEx _labelInitialCatalog;
		private InitialCatalogComboBox _initialCatalogComboBox;
		private AssociatedControlGroup _initialCatalogControlGroup;
		/// <summary>
		/// The single builder that the controls read from and write to.
		/// </summary>
		private OleDbConnectionBuilder _oleDbConnectionBuilder;
		/// <summary>
		/// Its IntegratedSecurity flag is read by UpdateUI and cleared by
		/// DisableIntegratedSecurity.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.DataSource _dataSource;
		private String _passwordKey = "Password";
		/// <summary>
		/// True only once InitializeComponents has finished; DoLayout does nothing before then.
		/// </summary>
		private Boolean _isInitialized;
		/// <summary>
		/// Set by every handler that writes to the builder, in try/finally, and checked first by
		/// UpdateUI.
		/// </summary>
		private Boolean _suppressUIUpdate;
		private Panel _layout;

		#endregion
	}
}
