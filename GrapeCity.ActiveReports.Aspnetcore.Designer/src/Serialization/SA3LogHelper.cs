/*
 * Writes license diagnostics to log files and collects trace events from the runtime license
 * search. LicenseLogger resolves its folder through ProductPaths.GetLogFolder in IsLoggingEnabled,
 * which its callers check before WriteProductLog or WriteRuntimeLog. Each write creates a new file
 * listing the product and its candidate licenses; runtime logs also add the stack and the loaded
 * assemblies with their license resources. LicenseTraceLog is filled by LicenseHelper's search
 * with one TraceEntry per outcome, in call order, and GetTraceLines turns each entry into a mode
 * key with five display strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Diagnostics;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    /// <summary>
    /// 授权跟踪日志
    /// </summary>
    internal static class LicenseLogger
    {
        /// <summary>
        /// Null means not yet resolved. An empty string from ProductPaths disables logging and is
        /// kept, while a null result is requested again on the next check.
        /// </summary>
        internal static string logFolder;

        internal static bool IsLoggingEnabled()
        {
            if (logFolder == null)
                logFolder = ProductPaths.GetLogFolder();
            return !string.IsNullOrEmpty(logFolder);
        }

        /// <summary>
        /// 授权引导调用日志
        /// </summary>
        /// <param name="feature">授权组件名称</param>
        /// <param name="productDescriptor">产品信息对象</param>
        /// <param name="product">产品信息约束对象</param>
        internal static void WriteProductLog(string feature, ProductInfo productDescriptor, ProductEntry product)
        {
            // Returns at once while the folder is unresolved or empty, so this relies on
            // IsLoggingEnabled having run first.
            if (string.IsNullOrEmpty(logFolder)) return;
            // Each call creates a file named by local time to ten-thousandths of a second.
            // File.CreateText overwrites, so two logs in the same tick leave only the later one.
            using (var writer = File.CreateText(Path.Combine(logFolder, string.Format("{0:yyMMddHHmmssffff}.log", DateTime.Now))))
            {
                writer.WriteLine(string.Format("Machine: {0}", System.Environment.MachineName));
                writer.WriteLine(string.Format("Product: {0}, {1}, {2}", productDescriptor.Code, productDescriptor.Guid, productDescriptor.Version));
                writer.WriteLine(string.Format("Feature: {0}", feature));
                if (product != null)
                {
                    writer.WriteLine("Data:");
                    // The product's native data is written as is, while each license's native data
                    // below is Base64-encoded, with null treated as an empty string.
                    writer.WriteLine(product.Data.NativeData);
                    foreach (var item in product.Licenses)
                    {
                        writer.WriteLine(string.Format("{0}, State={1}, Trial={2}, Expired={3}, Native={4}",
                            item.DisplayName, item.State, item.Trial, item.ExpiredDate, CryptoHelper.ToBase64(item.NativeData ?? string.Empty)));
                    }
                }
            }
        }

        /// <summary>
        /// 运行时授权搜索调用日志
        /// </summary>
        /// <param name="productCode">产品代码</param>
        /// <param name="productFeature">授权组件名称</param>
        /// <param name="licenses">产品约束集合</param>
        internal static void WriteRuntimeLog(string productCode, string productFeature, List<ActivationInfo> licenses)
        {
            if (string.IsNullOrEmpty(logFolder)) return;
            // Uses the same file naming, and the same overwrite behaviour, as WriteProductLog.
            using (var writer = File.CreateText(Path.Combine(logFolder, string.Format("{0:yyMMddHHmmssffff}.log", DateTime.Now))))
            {
                writer.WriteLine(string.Format("Product: {0}, {1}", productCode, productFeature));
                writer.WriteLine(string.Format("Entry Assembly: {0}", AssemblyName(Assembly.GetEntryAssembly())));
                // Both the calling and the executing assembly are resolved from inside this
                // method, so they describe the logger's own call chain.
                writer.WriteLine(string.Format("Calling Assembly: {0}", AssemblyName(Assembly.GetCallingAssembly())));
                writer.WriteLine(string.Format("Executing Assembly: {0}", AssemblyName(Assembly.GetExecutingAssembly())));
                writer.WriteLine(new string('-', 80));
                writer.WriteLine(string.Format("Loaded Licenses", Array.Empty<object>()));
                foreach (var item in licenses)
                {
                    writer.WriteLine(string.Format("{0}, State={1}, Trial={2}, Expired={3}, Native={4}",
                        item.DisplayName, item.State, item.Trial, item.ExpiredDate, CryptoHelper.ToBase64(item.NativeData ?? string.Empty)));
                }
                writer.WriteLine(new string('-', 80));
                // After the licenses come the stack frames and then every loaded assembly, with
                // each section separated by a line of 80 dashes.
                StackTrace(writer);
                writer.WriteLine(new string('-', 80));
                foreach (var item in AppDomain.CurrentDomain.GetAssemblies())
                {
                    AssemblyList(writer, item);
                }
            }
        }

        /// <summary>
        /// 记录方法调用堆栈，失败时记录异常信息
        /// </summary>
        /// <param name="writer">日志文件的流式写入器</param>
        private static void StackTrace(StreamWriter writer)
        {
            try
            {
                // The seven innermost frames are skipped. Each remaining frame is written as its
                // declaring type and method name passed through Base32Encoder, and a frame without
                // a method is written as "  at ?".
                var frames = new System.Diagnostics.StackTrace(7).GetFrames();
                for (int i = 0; i < frames.Length; i++)
                {
                    var method = frames[i].GetMethod();
                    if (method != null)
                        writer.WriteLine(Base32Encoder.TextToBase32(string.Format("  at {0}.{1}", method.DeclaringType?.FullName, method.Name)));
                    else
                        writer.WriteLine(Base32Encoder.TextToBase32("  at ?"));
                }
            }
            catch (Exception ex)
            {
                // A failure writes the exception type, message and stack in place of the remaining
                // frames.
                writer.WriteLine("- Exception:" + ex.GetType()?.ToString());
                writer.WriteLine(ex.Message);
                writer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// 记录当前程序集信息到日志文件
        /// </summary>
        /// <param name="writer">日志文件的流式写入器</param>
        /// <param name="asm">要记录的程序集对象</param>
        private static void AssemblyList(StreamWriter writer, Assembly asm)
        {
            try
            {
                writer.WriteLine("- " + asm.GetName()?.ToString());
                // A dynamic assembly is marked as such, and its module and resource listings are
                // skipped.
                if (asm.IsDynamic)
                {
                    writer.WriteLine("  - [Dynamic]");
                    return;
                }
                writer.WriteLine("  - Modules");
                foreach (var module in asm.Modules)
                {
                    writer.WriteLine(string.Format("    - {0}({1})", module.Name, module.ScopeName));
                }
                writer.WriteLine("  - Resources");
                var names = asm.GetManifestResourceNames();
                for (int i = 0; i < names.Length; i++)
                {
                    var name = names[i];
                    // Only resources ending in .sa3licx, .gclicx or .licenses are dumped, each
                    // with its full content in Base64.
                    if (name.EndsWith(".sa3licx", StringComparison.OrdinalIgnoreCase) ||
						name.EndsWith(".gclicx", StringComparison.OrdinalIgnoreCase) ||
                        name.EndsWith(".licenses", StringComparison.OrdinalIgnoreCase))
                        writer.WriteLine(string.Format("    - {0}= {1}", name, ReadResourceAsBase64(asm, name)));
                }
            }
            catch (Exception ex)
            {
                // A failure ends this assembly's listing with the exception details, and the loop
                // in WriteRuntimeLog goes on to the next assembly.
                writer.WriteLine("- Exception:" + ex.GetType()?.ToString());
                writer.WriteLine(ex.Message);
                writer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// 获取组件信息全名
        /// </summary>
        /// <param name="asm">程序集对象</param>
        /// <returns>返回组件信息全名</returns>
        private static string AssemblyName(Assembly asm)
        {
            // Gives "[null]" for a missing assembly and "[exception]" when its name cannot be
            // read, so the header lines are always written.
            if (asm == null) return "[null]";
            try
            {
                return asm.GetName().ToString();
            }
            catch { return "[exception]"; }
        }

        /// <summary>
        /// 将程序集资源读取为Base64编码
        /// </summary>
        /// <param name="asm">程序集对象</param>
        /// <param name="manifestResourceName">二进制可嵌入文件资源的名称</param>
        /// <returns>返回资源内容的Base64编码</returns>
        private static string ReadResourceAsBase64(Assembly asm, string manifestResourceName)
        {
            var stream = asm.GetManifestResourceStream(manifestResourceName);
            // A missing resource is shown as "[null]" instead of content.
            if (stream == null) return "[null]";
            using (var reader = new BinaryReader(stream))
            {
                // The whole stream is read in one call, sized by its Length cast to int.
                return Convert.ToBase64String(reader.ReadBytes((int)stream.Length));
            }
        }
    }

    /// <summary>
    /// 授权调用报告
    /// </summary>
    internal class LicenseTraceLog
    {
        /// <summary>
        /// 授权状态报告添加授权状态文本值
        /// </summary>
        /// <param name="asm">授权来源的程序集</param>
        /// <param name="key">授权密钥</param>
        public void AppLicxFound(Assembly asm, string key)
        {
            // Each recorder appends one TraceEntry in call order, and the licx events all use the
            // fixed path "licenses.licx".
            cacheEvents.Add(new TraceEntry("Trace_AppLicxFound", asm, "licenses.licx", key));
        }

        /// <summary>
        /// 授权状态报告添加授权状态无效值
        /// </summary>
        /// <param name="asm">授权来源的程序集</param>
        public void AppLicxInvalid(Assembly asm)
        {
            cacheEvents.Add(new TraceEntry("Trace_AppLicxInvalid", asm, "licenses.licx"));
        }

        /// <summary>
        /// 授权状态报告添加未找到授权状态值
        /// </summary>
        /// <param name="asm">授权来源的程序集</param>
        public void AppLicxNotFound(Assembly asm)
        {
            cacheEvents.Add(new TraceEntry("Trace_AppLicxNotFound", asm, "licenses.licx"));
        }

        /// <summary>
        /// 授权状态报告添加授权状态文本值
        /// </summary>
        /// <param name="asm">授权来源的程序集</param>
        /// <param name="key">授权密钥</param>
        public void LibLicxFound(Assembly asm, string key)
        {
            cacheEvents.Add(new TraceEntry("Trace_LibLicxFound", asm, "licenses.licx", key));
        }

        /// <summary>
        /// 授权状态报告添加需要插件授权状态文本值
        /// </summary>
        /// <param name="asm">授权来源的程序集</param>
        /// <param name="key">授权密钥</param>
        public void LibLicxPluginRequired(Assembly asm, string key)
        {
            cacheEvents.Add(new TraceEntry("Trace_LibLicxPluginRequired", asm, "licenses.licx", key));
        }

        /// <summary>
        /// 授权状态报告添加授权状态无效值
        /// </summary>
        /// <param name="asm">授权来源的程序集</param>
        public void LibLicxInvalid(Assembly asm)
        {
            cacheEvents.Add(new TraceEntry("Trace_LibLicxInvalid", asm, "licenses.licx"));
        }

        /// <summary>
        /// 授权状态报告添加授权状态文本值
        /// </summary>
        /// <param name="asm">授权来源的程序集</param>
        /// <param name="path">sa3licx文件路径</param>
        /// <param name="key">授权密钥</param>
        /// <param name="target">目标文件</param>
        public void Sa3licxFound(Assembly asm, string path, string key, string target)
        {
            cacheEvents.Add(new TraceEntry("Trace_Sa3licxFound", asm, path, key, target));
        }

        /// <summary>
        /// 授权状态报告添加授权状态无效值
        /// </summary>
        /// <param name="asm">授权来源的程序集</param>
        /// <param name="path">sa3licx文件路径</param>
        public void Sa3licxInvalid(Assembly asm, string path)
        {
            cacheEvents.Add(new TraceEntry("Trace_Sa3licxInvalid", asm, path));
        }

        /// <summary>
        /// 授权状态报告添加目标无效值
        /// </summary>
        /// <param name="asm">授权来源的程序集</param>
        /// <param name="path">sa3licx文件路径</param>
        /// <param name="key">授权密钥</param>
        /// <param name="target">目标文件(导致无效的来源)</param>
        /// <param name="expectedTarget">期望的目标程序集</param>
        public void Sa3licxInvalidTarget(Assembly asm, string path, string key, string target, Assembly expectedTarget)
        {
            cacheEvents.Add(new TraceEntry("Trace_Sa3licxInvalidTarget", asm, path, key, target, expectedTarget));
        }

        /// <summary>
        /// 授权状态报告添加未找到授权状态值
        /// </summary>
        /// <param name="asm">授权来源的程序集</param>
        /// <param name="path">授权来源的sa3licx文件路径</param>
        public void Sa3licxNotFound(Assembly asm, string path)
        {
            cacheEvents.Add(new TraceEntry("Trace_Sa3licxNotFound", asm, path));
        }

        /// <summary>
        /// 授权缓存事件
        /// </summary>
        private class TraceEntry
        {
            /// <summary>
            /// Mode holds the trace key, such as "Trace_Sa3licxFound"; optional fields that are not
            /// passed stay null.
            /// </summary>
            public string Mode;
            public Assembly Assembly;
            public string Path;
            public string Key;
            public string Target;
            public Assembly ExpectedTarget;

            public TraceEntry(string mode, Assembly asm, string path, string key = null, string target = null, Assembly expectedTarget = null)
            {
                Mode = mode;
                Assembly = asm;
                Path = path;
                Key = key;
                Target = target;
                ExpectedTarget = expectedTarget;
            }
        }

        /// <summary>
        /// 获取授权跟踪线
        /// </summary>
        /// <returns>返回授权跟踪线的值集合</returns>
        public IEnumerable<KeyValuePair<string, string[]>> GetTraceLines()
        {
            foreach (var item in cacheEvents)
            {
                // Entries are enumerated lazily, each becoming its mode plus five texts: the
                // assembly's simple name, the path, the key, the target and the TargetInvalid
                // text. Every text except the path has null replaced by "[null]".
                var target_text = TargetInvalid(item.Assembly, item.ExpectedTarget);
                yield return new KeyValuePair<string, string[]>(
                    item.Mode,
                    new[] { item.Assembly?.GetName()?.Name ?? "[null]", item.Path, item.Key ?? "[null]", item.Target ?? "[null]", target_text ?? "[null]" });
            }
        }

        /// <summary>
        /// 获取程序集第一个模块名
        /// </summary>
        /// <param name="asm">程序集对象</param>
        /// <returns>返回程序集第一个模块名</returns>
        private static string FirstModule(Assembly asm)
        {
            try
            {
                // Returns the first module's name, or an empty string when there is no assembly,
                // no module or reading fails.
                return asm?.Modules.FirstOrDefault()?.Name ?? string.Empty;
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// 生成目标无效文本信息
        /// </summary>
        /// <param name="asm">当前程序集</param>
        /// <param name="expectedTarget">期望的目标程序集</param>
        /// <returns>返回生成的目标无效文本信息</returns>
        private static string TargetInvalid(Assembly asm, Assembly expectedTarget)
        {
            // With first modules "Lib.dll" and "App.exe": no assembly and no expected target gives
            // an empty string, and no assembly gives "App.exe.dll". A missing or identical
            // expected target gives "Lib.dll.exe", and otherwise the result is
            // "Lib.dll.App.exe.dll".
            if (asm == null)
            {
                if (expectedTarget == null)
                    return string.Empty;
                return FirstModule(expectedTarget) + ".dll";
            }
            if (expectedTarget == null || expectedTarget == asm)
            {
                return FirstModule(asm) + ".exe";
            }
            return FirstModule(asm) + "." + FirstModule(expectedTarget) + ".dll";
        }

        /// <summary>
        /// 授权缓存事件列表
        /// </summary>
        private List<TraceEntry> cacheEvents = new List<TraceEntry>();
    }
}
