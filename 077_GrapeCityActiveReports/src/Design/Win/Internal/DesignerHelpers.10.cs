/*
 * Holds shared constants and a reflection-based deep copier for DesignerHelpers: twip factors,
 * patterns that find field, parameter, global and user references in expression text, and length
 * bounds. The copier starts at Copy, which makes a reference-identity map. InternalCopy
 * shallow-clones each object and records the clone in that map before descending. It then replaces
 * non-primitive fields, array elements and base-class private fields with recursive copies, so
 * shared or cyclic references come out as one clone.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  internal static partial class DesignerHelpers
  {
    private static readonly string[] DataRegionCris = new string[2]
    {
      "BandedList",
      "Calendar"
    };
    /// <summary>
    /// Twips per centimetre and per inch are computed once through the report model's own Length
    /// parsing, so conversions agree with its unit definitions.
    /// </summary>
    private static readonly float TwipsInCentimeter = new global::GrapeCity.ActiveReports.PageReportModel.Length("1cm").ToTwips();
    private static readonly float TwipsInInch = new global::GrapeCity.ActiveReports.PageReportModel.Length("1in").ToTwips();
    private static global::System.Collections.Specialized.StringCollection EmptyStringCollection = new global::System.Collections.Specialized.StringCollection();
    /// <summary>
    /// These characters have special meaning in the bracketed short syntax: backslash escapes,
    /// square brackets delimit a name, @ marks a parameter and &amp; marks a global.
    /// </summary>
    private static readonly string EscapingSymbols = "\\[]@&";
    /// <summary>
    /// Matches only a whole string of the form Fields!Name.Value, case-insensitive, with spaces
    /// allowed around ! and the dot. For example "fields ! Amount . value" yields Field Amount,
    /// while "Fields!Amount.Value + 1" fails because of the ^ and $ anchors.
    /// </summary>
    private static readonly global::System.Text.RegularExpressions.Regex ShortFieldsPattern = new global::System.Text.RegularExpressions.Regex("^((Fields)(\\s*!\\s*)(?<Field>[\\w]+)(\\s*\\.\\s*)(Value)){1}$", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase | global::System.Text.RegularExpressions.RegexOptions.ExplicitCapture | global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    /// <summary>
    /// The whole-string form Fields.Item("Name").Value.
    /// </summary>
    private static readonly global::System.Text.RegularExpressions.Regex FieldsCollectionLongPattern = new global::System.Text.RegularExpressions.Regex("^((Fields)(\\s*\\.\\s*Item\\s*\\(\\s*\"\\s*)(?<Field>[\\w]+)(\\s*\"\\s*\\))(\\s*\\.\\s*)(Value)){1}$", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase | global::System.Text.RegularExpressions.RegexOptions.ExplicitCapture | global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    /// <summary>
    /// The whole-string form Fields("Name").Value.
    /// </summary>
    private static readonly global::System.Text.RegularExpressions.Regex FieldsCollectionShortPattern = new global::System.Text.RegularExpressions.Regex("^((Fields)(\\s*\\(\\s*\"\\s*)(?<Field>[\\w]+)(\\s*\"\\s*\\))(\\s*\\.\\s*)(Value)){1}$", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase | global::System.Text.RegularExpressions.RegexOptions.ExplicitCapture | global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    /// <summary>
    /// The three forms differ in the character after Fields (!, . or (), so at most one of them
    /// matches a given string.
    /// </summary>
    private static readonly global::System.Collections.Generic.List<global::System.Text.RegularExpressions.Regex> FieldsPatterns = new global::System.Collections.Generic.List<global::System.Text.RegularExpressions.Regex>((global::System.Collections.Generic.IEnumerable<global::System.Text.RegularExpressions.Regex>)new global::System.Text.RegularExpressions.Regex[3]
    {
      ShortFieldsPattern,
      FieldsCollectionLongPattern,
      FieldsCollectionShortPattern
    });
    /// <summary>
    /// This pattern is unanchored, so it finds each Fields or Parameters reference inside a larger
    /// expression, and ExpressionType tells which one. After ! the name runs up to a dot, bracket,
    /// bar or space; after a quote it is the quoted text, which may hold doubled quotes. The
    /// reference must end in Value. For "Fields!Price.Value * Parameters!Rate.Value" this gives two
    /// matches: Fields with Price, and Parameters with Rate.
    /// </summary>
    private static readonly global::System.Text.RegularExpressions.Regex _fieldsAndParametersRegularExpression = new global::System.Text.RegularExpressions.Regex("(?<Expression>((?<ExpressionType>(Fields|Parameters))[\\W]+(?:Item[^\"]+[\"])?(?<Field>(?(?<=!)([^(\\.|\\() ]+)|(?<=\")([^\"](\"\")?)+))((([\\W]+Properties)?[(\" ]+Value[)\" ]+)|([\\W]+Value))))+", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase | global::System.Text.RegularExpressions.RegexOptions.ExplicitCapture | global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    /// <summary>
    /// Matches Globals!Name anywhere in the text, with optional spaces around the !.
    /// </summary>
    private static readonly global::System.Text.RegularExpressions.Regex _globalsShortRegularExpression = new global::System.Text.RegularExpressions.Regex("(?<Expression>((?<ExpressionType>(Globals))(\\s*!\\s*)(?<Field>[\\w]+)))+", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase | global::System.Text.RegularExpressions.RegexOptions.ExplicitCapture | global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    /// <summary>
    /// Matches the Globals("Name") form; unlike the Fields patterns, no .Value suffix is expected.
    /// </summary>
    private static readonly global::System.Text.RegularExpressions.Regex _globalsBracesRegularExpression = new global::System.Text.RegularExpressions.Regex("(?<Expression>((?<ExpressionType>(Globals))(\\s*\\(\\s*\"\\s*)(?<Field>[\\w]+)(\\s*\"\\s*\\))))+", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase | global::System.Text.RegularExpressions.RegexOptions.ExplicitCapture | global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    private static readonly global::System.Text.RegularExpressions.Regex _globalsItemRegularExpression = new global::System.Text.RegularExpressions.Regex("(?<Expression>((?<ExpressionType>(Globals))(\\s*\\.\\s*Item\\s*\\(\\s*\"\\s*)(?<Field>[\\w]+)(\\s*\"\\s*\\))))+", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase | global::System.Text.RegularExpressions.RegexOptions.ExplicitCapture | global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    /// <summary>
    /// The name is limited to UserID or Language, as in User!UserID or User.Item("Language").
    /// </summary>
    private static readonly global::System.Text.RegularExpressions.Regex _userRegularExpression = new global::System.Text.RegularExpressions.Regex("(?<Expression>((?<ExpressionType>(User))[\\W]+(?:Item[\\W]+)?(?<Field>(UserID|Language))))+", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase | global::System.Text.RegularExpressions.RegexOptions.ExplicitCapture | global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    /// <summary>
    /// Matches bracketed field names such as [Amount]. It skips a [ escaped by a backslash, and any
    /// bracket starting with @ or &amp;, which the next two patterns take. A backslash keeps the
    /// next character inside the name, so [Unit\]Price] yields Unit\]Price with the backslash left
    /// in.
    /// </summary>
    private static readonly global::System.Text.RegularExpressions.Regex _shortenedFieldsRegularExpression = new global::System.Text.RegularExpressions.Regex("((?<!\\\\)\\[(?<Field>(?![@&])([\\\\].|[^\\]])+)\\])+", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase | global::System.Text.RegularExpressions.RegexOptions.ExplicitCapture | global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    private static readonly global::System.Text.RegularExpressions.Regex _shortenedParametersRegularExpression = new global::System.Text.RegularExpressions.Regex("(\\[@(?<Field>([\\\\].|[^\\]])+)\\])+", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase | global::System.Text.RegularExpressions.RegexOptions.ExplicitCapture | global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    /// <summary>
    /// Matches bracketed globals such as [&amp;ReportName]; only word characters and spaces are
    /// allowed, with no escapes.
    /// </summary>
    private static readonly global::System.Text.RegularExpressions.Regex _shortenedGlobalsRegularExpression = new global::System.Text.RegularExpressions.Regex("(\\[&(?<Field>[\\w ]+)\\])+", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase | global::System.Text.RegularExpressions.RegexOptions.ExplicitCapture | global::System.Text.RegularExpressions.RegexOptions.Compiled | global::System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    private static readonly global::GrapeCity.ActiveReports.PageReportModel.Length LengthMin = global::GrapeCity.ActiveReports.PageReportModel.Length.Zero;
    private static readonly global::GrapeCity.ActiveReports.PageReportModel.Length LengthMax = new global::GrapeCity.ActiveReports.PageReportModel.Length("160in");
    private static class ObjectCopier
    {
      /// <summary>
      /// MemberwiseClone is protected on object, so it is reached through reflection with
      /// NonPublic. It creates the clone without running any constructor.
      /// </summary>
      private static readonly global::System.Reflection.MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic);
      /// <summary>
      /// Strings count as primitive because they are immutable and can be shared. Enums, decimal
      /// and DateTime are not primitive under Type.IsPrimitive, so they are boxed and cloned like
      /// any other object.
      /// </summary>
      public static bool IsPrimitive(global::System.Type type)
      {
        if (type == typeof(string))
          return true;
        return type.IsValueType & type.IsPrimitive;
      }
      /// <summary>
      /// Each call gets its own map, so two distinct objects that compare equal are still cloned
      /// separately. Every non-null value passed down, the root included, is shown to skip, and any
      /// value it flags becomes null in the copy.
      /// </summary>
      public static object Copy(object source, global::System.Func<object, bool> skip = null)
      {
        return InternalCopy(source, (global::System.Collections.Generic.IDictionary<object, object>) new global::System.Collections.Generic.Dictionary<object, object>((global::System.Collections.Generic.IEqualityComparer<object>) new global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerHelpers.ObjectCopier.ReferenceComparer()), skip);
      }
      /// <summary>
      /// Skipped and primitive values return before the map is read. A value already in the map
      /// returns its existing clone. Delegate fields, such as event handlers, become null.
      /// </summary>
      private static object InternalCopy(object source, global::System.Collections.Generic.IDictionary<object, object> visited, global::System.Func<object, bool> skip)
      {
        if (source == null)
          return null;
        if (skip != null && skip(source))
          return null;
        global::System.Type type = source.GetType();
        if (IsPrimitive(type))
          return source;
        if (visited.ContainsKey(source))
          return visited[source];
        if (typeof(global::System.Delegate).IsAssignableFrom(type))
          return null;
        object clone;
        clone = CloneMethod.Invoke(source, (object[])null);
        // Recording the clone before its fields are walked is what stops cycles. With A.Child = B
        // and B.Parent = A, copying A records A' and copying B records B'; B.Parent is then found
        // in the map, so B'.Parent is A'.
        visited.Add(source, clone);
        // Arrays of primitives or strings are already complete after the shallow clone; other
        // arrays have each element replaced in place.
        if (type.IsArray && !IsPrimitive(type.GetElementType()))
        {
          global::System.Array clonedArray = (global::System.Array)clone;
          ArrayWalker.ForEach(clonedArray, (global::System.Action<global::System.Array, int[]>)((global::System.Array array, int[] indices) =>
          {
            array.SetValue(InternalCopy(clonedArray.GetValue(indices), visited, skip), indices);
          }));
        }
        // With Instance, GetFields returns the type's own fields and inherited non-private ones,
        // but not base classes' private fields; the next call copies those.
        CopyFields(source, visited, clone, type, skip, global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.FlattenHierarchy);
        RecursiveCopyBaseTypePrivateFields(source, visited, clone, type, skip);
        // Whatever the field copy produced for the site is overwritten with the source's own
        // ISite, so the clone is sited where the original is.
        if (source is global::System.ComponentModel.IComponent && clone is global::System.ComponentModel.IComponent)
          ((global::System.ComponentModel.IComponent)clone).Site = ((global::System.ComponentModel.IComponent)source).Site;
        return clone;
      }
      /// <summary>
      /// Recurses to the root type first and copies on the way back, so the base-most private
      /// fields are set first. Only private fields are taken at each level, since the first
      /// CopyFields pass already handled the rest. The recursion ends at object, whose BaseType is
      /// null.
      /// </summary>
      private static void RecursiveCopyBaseTypePrivateFields(object source, global::System.Collections.Generic.IDictionary<object, object> visited, object target, global::System.Type type, global::System.Func<object, bool> skip)
      {
        if (type.BaseType != (global::System.Type)null)
        {
          RecursiveCopyBaseTypePrivateFields(source, visited, target, type.BaseType, skip);
          CopyFields(source, visited, target, type.BaseType, skip, global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.NonPublic, (global::System.Func<global::System.Reflection.FieldInfo, bool>)((global::System.Reflection.FieldInfo field) => {
            return field.IsPrivate;
          }));
        }
      }
      /// <summary>
      /// Primitive and string fields are left alone because MemberwiseClone already copied them.
      /// Every other field is overwritten with the result of InternalCopy, which can be null.
      /// </summary>
      private static void CopyFields(object source, global::System.Collections.Generic.IDictionary<object, object> visited, object target, global::System.Type type, global::System.Func<object, bool> skip, global::System.Reflection.BindingFlags flags = global::System.Reflection.BindingFlags.Instance | global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.NonPublic | global::System.Reflection.BindingFlags.FlattenHierarchy, global::System.Func<global::System.Reflection.FieldInfo, bool> filter = null)
      {
        global::System.Reflection.FieldInfo fieldInfo;

        global::System.Reflection.FieldInfo[] fields = type.GetFields(flags);
        for (int i = 0; i < fields.Length; i++)
        {
          fieldInfo = fields[i];
          if (filter == null || filter(fieldInfo))
          {
            if (!IsPrimitive(fieldInfo.FieldType))
            {
              object obj = InternalCopy(fieldInfo.GetValue(source), visited, skip);
              fieldInfo.SetValue(target, obj);
            }
          }
        }
      }
      public static T Copy<T>(T source)
      {
        return (T)Copy((object)source);
      }
      internal class ReferenceComparer : global::System.Collections.Generic.EqualityComparer<object>
      {
        public override bool Equals(object x, object y)
        {
          return x == y;
        }
        public override int GetHashCode(object obj)
        {
          if (obj == null)
            return 0;
          return obj.GetHashCode();
        }
      }
      internal static class ArrayWalker
      {
        /// <summary>
        /// An empty array returns at once, because the cursor's all-zero start would be out of
        /// range. Otherwise action runs once for each index tuple.
        /// </summary>
        public static void ForEach(global::System.Array array, global::System.Action<global::System.Array, int[]> action)
        {
          if (array.LongLength == 0L)
            return;
          global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerHelpers.ObjectCopier.ArrayPositionCursor cursor = new global::GrapeCity.ActiveReports.Design.Win.Internal.DesignerHelpers.ObjectCopier.ArrayPositionCursor(array);
          do
          {
            action(array, cursor.Position);
          }
          while (cursor.Step());
        }
      }
      internal class ArrayPositionCursor
      {
        public int[] Position;
        private int[] maxLengths;
        public ArrayPositionCursor(global::System.Array array)
        {
          maxLengths = new int[array.Rank];
          for (int index = 0; index < array.Rank; ++index)
            maxLengths[index] = array.GetLength(index) - 1;
          Position = new int[array.Rank];
        }
        public bool Step()
        {
          // Increments the lowest dimension that can still grow and resets the dimensions below it
          // to zero. For a 2 by 3 array, maxLengths is [1, 2] and positions run [0,0], [1,0],
          // [0,1], [1,1], [0,2], [1,2], after which Step returns false.
          for (int dimension = 0; dimension < Position.Length; ++dimension)
          {
            if (Position[dimension] < maxLengths[dimension])
            {
              ++Position[dimension];
              for (int lower = 0; lower < dimension; ++lower)
                Position[lower] = 0;
              return true;
            }
          }
          return false;
        }
      }
    }
    private delegate void BorderPointCalculator(global::System.Drawing.Point from, global::System.Drawing.Point to, out global::System.Drawing.Point fromPoint, out global::System.Drawing.Point toPoint);
    internal delegate T ValueFactory<T>(string value);
    private delegate string ExpressionValueGenerator(string value);
    private enum ExpressionKind
    {
      Fields,
      Parameters,
    }
    /// <summary>
    /// The corners are listed clockwise from the top left.
    /// </summary>
    private enum Corner
    {
      TopLeft,
      TopRight,
      BottomRight,
      BottomLeft,
    }
  }
}
