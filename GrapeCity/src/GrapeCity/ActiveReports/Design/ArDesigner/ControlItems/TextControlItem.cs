/*
 * Exposes the text and formatting properties of a wrapped text-like control to the designer.
 * Colors, Text, RightToLeft, alignment and word wrap are read and written by property name, so a
 * control lacking one yields the type's default on read and ignores writes. RealText and Font
 * instead test the control against TextBox, Label, CheckBox and InputFieldText in that order. They
 * use the first match's typed property and then refresh the control's type description.
 */
using System.Drawing.Design;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ControlItems
{
	internal class TextControlItem : ArControlItem
	{
		public TextControlItem(ISectionItem sectionItem, ARControl arControl)
			: base(sectionItem, arControl)
		{
		}

		public System.Drawing.Color BackColor
		{
			get { return GetPropertyValue<System.Drawing.Color>(this.ReportItem, "BackColor"); }
			// The converter ignores the old value and returns the assigned one, as in the other
			// name-based setters here.
			set { this.UpdateProperty<System.Drawing.Color>(this.ReportItem, "BackColor", (a) => value); }
		}

		public System.Drawing.Color ForeColor
		{
			get { return GetPropertyValue<System.Drawing.Color>(this.ReportItem, "ForeColor"); }
			set { this.UpdateProperty<System.Drawing.Color>(this.ReportItem, "ForeColor", (a) => value); }
		}

		/// <summary>
		/// Goes through the property descriptor named "Text", unlike RealText, which uses the typed
		/// Text property of the matched control.
		/// </summary>
		public string Text
		{
			get { return GetPropertyValue<string>(this.ReportItem, "Text"); }
			set { this.UpdateProperty<string>(this.ReportItem, "Text", (a) => value); }
		}

		/// <summary>
		/// Returns string.Empty when the control is none of the four types.
		/// </summary>
		public string RealText
		{
			get
			{
				var textBox = this.ReportItem as TextBox;
				if (textBox != null)
				{
					return textBox.Text;
				}

				var label = this.ReportItem as Label;
				if (label != null)
				{
					return label.Text;
				}
				var checkBox = this.ReportItem as CheckBox;
				if (checkBox != null)
				{
					return checkBox.Text;
				}
				var input = this.ReportItem as InputFieldText;
				if (input != null)
				{
					return input.Text;
				}
				return string.Empty;
			}

			// Assigns the property directly instead of through UpdateProperty; the refresh at the
			// end runs even when no type matched.
			set
			{
				var textBox = this.ReportItem as TextBox;
				if (textBox != null)
				{
					textBox.Text = value;
				}
				else
				{
					var label = this.ReportItem as Label;
					if (label != null)
					{
						label.Text = value;
					}
					else
					{
						var checkBox = this.ReportItem as CheckBox;
						if (checkBox != null)
						{
							checkBox.Text = value;
						}
						else
						{
							var input = this.ReportItem as InputFieldText;
							if (input != null)
							{
								input.Text = value;
							}
						}
					}
				}
				System.ComponentModel.TypeDescriptor.Refresh(this.ReportItem);
			}
		}

		/// <summary>
		/// Returns null when the control is none of the four types; the setter follows the same
		/// path as RealText's.
		/// </summary>
		public GrapeCity.ActiveReports.Document.Drawing.Font Font
		{
			get
			{
				var textBox = this.ReportItem as TextBox;
				if (textBox != null)
				{
					return textBox.Font;
				}

				var label = this.ReportItem as Label;
				if (label != null)
				{
					return label.Font;
				}
				var checkBox = this.ReportItem as CheckBox;
				if (checkBox != null)
				{
					return checkBox.Font;
				}
				var input = this.ReportItem as InputFieldText;
				if (input != null)
				{
					return input.Font;
				}
				return null;
			}

			set
			{
				var textBox = this.ReportItem as TextBox;
				if (textBox != null)
				{
					textBox.Font = value;
				}
				else
				{
					var label = this.ReportItem as Label;
					if (label != null)
					{
						label.Font = value;
					}
					else
					{
						var checkBox = this.ReportItem as CheckBox;
						if (checkBox != null)
						{
							checkBox.Font = value;
						}
						else
						{
							var input = this.ReportItem as InputFieldText;
							if (input != null)
							{
								input.Font = value;
							}
						}
					}
				}
				System.ComponentModel.TypeDescriptor.Refresh(this.ReportItem);
			}
		}

		public bool RightToLeft
		{
			get { return GetPropertyValue<bool>(this.ReportItem, "RightToLeft"); }
			set { this.UpdateProperty<bool>(this.ReportItem, "RightToLeft", (a) => value); }
		}

		/// <summary>
		/// Maps to the control's property named "Alignment", not "TextAlignment".
		/// </summary>
		public TextAlignment TextAlignment
		{
			get { return GetPropertyValue<TextAlignment>(this.ReportItem, "Alignment"); }
			set { this.UpdateProperty<TextAlignment>(this.ReportItem, "Alignment", (a) => value); }
		}

		public bool WordWrap
		{
			get { return GetPropertyValue<bool>(this.ReportItem, "WordWrap"); }
			set { this.UpdateProperty<bool>(this.ReportItem, "WordWrap", (a) => value); }
		}
	}
}
