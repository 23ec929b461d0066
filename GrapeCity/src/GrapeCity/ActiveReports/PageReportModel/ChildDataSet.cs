/*
 * Describes a nested data set in the report model: a name, collation and sensitivity settings, a
 * field list and its own child data sets, so that child sets form a tree. The setters turn null
 * strings into empty ones and pass enum values through ReportValidator.ValidateEnum before storing
 * them. Validate collects entries instead of throwing. It checks the name, then each field, then
 * recurses into every child data set, and returns everything as one flat array.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;

namespace GrapeCity.ActiveReports.PageReportModel
{
	using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
	[Serializable]
	internal sealed class ChildDataSet : IChildDataSet, IBaseDataSet, IValidateable
	{
		private FieldCollection _fields;

		private CaseSensitivity _caseSensitivity;

		private string _collation;

		private KanatypeSensitivity _kanatypeSensitivity;

		private WidthSensitivity _widthSensitivity;

		private AccentSensitivity _accentSensitivity;

		private string _name;

		private ChildDataSetCollection _childDataSets;

		public ChildDataSetCollection ChildDataSets
		{
			get
			{
				return _childDataSets;
			}
		}

		public FieldCollection Fields
		{
			get
			{
				return _fields;
			}
		}

		public CaseSensitivity CaseSensitivity
		{
			get
			{
				return _caseSensitivity;
			}
			set
			{
				ReportValidator.ValidateEnum(value, typeof(CaseSensitivity));
				_caseSensitivity = value;
			}
		}

		public string Collation
		{
			get
			{
				return _collation;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				_collation = value;
			}
		}

		public AccentSensitivity AccentSensitivity
		{
			get
			{
				return _accentSensitivity;
			}
			set
			{
				ReportValidator.ValidateEnum(value, typeof(AccentSensitivity));
				_accentSensitivity = value;
			}
		}

		public KanatypeSensitivity KanatypeSensitivity
		{
			get
			{
				return _kanatypeSensitivity;
			}
			set
			{
				ReportValidator.ValidateEnum(value, typeof(KanatypeSensitivity));
				_kanatypeSensitivity = value;
			}
		}

		public WidthSensitivity WidthSensitivity
		{
			get
			{
				return _widthSensitivity;
			}
			set
			{
				ReportValidator.ValidateEnum(value, typeof(WidthSensitivity));
				_widthSensitivity = value;
			}
		}

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}
				_name = value;
			}
		}

		/// <summary>
		/// Every sensitivity starts at Auto, the name and collation start empty, and both
		/// collections start empty, so Validate and callers can read Name.Length and iterate the
		/// collections without null checks.
		/// </summary>
		public ChildDataSet()
		{
			_caseSensitivity = CaseSensitivity.Auto;
			_collation = "";
			_kanatypeSensitivity = KanatypeSensitivity.Auto;
			_widthSensitivity = WidthSensitivity.Auto;
			_accentSensitivity = AccentSensitivity.Auto;
			_fields = new FieldCollection();
			_name = "";
			_childDataSets = new ChildDataSetCollection();
		}

		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			List<ValidationEntry> list = new List<ValidationEntry>();
			StringCollection stringCollection = new StringCollection();
			// An empty name is reported as a missing element, and the name-rule check is then
			// skipped; only a non-empty name goes to context.NameValidator, which checks it as a
			// DataSet name.
			if (Name.Length == 0)
			{
				ValidationReportException validationReportException = ValidationReportException.MissingRequiredElement("ChildDataSet", "Name");
				list.Add(new ValidationEntry(Severity.Error, validationReportException.Message, validationReportException, this));
			}
			else if (!context.NameValidator.ValidateName(Name, NameType.DataSet))
			{
				string text = string.Format(Resources.bppv, Name);
				list.Add(new ValidationEntry(Severity.Error, text, new InvalidOperationException(text), this));
			}
			foreach (Field field in Fields)
			{
				if (field.Name.Length == 0)
				{
					string bptu_ = Resources.bptu;
					list.Add(new ValidationEntry(Severity.Error, bptu_, new InvalidOperationException(bptu_), this));
				}
				else
				{
					// Names already seen are kept in a StringCollection, whose Contains compares
					// strings exactly, so "ID" and "id" do not clash. A name used three times
					// yields two errors, and each repeated field is still validated.
					if (stringCollection.Contains(field.Name))
					{
						string text2 = string.Format(Resources.bpok, field.Name);
						list.Add(new ValidationEntry(Severity.Error, text2, new InvalidOperationException(text2), this));
					}
					stringCollection.Add(field.Name);
					list.AddRange(field.Validate(context));
				}
			}
			// Recursion into nested sets shares the same context, so a deep tree returns all of
			// its entries in one array.
			foreach (ChildDataSet childDataSet in ChildDataSets)
			{
				list.AddRange(childDataSet.Validate(context));
			}
			return list.ToArray();
		}
	}
}
