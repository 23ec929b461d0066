/*
 * Presents a report data set in the property grid as a design-time component with zero bounds on
 * the surface. The designer hands the data set to a DesignerImpl, which exposes query settings,
 * name, collation options and three editable collections, and copies that object's property
 * descriptors into its own shadow properties. Fields, filters and query parameters are each
 * wrapped in a design item plus an item designer. Each collection listens to its own ListChanged
 * events and repeats adds and deletes on the report model's list, so the two lists must keep the
 * same order. Property setters run inside ComponentUpdate scopes so each edit is bracketed as a
 * component update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using static GrapeCity.ActiveReports.Rdl.Model.DataSetExtensions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet
{
  /// <summary>
  /// Design-time wrapper for an IDataSet that is hidden from the toolbox.
  /// </summary>
  [ToolboxItem(false)]
  internal class DataSetDesigner : ReportComponentDesigner
  {
    /// <summary>
    /// Created on first initialization and then reused; its Init rebinds it to whichever data set
    /// is passed in.
    /// </summary>
    private DataSetDesigner.DesignerImpl _designer;

    public override void Initialize(IComponent component)
    {
      base.Initialize(component);
      // Removes any action list entries the base initialization added, so this component offers
      // none.
      ActionLists.Clear();
      // The cast throws InvalidCastException if the component is not an IDataSet.
      InitializeProperties((IDataSet) component);
    }

    /// <summary>
    /// A data set has no extent on the report surface, so all four bounds report zero.
    /// </summary>
    public override Length ComponentTop => Length.Zero;

    public override Length ComponentLeft => Length.Zero;

    public override Length ComponentWidth => Length.Zero;

    public override Length ComponentHeight => Length.Zero;

    private void InitializeProperties(IDataSet dataSet)
    {
      if (_designer == null)
        _designer = new DesignerImpl();
      _designer.Init(dataSet);
      // Each descriptor is stored under its name and replaces any shadow property of the same
      // name, so the shadow properties point at DesignerImpl's wrappers instead of the raw data
      // set.
      foreach (PropertyDescriptor descriptor in _designer.GetProperties().OfType<PropertyDescriptor>())
        ShadowProperties[descriptor.Name] = descriptor;
      // Adopts the site that Init copied from the data set, so the designer and its wrapper share
      // one site.
      this.Site = _designer.Site;
    }

    /// <summary>
    /// These three accessors expose the collections built by DesignerImpl.Init and throw
    /// NullReferenceException if read before Initialize has run.
    /// </summary>
    internal DataSetDesignFilterCollection Filters => _designer.Filters;

    internal DesignFieldCollection Fields => _designer.Fields;

    internal DesignParameterCollection Parameters => _designer.Parameters;

    /// <summary>
    /// Edits a data set's fields as DesignField items; the private constructor forces creation
    /// through New, which also loads the existing fields.
    /// </summary>
    internal sealed class DesignFieldCollection : 
      DesignCollection<DataSetDesigner.DesignField, DataSetDesigner.DesignFieldDesigner>
    {
      /// <summary>
      /// The report data set whose Fields list receives the adds and deletes made here.
      /// </summary>
      private readonly IDataSet _dataSet;

      private DesignFieldCollection(IDataSet dataSet)
      {
        this._dataSet = dataSet;
        // Subscribes to its own change events; this handler is how edits in the grid reach the
        // model.
        this.ListChanged += new ListChangedEventHandler(this.OnListChanged);
      }

      public IDataSet DataSet => this._dataSet;

      public override bool CanRemove(object item)
      {
        // Refuses removal of a field that another data set uses as its parent field; every other
        // item falls through to the base rule.
        return (!(item is DataSetDesigner.DesignFieldDesigner fieldDesigner) || !fieldDesigner.UsedInNestedDataSets) && base.CanRemove(item);
      }

      private void OnListChanged(object sender, ListChangedEventArgs args)
      {
        switch (args.ListChangedType)
        {
          case ListChangedType.ItemAdded:
            // Skips the add when no index is given or the event carries no item, since only
            // ListChangedEventArgsWithItem holds the new designer. The model field is appended, so
            // positions stay equal while new items go at the end.
            if (args.NewIndex < 0 || !(args is ListChangedEventArgsWithItem<DataSetDesigner.DesignFieldDesigner> withItem))
              break;
            this._dataSet.Fields.Add(withItem.Item.Component.ActualField);
            break;
          case ListChangedType.ItemDeleted:
            if (args.NewIndex < 0)
              break;
            // Removes by position, which matches the right model field only while this collection
            // and dataSet.Fields hold the same fields in the same order.
            this._dataSet.Fields.RemoveAt(args.NewIndex);
            break;
        }
      }

      public static DataSetDesigner.DesignFieldCollection New(IDataSet dataSet, ISite site)
      {
        DataSetDesigner.DesignFieldCollection collection = new DataSetDesigner.DesignFieldCollection(dataSet)
        {
          Site = site
        };
        // Wraps each existing model Field in its original order, so index N here is index N in
        // dataSet.Fields.
        collection.Initialize((IList<DataSetDesigner.DesignField>) dataSet.Fields.Select<Field, DataSetDesigner.DesignField>(f => new DataSetDesigner.DesignField(f)).ToList<DataSetDesigner.DesignField>());
        return collection;
      }

      public override DataSetDesigner.DesignFieldDesigner CreateDesigner(
        DataSetDesigner.DesignField field)
      {
        return new DataSetDesigner.DesignFieldDesigner(field);
      }

      protected override DataSetDesigner.DesignField CreateItem(System.Type type)
      {
        // A new field gets the next free FieldN name, an empty data field and an empty expression;
        // it enters the model only when the add event fires.
        return new DataSetDesigner.DesignField(new Field(this.GetNextName(), string.Empty, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty)));
      }

      /// <summary>
      /// Counts up from Field1 and returns the first name no item uses, ignoring case; with items
      /// Field1 and FIELD2 it tries Field1, then Field2, and returns Field3.
      /// </summary>
      private string GetNextName()
      {
        int num = 1;
        string candidate;
        bool flag;
        do
        {
          candidate = $"Field{num++}";
          flag = false;
          foreach (DataSetDesigner.DesignFieldDesigner fieldDesigner in this)
          {
            if (string.Equals(fieldDesigner.Component.Name, candidate, StringComparison.InvariantCultureIgnoreCase))
            {
              flag = true;
              break;
            }
          }
        }
        while (flag);
        return candidate;
      }
    }

    /// <summary>
    /// Property-grid face of one DesignField: registers Name and Value as editable properties and
    /// routes edits to the wrapped field.
    /// </summary>
    internal class DesignFieldDesigner : 
      ItemDesignerBase,
      IItemDesigner<DataSetDesigner.DesignField>,
      IComponent,
      IDisposable,
      IComponentInternal
    {
      public DesignFieldDesigner()
        : this(new DataSetDesigner.DesignField())
      {
      }

      public DesignFieldDesigner(DataSetDesigner.DesignField field)
      {
        this.Component = field;
        // Copies the current site, which may still be null here; OnSiteChanged repeats this once
        // the designer is sited.
        this.Component.Site = this.Site;
        this.AddProperty<DataSetDesigner.DesignFieldDesigner>(this, (Expression<Func<DataSetDesigner.DesignFieldDesigner, object>>) (f => f.Name), Array.Empty<Attribute>());
        // Value is edited through the expression converter and editor rather than as plain text.
        this.AddProperty<DataSetDesigner.DesignFieldDesigner>(this, (Expression<Func<DataSetDesigner.DesignFieldDesigner, object>>) (f => f.Value), (Attribute) new TypeConverterAttribute(typeof (VariantExpressionInfoConverter)), (Attribute) new System.ComponentModel.EditorAttribute(typeof (ExpressionInfoUITypeEditor), typeof (UITypeEditor)));
      }

      protected override void OnSiteChanged()
      {
        base.OnSiteChanged();
        this.Component.Site = this.Site;
      }

      public string Name
      {
        get => this.Component.Name;
        set
        {
          // The rename happens inside a ComponentUpdate scope on the wrapped field, closed as soon
          // as the assignment returns.
          using (new ComponentUpdate((IComponent) this.Component))
            this.Component.Name = value;
        }
      }

      public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value
      {
        get => this.Component.Value;
        set
        {
          using (new ComponentUpdate((IComponent) this.Component))
            this.Component.Value = value;
        }
      }

      public DataSetDesigner.DesignField Component { get; private set; }

      /// <summary>
      /// The report's data set that owns this field (by reference), or null without a PageReport service.
      /// </summary>
      public IDataSet DataSet => (this.Site?.GetService(typeof (PageReport)) as PageReport)?.Report?.DataSets.FirstOrDefault<IDataSet>((Func<IDataSet, bool>) (dataSet => dataSet.Fields.Any<Field>((Func<Field, bool>) (@field => (object) @field == this.Component.ActualField))));

      /// <summary>
      /// Finds the report data set holding this exact Field object, then checks whether any data
      /// set names this field as its parent field and that data set as its parent data set. For
      /// example, field CustomerID in Orders is used when some data set's parent field is
      /// CustomerID and its parent data set is Orders. Without a PageReport service or an owning
      /// data set the result is false.
      /// </summary>
      public bool UsedInNestedDataSets
      {
        get
        {
          Report report = (this.Site?.GetService(typeof (PageReport)) as PageReport)?.Report;
          // Matches by reference rather than name, so a field with the same name in another data
          // set is not mistaken for this one.
          IDataSet subDataSet = report != null ? report.DataSets.FirstOrDefault<IDataSet>((Func<IDataSet, bool>) (dataSet => dataSet.Fields.Any<Field>((Func<Field, bool>) (@field => (object) @field == this.Component.ActualField)))) : (IDataSet) null;
          return subDataSet != null && report.DataSets.Any<IDataSet>((Func<IDataSet, bool>) (dataSet => dataSet.GetParentFieldName() == this.Name && dataSet.GetParentDataSetName() == subDataSet.Name));
        }
      }

      /// <summary>
      /// Read-only exactly when CanRemove would refuse the field because a nested data set depends
      /// on it.
      /// </summary>
      public bool ReadOnly => this.UsedInNestedDataSets;
    }

    /// <summary>
    /// Wraps a model Field and presents its data field and expression as a single Value, tracking
    /// which of the two is in use.
    /// </summary>
    internal sealed class DesignField : IComponent, IDisposable
    {
      private readonly Field _actualField;
      /// <summary>
      /// _value holds what the grid shows; for database fields it differs from the model's Value,
      /// which is then kept empty.
      /// </summary>
      private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo _value;
      private DataSetDesigner.FieldType _fieldType = DataSetDesigner.FieldType.DBField;

      public DesignField()
      {
      }

      /// <summary>
      /// Picks the kind from the model: a non-empty DataField makes a database field whose Value
      /// shows that column name; otherwise the field is calculated and Value is the model's
      /// expression.
      /// </summary>
      public DesignField(Field actualField)
      {
        if (actualField == null)
          throw new ArgumentException(nameof (actualField));
        this._actualField = actualField;
        if (!string.IsNullOrEmpty(actualField.DataField))
        {
          this._fieldType = DataSetDesigner.FieldType.DBField;
          this._value = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(actualField.DataField);
        }
        else
        {
          this._fieldType = DataSetDesigner.FieldType.CalculatedField;
          this._value = actualField.Value;
        }
      }

      /// <summary>
      /// The same Field instance held by the report; the collection adds it to the model and
      /// reference lookups compare against it.
      /// </summary>
      public Field ActualField => this._actualField;

      public string Name
      {
        // The parameterless constructor leaves no model field, so Name reads as empty and writes
        // are ignored.
        get => this._actualField == null ? string.Empty : this._actualField.Name;
        set
        {
          if (this._actualField == null)
            return;
          this._actualField.Name = value;
        }
      }

      public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value
      {
        get => this._value;
        // Writes one of two shapes into the model: either DataField filled with an empty Value, or
        // an empty DataField with the expression in Value. Without a model field the write is
        // dropped.
        set
        {
          if (this._actualField == null)
            return;
          this._value = value;
          // A constant such as CustomerID becomes a database field: DataField gets its text and
          // the model's Value is cleared.
          if (this._value.IsConstant)
          {
            this._fieldType = DataSetDesigner.FieldType.DBField;
            this._actualField.DataField = (string) (this._value = (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo) this._value.Expression);
            this._actualField.Value = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty);
          }
          else
          {
            // For a non-constant expression the helper is asked for a field name; if it returns
            // one, say Amount, the field is stored as a database field named Amount and the shown
            // value is replaced by that name.
            string fieldNameFromExpression = ReportDesignHelpers.GetFieldNameFromExpression(this._value.Expression);
            if (!string.IsNullOrEmpty(fieldNameFromExpression))
            {
              this._fieldType = DataSetDesigner.FieldType.DBField;
              this._actualField.DataField = (string) (this._value = (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo) fieldNameFromExpression);
              this._actualField.Value = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty);
            }
            else
            {
              // Anything else is a calculated field: the expression moves to the model's Value and
              // DataField is emptied.
              this._fieldType = DataSetDesigner.FieldType.CalculatedField;
              this._actualField.DataField = string.Empty;
              this._actualField.Value = this._value;
            }
          }
        }
      }

      public DataSetDesigner.FieldType FieldType => this._fieldType;

      public ISite Site { get; set; }

      /// <summary>
      /// Dispose and the Disposed event are empty, so this item holds nothing to release.
      /// </summary>
      void IDisposable.Dispose()
      {
      }

      event EventHandler IComponent.Disposed
      {
        add { }
        remove { }
      }
    }

    /// <summary>
    /// Same mirroring as the field collection but for dataSet.Filters, with one more case: a reset
    /// empties the model list.
    /// </summary>
    internal sealed class DataSetDesignFilterCollection : 
      DesignCollection<DataSetDesigner.DataSetDesignFilter, DataSetDesigner.DataSetDesignFilterDesigner>
    {
      private readonly IDataSet _dataSet;

      private DataSetDesignFilterCollection(IDataSet dataSet)
      {
        this._dataSet = dataSet;
        this.ListChanged += new ListChangedEventHandler(this.OnListChanged);
      }

      private void OnListChanged(object sender, ListChangedEventArgs args)
      {
        switch (args.ListChangedType)
        {
          case ListChangedType.Reset:
            this._dataSet.Filters.Clear();
            break;
          case ListChangedType.ItemAdded:
            if (args.NewIndex < 0 || !(args is ListChangedEventArgsWithItem<DataSetDesigner.DataSetDesignFilterDesigner> withItem))
              break;
            this._dataSet.Filters.Add(withItem.Item.Component.ActualFilter);
            break;
          case ListChangedType.ItemDeleted:
            if (args.NewIndex < 0)
              break;
            this._dataSet.Filters.RemoveAt(args.NewIndex);
            break;
        }
      }

      public static DataSetDesigner.DataSetDesignFilterCollection New(IDataSet dataSet, ISite site)
      {
        DataSetDesigner.DataSetDesignFilterCollection collection = new DataSetDesigner.DataSetDesignFilterCollection(dataSet)
        {
          Site = site
        };
        // Each filter item records the data set name at load time, and the field-list converter
        // later looks up fields by that name.
        collection.Initialize((IList<DataSetDesigner.DataSetDesignFilter>) dataSet.Filters.Select<Filter, DataSetDesigner.DataSetDesignFilter>(filter => new DataSetDesigner.DataSetDesignFilter(filter, dataSet.Name)).ToList<DataSetDesigner.DataSetDesignFilter>());
        return collection;
      }

      public override DataSetDesigner.DataSetDesignFilterDesigner CreateDesigner(
        DataSetDesigner.DataSetDesignFilter field)
      {
        return new DataSetDesigner.DataSetDesignFilterDesigner(field);
      }

      protected override DataSetDesigner.DataSetDesignFilter CreateItem(System.Type type)
      {
        // A new blank Filter tied to this data set's current name.
        return new DataSetDesigner.DataSetDesignFilter(new Filter(), this._dataSet.Name);
      }
    }

    /// <summary>
    /// Thin designer over a filter item; it registers no properties of its own and displays as the
    /// item's text.
    /// </summary>
    internal class DataSetDesignFilterDesigner : 
      ItemDesignerBase,
      IItemDesigner<DataSetDesigner.DataSetDesignFilter>,
      IComponent,
      IDisposable,
      IComponentInternal
    {
      public DataSetDesignFilterDesigner(
        DataSetDesigner.DataSetDesignFilter filter)
      {
        this.Component = filter;
      }

      public override string ToString() => this.Component.ToString();

      public DataSetDesigner.DataSetDesignFilter Component { get; private set; }
    }

    /// <summary>
    /// Offers the data set's field names as a drop-down of standard values for filter expressions.
    /// </summary>
    internal sealed class DataSetFieldsListExpressionInfoConverter : StringExpressionInfoConverter
    {
      public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => true;

      public override TypeConverter.StandardValuesCollection GetStandardValues(
        ITypeDescriptorContext context)
      {
        StringCollection values = new StringCollection();
        // Returns an empty list when the grid context lacks a container or instance, when no
        // IDesignerHost can be found, or when the edited object is not a data set filter.
        if (context == null || context.Container == null || context.Instance == null)
          return new TypeConverter.StandardValuesCollection((ICollection) values);
        if (!(ReportDesignHelpers.GetServiceFromTypeDescriptorContext(typeof (IDesignerHost), context) is IDesignerHost service))
          return new TypeConverter.StandardValuesCollection((ICollection) values);
        if (!(context.Instance is DataSetDesigner.DataSetDesignFilter instance))
          return new TypeConverter.StandardValuesCollection((ICollection) values);
        // Field names come from the helper for the data set name stored on the filter.
        return new TypeConverter.StandardValuesCollection((ICollection) ReportDesignHelpers.GetFieldsForSectionRootControl((IServiceProvider) service, instance.DataSetName));
      }
    }

    internal sealed class DataSetDesignFilter : DesignFilter
    {
      private readonly string _dataSetName;
      private readonly Filter _filter;

      public DataSetDesignFilter(Filter actualFilter, string dataSetName)
        : base(actualFilter)
      {
        this._filter = actualFilter;
        this._dataSetName = dataSetName;
      }

      /// <summary>
      /// Overridden to attach the field-list converter and expression editor; get and set pass
      /// straight to the base.
      /// </summary>
      [TypeConverter(typeof (DataSetDesigner.DataSetFieldsListExpressionInfoConverter))]
      [Editor(typeof (ExpressionInfoUITypeEditor), typeof (UITypeEditor))]
      public override GrapeCity.Enterprise.Data.Expressions.ExpressionInfo FilterExpression
      {
        get => base.FilterExpression;
        set => base.FilterExpression = value;
      }

      public Filter ActualFilter => this._filter;

      public string DataSetName => this._dataSetName;
    }

    /// <summary>
    /// Mirrors edits into dataSet.Query.QueryParameters in the same way; New dereferences Query, so
    /// it must not be null.
    /// </summary>
    internal sealed class DesignParameterCollection : 
      DesignCollection<DataSetDesigner.DesignParameter, DataSetDesigner.DesignParameterDesigner>
    {
      private readonly IDataSet _dataSet;

      private DesignParameterCollection(IDataSet dataSet)
      {
        this._dataSet = dataSet;
        this.ListChanged += new ListChangedEventHandler(this.OnListChanged);
      }

      private void OnListChanged(object sender, ListChangedEventArgs args)
      {
        switch (args.ListChangedType)
        {
          case ListChangedType.Reset:
            // A reset empties the model's parameter list.
            this._dataSet.Query.QueryParameters.Clear();
            break;
          case ListChangedType.ItemAdded:
            if (args.NewIndex < 0 || !(args is ListChangedEventArgsWithItem<DataSetDesigner.DesignParameterDesigner> withItem))
              break;
            this._dataSet.Query.QueryParameters.Add(withItem.Item.Component.ActualParameter);
            break;
          case ListChangedType.ItemDeleted:
            if (args.NewIndex < 0)
              break;
            this._dataSet.Query.QueryParameters.RemoveAt(args.NewIndex);
            break;
        }
      }

      public static DataSetDesigner.DesignParameterCollection New(IDataSet dataSet, ISite site)
      {
        DataSetDesigner.DesignParameterCollection collection = new DataSetDesigner.DesignParameterCollection(dataSet)
        {
          Site = site
        };
        collection.Initialize((IList<DataSetDesigner.DesignParameter>) dataSet.Query.QueryParameters.Cast<QueryParameter>().Select<QueryParameter, DataSetDesigner.DesignParameter>(p => new DataSetDesigner.DesignParameter(p)).ToList<DataSetDesigner.DesignParameter>());
        return collection;
      }

      public override DataSetDesigner.DesignParameterDesigner CreateDesigner(
        DataSetDesigner.DesignParameter field)
      {
        return new DataSetDesigner.DesignParameterDesigner(field);
      }

      protected override DataSetDesigner.DesignParameter CreateItem(System.Type type)
      {
        return new DataSetDesigner.DesignParameter(new QueryParameter()
        {
          Name = this.GetNextName()
        });
      }

      /// <summary>
      /// Tries Parameter1, Parameter2 and so on until ParameterExists finds no clash; with
      /// Parameter1 and parameter3 present it returns Parameter2.
      /// </summary>
      private string GetNextName()
      {
        int num = 1;
        string candidate;
        do
        {
          candidate = $"Parameter{num++}";
        }
        while (this.ParameterExists(candidate));
        return candidate;
      }

      /// <summary>
      /// Compares names ignoring case under the current culture, while field naming uses the
      /// invariant culture.
      /// </summary>
      internal bool ParameterExists(string name)
      {
        return ((IEnumerable<DataSetDesigner.DesignParameterDesigner>) this).Any<DataSetDesigner.DesignParameterDesigner>((Func<DataSetDesigner.DesignParameterDesigner, bool>) (p => string.Equals(p.Name, name, StringComparison.CurrentCultureIgnoreCase)));
      }
    }

    /// <summary>
    /// Counterpart of DesignFieldDesigner for a query parameter, without the nested-data-set
    /// checks.
    /// </summary>
    internal class DesignParameterDesigner : 
      ItemDesignerBase,
      IItemDesigner<DataSetDesigner.DesignParameter>,
      IComponent,
      IDisposable,
      IComponentInternal
    {
      public DesignParameterDesigner()
        : this(new DataSetDesigner.DesignParameter())
      {
      }

      public DesignParameterDesigner(DataSetDesigner.DesignParameter parameter)
      {
        this.Component = parameter;
        this.Component.Site = this.Site;
        this.AddProperty<DataSetDesigner.DesignParameterDesigner>(this, (Expression<Func<DataSetDesigner.DesignParameterDesigner, object>>) (f => f.Name), Array.Empty<Attribute>());
        this.AddProperty<DataSetDesigner.DesignParameterDesigner>(this, (Expression<Func<DataSetDesigner.DesignParameterDesigner, object>>) (f => f.Value), (Attribute) new TypeConverterAttribute(typeof (VariantExpressionInfoConverter)), (Attribute) new System.ComponentModel.EditorAttribute(typeof (ExpressionInfoUITypeEditor), typeof (UITypeEditor)));
      }

      protected override void OnSiteChanged()
      {
        base.OnSiteChanged();
        this.Component.Site = this.Site;
      }

      public string Name
      {
        get => this.Component.Name;
        set
        {
          using (new ComponentUpdate((IComponent) this.Component))
            this.Component.Name = value;
        }
      }

      public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value
      {
        get => this.Component.Value;
        set
        {
          using (new ComponentUpdate((IComponent) this.Component))
            this.Component.Value = value;
        }
      }

      public DataSetDesigner.DesignParameter Component { get; private set; }
    }

    /// <summary>
    /// Wraps a model QueryParameter and forwards Name and Value to it.
    /// </summary>
    internal sealed class DesignParameter : IComponent, IDisposable
    {
      private readonly QueryParameter _actualParameter;

      public DesignParameter()
      {
      }

      public DesignParameter(QueryParameter actualParameter)
      {
        if (actualParameter == null)
          throw new ArgumentException(nameof (actualParameter));
        this._actualParameter = actualParameter;
      }

      public QueryParameter ActualParameter => this._actualParameter;

      public string Name
      {
        get => this._actualParameter == null ? string.Empty : this._actualParameter.Name;
        set
        {
          if (this._actualParameter == null)
            return;
          this._actualParameter.Name = value;
        }
      }

      public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo Value
      {
        get
        {
          // Without a model parameter, Value reads as an empty expression, and writes are dropped.
          return this._actualParameter == null ? GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(string.Empty) : this._actualParameter.Value;
        }
        set
        {
          if (this._actualParameter == null)
            return;
          this._actualParameter.Value = value;
        }
      }

      public ISite Site { get; set; }

      void IDisposable.Dispose()
      {
      }

      event EventHandler IComponent.Disposed
      {
        add { }
        remove { }
      }
    }

    /// <summary>
    /// Stands in for the data set in the property grid: implements IDataSet by forwarding to the
    /// wrapped instance and adds design collections and flattened query properties.
    /// </summary>
    internal class DesignerImpl : 
      ItemDesignerBase,
      IDataSet,
      IReportComponent,
      IComponent,
      IDisposable,
      IBaseDataSet
    {
      private IDataSet _dataSet;

      /// <summary>
      /// Must run before any other member, since every property reads _dataSet. Each collection is
      /// built from the model before its property is registered, and the site comes from the data
      /// set so the collections share it.
      /// </summary>
      public void Init(IDataSet dataSet)
      {
        this._dataSet = dataSet;
        this.Site = this._dataSet.Site;
        this.Filters = DataSetDesigner.DataSetDesignFilterCollection.New(dataSet, this.Site);
        this.AddProperty<DataSetDesigner.DesignerImpl>(this, (Expression<Func<DataSetDesigner.DesignerImpl, object>>) (ds => ds.Filters), Array.Empty<Attribute>());
        this.AddProperty<DataSetDesigner.DesignerImpl>(this, (Expression<Func<DataSetDesigner.DesignerImpl, object>>) (ds => ds.CommandText), Array.Empty<Attribute>());
        this.AddProperty<DataSetDesigner.DesignerImpl>(this, (Expression<Func<DataSetDesigner.DesignerImpl, object>>) (ds => ds.Timeout), Array.Empty<Attribute>());
        this.AddProperty<DataSetDesigner.DesignerImpl>(this, (Expression<Func<DataSetDesigner.DesignerImpl, object>>) (ds => ds.CommandType), (Attribute) new TypeConverterAttribute(typeof (CommandTypeConverter)));
        this.Parameters = DataSetDesigner.DesignParameterCollection.New(dataSet, this.Site);
        this.AddProperty<DataSetDesigner.DesignerImpl>(this, (Expression<Func<DataSetDesigner.DesignerImpl, object>>) (ds => ds.Parameters), Array.Empty<Attribute>());
        this.Fields = DataSetDesigner.DesignFieldCollection.New(dataSet, this.Site);
        this.AddProperty<DataSetDesigner.DesignerImpl>(this, (Expression<Func<DataSetDesigner.DesignerImpl, object>>) (ds => ds.Fields), Array.Empty<Attribute>());
        // ComponentName is shown as Name, while the Name member itself reads the site's name.
        this.AddProperty<DataSetDesigner.DesignerImpl>(this, (Expression<Func<DataSetDesigner.DesignerImpl, object>>) (ds => ds.ComponentName), (Attribute) new DisplayNameAttribute("Name"));
        this.AddProperty<DataSetDesigner.DesignerImpl>(this, (Expression<Func<DataSetDesigner.DesignerImpl, object>>) (ds => ds.CaseSensitivity), Array.Empty<Attribute>());
        this.AddProperty<DataSetDesigner.DesignerImpl>(this, (Expression<Func<DataSetDesigner.DesignerImpl, object>>) (ds => ds.Collation), (Attribute) new TypeConverterAttribute(typeof (DesignCollationConverter)));
        this.AddProperty<DataSetDesigner.DesignerImpl>(this, (Expression<Func<DataSetDesigner.DesignerImpl, object>>) (ds => ds.AccentSensitivity), Array.Empty<Attribute>());
        this.AddProperty<DataSetDesigner.DesignerImpl>(this, (Expression<Func<DataSetDesigner.DesignerImpl, object>>) (ds => ds.KanatypeSensitivity), Array.Empty<Attribute>());
        this.AddProperty<DataSetDesigner.DesignerImpl>(this, (Expression<Func<DataSetDesigner.DesignerImpl, object>>) (ds => ds.WidthSensitivity), Array.Empty<Attribute>());
      }

      public string Name
      {
        // Reads and writes the site's name, so it throws when the object is unsited.
        get => this.Site.Name;
        set => this.Site.Name = value;
      }

      public IDataSet DataSet => this._dataSet;

      public IReportComponentContainer Parent
      {
        get => this._dataSet.Parent;
        set => this._dataSet.Parent = value;
      }

      /// <summary>
      /// Explicit IDataSet members forward to the wrapped data set, so code using the interface
      /// sees the model lists rather than the design collections.
      /// </summary>
      IList<Filter> IDataSet.Filters => this._dataSet.Filters;

      public DataSetDesigner.DataSetDesignFilterCollection Filters { get; private set; }

      Query IDataSet.Query
      {
        get => this._dataSet.Query;
        set
        {
          using (new ComponentUpdate((IComponent) this._dataSet))
            this._dataSet.Query = value;
        }
      }

      public GrapeCity.ActiveReports.PageReportModel.QueryCommandType CommandType
      {
        // Query settings are flattened onto this object; each read assumes Query is not null.
        get => this._dataSet.Query.CommandType;
        set
        {
          using (new ComponentUpdate((IComponent) this._dataSet))
            this._dataSet.Query.CommandType = value;
        }
      }

      public ShadowProperty CommandTextProperty { get; set; }

      public GrapeCity.Enterprise.Data.Expressions.ExpressionInfo CommandText
      {
        get => this._dataSet.Query.CommandText;
        set
        {
          using (new ComponentUpdate((IComponent) this._dataSet))
            this._dataSet.Query.CommandText = value;
        }
      }

      public int Timeout
      {
        get => this._dataSet.Query.Timeout;
        set
        {
          using (new ComponentUpdate((IComponent) this._dataSet))
            this._dataSet.Query.Timeout = value;
        }
      }

      public DataSetDesigner.DesignParameterCollection Parameters { get; private set; }

      FieldCollection IBaseDataSet.Fields => this._dataSet.Fields;

      public DataSetDesigner.DesignFieldCollection Fields { get; private set; }

      public string ComponentName
      {
        get => this._dataSet.Name;
        set
        {
          // Inside a report designer the rename is validated against the report's data sets and
          // passed on to data sets that use the old name, all within one update of the DataSets
          // property; a ValidationException leaves the name unchanged.
          if (this.Site.Container is DesignerHost2 container && container.RootComponent is PageReport rootComponent)
          {
            Report report = rootComponent.Report;
            using (new ComponentUpdate((IComponent) report, TypeDescriptor.GetProperties((object) report)["DataSets"]))
            {
              this.ValidateName(value, report.DataSets);
              // The old name is kept so UpdateChildSources can find data sets that refer to it.
              string name = this._dataSet.Name;
              this._dataSet.Name = value;
              DataSetUtils.UpdateChildSources(name, value, report.DataSets);
            }
          }
          else
          {
            // Without a PageReport root the name is set with no validation.
            using (new ComponentUpdate((IComponent) this._dataSet))
              this._dataSet.Name = value;
          }
        }
      }

      public CaseSensitivity CaseSensitivity
      {
        get => this._dataSet.CaseSensitivity;
        set
        {
          using (new ComponentUpdate((IComponent) this._dataSet))
            this._dataSet.CaseSensitivity = value;
        }
      }

      public string Collation
      {
        get
        {
          // An empty model value is shown as the first collation designator, and choosing that
          // designator stores an empty string, so the default round-trips as empty.
          return string.IsNullOrEmpty(this._dataSet.Collation) ? DataSetPagesConstants.CollationDesignators[0] : this._dataSet.Collation;
        }
        set
        {
          using (new ComponentUpdate((IComponent) this._dataSet))
            this._dataSet.Collation = value != DataSetPagesConstants.CollationDesignators[0] ? value : string.Empty;
        }
      }

      public AccentSensitivity AccentSensitivity
      {
        get => this._dataSet.AccentSensitivity;
        set
        {
          using (new ComponentUpdate((IComponent) this._dataSet))
            this._dataSet.AccentSensitivity = value;
        }
      }

      public KanatypeSensitivity KanatypeSensitivity
      {
        get => this._dataSet.KanatypeSensitivity;
        set
        {
          using (new ComponentUpdate((IComponent) this._dataSet))
            this._dataSet.KanatypeSensitivity = value;
        }
      }

      public WidthSensitivity WidthSensitivity
      {
        get => this._dataSet.WidthSensitivity;
        set
        {
          using (new ComponentUpdate((IComponent) this._dataSet))
            this._dataSet.WidthSensitivity = value;
        }
      }

      SharedDataSet IDataSet.SharedDataSet
      {
        get => this._dataSet.SharedDataSet;
        set
        {
          using (new ComponentUpdate((IComponent) this._dataSet))
            this._dataSet.SharedDataSet = value;
        }
      }

      private void ValidateName(string dataSetName, DataSetCollection dataSets)
      {
        // Throws unless the name is a valid CLR identifier and no other data set already has it,
        // ignoring case; the owning data set is skipped by reference, so renaming Orders to ORDERS
        // passes.
        if (!ReportDesignHelpers.IsValidCLRIdentifier(dataSetName))
          throw new ValidationException(CommonResources.ErrorInvalidDataSetName);
        if (dataSets.Any<IDataSet>((Func<IDataSet, bool>) (ds => this.DataSet != ds && string.Equals(dataSetName, ds.Name, StringComparison.InvariantCultureIgnoreCase))))
          throw new ValidationException(CommonResources.ErrorDuplicateDataSetName);
      }
    }

    /// <summary>
    /// DBField means the model's DataField holds the column name; CalculatedField means its Value
    /// holds the expression.
    /// </summary>
    internal enum FieldType
    {
      DBField,
      CalculatedField,
    }
  }
}
