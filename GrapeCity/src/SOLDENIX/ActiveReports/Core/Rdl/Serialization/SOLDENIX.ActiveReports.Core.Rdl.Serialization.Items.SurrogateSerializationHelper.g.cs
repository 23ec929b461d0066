namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using System;
    using System.Xml;
    using GrapeCity.ActiveReports.PageReportModel;

    internal static class PropertyCoders
    {
        public static readonly string Nothing = null;

        public interface IWriteContext
        {
            XmlWriter Writer { get; }

            RdlSerializationContext Manager { get; }
        }

        public record Coder<T>(Func<T, string> Encode, Func<string, T> Decode);

        public record ObjectCoder<T>(Action<IWriteContext, T> Write, Func<RdlXmlReader, T> Read);

        public static Coder<string> OptionalString = new Coder<string>(x => x ?? Nothing, x => x != Nothing ? x : null);

        public static Coder<string> StringDefEmpty = new Coder<string>(x => x != string.Empty ? x : Nothing,
                                                                       x => x != Nothing ? x : string.Empty);

        public static Coder<string> String(string def)
        {
            return new Coder<string>(x => x != def ? x : Nothing, x => x != Nothing ? x : def);
        }

        public static Coder<bool> Bool()
        {
            return new Coder<bool>(x => XmlConvert.ToString(x), x => XmlConvert.ToBoolean(x.ToLower()));
        }

        public static Coder<bool> Bool(bool defaultValue)
        {
            return Bool().Default(defaultValue);
        }

        public static Coder<int> Int = new Coder<int>(x => x.ToString(), int.Parse);

        public static Coder<int> IntDefZero => Int.Default(0);

        public static Coder<T> Enum<T>() where T : Enum
        {
            return new Coder<T>(x => x.ToString(), x => (T)System.Enum.Parse(typeof(T), x));
        }

        public static Coder<GrapeCity.ActiveReports.PageReportModel.Length> OptionalLength(
            GrapeCity.ActiveReports.PageReportModel.Length defaultValue)
        {
            return Length.Default(defaultValue);
        }

        public static readonly Coder<GrapeCity.ActiveReports.PageReportModel.Length> Length =
                new Coder<GrapeCity.ActiveReports.PageReportModel.Length>(x => (string)x,
                                                                          x =>
                                                                          (GrapeCity.ActiveReports.PageReportModel.Length)x);

        public static Coder<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo> Expression =
                new Coder<GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>(x => (string)x,
                                                                                x =>
                                                                                (GrapeCity.Enterprise.Data.Expressions.
                                                                                        ExpressionInfo)x);

        public static Coder<GrapeCity.ActiveReports.PageReportModel.Length> LengthEmptyOrZero =>
                new Coder<GrapeCity.ActiveReports.PageReportModel.Length>(
                  x => !x.IsZero && x.IsValid ? Length.Encode(x) : Nothing,
                  x => x != Nothing
                               ? Length.Decode(x)
                               : GrapeCity.ActiveReports.PageReportModel.Length.Zero);

        public static readonly Coder<GrapeCity.ActiveReports.PageReportModel.Length> LengthDefZero
                = new Coder<GrapeCity.ActiveReports.PageReportModel.Length>(
                  x => !x.IsZero && !x.IsUndefined && x.IsValid ? x.ToString() : Nothing,
                  x => x != Nothing
                               ? (GrapeCity.ActiveReports.PageReportModel.Length.TryParse(x,
                                  out var length)
                                          ? length
                                          : GrapeCity.ActiveReports.PageReportModel.Length.Zero)
                               : GrapeCity.ActiveReports.PageReportModel.Length.Zero);

        public static Coder<T> Default<T>(this Coder<T> coder, T defaultValue)
        {
            return new Coder<T>(x => !Equals(x, defaultValue) ? coder.Encode(x) : Nothing,
                                x => x != Nothing ? coder.Decode(x) : defaultValue);
        }

        public static Coder<T> SkipOnWrite<T>(this Coder<T> coder)
        {
            return new Coder<T>(x => Nothing, x => coder.Decode(x));
        }

        public static Coder<T> Enum<T>(T defValue) where T : struct, Enum
        {
            return new Coder<T>(x => !Equals(x, defValue) ? x.ToString() : Nothing,
                                x => x != Nothing
                                             ? (System.Enum.TryParse(x, out T result) ? result : defValue)
                                             : defValue);
        }

        public static ObjectCoder<T> Surrogate<T>(RdlSerializationContext manager)
        {
            return Surrogate<T>(manager, typeof(T).Name);
        }

        public static ObjectCoder<T> Surrogate<T>(RdlSerializationContext manager, string name)
        {
            return
                new ObjectCoder<T>((context, value) =>
                                   {
                                       if (Equals(value, Nothing))
                                       {
                                           return;
                                       }

                                           ObjectSerializer serialization
                                                   = context.Manager.Surrogates.GetSurrogate(name,
                                                           context.Manager.NamespaceUri, true);
                                           if (serialization == null)
                                           {
                                               return;
                                           }

                                           serialization.Write(value, context.Writer);
                                   },
                                   context =>
                                   {
                                       ObjectSerializer serialization
                                               = manager.Surrogates.GetSurrogate(name, manager.NamespaceUri, true);
                                       if (serialization == null)
                                       {
                                           throw new Exception($"{name} Surrogate was not found");
                                       }

                                       return (T)serialization.Read(context);
                                   });
        }
    }
}
