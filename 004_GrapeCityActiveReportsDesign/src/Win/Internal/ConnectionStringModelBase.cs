/*
 * Base view model for a connection-string editor page: subclasses push their properties into the
 * wrapped builder in Build, and ConnectionString and ConnectionExpression rebuild lazily after any
 * change sets _needBuild. The advanced options model validates against the same builder.
 * GetAvailableOptions, ReplaceAlias and AdvancedOptionsTitle let subclasses supply the option
 * keys, key aliases and dialog title.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ConnectionSourceModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.IConnectionViewModel;

	[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
	internal class ConnectionStringModelBase : ActiveModel, ConnectionSourceModel
	{
		private bool _needBuild;

		protected virtual string AdvancedOptionsTitle { get; }

		protected Action<Action<ParameterInfo2>, string> SelectParameterFn { get; }

		protected ConnectionStringBuilderWrapper Builder { get; }

		public string[] AvailableOptions => GetAvailableOptions();

		public virtual bool CanGoNext { get; }

		public AdvancedOptionsModel AdvancedOptions { get; }

		public string ConnectionString
		{
			get
			{
				if (_needBuild)
					BuildInternal();
				return Builder.ConnectionString;
			}
		}

		public ExpressionInfo ConnectionExpression
		{
			get
			{
				if (_needBuild)
					BuildInternal();
				return Builder.ConnectionExpression;
			}
		}

		public IDelegateCommand AdvancedOptionsCommand { get; }

		public ConnectionStringModelBase(DbConnectionStringBuilder builder, Action<Action<ParameterInfo2>, string> selectParameterFn, Action<AdvancedOptionsModel, string> advancedOptions, IEnumerable<ParameterItem> parameters)
		{
			Builder = new ConnectionStringBuilderWrapper(builder, parameters, ReplaceAlias);
			SelectParameterFn = selectParameterFn;
			// AvailableOptions calls the virtual GetAvailableOptions from this constructor, so an
			// override runs before the subclass constructor body.
			AdvancedOptions = new AdvancedOptionsModel(AvailableOptions, SelectParameterFn, Validate, parameters);
			AdvancedOptionsCommand = new DelegateCommand<AdvancedOptionsModel>(options =>
			{
				// After the options dialog callback returns, the string is marked stale so the
				// next read rebuilds it.
				advancedOptions(AdvancedOptions, AdvancedOptionsTitle);
				_needBuild = true;
			});
		}

		/// <summary>
		/// Tests one pair by resetting the builder and setting that pair; any exception means
		/// invalid. Because Reset wipes the builder, the finally block forces a rebuild on the next
		/// read.
		/// </summary>
		public virtual bool Validate(string name, string value)
		{
			if (string.IsNullOrEmpty(name))
				return false;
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

		protected virtual string[] GetAvailableOptions() => Array.Empty<string>();

		protected virtual string ReplaceAlias(string option) => option;

		protected virtual void Build()
		{
		}

		private void BuildInternal()
		{
			// Reset comes first so values from an earlier build or a Validate call do not carry
			// over.
			Builder.Reset();
			Build();
			_needBuild = false;
		}
	}
}
