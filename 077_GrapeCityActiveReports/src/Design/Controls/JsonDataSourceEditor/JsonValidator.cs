/*
 * Checks that a JSON data source is reachable and well formed, reporting the outcome only through
 * the onError and onSuccess callbacks. Inline Data is checked first and wins over Uri. Relative
 * paths and file URIs are read through the ResourceLocator or the file system, then parsed.
 * HTTP(S) URIs are checked by sending the configured request and waiting up to 30 seconds for any
 * response. SchemaValidator reuses the same path and content checks but returns schema-specific
 * messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Threading;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Win.Tools;

#nullable disable
namespace GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor
{
	internal static class JsonValidator
	{
		/// <summary>
		/// Internal result of a check, later mapped to a resource message; NoError is only ever
		/// created with IsValid true.
		/// </summary>
		private record ValidationDescriptor(ResultType ResultType, bool IsValid);

		private enum ResultType
		{
			InvalidPath,
			InvalidContent,
			NoError
		}

		/// <summary>
		/// Thirty seconds in milliseconds, the same value the web check uses for both the request
		/// timeout and its own wait.
		/// </summary>
		private const int Timeout = 30000;

		/// <summary>
		/// Shared by every call; deferred web checks are handed to it rather than awaited by the
		/// caller.
		/// </summary>
		private static LazyAction _uriValidator = new LazyAction();

		/// <summary>
		/// Synchronous entry point with the precedence data, then local path, then web. With
		/// deferred false the caller blocks in Wait and null is passed instead of the dispatcher,
		/// because invoking on a dispatcher whose thread is blocked would deadlock; callbacks then
		/// run on the worker thread.
		/// </summary>
		public static void ValidateQuery(QueryParameters parameters, Action<string> onError, Action onSuccess = null, ResourceLocator resourceLocator = null, bool deferred = true, bool validateWebQuery = true)
		{
			if (!string.IsNullOrEmpty(parameters.Data))
			{
				string message2;
				if (ValidateSourceData(parameters.Data, out message2))
				{
					onSuccess?.Invoke();
					return;
				}
				onError(message2);
				return;
			}
			if (!Uri.TryCreate(parameters.Uri, UriKind.Absolute, out var url) || url.IsFile)
			{
				string message;
				if (ValidateSourceFile(resourceLocator, (url == null) ? parameters.Uri : url.LocalPath, out message))
				{
					onSuccess?.Invoke();
					return;
				}
				onError(message);
				return;
			}
			// Any other absolute scheme, for example ftp, falls through to the invalid-path error
			// at the end.
			if (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps)
			{
				if (!validateWebQuery)
				{
					onSuccess?.Invoke();
					return;
				}
				// Captured on the calling thread so later callbacks can be marshalled back to it.
				Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
				if (deferred)
				{
					_uriValidator.Execute(new Func<Task>(() => ValidateWebQueryAsync(url, parameters, dispatcher, onError, onSuccess)));
					return;
				}
				Task.Run(() => ValidateWebQueryAsync(url, parameters, null, onError, onSuccess)).Wait();
				return;
			}
			onError(CommonResources.JsonDataPathInvalid);
		}

		/// <summary>
		/// Awaitable variant that also returns the result; unlike ValidateQuery it always performs
		/// the web check and never skips it.
		/// </summary>
		public static async Task<bool> ValidateQueryAsync(QueryParameters parameters, Action<string> onError, Action onSuccess = null, ResourceLocator resourceLocator = null)
		{
			if (!string.IsNullOrEmpty(parameters.Data))
			{
				string message2;
				if (!ValidateSourceData(parameters.Data, out message2))
				{
					onError(message2);
					return false;
				}
				onSuccess?.Invoke();
				return true;
			}
			Uri.TryCreate(parameters.Uri, UriKind.Absolute, out var url);
			if (url == null || url.IsFile)
			{
				string message;
				if (!ValidateSourceFile(resourceLocator, (url == null) ? parameters.Uri : url.LocalPath, out message))
				{
					onError(message);
					return false;
				}
				onSuccess?.Invoke();
				return true;
			}
			if (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps)
			{
				Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
				return await ValidateWebQueryAsync(url, parameters, dispatcher, onError, onSuccess);
			}
			onError(CommonResources.JsonDataPathInvalid);
			return false;
		}

		/// <summary>
		/// Builds the request from Method, Headers and Body, then races the response against a
		/// 30-second delay. Every outcome goes through onError or onSuccess, sent through the
		/// dispatcher when one is given, and the same result is returned as a bool.
		/// </summary>
		private static async Task<bool> ValidateWebQueryAsync(Uri url, QueryParameters parameters, Dispatcher dispatcher, Action<string> onError, Action onSuccess = null)
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Timeout = 30000;
				if (!string.IsNullOrEmpty(parameters.Method))
				{
					request.Method = parameters.Method;
				}
				foreach (KeyValuePair<string, string> header in parameters.Headers)
				{
					request.SetHeader(header.Key, header.Value);
				}
				// The body is written only for POST; with any other method Body is ignored.
				if (string.Equals(request.Method, "POST", StringComparison.InvariantCultureIgnoreCase) && !string.IsNullOrEmpty(parameters.Body))
				{
					byte[] body = Encoding.UTF8.GetBytes(parameters.Body);
					using Stream s = request.GetRequestStream();
					await s.WriteAsync(body, 0, body.Length);
				}
				Task responseTask = GetResponseAsync(request);
				// The delay race caps the wait even if the request itself never times out; a
				// losing response task keeps running and is not observed.
				ConfiguredTaskAwaitable<Task> task = Task.WhenAny(responseTask, Task.Delay(30000)).ConfigureAwait(continueOnCapturedContext: false);
				if (await task != responseTask)
				{
					if (dispatcher != null)
					{
						dispatcher.Invoke(delegate
						{
							onError(CommonResources.RequestTimedOut);
						});
					}
					else
					{
						onError(CommonResources.RequestTimedOut);
					}
					return false;
				}
				// A faulted response, such as a WebException from an error status, is reported
				// with the generic invalid-path message instead of the exception text.
				if (responseTask.Exception != null)
				{
					if (dispatcher != null)
					{
						dispatcher.Invoke(delegate
						{
							onError(CommonResources.JsonDataPathInvalid);
						});
					}
					else
					{
						onError(CommonResources.JsonDataPathInvalid);
					}
					return false;
				}
				if (onSuccess != null)
				{
					if (dispatcher != null)
					{
						dispatcher.Invoke(onSuccess);
					}
					else
					{
						onSuccess();
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				// Failures while creating the request, setting headers or writing the body end up
				// here; the inner exception message is appended on a new line when present.
				string message = ((ex.InnerException == null) ? ex.Message : (ex.Message + Environment.NewLine + ex.InnerException.Message));
				if (dispatcher != null)
				{
					dispatcher.Invoke(delegate
					{
						onError(message);
					});
				}
				else
				{
					onError(message);
				}
				return false;
			}
		}

		/// <summary>
		/// Only waits for a response and disposes it. The body is never read or parsed, so success
		/// means only that the server answered.
		/// </summary>
		private static async Task GetResponseAsync(HttpWebRequest request)
		{
			using (await request.GetResponseAsync())
			{
			}
		}

		private static bool ValidateSourceFile(ResourceLocator resourceLocator, string path, out string message)
		{
			ValidationDescriptor validationDescriptor = ValidateResource(resourceLocator, path);
			message = ResolveSourceErrorMessage(validationDescriptor.ResultType);
			return validationDescriptor.IsValid;
		}

		/// <summary>
		/// A blank path, or a locator that returns no stream, gives InvalidPath. Unparsable content
		/// falls through to InvalidContent at the end. Without a locator the path is read from
		/// disk.
		/// </summary>
		private static ValidationDescriptor ValidateResource(ResourceLocator resourceLocator, string path)
		{
			if (string.IsNullOrWhiteSpace(path))
			{
				return new ValidationDescriptor(ResultType.InvalidPath, IsValid: false);
			}
			if (resourceLocator != null)
			{
				using Stream stream = resourceLocator.GetResource(new ResourceInfo(path, ResourceType.DataFile)).Value;
				if (stream == null)
				{
					return new ValidationDescriptor(ResultType.InvalidPath, IsValid: false);
				}
				if (ValidateStream(stream))
				{
					return new ValidationDescriptor(ResultType.NoError, IsValid: true);
				}
			}
			else
			{
				return ValidateFile(path);
			}
			return new ValidationDescriptor(ResultType.InvalidContent, IsValid: false);
		}

		private static ValidationDescriptor ValidateFile(string path)
		{
			FileInfo fileInfo = new FileInfo(path);
			if (!fileInfo.Exists)
			{
				return new ValidationDescriptor(ResultType.InvalidPath, IsValid: false);
			}
			using FileStream stream = fileInfo.OpenRead();
			if (ValidateStream(stream))
			{
				return new ValidationDescriptor(ResultType.NoError, IsValid: true);
			}
			return new ValidationDescriptor(ResultType.InvalidContent, IsValid: false);
		}

		/// <summary>
		/// Any exception thrown while reading or parsing counts as invalid content; the parsed
		/// document itself is discarded.
		/// </summary>
		private static bool ValidateStream(Stream stream)
		{
			try
			{
				JsonDocument.Parse(stream);
				return true;
			}
			catch
			{
				return false;
			}
		}

		private static ValidationDescriptor ValidateData(string data)
		{
			try
			{
				JsonDocument.Parse(data);
				return new ValidationDescriptor(ResultType.NoError, IsValid: true);
			}
			catch
			{
				return new ValidationDescriptor(ResultType.InvalidContent, IsValid: false);
			}
		}

		/// <summary>
		/// message stays empty on success, so callers can rely on it being non-null.
		/// </summary>
		private static bool ValidateSourceData(string data, out string message)
		{
			message = string.Empty;
			ValidationDescriptor validationDescriptor = ValidateData(data);
			if (!validationDescriptor.IsValid)
			{
				message = ResolveSourceErrorMessage(validationDescriptor.ResultType);
				return false;
			}
			return true;
		}

		/// <summary>
		/// NoError maps to an empty string, though shown callers only ask for a message on failure.
		/// </summary>
		private static string ResolveSourceErrorMessage(ResultType type)
		{
			return type switch
			{
				ResultType.InvalidPath => CommonResources.JsonDataPathInvalid, 
				ResultType.InvalidContent => DataSourceSmartPanel.InvalidJson, 
				_ => string.Empty, 
			};
		}

		/// <summary>
		/// Same checks as for source data, but the path and content failures map to schema-specific
		/// messages.
		/// </summary>
		internal static class SchemaValidator
		{
			internal static bool ValidateSchemaResourceFile(ResourceLocator resourceLocator, string path, out string message)
			{
				ValidationDescriptor validationDescriptor = ValidateResource(resourceLocator, path);
				message = ResolveSchemaErrorMessage(validationDescriptor.ResultType);
				return validationDescriptor.IsValid;
			}

			internal static bool ValidateSchemaData(string data, out string message)
			{
				message = string.Empty;
				ValidationDescriptor validationDescriptor = ValidateData(data);
				if (!validationDescriptor.IsValid)
				{
					message = ResolveSchemaErrorMessage(validationDescriptor.ResultType);
					return false;
				}
				return true;
			}

			private static string ResolveSchemaErrorMessage(ResultType type)
			{
				return type switch
				{
					ResultType.InvalidPath => DataSourceSmartPanel.InvalidJsonSchemaPath, 
					ResultType.InvalidContent => DataSourceSmartPanel.InvalidJsonSchemaErrorMessage, 
					_ => string.Empty, 
				};
			}
		}
	}
}
