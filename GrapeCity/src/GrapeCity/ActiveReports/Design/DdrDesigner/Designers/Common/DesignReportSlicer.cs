/*
 * Designer wrapper for a report slicer that exposes its name, multi-value flag and default value,
 * and raises PropertyChanged on renames. It checks candidate names against the owning slicer
 * collection and gives the model a default value before wrapping it.
 */
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common
{
    internal sealed class DesignReportSlicer : ItemDesignerBase<ReportSlicer>, INotifyPropertyChanged
    {
        private readonly DesignReportSlicersCollection _owner;
        private readonly PropertyDescriptor _multiValueProperty;

        public DesignReportSlicer(DesignReportSlicersCollection owner, ReportSlicer component) : base(component)
        {
            _owner = owner;
            _multiValueProperty = ComponentProperty(b => b.MultiValue);
            
            // The default-value wrapper reads the model's values and data-set reference when it is
            // built, so a missing default value is created on the model first.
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
                // Assigning the current name does nothing and raises no event.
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

        public DesignDefaultValue DefaultValue { get; }

        public event PropertyChangedEventHandler? PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null!)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public NameValidationResult ValidateName(string name)
        {
            // Identifier validity is checked before uniqueness, so an invalid name that is also
            // taken reports Invalid.
            if (!ReportDesignHelpers.IsValidCLRIdentifier(name))
                return NameValidationResult.Invalid;

            if (_owner.Any(design => design.Name == name))
                return NameValidationResult.NonUniq;

            return NameValidationResult.Ok;
        }
    }
}
