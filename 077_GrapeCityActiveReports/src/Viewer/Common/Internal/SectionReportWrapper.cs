/*
 * Wraps a report object and reaches its members through reflection, so the same calls work
 * whatever type is passed in, including members that are not public. The constructor looks up
 * every property and method once and caches the metadata. Each wrapper member then invokes the
 * cached entry on the held object. Credential requests raised by the report are forwarded to this
 * wrapper's LocateCredentials event, and the answers are written back to the data source. Deriving
 * from MarshalByRefObject lets callers in another application domain use the wrapper by reference.
 */
using System;
using System.IO;
using System.Reflection;
using GrapeCity.ActiveReports.Data.Internal;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class SectionReportWrapper : MarshalByRefObject, IDisposable
	{
		private readonly object _obj;

		private readonly PropertyInfo _maxPagesProp;
		private readonly PropertyInfo _binPathProp;
		private readonly PropertyInfo _printerSettingsProp;
		private readonly MethodInfo _loadLayout;

		private readonly PropertyInfo _parameters;
		private readonly PropertyInfo _showParametersUI;
		private readonly MethodInfo _saveParams;
		private readonly MethodInfo _savePage;

		private readonly MethodInfo _setBaseUri;
		private readonly MethodInfo _setParam;
		private readonly MethodInfo _saveMethod;


		public static SectionReportWrapper FromObject(object obj)
		{
			return new SectionReportWrapper(obj as SectionReport ?? obj);
		}

		private SectionReportWrapper(object obj)
		{
			_obj = obj;

			var type = obj.GetType();
			_maxPagesProp = type.GetProperty("MaxPages");
			_binPathProp = type.GetProperty("BinPath");
			_saveMethod = type.GetMethod("RunAndSaveDocument", new[] { typeof(Stream) });
			_printerSettingsProp = type.GetProperty("PrinterSettings");
			_loadLayout = type.GetMethod("LoadLayout", new[] { typeof(Stream) });

			_parameters = type.GetProperty("Parameters");
			_showParametersUI = type.GetProperty("ShowParameterUI");
			// Non-public lookups return null when the member is absent; the wrappers that call
			// these entries without a null check will then throw.
			_setParam = type.GetMethod("SetParameter", BindingFlags.Instance | BindingFlags.NonPublic);
			_saveParams = type.GetMethod("SaveParametersAsXml", BindingFlags.Instance | BindingFlags.NonPublic);
			_savePage = type.GetMethod("SavePageSettingsAsXml", BindingFlags.Instance | BindingFlags.NonPublic);

			_setBaseUri = type.GetMethod("SetResourceLocatorBaseUri", BindingFlags.Instance | BindingFlags.NonPublic);

			try
			{
				SubscribeLocateCredentials(type);
			}
			catch (Exception)
			{
				// older assembly
			}
		}

		/// <summary>
		/// NoInlining keeps this body compiled separately, so a failure resolving the types it uses
		/// surfaces at the call inside the constructor's try block.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SubscribeLocateCredentials(Type type)
		{
			var eventInfo = type.GetEvent("LocateDataSourceCredentials", BindingFlags.Public | BindingFlags.Instance);
			if (eventInfo is null) return;
			var likeHandler = new LocateCredentialsEventHandler(OnLocateCredentials);
			// CreateDelegate rebinds OnLocateCredentials to the event's own handler type, since
			// the report's event type need not match the handler type used here.
			var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType!, this, likeHandler.Method);
			eventInfo.AddEventHandler(_obj, handler);
		}

		public event GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventHandler? LocateCredentials;

		private void OnLocateCredentials(object sender, LocateCredentialsEventArgs args)
		{
			// With no subscriber, the data source's credentials are left untouched.
			if (LocateCredentials != null)
			{
				var secArgs = new GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventArgs(
					args.DataSource, args.ReportPath, args.PromptText, args.Name);
				// Subscribers see the wrapped object as sender; whatever UserName and Password
				// they leave on secArgs are then applied to the data source.
				LocateCredentials(_obj, secArgs);
				args.DataSource.SetCredentials(secArgs.UserName, secArgs.Password);
			}
		}

		public void SetParameter(string key, string value)
		{
			_setParam.Invoke(_obj, new object[] { key, value });
		}

		public string SaveParametersAsXml()
		{
			return (string)_saveParams.Invoke(_obj, new object[] { });
		}

		public string SavePageSettingsAsXml()
		{
			return (string)_savePage.Invoke(_obj, new object[] { });
		}

		public bool ShowParametersUi
		{
			get => (bool)_showParametersUI.GetValue(_obj);
			set => _showParametersUI!.SetValue(_obj, value);
		}

		public void LoadLayout(Stream stream)
		{
			_loadLayout.Invoke(_obj, new object[] { stream! });
		}

		public long MaxPages
		{
			// Missing properties make these setters do nothing rather than throw.
			set => _maxPagesProp?.SetValue(_obj, value);
		}
		public string BinPath
		{
			set => _binPathProp?.SetValue(_obj, value);
		}

		public void SetResourceLocatorBaseUri(string path)
		{
			_setBaseUri.Invoke(_obj, new object[] { path });
		}

		public void RunAndSaveDocument(Stream stream)
		{
			_saveMethod?.Invoke(_obj, new object[] { stream });
		}

		/// <summary>
		/// Null when the property is missing or its value is not a byte array.
		/// </summary>
		public byte[]? PrinterSettings => _printerSettingsProp?.GetValue(_obj) as byte[];

		public ParameterCollection? Parameters => _parameters.GetValue(_obj) as ParameterCollection;

		public void Dispose()
		{
			(_obj as IDisposable)?.Dispose();
		}
	}
}
