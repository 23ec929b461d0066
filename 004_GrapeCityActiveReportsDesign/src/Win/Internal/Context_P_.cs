namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils;

  /// <summary>
  /// Immutable triple of usage, name and value; every constructor path runs the three-argument
  /// constructor, so no instance can hold an undefined usage or a null name or value.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class HelpContextAttribute
  {
    /// <summary>
    /// Name used by the single-string constructor, so attributes built that way are found by
    /// this["keyword"] in HelpContextAttributeCollection.
    /// </summary>
    internal const string Keyword = "keyword";
    internal const string Topic = "topic";
    private readonly ContextAttributeUsage usage;
    private readonly string name;
    private readonly string value;

    /// <summary>
    /// Initializes a new instance of the <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContextAttribute" /> as a copy of the specified attribute.
    /// </summary>
    public HelpContextAttribute(HelpContextAttribute attribute)
      : this(attribute.Usage, attribute.Name, attribute.Value)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContextAttribute" />.
    /// </summary>
    /// <param name="value">The value that will be associated with the attribute. This attribute represents the &lt;keyword&gt; element of the associated help topic.</param>
    public HelpContextAttribute(string value)
      : this(ContextAttributeUsage.UsageLookupF1, "keyword", value)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContextAttribute" />.
    /// </summary>
    /// <param name="usage">A <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils.ContextAttributeUsage" /> that indicates what type of consumer will use the context attribute.</param>
    /// <param name="name">The name of the context attribute.</param>
    /// <param name="value">The value that will be associated with the attribute.</param>
    public HelpContextAttribute(ContextAttributeUsage usage, string name, string value)
    {
      // Enum.IsDefined rejects any integer cast to ContextAttributeUsage that is not a declared
      // member, so a stray value like (ContextAttributeUsage)99 fails here and not later in a help
      // lookup.
      if (!Enum.IsDefined(typeof(ContextAttributeUsage), (object)usage))
        throw new ArgumentOutOfRangeException(nameof (usage));
      // An empty name or value passes these checks; only null is refused.
      if (name == null)
        throw new ArgumentNullException(nameof (name));
      if (value == null)
        throw new ArgumentNullException(nameof (value));
      // Fields are assigned only after every check passes, so a failed construction never leaves a
      // partly filled attribute.
      this.usage = usage;
      this.name = name;
      this.value = value;
    }

    /// <summary>
    /// Returns the <see cref="T:GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils.ContextAttributeUsage" /> that indicates what types of consumers will use this context attribute.
    /// </summary>
    public ContextAttributeUsage Usage => this.usage;

    /// <summary>
    /// Returns the name of the context attribute.
    /// </summary>
    public string Name => this.name;

    /// <summary>
    /// Returns the value that is associated with the context attribute.
    /// </summary>
    public string Value => this.value;
  }

  /// <summary>
  /// Read-only only through the base class interface; Add, Insert, Remove and AddRange below still
  /// change the inner list, and duplicates and null entries are accepted.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class HelpContextAttributeCollection : ReadOnlyCollectionBase
  {
    /// <summary>Initializes a new instance of the <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContextAttributeCollection" /> class.</summary>
    public HelpContextAttributeCollection()
    {
    }

    /// <summary>
    /// Returns the <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContextAttribute" /> at the specified index.
    /// </summary>
    public HelpContextAttribute this[int index] => this.InnerList[index] as HelpContextAttribute;

    /// <summary>
    /// Returns the <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContextAttribute" /> with the specified name, or null if no <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContextAttribute" /> in the collection has that name.
    /// </summary>
    public HelpContextAttribute this[string name]
    {
      get
      {
        // The foreach casts each stored item to HelpContextAttribute, so a non-attribute item put
        // in through AddRange throws InvalidCastException here.
        foreach (HelpContextAttribute attribute in this.InnerList)
        {
          // Skips null entries, which Add and Insert allow, and compares names with ordinal,
          // case-sensitive string equality; the first match wins when names repeat, and a null
          // name returns null.
          if (attribute != null && attribute.Name == name)
            return attribute;
        }
        // A missing name yields null, not an exception, so callers must check the result.
        return null;
      }
    }

    /// <summary>
    /// Determines whether the specified attribute is in the collection.
    /// </summary>
    /// <param name="attribute">The attribute object to check.</param>
    public bool Contains(HelpContextAttribute attribute) => this.InnerList.Contains((object) attribute);

    /// <summary>
    /// Searches for the specified <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContextAttribute" /> and returns the zero-based index of the first occurrence within the collection.
    /// </summary>
    /// <param name="attribute">The attribute to locate in the collection.</param>
    public int IndexOf(HelpContextAttribute attribute) => this.InnerList.IndexOf((object) attribute);

    /// <summary>Adds a <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContextAttribute" /> object to the end of the collection.</summary>
    /// <param name="attribute">The attribute to be added to the end of the collection.</param>
    public int Add(HelpContextAttribute attribute) => this.InnerList.Add((object) attribute);

    /// <summary>
    /// Inserts a <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContextAttribute" /> into the collection at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which the attribute should be inserted.</param>
    /// <param name="attribute">The attribute to insert into the collection.</param>
    public void Insert(int index, HelpContextAttribute attribute) => this.InnerList.Insert(index, (object) attribute);

    /// <summary>
    /// Removes the first occurrence of a specific <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContextAttribute" /> from the collection.
    /// </summary>
    /// <param name="attribute">The specific attribute to remove from the collection.</param>
    public void Remove(HelpContextAttribute attribute) => this.InnerList.Remove((object) attribute);

    /// <summary>
    /// Adds a collection of <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContextAttribute" /> objects to the end of the collection.
    /// </summary>
    /// <param name="attributes">A collection of attributes.</param>
    public void AddRange(ICollection attributes) => this.InnerList.AddRange(attributes);
  }

  /// <summary>
  /// Same mutable list pattern as HelpContextAttributeCollection but holding HelpContext items,
  /// with no lookup by name and no AddRange.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal sealed class HelpContextBagCollection : ReadOnlyCollectionBase
  {
    /// <summary>Initializes a new instance of the <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContextBagCollection" /> class.</summary>
    public HelpContextBagCollection()
    {
    }

    /// <summary>
    /// Returns the <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContext" /> at the specified index.
    /// </summary>
    public HelpContext this[int index] => this.InnerList[index] as HelpContext;

    /// <summary>
    /// Determines whether the specified bag is in the collection.
    /// </summary>
    /// <param name="bag">The bag object to check.</param>
    public bool Contains(HelpContext bag) => this.InnerList.Contains((object) bag);

    /// <summary>
    /// Searches for the specified <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContext" /> and returns the zero-based index of the first occurrence within the collection.
    /// </summary>
    /// <param name="bag">The bag to locate in the collection.</param>
    public int IndexOf(HelpContext bag) => this.InnerList.IndexOf((object) bag);

    /// <summary>Adds a <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContext" /> object to the end of the collection.</summary>
    /// <param name="bag">The bag to be added to the end of the collection.</param>
    public int Add(HelpContext bag) => this.InnerList.Add((object) bag);

    /// <summary>
    /// Inserts a <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContext" /> into the collection at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index at which the bag should be inserted.</param>
    /// <param name="bag">The bag to insert into the collection.</param>
    public void Insert(int index, HelpContext bag) => this.InnerList.Insert(index, (object) bag);

    /// <summary>
    /// Removes the first occurrence of a specific <see cref="T:GrapeCity.ActiveReports.Design.Win.Internal.HelpContext" /> from the collection.
    /// </summary>
    /// <param name="bag">The specific bag to remove from the collection.</param>
    public void Remove(HelpContext bag) => this.InnerList.Remove((object) bag);
  }
}
