/*
 * Base user control for one report parameter, with a prompt label, an optional null check box, and
 * a content panel inside an outer panel, all laid out from resources. The constructor builds these
 * controls and sizes itself to the label. It then binds Prompt, Nullable, Enabled, ValueEnabled
 * and ErrorType from the view model and has the derived class add its editor through
 * BindContentControls. All bindings and event subscriptions are collected in one
 * DisposablesCollection that is disposed when the control raises Disposed.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Properties;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;


namespace GrapeCity.ActiveReports.Viewer.Win.Views.ParameterViews
{
  internal class ParameterControlBase : UserControl
  {
    /// <summary>
    /// Const value for multiline parameter editor control height
    /// </summary>
    public const int MULTILINE_HEIGHT = 100;

    private IContainer components;
    private Label lblPrompt;
    private CheckBox cbNull;
    private Panel contentPanel;
    private ErrorProvider errorProvider;
    private Panel outerPanel;

    public ParameterControlBase( ParameterViewModel model )
    {
      InitializeComponent();
      lblPrompt.SizeChanged += LblPromptOnSizeChanged;
      Disposed += OnDisposed;
      _disposables.Add( () => this.Disposed -= OnDisposed );
      _disposables.Add( () => lblPrompt.SizeChanged -= LblPromptOnSizeChanged );

      // Called once directly so Height fits the label before any size change has fired.
      LblPromptOnSizeChanged( null, EventArgs.Empty );

      BindToModel( model );
    }

    private void OnDisposed(object sender, EventArgs e)
    {
       _disposables.Dispose();
    }

    private void LblPromptOnSizeChanged( object sender, EventArgs e )
    {
      SuspendLayout();
      // For example, a 20-pixel content panel and a 13-pixel label give a height of 33.
      Height = contentPanel.Height + lblPrompt.Height;
      ResumeLayout( false );
    }

    protected override void OnSizeChanged( EventArgs e )
    {
      base.OnSizeChanged( e );
      // Keeps the prompt label from growing past the control's own size.
      lblPrompt.MaximumSize = Size;
    }

    private void BindToModel( ParameterViewModel model )
    {
      var height = contentPanel.Height;
      lblPrompt.Text = model.Prompt;
      cbNull.Visible = model.Nullable;

      SuspendLayout();

      _disposables.Add( model.Bind( m => m.Enabled, this, ( by, b ) => by.Enabled = b ) );
      _disposables.Add( model.Bind( m => m.ValueEnabled, contentPanel, ( cd, b ) => cd.Enabled = b ) );

      _disposables.Add( model.Bind( m => m.ErrorType, errorProvider, ( ch, b ) =>
      {
        var errorText = string.Empty;
        // A null or unlisted error type leaves the text empty, which clears the error shown on the
        // content panel.
        if(b != null)
        {
          switch(b)
          {
            case ParameterViewModelErrorType.ValidationErrorValueRequired:
              errorText = CommonViewerResource.ValidationError_ValueRequired;
              break;
            case ParameterViewModelErrorType.ValidationErrorInvalidParameterValue:
              errorText = CommonViewerResource.ValidationError_InvalidParameterValue;
              break;
            case ParameterViewModelErrorType.Extended:
              errorText = model.ExtendedInfo;
              break;
          }
        }        
        ch.SetError( contentPanel, errorText );
      } ) );

      // This runs during the base constructor, before the derived constructor body, so overrides
      // may rely only on field initializers.
      _disposables.Add( BindContentControls( model, contentPanel ) );

      if ( model.Nullable )
      {
        // For a DateTime parameter, Value is set to the current time before IsValueNull is
        // assigned from the check box.
        _disposables.Add( model.TwoWayBind( cbNull, m => m.IsValueNull,
          ( ci, b ) => { if ( ci.ParameterType == ReportParameterType.DateTime ) ci.Value = DateTime.Now; ci.IsValueNull = b; }, new CheckBoxAdapter( cbNull ) ) );
      }

      
      // The outer panel takes the height of the lowest child of the content panel, or 0 if it has
      // none.
      int maxbottom = 0;
      foreach ( Control control in contentPanel.Controls )
      {
        maxbottom = Math.Max( maxbottom, control.Bottom );
      }
      outerPanel.Height = maxbottom;
      // For example, if the content panel grew from 20 to 118 pixels, the control grows by 98.
      Height += contentPanel.Height - height;

      ResumeLayout(false);
    }

    /// <summary>
    /// The base version throws, so every concrete parameter control must override this method.
    /// </summary>
    protected virtual IDisposable BindContentControls(ParameterViewModel model, Panel contentPanel)
    {
      throw new NotImplementedException("You must implement this method.");
    }

    /// <summary>
    /// newheight is a delta added to both the control and the outer panel, not an absolute height.
    /// A negative value shrinks them.
    /// </summary>
    protected void ChangeContentPanelHeight(int newheight)
    {
      SuspendLayout();
      Height += newheight;
      outerPanel.Height += newheight;
      ResumeLayout(false);
    }

    internal Panel ContentPanel => contentPanel;

    private readonly DisposablesCollection _disposables = new DisposablesCollection();

    /// <summary>
    /// components holds the ErrorProvider. The bindings are released by the Disposed handler
    /// instead.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }

      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(ParameterControlBase));
      lblPrompt = new Label();
      cbNull = new CheckBox();
      contentPanel = new Panel();
      errorProvider = new ErrorProvider(components);
      outerPanel = new Panel();
      ((ISupportInitialize)(errorProvider)).BeginInit();
      outerPanel.SuspendLayout();
      SuspendLayout();
      // 
      // lblPrompt
      // 
      resources.ApplyResources(lblPrompt, "lblPrompt");
      lblPrompt.Name = "lblPrompt";
      // 
      // cbNull
      // 
      resources.ApplyResources(cbNull, "cbNull");
      cbNull.Name = "cbNull";
      cbNull.UseVisualStyleBackColor = true;
      // 
      // contentPanel
      // 
      resources.ApplyResources(contentPanel, "contentPanel");
      contentPanel.Name = "contentPanel";
      // 
      // errorProvider
      // 
      errorProvider.ContainerControl = this;
      // 
      // outerPanel
      // 
      outerPanel.Controls.Add(contentPanel);
      resources.ApplyResources(outerPanel, "outerPanel");
      outerPanel.Name = "outerPanel";
      // 
      // ParameterControlBase
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(outerPanel);
      Controls.Add(cbNull);
      Controls.Add(lblPrompt);
      Name = "ParameterControlBase";
      ((ISupportInitialize)(errorProvider)).EndInit();
      outerPanel.ResumeLayout(false);
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
