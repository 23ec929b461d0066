/*
 * Custom CodeDom serializer. A value that the serialization manager already knows by name is
 * written as a plain variable reference. Every other value, and every deserialization, is handed
 * to the serializer that the manager resolves for the empty InstanceDescriptorSerialized marker
 * type. That marker carries a converter that reports conversion only to InstanceDescriptor.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace GrapeCity.ActiveReports.Chart.Win.Serialization
{
    /// <summary>
    /// NodeSerializer class.
    /// </summary>
    public sealed class NodeSerializer : System.ComponentModel.Design.Serialization.CodeDomSerializer
    {
        /// <summary>
        /// Deserialize method.
        /// </summary>
        /// <param name="manager">IDesignerSerializationManager instance.</param>
        /// <param name="codeObject">Deserialization code object.</param>
        /// <returns>Deserialized object.</returns>
        public override object Deserialize( IDesignerSerializationManager manager, object codeObject )
        {
            // Deserialization ignores the code object's own type and always uses the marker type's
            // serializer.
            CodeDomSerializer serializer = (CodeDomSerializer)manager.GetSerializer( typeof( InstanceDescriptorSerialized ), typeof( CodeDomSerializer ) );
            return serializer.Deserialize( manager, codeObject );
        }

        /// <summary>
        /// Serialize method.
        /// </summary>
        /// <param name="manager">IDesignerSerializationManager instance.</param>
        /// <param name="value">Object for serialization.</param>
        /// <returns>Serialization result.</returns>
        public override object Serialize( IDesignerSerializationManager manager, object value )
        {
            CodeDomSerializer serializer = (CodeDomSerializer)manager.GetSerializer( typeof( InstanceDescriptorSerialized ), typeof( CodeDomSerializer ) );
            // A non-null name means the value is a named component, so the code refers to it
            // rather than recreating it; for example, a value named "chart1" becomes a reference
            // to variable chart1.
            string name = manager.GetName( value );
            if ( name != null )
            {
                return new CodeVariableReferenceExpression( name );
            }
            return serializer.Serialize( manager, value );
        }
    }

    [TypeConverter( typeof( DummyInstanceDescConverter ) )]
    internal sealed class InstanceDescriptorSerialized
    {
    }

    internal sealed class DummyInstanceDescConverter : TypeConverter
    {
        public override bool CanConvertTo( ITypeDescriptorContext context, Type destType )
        {
            // Only InstanceDescriptor is reported as a supported target; every other type reports
            // no conversion.
            return destType == typeof( InstanceDescriptor );
        }
    }
}
