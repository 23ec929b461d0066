using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Xml;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{
  /// <summary>
  /// Defines a parameter that exists in a report with default and prompting characteristics.
  /// </summary>
  /// <remarks>This class can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix.</remarks>
  /// <example>
  /// The following code example adds a <b>Parameter</b> object to the <see cref="ParameterCollection">ParameterCollection</see> representing all of the parameters for the report.
  /// <code>
  /// #VB
  /// Private Sub SetParameters()
  ///     'Configer the new parameters
  ///     Dim params(0) As CalroRenamics.ActiveReports.Parameter
  ///     params(0) = New CalroRenamics.ActiveReports.Parameter
  ///     params(0).Key = "CountryName"
  ///     params(0).Prompt = "Select a Country"
  ///     params(0).Type =  CalroRenamics.ActiveReports.Parameter.DataType.String
  ///     params(0).PromptUser = False  
  ///     params(0).DefaultValue = "United States"  
  ///     Me.ParameterFields.AddRange(params)
  /// End Sub
  /// #C#
  ///  private void SetParameters()
  ///  {
  ///      //Configer the new parameters
  ///      CalroRenamics.ActiveReports.Parameter[] @params = new CalroRenamics.ActiveReports.Parameter[1];
  ///      @params[0] = new CalroRenamics.ActiveReports.Parameter();
  ///      @params[0].Key = "CountryName";
  ///      @params[0].Prompt = "Select a Country";
  ///      @params[0].Type = CalroRenamics.ActiveReports.Parameter.DataType.String;
  ///      @params[0].PromptUser = false;
  ///      @params[0].DefaultValue = "United States";
  ///      this.ParameterFields.AddRange(@params);
  ///  }
  /// </code>
  /// </example>
  /// <example>
  /// The following code example sets a <b>Parameter</b> object field in the <b>Fields</b> property of each <see cref="ActiveReports.TextBox.TextBox">TextBox</see> object.
  /// <code>
  /// #VB 
  /// Private Sub SetFields()
  ///     'Init text boxes
  ///     TextBox1.DataField = "Parameter|CountryName"
  ///     TextBox1.Text = "Under construction"
  ///     TextBox2.DataField = "Parameter|CountryName"
  ///     TextBox2.Text = "Under construction"
  /// End Sub
  /// #C#
  ///  private void SetFields()
  ///  {
  ///      //Init text boxes
  ///      TextBox1.DataField = "Parameter|CountryName";
  ///      TextBox1.Text = "Under construction";
  ///      TextBox2.DataField = "Parameter|CountryName";
  ///      TextBox2.Text = "Under construction";
  ///  }
  /// </code>
  /// </example>
  [TypeConverter(typeof(GrapeCity.ActiveReports.SectionReportModel.ParameterTypeConverter))]
  [DesignerAttribute("GrapeCity.ActiveReports.Design.ArDesigner.Designers.ParameterDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner)), Serializable, ToolboxItem(false), DefaultProperty("Value")]
  public class Parameter : IComponent, IDisposable, IPersistControl
  {
    /// <summary>
    /// Provides the definition of the data types.
    /// </summary>
    /// <remarks>This enum can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <example>
    /// The following code example checks for the presence of a <i>start date</i> and <i>end date</i> parameter as part of a start parameter check.
    /// <code>
    /// #VB
    /// Protected Overrides Sub Finalize()
    ///     Dim paramStartDate As CalroRenamics.ActiveReports.Parameter = Me.ParameterFields("startDate")
    ///     Dim paramEndDate As CalroRenamics.ActiveReports.Parameter = Me.ParameterFields("endDate")
    ///     If Not paramStartDate Is Nothing AndAlso Not paramStartDate Is Nothing Then
    ///         txtStart.Text = paramStartDate.Value.ToString
    ///         txtEnd.Text = paramStartDate.Value.ToString
    ///     Else
    ///         txtStart.Text = "Not Available"
    ///         txtEnd.Text = "Not Available"
    ///     End If
    /// End Sub
    /// #C#
    /// protected override void Finalize()
    ///  {
    ///     CalroRenamics.ActiveReports.Parameter paramStartDate =  (CalroRenamics.ActiveReports.Parameter)this.ParameterFields["startDate"];
    ///     CalroRenamics.ActiveReports.Parameter paramEndDate =  (CalroRenamics.ActiveReports.Parameter)this.ParameterFields["endDate"];
    ///     if( paramStartDate != null && paramStartDate !=null )
    ///     {
    ///         this.txtStart.Text = paramStartDate.Value.ToString();
    ///         this.txtEnd.Text = paramStartDate.Value.ToString();
    ///     }
    ///     else
    ///     {
    ///         this.txtStart.Text = "Not Available";
    ///         this.txtEnd.Text = "Not Available";
    ///     }
    ///  }
    /// </code>
    /// </example>
    [Serializable]
    public enum DataType
    {
      /// <summary>Indicates the parameter is a string value.</summary>
      String,
      /// <summary>Indicates the parameter is a date value.</summary>
      Date,
      /// <summary>Indicates the parameter is a boolean value.</summary>
      Boolean
    }

    /// <summary>
    /// Set by the first Dispose call. Later calls skip raising Disposed, so subscribers hear of
    /// disposal only once.
    /// </summary>
    bool _disposed = false;

    /// <summary>
    /// Not serialized, so a deserialized copy has no site. Its Key then falls back to the stored
    /// _key until a designer sites it again.
    /// </summary>
    [NonSerialized]
    private ISite _site = null;
    private DataType _dataType;
    private string _key;
    private string _prompt;

    /// <summary>
    /// Tag is not serialized either and comes back null after deserialization.
    /// </summary>
    [NonSerialized]
    private object _tag;

    /// <summary>
    /// Value and default start as empty strings, not null. ReadXml also leaves them non-null, while
    /// Parse can set both to null for a placeholder without a default.
    /// </summary>
    private string _value = string.Empty;
    private string _defValue = string.Empty;
    /// <summary>
    /// A new parameter prompts by default. The layout stores PromptUser only when true and ReadXml
    /// starts from false, so the flag round-trips either way.
    /// </summary>
    private bool _promptUser = true;
    /// <summary>
    /// Marks parameters built by ParameterCollection.Parse from query placeholders. Such entries
    /// are never registered with the designer, cannot be removed through Remove, and are not
    /// written to the layout.
    /// </summary>
    private bool _queryCreated;

    /// <summary>
    /// Provides a constructor for <b>Parameter</b>.
    /// </summary>
    /// <remarks>This constructor can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <example>
    /// The following code example demonstrates setting runtime parameter values in a <see cref="RuntimeCreationSectionReport">RuntimeCreationSectionReport</see> class.
    /// <code>
    /// #VB
    /// Public Declarations
    /// Public countryName As Parameter
    /// Public countryID As Parameter
    /// Private Sub ArrInit()
    ///      Me.lblCountry.Top = 37
    ///      Me.lblCountry.Height = 20
    ///      Me.lblCountry.Left = 100
    ///      Me.lblCountry.Width = 100
    ///      Me.lblCountry.Text = "Country:"
    ///      '
    ///      Me.txtCountry.Top = 37
    ///      Me.txtCountry.Height = 20
    ///      Me.txtCountry.Left = 218
    ///      Me.txtCountry.Width = 100
    ///      Me.txtCountry.DataField = "param:CountryName"
    ///      '
    ///      Me.lblCustID.Top = 37 + 20 + 20
    ///      Me.lblCustID.Height = 20
    ///      Me.lblCustID.Left = 100
    ///      Me.lblCustID.Width = 100
    ///      Me.lblCustID.Text = "Country ID:"
    ///      '
    ///      Me.txtCustID.Top = 37 + 20 + 20
    ///      Me.txtCustID.Height = 20
    ///      Me.txtCustID.Left = 218
    ///      Me.txtCustID.Width = 100
    ///      Me.txtCustID.DataField = "param:CountryID"
    ///      ' some general setup
    ///      Me.detail.Height = Me.lblCustID.Top + Me.lblCustID.Height + 20
    ///      Me.Sections.Add(Me.detail)
    /// End Sub
    /// #C#
    /// //Declarations
    /// public Parameter countryName;
    /// public Parameter countryID;
    /// private void ArrInit()
    ///  {
    ///      lblCountry.Top = 37;
    ///      lblCountry.Height = 20;
    ///      lblCountry.Left = 100;
    ///      lblCountry.Width = 100;
    ///      lblCountry.Text = "Country:";
    ///      //
    ///      txtCountry.Top = 37;
    ///      txtCountry.Height = 20;
    ///      txtCountry.Left = 218;
    ///      txtCountry.Width = 100;
    ///      txtCountry.DataField = "param:CountryName";
    ///      //
    ///      lblCustID.Top = 37 + 20 + 20;
    ///      lblCustID.Height = 20;
    ///      lblCustID.Left = 100;
    ///      lblCustID.Width = 100;
    ///      lblCustID.Text = "Country ID:";
    ///      //
    ///      txtCustID.Top = 37 + 20 + 20;
    ///      txtCustID.Height = 20;
    ///      txtCustID.Left = 218;
    ///      txtCustID.Width = 100;
    ///      txtCustID.DataField = "param:CountryID";
    ///      // some general setup
    ///      this.detail.Height = this.lblCustID.Top + this.lblCustID.Height + 20;
    ///      this.Sections.Add(this.detail);
    ///  }
    /// </code>
    /// </example>
    public Parameter()
    {
    }

    /// <summary>
    /// Event that is raised when the component is disposed by a call to its Dispose method.
    /// </summary>
    public event EventHandler Disposed;

    ISite IComponent.Site
    {
      // Assigned by the designer. Once it is set, Key reads its name from here.
      get { return _site; }
      set { _site = value; }
    }

    /// <summary>
    /// Releases all resources in an inheriting class.
    /// </summary>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.
    /// </summary>
    /// <param name="bdisposing"></param>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    protected virtual void Dispose(bool bdisposing)
    {
      // Disposed fires only on the first call. The flag is set afterwards whether or not anyone
      // subscribed.
      if (!_disposed)
      {
        if (Disposed != null)
          Disposed(this, EventArgs.Empty);
      }
      _disposed = true;
    }

    /// <summary>
    /// Gets/sets an object used to identify each parameter.
    /// </summary>
    /// <remarks>This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <value>A string that identifies each parameter.</value>
    /// <example>
    /// The following code example adds a custom parameter with a <i>key</i> assignment.
    /// <code>
    /// #VB
    /// Public Declarations
    /// Public customParameter As Parameter
    /// Private Sub SetParameters()
    ///     Me.customParameter = New Parameter
    ///     With Me.customParameter
    ///         'key identifier
    ///         .Key = "Custom"
    ///         .Type = Parameter.DataType.String
    ///         .Value = "Pattern X"
    ///     End With
    ///     'Add to current parameter collection
    ///     Me.ParameterFields.Add(customParameter)
    /// End Sub
    /// #C#
    /// //Declarations
    /// public Parameter customParameter;
    ///  private void SetParameters()
    ///  {
    ///      this.customParameter = new Parameter();
    ///      {
    ///          //key identifier
    ///          customParameter.Key = "Custom";
    ///          customParameter.Type = Parameter.DataType.String;
    ///          customParameter.Value = "Pattern X";
    ///      }
    ///      //Add to current parameter collection
    ///      this.ParameterFields.Add(customParameter);
    ///  }
    /// </code>
    /// </example>
    [GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_Parameter_Key"), Category("Data"), Browsable(false)]
    public string Key
    {
      get
      {
        // While sited, the site name wins and overwrites the cached _key, so a rename done in the
        // designer shows up on the next read.
        if (_site != null)
          _key = _site.Name;
        return _key;
      }
      set
      {
        //check if the report body already contains a component with the given name
        if (_site != null)
        {
          IComponent c;
          // Names must be unique across every sited component in the container, not just among
          // parameters. This component is skipped, so re-assigning its own name passes.
          foreach (IComponent comp in _site.Container.Components)
          {
            c = comp;
            if (c != this && c.Site != null && c.Site.Name == value)
            {
              // Thrown before anything changes, so the old key and site name stay in place.
              throw new ReportException("Invalid Parameter Name: " + value + ".  Report component already exists with that name.");
            }
          }
          // The site is renamed only when the name actually differs. Assigning the same name again
          // leaves the site untouched.
          if (_site.Name == null || _site.Name.CompareTo(value) != 0)
          {
            _site.Name = value;
          }
        }
        // Also cached for unsited use and for ToString, which reads _key directly.
        _key = value;
      }
    }

    /// <summary>
    /// Gets/sets the data type.
    /// </summary>
    /// <remarks>This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <value>One of the DataType enumeration values.</value>
    /// <example>
    /// The following code example shows how to set the start date parameter to a default date of 01/01/2001.
    /// <code>
    /// #VB
    /// Private Sub SetParameters()
    ///     Dim param As Parameter = Me.ParameterFields.Add("StartDate", Parameter.DataType.Date, _
    ///                                                     Parameter.DataType.Date.Parse("1/1/2001"))
    /// End Sub
    /// #C#
    ///  private void SetParameters()
    ///  {
    ///      Parameter param = this.ParameterFields.Add("StartDate", Parameter.DataType.Date, Parameter.DataType.Date.Parse("1/1/2001"));
    ///  }
    /// </code>
    /// </example>
    [GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_Parameter_Type"), Category("Data")]
    public DataType Type
    {
      get { return _dataType; }
      set
      {
        _dataType = value;
      }
    }

    /// <summary>
    /// Gets/sets the prompting text.
    /// </summary>
    /// <remarks>This property/method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <value>A string value.</value>
    /// <example>
    /// The following code example adds a Parameter object configured for a custom prompt as part of a parameter collection.
    /// <code>
    /// #VB 
    /// Private Sub SetParameters()
    ///     'Create combining paramter collections
    ///     Dim params As ParameterCollection = New ParameterCollection()
    ///     Dim param As ParameterCollection = Me.ParameterFields.Find("charges")
    ///     Dim param2 As ParameterCollection = Me.ParameterFields.Find("charges2")
    ///     If Not param Is Nothing Then
    ///         params.Add(param)
    ///     End If
    ///     If Not param2 Is Nothing Then
    ///         params.Add(param2)
    ///     End If
    ///     'Configer the new prompt
    ///     Dim colorPrompt As Parameter = New Parameter()
    ///     colorPrompt.Prompt = "Expense Color"
    ///     colorPrompt.PromptUser = False
    ///     colorPrompt.Key = "Color"
    ///     colorPrompt.DefaultValue = "Red"
    ///     Me.ParameterFields.Add(colorPrompt)
    /// End Sub
    /// #C#
    ///  private void SetParameters()
    ///  {
    ///      //Create combining paramter collections
    ///      ParameterCollection@params = new ParameterCollection();
    ///      ParameterCollection param = this.ParameterFields.Find("charges");
    ///      ParameterCollection param2 = this.ParameterFields.Find("charges2");
    ///      if (param != null)
    ///      {
    ///          @params.Add(param);
    ///      }
    ///      if (param2 != null)
    ///      {
    ///          @params.Add(param2);
    ///      }
    ///      //Configer the new prompt
    ///      Parameter colorPrompt = new Parameter();
    ///      colorPrompt.Prompt = "Expense Color";
    ///      colorPrompt.PromptUser = false;
    ///      colorPrompt.Key = "Color";
    ///      colorPrompt.DefaultValue = "Red";
    ///      this.ParameterFields.Add(colorPrompt);
    ///  }
    /// </code>
    /// </example>
    [GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_Parameter_Prompt"), Category("Behavior")]
    public string Prompt
    {
      get { return _prompt; }
      set { _prompt = value; }
    }

    /// <summary>
    /// Gets/sets the display format string used to display the parameter when not prompting.
    /// </summary>
    /// <remarks>This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <value>A formatting string value.</value>
    [GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_Parameter_DisplayFormat"), Category("Behavior"), Editor("GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DateFormatUITypeEditor, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(System.Drawing.Design.UITypeEditor))]
    public string DisplayFormat { get; set; }

    /// <summary>
    /// Gets/sets a value when its value is false for a system to not request end user input.
    /// </summary>
    /// <remarks>This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <value>True, if the user is prompted for input; False, if the system is allowed to resume processing without input. </value>
    [GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_Parameter_PromptUser"), Category("Behavior")]
    public bool PromptUser
    {
      get { return _promptUser; }
      set { _promptUser = value; }
    }

    /// <summary>
    /// Gets/sets the current parameter value used by the report.
    /// </summary>
    /// <remarks>If you set the value to a string, you can convert to the <b>Type</b> if set to Boolean, Date, or String by default. Use the <see langword="ToString"/> method to convert to a string type. This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <value>An object that represents the value of a parameter.</value>
    /// <example>
    /// The following code example checks the value of the start date and end date parameters compared to the text of a label.
    /// <code>
    /// #VB
    /// Protected Overrides Sub Finalize()
    ///     Dim paramStartDate As CalroRenamics.ActiveReports.Parameter = Me.ParameterFields("startDate")
    ///     Dim paramEndDate As CalroRenamics.ActiveReports.Parameter = Me.ParameterFields("endDate")
    ///     If Not paramStartDate Is Nothing AndAlso Not paramStartDate Is Nothing Then
    ///         txtStart.Text = paramStartDate.Value.ToString
    ///         txtEnd.Text = paramStartDate.Value.ToString
    ///     Else
    ///         txtStart.Text = "Not Available"
    ///         txtEnd.Text = "Not Available"
    ///     End If
    /// End Sub
    /// #C#
    ///  protected override void Finalize()
    ///  {
    ///      CalroRenamics.ActiveReports.Parameter paramStartDate = (CalroRenamics.ActiveReports.Parameter)this.ParameterFields["startDate"];
    ///      CalroRenamics.ActiveReports.Parameter paramEndDate = (CalroRenamics.ActiveReports.Parameter)this.ParameterFields["endDate"];
    ///      if (paramStartDate != null && paramStartDate != null)
    ///      {
    ///          this.txtStart.Text = paramStartDate.Value.ToString();
    ///          this.txtEnd.Text = paramStartDate.Value.ToString();
    ///      }
    ///      else
    ///      {
    ///          this.txtStart.Text = "Not Available";
    ///          this.txtEnd.Text = "Not Available";
    ///      }
    ///  }
    /// </code>
    /// </example>
    [GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_Parameter_Value"), Category("Data"), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Value
    {
      get { return _value; }
      set
      {
        // Stored as given; nothing checks it against Type here. UpdateBoundFields parses it as a
        // date when Type is Date.
        _value = value;
      }
    }

    /// <summary>
    /// Gets/sets the default value of the parameter.
    /// </summary>
    /// <remarks>This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <value>An object that contains the default parameter value.</value>
    /// <example>
    /// The following code example configures a parameter for a default value.
    /// <code>
    /// #VB
    /// Private Sub SetParameters()
    ///     Dim startDateParam As Parameter = New Parameter()
    ///     With startDateParam
    ///         'Set up a param that has both a default value and prompt.
    ///         .DefaultValue = Parameter.DataType.Date.Parse("8/1/2002")
    ///         .Key = "startDate"
    ///         .Prompt = "Start Date:"
    ///         .Type = Parameter.DataType.Date
    ///     End With
    ///     'Add to current parameter collection
    ///     Me.ParameterFields.Add(startDateParam)
    /// End Sub
    /// #C#
    ///  private void SetParameters()
    ///  {
    ///      Parameter startDateParam = new Parameter();
    ///      {
    ///          //Set up a param that has both a default value and prompt.
    ///          startDateParam.DefaultValue = Parameter.DataType.Date.Parse("8/1/2002");
    ///          startDateParam.Key = "startDate";
    ///          startDateParam.Prompt = "Start Date:";
    ///          startDateParam.Type = Parameter.DataType.Date;
    ///      }
    ///      //Add to current parameter collection
    ///      this.ParameterFields.Add(startDateParam);
    ///  }
    /// </code>
    /// </example>
    [GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_Parameter_DefaultValue"), Category("Data")]
    public string DefaultValue
    {
      get { return _defValue; }
      set
      {
        // Setting the default also resets the current value, so set DefaultValue first and Value
        // after it. Example: DefaultValue = "Red" then Value = "Blue" leaves Value "Blue"; the
        // reverse order leaves "Red".
        _defValue = value;
        _value = value;
      }
    }

    /// <summary>
    /// Gets/sets the user-defined data of a control.
    /// </summary>
    /// <remarks>This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <value>An object that contains user-defined data of a control.</value>
    [GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_Parameter_Tag"), Browsable(false)]
    public object Tag
    {
      get { return _tag; }
      set
      {
        _tag = value;
      }
    }

    /// <summary>
    /// Gets/sets a value that determines whether the value was generated by a query.
    /// </summary>
    /// <remarks>This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <value>Indicates whether the value was generated by a query.</value>
    [GrapeCity.ActiveReports.Internal.DescriptionKey("Desc_Parameter_QueryCreated"), Browsable(false)]
    public bool QueryCreated
    {
      get { return _queryCreated; }
      set
      {
        _queryCreated = value;
      }
    }

    /// <summary>
    /// Used to create a copy of this object.
    /// </summary>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <returns>A copy of this object.</returns>
    /// <example>
    /// The following code example determines if the component passed into the routine is a Parameter object and returns a Boolean indicator of true. It then assigns a key name to a Parameter object by cloning the key name of the original item detected.
    /// <code>
    /// #VB
    /// Private Function IsParameter(ByVal obj As Object) As Boolean
    ///     'Clone the parameter and add to parameter collection
    ///     If TypeOf obj Is Parameter Then
    ///         Dim param As Parameter = obj.Clone
    ///         param.Key = CStr(obj.Key)
    ///         Me.ParameterFields.Add(param)
    ///         Return True
    ///     Else
    ///         Return False
    ///     End If
    /// End Function
    /// #C#
    ///  private bool IsParameter(object obj)
    ///  {
    ///      //Clone the parameter and add to parameter collection
    ///      if (obj is Parameter)
    ///      {
    ///          Parameter param = (Parameter)obj.Clone();
    ///          param.Key = (string)obj.Key;
    ///          this.ParameterFields.Add(param);
    ///          return true;
    ///      }
    ///      else
    ///      {
    ///          return false;
    ///      }
    ///  }
    /// </code>
    /// </example>
    public Parameter Clone()
    {
      // Shallow copy: Tag is shared with the original. The clone starts unsited and takes the
      // original's current key. Disposed subscribers and the disposed flag are not
      // copied.
      return new Parameter
      {
        _dataType = this._dataType,
        _defValue = this._defValue,
        _key = this.Key,
        _prompt = this._prompt,
        _tag = this._tag,
        _value = this._value,
        _queryCreated = this._queryCreated,
        _promptUser = this._promptUser,
        _site = null,
        DisplayFormat = this.DisplayFormat
      };
    }

    /// <summary>
    /// Writes the parameter settings as attributes of the given element.
    /// </summary>
    public bool WriteXml(XmlElement baseNode)
    {
      // Key is always written. The other attributes are written only when they differ from what
      // ReadXml assumes for an absent attribute.
      PlatformInfo.WriteStringAttr(baseNode, "Key", Key);
      // A whitespace-only format is not written and reads back as an empty string.
      if (!string.IsNullOrWhiteSpace(DisplayFormat))
        PlatformInfo.WriteStringAttr(baseNode, "DisplayFormat", DisplayFormat);
      // A null or empty prompt is omitted and reads back as an empty string, not null.
      if (!string.IsNullOrEmpty(_prompt))
        PlatformInfo.WriteStringAttr(baseNode, "Prompt", _prompt);
      // An empty default is still written. Only null is skipped, and it reads back as an empty
      // string.
      if (_defValue != null)
        PlatformInfo.WriteStringAttr(baseNode, "DefaultValue", _defValue);
      // String is the first enum member, value 0, which is also what ReadXml uses when the
      // attribute is absent.
      if (_dataType != DataType.String)
        PlatformInfo.WriteI4Attr(baseNode, "DataType", (int)_dataType);
      // Only true is written; an absent attribute reads as false.
      if (_queryCreated)
        PlatformInfo.WriteBoolAttr(baseNode, "QueryCreated", _queryCreated);
      // Only true is written. ReadXml starts this flag at false, so an absent attribute means no
      // prompting.
      if (_promptUser)
        PlatformInfo.WriteBoolAttr(baseNode, "PromptUser", _promptUser);

      return true;
    }

    /// <summary>
    /// Reads the parameter settings from the attributes of the given node.
    /// </summary>
    public bool ReadXml(XmlNode baseNode)
    {
      // Each field is reset before its read, so the reset value is what remains if the reader
      // leaves the ref argument untouched for a missing attribute.
      _key = string.Empty;
      XmlAttributeReader.ReadString(baseNode, "Key", ref _key);
      // A node without a key is rejected, and every later field keeps its previous value.
      if (_key.Length == 0)
        return false;

      string temp = string.Empty;
      XmlAttributeReader.ReadString(baseNode, "DisplayFormat", ref temp);
      DisplayFormat = temp;

      _prompt = string.Empty;
      XmlAttributeReader.ReadString(baseNode, "Prompt", ref _prompt);

      _defValue = null;
      string defaultValue = string.Empty;
      XmlAttributeReader.ReadString(baseNode, "DefaultValue", ref defaultValue);
      _defValue = defaultValue;
      // The current value is reset to the stored default, so a Value set before loading is not
      // kept.
      _value = defaultValue;

      _dataType = DataType.String;
      int dataType = 0;
      XmlAttributeReader.ReadInt32(baseNode, "DataType", ref dataType);
      // The enum's numeric value is what gets persisted (String 0, Date 1, Boolean 2 in
      // declaration order), so its members must keep their order.
      _dataType = (DataType)dataType;

      _queryCreated = false;
      XmlAttributeReader.ReadBool(baseNode, "QueryCreated", ref _queryCreated);

      _promptUser = false;
      // Starts from false, unlike the field default of true, to match WriteXml omitting the
      // attribute when false.
      XmlAttributeReader.ReadBool(baseNode, "PromptUser", ref _promptUser);

      return true;
    }

    /// <summary>
    /// Returns the key as the name.
    /// </summary>
    /// <returns>The name of the parameter.</returns>
    public override string ToString()
    {
      // Returns the stored _key rather than the site name Key reports, so after a designer rename
      // the two can differ until Key is read once.
      return _key;
    }

  }
}
