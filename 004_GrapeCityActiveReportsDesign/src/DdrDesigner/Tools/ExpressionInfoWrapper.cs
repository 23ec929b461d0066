/*
 * Wraps one ExpressionInfo as a row of an expression binding list, exposing Expression and IsNew
 * to data binding through a fixed set of property descriptors. The wrapper remembers its owner
 * list and its index there, and setting Expression swaps in a new wrapper at that index and
 * notifies the owner. An edit session saves the expression as text on BeginEdit. On cancel, or
 * when the result is empty, a new row is removed from the owner and an existing row gets the saved
 * text back.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// ExpressionInfo parameter wrapper.
	/// </summary>
	internal sealed class ExpressionInfoWrapper : CustomTypeDescriptor, IEditableObject
	{
	    private ExpressionInfo _realExpression;
        private ExpressionInfoCollectionBindingList _owner;
        private int _index;
		#region Properties

		public static string ExpressionColumnHeaderText
		{
			get { return GrapeCity.ActiveReports.Design.Resources.SmartPanels.Common.ExpressionColumnHeaderText; }
		}

		/// <summary>
		/// Value of Expression
		/// </summary>
		public ExpressionInfo Expression
		{
			get { return _realExpression;}
		    set
		    {
                // The owner entry at _index is replaced by a fresh wrapper built from the value,
                // so _index must match the wrapper's real position, which SetIndex keeps in step.
                _owner[_index] = new ExpressionInfoWrapper(_owner, value, _index);
		        RaiseItemChanged();
		    }
		}
        #endregion

        public void SetIndex(int index)
        {
            _index = index;
        }

	    private void RaiseItemChanged()
        {
            _owner?.NotifyListItemChanged(this, _index);
        }

        public static explicit operator ExpressionInfo(ExpressionInfoWrapper expressionInfo)
        {
            return expressionInfo._realExpression;
        }

        #region Data members
        public const string ExpressionPropertyName = "Expression";
		#endregion
		
		#region Construstors
		public ExpressionInfoWrapper(ExpressionInfoCollectionBindingList owner, ExpressionInfo expression, int index)
		{
			if (owner == null) 
			{
				throw new ArgumentNullException("component");
			}

			this._owner = owner;
			this._index = index;

			// A null or empty expression marks the row as new and is replaced by an empty
			// expression, so the wrapper starts with a non-null value.
			if (expression != null && !DesignerUtilities.IsEmptyExpression(expression))
			{
				isNew = false;
                _realExpression = expression;
			}
			else
			{
				isNew = true;
                _realExpression = ExpressionInfo.FromString(String.Empty);
			}
		}
		#endregion

		// Methods
		#region CustomTypeDescriptor overriden methods
		private static readonly PropertyDescriptor ExpressionProperty = ReflectedPropertyDescriptor.Create(typeof(ExpressionInfoWrapper), "Expression", new StringExpressionInfoConverter(), new ExpressionInfoUITypeEditor(), Array.Empty<Attribute>());
        private static readonly PropertyDescriptor IsNewProperty = ReflectedPropertyDescriptor.Create(typeof(ExpressionInfoWrapper), "IsNew", null, null, Array.Empty<Attribute>());
        /// <summary>
        /// Shared by all instances, so every row exposes the same two properties, with Expression
        /// using the string converter and the expression editor.
        /// </summary>
        public static PropertyDescriptorCollection Properties = new PropertyDescriptorCollection(new PropertyDescriptor[] { ExpressionProperty, IsNewProperty });
		public override PropertyDescriptorCollection GetProperties()
		{
			return ExpressionInfoWrapper.Properties;
		}
        #endregion

		#region IEditableObject Members
        private bool editing;
        private string _oldExpression;
	    private bool isNew;
	    public bool IsNew { get { return isNew; } }
		public void EndEdit()
		{
            // Committing an empty expression is treated as a cancel: a new row is removed, and an
            // existing one gets its earlier text back.
            if (DesignerUtilities.IsEmptyExpression(_realExpression))
                this.CancelEdit();
            else
                isNew = false;
            editing = false;
		}

		public void CancelEdit()
		{
            editing = false;
            if (isNew)
                this._owner.Remove(this);
            else
                this._realExpression = (ExpressionInfo)_oldExpression;

		}

		public void BeginEdit()
		{
			// A nested BeginEdit keeps the first saved text, so a cancel restores the expression
			// from the start of the session.
			if (editing)
				return;

			editing = true;
		    var converter = new StringExpressionInfoConverter();
            _oldExpression = converter.ConvertToString(_realExpression);
		}
		#endregion
	}
}
