/*
 * Base for a connection page view model that fills a ConnectionStringBuilder from its own
 * properties. Subclasses supply the option names, the alias mapping, the advanced-options title
 * and a Build override. ConnectionString and ConnectionExpression rebuild lazily whenever
 * _needBuild is set, by resetting the builder and calling Build. SetBuildProperty, Validate and
 * the return of the advanced-options callback set _needBuild.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal class ConnectionViewModel : ActiveModel, IConnectionViewModel, INotifyPropertyChanged
	{
		private bool _needBuild;

		protected virtual string AdvancedOptionsTitle { get; }

		protected Action<Action<ParameterInfo>, string> SelectParameterFn { get; }

		protected ConnectionStringBuilder Builder { get; }

		public string[] AvailableOptions => GetAvailableOptions();

		public virtual bool CanGoNext { get; }

		public ConnectionStringKeysViewModel AdvancedOptions { get; }

		public string ConnectionString
		{
			get
			{
				if (_needBuild)
				{
					BuildInternal();
				}
				return Builder.ConnectionString;
			}
		}

		public ExpressionInfo ConnectionExpression
		{
			get
			{
				if (_needBuild)
				{
					BuildInternal();
				}
				return Builder.ConnectionExpression;
			}
		}

		public IDelegateCommand AdvancedOptionsCommand { get; }

		public ConnectionViewModel(DbConnectionStringBuilder builder, Action<Action<ParameterInfo>, string> selectParameterFn, Action<ConnectionStringKeysViewModel, string> advancedOptions, IEnumerable<ParameterViewModel> parameters)
		{
			Builder = new ConnectionStringBuilder(builder, parameters, ReplaceAlias);
			SelectParameterFn = selectParameterFn;
			// AvailableOptions calls the virtual GetAvailableOptions here, inside the base
			// constructor, before any derived constructor body has run.
			AdvancedOptions = new ConnectionStringKeysViewModel(AvailableOptions, SelectParameterFn, Validate, parameters);
			AdvancedOptionsCommand = new DelegateCommand<ConnectionStringKeysViewModel>(delegate(ConnectionStringKeysViewModel options)
			{
				advancedOptions(AdvancedOptions, AdvancedOptionsTitle);
				_needBuild = true;
			});
		}

		public virtual bool Validate(string name, string value)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			// Validation reuses the shared builder: it is cleared, one key is set, and any
			// exception means the key is invalid. The finally block marks a rebuild, so the next
			// read restores the full connection through Build.
			Builder.Reset();
			try
			{
				Builder[name] = value;
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				_needBuild = true;
			}
		}

		protected void SetBuildProperty<T>(System.Linq.Expressions.Expression<Func<T>> propertyGetter, ref T holder, T value)
		{
			SetProperty(propertyGetter, ref holder, value);
			_needBuild = true;
		}

		/// <summary>
		/// The base offers no options, so AdvancedOptions starts with no available keys.
		/// </summary>
		protected virtual string[] GetAvailableOptions()
		{
			return new string[0];
		}

		protected virtual string ReplaceAlias(string option)
		{
			return option;
		}

		protected virtual void Build()
		{
		}

		private void BuildInternal()
		{
			Builder.Reset();
			Build();
			_needBuild = false;
		}
	}
}
