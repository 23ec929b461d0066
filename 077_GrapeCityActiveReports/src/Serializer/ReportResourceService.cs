/*
 * Serves the designer's resource reader and writer for one .resx file. Each is created on first
 * request and then reused for every later call, whatever culture is asked for. When the service
 * provider offers the designer's multitargeting type name converter, found through reflection, the
 * writer is built with it; otherwise it is a plain writer over the same file. Creation failures
 * come back as null instead of exceptions, and Dispose releases the writer and drops the provider.
 */
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace GrapeCity.ActiveReports.Serializer
{
    using System;
    using System.ComponentModel.Design;
    using System.IO;
    using System.Text;

    internal class ReportResourceService : IResourceService, IDisposable
    {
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

        public IResourceReader GetResourceReader(CultureInfo info)
        {
            try
            {
                // A failed construction leaves the field null, so the next call tries again.
                if (this.resourceReader == null)
                {
                    this.resourceReader = new ResXResourceReader(this.fileName);
                }
                return this.resourceReader;
            }
            catch
            {
                return null;
            }
        }

        public IResourceWriter GetResourceWriter(CultureInfo info)
        {
            try
            {
                var result = resourceWriter;

                // The writer opens the file for overwrite, not append, so the first request
                // truncates any existing content of the file.
                if (result == null)
                    result = resourceWriter = CreateResXResourceWriter(this.fileName, _serviceProvider);

                return result;
            }
            catch
            {
                return null;
            }
        }

        static ResXResourceWriter CreateResXResourceWriter(string fileName, IServiceProvider serviceProvider)
        {
            ResXResourceWriter result = CreateResXResourceWriterWithTypeNameConverter(fileName, serviceProvider);

            if (result != null)
                return result;
            
            var utf8NoBOM = new UTF8Encoding(true);
            return new ResXResourceWriter(new StreamWriter(fileName, append: false, encoding: utf8NoBOM));
        }
        
        /// <summary>
        /// Each step returns null when its piece is missing: the IMultitargetHelperService type in
        /// System.Design, the service from the provider, its TypeNameConverter method, or a
        /// ResXResourceWriter constructor taking a TextWriter and a Func&lt;Type, string&gt;. A
        /// null sends the caller to the plain writer. A converter method whose signature does not
        /// fit Func&lt;Type, string&gt; makes CreateDelegate throw, and GetResourceWriter turns
        /// that into null.
        /// </summary>
        static ResXResourceWriter CreateResXResourceWriterWithTypeNameConverter(string fileName, IServiceProvider serviceProvider)
        {
            if (serviceProvider == null)
                return null;
            
            var multitargetHelperServiceType = Type.GetType("System.ComponentModel.Design.IMultitargetHelperService, System.Design");

            if (multitargetHelperServiceType == null)
                return null;

            var multitargetHelperService = serviceProvider.GetService(multitargetHelperServiceType);

            if (multitargetHelperService == null)
                return null;

            var typeNameConverter = multitargetHelperService.GetType().GetMethod("TypeNameConverter");

            if (typeNameConverter == null)
                return null;

            var typeNameConverterDelegateType = typeof(Func<Type, string>);

            var typeNameConverterDelegate = Delegate.CreateDelegate(typeNameConverterDelegateType, multitargetHelperService, typeNameConverter);

            var writerConstructor = typeof(ResXResourceWriter).GetConstructor(new[] { typeof(TextWriter), typeNameConverterDelegateType });
            
            if (writerConstructor == null)
                return null;

            // UTF8Encoding(true) tells the writer to emit a byte-order mark at the start of the
            // file.
            var utf8NoBOM = new UTF8Encoding(true);
            var writer = new StreamWriter(fileName, append: false, encoding: utf8NoBOM);
            
            return (ResXResourceWriter)writerConstructor.Invoke(new object[] { writer, typeNameConverterDelegate });
        }
    }
}
