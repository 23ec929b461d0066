using System;
using System.Collections;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Used to validate names for report elements
    /// </summary>
    public sealed class NameValidator
    {
        /// <summary>
        /// Controls have their own namespace, separate from datasets, data regions and groupings; a
        /// name may be used once in each.
        /// </summary>
        StringCollection _controlNames = new StringCollection();
        StringCollection _dataNames = new StringCollection();

        internal NameValidator()
        {
        }

        /// <summary>
        /// Validates a name. It name is not valid with respect to the name type passed in (control)
        /// or has already been assigned when validating earlier in the report then false is returned.
        /// </summary>
        public bool ValidateName(string name, NameType nameType)
        {
            if (name == null || name.Length == 0)
            {
                return false;
            }

            if (nameType == NameType.Control)
            {
                return ValidateControlNames(name);
            }
            if (nameType == NameType.DataSet || nameType == NameType.DataRegion || nameType == NameType.Grouping)
            {
                return ValidateDataAndGroupingNames(name);
            }
            return false;
        }

        bool ValidateControlNames(string name)
        {
            if (_controlNames.Contains(name))
            {
                return false;
            }
            _controlNames.Add(name);
            return true;
        }

        bool ValidateDataAndGroupingNames(string name)
        {
            if (_dataNames.Contains(name))
            {
                return false;
            }
            _dataNames.Add(name);
            return true;
        }
    }

    /// <summary>
    /// Defines an object used to validate the current state of the report.
    /// </summary>
    public sealed class ValidationContext
    {
        ValidationMode _mode;
        NameValidator _nameValidator = new NameValidator();
        /// <summary>
        /// Holds cached data, such as the page header and footer name lists, for the lifetime of
        /// one validation pass.
        /// </summary>
        HybridDictionary _contextualInformation = new HybridDictionary();
        ValidationComponentStack _componentStack = new ValidationComponentStack();
        /// <summary>
        /// Validation Context
        /// </summary>
        /// <param name="mode"></param>
        public ValidationContext(ValidationMode mode)
        {
            _mode = mode;
        }
        /// <summary>
        /// Validation Mode
        /// </summary>
        public ValidationMode Mode
        {
            get { return _mode; }
        }
        /// <summary>
        /// NameValidator
        /// </summary>
        public NameValidator NameValidator
        {
            get { return _nameValidator; }
        }
        /// <summary>
        /// ContextualInformation
        /// </summary>
        public HybridDictionary ContextualInformation
        {
            get { return _contextualInformation; }
        }
        internal ValidationComponentStack ComponentStack
        {
            get { return _componentStack; }
        }

        /// <summary>
        /// A list used as a stack. The last pushed component is the one whose expressions are being
        /// validated.
        /// </summary>
        internal sealed class ValidationComponentStack
        {
            ArrayList _data;

            internal ValidationComponentStack()
            {
                _data = new ArrayList();
            }

            public void Push(IReportComponent element)
            {
                _data.Add(element);
            }

            /// <summary>
            /// Returns null instead of throwing when the stack is empty.
            /// </summary>
            public IReportComponent Pop()
            {
                IReportComponent current = null;

                int index = _data.Count - 1;
                if (index >= 0)
                {
                    current = (IReportComponent)_data[index];
                    _data.RemoveAt(index);
                }
                return current;
            }

            public IReportComponent Current
            {
                get
                {
                    IReportComponent current = null;

                    int index = _data.Count - 1;
                    if (index >= 0)
                    {
                        current = (IReportComponent)_data[index];
                    }
                    return current;
                }
            }
        }
    }

    /// <summary>
    /// Defines a validation entry.
    /// </summary>
    public sealed class ValidationEntry
    {
        Severity _severity;
        Exception _exception;
        string _message = string.Empty;
        object _owner;
        /// <summary>
        /// Validation Entry constructor
        /// </summary>
        /// <param name="severity">Severity</param>
        /// <param name="message">Message</param>
        /// <param name="owner">Owner</param>
        public ValidationEntry(Severity severity, string message, object owner)
        {
            _severity = severity;
            _message = message;
            _owner = owner;
        }
        /// <summary>
        /// Validation Entry constructor
        /// </summary>
        /// <param name="severity">Severity</param>
        /// <param name="message">Message</param>
        /// <param name="exception">Exception</param>
        /// <param name="owner">Owner</param>
        public ValidationEntry(Severity severity, string message, Exception exception, object owner)
        {
            _severity = severity;
            _message = message;
            _exception = exception;
            _owner = owner;
        }
        /// <summary>
        /// Severity
        /// </summary>
        public Severity Severity
        {
            get { return _severity; }
        }
        /// <summary>
        /// Exception
        /// </summary>
        public Exception Exception
        {
            get { return _exception; }
        }
        /// <summary>
        /// Message
        /// </summary>
        public string Message
        {
            get { return _message; }
        }
        /// <summary>
        /// Owner
        /// </summary>
        public object Owner
        {
            get { return _owner; }
        }
    }
}
