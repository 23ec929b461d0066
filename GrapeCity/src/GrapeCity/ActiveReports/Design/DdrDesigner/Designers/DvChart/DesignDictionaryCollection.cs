/*
 * Keeps a name-to-FieldItem dictionary in step with an editable designer list. The constructor
 * wraps each entry, and a ListChanged handler copies later deletions, additions and moves back
 * into that same dictionary. CreateItem picks the next free FieldN key and ValueN expression. Each
 * item designer gets the same dictionary, so its edits land there too.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  internal sealed class DesignDictionaryCollection : DesignCollection<DictionaryItemWrapper, DictionaryWrapperDesigner>
  {
    private readonly Dictionary<string, FieldItem> _expressions;
    private readonly ReportItem _parent;
    private readonly bool _allowNameEdit;

    /// <summary>
    /// Initializes a new instance of the <see cref="DesignDictionaryCollection" /> class.
    /// </summary>
    /// <param name="expressions">The expressions.</param>
    internal DesignDictionaryCollection(Dictionary<string, FieldItem> expressions, ReportItem parent, bool allowNameEdit) : base("Value")
    {
      _expressions = expressions ?? throw new ArgumentNullException(nameof(expressions));
      _parent = parent;
      _allowNameEdit = allowNameEdit;
      var exprWrapps = expressions.Select(by => new DictionaryItemWrapper(by.Key, by.Value)).ToList();
      // The handler is attached only after Initialize, so any list events raised while loading the
      // existing entries are not copied back into the dictionary.
      Initialize(exprWrapps, true);
      ListChanged += OnListChanged;
    }

    private void OnListChanged(object sender, ListChangedEventArgs e)
    {
      // A removed item's key is dropped from the dictionary; a key that is already absent is
      // ignored.
      if (e.ListChangedType == ListChangedType.ItemDeleted && e is ListChangedEventArgsWithItem<DictionaryWrapperDesigner> designer)
      {
        if (_expressions.ContainsKey(designer.Item.Key))
        {
          _expressions.Remove(designer.Item.Key);
        }
      }

      if (e.ListChangedType == ListChangedType.ItemAdded && e is ListChangedEventArgsWithItem<DictionaryWrapperDesigner> designer1)
      {
        // An added item gets a fresh FieldItem built from its expression and caption, replacing
        // any entry already stored under that key.
        _expressions[designer1.Item.Key] = new FieldItem(designer1.Item.Expression);
        _expressions[designer1.Item.Key].Caption = designer1.Item.Caption;
      }

      if (e.ListChangedType == ListChangedType.ItemMoved)
      {
        // Reordering rebuilds the dictionary by re-adding the entries in the list's current order;
        // each listed key must already be in the dictionary, or the indexer throws.
        var newDict = new Dictionary<string, FieldItem>();
        foreach (var item in this)
        {
          newDict.Add(item.Key, _expressions[item.Key]);
        }

        _expressions.Clear();
        foreach (var kvp in newDict)
        {
          _expressions.Add(kvp.Key, kvp.Value);
        }
      }
    }
    
    /// <summary>
    /// Creates a new complex item and adds it to the list.
    /// </summary>
    /// <param name="itemType">Unused type.</param>
    protected override DictionaryItemWrapper CreateItem(Type itemType)
    {
      GetNextComplexItemName(out var key, out var value, _expressions);
      var expression = new FieldItem(value);
      _expressions.Add(key, expression);
      return new DictionaryItemWrapper(key, expression);
    }

    private void GetNextComplexItemName(
      out string key,
      out string value,
      Dictionary<string, FieldItem> exprDict)
    {
      // Scans every key and every expression for the largest number after the prefix and returns
      // one more. For example, keys Field0 and Field3 with expressions Value0 and Value7 give
      // Field4 and Value8.
      const string fieldKeyName = "Field";
      const string fieldValueName = "Value";
      if (exprDict.Count == 0)
      {
        key = fieldKeyName + "0";
        value = fieldValueName + "0";
        return;
      }

      var maxKeyField = 0;
      var maxValueField = 0;
      foreach (var pair in exprDict)
      {
        var keyStr = pair.Key;
        // Only the text after the prefix's length is parsed, and the prefix itself is not
        // compared. Text that is not a number counts as 0, and a key no longer than the prefix is
        // skipped.
        if (keyStr.Length > fieldKeyName.Length)
        {
          int.TryParse(keyStr.Substring(fieldKeyName.Length), out var res);
          maxKeyField = res > maxKeyField ? res : maxKeyField;
        }

        var valueStr = pair.Value.Value.Expression;
        if (valueStr.Length > fieldValueName.Length)
        {
          int.TryParse(valueStr.Substring(fieldValueName.Length), out var res);
          maxValueField = res > maxValueField ? res : maxValueField;
        }
      }

      key = fieldKeyName + (maxKeyField + 1);
      value = fieldValueName + (maxValueField + 1);
    }

    public override DictionaryWrapperDesigner CreateDesigner(DictionaryItemWrapper item)
    {
      return new DictionaryWrapperDesigner(_expressions, item, _allowNameEdit);
    }
  }
}
