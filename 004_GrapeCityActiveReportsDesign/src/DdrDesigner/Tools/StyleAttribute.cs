/*
 * Defines an attribute that tags a field with a Styles value. It can be applied several times to
 * the same field, is not inherited by derived members, and is hidden from editor browsing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class StyleAttribute : Attribute
    {
        private Styles style;
        public StyleAttribute(Styles style) => this.style = style;
        public Styles Style
        {
            get => style;
            set => style = value;
        }
    }
}
