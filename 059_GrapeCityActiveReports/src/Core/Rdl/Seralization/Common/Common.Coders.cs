/*
 * Builds paired string encoders and decoders for values and combines them. Coder holds an Encode
 * and a Decode delegate, and ObjectCoder holds the same pair for an XmlWriter and an XmlReader.
 * The base coders handle strings, ints, booleans and enums. The extension methods wrap a coder so
 * that encoding returns null for a default or skipped value, and Default and the enum overload map
 * a null input back to a default when decoding.
 */
using System;
using System.Xml;

namespace GrapeCity.ActiveReports.Core.Rdl.Seralization.Common
{
	public static class Coders
	{
		public record Coder<T>(Func<T, string> Encode, Func<string, T> Decode);

		public record ObjectCoder<T>(Action<XmlWriter, T> Write, Func<XmlReader, T> Read);

		private static Coders.Coder<bool> BoolDefTrue = Default(Bool(), true);

		private static Coders.Coder<bool> BoolDefFalse = Default(Bool(), false);

		public static Coders.Coder<string> OptionalString = new Coders.Coder<string>((string s) => s, (string s) => s);

		public static Coders.Coder<int> Int = new Coders.Coder<int>((int i) => i.ToString(), int.Parse);

		/// <summary>
		/// An empty string encodes to null, and null decodes back to an empty string.
		/// </summary>
		public static Coders.Coder<string> StringDefEmpty = new Coders.Coder<string>((string x) => (!(x == string.Empty)) ? x : null, (string s) => s ?? string.Empty);

		public static Coders.Coder<string> String(string def)
		{
			return new Coders.Coder<string>((string s) => (!(s == def)) ? s : null, (string s) => s ?? def);
		}

		public static Coders.Coder<bool> Bool()
		{
			// Decode lowercases the text first, so True and TRUE both parse. Encode always writes
			// lowercase true or false.
			return new Coders.Coder<bool>((bool b) => XmlConvert.ToString(b), (string s) => XmlConvert.ToBoolean(s.ToLower()));
		}

		public static Coders.Coder<bool> Bool(bool defaultValue)
		{
			if (!defaultValue)
			{
				return Coders.BoolDefFalse;
			}
			return Coders.BoolDefTrue;
		}

		/// <summary>
		/// Builds a new coder on each access. A null input decodes to 0 and never reaches
		/// int.Parse, which would throw on null.
		/// </summary>
		public static Coders.Coder<int> IntDefZero => Coders.Default(Coders.Int, 0);

		public static Coders.Coder<T> Enum<T>() where T : global::System.Enum
		{
			return new Coders.Coder<T>((T @enum) => @enum.ToString(), (string s) => (T)global::System.Enum.Parse(typeof(T), s));
		}

		/// <summary>
		/// Example with Bool() and true: true encodes to null, false encodes to false, and null
		/// decodes to true. The comparison uses object.Equals.
		/// </summary>
		public static Coders.Coder<T> Default<T>(this Coders.Coder<T> coder, T defaultValue)
		{
			return new Coders.Coder<T>((T value) => (!object.Equals(value, defaultValue)) ? coder.Encode(value) : null, delegate(string value)
			{
				return (value != null) ? coder.Decode(value) : defaultValue;
			});
		}

		public static Coders.Coder<T> SkipOnWrite<T>(this Coders.Coder<T> coder)
		{
			return new Coders.Coder<T>((T value) => null, (string value) => coder.Decode(value));
		}

		public static Coders.Coder<T> Enum<T>(T defValue) where T : struct, global::System.Enum
		{
			// Unlike Enum<T>(), null or unparseable text decodes to defValue instead of throwing.
			return new Coders.Coder<T>((T @enum) => (!object.Equals(@enum, defValue)) ? @enum.ToString() : null, (string s) => (!(s != null) || !global::System.Enum.TryParse<T>(s, out T result)) ? defValue : result);
		}

		public static Coders.Coder<T> SkipOnWriteIf<T>(this Coders.Coder<T> coder, Func<T, bool> skipCondition)
		{
			return new Coders.Coder<T>((T value) => (!skipCondition(value)) ? coder.Encode(value) : null, (string value) => coder.Decode(value));
		}
	}
}
