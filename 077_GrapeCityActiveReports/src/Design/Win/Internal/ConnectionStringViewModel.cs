using System;
using System.Collections.Generic;
using System.Data.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Enterprise.Data;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ConnectionStringViewModel
		: ActiveModel, IConnectionSettings
	{
		#region fields
		/// <summary>
		/// Set whenever an option changes. The connection string and expression are rebuilt lazily
		/// on their next read.
		/// </summary>
		private bool _needBuild;
		#endregion

		#region property
		/// <summary>
		/// Advanced options title
		/// </summary>
		protected virtual string AdvancedOptionsTitle { get; }

		/// <summary>
		/// Func for adding parameter.
		/// </summary>
		protected Action<Action<ParameterInfo>, string> SelectParameterFn { get; }

		/// <summary>
		/// Connection string builder.
		/// </summary>
		protected ConnectionStringBuilderAdapter Builder { get; }

		/// <summary>
		/// Get Available Options.
		/// </summary>
		public string[] AvailableOptions => GetAvailableOptions();

		/// <summary>
		/// Indicates if the data source model is ready to go next.
		/// </summary>
		public virtual bool CanGoNext => false;

		/// <summary>
		/// Gets advanced Options.
		/// </summary>
		public AdvancedOptionsModel AdvancedOptions { get; }

		/// <summary>
		/// Gets connection string.
		/// </summary>
		public string ConnectionString
		{
			get
			{
				if (_needBuild) BuildInternal();
				return Builder.ConnectionString;
			}
		}

		/// <summary>
		/// Gets connection expression.
		/// </summary>
		public ExpressionInfo ConnectionExpression
		{
			get
			{
				if (_needBuild) BuildInternal();
				return Builder.ConnectionExpression;
			}
		}

		/// <summary>
		/// Gets Advanced Command.
		/// </summary>
		public IDelegateCommand AdvancedOptionsCommand { get; }
		#endregion

		#region ctor

		/// <summary>
		/// Constructor.
		/// </summary>
		public ConnectionStringViewModel(DbConnectionStringBuilder builder, Action<Action<ParameterInfo>, string> selectParameterFn,
			Action<AdvancedOptionsModel, string> advancedOptions, IEnumerable<ParameterViewModel2> parameters)
		{
			this.Builder = new ConnectionStringBuilderAdapter(builder, parameters, ReplaceAlias);
			this.SelectParameterFn = selectParameterFn;
			AdvancedOptions =
				new AdvancedOptionsModel(AvailableOptions, SelectParameterFn, Validate, parameters);
			AdvancedOptionsCommand = new DelegateCommand<AdvancedOptionsModel>(e =>
			{
				advancedOptions(AdvancedOptions, AdvancedOptionsTitle);
				// The dialog may have changed any option, so a rebuild is forced.
				_needBuild = true;
			});
		}
		#endregion

		#region method

		/// <summary>
		/// Validates dataSource advanced option key-value pair. 
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		/// <returns>True if specified key-value pair is valid; otherwise, False.</returns>
		public virtual bool Validate(string key, string value)
		{
			if (string.IsNullOrEmpty(key)) return false;
			// The builder is used as scratch space for validation. Its content is wiped here,
			// which is why _needBuild is set afterwards in every case.
			Builder.Reset();
			try
			{
				// A value is valid exactly when the builder accepts it for this key. Any exception
				// means invalid.
				Builder[key] = value;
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

		/// <summary>
		/// Sets the build property. Can rize NeedBuild.
		/// </summary>
		/// <typeparam name="T">The property type.</typeparam>
		/// <param name="property">The property.</param>
		/// <param name="field">The backing field.</param>
		/// <param name="value">The new value.</param>
		protected void SetBuildProperty<T>(System.Linq.Expressions.Expression<Func<T>> property, ref T field, T value)
		{
			SetProperty(property, ref field, value);
			_needBuild = true;
		}

		/// <summary>
		/// Gets an array of available advanced options.
		/// </summary>
		/// <returns>An array of available advanced options.</returns>
		protected virtual string[] GetAvailableOptions() => new string[0];

		/// <summary>
		/// Replace alias with key.
		/// </summary>
		/// <param name="name">Key.</param>
		/// <returns>Value.</returns>
		protected virtual string ReplaceAlias(string name) => name;

		/// <summary>
		/// Commit the Builder.
		/// </summary>
		protected virtual void Build()
		{
			// do nothing.
		}

		/// <summary>
		/// Commit the Builder.
		/// </summary>
		private void BuildInternal()
		{
			// Build repopulates the builder from scratch, so stale options from a validation or an
			// earlier build never leak into the result.
			Builder.Reset();
			Build();
			_needBuild = false;
		}
		#endregion
	}
}
