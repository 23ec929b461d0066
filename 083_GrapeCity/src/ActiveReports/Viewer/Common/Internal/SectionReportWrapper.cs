/*
 * Forwards calls to a report object through reflection, so the caller needs no compile-time link
 * to the object's type. The constructor looks up each property and method by name once and stores
 * them; later members only invoke those stored members on the wrapped object. The object's
 * LocateDataSourceCredentials event, if present, is re-raised as LocateCredentials with this
 * namespace's argument type, and the answered user name and password are copied back to the data
 * source. Dispose passes through to the wrapped object.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Chart.Designer;
using GrapeCity.ActiveReports.Data.Internal;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class SectionReportWrapper : MarshalByRefObject, IDisposable
	{
		private readonly object _obj;
		private readonly PropertyInfo? _maxPagesProp;
		private readonly PropertyInfo? _binPathProp;
		private readonly MethodInfo? _saveMethod;
		private readonly PropertyInfo? _printerSettingsProp;
		private readonly MethodInfo _loadLayout;
		private readonly PropertyInfo _parameters;
		private readonly PropertyInfo _culture;
		private readonly PropertyInfo _showParametersUI;
		private readonly MethodInfo _saveParams;
		private readonly MethodInfo _savePage;
		private readonly MethodInfo _setBaseUri;
		private readonly MethodInfo _setParam;

		public static SectionReportWrapper? FromObject(object obj)
		{
			// Both sides of the coalesce give the same reference, so the wrapper always holds obj
			// as passed in.
			return new SectionReportWrapper(obj as SectionReport ?? obj);
		}

		private SectionReportWrapper(object obj)
		{
			_obj = obj;
			var type = obj.GetType();

			// Members kept in nullable fields are called with ?. later and are skipped when the
			// type lacks them; the rest are invoked directly.
			_maxPagesProp = type.GetProperty("MaxPages")!;
			_binPathProp = type.GetProperty("BinPath")!;
			_saveMethod = type.GetMethod("RunAndSaveDocument", new[] { typeof(Stream) })!;
			_printerSettingsProp = type.GetProperty("PrinterSettings")!;
			_loadLayout = type.GetMethod("LoadLayout", new[] { typeof(Stream) })!;
			_parameters = type.GetProperty("Parameters")!;
			_culture = type.GetProperty("Culture")!;
			_showParametersUI = type.GetProperty("ShowParameterUI")!;
			// These four are non-public instance methods, found by name alone.
			_setParam = type.GetMethod("SetParameter", BindingFlags.Instance | BindingFlags.NonPublic)!;
			_saveParams = type.GetMethod("SaveParametersAsXml", BindingFlags.Instance | BindingFlags.NonPublic)!;
			_savePage = type.GetMethod("SavePageSettingsAsXml", BindingFlags.Instance | BindingFlags.NonPublic)!;
			_setBaseUri = type.GetMethod("SetResourceLocatorBaseUri", BindingFlags.Instance | BindingFlags.NonPublic)!;
			// A failure to hook the credentials event is swallowed so the wrapper still works
			// without credential prompts.
			try
			{
				SubscribeLocateCredentials(type);
			}
			catch (Exception)
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SubscribeLocateCredentials(Type type)
		{
			var eventInfo = type.GetEvent("LocateDataSourceCredentials", BindingFlags.Instance | BindingFlags.Public);
			if (eventInfo == null)
				return;

			// Binds OnLocateCredentials to this instance as a delegate of the event's own handler
			// type, so the signatures must match or CreateDelegate throws.
			var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType!, this, ((GrapeCity.ActiveReports.Data.Internal.LocateCredentialsEventHandler)OnLocateCredentials).Method);
			eventInfo.AddEventHandler(_obj, handler);
		}

		public event GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventHandler? LocateCredentials;

		private void OnLocateCredentials(object sender, GrapeCity.ActiveReports.Data.Internal.LocateCredentialsEventArgs args)
		{
			// With no subscribers the data source's credentials are left unchanged.
			if (LocateCredentials != null)
			{
				var newArgs = new GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventArgs(args.DataSource, args.ReportPath, args.PromptText, args.Name);
				LocateCredentials(_obj, newArgs);
				// Whatever the handlers set on newArgs, even null, is written back to the original
				// data source.
				args.DataSource.SetCredentials(newArgs.UserName, newArgs.Password);
			}
		}

		public void SetParameter(string key, string value)
		{
			// Parameter values always cross as strings, so callers convert them before calling.
			_setParam.Invoke(_obj, new object[] { key, value });
		}

		public string SaveParametersAsXml()
		{
			return (string)_saveParams.Invoke(_obj, new object[0])!;
		}

		public string SavePageSettingsAsXml()
		{
			return (string)_savePage.Invoke(_obj, new object[0])!;
		}

		public bool ShowParametersUi
		{
			get => (bool)_showParametersUI.GetValue(_obj)!;
			set => _showParametersUI.SetValue(_obj, value);
		}

		public void LoadLayout(Stream stream)
		{
			_loadLayout.Invoke(_obj, new object?[] { stream });
		}

		public long MaxPages
		{
			set => _maxPagesProp?.SetValue(_obj, value);
		}

		public string? BinPath
		{
			set => _binPathProp?.SetValue(_obj, value);
		}

		public void SetResourceLocatorBaseUri(string path)
		{
			_setBaseUri.Invoke(_obj, new object?[] { path });
		}

		public void RunAndSaveDocument(Stream stream)
		{
			_saveMethod?.Invoke(_obj, new object?[] { stream });
		}

		/// <summary>
		/// Yields null when the property is absent or its value is not a byte array.
		/// </summary>
		public byte[]? PrinterSettings => _printerSettingsProp?.GetValue(_obj) as byte[];

		public ParameterCollection? Parameters => _parameters.GetValue(_obj) as ParameterCollection;

		public CultureInfo? Culture => _culture.GetValue(_obj) as CultureInfo;

		public void Dispose()
		{
			// Objects that are not IDisposable need no cleanup here.
			if (_obj is IDisposable disposable)
			{
				disposable.Dispose();
			}
		}
	}
}
