/*
 * Lets a designer edit the action stored in one property of an owner object, such as a
 * drillthrough, bookmark, hyperlink, slice or apply-parameters action. The constructor reads that
 * property through a PropertyHolder and keeps its first action, then exposes the pieces as shadow
 * properties. Changing ActionType clears the fields of the kinds not chosen and writes the
 * ActionInfo back to the owner, or writes null for None. The nested DesignParameterCollection and
 * ParameterDesigner let a grid edit the drillthrough parameters, naming new rows and undoing
 * canceled edits. CreateWizard builds a one-step smart panel over this designer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    using NavigationPage = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel.CommonPages.NavigationPage;
    internal class ActionDesigner : ItemDesignerBase, IWizardProvider
    {
        /// <summary>
        /// One shared blank expression, assigned to the Hyperlink and BookmarkLink slots of kinds
        /// not chosen, and to Drillthrough.ReportName when it is null.
        /// </summary>
        private static readonly ExpressionInfo EmptyExpression = ExpressionInfo.FromString(string.Empty);
        private readonly ActionInfo _actionInfo;
        private readonly PageReportModel.Action _action;
        private DesignActionType _actionType;
        private DesignParameterCollection _parameters;
        private readonly PropertyHolder<ActionInfo> _actionField;

        public ActionDesigner(object owner, string propertyName)
        {
            // The lookup is case-sensitive (ignoreCase is false), so propertyName must match the
            // owner's property name exactly.
            PropertyDescriptor ownerProperty = TypeDescriptor.GetProperties(owner).Find(propertyName, false);
            if (ownerProperty == null)
                throw new ArgumentException("Action property was not found", nameof(propertyName));
            _actionField = new PropertyHolder<ActionInfo>(owner, ownerProperty);
            // When the owner holds no ActionInfo, a detached one is edited; it reaches the owner
            // only when ActionType is set to something other than None.
            _actionInfo = _actionField.Value ?? new ActionInfo();
            if (_actionInfo.Actions.Count == 0)
                throw new InvalidOperationException("ActionInfo must contain at list one action");
            // Only the first action is edited; any further actions in the list are left as they
            // are.
            _action = _actionInfo.Actions[0];
            ActionTypeProperty = AddProperty(this, d => d.ActionType, new RefreshPropertiesAttribute(RefreshProperties.All));
            ReportNameProperty = AddProperty(_action.Drillthrough, info => info.ReportName, new TypeConverterAttribute(typeof(ReportNameTypeConverter)));
            ReportParametersProperty = AddProperty(this, info => info.Parameters);
            BookmarkProperty = AddProperty(_action, info => info.BookmarkLink);
            HyperlinkProperty = AddProperty(_action, info => info.Hyperlink);
            // The type is resolved from the owner's stored value, not from _actionInfo, so an
            // owner that held null starts as None even though a fresh ActionInfo is being held.
            _actionType = ResolveActionType(_actionField.Value);
            // Both wrappers are created once, around the existing objects or new empty ones, so
            // switching to Slice or ApplyParameters and back attaches the same component and keeps
            // its edits.
            Slice = new Common.DesignSliceAction(_action.Slice ?? new SliceAction());
            AddProperty(this, x => x.Slice);
            ApplyParameters = new Common.DesignApplyParametersAction(_action.ApplyParameters ?? new ApplyParametersAction());
            AddProperty(this, x => x.ApplyParameters);
        }

        public PropertyDescriptor ActionTypeProperty { get; set; }

        public PropertyDescriptor ReportNameProperty { get; private set; }

        public PropertyDescriptor ReportParametersProperty { get; private set; }

        public PropertyDescriptor BookmarkProperty { get; private set; }

        public PropertyDescriptor HyperlinkProperty { get; private set; }

        public string SmartPanelTitle = MapSmartPanel.StepNavigation;


        public override string ToString()
        {
            switch (ActionType)
            {
                case DesignActionType.None:
                    return CommonResources.ActionRootConverter_None;
                case DesignActionType.Drillthrough:
                    return CommonResources.ActionRootConverter_Drillthrough;
                case DesignActionType.Bookmark:
                    return CommonResources.ActionRootConverter_Bookmark;
                case DesignActionType.Hyperlink:
                    return CommonResources.ActionRootConverter_Hyperlink;
                case DesignActionType.Slice:
                    return CommonResources.ActionRootConverter_Slice;
                case DesignActionType.ApplyParameters:
                    return CommonResources.ActionRootConverter_ApplyParameters;
                default:
                    // Values without a dedicated resource string fall back to the enum member
                    // name.
                    return ActionType.ToString();
            }
        }

        /// <summary>
        /// Gets or sets the action type, linked to an action.
        /// </summary>
        public DesignActionType ActionType
        {
            get
            {
                return _actionType;
            }
            set
            {
                // Setting the current type again returns early, so the owner property is not
                // rewritten.
                if (value == _actionType)
                    return;
                // The field is assigned in the switch expression itself, so _actionType already
                // holds the new value before any branch runs.
                switch (_actionType = value)
                {
                    // None detaches the whole ActionInfo from the owner but keeps _actionInfo in
                    // memory, so choosing a type again later writes the same object back.
                    case DesignActionType.None:
                        _actionField.Value = null;
                        _action.Slice = null;
                        _action.ApplyParameters = null;
                        break;
                    case DesignActionType.Drillthrough:
                        // Hyperlink and BookmarkLink are blanked, while an existing ReportName and
                        // the drillthrough parameters are kept; ReportName only gets a blank
                        // expression if it was null.
                        _action.Hyperlink = _action.BookmarkLink = EmptyExpression;
                        _action.Drillthrough.ReportName = _action.Drillthrough.ReportName ?? EmptyExpression;
                        _action.Slice = null;
                        _action.ApplyParameters = null;
                        _actionField.Value = _actionInfo;
                        break;
                    case DesignActionType.Bookmark:
                        _action.Hyperlink = EmptyExpression;
                        _action.BookmarkLink = _action.BookmarkLink ?? EmptyExpression;
                        _action.Slice = null;
                        _action.ApplyParameters = null;
                        _actionField.Value = _actionInfo;
                        break;
                    case DesignActionType.Hyperlink:
                        _action.BookmarkLink = EmptyExpression;
                        _action.Hyperlink = _action.Hyperlink ?? EmptyExpression;
                        _action.Slice = null;
                        _action.ApplyParameters = null;
                        _actionField.Value = _actionInfo;
                        break;
                    // Slice attaches the component created in the constructor rather than a new
                    // one, so earlier slice settings come back after switching away and back.
                    case DesignActionType.Slice:
                        _action.BookmarkLink = EmptyExpression;
                        _action.Hyperlink = EmptyExpression;
                        _action.Slice = Slice.Component;
                        _action.ApplyParameters = null;
                        _actionField.Value = _actionInfo;
                        break;
                    case DesignActionType.ApplyParameters:
                        _action.BookmarkLink = EmptyExpression;
                        _action.Hyperlink = EmptyExpression;
                        _action.Slice = null;
                        _action.ApplyParameters = ApplyParameters.Component;
                        _actionField.Value = _actionInfo;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Report parameters to be included in document.
        /// </summary>
        public DesignParameterCollection Parameters
        {
            get
            {
                // Created on first read from the drillthrough's parameter list, then cached for
                // later calls.
                return _parameters ?? (_parameters = DesignParameterCollection.New(_action.Drillthrough.Parameters));
            }
        }

        public Common.DesignSliceAction Slice { get; }

        /// <summary>
        /// Gets the table for parameters that should be applied.
        /// </summary>
        public Common.DesignApplyParametersAction ApplyParameters { get; }

        private static DesignActionType ResolveActionType(ActionInfo actionInfo)
        {
            // A missing ActionInfo or an empty action list both count as None; otherwise only the
            // first action decides the type.
            if (actionInfo == null || actionInfo.Actions.Count == 0)
                return DesignActionType.None;
            return DesignAction.GetActionType(actionInfo.Actions[0]);
        }

        public IWizardNavigator CreateWizard()
        {
            // SmartPanelTitle is read here, so changing that field must happen before this call to
            // affect the step title.
            WizardGroup wizard = new WizardGroup(null, null, Site);
            DesignerActionPage navigationPage = new NavigationPage(Site).Attach(this, true);
            wizard.AddStep(navigationPage, SmartPanelTitle, MapSmartPanel.StepNavigation, MapSmartPanel.Navigation_16);
            return wizard;
        }

        internal sealed class DesignParameterCollection : DesignCollection<Parameter, ParameterDesigner>
        {
            public static DesignParameterCollection New(ParameterCollection source)
            {
                DesignParameterCollection collection = new DesignParameterCollection();
                collection.Initialize(source);
                return collection;
            }

            protected override Parameter CreateItem(Type itemType)
            {
                Parameter newItem = base.CreateItem(itemType);
                string name = "Parameter";
                // Tries Parameter1, Parameter2, … and takes the first name no existing item uses;
                // for example, with only Parameter2 present the new item gets Parameter1, and with
                // Parameter1 and Parameter2 present it gets Parameter3. The comparison is
                // culture-invariant and case-sensitive.
                int i = 1;
                while (true)
                {
                    string newName = name + i;
                    if (!this.Any(cd => StringComparer.InvariantCulture.Equals(cd.Component.Name, newName)))
                    {
                        newItem.Name = newName;
                        break;
                    }
                    i++;
                }
                return newItem;
            }

            public override ParameterDesigner CreateDesigner(Parameter item)
            {
                return new ParameterDesigner(item, this);
            }
        }

        /// <summary>
        /// Defines a designer is used to display <see cref="GrapeCity.ActiveReports.PageReportModel.Parameter" />.
        /// </summary>
        internal sealed class ParameterDesigner : ItemDesignerBase, IItemDesigner<Parameter>, IEditableObject
        {
            private readonly Parameter _realParameter;
            private readonly IList<ParameterDesigner> _ownerCollection;
            private bool _editing;

            // for abort
            private string _oldName, _oldValue, _oldOmit;

            /// <summary>
            /// Initializes a new instance of the <see cref="ParameterDesigner" /> class.
            /// </summary>
            public ParameterDesigner(Parameter parameter, IList<ParameterDesigner> ownerCollection)
            {
                Component = parameter;
                _realParameter = parameter;
                _ownerCollection = ownerCollection;
                NameProperty = AddProperty(this, p => p.Name);
                ValueProperty = AddProperty(parameter, p => p.Value);
                OmitProperty = AddProperty(parameter, p => p.Omit);
            }

            /// <summary>
            /// Gets the parameter that is tied to this designer.
            /// </summary>
            [Browsable(false)]
            public Parameter Component { get; private set; }

            /// <summary>
            /// Gets a name which is self-descriptive for the parameter.
            /// </summary>
            public string Name
            {
                get
                {
                    return _realParameter.Name;
                }
                set
                {
                    // This checks the new value: an empty name is rejected.
                    if (string.IsNullOrEmpty(value))
                        throw new ArgumentNullException(CommonResources.ParameterEditor_RebindGrid_Name);
                    _realParameter.Name = value;
                }
            }

            #region IEditableObject Members

            public void BeginEdit()
            {
                // Repeated BeginEdit calls during one edit return here, so the snapshot taken by
                // the first call is not overwritten.
                if (_editing)
                    return;
                _editing = true;
                _oldName = _realParameter.Name;
                _oldValue = _realParameter.Value;
                _oldOmit = _realParameter.Omit;
            }

            public void CancelEdit()
            {
                _editing = false;
                // A row left without a name is dropped from the owning collection; otherwise the
                // name, value and omit values captured in BeginEdit are restored.
                if (string.IsNullOrEmpty(this._realParameter.Name))
                    _ownerCollection.Remove(this);
                else
                {
                    NameProperty.SetValue(_realParameter, _oldName);
                    ValueProperty.SetValue(_realParameter, _oldValue);
                    OmitProperty.SetValue(_realParameter, _oldOmit);
                }
            }

            public void EndEdit()
            {
                _editing = false;
                // Committing also drops a parameter whose name is empty, so the collection does
                // not keep nameless rows.
                if (string.IsNullOrEmpty(_realParameter.Name))
                    _ownerCollection.Remove(this);
            }

            public ShadowProperty NameProperty { get; private set; }
            public ShadowProperty ValueProperty { get; private set; }

            public ShadowProperty OmitProperty { get; private set; }
            #endregion
        }
    }
}
