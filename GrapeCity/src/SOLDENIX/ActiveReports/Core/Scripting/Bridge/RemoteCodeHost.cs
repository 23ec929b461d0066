/*
 * Turns a CustomCode bundle into a custom code module inside whatever domain the loader created
 * the host in. BuildCustomCodeModule loads each named code module assembly, then resolves and
 * instantiates each named class, trying the instance factory first and then a public parameterless
 * constructor. It also compiles the report's Visual Basic code into a class named Code. Compiled
 * code objects are cached per hash of the source in a static dictionary shared by all hosts in the
 * domain, and each build gets a fresh instance of the cached type. Class instances are injected
 * into same-named writable properties of that instance before everything goes to
 * ScriptObject.CreateCustomCodeModule.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Core.Rendering.Remote;
using GrapeCity.ActiveReports.Core.Scripting;
using GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes;
using GrapeCity.ActiveReports.Rendering.Tools;

#pragma warning disable 1591
#region Designer generated code

namespace GrapeCity.ActiveReports.Core.Scripting.Bridge
{
    internal sealed class RemoteCodeHost : MarshalByRefObject
    {
        IAssemblyLoader _assemblyLoader;
        IInstanceFactory _instanceFactory;
        /// <summary>
        /// Static, so compiled code outlives a single host. Keyed by GetKey of the source, it holds
        /// the object from the first build of that source, and later builds only reuse its type.
        /// </summary>
        static readonly ConcurrentDictionary<string, object> customCodeDictionary = new ConcurrentDictionary<string, object>();

        private IAssemblyLoader webAssemblyLoaderPrivate
        {
            get
            {
                return this._assemblyLoader;
            }
            set
            {
                this._assemblyLoader = value;
            }
        }
        private IInstanceFactory webInstanceFactoryPrivate
        {
            get
            {
                return this._instanceFactory;
            }
            set
            {
                this._instanceFactory = value;
            }
        }

        public RemoteCodeHost(IAssemblyLoader assemblyLoader, IInstanceFactory instanceFactory)
        {
            this.webAssemblyLoaderPrivate = assemblyLoader;
            this.webInstanceFactoryPrivate = instanceFactory;
        }

        /// <summary>
        /// Returns null when the name cannot be found, is refused by security or is not a valid
        /// image; an empty name and any other failure throw.
        /// </summary>
        Assembly TryLoadAssembly(string assemblyName)
        {
            if (string.IsNullOrEmpty(assemblyName))
                throw new ArgumentNullException(nameof(assemblyName));

            Assembly assembly = null;

            try
            {
                assembly = this.LoadSafeAssembly(assemblyName);
            }
            catch (FileNotFoundException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
            catch (BadImageFormatException)
            {
            }

            if (assembly == null)
            {
                return null;
            }

            return assembly;
        }

        /// <summary>
        /// The name is tried first with Type.GetType, which resolves assembly-qualified names, and
        /// otherwise against each assembly the loader reports, in that order. The first match wins,
        /// and an unresolved name yields null.
        /// </summary>
        object TryGetClassInstance(string className)
        {
            var codeClassType = Type.GetType(className, false);
            if (codeClassType == null)
            {
                foreach (var assembly in this.webAssemblyLoaderPrivate.GetAssemblies())
                {
                    codeClassType = assembly.GetType(className, false);
                    if (codeClassType != null)
                    {
                        break;
                    }
                }
            }

            return CreateInstance(codeClassType, true);
        }

        /// <summary>
        /// With tryFactory the instance factory gets the first chance. A null from it falls back to
        /// the public parameterless constructor, and a type without one yields null.
        /// </summary>
        object CreateInstance(Type type, bool tryFactory)
        {
            if (type == null)
            {
                return null;
            }
            if (tryFactory)
            {
                var instaceFromFactory = webInstanceFactoryPrivate?.CreateInstance(type);
                if (instaceFromFactory != null)
                {
                    return instaceFromFactory;
                }
            }

            var constructor = type.GetConstructor(Type.EmptyTypes);

            if (constructor == null)
            {
                return null;
            }

            return constructor.Invoke(new object[] { });
        }

        /// <summary>
        /// Modules are loaded before the code object is built because their locations become
        /// compiler references for it.
        /// </summary>
        internal object BuildCustomCodeModule(CustomCode customCode)
        {
            var customCodeModules = GetCustomCodeModules(customCode);
            var customCodeClassesDictionary = this.GetCustomCodeClassesDictionary(customCode);

            object codeObj = GetCodeObject(customCode, customCodeModules);
            // Property names match instance names case-insensitively through the dictionary's
            // comparer, so an instance named report fills a writable property Report. Without a
            // code object, the instances are only passed on.
            if (codeObj != null && customCodeClassesDictionary.Count > 0)
            {
                foreach (var property in codeObj.GetType().GetProperties())
                {
                    if (property.CanWrite && customCodeClassesDictionary.ContainsKey(property.Name))
                    {
                        property.SetValue(codeObj, customCodeClassesDictionary[property.Name]);
                    }
                }
            }

            // Null is returned only when there is no code object, no class instance and no loaded
            // module, for example when every module and class name failed to resolve.
            if (codeObj != null || customCodeClassesDictionary.Count != 0 || customCodeModules.Count != 0)
            {
                return ScriptObject.CreateCustomCodeModule(codeObj, customCodeClassesDictionary, customCodeModules);
            }
            return null;
        }

        /// <summary>
        /// Class names that cannot be resolved or instantiated are skipped silently. For duplicate
        /// instance names, compared ignoring case, the first instance created wins.
        /// </summary>
        private Dictionary<string, object> GetCustomCodeClassesDictionary(CustomCode customCode)
        {
            var classesDictionary = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var instance in customCode.ClassInstances ?? Enumerable.Empty<CodeClassInstance>())
            {
                var classInstance = TryGetClassInstance(instance.ClassName);
                if (classInstance != null && !classesDictionary.ContainsKey(instance.InstanceName))
                {
                    classesDictionary.Add(instance.InstanceName, classInstance);
                }
            }
            return classesDictionary;
        }

        /// <summary>
        /// Keeps the order of CodeModules and drops every name TryLoadAssembly could not load.
        /// </summary>
        private List<Assembly> GetCustomCodeModules(CustomCode customCode)
        {
            var customCodeModules = new List<Assembly>();
            foreach (var assembly in (customCode.CodeModules??Enumerable.Empty<string>()).Select(j => new { Name = j, Assembly = this.TryLoadAssembly(j) }).Where(j => j.Assembly != null).Select(j => j.Assembly))
            {
                customCodeModules.Add(assembly);
            }

            return customCodeModules;
        }

        private object GetCodeObject(CustomCode customCode, List<Assembly> modules)
        {
            // netstandard.dll is looked for in the folder of the assembly that defines object.
            var path = Path.GetDirectoryName(typeof(object).GetTypeInfo().Assembly.Location);
            var netstandardReference = Path.Combine(path, "netstandard.dll");
            Func<object> createCodeInstance = () =>
            {
                // Case-insensitive set, so a module whose location equals one of the fixed
                // references is passed to the compiler only once.
                var refAssemblies = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) {
                    netstandardReference,
                    new Uri(System.Reflection.Assembly.GetExecutingAssembly().Location).LocalPath,
                    new Uri(typeof(Parameter).Assembly.Location).LocalPath,
                    new Uri(typeof(ReportProxy).Assembly.Location).LocalPath
                };
                modules.ForEach(assembly => refAssemblies.Add(assembly.Location));

                // When Code is an empty string, it still gets a cache key, whose entry holds null,
                // and no code object is created.
                if (string.IsNullOrEmpty(customCode.Code))
                {
                    return null;
                }

                return this.BuildCodeObject(customCode.Code, refAssemblies.ToArray());
            };

            var codeKey = GetKey(customCode.Code);
            var cachedCode = customCodeDictionary.GetOrAdd(codeKey, createCodeInstance());
            // The cached entry is not returned itself. A new instance of its type is made with its
            // parameterless constructor and without the instance factory, so each module gets its
            // own object.
            return cachedCode == null ? null : this.CreateInstance(cachedCode.GetType(), false);
        }

        /// <summary>
        /// Wraps the report code as the body of a Visual Basic class Code deriving from
        /// MarshalByRefObject, preceded by fixed Imports and followed by an IsDBNull helper. It
        /// compiles this against the given references and returns an instance, or throws
        /// ReportScriptException when compilation reports errors.
        /// </summary>
        private object BuildCodeObject(string code, string[] references)
        {
            string imports = "Imports System" + "\r\n";
            imports += "Imports System.Math" + "\r\n";
            imports += "Imports System.Convert" + "\r\n";
            imports += "Imports Microsoft.VisualBasic" + "\r\n";
            imports += "Imports Microsoft.VisualBasic.Conversion" + "\r\n";
            imports += "Imports Microsoft.VisualBasic.Interaction" + "\r\n";
            imports += "Imports Microsoft.VisualBasic.Information" + "\r\n";
            imports += "Imports Microsoft.VisualBasic.Constants" + "\r\n";
            imports += "Imports Microsoft.VisualBasic.DateAndTime" + "\r\n";
            imports += "Imports Microsoft.VisualBasic.Strings" + "\r\n";
            imports += "Imports GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes" + "\r\n ";

            string classDeclarationStart = "Public Class Code" + "\r\n";
            classDeclarationStart += "Inherits MarshalByRefObject" + "\r\n";
            string methodIsDBNull = "\r\nPrivate Function IsDBNull(ByVal expression As Object) As Boolean\r\n    Return System.Convert.IsDBNull(expression)\r\nEnd Function\r\n";

            string classDeclarationEnd = "\r\nEnd Class";

            var classSource = imports + classDeclarationStart + code + methodIsDBNull + classDeclarationEnd;
            Assembly assembly;
            IEnumerable<CompilationResult> errors;
            const bool enableDebug = false;
            if (CodeCompiler.TryCompile(Language.VB, classSource, references, webAssemblyLoaderPrivate, out assembly, out errors, enableDebug))
            {
                // The class is looked up by the plain name Code; if it is not found, null is
                // returned rather than an error.
                var type = assembly.GetType("Code");
                if (type == null)
                {
                    return null;
                }
                return this.CreateInstance(type, false);

            }
            else
            {
                if (errors != null)
                {
                    int numberOfPreCodeLines = imports.LinesNumber() + classDeclarationStart.LinesNumber();
                    var resultErrors = new StringBuilder("Code Compile Errors: ");
                    var hasError = false;
                    int errorCounter = 0;
                    // Diagnostics are numbered from 0 in the message. Warnings are listed, but
                    // only an error makes it throw, and ErrorData carries every message, warnings
                    // included.
                    foreach (CompilationResult result in errors.Where(
                            result => result.Severity == Severity.Warning || result.Severity == Severity.Error))
                    {
                        resultErrors.Append(string.Format("\r\n\t{0}: {1} '{2}' at line {3}, column {4};",
                                                          result.Severity == Severity.Warning ? "Warning" : "Error",
                                                          errorCounter++, result.Message,
                                                          result.LineNumber - numberOfPreCodeLines,
                                                          result.CharacterNumber));
                        if (result.Severity == Severity.Error)
                        {
                            hasError = true;
                        }
                    }

                    if (hasError)
                    {
                        throw new ReportScriptException(resultErrors.ToString())
                        {
                            ErrorData = errors.Select(err => err.Message).ToArray()
                        };
                    }
                }
            }

            return null;
        }

        Assembly LoadSafeAssembly(string assemblyName)
        {
            return this.webAssemblyLoaderPrivate.LoadFromAssemblyName(new AssemblyName(assemblyName));
        }

        /// <summary>
        /// Builds the cache key from the source's UTF-8 bytes hashed by HashCalculator.ComputeMD5,
        /// written by BitConverter as hyphen-separated uppercase hex pairs, such as 0A-FF for the
        /// bytes 10 and 255.
        /// </summary>
        static string GetKey(string code)
        {
            return BitConverter.ToString(HashCalculator.ComputeMD5(Encoding.UTF8.GetBytes(code)));
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class AssertHelper
    {
        /// <summary>
        /// Runs the action with reflection member access asserted, passing through the flag
        /// ExecuteWithAssert supplies.
        /// </summary>
        public static void ExecuteWithMemberAccessAssert(Action<bool> action)
        {
            var permission = new System.Security.Permissions.ReflectionPermission(System.Security.Permissions.ReflectionPermissionFlag.MemberAccess);
            ExecuteWithAssert(permission, isTrusted =>
            {
                action(isTrusted);
            });
        }

        /// <summary>
        /// Calls action(true) under the asserted permission. If Assert or the action throws
        /// SecurityException, or Assert throws InvalidOperationException, the action runs with
        /// false instead, a second time if it had already started, so callers must tolerate that.
        /// An InvalidOperationException from the action itself is rethrown, and the assert is
        /// reverted in finally, after any retry, only if it was made.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        public static void ExecuteWithAssert(System.Security.CodeAccessPermission permission, Action<bool> action)
        {
            if (permission == null)
            {
                throw new ArgumentNullException(nameof(permission));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            bool permissionAsserted = false;
            bool attemptingToInvokeWithPermitedFlag = false;
            try
            {
                permission.Assert();
                permissionAsserted = true;
                attemptingToInvokeWithPermitedFlag = true;
                action(true);
            }
            catch (System.Security.SecurityException)
            {
                _ = AppDomain.CurrentDomain.IsFullyTrusted;
                action(false);
            }
            catch (InvalidOperationException)
            {
                _ = AppDomain.CurrentDomain.IsFullyTrusted;

                if (attemptingToInvokeWithPermitedFlag)
                {
                    throw;
                }

                action(false);
            }
            finally
            {
                if (permissionAsserted)
                {
                    System.Security.CodeAccessPermission.RevertAssert();
                }
            }
        }
    }
}

#endregion Designer generated code
