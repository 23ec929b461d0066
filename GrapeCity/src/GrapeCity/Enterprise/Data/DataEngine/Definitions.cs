/*
 * Read-only definition objects describe a report's data needs as a tree. A Report or other Region
 * holds Content (field expressions plus child regions) and filters, while List, Tablix, DataSet
 * and Subreport add grouping, sorts, member trees, body rows and parameters. Most constructors
 * turn null collections into empty arrays, so most members can be read without null checks. Each
 * type has value equality and a matching XOR-based hash built on ArrayComparer, which compares
 * arrays element by element in order. Region equality runs through the virtual PropertiesEquals so
 * subclasses can extend it, and Content.IsApplicable offers a looser match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Data.DataEngine.Functions2;

namespace GrapeCity.Enterprise.Data.DataEngine.Definitions;


    /// <summary>
    /// Tests Expression against Values using Op. Values holds one or more operands, whose count the
    /// operator decides.
    /// </summary>
    public sealed class Filter : IEquatable<Filter>
    {
        public readonly ExpressionInfo Expression;

        public readonly FilterOperator Op;

        public readonly ExpressionInfo[] Values;

        public Filter(ExpressionInfo expression, FilterOperator op, ExpressionInfo[] values)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }

            // An empty array is rejected the same way as null, so Values always has at least one
            // element once constructed.
            if (values == null || values.Length == 0)
            {
                throw new ArgumentNullException("values");
            }

            Expression = expression;
            Op = op;
            Values = values;
        }

        public bool Equals(Filter other)
        {
            // Equal filters need equal expressions, the same operator and values that are equal
            // element by element in the same order, so [a, b] and [b, a] are not equal.
            if (other != null && object.Equals((object)Expression, (object)other.Expression) &&
                                 Op == other.Op)
            {
                return ArrayComparer.ArrEq<ExpressionInfo>(Values, other.Values);
            }

            return false;
        }

        public override bool Equals(object other)
        {
            return Equals(other as Filter);
        }

        public override int GetHashCode()
        {
            // The operator's enum number is XORed in, so Equal (0) adds nothing. EvalHashCode
            // ignores order, so [a, b] and [b, a] hash alike even though they are unequal, which
            // the hash contract allows.
            return ((Expression.GetHashCode() ^ (int)Op) ^ ArrayComparer.EvalHashCode(Values));
        }
    }

    /// <summary>
    /// Pairs a required expression with a direction. Equality and hash use both.
    /// </summary>
    public sealed class Sort : IEquatable<Sort>
    {
        public SortDirection Direction { get; private set; }

        public ExpressionInfo Expression { get; private set; }

        public Sort(ExpressionInfo expression, SortDirection direction)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }

            Expression = expression;
            Direction = direction;
        }

        public bool Equals(Sort other)
        {
            if (other != null && object.Equals((object)Expression, (object)other.Expression))
            {
                // Direction is compared boxed through object.Equals, which for two values of the
                // same enum gives the same result as a direct value comparison.
                return object.Equals((object)Direction, (object)other.Direction);
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Sort);
        }

        public override int GetHashCode()
        {
            return (Expression.GetHashCode() ^ (int)Direction);
        }
    }

    /// <summary>
    /// Groups by a list of expressions, with optional filters and a parent expression. The
    /// constructor makes Name non-null and both arrays non-null, so only Parent can be null.
    /// </summary>
    public sealed class Group : IEquatable<Group>
    {
        /// <summary>
        /// Empty passes nulls to the constructor, so it ends up with an empty name, empty arrays
        /// and no parent. Any group built the same way compares equal to it.
        /// </summary>
        public static readonly Group Empty = new Group(null, null as ExpressionInfo[], null);

        public readonly string Name;

        public readonly ExpressionInfo[] GroupExpressions;

        public readonly Filter[] Filters;

        public readonly ExpressionInfo Parent;

        public Group(string name, ExpressionInfo[] groupExpressions, Filter[] filters, ExpressionInfo parent = null)
        {
            Name = name ?? string.Empty;
            GroupExpressions = groupExpressions ?? Array.Empty<ExpressionInfo>();
            Filters = filters ?? Array.Empty<Filter>();
            Parent = parent;
        }

        /// <summary>
        /// Two parents that both report IsNullOrEmpty count as equal even when one is null and the
        /// other is not. GetHashCode gives 0 for such parents so that equal groups keep equal
        /// hashes.
        /// </summary>
        private static bool ParentEquals(ExpressionInfo parent, ExpressionInfo otherParent)
        {
            if (parent.IsNullOrEmpty() && otherParent.IsNullOrEmpty())
            {
                return true;
            }

            return object.Equals((object)parent, (object)otherParent);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Group);
        }

        public bool Equals(Group other)
        {
            // The checks run in this order: name, group expressions (in order), filters (in
            // order), then the parent rule above.
            if (other != null && object.Equals((object)Name, (object)other.Name) &&
                                 ArrayComparer.ArrEq<ExpressionInfo>(GroupExpressions, other.GroupExpressions) &&
                                 ArrayComparer.ArrEq<Filter>(Filters, other.Filters))
            {
                return ParentEquals(Parent, other.Parent);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return (((Name.GetHashCode() ^
                      ArrayComparer.EvalHashCode(GroupExpressions)) ^ ArrayComparer.EvalHashCode(Filters)) ^
                    (!Parent.IsNullOrEmpty() ? Parent.GetHashCode() : 0));
        }

        /// <summary>
        /// Serializers that honour ShouldSerialize-named methods skip GroupExpressions when it is
        /// empty. EditorBrowsable only hides these helpers from editor completion.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeGroupExpressions()
        {
            return GroupExpressions.Length != 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFilters()
        {
            return Filters.Length != 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeParent()
        {
            return !Parent.IsNullOrEmpty();
        }
    }

    /// <summary>
    /// Holds a list of field expressions and a list of nested regions. Both are copied with
    /// ToArray, so later changes to the caller's collections do not reach this object.
    /// </summary>
    public sealed class Content : IEquatable<Content>
    {
        /// <summary>
        /// A shared instance used as the default by Region, List and TablixMember when no content
        /// is given. Its IsEmpty is true.
        /// </summary>
        public static readonly Content Empty = new Content(Array.Empty<ExpressionInfo>(), Array.Empty<Region>());

        public readonly ExpressionInfo[] Fields;

        public readonly Region[] Regions;

        /// <summary>
        /// IgnoreDataMember keeps this computed flag out of data-contract serialization. It is true
        /// only when both arrays have zero length.
        /// </summary>
        [IgnoreDataMember]
        public bool IsEmpty
        {
            get
            {
                if (Fields.Length == 0)
                {
                    return Regions.Length == 0;
                }

                return false;
            }
        }

        public Content(IEnumerable<ExpressionInfo> fields, IEnumerable<Region> regions = null)
        {
            Fields = (fields ?? Enumerable.Empty<ExpressionInfo>()).ToArray();
            Regions = (regions ?? Enumerable.Empty<Region>()).ToArray();
        }

        public bool Equals(Content other)
        {
            if (other != null && ArrayComparer.ArrEq<ExpressionInfo>(Fields, other.Fields))
            {
                return ArrayComparer.ArrEq<Region>(Regions, other.Regions);
            }

            return false;
        }

        /// <summary>
        /// Looser than Equals. Fields must still match element by element, but child regions match
        /// through Region.IsApplicable, which ignores their filters and subclass members. For
        /// example, two Lists with the same name and content but different filters are applicable
        /// to each other yet not equal.
        /// </summary>
        internal bool IsApplicable(Content other)
        {
            if (other != null && ArrayComparer.ArrIsApplicable<ExpressionInfo>(Fields, other.Fields))
            {
                return ArrayComparer.ArrIsApplicable<Region>(Regions, other.Regions);
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Content);
        }

        public override int GetHashCode()
        {
            return (ArrayComparer.EvalHashCode(Fields) ^ ArrayComparer.EvalHashCode(Regions));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFields()
        {
            return Fields.Length != 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeRegions()
        {
            return Regions.Length != 0;
        }
    }

    /// <summary>
    /// Base for every region kind. Name may be null, Content defaults to Content.Empty and Filters
    /// is copied into a non-null array.
    /// </summary>
    public abstract class Region : IEquatable<Region>, IApplicable<Region>
    {
        public readonly string Name;

        public readonly Content Content;

        public readonly Filter[] Filters;

        protected Region(string name, IEnumerable<Filter> filters, Content content)
        {
            Name = name;
            Content = content ?? Content.Empty;
            Filters = (filters ?? Enumerable.Empty<Filter>()).ToArray();
        }

        /// <summary>
        /// Delegates to the virtual PropertiesEquals, so Equals called through a Region-typed
        /// variable still compares the subclass's extra members.
        /// </summary>
        public bool Equals(Region other)
        {
            return PropertiesEquals(other);
        }

        /// <summary>
        /// Requires the same runtime type and the same name, then checks the contents recursively.
        /// Filters are not consulted.
        /// </summary>
        public bool IsApplicable(Region other)
        {
            if (other == null)
            {
                return false;
            }

            if (GetType() != other.GetType())
            {
                return false;
            }

            if (string.Equals(Name, other.Name))
            {
                return Content.IsApplicable(other.Content);
            }

            return false;
        }

        protected virtual bool PropertiesEquals(Region other)
        {
            if (other == null)
            {
                return false;
            }

            // Requiring the exact same runtime type keeps equality symmetric. It also means
            // overrides can cast other to their own type once this base check has passed.
            if (GetType() != other.GetType())
            {
                return false;
            }

            if (string.Equals(Name, other.Name) && Content.Equals(other.Content))
            {
                return ArrayComparer.ArrEq<Filter>(Filters, other.Filters);
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Region);
        }

        public override int GetHashCode()
        {
            // Name may be null, so the empty string is hashed in its place. string.Equals treats
            // two null names as equal, which keeps the hash consistent with equality.
            return ((Name ?? string.Empty).GetHashCode() ^ Content.GetHashCode() ^
                    ArrayComparer.EvalHashCode(Filters));
        }

        /// <summary>
        /// Omits Content when serializing if it has neither fields nor regions.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeContent()
        {
            return !Content.IsEmpty;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeFilters()
        {
            return Filters.Length != 0;
        }
    }

    /// <summary>
    /// Adds no members. Because of the same-type rule, a SimpleRegion never equals a different
    /// region kind even when the name, content and filters match.
    /// </summary>
    public sealed class SimpleRegion : Region, IEquatable<SimpleRegion>
    {
        public SimpleRegion(string name, IEnumerable<Filter> filters, Content content)
            : base(name, filters, content)
        {
        }

        /// <summary>
        /// base.Equals binds to Region.Equals(Region), which dispatches to PropertiesEquals.
        /// </summary>
        public bool Equals(SimpleRegion other)
        {
            return base.Equals(other);
        }
    }

    /// <summary>
    /// A region with optional field names and parameters. FieldNames is stored as given and may
    /// stay null, while Parameters is copied into a non-null array.
    /// </summary>
    public sealed class DataSet : Region, IEquatable<DataSet>
    {
        public readonly string[] FieldNames;

        public readonly Parameter[] Parameters;

        public DataSet(string name, IEnumerable<Filter> filters, Content content, string[] fieldNames = null,
            IEnumerable<Parameter> parameters = null)
            : base(name, filters, content)
        {
            FieldNames = fieldNames;
            Parameters = (parameters ?? Enumerable.Empty<Parameter>()).ToArray();
        }

        public bool Equals(DataSet other)
        {
            return base.Equals(other);
        }

        protected override bool PropertiesEquals(Region other)
        {
            // The cast cannot fail, because base.PropertiesEquals has already confirmed that other
            // has the same runtime type, and && stops before the cast when it has not. ArrEq
            // treats two null FieldNames as equal and a null against an array as unequal.
            if (base.PropertiesEquals(other) && ArrayComparer.ArrEq<string>(FieldNames, ((DataSet)(object)other).FieldNames))
            {
                return ArrayComparer.ArrEq<Parameter>(Parameters, ((DataSet)(object)other).Parameters);
            }

            return false;
        }

        public override int GetHashCode()
        {
            // EvalHashCode enumerates its argument, so null FieldNames contribute 0 instead.
            return ((base.GetHashCode() ^ (FieldNames != null ? ArrayComparer.EvalHashCode(FieldNames) : 0)) ^ ArrayComparer.EvalHashCode(Parameters));
        }
    }

    /// <summary>
    /// A region with an optional grouping, a sort list, content repeated per group and a flag for
    /// empty groups.
    /// </summary>
    public sealed class List : Region, IEquatable<List>
    {
        /// <summary>
        /// EmitDefaultValue = true asks data-contract serialization to write Group even when it is
        /// null.
        /// </summary>
        [DataMember(EmitDefaultValue = true)] public readonly Group Group;

        public readonly Sort[] Sort;

        public readonly Content GroupContent;

        public readonly bool HandleEmptyGroups;

        public List(string name, Content content, IEnumerable<Filter> filters, Group group, IEnumerable<Sort> sort,
            Content groupContent, bool handleEmptyGroups = false)
            : base(name, filters, content)
        {
            Group = group;
            // A null sort sequence becomes an empty array here, unlike in the three-argument
            // constructor below.
            Sort = (sort ?? new Sort[0]).ToArray();
            GroupContent = groupContent ?? Content.Empty;
            HandleEmptyGroups = handleEmptyGroups;
        }

        /// <summary>
        /// This constructor leaves Group, Sort and GroupContent null, so the null checks in
        /// GetHashCode, ShouldSerializeSort and ShouldSerializeGroupContent are needed.
        /// </summary>
        public List(string name, Content content, IEnumerable<Filter> filters)
            : base(name, filters, content)
        {
        }

        public bool Equals(List other)
        {
            return base.Equals(other);
        }

        protected override bool PropertiesEquals(Region other)
        {
            if (!base.PropertiesEquals(other))
            {
                return false;
            }

            // The cast cannot fail because the base check above has already required the same
            // runtime type.
            List by = (List)(object)other;
            // object.Equals accepts a null Group on either side, and SequenceEqual accepts two
            // null Sort arrays, which the short constructor produces.
            if (object.Equals(Group, by.Group) && ArrayComparer.SequenceEqual(Sort, by.Sort))
            {
                // HandleEmptyGroups takes part in equality but not in GetHashCode. Equal lists
                // still hash alike, so the hash contract holds.
                return object.Equals(GroupContent, by.GroupContent) && HandleEmptyGroups == by.HandleEmptyGroups;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // The null fallbacks give 0 for the members that the short constructor leaves null,
            // since EvalHashCode cannot enumerate a null array.
            return base.GetHashCode() ^ (Group?.GetHashCode() ?? 0) ^
                   (Sort != null ? ArrayComparer.EvalHashCode(Sort) : 0) ^ (GroupContent?.GetHashCode() ?? 0);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeSort()
        {
            return Sort != null && Sort.Length != 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeGroupContent()
        {
            if (GroupContent != null)
            {
                return !GroupContent.IsEmpty;
            }

            return false;
        }
    }

    /// <summary>
    /// One node of a row or column hierarchy: an optional group, its sorts, header content and
    /// child members, nested to any depth. Equality and hashing recurse through Members via ArrEq
    /// and EvalHashCode.
    /// </summary>
    public sealed class TablixMember : IEquatable<TablixMember>
    {
        /// <summary>
        /// EmitDefaultValue = true writes Group even when it is null, as on List.
        /// </summary>
        [DataMember(EmitDefaultValue = true)] public readonly Group Group;

        public readonly Sort[] Sort;

        public readonly Content Header;

        public readonly TablixMember[] Members;

        public TablixMember(Group group, IEnumerable<Sort> sort, Content header, IEnumerable<TablixMember> members)
        {
            Group = group;
            Sort = (sort ?? new Sort[0]).ToArray();
            Header = header ?? Content.Empty;
            Members = (members ?? new TablixMember[0]).ToArray();
        }

        public bool Equals(TablixMember other)
        {
            if (other != null && object.Equals((object)Group, (object)other.Group) &&
                                 ArrayComparer.ArrEq<Sort>(Sort, other.Sort) && object.Equals((object)Header, (object)other.Header))
            {
                return ArrayComparer.ArrEq<TablixMember>(Members, other.Members);
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TablixMember);
        }

        public override int GetHashCode()
        {
            // Group may be null and then contributes 0. The other members are never null after
            // construction, so they are hashed directly.
            return ((((Group?.GetHashCode() ?? 0) ^ ArrayComparer.EvalHashCode(Sort)) ^ Header.GetHashCode()) ^
                    ArrayComparer.EvalHashCode(Members));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeSort()
        {
            return Sort.Length != 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeHeader()
        {
            return !Header.IsEmpty;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeMembers()
        {
            return Members.Length != 0;
        }
    }

    /// <summary>
    /// One body row of a Tablix, holding one Content per cell. Cells are compared in order.
    /// </summary>
    public sealed class TablixRow : IEquatable<TablixRow>
    {
        public readonly Content[] Cells;

        public TablixRow(IEnumerable<Content> cells)
        {
            Cells = (cells ?? Enumerable.Empty<Content>()).ToArray();
        }

        public bool Equals(TablixRow other)
        {
            if (other != null)
            {
                return ArrayComparer.ArrEq<Content>(Cells, other.Cells);
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TablixRow);
        }

        public override int GetHashCode()
        {
            return ArrayComparer.EvalHashCode(Cells);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeCells()
        {
            return Cells.Length != 0;
        }
    }

    /// <summary>
    /// A grid region built from column and row member trees, body rows of cell contents and
    /// region-level sorts. Each of these arrays defaults to empty.
    /// </summary>
    public sealed class Tablix : Region, IEquatable<Tablix>
    {
        public readonly TablixMember[] ColumnMembers;

        public readonly TablixMember[] RowMembers;

        public readonly TablixRow[] Body;

        public readonly Sort[] Sorts;

        public Tablix(string name, IEnumerable<Filter> filters, IEnumerable<TablixMember> columnMembers,
            IEnumerable<TablixMember> rowMembers, Content content, IEnumerable<TablixRow> body,
            IEnumerable<Sort> sorts = null)
            : base(name, filters, content)
        {
            ColumnMembers = (columnMembers ?? new TablixMember[0]).ToArray();
            RowMembers = (rowMembers ?? new TablixMember[0]).ToArray();
            Body = (body ?? new TablixRow[0]).ToArray();
            Sorts = (sorts ?? new Sort[0]).ToArray();
        }

        public bool Equals(Tablix other)
        {
            return base.Equals(other);
        }

        protected override bool PropertiesEquals(Region other)
        {
            if (!base.PropertiesEquals(other))
            {
                return false;
            }

            Tablix by = (Tablix)(object)other;
            // Runs after the base checks of name, content and filters, then compares column
            // members, row members, body rows and sorts, each in order.
            if (ArrayComparer.ArrEq<TablixMember>(ColumnMembers, by.ColumnMembers) &&
                ArrayComparer.ArrEq<TablixMember>(RowMembers, by.RowMembers) &&
                ArrayComparer.ArrEq<TablixRow>(Body, by.Body))
            {
                return ArrayComparer.ArrEq<Sort>(Sorts, by.Sorts);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return (((((base.GetHashCode() ^
                        ArrayComparer.EvalHashCode(ColumnMembers)) ^ ArrayComparer.EvalHashCode(RowMembers)) ^
                      ArrayComparer.EvalHashCode(Body)) ^ ArrayComparer.EvalHashCode(Sorts)));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeColumnMembers()
        {
            return ColumnMembers.Length != 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeRowMembers()
        {
            return RowMembers.Length != 0;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeBody()
        {
            return Body.Length != 0;
        }
    }

    /// <summary>
    /// A region that never has filters. The one-argument constructor gives it the name "report".
    /// </summary>
    public sealed class Report : Region, IEquatable<Report>
    {
        public Report(string name, Content content)
            : base(name, Enumerable.Empty<Filter>(), content)
        {
        }

        public Report(Content content)
            : this("report", content)
        {
        }

        public bool Equals(Report other)
        {
            return base.Equals(other);
        }
    }

    /// <summary>
    /// Binds a name to a value expression. Name must be non-null and non-empty, otherwise
    /// ArgumentNullException is thrown; Value may be null and then contributes 0 to the hash.
    /// </summary>
    public sealed class Parameter : IEquatable<Parameter>
    {
        public readonly string Name;

        public readonly ExpressionInfo Value;

        public Parameter(string name, ExpressionInfo value)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            Name = name;
            Value = value;
        }

        public bool Equals(Parameter other)
        {
            return other != null && object.Equals((object)Name, (object)other.Name) && object.Equals((object)Value, (object)other.Value);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Parameter);
        }

        public override int GetHashCode()
        {
            return (Name.GetHashCode() ^ ((Value != null) ? Value.GetHashCode() : 0));
        }
    }

    /// <summary>
    /// Embeds another Report together with parameters. The report is required and the filters are
    /// always empty.
    /// </summary>
    public sealed class Subreport : Region, IEquatable<Subreport>
    {
        public readonly Report Report;

        public readonly Parameter[] Parameters;

        /// <summary>
        /// Wraps the field list in a Content with no regions and forwards to the main constructor,
        /// so the null check on report still applies.
        /// </summary>
        public Subreport(string name, Report report, IEnumerable<Parameter> parameters,
            IEnumerable<ExpressionInfo> fields)
            : this(name, report, parameters, new Content(fields))
        {
        }

        public Subreport(string name, Report report, IEnumerable<Parameter> parameters, Content content)
            : base(name, Enumerable.Empty<Filter>(), content)
        {
            if (report == null)
            {
                throw new ArgumentNullException("report");
            }

            Report = report;
            Parameters = (parameters ?? Enumerable.Empty<Parameter>()).ToArray();
        }

        public bool Equals(Subreport other)
        {
            return base.Equals(other);
        }

        protected override bool PropertiesEquals(Region other)
        {
            if (!base.PropertiesEquals(other))
            {
                return false;
            }

            Subreport by = (Subreport)(object)other;
            // Report is never null after construction, so it is compared directly. Report equality
            // in turn recurses through its own content.
            return Report.Equals(by.Report) && ArrayComparer.ArrEq<Parameter>(Parameters, by.Parameters);
        }

        public override int GetHashCode()
        {
            return ((base.GetHashCode() ^ Report.GetHashCode()) ^ ArrayComparer.EvalHashCode(Parameters));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ShouldSerializeParameters()
        {
            return Parameters.Length != 0;
        }
    }

    /// <summary>
    /// The explicit numbers fix each operator's int value, which Filter.GetHashCode XORs into its
    /// hash. Renumbering an operator changes the hashes of filters that use it.
    /// </summary>
    public enum FilterOperator
    {
        Equal = 0,
        Like = 1,
        NotEqual = 2,
        GreaterThan = 3,
        GreaterThanOrEqual = 4,
        LessThan = 5,
        LessThanOrEqual = 6,
        TopN = 7,
        BottomN = 8,
        TopPercent = 9,
        BottomPercent = 10,
        In = 11,
        Between = 12,
        NotBetween = 13,
        NotLike = 14,
        BetweenExclusive = 15
    }

    /// <summary>
    /// Sort.GetHashCode XORs in these values, so Ascending (0) adds nothing to the hash.
    /// </summary>
    public enum SortDirection
    {
        Ascending = 0,
        Descending = 1
    }
