using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design;
using Report = GrapeCity.ActiveReports.PageReportModel.Report;
using System.Drawing.Design;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using RelationalExpression = System.Linq.Expressions.Expression;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    /// <summary>
    /// Represents a class in the code. 
    /// </summary>
    internal sealed class DesignCodeClass : IEditableObject
    {
        //the description for the instance in the code
        private CodeClass _realCodeClass;

        //is new : if it's newly added to the list
        private bool isNew;

        //the collection owner that this instance belongs to
        private readonly DesignCodeClassCollection owner;

        /// <summary>
        /// The property name for ClassName
        /// </summary>
        public const string ClassNameProperty = "ClassName";

        /// <summary>
        /// The property name for InstanceName
        /// </summary>
        public const string InstanceNameProperty = "InstanceName";

        // private : it's in the beginedit calling stack
        private bool editing;

        // the backup value

        private string _oldClassName;

        private string _oldInstanceName;

        private DesignCodeClass()
        {
            editing = false;
            _realCodeClass = new CodeClass();
        }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="a"></param>
        public DesignCodeClass(DesignCodeClassCollection a)
            : this(a, null)
        { }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        public DesignCodeClass(DesignCodeClassCollection a, CodeClass b)
            : this()
        {
            if (a == null)
            {
                throw new ArgumentNullException("owner");
            }

            owner = a;
            // A class whose class and instance names are both null or empty is treated as a new
            // row, so a later cancel removes it from the owner instead of restoring names.
            if (b != null && !IsEmptyCodeClass(b))
            {
                isNew = false;
                // The wrapper holds the given model object itself, so edits through it change the
                // report's collection entry directly.
                _realCodeClass = b;
            }
            else
            {
                isNew = true;
            }
        }

        #region Properties

        /// <summary>
        /// Whether this instance is new
        /// </summary>
        public bool IsNew
        {
            get
            {
                return isNew;
            }
        }

        /// <summary>
        /// The column header text for class name column
        /// </summary>
        public static string ClassNameColumnHeaderText
        {
            get
            {
                return ReportSmartPanel.ClassNameColumnHeaderText;
            }
        }

        /// <summary>
        /// The column header text for instance name column
        /// </summary>
        public static string InstanceNameColumnHeaderText
        {
            get
            {
                return ReportSmartPanel.InstanceNameColumnHeaderText;
            }
        }

        /// <summary>
        /// The ClassName
        /// </summary>
        public string ClassName
        {
            get
            {
                return _realCodeClass.ClassName;
            }
            set
            {
                // The model change happens inside the update scope so the designer records it as
                // one undoable change for the owner's property.
                using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                {
                    _realCodeClass.ClassName = value;
                }
            }
        }

        /// <summary>
        /// The Instancename
        /// </summary>
        public string InstanceName
        {
            get
            {
                return _realCodeClass.InstanceName;
            }
            set
            {
                using (new ComponentUpdate(owner.Report, owner.PropertyDescriptor))
                {
                    _realCodeClass.InstanceName = value;
                }
            }
        }

        ///<summary>
        /// convert to CodeClass
        ///</summary>
        ///<param name="a"></param>
        public static explicit operator CodeClass(DesignCodeClass a)
        {
            return a._realCodeClass;
        }

        public void EndEdit()
        {
            // Committing a row with both names empty is handled as a cancel, which removes a new
            // row or restores the saved names of an existing one.
            if (IsEmptyCodeClass(_realCodeClass))
            {
                CancelEdit();
            }
            else
            {
                // Once committed with a name, a later cancel restores the saved names rather than
                // removing the row.
                isNew = false;
            }
            editing = false;
        }

        public void CancelEdit()
        {
            editing = false;
            if (isNew)
            {
                // Removing through the owner also removes the matching entry at the same index
                // from the report's code class list.
                owner.Remove(this);
            }
            else
            {
                // The restore writes to the model directly, outside any update scope, so it is not
                // recorded as a designer change.
                _realCodeClass.ClassName = _oldClassName;
                _realCodeClass.InstanceName = _oldInstanceName;
            }
        }

        public void BeginEdit()
        {
            // Repeated BeginEdit calls within one edit keep the first saved values, so cancel
            // returns to the state before the edit began.
            if (editing)
            {
                return;
            }
            editing = true;
            _oldClassName = _realCodeClass.ClassName;
            _oldInstanceName = _realCodeClass.InstanceName;
        }

        #endregion

        #region private Mehtods

        private static bool IsEmptyCodeClass(CodeClass a)
        {
            // A null class counts as not empty, so a null passed to the constructor still marks
            // the row as new through the null check there.
            return a != null && string.IsNullOrEmpty(a.ClassName) && string.IsNullOrEmpty(a.InstanceName);
        }

        #endregion
    }
}
