/*
 * Designer wrappers for report slicers edited as a collection. The collection creates new slicers
 * with a generated name and MultiValue off, and it builds a DesignReportSlicer for each one. The
 * slicer designer makes sure the model has a DefaultValue, raises PropertyChanged when its name
 * changes, and checks a candidate name against the owner collection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using DesignDefaultValue = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.DesignDefaultValue;
	internal sealed class DesignReportSlicer : ItemDesignerBase<ReportSlicer>, INotifyPropertyChanged
	{
		private readonly PropertyDescriptor _multiValueProperty;
		private readonly DesignReportSlicersCollection _owner;

		public DesignReportSlicer(
			DesignReportSlicersCollection owner,
			ReportSlicer component)
			: base(component)
		{
			_owner = owner;
			// The MultiValue accessors read and write through this cached descriptor instead of
			// touching the component directly.
			_multiValueProperty = ComponentProperty(b => b.MultiValue);
			// A missing DefaultValue is created on the model before it is wrapped, so edits made
			// through DesignDefaultValue land in the component.
			if (component.DefaultValue == null)
				Component.DefaultValue = new DefaultValue();
			DefaultValue = new DesignDefaultValue(component.DefaultValue);

			AddProperty(this, x => x.DefaultValue);
			AddProperty(this, x => x.Name);
		}

		public string Name
		{
			get => Component.Name;
			set
			{
				// Assigning the name it already has returns early, and no PropertyChanged event is
				// raised.
				if (Equals(Component.Name, value))
					return;
				Component.Name = value;
				OnPropertyChanged();
			}
		}

		public bool MultiValue
		{
			get => (bool)_multiValueProperty.GetValue(Component);
			set => _multiValueProperty.SetValue(Component, value);
		}

		public DesignDefaultValue DefaultValue
		{
			get;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(
			[CallerMemberName] string propertyName = null)
		{
			// CallerMemberName supplies the caller's name, so the call from the Name setter raises
			// the event for Name.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public NameValidationResult ValidateName(
			string name)
		{
			// Identifier validity is checked first, so a name that is both invalid and already
			// taken reports Invalid.
			if (!name.IsValidCLRIdentifier())
				return NameValidationResult.Invalid;
			// The owner collection includes this slicer if it has been added, so checking its own
			// current name reports NonUniq.
			if (_owner.Any(slicer => slicer.Name == name))
				return NameValidationResult.NonUniq;
			return NameValidationResult.Ok;
		}
	}

	internal sealed class DesignReportSlicersCollection : DesignCollection<ReportSlicer, DesignReportSlicer>
	{
		public DesignReportSlicersCollection(
			ReportSlicersCollection slicers)
			=> Initialize(slicers);

		protected override ReportSlicer CreateItem(
			Type type)
		{
			// The name is generated from the names of the existing slicers.
			return new ReportSlicer
				   {
					   Name = GetNextName(x => x.Component.Name),
					   MultiValue = false
				   };
		}

		public override DesignReportSlicer CreateDesigner(
			ReportSlicer item)
		{
			return new DesignReportSlicer(this, item);
		}
	}
}
