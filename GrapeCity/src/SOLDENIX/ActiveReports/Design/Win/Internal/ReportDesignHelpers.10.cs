/*
 * Declares shared constants, patterns, enums and delegates of ReportDesignHelpers, plus a
 * reflection-based deep copier. The regular expressions find field, parameter, global and user
 * references in the long syntax (Fields!Name.Value, Globals("Name")) and in the bracket shortcut
 * syntax ([Name], [@Name], [&Name]), putting the name in a Field group. DeepCopyHelper clones an
 * object graph with MemberwiseClone and then replaces each non-primitive field and array element
 * with its own copy, tracking visited objects by reference so shared and cyclic references keep
 * their shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static partial class ReportDesignHelpers
	{
		#region Private static fields

		private static readonly string[] DataRegionCris = { "BandedList", "Calendar" };

		private static readonly float TwipsInCentimeter = new GrapeCity.ActiveReports.PageReportModel.Length("1cm").ToTwips();
		private static readonly float TwipsInInch = new GrapeCity.ActiveReports.PageReportModel.Length("1in").ToTwips();

		private static System.Collections.Specialized.StringCollection EmptyStringCollection = new System.Collections.Specialized.StringCollection();

		/// <summary>
		/// Characters with meaning in the bracket syntax: backslash escapes, brackets delimit, @
		/// marks a parameter and &amp; a global, as the shortened patterns below show.
		/// </summary>
		private static readonly string EscapingSymbols = @"\[]@&";

		/// <summary>
		/// Matches only a whole expression of the form Fields!Name.Value, in any case, with
		/// optional spaces around ! and the dot; Field takes word characters only, so Fields!Unit
		/// Price.Value fails.
		/// </summary>
		private static readonly Regex ShortFieldsPattern = new Regex(@"^((Fields)(\s*!\s*)(?<Field>[\w]+)(\s*\.\s*)(Value)){1}$", RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		/// <summary>
		/// The same for Fields.Item("Name").Value, and the next pattern for Fields("Name").Value
		/// without Item; e.g. fields . item ( "Qty" ).value gives Qty.
		/// </summary>
		private static readonly Regex FieldsCollectionLongPattern = new Regex(@"^((Fields)(\s*\.\s*Item\s*\(\s*""\s*)(?<Field>[\w]+)(\s*""\s*\))(\s*\.\s*)(Value)){1}$", RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		private static readonly Regex FieldsCollectionShortPattern = new Regex(@"^((Fields)(\s*\(\s*""\s*)(?<Field>[\w]+)(\s*""\s*\))(\s*\.\s*)(Value)){1}$", RegexOptions.Compiled | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

		private static readonly List<Regex> FieldsPatterns = new List<Regex>(new[] { ShortFieldsPattern, FieldsCollectionLongPattern, FieldsCollectionShortPattern });

		/// <summary>
		/// Finds Fields or Parameters references anywhere in text. After ! the name runs up to a
		/// space, dot, parenthesis or |; after a quote it runs to the closing quote, allowing
		/// doubled quotes. A trailing .Value or ("Value") form is required, e.g.
		/// Parameters("Year").Value gives ExpressionType Parameters and Field Year.
		/// </summary>
		private static readonly Regex _fieldsAndParametersRegularExpression =
			new Regex(@"(?<Expression>((?<ExpressionType>(Fields|Parameters))[\W]+(?:Item[^""]+[""])?(?<Field>(?(?<=!)([^(\.|\() ]+)|(?<="")([^""]("""")?)+))((([\W]+Properties)?[("" ]+Value[)"" ]+)|([\W]+Value))))+",
				RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		/// <summary>
		/// This and the next two match Globals!Name, Globals("Name") and Globals.Item("Name")
		/// anywhere in text, e.g. Globals!PageNumber gives PageNumber.
		/// </summary>
		private static readonly Regex _globalsShortRegularExpression =
			new Regex(@"(?<Expression>((?<ExpressionType>(Globals))(\s*!\s*)(?<Field>[\w]+)))+",
				RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);
		private static readonly Regex _globalsBracesRegularExpression =
			new Regex(@"(?<Expression>((?<ExpressionType>(Globals))(\s*\(\s*""\s*)(?<Field>[\w]+)(\s*""\s*\))))+",
				RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);
		private static readonly Regex _globalsItemRegularExpression =
			new Regex(@"(?<Expression>((?<ExpressionType>(Globals))(\s*\.\s*Item\s*\(\s*""\s*)(?<Field>[\w]+)(\s*""\s*\))))+",
				RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		private static readonly Regex _userRegularExpression =
			new Regex(@"(?<Expression>((?<ExpressionType>(User))[\W]+(?:Item[\W]+)?(?<Field>(UserID|Language))))+",
				RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		/// <summary>
		/// Matches [Name] not preceded by a backslash and not starting with @ or &amp;; a backslash
		/// escapes the next character, so [a\]b] captures a\]b with the escape kept.
		/// </summary>
		private static readonly Regex _shortenedFieldsRegularExpression =
			new Regex(@"((?<!\\)\[(?<Field>(?![@&])([\\].|[^\]])+)\])+",
				RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);
		private static readonly Regex _shortenedParametersRegularExpression =
			new Regex(@"(\[@(?<Field>([\\].|[^\]])+)\])+",
				RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);
		/// <summary>
		/// The name may hold only word characters and spaces, e.g. [&amp;Page Number].
		/// </summary>
		private static readonly Regex _shortenedGlobalsRegularExpression =
			new Regex(@"(\[&(?<Field>[\w ]+)\])+",
				RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		private static readonly GrapeCity.ActiveReports.PageReportModel.Length LengthMin = global::GrapeCity.ActiveReports.PageReportModel.Length.Zero;
		private static readonly GrapeCity.ActiveReports.PageReportModel.Length LengthMax = new GrapeCity.ActiveReports.PageReportModel.Length("160in");

		#endregion

		/// <summary>
		/// Strings and primitives are shared, skipped objects and delegates become null, and
		/// component sites are reassigned; other objects reached through instance fields and array
		/// elements are replaced by copies.
		/// </summary>
		private static class DeepCopyHelper
		{
			#region Fields

			/// <summary>
			/// Gets the clone method.
			/// </summary>
			/// <value>The clone method.</value>
			private static readonly System.Reflection.MethodInfo CloneMethod = typeof(object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

			#endregion

			/// <summary>
			/// Enums, decimal, DateTime and other structs are not primitive here, so they are
			/// cloned field by field.
			/// </summary>
			public static bool IsPrimitive(Type type)
			{
				if (type == typeof(String)) return true;
				return (type.IsValueType & type.IsPrimitive);
			}

			public static object Copy(
				object originalObject,
				Func<object, bool> skip = null)
			{
				return InternalCopy(originalObject, new Dictionary<object, object>(new ObjectIdentityComparer()), skip);
			}

			/// <summary>
			/// Keys by reference, so two distinct objects whose Equals says equal are still copied
			/// separately.
			/// </summary>
			internal class ObjectIdentityComparer : EqualityComparer<object>
			{
				public override bool Equals(object x, object y)
				{
					return ReferenceEquals(x, y);
				}
				public override int GetHashCode(object obj)
				{
					if (obj == null) return 0;
					return obj.GetHashCode();
				}
			}

			private static object InternalCopy(
				object originalObject,
				IDictionary<object, object> visited,
				Func<object, bool> skip)
			{
				if (originalObject == null) return null;

				// The skip check runs before the primitive and visited checks, so a skipped object
				// becomes null wherever it is referenced.
				var skipped = skip != null ? skip(originalObject) : false;
				if (skipped) return null;

				var typeToReflect = originalObject.GetType();

				if (IsPrimitive(typeToReflect)) return originalObject;
				if (visited.ContainsKey(originalObject)) return visited[originalObject];

				if (typeof(Delegate).IsAssignableFrom(typeToReflect)) return null;

				var cloneObject = CloneMethod.Invoke(originalObject, null);

				// Registered before any recursion so a cycle back to this object finds the clone
				// instead of recursing forever.
				visited.Add(originalObject, cloneObject);

				if (typeToReflect.IsArray)
				{
					// Arrays of primitives or strings are complete after MemberwiseClone; other
					// arrays get each element replaced, over all indices of any rank.
					if (IsPrimitive(typeToReflect.GetElementType()) == false)
					{
						var clonedArray = (Array)cloneObject;
						ArrayWalker.ForEach(clonedArray, (array, indices) => array.SetValue(InternalCopy(clonedArray.GetValue(indices), visited, skip), indices));
					}
				}

				CopyFields(originalObject, visited, cloneObject, typeToReflect, skip,
					System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public,
					null);

				RecursiveCopyBaseTypePrivateFields(originalObject, visited, cloneObject, typeToReflect, skip);

				// Runs after the field passes, so the clone ends with the original's Site object
				// itself, not a copy.
				if (originalObject is System.ComponentModel.IComponent && cloneObject is System.ComponentModel.IComponent)
				{
					var cloneComp = (System.ComponentModel.IComponent)cloneObject;
					var originalComp = (System.ComponentModel.IComponent)originalObject;
					cloneComp.Site = originalComp.Site;
				}

				return cloneObject;
			}

			/// <summary>
			/// Walks up the base chain, most basic type first, copying only fields declared private
			/// there, since the first pass on the runtime type cannot see them; e.g. for B : A with
			/// private A._x, this pass on A copies _x.
			/// </summary>
			private static void RecursiveCopyBaseTypePrivateFields(
				object originalObject,
				IDictionary<object, object> visited,
				object cloneObject,
				Type typeToReflect,
				Func<object, bool> skip)
			{
				if (typeToReflect.BaseType != null)
				{
					RecursiveCopyBaseTypePrivateFields(originalObject, visited, cloneObject, typeToReflect.BaseType, skip);
					CopyFields(originalObject, visited, cloneObject, typeToReflect.BaseType, skip, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, info => info.IsPrivate);
				}
			}

			private static void CopyFields(
				object originalObject,
				IDictionary<object, object> visited,
				object cloneObject,
				Type typeToReflect,
				Func<object, bool> skip,
				System.Reflection.BindingFlags bindingFlags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy,
				Func<System.Reflection.FieldInfo, bool> filter = null)
			{
				foreach (var fieldInfo in typeToReflect.GetFields(bindingFlags))
				{
					if ((filter == null) || filter(fieldInfo))
					{
						// Fields of primitive or string type were copied by MemberwiseClone; an
						// object-typed field holding a boxed int still goes through InternalCopy,
						// which returns the same box.
						if (IsPrimitive(fieldInfo.FieldType) == false)
						{
							var originalFieldValue = fieldInfo.GetValue(originalObject);
							var clonedFieldValue = InternalCopy(originalFieldValue, visited, skip);
							fieldInfo.SetValue(cloneObject, clonedFieldValue);
						}
					}
				}
			}

			public static T Copy<T>(T original)
			{
				return (T)Copy((object)original, null);
			}

			internal static class ArrayWalker
			{
				/// <summary>
				/// An empty array, including one with a zero-length dimension, calls nothing; the
				/// same Position array is passed each time and changes between calls.
				/// </summary>
				public static void ForEach(Array array, Action<Array, int[]> action)
				{
					if (array.LongLength == 0) return;
					var walker = new ArrayIndexIterator(array);
					do { action(array, walker.Position); } while (walker.Step());
				}
			}

			/// <summary>
			/// Odometer with dimension 0 varying fastest: for a 2 by 3 array, maxLengths is {1, 2}
			/// and positions run (0,0), (1,0), (0,1), (1,1), (0,2), (1,2), then Step returns false.
			/// </summary>
			internal class ArrayIndexIterator
			{
				public int[] Position;
				private int[] maxLengths;

				public ArrayIndexIterator(Array array)
				{
					maxLengths = new int[array.Rank];
					for (int i = 0; i < array.Rank; ++i)
					{
						maxLengths[i] = array.GetLength(i) - 1;
					}
					Position = new int[array.Rank];
				}

				public bool Step()
				{
					for (int i = 0; i < Position.Length; ++i)
					{
						if (Position[i] < maxLengths[i])
						{
							Position[i]++;
							for (int j = 0; j < i; j++)
							{
								Position[j] = 0;
							}
							return true;
						}
					}
					return false;
				}
			}
		}

		private enum Corner
		{
			TopLeft = 0,
			TopRight = 1,
			BottomRight = 2,
			BottomLeft = 3,
		}

		private enum ExpressionKind
		{
			Fields = 0,
			Parameters = 1,
		}

		private delegate void BorderSideCalculator(System.Drawing.Point from, System.Drawing.Point to, out System.Drawing.Point start, out System.Drawing.Point end);

		private delegate string ValueResolver(string value);

		internal delegate T ValueParser<T>(string value);
	}
}
