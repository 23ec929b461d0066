using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Xml;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.SectionReportModel
{
  /// <summary>
  /// Provides additional event data for the modified event.
  /// </summary>
  /// <remarks>This class can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
  /// <example>
  /// This example shows how to create an event handler to prevent changing the location of a textbox on a pre-existing section report. This technique illustrates the use of the ParameterCollectionModifiedEventArgs class as a parameter of the FieldsCollection_Modified event to stop changes until the sender is identified, and the change is allowed.
  /// <code>
  /// #VB
  /// WithEvents mobjFieldsCollection As New DataCollectionModifiedHandler
  /// 
  /// Private Sub FieldsCollection_Modified(ByVal sender As Object, _
  /// ByVal e As DataCollectionModifiedEventArgs) Handles mobjFieldsCollection.Modified
  ///    For Each ctrl As ARControl In Me.Section1.Controls
  ///        If TypeOf ctrl Is TextBox AndAlso CObj(ctrl) Is sender Then
  ///            If e.Type = DataCollectionModifiedEventArgs.DataCollectionModificationType.PropertyChanged Then
  ///                If e.Property = "Location" Then
  ///                    Throw New Exception("Cannot set location - " & e.Value.ToString())
  ///                End If
  ///            End If
  ///        End If
  ///    Next
  /// End Sub
  /// #C#
  ///DataCollectionModifiedHandler mobjFieldsCollection = new DataCollectionModifiedHandler();
  /// 
  ///private void FieldsCollection_Modified(object sender, DataCollectionModifiedEventArgs e)
  /// {
  ///     foreach(ARControl ctrl in this.Section1.Controls)
  ///     {
  ///         if(ctrl is TextBox && (object)ctrl == sender)
  ///         {
  ///             if(e.Type == DataCollectionModifiedEventArgs.DataCollectionModificationType.PropertyChanged)
  ///             {
  ///                 if(e.Property == "Location")
  ///                 {
  ///                     throw new Exception("Cannot set location - " + e.Value.ToString());
  ///                 }
  ///             }
  ///         }
  ///     }
  /// }
  /// </code>
  /// </example>
  public class ParameterCollectionModifiedEventArgs : EventArgs
  {
    /// <summary>
    /// True when the change concerns a query-created parameter. ClearQueryCreated and the removal
    /// step in Parse always pass true.
    /// </summary>
    private readonly bool _queryCreatedModified;

    /// <summary>
    /// Provides a constructor for ParameterCollectionModifiedEventArgs.
    /// </summary>
    /// <remarks>This constructor can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <param name="queryCreatedModified">Sets the query created Boolean for this object.</param>
    public ParameterCollectionModifiedEventArgs(bool queryCreatedModified)
    {
      _queryCreatedModified = queryCreatedModified;
    }

    /// <summary>
    /// Gets a value that describes a modified attribute of the parameter as being generated from a query.
    /// </summary>
    /// <remarks>
    /// If this value is verified to be true, then the parameter was modified and was defined only through the query for the report.
    /// This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.
    /// </remarks>
    /// <value>Indicates whether the change was initiated by the query.</value>
    public bool QueryCreatedModified
    {
      get
      {
        return _queryCreatedModified;
      }
    }
  }

  /// <summary>
  /// Defines a collection of parameters that are used by a report.
  /// </summary>
  /// <remarks>This class can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix.</remarks>
  /// <example>
  /// The following code example adds a parameter with a prompt and key assignment. It then outputs it to an existing text box control for no user prompting.
  /// <code>
  /// #VB
  /// Public Declarations
  /// Public startDateParam As Parameter
  /// Private Sub SetParameters()
  ///     Dim paramStartDate As Parameter = Me.ParameterFields.Find("startDate")
  ///     If Not paramStartDate Is Nothing Then
  ///         Me.ParameterFields.Remove(paramStartDate)
  ///     End If
  ///     Me.startDateParam = New Parameter()
  ///     With (Me.startDateParam)
  ///         .PromptUser = False
  ///         .Prompt = "Enter a start date for your report input."
  ///         .Key = "startDate"
  ///         .Type = Parameter.DataType.Date
  ///         .DefaultValue = DateTimePicker1.Value
  ///     End With
  ///     Me.ParameterFields.Add(startDateParam)
  ///     Me.TextBoxParams.DataField = "startDate"
  ///     Me.TextBoxParams.DataField = "StartDateParam"
  /// End SubParameter
  /// #C#
  /// //Declarations
  ///Parameter startDateParam =  (Parameter)this.ParameterFields["startDate"];
  ///  private void SetParameters()
  ///  {
  ///      Parameter paramStartDate = (Parameter)this.ParameterFields["startDate"];
  ///      if (paramStartDate !=  (Parameter)this.ParameterFields["startDate"])
  ///      {
  ///          this.ParameterFields.Remove(paramStartDate);
  ///      }
  ///      this.startDateParam =  (Parameter)this.ParameterFields["startDate"];
  ///      {
  ///          this.startDateParam.PromptUser = false;
  ///          this.startDateParam.Prompt = "Enter a start date for your report input.";
  ///          this.startDateParam.Key = "startDate";
  ///          this.startDateParam.Type = Parameter.DataType.Date;
  ///          this.startDateParam.DefaultValue = this.DateTimePicker1.Value;
  ///      }
  ///      this.ParameterFields.Add(this.startDateParam);
  ///      this.TextBoxParams.DataField = "startDate";
  ///      this.TextBoxParams.DataField = "StartDateParam";
  ///  }  
  /// </code>
  /// </example>
  [Serializable]
  public class ParameterCollection : CollectionBase, IDisposable
  {
    /// <summary>
    /// Provides definitions for parsing results.
    /// </summary>
    /// <remarks>This enumeration can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    public enum ParseResultCode
    {
      /// <summary>
      /// Indicates that the parsing was completed without any issues.
      /// </summary>
      Success,
      /// <summary>
      /// Indicates that the parsing was aborted due to an issue with the query.
      /// </summary>
      MissingCloseParam,
      /// <summary>
      /// Indicates that the parsing was aborted due to a missing parameter name.
      /// </summary>
      MissingParamName,
    }

    /// <summary>
    /// The owning component. Its site gives access to the designer host, and WriteXml casts it to
    /// SectionReport.
    /// </summary>
    private readonly IComponent _parent = null;
    private ParseResultCode _parseResult;
    /// <summary>
    /// Starts true and is accessed through NeedsPrompt.
    /// </summary>
    internal bool _needsPrompt = true;

    internal bool _userPromptingComplete = false;

    /// <summary>
    /// Event that is raised when this object is modified.
    /// </summary>
    public event EventHandler Modified;
    /// <summary>
    /// Event that is raised when this object is loaded.
    /// </summary>
    public event EventHandler Loaded;
    /// <summary>
    /// Event that is raised when this object is cleared.
    /// </summary>
    public event EventHandler Cleared;

    /// <summary>
    /// Provides a constructor for the ParameterCollection.
    /// </summary>
    /// <remarks>This constructor can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <param name="parent">The component which is the parent of this object.</param>
    public ParameterCollection(IComponent parent)
    {
      _parent = parent;
      _parseResult = ParseResultCode.Success;
      _userPromptingComplete = false;
    }

    /// <summary>
    /// Gets the result of the last parsing of a query for parameters.
    /// </summary>
    /// <value>One of the ParseResultCode values.</value>
    public ParseResultCode ParseResult
    {
      get { return _parseResult; }
    }

    /// <summary>
    /// This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.
    /// </summary>
    /// <value>A <see cref="Item.Parameter">Parameter</see> value.</value>
    /// <example>
    /// The following code example shows how to set the start date parameter to a default date of 01/01/2001.
    /// <code>
    /// #VB
    /// Private Sub SetParameters()
    ///     Dim param As Parameter = Me.ParameterFields.Add("StartDate", Parameter.DataType.Date, _
    ///     Parameter.DataType.Date.Parse("1/1/2001"))
    /// End Sub
    /// #C#
    /// private void SetParameters()
    ///  {
    ///      Parameter param =  Me.ParameterFields.Add("StartDate", Parameter.DataType.Date, Parameter.DataType.Date.Parse("1/1/2001"));
    ///  }
    /// </code>
    /// </example>
    /// <remarks>This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    public Parameter this[int index]
    {
      get
      {
        // An index out of range throws from the underlying list. An entry that is not a Parameter
        // reads as null.
        return List[index] as Parameter;
      }
    }

    /// <summary>
    /// This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.
    /// </summary>
    /// <value>A <see cref="Item.Parameter">Parameter</see> object.</value>
    /// <example>
    /// The following code example shows how to output a parameter value to a label.
    /// <code>
    /// #VB
    /// Public Declarations
    /// Public paramCharges2 As Parameter
    /// Private Sub Report1_FetchData(ByVal sender As System.Object, ByVal eArgs As System.EventArgs)
    ///     Dim charges2 As Parameter = CType(Me.ParameterFields("charges2"), Parameter)
    ///     If Not charges2 Is Nothing Then
    ///         Me.paramCharges2 = charges2
    ///     Else
    ///         Me.paramCharges2 = Nothing
    ///     End If
    /// End Sub
    /// 
    /// Protected Overrides Sub Finalize()
    ///     If Not Me.paramCharges2 Is Nothing Then
    ///         Dim caption As String = String.Concat("Charges 2", Microsoft.VisualBasic.ControlChars.Lf, Me.FormatValue(Me.paramCharges2))
    ///         Me.txtGroupCharges2.Text = caption
    ///     End If
    /// End Sub
    /// #C#
    /// //Declarations
    /// public Parameter paramCharges2;
    ///  private void Report1_FetchData(object sender, System.EventArgs eArgs)
    ///  {
    ///      Parameter charges2 = (Parameter)this.ParameterFields["charges2"];
    ///      if (charges2 !=  (Parameter)this.ParameterFields["charges2"])
    ///      {
    ///          this.paramCharges2 = charges2;
    ///      }
    ///      else
    ///      {
    ///          this.paramCharges2 = null;
    ///      }
    ///  }
    ///  protected override void Finalize()
    ///  {
    ///      if (this.paramCharges2 != null)
    ///      {
    ///          string caption = "Charges 2" + "\n" + this.FormatValue(this.paramCharges2);
    ///          this.txtGroupCharges2.Text = caption;
    ///      }
    ///  }
    /// </code>
    /// </example>
    /// <remarks>This property can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    /// <param name="key">The key of the parameter to find.</param>
    public Parameter this[string key]
    {
      get
      {
        // Linear search where the first match wins, compared with string.CompareTo, which is
        // culture-sensitive. Entries with a null key are skipped. Returns null when nothing
        // matches, including for a null key.
        Parameter parameter;
        int totalCount = Count;
        for (int i = 0; i < totalCount; i++)
        {
          parameter = List[i] as Parameter;
          if (parameter.Key != null)
          {
            if (parameter.Key.CompareTo(key) == 0)
            {
              return parameter;
            }
          }
        }
        return null;
      }
    }

    private void RegisterParameterAsComponent(Parameter parameter)
    {
      // Only unsited parameters are added. One already sited, such as one created by the host in
      // ReadXml, stays as it is.
      if (((IComponent)parameter).Site == null)
      {
        if (_parent != null)
        {
          if (_parent.Site != null)
          {
            // The host container names the new component after Key, which ties the site name to
            // the key from here on.
            IDesignerHost host = _parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            host.Container.Add(parameter, parameter.Key);
          }
        }
      }
    }

    /// <summary>
    /// This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine.
    /// </summary>
    /// <param name="parameter">An object this collection.</param>
    /// <returns>The 0-based index of the added item on success, otherwise -1.</returns>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    public int Add(Parameter parameter)
    {
      // Query-created parameters are not registered with the designer, so they have no site and no
      // designer name.
      if (!parameter.QueryCreated)
      {
        RegisterParameterAsComponent(parameter);
      }
      // Goes through CollectionBase, so OnInsertComplete raises Modified. Duplicate keys are not
      // checked; the string indexer then returns the first one.
      return List.Add(parameter);
    }

    private void AddRangeInternal(IEnumerable parameters)
    {
      // Elements are added one by one in order, each raising Modified. An element that is not a
      // Parameter fails the cast.
      foreach (Parameter p in parameters)
      {
        Add(p);
      }
    }

    /// <summary>
    /// This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine.
    /// </summary>
    /// <param name="parameters">An array object.</param>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    public void AddRange(Parameter[] parameters)
    {
      AddRangeInternal(parameters);
    }

    /// <summary>
    /// This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine.
    /// </summary>
    /// <param name="parameters">A parameter collection object.</param>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    public void AddRange(ParameterCollection parameters)
    {
      AddRangeInternal(parameters);
    }

    /// <summary>
    /// Removes the parameter object supplied from a collection.
    /// </summary>
    /// <param name="parameter">An object associated with this control.</param>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    public void Remove(Parameter parameter)
    {
      // Query-created entries follow the query text. Parse and ClearQueryCreated remove them
      // through List, which bypasses this check.
      if (parameter.QueryCreated)
      {
        throw new ApplicationException(Resources.QueryCreateParameterCannotRemove);
      }
      // Removing an absent parameter does nothing. For a present one, OnRemoveComplete raises
      // Modified and destroys its designer component.
      List.Remove(parameter);
    }

    /// <summary>
    /// Inserts a parameter object into a collection at the specified index.
    /// </summary>
    /// <param name="index">The location into which you are inserting the parameter object. This is used to select the object within the collection.</param>
    /// <param name="parameter">The object you are inserting.</param>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    public void Insert(int index, Parameter parameter)
    {
      // Unlike Add, this does not register the parameter with the designer host. OnInsertComplete
      // still raises Modified.
      List.Insert(index, parameter);
    }

    /// <summary>
    /// Indicates whether the collection contains a specified parameter.
    /// </summary>
    /// <param name="parameter">The parameter object to search for.</param>
    /// <returns>True, if collection contains the specified <b>Parameter</b> object, otherwise false.</returns>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    public bool Contains(Parameter parameter)
    {
      return List.Contains(parameter);
    }

    /// <summary>
    /// Returns the index of a specified parameter object in a collection.
    /// </summary>
    /// <param name="parameter">The parameter object to search for.</param>
    /// <returns>The index of the specified object or -1 if the parameter is not in the collection.</returns>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    public int IndexOf(Parameter parameter)
    {
      return List.IndexOf(parameter);
    }

    /// <summary>
    /// This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. 
    /// Releases all unmanaged and managed resources.
    /// </summary>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. 
    /// Releases all managed resources.
    /// </summary>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.</remarks>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Clears only once, and List.Clear raises Cleared through OnClearComplete. The parameters
        // themselves are not disposed here.
        if (!disposed)
        {
          List.Clear();
          disposed = true;
        }
      }
    }

    private bool disposed = false;

    /// <summary>
    /// Removes the parameters created by a query from the collection.
    /// </summary>
    /// <remarks>This method can be nested within the <see cref="ReportNameEngine.Report">ReportNameEngine.Report</see> type where ReportNameEngine is the providing reporting engine. You can reference this type without the ReportNameEngine.Report prefix in your code.
    /// </remarks>
    public void ClearQueryCreated()
    {
      // Walks backwards so RemoveAt does not shift entries still to be visited.
      for (int i = List.Count - 1; i > -1; i--)
      {
        if (((Parameter)List[i]).QueryCreated)
        {
          // Each removal raises Modified with true via OnRemoveComplete and skips
          // DestroyComponent.
          List.RemoveAt(i);
        }
      }
      // Raised even when nothing was removed.
      if (Modified != null)
        Modified(this, new ParameterCollectionModifiedEventArgs(true));
    }

    internal void UpdateBoundFields(Section section, CultureInfo culture)
    {
      // Only TextBox and Barcode controls whose DataField reads "param:Name" are filled. Every
      // other control is left as it is.
      foreach (ARControl ctl in section.Controls)
      {
        TextBox tb = ctl as TextBox;
        Barcode bc = ctl as Barcode;
        if (tb == null && bc == null)
          continue;
        if (ctl.DataField == null)
          continue;
        if (!ctl.DataField.StartsWith("param:"))
          continue;
        // The split must give exactly two parts: "param:CountryName" gives "param" and
        // "CountryName". A name containing ':' splits into more parts and is skipped.
        string[] fields = ctl.DataField.Split(':');
        if (fields.Length != 2)
          continue;
        Parameter param = this[fields[1]];
        // A name that matches no parameter leaves the control unchanged.
        if (param == null)
          continue;

        if (bc != null)
        {
          // Barcodes always receive the raw string, whatever the parameter type.
          bc.Text = param.Value;
          continue;
        }

        switch (param.Type)
        {
          case Parameter.DataType.Date:
            // Parsed with the given culture, or the current one when null. DateTime.Parse throws
            // on a null or unparsable value.
            tb.Value = DateTime.Parse(param.Value, culture ?? CultureInfo.CurrentCulture);
            break;
          case Parameter.DataType.Boolean:
          // Boolean values are assigned as their string, not converted to bool.
          case Parameter.DataType.String:
            tb.Value = param.Value;
            break;
        }
      }
    }

    internal void Parse(String query)
    {
      // Reset first so that an empty query reports Success.
      _parseResult = ParseResultCode.Success;
      // A null or empty query leaves the collection untouched.
      if (String.IsNullOrEmpty(query))
      {
        return;
      }

      // First we need to run through all our parameters looking for query created parameters
      // that we need to remove.  So create a list of query created parameters.
      Hashtable queryCreated = new Hashtable();
      // Snapshot of the query-created entries present before parsing, keyed by Key.
      foreach (Parameter param in List)
      {
        if (param.QueryCreated)
          queryCreated.Add(param.Key, param);
      }

      // Okay, loop on the query string.
      int pos = 0;
      while (pos != -1)
      {
        // Placeholder grammar is <%name|prompt|default|type|promptUser|displayFormat%>, where
        // every part after the name is optional. Each search runs on the text left after the
        // previous placeholder.
        pos = query.IndexOf("<%");
        if (pos == -1)
          break;
        query = query.Substring(pos + 2);
        int closePos = query.IndexOf("%>");
        if (closePos == -1)
        {
          // Parsing stops here. Entries already added or updated earlier in this call stay.
          _parseResult = ParseResultCode.MissingCloseParam;
          return;
        }
        string param = query.Substring(0, closePos);
        query = query.Substring(closePos + 2);

        // We found a parameter, now split it.
        string name;
        string prompt = null;
        string dflt = null;
        int sepPos = param.IndexOf('|');
        if (sepPos == 0)
        {
          // A placeholder that begins with '|' has no name, as in "<%|Prompt%>".
          _parseResult = ParseResultCode.MissingParamName;
          return;
        }
        Parameter parameter = new Parameter();
        if (sepPos == -1)
        {
          name = param;
        }
        else
        {
          name = param.Substring(0, sepPos);
          param = param.Substring(sepPos + 1);
          sepPos = param.IndexOf('|');
          if (sepPos == -1)
          {
            prompt = param;
          }
          else
          {
            prompt = param.Substring(0, sepPos);
            param = param.Substring(sepPos + 1);
            sepPos = param.IndexOf('|');
            if (sepPos == -1)
            {
              // Without a type part the parameter keeps the String type, and the default is not
              // trimmed.
              dflt = param;
            }
            else
            {
              dflt = param.Substring(0, sepPos);
              param = param.Substring(sepPos + 1);
              parameter.Type = Parameter.DataType.String;
              string type = param.Trim();
              if (type.Length > 0)
              {
                // Only the first character of the trimmed type counts. "Date" or "d" give Date,
                // "Bool" or "b" give Boolean, and anything else gives String.
                char c = type[0];
                if (c == 'd' || c == 'D')
                {
                  parameter.Type = Parameter.DataType.Date;
                }
                else if (c == 'b' || c == 'B')
                {
                  parameter.Type = Parameter.DataType.Boolean;
                }
                // Date and Boolean defaults are trimmed; String defaults keep their spaces.
                if (parameter.Type != Parameter.DataType.String)
                  dflt = dflt.Trim();
              }
              sepPos = param.IndexOf('|');
              if (sepPos != -1)
              {
                param = param.Substring(sepPos + 1);
                param = param.Trim();
                sepPos = param.IndexOf('|');
                // The promptUser part may be empty when a display format follows. After "|D||d"
                // PromptUser stays true and DisplayFormat is "d".
                if (param.Length > 0 || sepPos >= 0)
                {
                  string prompting = param;
                  if (sepPos >= 0)
                  {
                    prompting = param.Substring(0, sepPos);
                    // The format is everything after the next '|', so it may itself contain '|'.
                    parameter.DisplayFormat = param.Substring(sepPos + 1);
                  }
                  if (!String.IsNullOrEmpty(prompting))
                  {
                    try
                    {
                      // Boolean.Parse accepts "true" or "false" in any case. Any other text leaves
                      // PromptUser at its default of true.
                      parameter.PromptUser = Boolean.Parse(prompting);
                    }
                    catch (Exception)
                    {
                      // this is a default constructed boolean, ignore the invalid prompt flag
                    }
                  }
                }
              }
            }
          }
        }
        // Worked example: "<%Start|Start date:|1/1/2001 |D|False|d%>" gives Key "Start", Prompt
        // "Start date:", DefaultValue "1/1/2001", Type Date, PromptUser false and DisplayFormat
        // "d". For "<%Country%>", prompt and default are null.
        parameter.Key = name;
        parameter.Prompt = prompt;
        parameter.DefaultValue = dflt;
        parameter.Value = dflt;
        // A name already in the collection is not added again. The existing entry, query-created
        // or not, takes the new prompt and default but keeps its type, format, prompting flag and
        // QueryCreated state.
        if (this[name] == null)
        {
          // The flag is set before Add, so Add skips designer registration and the insert event
          // reports a query-created change.
          parameter.QueryCreated = true;
          Add(parameter);
        }
        else
        {
          Parameter existing = this[name];
          existing.Prompt = prompt;
          existing.DefaultValue = dflt;
          existing.Value = dflt;
          // Matched entries leave the snapshot; whatever remains there is treated as no longer in
          // the query.
          if (queryCreated.ContainsKey(name))
            queryCreated.Remove(name);
        }
      }
      if (queryCreated.Count > 0)
      {
        IDictionaryEnumerator ie = queryCreated.GetEnumerator();
        while (ie.MoveNext())
        {
          if (List.Contains(ie.Value))
            List.Remove(ie.Value);
        }
        if (Modified != null)
          Modified(this, new ParameterCollectionModifiedEventArgs(true));
      }
      _parseResult = ParseResultCode.Success;
    }

    /// <summary>
    /// Fired when a parameter is being disposed as part of a removal from the collection.
    /// </summary>
    protected override void OnRemoveComplete(int index, object value)
    {
      base.OnRemoveComplete(index, value);
      Parameter parameter = value as Parameter;

      // Raised before the designer component is destroyed.
      if (Modified != null)
        Modified(this, new ParameterCollectionModifiedEventArgs((parameter != null) && parameter.QueryCreated));
      // Query-created parameters were never put in the designer container, so there is nothing to
      // destroy.
      if (parameter != null && parameter.QueryCreated)
      {
        // don't actually remove the component if it is a query created parameter
        return;
      }
      if (_parent != null)
      {
        if (_parent.Site != null)
          {
            IDesignerHost host = _parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host != null)
              host.DestroyComponent(value as IComponent);
          }
      }
    }

    /// <summary>
    /// Fired when a parameter is being added to the collection.
    /// </summary>
    protected override void OnInsertComplete(int index, object value)
    {
      base.OnInsertComplete(index, value);
      // Raised for every insert, including each entry loaded by ReadXml and each one added by
      // Parse.
      if (Modified != null)
        Modified(this, new ParameterCollectionModifiedEventArgs(value as Parameter != null && ((Parameter) value).QueryCreated));
    }

    /// <summary>
    /// Fired when the collection is cleared.
    /// </summary>
    protected override void OnClearComplete()
    {
      // Clear raises this instead of one removal per item, so OnRemoveComplete and
      // DestroyComponent do not run for cleared entries.
      base.OnClearComplete();
      if (Cleared != null)
      {
        Cleared(this, EventArgs.Empty);
      }
    }

    internal bool WriteXml(XmlDocument layoutDoc)
    {
      XmlElement parametersElement = layoutDoc.CreateElement("Parameters");
      // The Parameters element is appended even when no parameter gets written.
      layoutDoc.DocumentElement.AppendChild(parametersElement);

      int totalCount = List.Count;
      int i;
      for (i = 0; i < totalCount; i++)
      {
        Parameter parameter = (Parameter) List[i];
        // Query-created entries are not stored; Parse creates them from query text.
        if (!parameter.QueryCreated)
        {
          // verify that the component name is both non null and valid
          ((SectionReport) _parent).VerifyReportComponentName(parameter);
          XmlElement parameterNode = layoutDoc.CreateElement("Parameter");
          parametersElement.AppendChild(parameterNode);
          parameter.WriteXml(parameterNode);
        }
      }

      return true;
    }

    internal void FireLoadComplete()
    {
      if (Loaded != null)
      {
        Loaded(this, EventArgs.Empty);
      }
    }

    internal bool ReadXml(XmlNode parametersNode)
    {
      // With a designer host each parameter is created through it, so it is sited and named.
      // Otherwise a plain instance is used.
      IDesignerHost host = null;
      if (_parent != null)
      {
        if (_parent.Site != null)
          host = _parent.Site.GetService(typeof (IDesignerHost)) as IDesignerHost;
      }

      // Raises Cleared; earlier entries are dropped without DestroyComponent.
      List.Clear();
      int totalCount = parametersNode.ChildNodes.Count;
      for(int i=0; i<totalCount; i++)
      {
        Parameter parameter;
        // Every child node is treated as a parameter element, whatever its name.
        XmlNode parameterNode = parametersNode.ChildNodes[i];
        string parameterName = null;
        XmlAttributeReader.ReadString(parameterNode, "Key", ref parameterName);
        if (host != null)
        {
          if (parameterName == null)
          {
            parameter = (Parameter) host.CreateComponent(typeof (Parameter));
          }
          else
          {
            // The site is named after the stored key, so Key reads the same after loading.
            parameter = (Parameter) host.CreateComponent(typeof (Parameter), parameterName);
          }
        }
        else
        {
          parameter = new Parameter();
        }
        // A false result for a missing key is ignored, and the entry is still added. If the host
        // sited it, its Key then reads the generated site name.
        parameter.ReadXml(parameterNode);
        // Modified reports the QueryCreated value just read from the node.
        List.Add(parameter);
      }
      // Fires once, after all entries are in place.
      if (Loaded != null)
        Loaded(this, EventArgs.Empty);
      return true;
    }

    /// <summary>
    /// After loading a report with parameters, this routine examines all the parameters and returns
    /// true if at least one of them should prompt the user, otherwise false.
    /// </summary>
    public bool AtLeastOneNeedsPrompt()
    {
      // An empty collection returns false.
      foreach (object o in List)
      {
        if (((Parameter) o).PromptUser)
          return true;
      }

      return false;
    }

    /// <summary>
    /// After loading a report with parameters, this routine examines all the parameters and returns
    /// true if at least one of them was created by a query, otherwise false.
    /// </summary>
    public bool AtLeastOneQueryCreated()
    {
      foreach (object o in List)
      {
        if (((Parameter) o).QueryCreated)
          return true;
      }

      return false;
    }

    /// <summary>
    /// After loading a report with parameters, takes over into the 'QueryCreated' parameters whose
    /// <see cref="Parameter.Key"/> starts with "param:" the settings of the matching parameter and turns off their prompting.
    /// </summary>
    public void SetParameterQueryAsCustom()
    {
      SetParameterQueryAsCustom(this);
    }

    internal void SetParameterQueryAsCustom(ParameterCollection parameterCollection)
    {
      foreach (Parameter parameter in List)
      {
        if (!parameter.QueryCreated)
          continue;
        // Only query-created entries whose key starts with "param:" after trimming are affected.
        if (parameter.Key.Trim().IndexOf("param:") != 0)
          continue;
        // An exception skips only the rest of this entry, and the loop goes on with the next one.
        try
        {
          // Example: key "param:Country|Pick" gives "Country" after cutting the six-character
          // prefix and everything from the first '|'.
          string paraName = parameter.Key.Substring(6, parameter.Key.Length - 6);
          paraName = paraName.Split('|')[0];

          Parameter reportParameter = parameterCollection[paraName];
          // With no matching report parameter only prompting is turned off; the other settings
          // stay as the query set them.
          if (reportParameter == null)
          {
            parameter.PromptUser = false;
            continue;
          }
          parameter.DisplayFormat = reportParameter.DisplayFormat;
          parameter.Prompt = reportParameter.Prompt;
          parameter.PromptUser = false;
          parameter.Type = reportParameter.Type;
          if (parameter.Type == Parameter.DataType.String)
          {
            parameter.DefaultValue = reportParameter.DefaultValue;
            parameter.Value = reportParameter.Value;
          }
          else
          {
            // Non-string values are trimmed. A null DefaultValue or Value throws here, leaving
            // this entry partly updated.
            parameter.DefaultValue = reportParameter.DefaultValue.Trim();
            parameter.Value = reportParameter.Value.Trim();
          }

        }
        catch
        {
        }
      }
    }

    internal void DestroyComponents()
    {
      int count = List.Count;
      if (count == 0)
      {
        return;
      }
      if (_parent == null || _parent.Site == null)
      {
        return;
      }
      IDesignerHost host = _parent.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
      if (host == null)
      {
        return;
      }
      // Walks backwards from the count taken at the start. Nothing happens without items, a parent
      // site or a designer host.
      for (int i = count - 1; i > -1; i--)
      {
        host.DestroyComponent(List[i] as Parameter);
      }
    }

    internal bool NeedsPrompt
    {
      get { return _needsPrompt; }
      set { _needsPrompt = value; }
    }

  }
}
