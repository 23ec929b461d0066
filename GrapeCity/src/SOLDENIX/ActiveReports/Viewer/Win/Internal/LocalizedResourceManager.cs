/*
 * Replaces the ResourceManager behind a resource designer class with one that, on Windows, reads
 * Simplified Chinese and Japanese strings and objects from resources embedded in the main
 * assembly. InjectTo stores an instance with the same base name in the designer's private static
 * resourceMan field. Afterwards GetString and GetObject first ask GetResourceManager for a manager
 * matching the culture. They fall back to the normal ResourceManager lookup when there is none or
 * it returns null. Managers that are found are cached by culture name in a ConcurrentDictionary
 * held by the instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;


namespace GrapeCity.ActiveReports.Viewer.Win.Internal
{
    internal sealed class LocalizedResourceManager : ResourceManager
    {
        private static readonly bool IsWindows;

        static LocalizedResourceManager()
        {
            IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        }

        public static void InjectTo( Type resourceDesignerType )
        {
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            // The property named ResourceManager is preferred; otherwise the first static property
            // of type ResourceManager is taken.
            var resourceManagerProperty = resourceDesignerType.GetProperty( "ResourceManager", flags ) ??
                                          resourceDesignerType.GetProperties( flags ).FirstOrDefault(
                                              x => x.PropertyType == typeof( ResourceManager ) );

            if ( resourceManagerProperty == null )
                throw new ArgumentOutOfRangeException( "resourceDesignerType",
                    "Specified type '" + resourceDesignerType.Name +
                    "' does not contain ResourceManager property." );

            var resourceManagerField = resourceDesignerType.GetField( "resourceMan",
                BindingFlags.Static | BindingFlags.NonPublic );
            if ( resourceManagerField == null )
                throw new ArgumentOutOfRangeException( "resourceDesignerType",
                    "Specified type '" + resourceDesignerType.Name +
                    "' does not contain resourceMan private field" );

            // If the current manager is already a LocalizedResourceManager the call returns, so
            // injecting twice changes nothing.
            var initial = ( ResourceManager ) resourceManagerProperty.GetValue( null );
            if ( initial is LocalizedResourceManager )
                return;

            var managed = new LocalizedResourceManager( initial.BaseName, resourceDesignerType.Assembly );
            // The new manager is written to the resourceMan field; the designer property itself is
            // not set.
            resourceManagerField.SetValue( null, managed );
        }

        private readonly ConcurrentDictionary<string, ResourceManager> _localizedManagers =
            new ConcurrentDictionary<string, ResourceManager>();

        private LocalizedResourceManager( string baseName, Assembly mainAssembly )
            : base( baseName, mainAssembly )
        {
        }

        public override string GetString( string name, CultureInfo culture )
        {
            // culture is passed by ref, so when it was null the base lookup receives the culture
            // that GetResourceManager resolved.
            return GetResourceManager( ref culture )?.GetString( name ) ?? base.GetString( name, culture );
        }

        public override object GetObject( string name, CultureInfo culture )
        {
            return GetResourceManager( ref culture )?.GetObject( name ) ?? base.GetObject( name, culture );
        }

        private ResourceManager GetResourceManager( ref CultureInfo culture )
        {
            if ( !IsWindows )
                return null;

            // A null culture becomes the current UI culture; en-US returns null, so the base
            // lookup alone serves it.
            if ( culture == null )
                culture = Thread.CurrentThread.CurrentUICulture ?? new CultureInfo( "en-US" );
            if ( culture.Name == "en-US" )
                return null;

            // zh-Hans is looked up under the name zh-CN.
            var cultureName = GetCultureName( culture );

            ResourceManager result;

            if ( !_localizedManagers.TryGetValue( cultureName, out result ) )
            {
                // For ja-JP the first two calls pass the name ja-JP, which FindResourceManager
                // does not accept, and the third finds the first resource starting with
                // BaseName.ja and caches it under ja. zh-Hans is neutral, becomes zh-CN and gets
                // only this first attempt.
                if ( FindResourceManager( cultureName, BaseName + "." + cultureName, out result ) )
                    return result;

                if ( !culture.IsNeutralCulture && FindResourceManager( cultureName, BaseName + "." + GetCultureName( culture.Parent ), out result ) )
                    return result;

                if ( !culture.IsNeutralCulture && FindResourceManager( GetCultureName( culture.Parent ), BaseName + "." + GetCultureName( culture.Parent ), out result ) )
                    return result;
            }

            // result holds the cached manager, or null when nothing was cached for this name and
            // no attempt succeeded.
            return result;
        }

        private static string GetCultureName( CultureInfo culture )
        {
            var name = culture.Name;
            return name.Equals("zh-Hans", StringComparison.InvariantCultureIgnoreCase )
                ? "zh-CN"
                : name;
        }

        private bool FindResourceManager( string cultureName, string localBaseName, out ResourceManager resourceManager )
        {
            // Only zh-CN and ja are searched; every other culture name gives false and a null
            // manager.
            switch ( cultureName )
            {
                case "zh-CN":
                case "ja":
                    // Matching is a case-insensitive prefix on the manifest name together with a
                    // .resources suffix, and the first match is taken.
                    var includedResource = MainAssembly.GetManifestResourceNames()
                        .FirstOrDefault( x =>
                            x.StartsWith( localBaseName, StringComparison.InvariantCultureIgnoreCase ) &&
                            x.EndsWith( ".resources", StringComparison.InvariantCultureIgnoreCase ) );
                    if ( includedResource != null )
                    {
                        // Removing the .resources suffix gives the base name that a
                        // ResourceManager expects for an embedded resource.
                        var baseName = includedResource.Remove( includedResource.Length - ".resources".Length );
                        resourceManager = new ResourceManager( baseName, MainAssembly );
                        // TryAdd keeps the first manager stored under a name if two threads add
                        // one at the same time.
                        _localizedManagers.TryAdd( cultureName, resourceManager );
                        return true;
                    }
                    
                    break;
            }

            resourceManager = null;
            return false;
        }
    }
}
