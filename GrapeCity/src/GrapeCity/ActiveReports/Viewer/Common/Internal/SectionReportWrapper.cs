/*
 * Wraps a report object and reaches its members only through reflection, looking every member up
 * once in the constructor by name, including several non-public methods. Because it derives from
 * MarshalByRefObject, callers in another AppDomain work through a proxy to it. Members read
 * through ?. do nothing or return null when the member is missing; the others throw on use. The
 * constructor also bridges the object's LocateDataSourceCredentials event to this wrapper's
 * LocateCredentials event.
 */
using System;
using System.CodeDom;
using System.IO;
using System.Reflection;

using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Chart.Designer;
using GrapeCity.ActiveReports.Data.Internal;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	internal class SectionReportWrapper : MarshalByRefObject, IDisposable
	{
		private readonly object _obj;

		private readonly PropertyInfo _maxPagesProp;
		private readonly PropertyInfo _binPathProp;
		private readonly MethodInfo _saveMethod;
		private readonly PropertyInfo _printerSettingsProp;
		private readonly MethodInfo _loadLayout;
		private readonly PropertyInfo _parameters;
		private readonly PropertyInfo _showParametersUI;
		private readonly MethodInfo _saveParams;
		private readonly MethodInfo _savePage;
		private readonly MethodInfo _setBaseUri;
		private readonly MethodInfo _setParam;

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
			_setParam = type.GetMethod("SetParameter", BindingFlags.NonPublic | BindingFlags.Instance);
			_saveParams = type.GetMethod("SaveParametersAsXml", BindingFlags.NonPublic | BindingFlags.Instance);
			_savePage = type.GetMethod("SavePageSettingsAsXml", BindingFlags.NonPublic | BindingFlags.Instance);
			_setBaseUri = type.GetMethod("SetResourceLocatorBaseUri", BindingFlags.NonPublic | BindingFlags.Instance);

			// The event must exist, since a null EventInfo throws below; the handler is built from
			// OnLocateCredentials's method bound to this instance, converted to the event's own
			// delegate type.
			var eventInfo = type.GetEvent("LocateDataSourceCredentials", BindingFlags.Public | BindingFlags.Instance);
			var dlg = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, new GrapeCity.ActiveReports.Data.Internal.LocateCredentialsEventHandler(OnLocateCredentials).Method);
			eventInfo.AddEventHandler(_obj, dlg);
		}

		public event GrapeCity.ActiveReports.Chart.Designer.LocateCredentialsEventHandler LocateCredentials;

		/// <summary>
		/// Without subscribers nothing happens; otherwise they get copied arguments with the
		/// wrapped object as sender, and the user name and password they fill in are written back
		/// to the data source.
		/// </summary>
		private void OnLocateCredentials(object sender, GrapeCity.ActiveReports.Data.Internal.LocateCredentialsEventArgs args)
		{
			if (LocateCredentials != null)
			{
				var newArgs = new ActiveReports.Chart.Designer.LocateCredentialsEventArgs(args.DataSource, args.ReportPath, args.PromptText, args.Name);
				LocateCredentials(_obj, newArgs);
				args.DataSource.SetCredentials(newArgs.UserName, newArgs.Password);
			}
		}

		public void SetParameter(string key, string value)
		{
			_setParam.Invoke(_obj, new object[] { key, value });
		}

		public string SaveParametersAsXml()
		{
			return (string)_saveParams.Invoke(_obj, new object[0]);
		}

		public string SavePageSettingsAsXml()
		{
			return (string)_savePage.Invoke(_obj, new object[0]);
		}

		public bool ShowParametersUi
		{
			get { return (bool)_showParametersUI.GetValue(_obj); }
			set { _showParametersUI.SetValue(_obj, value); }
		}

		public void LoadLayout(Stream stream)
		{
			_loadLayout.Invoke(_obj, new object[] { stream });
		}

		/// <summary>
		/// Write-only; a report type without MaxPages ignores the value.
		/// </summary>
		public long MaxPages
		{
			set { _maxPagesProp?.SetValue(_obj, value); }
		}

		public string BinPath
		{
			set { _binPathProp?.SetValue(_obj, value); }
		}

		public void SetResourceLocatorBaseUri(string path)
		{
			_setBaseUri.Invoke(_obj, new object[] { path });
		}

		/// <summary>
		/// Does nothing when the type has no RunAndSaveDocument(Stream).
		/// </summary>
		public void RunAndSaveDocument(Stream stream)
		{
			_saveMethod?.Invoke(_obj, new object[] { stream });
		}

		/// <summary>
		/// Null when the property is missing or its value is not a byte array.
		/// </summary>
		public byte[] PrinterSettings => _printerSettingsProp?.GetValue(_obj) as byte[];

		/// <summary>
		/// Throws when the type has no Parameters property; null when the value is not a
		/// ParameterCollection.
		/// </summary>
		public ParameterCollection Parameters => _parameters.GetValue(_obj) as ParameterCollection;

		/// <summary>
		/// Disposes only objects that implement IDisposable.
		/// </summary>
		public void Dispose()
		{
			(_obj as IDisposable)?.Dispose();
		}
	}
}
