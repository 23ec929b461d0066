/*
 * Holds the shared static data and nested helpers of the designer utilities: compiled regular
 * expressions for Fields, Parameters, Globals and User references in both full and bracketed
 * shorthand syntax, unit conversions and a length range, a reflection-based deep copier, border
 * endpoint arithmetic and a float range sequence. The localization helpers work on resource paths
 * of the form "ItemName.Property", kept per locale in the report's LocalizationResources. Removal
 * and capture walk an item and its nested items, while moving renames the paths of one item.
 * Captured values form a serialized set that GetItemsMapForLocalizationResources and
 * ApplyLocalizationResources later write back into a report.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using Point = System.Drawing.Point;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static partial class DesignerUtilities
	{
		private static readonly string[] DataRegionCris = new[]{"BandedList", "Calendar"};

		/// <summary>
		/// A twip is 1/20 of a point, so the inch value is 1440 and the centimetre value about 567.
		/// </summary>
		private static readonly float TwipsInCentimeter = new Length("1cm").ToTwips();
		private static readonly float TwipsInInch = new Length("1in").ToTwips();

		#region Expression

		private static StringCollection EmptyStringCollection = new StringCollection();

		#region Cnstants

		/// <summary>
		/// These characters have meaning in the bracketed shorthand: the patterns below use
		/// brackets as delimiters, @ for parameters, &amp; for globals and backslash as an escape.
		/// </summary>
		private static readonly string EscapingSymbols = @"\[]@&";

		#endregion

		#region Patterns

		/// <summary>
		/// Matches a whole string that is exactly one reference such as "Fields!Amount.Value". Case
		/// is ignored, spaces are allowed around "!" and ".", and the name lands in the Field
		/// group; ExplicitCapture keeps the unnamed groups from capturing.
		/// </summary>
		private static readonly Regex ShortFieldsPattern = new Regex(@"^((Fields)(\s*!\s*)(?<Field>[\w]+)(\s*\.\s*)(Value)){1}$",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		/// <summary>
		/// Same whole-string match for the form Fields.Item("Amount").Value, allowing spaces inside
		/// the parentheses and quotes.
		/// </summary>
		private static readonly Regex FieldsCollectionLongPattern = new Regex(@"^((Fields)(\s*\.\s*Item\s*\(\s*""\s*)(?<Field>[\w]+)(\s*""\s*\))(\s*\.\s*)(Value)){1}$",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		/// <summary>
		/// Same for Fields("Amount").Value. The name must be word characters only, so a quoted name
		/// containing a space does not match.
		/// </summary>
		private static readonly Regex FieldsCollectionShortPattern = new Regex(@"^((Fields)(\s*\(\s*""\s*)(?<Field>[\w]+)(\s*""\s*\))(\s*\.\s*)(Value)){1}$",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		/// <summary>
		/// The three anchored field patterns, so one expression can be tested against every
		/// accepted spelling.
		/// </summary>
		private static readonly List<Regex> FieldsPatterns = new List<Regex>
		{
			ShortFieldsPattern,
			FieldsCollectionLongPattern,
			FieldsCollectionShortPattern
		};

		#endregion

		#region Regular expressions

		/// <summary>
		/// Unanchored, so it finds references inside a larger expression. After Fields or
		/// Parameters and any non-word separator, the conditional group reads the name up to a dot,
		/// parenthesis, bar or space when the previous character is "!". Otherwise it reads quoted
		/// text, with doubled quotes allowed. A trailing Value is required. For
		/// "=Parameters!Year.Value + 1", ExpressionType is "Parameters" and Field is "Year".
		/// </summary>
		private static readonly Regex _fieldsAndParametersRegularExpression = new Regex(@"(?<Expression>((?<ExpressionType>(Fields|Parameters))[\W]+(?:Item[^""]+[""])?(?<Field>(?(?<=!)([^(\.|\() ]+)|(?<="")([^""]("""")?)+))((([\W]+Properties)?[("" ]+Value[)"" ]+)|([\W]+Value))))+",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		/// <summary>
		/// Finds Globals!Name anywhere in an expression; "Globals!PageNumber" gives Field
		/// "PageNumber".
		/// </summary>
		private static readonly Regex _globalsShortRegularExpression = new Regex(@"(?<Expression>((?<ExpressionType>(Globals))(\s*!\s*)(?<Field>[\w]+)))+",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		/// <summary>
		/// Finds the Globals("Name") form.
		/// </summary>
		private static readonly Regex _globalsBracesRegularExpression = new Regex(@"(?<Expression>((?<ExpressionType>(Globals))(\s*\(\s*""\s*)(?<Field>[\w]+)(\s*""\s*\))))+",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		/// <summary>
		/// Finds the Globals.Item("Name") form.
		/// </summary>
		private static readonly Regex _globalsItemRegularExpression = new Regex(@"(?<Expression>((?<ExpressionType>(Globals))(\s*\.\s*Item\s*\(\s*""\s*)(?<Field>[\w]+)(\s*""\s*\))))+",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		/// <summary>
		/// Only UserID and Language are recognized, in forms such as User!UserID or
		/// User.Item("Language"), with any non-word characters as separators.
		/// </summary>
		private static readonly Regex _userRegularExpression = new Regex(@"(?<Expression>((?<ExpressionType>(User))[\W]+(?:Item[\W]+)?(?<Field>(UserID|Language))))+",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		#endregion

		#region Shortened (template) Regular expressions

		/// <summary>
		/// Bracketed field shorthand: "[Amount]" yields Field "Amount". The lookbehind ignores a
		/// bracket written as "\[", and the lookahead leaves "[@" and "[&amp;" to the parameter and
		/// global patterns. A backslash lets any character, including "]", sit inside the name, and
		/// the backslash stays in the capture.
		/// </summary>
		private static readonly Regex _shortenedFieldsRegularExpression = new Regex(@"((?<!\\)\[(?<Field>(?![@&])([\\].|[^\]])+)\])+",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		private static readonly Regex _shortenedParametersRegularExpression = new Regex(@"(\[@(?<Field>([\\].|[^\]])+)\])+",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		/// <summary>
		/// "[&amp;PageNumber]" yields Field "PageNumber"; only word characters and spaces are
		/// allowed, with no escapes.
		/// </summary>
		private static readonly Regex _shortenedGlobalsRegularExpression = new Regex(@"(\[&(?<Field>[\w ]+)\])+",
			RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.CultureInvariant);

		#endregion

		#endregion Expression
		#region Dimensions

		/// <summary>
		/// Dimension bounds run from zero to 160 inches.
		/// </summary>
		private static readonly Length LengthMin = Length.Zero;
		private static readonly Length LengthMax = new Length("160in");

		#endregion

		/// <summary>
		/// Copies an object graph by reflection. Each reachable reference is cloned once, so shared
		/// references stay shared in the copy, and cycles end because each clone is recorded before
		/// its fields are filled.
		/// </summary>
		private static class DeepCopier
		{
			/// <summary>
			/// Strings and primitive value types are never cloned, only passed through. Structs
			/// such as DateTime or decimal are not IsPrimitive, so their boxed values go through
			/// the full clone path.
			/// </summary>
			public static bool IsPrimitive(Type type)
			{
				if (type == typeof(string)) return true;
				return (type.IsValueType & type.IsPrimitive);
			}

			public static Object Copy(Object originalObject, Func<Object, bool> skip = null)
			{
				// Each call starts a fresh visited map, so separate calls never share clones. Any
				// object for which skip returns true becomes null in the copy, which cuts that
				// branch.
				return InternalCopy(originalObject, new Dictionary<Object, Object>(new ObjectReferenceComparer()), skip);
			}

			/// <summary>
			/// Object.MemberwiseClone is protected, so it is fetched by reflection to shallow-copy
			/// any object.
			/// </summary>
			private static readonly System.Reflection.MethodInfo CloneMethod = typeof(Object).GetMethod("MemberwiseClone", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

			/// <summary>
			/// Keys the visited map by reference identity, so two distinct objects that are
			/// Equals-equal are still cloned separately. GetHashCode may be an override, but the
			/// same reference always hashes the same, which is all the dictionary needs.
			/// </summary>
			internal class ObjectReferenceComparer : EqualityComparer<Object>
			{
				public override bool Equals(object x, object y)
				{
					return x == y;
				}
				public override int GetHashCode(object obj)
				{
					if (obj == null) return 0;
					return obj.GetHashCode();
				}
			}

			/// <summary>
			/// The order matters. Null and skipped objects yield null, primitives and strings
			/// return as they are, an already visited object returns its existing clone, and
			/// delegates become null. Only then is the object shallow-cloned and registered, so a
			/// field pointing back to it finds the clone instead of recursing.
			/// </summary>
			private static object InternalCopy(Object originalObject, IDictionary<Object, Object> visited, Func<object, bool> skip)
			{
				if (originalObject == null)
					return null;

				if (skip != null && skip(originalObject))
					return null;

				var typeToReflect = originalObject.GetType();

				if (IsPrimitive(typeToReflect))
					return originalObject;

				if (visited.ContainsKey(originalObject)) return visited[originalObject];

				if (typeof(Delegate).IsAssignableFrom(typeToReflect) )
					return null;

				// The shallow clone already holds every primitive value and the original's
				// references; the steps below replace those references with deep copies.
				var cloneObject = CloneMethod.Invoke(originalObject, null);

				visited.Add(originalObject, cloneObject);

				// Arrays of primitives or strings are complete after the shallow clone. Other
				// arrays have each element, at any rank, replaced by its deep copy.
				if (typeToReflect.IsArray)
				{
					var arrayType = typeToReflect.GetElementType();
					if (IsPrimitive(arrayType) == false)
					{
						var clonedArray = (Array)cloneObject;
						ArrayWalker.ForEach(clonedArray, (array, indices) => array.SetValue(InternalCopy(clonedArray.GetValue(indices), visited, skip), indices));
					}

				}

				const System.Reflection.BindingFlags bindingFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy;
				// Picks up public and non-public instance fields of the type, but GetFields on a
				// derived type does not return private fields declared on its base classes, hence
				// the next call.
				CopyFields(originalObject, visited, cloneObject, typeToReflect, skip, bindingFlags);

				RecursiveCopyBaseTypePrivateFields(originalObject, visited, cloneObject, typeToReflect, skip);

				// The clone gets the original's Site object itself rather than a copy of it.
				if(originalObject is System.ComponentModel.IComponent ic && cloneObject is System.ComponentModel.IComponent ic1)
					ic1.Site = ic.Site;

				return cloneObject;
			}

			/// <summary>
			/// Recurses to the most basic type first, then copies only the fields declared private
			/// on each base. For Derived : Base : Object, Object is handled first, then Base.
			/// </summary>
			private static void RecursiveCopyBaseTypePrivateFields(object originalObject, IDictionary<object, object> visited, object cloneObject, Type typeToReflect, Func<object, bool> skip)
			{
				if (typeToReflect.BaseType != null)
				{
					RecursiveCopyBaseTypePrivateFields(originalObject, visited, cloneObject, typeToReflect.BaseType, skip);
					CopyFields(originalObject, visited, cloneObject, typeToReflect.BaseType, skip, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, info => info.IsPrivate);
				}
			}

			/// <summary>
			/// Primitive and string fields are skipped because MemberwiseClone already copied them.
			/// The optional filter lets the base-type pass keep only private fields.
			/// </summary>
			private static void CopyFields(object originalObject, IDictionary<object, object> visited, object cloneObject, Type typeToReflect, Func<object, bool> skip, System.Reflection.BindingFlags bindingFlags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy, Func<System.Reflection.FieldInfo, bool> filter = null)
			{
				foreach (var fieldInfo in typeToReflect.GetFields(bindingFlags))
				{
					if (filter != null && filter(fieldInfo) == false) continue;
					if (IsPrimitive(fieldInfo.FieldType)) continue;

					var originalFieldValue = fieldInfo.GetValue(originalObject);
					var clonedFieldValue = InternalCopy(originalFieldValue, visited, skip);
					fieldInfo.SetValue(cloneObject, clonedFieldValue);
				}
			}

			/// <summary>
			/// Typed wrapper with no skip predicate; the cast holds because MemberwiseClone keeps
			/// the runtime type.
			/// </summary>
			public static T Copy<T>(T original)
			{
				return (T)Copy((Object)original, null);
			}

			internal static class ArrayWalker
			{
				/// <summary>
				/// Calls the action once per element in cursor order. An empty array returns at
				/// once, since the cursor's starting position would be out of range. The same
				/// Position array is passed on every call and changes between calls, so the action
				/// must not keep it.
				/// </summary>
				public static void ForEach(Array array, Action<Array, int[]> action)
				{
					if (array.LongLength == 0) return;
					ArrayIndexCursor steppingPosition = new ArrayIndexCursor(array);
					do
					{
						action(array, steppingPosition.Position);
					} while (steppingPosition.Step());
				}
			}

			/// <summary>
			/// Counts through every index of an array of any rank, with the first dimension
			/// advancing fastest. For a 2×3 array it visits (0,0), (1,0), (0,1), (1,1), (0,2),
			/// (1,2).
			/// </summary>
			internal class ArrayIndexCursor
			{
				public int[] Position;
				private readonly int[] maxLengths;

				public ArrayIndexCursor(Array array)
				{
					this.maxLengths = new int[array.Rank];
					for (var i = 0; i < array.Rank; ++i)
					{
						// Stores the last valid index per dimension, so a length of 3 gives 2.
						maxLengths[i] = array.GetLength(i) - 1;
					}
					this.Position = new int[array.Rank];
				}

				/// <summary>
				/// Advances the lowest dimension not yet at its last index and resets all lower
				/// ones to zero. From (1,0) in a 2×3 array, dimension 0 is full, so the cursor
				/// moves to (0,1). It returns false once every dimension is at its end.
				/// </summary>
				public bool Step()
				{
					for (var i = 0; i < Position.Length; ++i)
					{
						if (Position[i] < maxLengths[i])
						{
							Position[i]++;
							for (var j = 0; j < i; j++)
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

		/// <summary>
		/// Each method matches EndpointCalculator and offsets segment endpoints by the radius
		/// fields. Halved radii use integer division, so a radius of 5 shifts a point by 2.
		/// </summary>
		private sealed class BorderGeometry
		{
			public int toRadius;
			public int fromRadius;
			public Point from;

			internal void ShiftToEndLeft(Point fromArg, Point toArg, out Point fromDerived, out Point toDerived)
			{
				fromDerived = new Point(fromArg.X, fromArg.Y);
				toDerived = new Point(toArg.X - toRadius, toArg.Y);
			}

			internal void ShrinkBothHorizontal(Point fromArg, Point toArg, out Point fromDerived, out Point toDerived)
			{
				// Pulls both ends inward along X by half their own radius. With from (0,10), to
				// (100,10), fromRadius 8 and toRadius 6, the result is (4,10) and (97,10).
				fromDerived = new Point(fromArg.X + fromRadius/2, fromArg.Y);
				toDerived = new Point(toArg.X - toRadius/2, toArg.Y);
			}

			internal void ShiftFromUpAndSwap(Point fromArg, Point toArg, out Point fromDerived, out Point toDerived)
			{
				// The outputs swap ends: fromDerived is toArg moved up by fromRadius, and
				// toDerived is fromArg unchanged.
				fromDerived = new Point(toArg.X, toArg.Y - fromRadius);
				toDerived = new Point(fromArg.X, fromArg.Y);
			}

			internal void ShrinkBothVertical(Point fromArg, Point toArg, out Point fromDerived, out Point toDerived)
			{
				fromDerived = new Point(fromArg.X, fromArg.Y + toRadius/2);
				toDerived = new Point(toArg.X, toArg.Y - fromRadius / 2);
			}

			internal void ShiftFromDiagonal(Point fromArg, Point toArg, out Point fromDerived, out Point toDerived)
			{
				// Also swaps ends: fromDerived is toArg moved up and left by fromRadius, and
				// toDerived is fromArg moved up by toRadius.
				fromDerived = new Point(toArg.X - fromRadius, toArg.Y - fromRadius);
				toDerived = new Point(fromArg.X, fromArg.Y - toRadius);
			}

			internal void ShrinkHorizontalMixed(Point fromArg, Point toArg, out Point fromDerived, out Point toDerived)
			{
				// Each end moves by half of the other end's radius; with the numbers above, the
				// result is (3,10) and (96,10).
				fromDerived = new Point(fromArg.X + toRadius/2, fromArg.Y);
				toDerived = new Point(toArg.X - fromRadius/2, toArg.Y);
			}

			internal void ShiftFromLeftAndBothTo(Point fromArg, Point toArg, out Point fromDerived, out Point toDerived)
			{
				fromDerived = new Point(from.X - fromRadius, from.Y);
				toDerived = new Point(toArg.X - toRadius, toArg.Y - toRadius);
			}

			internal void ShrinkVerticalFrom(Point fromArg, Point toArg, out Point fromDerived, out Point toDerived)
			{
				// Moves from down by half fromRadius and to up by half toRadius.
				fromDerived = new Point(fromArg.X, fromArg.Y + fromRadius/2);
				toDerived = new Point(toArg.X, toArg.Y - toRadius/2);
			}
		}

		/// <summary>
		/// Generates float horizontal range: StartValue, StartValue + StepValue, ..., to but excluding EndValue.
		/// </summary>
		private sealed class FloatRangeEnumerator : IEnumerable<float>, IEnumerator<float>
		{
			/// <summary>
			/// State -2 means the instance may hand itself out as its own enumerator, 0 means the
			/// first value is next, and 1 means a value was just yielded. -1 is set during MoveNext
			/// and stays after the end.
			/// </summary>
			private int state;
			private float currentValue;
			/// <summary>
			/// The creating thread is the only one that may reuse this instance as its enumerator.
			/// </summary>
			private int threadId;
			/// <summary>
			/// initialElement, step and upperBound are copies of StartValue, StepValue and EndValue
			/// taken in GetEnumerator, so later changes to the public fields do not affect a
			/// running enumeration.
			/// </summary>
			private float initialElement;
			public float StartValue;
			private float step;
			public float StepValue;
			private float upperBound;
			public float EndValue;
			private float runningValue;

			public FloatRangeEnumerator(int state)
			{
				this.state = state;
				threadId = Environment.CurrentManagedThreadId;
			}

			/// <summary>
			/// Setting -2 lets GetEnumerator hand this same instance out again on its thread.
			/// </summary>
			void IDisposable.Dispose()
			{
				state = -2;
			}

			/// <summary>
			/// For StartValue 0, StepValue 0.5 and EndValue 1.5, it yields 0, 0.5 and 1, then stops
			/// because 1.5 is not below the bound. Values accumulate by repeated addition, so
			/// rounding can leave a value meant to equal EndValue just below it, and that value is
			/// yielded. A step of zero or less, with a start below the end, never reaches the
			/// bound.
			/// </summary>
			bool IEnumerator.MoveNext()
			{
				switch (state)
				{
					case 0:
						state = -1;
						runningValue = initialElement;
						break;
					case 1:
						state = -1;
						runningValue += step;
						break;
					default:
						return false;
				}

				if (runningValue < upperBound)
				{
					currentValue = runningValue;
					state = 1;
					return true;
				}
				return false;
			}

			float IEnumerator<float>.Current
			{
				get { return currentValue; }
			}

			void IEnumerator.Reset()
			{
				throw new NotSupportedException();
			}

			object IEnumerator.Current
			{
				get { return currentValue; }
			}

			/// <summary>
			/// An instance in state -2 on its creating thread returns itself; every other call gets
			/// a fresh instance in state 0, so nested or concurrent loops keep separate positions.
			/// The bounds are copied into whichever instance is returned.
			/// </summary>
			IEnumerator<float> IEnumerable<float>.GetEnumerator()
			{
				FloatRangeEnumerator enumerator;
				if (state == -2 && threadId == Environment.CurrentManagedThreadId)
				{
					state = 0;
					enumerator = this;
				}
				else
				{
					enumerator = new FloatRangeEnumerator(0);
				}
				enumerator.initialElement = StartValue;
				enumerator.step = StepValue;
				enumerator.upperBound = EndValue;
				return enumerator;
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return ((IEnumerable<float>)this).GetEnumerator();
			}
		}

		/// <summary>
		/// Corners in clockwise order from top-left, numbered 0 to 3.
		/// </summary>
		private enum Corner : int
		{
			TopLeft,
			TopRight,
			BottomRight,
			BottomLeft
		}

		private enum ExpressionKind : int
		{
			Fields,
			Parameters
		}

		/// <summary>
		/// The signature shared by the BorderGeometry endpoint methods.
		/// </summary>
		private delegate void EndpointCalculator(Point from, Point to, out Point fromDerived, out Point toDerived);

		private delegate string ExpressionGenerator(string expression);

		internal delegate T ResourceValueConverter<T>(string stringValue);

		/// <summary>
		/// Builds each "item.property" path once, so item "TextBox1" with property "Value" gives
		/// "TextBox1.Value", then removes every path from every locale. A null report or an empty
		/// property list does nothing.
		/// </summary>
		internal static void RemoveLocalizedValues(Report report, string itemName, string[] propertyNames)
		{
			if (report == null || propertyNames.Length == 0)
				return;

			var pathes = new string[propertyNames.Length];
			for (var i = 0; i < propertyNames.Length; i++)
				pathes[i] = $"{itemName}.{propertyNames[i]}";

			foreach (var localizationResource in report.LocalizationResources)
			{
				var resource = localizationResource.Value;
				for (var i = 0; i < propertyNames.Length; i++)
					resource.RemoveResourceValue(pathes[i]);
			}
		}

		/// <summary>
		/// For each locale, the value is read before the old path is removed and then added under
		/// the new path, so "TextBox1.Value" becomes "TextBox2.Value". Because the read comes
		/// first, the value survives even when both names are equal.
		/// </summary>
		internal static void MoveLocalizedValues(this Report report, string oldItemName, string newItemName, string[] propertyNames)
		{
			if (report == null || propertyNames == null || propertyNames.Length == 0)
				return;

			var oldPathes = new string[propertyNames.Length];
			var newPathes = new string[propertyNames.Length];

			for (var i = 0; i < propertyNames.Length; i++)
			{
				oldPathes[i] = $"{oldItemName}.{propertyNames[i]}";
				newPathes[i] = $"{newItemName}.{propertyNames[i]}";
			}

			foreach (var locale in report.LocalizationResources)
			{
				var resources = locale.Value;

				for (var i = 0; i < propertyNames.Length; i++)
				{
					var resourcesValue = resources.GetResourceValue(oldPathes[i]);
					resources.RemoveResourceValue(oldPathes[i]);
					resources.AddResourceValue(newPathes[i], resourcesValue);
				}
			}
		}

		/// <summary>
		/// Clears the localized values of the item and everything nested in it, in the report that
		/// owns it. An item with no reachable definition is left alone.
		/// </summary>
		internal static void RemoveLocalizedResources(this ReportItem item)
		{
			if(item == null)
				return ;

			var definition = GetReportDefinition(item);
			if (definition == null)
				return ;

			RemoveLocalizedResourcesRecursive(definition.Report, item);
		}

		/// <summary>
		/// Descends into IRdlContainer items, or otherwise into IReportComponentContainer
		/// components, so both kinds of nesting are cleared.
		/// </summary>
		private static void RemoveLocalizedResourcesRecursive(Report report, ReportComponent item)
		{
			if (report == null || item == null)
				return ;

			var localizedPropertyNames = GetLocalizedPropertyNames(item);
			if (localizedPropertyNames != null)
				RemoveLocalizedValues(report, (item as ReportItem).Name, localizedPropertyNames);

			if (item is IRdlContainer rdlContainer)
				foreach (ReportItem reportItem in rdlContainer.ReportItems)
					RemoveLocalizedResourcesRecursive(report, reportItem);

			else if (item is IReportComponentContainer reportComponentContainer)
				foreach (ReportComponent reportComponent in reportComponentContainer.Components)
					RemoveLocalizedResourcesRecursive(report, reportComponent);
		}

		/// <summary>
		/// Image and TextItem get fixed property lists. Every other component reaches the final
		/// return of null, which callers treat as nothing to localize.
		/// </summary>
		internal static string[] GetLocalizedPropertyNames(ReportComponent item)
		{
			switch (item)
			{
				case Image _:
					return new[]
					{
						"Value",
						"Source",
						"MIMEType"
					};

				case TextItem _: 
					return new[]
					{
						nameof(TextItem.Value)
					};
			}

			var localizedPropertyNames = new List<string>();

			if (item is global::GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart chart)
			{
				if (chart.Header != null)
					localizedPropertyNames.Add("Header.Title");

				if (chart.Footer != null)
					localizedPropertyNames.Add("Footer.Title");

				for (var i = 0; i < chart.Plots.Count; i++)
				{
					var plot = chart.Plots[i];
					localizedPropertyNames.Add($"{plot.Name}.Color.{nameof(LegendSeries.Title)}");
					localizedPropertyNames.Add($"{plot.Name}.Size.{nameof(LegendSeries.Title)}");
					localizedPropertyNames.Add($"{plot.Name}.Shape.{nameof(LegendSeries.Title)}");
				}

				for (var i = 0; i < chart.PlotArea.Axes.Count; i++)
				{
					localizedPropertyNames.Add($"Axis{i}.{nameof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Axis.Title)}");
				}
			}

			return null;
		}

		/// <summary>
		/// Gathers the localized values of the item and its nested items, grouped by locale, into
		/// one serialized set. Returns null when the item or its definition is missing.
		/// </summary>
		internal static Design.DdrDesigner.Services.Data.SerializedLocalizationResources GetSerializedLocalizationResources(this ReportItem item)
		{
			if(item == null)
				return null;

			var definition = GetReportDefinition(item);
			if (definition == null)
				return null;

			var allResources = new Design.DdrDesigner.Services.Data.SerializedLocalizationResources();

			FillLocalizationResourcesRecursive(allResources, definition.Report, item);

			return allResources;
		}

		/// <summary>
		/// Only IRdlContainer children are visited here, while removal also walks
		/// IReportComponentContainer components.
		/// </summary>
		private static void FillLocalizationResourcesRecursive(Design.DdrDesigner.Services.Data.SerializedLocalizationResources reportResources,
			Report report, ReportItem item)
		{
			if (reportResources == null || report == null || item == null)
				return ;

			var localizedPropertyNames = GetLocalizedPropertyNames(item);
			if (localizedPropertyNames != null)
			{
				var itemResources = GetItemSerializedLocalizationResources(report, item.Name, localizedPropertyNames);
				reportResources.Merge(itemResources);
			}

			if(!(item is IRdlContainer rdlContainer))
				return ;

			foreach (ReportItem reportItem in rdlContainer.ReportItems)
				FillLocalizationResourcesRecursive(reportResources, report, reportItem);
		}

		/// <summary>
		/// Maps each locale key to its paths with non-null values and leaves out locales that have
		/// none. The result is null when no locale has any value.
		/// </summary>
		private static Design.DdrDesigner.Services.Data.SerializedLocalizationResources GetItemSerializedLocalizationResources(Report report, string itemName, string[] propertyNames)
		{
			if (report == null)
				return null;

			var resources = new Design.DdrDesigner.Services.Data.SerializedLocalizationResources();
			foreach (var localizationResource in report.LocalizationResources)
			{
				var properties = new Dictionary<string, string>();
				foreach (var propertyName in propertyNames)
				{
					var path = $"{itemName}.{propertyName}";
					var value = localizationResource.Value.GetResourceValue(path);
					if(value != null)
						properties[path] = value;
				}
				if(properties.Count > 0)
					resources[localizationResource.Key] = properties;
			}
			return resources.Count > 0 ? resources : null;
		}

		/// <summary>
		/// Does nothing when there are no resources or no item map. Values are written into the
		/// report that owns item.
		/// </summary>
		internal static void ApplyLocalizationResources(this Design.DdrDesigner.Services.Data.SerializedLocalizationResources resources, ReportItem item, IDictionary<string, ReportItem> itemsMap)
		{
			if (resources == null || resources.Count == 0 || item == null || itemsMap == null || itemsMap.Count == 0)
				return;

			var definition = GetReportDefinition(item);
			if (definition == null)
				return;

			ApplyLocalizationResourcesRecursive(resources, definition.Report, itemsMap);
		}

		/// <summary>
		/// Each path is split at its first dot, so "Chart1.Header.Title" gives item "Chart1" and
		/// property "Header.Title", and paths without a dot are ignored. The value is stored under
		/// the current Name of the mapped item, so itemsMap must hold every item name found in the
		/// paths.
		/// </summary>
		private static void ApplyLocalizationResourcesRecursive(Design.DdrDesigner.Services.Data.SerializedLocalizationResources resources, Report report, IDictionary<string, ReportItem> itemsMap)
		{
			if (resources == null || report == null || itemsMap == null)
				return ;

			foreach (var lcPair in resources)
			{
				var lcName = lcPair.Key;

				foreach (var lcProperties in lcPair.Value)
				{
					var lcPath = lcProperties.Key;
					var dotIndex = lcPath.IndexOf(".", StringComparison.Ordinal);

					if (dotIndex != -1)
					{
						var lcOldItemName = lcPath.Substring(0, dotIndex);
						var lcPropertyName = lcPath.Substring(dotIndex + 1);

						var lcNewItemName = itemsMap[lcOldItemName].Name;
						SetLocalizedValue(report, lcName, lcNewItemName, lcPropertyName, lcProperties.Value);
					}
				}
			}
		}

		/// <summary>
		/// Maps names to the items in item's tree, item included, whose names appear as the first
		/// path segment in resources. If two items share a name, the later one in the pre-order
		/// walk wins. The map holds references, so ApplyLocalizationResources uses each item's Name
		/// at the time it runs.
		/// </summary>
		internal static Dictionary<string, ReportItem> GetItemsMapForLocalizationResources(this Design.DdrDesigner.Services.Data.SerializedLocalizationResources resources, ReportItem item)
		{
			if (resources == null || item == null)
				return null;

			var names = GetReportNamesInLocalizationResources(resources);
			var items = new List<ReportItem>();
			FillReportItemsInLocalizationResourcesRecursive(items, item, names);
			var map = items.Aggregate(new Dictionary<string, ReportItem>(), (dic, localizedItem) =>
			{
				dic[localizedItem.Name] = localizedItem;
				return dic;
			});
			return map;
		}

		private static string[] GetReportNamesInLocalizationResources(Design.DdrDesigner.Services.Data.SerializedLocalizationResources resources)
		{
			if (resources == null)
				return null;

			var names = new HashSet<string>();

			foreach (var rp in resources)
				foreach (var p in rp.Value)
				{
					// Takes the text before the first dot, and a path with no dot counts whole as
					// an item name. The HashSet drops names repeated across locales.
					var itemName = p.Key.Split('.')[0];
					names.Add(itemName);
				}

			return names.ToArray();
		}

		/// <summary>
		/// Pre-order walk: each item is checked before its IRdlContainer children.
		/// </summary>
		private static void FillReportItemsInLocalizationResourcesRecursive(IList<ReportItem> items, ReportItem item, string[] names)
		{
			if(item == null || names == null)
				return ;

			if (names.Contains(item.Name))
				items.Add(item);

			if (!(item is IRdlContainer rdlContainer))
				return;

			foreach (ReportItem reportItem in rdlContainer.ReportItems)
				FillReportItemsInLocalizationResourcesRecursive(items, reportItem, names);
		}
	}
}
