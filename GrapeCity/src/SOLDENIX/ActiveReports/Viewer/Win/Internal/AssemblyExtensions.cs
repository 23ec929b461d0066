/*
 * Extension methods that read an assembly's file version, simple name and public key token as
 * strings.
 */
using System;
using System.Reflection;
using System.Security;
using System.Text;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    internal static class AssemblyExtensions
    {
        internal static string GetAssemblyFileVersion( this Assembly assembly )
        {
            if ( assembly != null )
            {
                // The first AssemblyFileVersionAttribute wins. Without one, the assembly version
                // is used instead, and a SecurityException there or a null assembly yields an
                // empty string.
                var attributes = assembly.GetCustomAttributes( typeof( AssemblyFileVersionAttribute ), true );
                if ( attributes.Length != 0)
                {
                    var attr = attributes[ 0 ] as AssemblyFileVersionAttribute;
                    if ( attr != null )
                    {
                        return attr.Version;
                    }
                }

                try
                {
                    return assembly.GetName().Version.ToString();
                }
                catch (SecurityException)
                {                    
                }
            }
            return string.Empty;
        }

        internal static string GetAssemblyName( this Assembly assembly )
        {
            // The simple name is the text before the first comma of FullName.
            return assembly.FullName.Split( ',' )[0];
        }

        public static string GetPublicKeyToken( this Assembly assembly )
        {
            var pkt = assembly.GetName().GetPublicKeyToken();
            // Only an eight-byte token is formatted; a missing token or one of any other length
            // gives an empty string.
            if ( pkt == null || pkt.Length != 8 )
            {
                return string.Empty;
            }

            var builder = new StringBuilder( 16 );
            foreach ( var b in pkt )
            {
                // Each byte becomes two lowercase hex digits, so eight bytes give a
                // sixteen-character string.
                builder.AppendFormat( "{0:x2}", b );
            }
            return builder.ToString();
        }
    }
}
