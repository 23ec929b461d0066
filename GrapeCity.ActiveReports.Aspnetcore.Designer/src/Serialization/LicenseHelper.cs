/*
 * Works out which license activations apply to a product descriptor, in two modes, and writes the
 * result into a LicenseReport. In design mode a product entry is loaded from ProductRegistry once
 * per upper-cased product code and cached in productDict. In runtime mode the saved keys of the
 * license context and embedded ".sa3licx" resource lines of loaded assemblies are searched, sorted
 * and cached in runtimeDict under a synthetic assembly-qualified name built from feature, code and
 * version. Both paths keep only candidates with the descriptor's Guid, a non-Invalid state, the
 * requested feature and the descriptor's Accepts before calling UpdateLicense. Runtime searches
 * record each found or rejected source on the report's trace log, and SaveLicenseKey writes the
 * four-field key layout that FromLicensedKey reads back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GARRITO;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
	/// <summary>
	/// 产品信息授权状态检查类
	/// </summary>
	internal static class LicenseHelper
	{
		/// <summary>
		/// Product entries keyed by upper-cased product code. A null result from ProductRegistry is
		/// stored too, so a missing product is not looked up again in this process.
		/// </summary>
		private static Dictionary<string, ProductEntry> productDict;
		/// <summary>
		/// Sorted runtime activations keyed by the LicensedTypeProxy name, so each combination of
		/// feature, code and version is searched once.
		/// </summary>
		private static Dictionary<string, List<ActivationInfo>> runtimeDict;
		/// <summary>
		/// Lower-cased entry assembly names that IsDesignMode treats as design-time hosts.
		/// </summary>
		private static HashSet<string> designTimeAppSet;

		/// <summary>
		/// 构造方法，初始化授权标识相关的字段
		/// </summary>
		static LicenseHelper()
		{
			productDict = new Dictionary<string, ProductEntry>();
			runtimeDict = new Dictionary<string, List<ActivationInfo>>();
			designTimeAppSet = new HashSet<string>();

			// known apps
			AddDesignTimeApp("UserControlTestContainer");
			AddDesignTimeApp("WpfSurface");
			AddDesignTimeApp("DesignToolsServer");
			AddDesignTimeApp("testhost");
		}

		/// <summary>
		/// 获取程序集限定名。
		/// </summary>
		/// <param name="feature">授权组件名称</param>
		/// <param name="code">产品代码</param>
		/// <param name="version">产品版本</param>
		/// <returns>返回拆分好的限定名称</returns>
		private static string AssemblyQualifiedName(string feature, string code, Version version)
		{
			// A null or empty feature drops the feature segment. With code "xy" and version 2.0, a
			// null feature gives "GARRITO.XY, 2.0" and feature "pdf" gives "GARRITO.XY.PDF, 2.0".
			if (string.IsNullOrEmpty(feature)) return string.Format("GARRITO.{0}, {1}", code.ToUpperInvariant(), version);
			return string.Format("GARRITO.{0}.{1}, {2}", code.ToUpperInvariant(), feature.ToUpperInvariant(), version);
		}

		/// <summary>
		/// 获取产品信息并进行授权检查
		/// </summary>
		/// <param name="report">报告封装对象</param>
		/// <param name="feature">授权组件名称</param>
		/// <param name="productDescriptor">产品信息（描述符）对象</param>
		private static void UpdateReport(LicenseReport report, string feature, ProductInfo productDescriptor)
		{
			// Codes are compared upper-cased, so "ab" and "AB" share one cache entry.
			var productCode = productDescriptor.Code.ToUpperInvariant();
			ProductEntry product;
			// The first lookup takes no lock, so cache hits stay cheap. The second lookup, under
			// the lock, keeps two threads from both loading and then failing on Dictionary.Add
			// with a duplicate key.
			if (!productDict.TryGetValue(productCode, out product))
			{
				lock (productDict)
				{
					if (!productDict.TryGetValue(productCode, out product))
					{
						product = LoadProduct(productCode);
						productDict.Add(productCode, product);
					}
				}
			}

			// Logging failures are swallowed so that diagnostics cannot change the outcome of the
			// check.
			try
			{
				if (LicenseLogger.IsLoggingEnabled())
					LicenseLogger.WriteProductLog(feature, productDescriptor, product);
			}
			catch { }

			// A null product entry leaves the report untouched.
			if (product != null)
			{
				// match license accepted by calling product
				var list = product.Licenses.Where(x => x.ProductId == productDescriptor.Guid && x.State != ActivationState.Invalid)
					.Where(x => string.IsNullOrEmpty(feature) || x.Features.Contains(feature))
					.Where(x => productDescriptor.Accepts(x));
				// The query is lazy, so the filters run when UpdateLicense enumerates it, against
				// the cached entry's Licenses list.
				report.UpdateLicense(list, productDescriptor);
			}
		}

		/// <summary>
		/// 获取产品信息
		/// </summary>
		/// <param name="productCode">产品代码</param>
		/// <returns>返回产品信息对象</returns>
		private static ProductEntry LoadProduct(string productCode)
		{
			var product = ProductRegistry.LoadProduct(productCode);
			// Unless IsMicrosoftLicense holds, licenses whose LocalUsage is "build-only" in any
			// case are removed before the entry is cached. Because they are gone from the cached
			// entry, they never reach a design-time report in this process.
			if (product != null) if (!IsMicrosoftLicense()) product.Licenses.RemoveAll(x => string.Compare(x.LocalUsage, "build-only", StringComparison.OrdinalIgnoreCase) == 0);
			
			return product;
		}

		/// <summary>
		/// 检查当前程序是否为微软授权
		/// </summary>
		/// <returns>返回真或假</returns>
		private static bool IsMicrosoftLicense()
		{
			var executingAssembly = Assembly.GetEntryAssembly();
			if (executingAssembly != null)
			{
				var name = executingAssembly.FullName;
				// True only for an entry assembly whose full name starts with "lc" and ends with
				// this public key token, both compared case-insensitively. A null entry assembly
				// gives false.
				if (name != null && name.StartsWith("lc", StringComparison.OrdinalIgnoreCase) && name.EndsWith("PublicKeyToken=b03f5f7f11d50a3a", StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>
		/// 产品授权状态检查入口，只经过单个产品检查
		/// </summary>
		/// <param name="feature">授权组件名称</param>
		/// <param name="productDescriptor">产品信息（描述符）对象</param>
		/// <returns>返回报告封装对象</returns>
		internal static LicenseReport CreateDesignLicense(string feature, ProductInfo productDescriptor)
		{
			// False marks a design-time report; the runtime entry points pass true.
			var result = new LicenseReport(false, feature, productDescriptor);
			UpdateReport(result, feature, productDescriptor);
			return result;
		}

		/// <summary>
		/// 产品授权状态检查入口，可经过多个产品检查
		/// </summary>
		/// <param name="feature">授权组件名称</param>
		/// <param name="productDescriptor">产品信息（描述符）对象</param>
		/// <returns>返回报告封装对象</returns>
		internal static LicenseReport CreateDesignLicenses(string feature, params ProductInfo[] productDescriptor)
		{
			// The first descriptor seeds the report, and then every descriptor, the first
			// included, adds its matches. An empty array throws from First before any check runs.
			var result = new LicenseReport(false, feature, productDescriptor.First());
			foreach (var item in productDescriptor)
				UpdateReport(result, feature, item);
			return result;
		}

		/// <summary>
		/// 获取产品授权信息
		/// </summary>
		/// <param name="report">报告封装对象</param>
		/// <param name="feature">授权组件名称</param>
		/// <param name="productDescriptor">产品信息（描述符）对象</param>
		private static void UpdateReport2(LicenseReport report, string feature, ProductInfo productDescriptor)
		{
			// The proxy supplies the cache key and is also the Type whose saved key the license
			// context is asked for.
			var filter = new LicensedTypeProxy(feature, productDescriptor.Code, productDescriptor.Version);
			var index_key = filter.AssemblyQualifiedName;
			List<ActivationInfo> list;
			// This uses the same double-checked cache as UpdateReport. Search trace events land
			// only in the report that triggers the first search for a key; later reports get the
			// cached list with no trace entries.
			if (!runtimeDict.TryGetValue(index_key, out list))
			{
				lock (runtimeDict)
				{
					if (!runtimeDict.TryGetValue(index_key, out list))
					{
						list = SearchRuntimeLicenses(filter, report.CacheEvents);
						runtimeDict.Add(index_key, list);
					}
				}
			}
			if (list != null)
			{
				// ToList builds a new filtered list, so the cached list itself is never changed.
				list = list.Where(x => x.ProductId == productDescriptor.Guid && x.State != ActivationState.Invalid)
					.Where(x => string.IsNullOrEmpty(feature) || x.Features.Contains(feature))
					.Where(x => productDescriptor.Accepts(x))
					.ToList();
				report.UpdateLicense(list, productDescriptor);
			}
		}

		/// <summary>
		/// 获取产品授权信息
		/// </summary>
		/// <param name="feature">授权组件名称</param>
		/// <param name="productDescriptor">产品信息（描述符）对象</param>
		/// <returns>返回报告封装对象</returns>
		internal static LicenseReport CreateRuntimeLicense(string feature, ProductInfo productDescriptor)
		{
			var result = new LicenseReport(true, feature, productDescriptor);
			UpdateReport2(result, feature, productDescriptor);
			return result;
		}

		/// <summary>
		/// 获取产品授权信息  
		/// </summary>
		/// <param name="feature">授权组件名称</param>
		/// <param name="productDescriptor">产品信息（描述符）对象</param>
		/// <returns>返回报告封装对象</returns>
		internal static LicenseReport CreateRuntimeLicenses(string feature, params ProductInfo[] productDescriptor)
		{
			// Same seeding as CreateDesignLicenses, but candidates come from the cached runtime
			// search.
			var result = new LicenseReport(true, feature, productDescriptor.First());
			foreach (var item in productDescriptor)
				UpdateReport2(result, feature, item);
			return result;
		}

		/// <summary>
		/// 查找所有程序集的授权文档资源以构造一个运行时的授权密钥
		/// </summary>
		/// <param name="filter">程序集限定类型类对象</param>
		/// <param name="trace">查找授权文档资源跟踪</param>
		/// <returns>返回运行时授权对象集合</returns>
		private static List<ActivationInfo> SearchRuntimeLicenses(LicensedTypeProxy filter, LicenseTraceLog trace)
		{
			var result = new List<ActivationInfo>();
			// 查找licenses.licx
			try
			{
				// The current context is swapped out for the lookup and restored afterwards. Any
				// exception is swallowed so that the sa3licx search below still runs.
				var savedContext = System.ComponentModel.LicenseManager.CurrentContext;
				System.ComponentModel.LicenseManager.CurrentContext = null;
				FromLicenseContext(result, System.ComponentModel.LicenseManager.CurrentContext, filter, trace);
				System.ComponentModel.LicenseManager.CurrentContext = savedContext;
			}
			catch { }

			// 查找xxx.sa3licx文件
			FromSa3LicxFiles(result, filter, trace);

			// 将找到的授权排序
			result.Sort(ActivationInfo.Compare);

			// The enabled check and the write are guarded separately, so neither can break the
			// search.
			try
			{
				bool isDiagnostics = false;
				try
				{
					isDiagnostics = LicenseLogger.IsLoggingEnabled();
				}
				catch { }
				if (isDiagnostics)
					LicenseLogger.WriteRuntimeLog(filter.Code, filter.Feature, result);
			}
			catch { }

			// The list is already ordered by ActivationInfo.Compare, so licx and sa3licx hits are
			// interleaved by that order, not by source.
			return result;
		}

		/// <summary>
		/// 生成运行时授权密钥并保存到授权上下文中
		/// </summary>
		/// <param name="context">授权上下文</param>
		/// <param name="feature">授权组件名称</param>
		/// <param name="productDescriptor">产品信息（描述符）对象</param>
		/// <param name="activation">激活数据</param>
		internal static void SaveLicenseKey(System.ComponentModel.LicenseContext context, string feature, ProductInfo productDescriptor, ActivationResult activation)
		{
			// Nothing is saved when there is no activation or it has no native data.
			if (activation == null || activation.NativeData == null)
				return;

			var instance = ProductRegistry.CreateInstanceData();
			// The key has four ';'-separated fields: the current UTC time in Unix milliseconds,
			// the instance ID as 32 hex digits without hyphens, the Base64 of the instance name,
			// and the Base64 of the native data.
			var fields = new List<string>
			{
				DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture),
				instance.InstanceID.ToString("N"),
				CryptoHelper.ToBase64(instance.InstanceName),
				CryptoHelper.ToBase64(activation.NativeData)
			};
			var key = string.Join(";", fields);
			// The key is saved under the same proxy type that FromLicenseContext queries, so
			// feature, code and version must all match for it to be found.
			context.SetSavedLicenseKey(new LicensedTypeProxy(feature, productDescriptor.Code, productDescriptor.Version), key);
		}

		/// <summary>
		/// 从授权上下文中获取最佳匹配的有效授权，并加入到授权列表中
		/// </summary>
		/// <param name="result">授权列表</param>
		/// <param name="licenseContext">授权上下文</param>
		/// <param name="filter">程序集限定类型类对象</param>
		/// <param name="trace">授权检查过程跟踪</param>
		private static void FromLicenseContext(List<ActivationInfo> result, System.ComponentModel.LicenseContext licenseContext, LicensedTypeProxy filter, LicenseTraceLog trace)
		{
			var entryAssembly = Assembly.GetEntryAssembly();
			// A null assembly asks for the application-level key first.
			string savedKey = licenseContext.GetSavedLicenseKey(filter, null);

			if (!string.IsNullOrEmpty(savedKey))
			{
				var info = FromLicensedKey(savedKey, filter);
				if (info != null)
				{
					result.Add(info);
					trace.AppLicxFound(entryAssembly, info.DisplayName);
					return; // already acquired from app.licx
				}
				else
				{
					trace.AppLicxInvalid(entryAssembly);
				}
			}
			else
			{
				// With no entry assembly, nothing is traced here and no library keys are tried
				// below.
				if (entryAssembly != null)
					trace.AppLicxNotFound(entryAssembly);
			}

			// the entry is not found or invalid in the app.licx, try lib xxx.licx
			if (entryAssembly == null)
				return;

			// Library keys are tried per loaded, non-dynamic assembly in load order. The first
			// valid key that is plug-in enabled, or that comes from an assembly sharing the entry
			// assembly's public key token, is added and ends the loop. Invalid or unaccepted keys
			// are only traced.
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm.IsDynamic)
					continue;
				savedKey = licenseContext.GetSavedLicenseKey(filter, asm);
				if (!string.IsNullOrEmpty(savedKey))
				{
					var info = FromLicensedKey(savedKey, filter);
					if (info == null)
					{
						trace.LibLicxInvalid(asm);
					}
					else
					{
						if (!info.AllowPlugIn && !MatchAssembly(asm, entryAssembly))
						{
							trace.LibLicxPluginRequired(asm, info.DisplayName);
						}
						else
						{
							result.Add(info);
							trace.LibLicxFound(asm, info.DisplayName);
							break; // already acquired from lib.licx
						}
					}
				}
			}
		}

		/// <summary>
		/// 从授权密钥中获取完整的授权信息
		/// </summary>
		/// <param name="key">授权密钥</param>
		/// <param name="filter">程序集限定类型类对象</param>
		/// <returns>返回授权对象</returns>
		private static LicenseInfo FromLicensedKey(string key, LicensedTypeProxy filter)
		{
			// A key must split into exactly four fields; "a;b;c" gives three and returns null
			// without parsing.
			var fields = key.Split(';');
			if (fields.Length != 4)
				return null;

			// A non-numeric time, a malformed Guid or bad Base64 throws here and returns null, the
			// same as an invalid key.
			try
			{
				// parse 4 key fields
				var expireTime = DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(fields[0], CultureInfo.InvariantCulture));
				var installationId = Guid.Parse(fields[1]);
				var instanceName = CryptoHelper.TextFromBase64(fields[2]);
				var nativeData = CryptoHelper.TextFromBase64(fields[3]);

				// deserialize native data
				var license_data = LicenseParser.Unpack(nativeData, installationId, instanceName, filter.Code);
				// Here Unpack receives the product code, whereas sa3licx lines are unpacked with a
				// null code.
				if (license_data == null)
					return null; // invalid key, return null directly

				// return licensed info
				return new LicenseInfo(license_data, nativeData, expireTime, instanceName);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// 程序集公共密钥令牌匹配检查
		/// </summary>
		/// <param name="asm">要检查的程序集</param>
		/// <param name="entryAssembly">入口程序集</param>
		/// <returns>返回真或假</returns>
		private static bool MatchAssembly(Assembly asm, Assembly entryAssembly)
		{
			// An assembly without a public key token never matches, even when the entry assembly
			// has none either.
			var token = ProductPublicKeyToken(asm);
			if (!string.IsNullOrEmpty(token))
			{
				var entry_token = ProductPublicKeyToken(entryAssembly);
				if (string.Compare(token, entry_token, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// 获取指定程序集的公共令牌
		/// </summary>
		/// <param name="asm">要检查的程序集</param>
		/// <returns>返回公共密钥令牌字符串</returns>
		private static string ProductPublicKeyToken(Assembly asm)
		{
			try
			{
				var pkt = asm.GetName().GetPublicKeyToken();
				if (pkt != null && pkt.Length > 0)
					return BitConverter.ToString(pkt).Replace("-", String.Empty);
			}
			catch { }
			return String.Empty;
		}

		/// <summary>
		/// 根据限定类型的授权信息类型，收集授权信息
		/// </summary>
		/// <param name="result">授权列表，检查后，在这里收集可用于运行的授权对象</param>
		/// <param name="filter">程序集限定类型类对象，指定检查的授权类型</param>
		/// <param name="trace">授权检查过程跟踪</param>
		private static void FromSa3LicxFiles(List<ActivationInfo> result, LicensedTypeProxy filter, LicenseTraceLog trace)
		{
			var entryAssembly = Assembly.GetEntryAssembly();
			// The entry assembly is scanned first so its trace events come first, and the loop
			// skips it to avoid a second pass.
			if (entryAssembly != null)
				FromSa3LicxFiles(result, filter, entryAssembly, entryAssembly, trace);
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (asm != entryAssembly)
					FromSa3LicxFiles(result, filter, asm, entryAssembly, trace);
			}
		}

		/// <summary>
		/// 根据限定类型的授权信息类型，收集授权信息
		/// </summary>
		/// <param name="result">授权列表，检查后，在这里收集可用于运行的授权对象</param>
		/// <param name="filter">程序集限定类型类对象，指定检查的授权类型</param>
		/// <param name="asm">需要检查授权的程序集</param>
		/// <param name="entryAssembly">程序入口集</param>
		/// <param name="trace">授权检查过程跟踪</param>
		private static void FromSa3LicxFiles(List<ActivationInfo> result, LicensedTypeProxy filter, Assembly asm, Assembly entryAssembly, LicenseTraceLog trace)
		{
			// Dynamic assemblies are skipped before their resources are queried.
			if (asm.IsDynamic) return;
			var resource_names = asm.GetManifestResourceNames();
			bool resource_found = false;
			foreach (var name in resource_names)
			{
				// Only resource names ending in ".sa3licx" count. Every line of such a resource is
				// tried, so one resource can add several licenses.
				if (!name.EndsWith(".sa3licx", StringComparison.OrdinalIgnoreCase)) continue;
				resource_found = true;
				// A read failure drops the rest of that resource but not the other resources.
				try
				{
					// process each line in resource
					var stream = asm.GetManifestResourceStream(name);
					if (stream == null) continue;
					using (var reader = new StreamReader(stream))
					{
						while (!reader.EndOfStream)
						{
							var text = reader.ReadLine();
							var license = AcquireSa3LicenseLine(filter, asm, entryAssembly, name, text, trace);
							if (license != null)
							{
								result.Add(license);
							}
						}
					}
				}
				catch { }
			}
			if (!resource_found)
			{
				// A missing resource is reported only for the entry assembly; other assemblies
				// without one add no trace.
				if (asm == entryAssembly)
					trace.Sa3licxNotFound(asm, "*.sa3licx");
			}
		}

		/// <summary>
		/// 识别并获取授权资源中的授权信息
		/// </summary>
		/// <param name="filter">程序集限定类型类对象，指定检查的授权类型</param>
		/// <param name="asm">授权资源所在的程序集</param>
		/// <param name="entryAssembly">程序入口集</param>
		/// <param name="path">授权资源相对路径</param>
		/// <param name="text">授权资源文本内容</param>
		/// <param name="trace">授权检查过程跟踪</param>
		/// <returns>返回授权对象</returns>
		private static ActivationInfo AcquireSa3LicenseLine(LicensedTypeProxy filter, Assembly asm, Assembly entryAssembly, string path, string text, LicenseTraceLog trace)
		{
			if (string.IsNullOrEmpty(text)) return null;
			// Lines not starting with the product code are skipped without a trace, so one
			// resource can hold lines for several products.
			if (!text.StartsWith(filter.Code, StringComparison.OrdinalIgnoreCase)) return null;
			if (AcquireSa3LicenseLine(text, out var specified_target) is LicenseInfo ad)
			{
				// The target is compared without its .exe or .dll extension, so a target of
				// "App.exe" matches as "App".
				specified_target = RemoveTargetExtension(specified_target);

				// 入口程序集中的授权
				if (asm == entryAssembly)
				{
					// A license in the entry assembly must name the entry assembly itself; the
					// plug-in rules below do not apply to it.
					if (MatchEntryAssembly(asm, specified_target))
					{
						trace.Sa3licxFound(asm, path, ad.DisplayName, specified_target);
						return ad;
					}
					trace.Sa3licxInvalidTarget(asm, path, ad.DisplayName, specified_target, entryAssembly);
					return null;
				}

				// 其他程序集中的授权
				if (VerifyAssembly(asm, entryAssembly, specified_target))
				{
					trace.Sa3licxFound(asm, path, ad.DisplayName, specified_target);
					return ad;
				}
				// In another assembly, a plug-in enabled license is also accepted when its target
				// names that assembly by token or module, without any tie to the entry assembly.
				if (ad.AllowPlugIn && MatchAssemblyByProduct(asm, specified_target))
				{
					trace.Sa3licxFound(asm, path, ad.DisplayName, specified_target);
					return ad;
				}
				trace.Sa3licxInvalidTarget(asm, path, ad.DisplayName, specified_target, entryAssembly);
				return null;
			}

			// error key
			trace.Sa3licxInvalid(asm, path);
			return null;
		}

		/// <summary>
		/// 解析SA3授权资源文本，获取授权信息相关要素
		/// </summary>
		/// <param name="text">SA3授权资源文本</param>
		/// <param name="specifiedTarget">指定的目标程序集相对名称</param>
		/// <returns>返回授权对象</returns>
		private static LicenseInfo AcquireSa3LicenseLine(string text, out string specifiedTarget)
		{
			// Cleared first so that a rejected line leaves an empty target.
			specifiedTarget = string.Empty;
			// SA3XXXX;target-base64;installationID;instanceName-base64;seconds;native-data-base64
			var fields = text.Split(';');
			// A line needs at least six ';'-separated fields, and extra fields are ignored. Unlike
			// licx keys, the time field here is in Unix seconds.
			if (fields.Length < 6) return null;

			try
			{
				var comment = fields[0];
				specifiedTarget = CryptoHelper.TextFromBase64(fields[1]);
				var installationId = Guid.Parse(fields[2]);
				var instanceName = CryptoHelper.TextFromBase64(fields[3]);
				var expireTime = DateTimeOffset.FromUnixTimeSeconds(long.Parse(fields[4], CultureInfo.InvariantCulture));
				var nativeData = CryptoHelper.TextFromBase64(fields[5]);

				// 解包授权数据
				var license_data = LicenseParser.Unpack(nativeData, installationId, instanceName, null);
				if (license_data == null)
					return null; // invalid key, return null directly

				return new LicenseInfo(license_data, nativeData, expireTime, instanceName);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// 运行环境中的程序集匹配检查
		/// </summary>
		/// <param name="asm">要检查的程序集</param>
		/// <param name="entryAssembly">入口程序集</param>
		/// <param name="target">指定的目标程序集名称</param>
		/// <returns>返回真或假</returns>
		private static bool VerifyAssembly(Assembly asm, Assembly entryAssembly, string target)
		{
			try
			{
				// Without an entry assembly, only the target-to-assembly match is checked.
				if (entryAssembly == null) return MatchAssemblyByProduct(asm, target);

				// match application or plug-in
				if (MatchAssemblyByProduct(asm, target) && MatchAssembly(asm, entryAssembly)) return true;

				// match mainly product name
				bool match_plugin_losely = false;
				// Otherwise the target may carry the entry assembly's token or simple name as a
				// dotted prefix. With entry name "App" and target "App.Plugin", the prefix is
				// trimmed and "Plugin" must match this assembly; a target with neither prefix is
				// rejected.
				var product_key = ProductPublicKeyToken(entryAssembly);
				if (!string.IsNullOrEmpty(product_key))
				{
					match_plugin_losely = TrimFullName(ref target, product_key);
				}
				// The name prefix is tried only when the token prefix did not match, so a target
				// is trimmed at most once.
				if (!match_plugin_losely)
				{
					var product_name = entryAssembly.GetName().Name;
					if (!string.IsNullOrEmpty(product_name))
					{
						match_plugin_losely = TrimFullName(ref target, product_name);
					}
				}
				if (!match_plugin_losely)
				{
					return false;
				}

				return MatchAssemblyByProduct(asm, target);
			}
			catch { }
			return false;
		}

		/// <summary>
		/// 入口程序集匹配检查
		/// </summary>
		/// <param name="asm">入口程序集</param>
		/// <param name="target">指定的目标程序集名称</param>
		/// <returns>返回真或假</returns>
		private static bool MatchEntryAssembly(Assembly asm, string target)
		{
			try
			{
				// When the entry assembly has no file location, its name comes from the first
				// command-line argument. "Report.exe" becomes "Report" and is compared with the
				// target case-insensitively.
				if (string.IsNullOrEmpty(asm.Location) && asm == Assembly.GetEntryAssembly()
					&& string.Compare(RemoveTargetExtension(new FileInfo(Environment.GetCommandLineArgs()[0]).Name), target, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
				return MatchAssemblyByProduct(asm, target);
			}
			catch { }
			return false;
		}

		/// <summary>
		/// 按公共密钥令牌或模块名匹配程序集
		/// </summary>
		/// <param name="asm">要检查的程序集</param>
		/// <param name="target">指定的目标程序集名称</param>
		/// <returns>返回真或假</returns>
		private static bool MatchAssemblyByProduct(Assembly asm, string target)
		{
			var token = ProductPublicKeyToken(asm);
			// The target may be the assembly's public key token in hex, compared
			// case-insensitively.
			if (!string.IsNullOrEmpty(token) && target.Equals(token, StringComparison.OrdinalIgnoreCase))
				return true;
			foreach (var module in asm.GetLoadedModules())
			{
				var name = RemoveTargetExtension(module.Name);
				// A module name wrapped in angle brackets is replaced by the module's ScopeName
				// before comparing.
				if (name.StartsWith("<") && name.EndsWith(">"))
					name = RemoveTargetExtension(module.ScopeName);
				if (string.Compare(name, target, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// 去掉目标名称的前缀
		/// </summary>
		/// <param name="target">目标名称</param>
		/// <param name="prefix">前缀</param>
		/// <returns>返回真或假</returns>
		private static bool TrimFullName(ref string target, string prefix)
		{
			// An empty prefix counts as a match and leaves the target unchanged.
			if (string.IsNullOrEmpty(prefix)) return true;
			// The prefix must be followed by a dot: "App" trims "App.Lib" to "Lib" but rejects
			// "AppLib".
			var head = prefix + ".";
			if (target.StartsWith(head, StringComparison.OrdinalIgnoreCase))
			{
				target = target.Substring(head.Length);
				return true;
			}
			return false;
		}

		/// <summary>
		/// 去掉目标名称的.exe或.dll扩展名
		/// </summary>
		/// <param name="target">目标名称</param>
		/// <returns>返回去掉扩展名的名称</returns>
		private static string RemoveTargetExtension(string target)
		{
			// One trailing .exe or .dll, in any case, is removed: "Tool.DLL" gives "Tool",
			// "a.dll.dll" gives "a.dll", and "Tool.so" is unchanged.
			if (target.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || target.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
				target = target.Substring(0, target.Length - 4);
			return target;
		}

		/// <summary>
		/// 添加设计时应用名称
		/// </summary>
		/// <param name="name">应用名称</param>
		internal static void AddDesignTimeApp(string name)
		{
			// Stored lower-cased to match the lower-cased lookup in IsDesignMode; adding a
			// duplicate has no effect.
			name = name.ToLower();
			designTimeAppSet.Add(name);
		}

		/// <summary>
		/// 检查当前是否为设计模式
		/// </summary>
		/// <returns>返回真或假</returns>
		internal static bool IsDesignMode()
		{
			// The SA3LicenseMode environment variable set to "Design", in any case, forces design
			// mode whatever the host.
			if (string.Compare(Environment.GetEnvironmentVariable("SA3LicenseMode"), "Design", StringComparison.OrdinalIgnoreCase) == 0)
				return true;
			var name = Assembly.GetEntryAssembly()?.GetName().Name;
			if (!string.IsNullOrEmpty(name) && designTimeAppSet.Contains(name.ToLower()))
				return true;
			return false;
		}

		/// <summary>
		/// 打开授权工具
		/// </summary>
		internal static void OpenLicenseTool()
		{
			// Four locations are tried in order: the global root with and without the WinUI
			// folder, then the local root the same way. If none exists nothing is started, and a
			// failure to start is swallowed.
			var path = Path.Combine(ProductPaths.RootPathGlobal, ProductPaths.WinUIFolder, ProductPaths.GARRITO_TOOL_UI);
			if (!File.Exists(path))
				path = Path.Combine(ProductPaths.RootPathGlobal, ProductPaths.GARRITO_TOOL_UI);
			if (!File.Exists(path))
				path = Path.Combine(ProductPaths.RootPathLocal, ProductPaths.WinUIFolder, ProductPaths.GARRITO_TOOL_UI);
			if (!File.Exists(path))
				path = Path.Combine(ProductPaths.RootPathLocal, ProductPaths.GARRITO_TOOL_UI);
			if (File.Exists(path))
			{
				var startInfo = new ProcessStartInfo { FileName = path, UseShellExecute = true };
				try
				{
					Process.Start(startInfo);
				}
				catch { }
			}
		}

		/// <summary>
		/// 程序集限定类型，用于授权上下文中的授权密钥查找
		/// </summary>
		private class LicensedTypeProxy : TypeDelegator
		{
			private string feature;
			private string code;
			private Version version;

			public LicensedTypeProxy(string feature, string code, Version version)
			{
				this.feature = feature;
				this.code = code;
				this.version = version;
			}

			public string Feature
			{
				get { return feature; }
			}

			public string Code
			{
				get { return code; }
			}

			public Version Version
			{
				get { return version; }
			}

			/// <summary>
			/// Returns the same name that serves as the runtime cache key, so saving and lookup
			/// through the license context refer to one name per feature, code and version.
			/// </summary>
			public override string AssemblyQualifiedName
			{
				get { return LicenseHelper.AssemblyQualifiedName(feature, code, version); }
			}
		}
	}
}
