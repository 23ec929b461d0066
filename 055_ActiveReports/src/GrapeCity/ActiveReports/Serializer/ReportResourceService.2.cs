/*
 * Supplies a designer resource reader and writer that both work on one .resx path, each created on
 * first request and reused on later calls, with any creation failure returned as null instead of
 * an exception. The writer first tries a constructor that also takes a type-name converter, bound
 * by reflection to the host's multitarget helper service. If that is unavailable, it falls back to
 * a plain writer. Dispose releases the writer and drops the service provider.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;

namespace GrapeCity.ActiveReports.Serializer
{
    internal class ReportResourceService : IResourceService, IDisposable
    {
        /// <summary>
        /// The one path used by both the reader and the writer.
        /// </summary>
        private string fileName;
        private ResXResourceReader resourceReader;
        private ResXResourceWriter resourceWriter;
        private IServiceProvider _serviceProvider;

        public ReportResourceService(string fileName, IServiceProvider serviceProvider)
        {
            this.fileName = fileName;
            _serviceProvider = serviceProvider;
        }

        public void Dispose()
        {
            if (resourceWriter != null)
            {
                resourceWriter.Dispose();
                resourceWriter = null;
            }
            _serviceProvider = null;
        }

        /// <summary>
        /// The culture is ignored. If construction throws, the field stays null, so the next call
        /// tries again.
        /// </summary>
        public IResourceReader GetResourceReader(System.Globalization.CultureInfo info)
        {
            try
            {
                if (resourceReader == null)
                    resourceReader = new ResXResourceReader(fileName);
                return resourceReader;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// The ?? assignment caches the writer, so a later call returns the same instance and does
        /// not truncate the file again.
        /// </summary>
        public IResourceWriter GetResourceWriter(System.Globalization.CultureInfo info)
        {
            try
            {
                return resourceWriter ??
                    (resourceWriter = CreateResXResourceWriter(fileName, _serviceProvider));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Both paths open the file with append set to false, which truncates it, and use a UTF-8
        /// encoding that emits a byte-order mark.
        /// </summary>
        private static ResXResourceWriter CreateResXResourceWriter(string fileName, IServiceProvider serviceProvider)
        {
            var writer = CreateResXResourceWriterWithTypeNameConverter(fileName, serviceProvider);
            if (writer != null) return writer;
            var utf8 = new UTF8Encoding(true);
            var stream = new StreamWriter(fileName, false, utf8);
            return new ResXResourceWriter(stream);
        }

        /// <summary>
        /// Every missing piece returns null so the caller falls back. The interface type is
        /// resolved by name at run time and is null if System.Design or the type can't be loaded.
        /// </summary>
        private static ResXResourceWriter CreateResXResourceWriterWithTypeNameConverter(string fileName, IServiceProvider serviceProvider)
        {
            if (serviceProvider == null) return null;
            var multitargetHelperServiceType = Type.GetType("System.ComponentModel.Design.IMultitargetHelperService, System.Design");
            if (multitargetHelperServiceType == null) return null;
            var multitargetHelperService = serviceProvider.GetService(multitargetHelperServiceType);
            if (multitargetHelperService == null) return null;
            var typeNameMethod = multitargetHelperService.GetType().GetMethod("TypeNameConverter");
            if (typeNameMethod == null) return null;
            var funcType = typeof(Func<Type, string>);
            // If TypeNameConverter doesn't fit Func<Type, string>, CreateDelegate throws; that
            // exception reaches GetResourceWriter's catch, which returns null.
            var typeNameConverter = Delegate.CreateDelegate(funcType, multitargetHelperService, typeNameMethod);
            // The converter-taking constructor is looked up rather than called, so its absence
            // yields null instead of a compile-time dependency.
            var ctor = typeof(ResXResourceWriter).GetConstructor(new[] { typeof(TextWriter), funcType });
            if (ctor == null) return null;
            var utf8 = new UTF8Encoding(true);
            var stream = new StreamWriter(fileName, false, utf8);
            return (ResXResourceWriter)ctor.Invoke(new object[] { stream, typeNameConverter });
        }
    }
}
