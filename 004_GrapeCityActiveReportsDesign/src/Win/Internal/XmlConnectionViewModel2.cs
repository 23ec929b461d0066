/*
 * Holds the XML data source's document and transformation paths for a connection dialog, checks
 * that the document path is given, and composes both paths into a connection string. Either path
 * can be filled from a report parameter through the injected selection function, which receives a
 * callback and the name of the property to fill.
 */
using System;
using GrapeCity.BI.Data.DataProviders.Xml;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class XmlConnectionViewModel2 : ActiveModel
	{
		private string _uri;

		private string _xsltUri;

		private Action<Action<ParameterInfo2>, string> _selectParameterFn;

		public XmlConnectionViewModel2(Action<Action<ParameterInfo2>, string> selectParameterFn)
		{
			_selectParameterFn = selectParameterFn;
		}

		/// <summary>
		/// Only Uri is required; any other property name, including XsltUri, is valid whatever its
		/// value.
		/// </summary>
		public bool Validate(string name, string value)
		{
			if (name == "Uri")
			{
				return !string.IsNullOrWhiteSpace(value);
			}
			return true;
		}

		public string Uri
		{
			get
			{
				return _uri;
			}
			set
			{
				SetProperty(() => Uri, ref _uri, value);
			}
		}

		public string XsltUri
		{
			get
			{
				return _xsltUri;
			}
			set
			{
				SetProperty(() => XsltUri, ref _xsltUri, value);
			}
		}

		public void SelectFilePathParameter()
		{
			// The callback writes the parameter's display value through the property setter, so it
			// goes through SetProperty just like a typed edit.
			_selectParameterFn(delegate(ParameterInfo2 parameter)
			{
				Uri = parameter.DisplayValue;
			}, "Uri");
		}

		public void SelectTransformationPathParameter()
		{
			_selectParameterFn(delegate(ParameterInfo2 parameter)
			{
				XsltUri = parameter.DisplayValue;
			}, "XsltUri");
		}

		/// <summary>
		/// Rebuilt from the current fields on every read, so it always reflects the latest paths.
		/// </summary>
		public string ConnectionString => new XmlConnectionString
		{
			Uri = _uri,
			XsltUri = _xsltUri
		}.ToString();
	}
}
