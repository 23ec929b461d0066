using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	using CodeDodalteVikSerializationService = System.ComponentModel.Design.Serialization.CodeDomComponentSerializationService;
	/// <summary>
	/// Serializes Windows Forms components into CodeDom. This class cannot be inherited.
	/// </summary>
	internal sealed class XmlComponentSerializationService : ComponentSerializationService
	{

		#region Fields (2) 

		/// <summary>
		/// Every public call forwards to this CodeDom service and runs inside SafeInvoke.
		/// </summary>
		private CodeDodalteVikSerializationService _provider;
		[Serializable]
		private sealed class XmlSerializationStore : SerializationStore
		{
			#region Fields (1) 

			public readonly SerializationStore Store;

			#endregion Fields 

			#region Constructors (1) 

			internal XmlSerializationStore( SerializationStore innerStore )
			{
				Store = innerStore;
			}

			#endregion Constructors 

			#region Properties (1) 

			/// <summary>
			/// Gets the Errors that occurred during the last load or save.
			/// </summary>
			public override ICollection Errors
			{
				get
				{
					return Store.Errors;
				}
			}

			#endregion Properties 

			#region Methods (2) 

			public override void Close()
			{
				SafeInvoke( () =>
								Store.Close()
				);
			}
			public override void Save( Stream stream )
			{
				SafeInvoke( () =>
								Store.Save( stream )
				);
			}
			#endregion Methods 
		}
		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Constructs a new XML ComponentSerializationService
		/// </summary>
		public XmlComponentSerializationService( IServiceProvider provider )
		{
			_provider = new CodeDodalteVikSerializationService( provider );
		}

		#endregion Constructors 

		#region Methods (17) 

		// Public Methods (7) 

		/// <summary>
		/// Creates a new serialization store object. using( SerializationStore s = svc.CreateSerializationStore ) { svc.Serialize( s, someObject ); } 
		/// </summary>
		public override SerializationStore CreateStore()
		{
			return	SafeInvoke( () =>
								new XmlSerializationStore( _provider.CreateStore() )
			);
		}

		/// <summary>
		/// Deserializes the given serialization data back into an object graph. The serialization store is at a current position of 0.
		/// </summary>
		public override ICollection Deserialize( SerializationStore store )
		{
			// A store not created by this service yields an empty collection and is never passed
			// to the provider.
			var xmlStore = store as XmlSerializationStore;
			if ( xmlStore == null )
			{
				return new object[] {};
			}
			
			return SafeInvoke( () =>
								_provider.Deserialize( xmlStore.Store )
			);
		}

		/// <summary>
		/// Deserializes the given serialization data into the provided container. The serialization store is at a current position of 0.
		/// </summary>
		public override ICollection Deserialize( SerializationStore store, IContainer container )
		{
			var xmlStore = store as XmlSerializationStore;
			if ( xmlStore == null )
			{
				return new object[] { };
			}
			
			return SafeInvoke( () =>
								_provider.Deserialize( xmlStore.Store, container )
			);
		}

		/// <summary>
		/// Deserializes the given serialization data into the provided container. The serialization store is at a current position of 0.
		/// </summary>
		public override void DeserializeTo( SerializationStore serializationStore, IContainer container, bool validateRecycledTypes, bool applyDefaults )
		{
			var xmlStore = serializationStore as XmlSerializationStore;
			// A store from another service is silently ignored.
			if ( xmlStore == null )
			{
				return;
			}
			
			SafeInvoke( () =>
							_provider.DeserializeTo( xmlStore.Store, container, validateRecycledTypes, applyDefaults ) );
		}

		/// <summary>
		/// Loads a SerializationStore from a stream.
		/// </summary>
		public override SerializationStore LoadStore( Stream stream )
		{
			Stream xstream = stream;
			// The loaded inner store is wrapped so the other methods of this service will accept
			// it.
			return	SafeInvoke( () => 
								new XmlSerializationStore( _provider.LoadStore( xstream ) )
			);
		}
		
		/// <summary>
		/// Works line the other Serialize call, but generates code that is written such that all property assignments are always written even if they are the same as the default value of that property.
		/// </summary>
		public override void SerializeAbsolute( SerializationStore serializationStore, object value )
		{
			var xmlStore = serializationStore as XmlSerializationStore;
			if ( xmlStore == null )
			{
				return;
			}

			// The lambda returns a dummy value only to fit the generic SafeInvoke overload.
			SafeInvoke( () =>
						{	_provider.SerializeAbsolute(  xmlStore.Store, value );
							return (SerializationStore)null;
						}
			);
		}

		/// <summary>
		/// Works line the other SerializeMember call, but generates code that is written such that all property assignments are always written even if they are the same as the default value of that property.
		/// </summary>
		public override void SerializeMemberAbsolute( SerializationStore serializationStore, object owningObject, MemberDescriptor member )
		{
			var xmlStore = serializationStore as XmlSerializationStore;
			if ( xmlStore == null )
			{
				return;
			}
			
			SafeInvoke( () =>
						{	_provider.SerializeMemberAbsolute( xmlStore.Store, owningObject, member );
							return (SerializationStore)null;
						}
			);
		}

		// Serializes the given object into a SerializationStore.
		public override void Serialize( SerializationStore serializationStore, object value ) 
		{
			var xmlStore = serializationStore as XmlSerializationStore;
			if ( xmlStore == null )
			{
				return;
			}
			
			SafeInvoke( () =>
						{	_provider.Serialize(  xmlStore.Store, value );
							return (SerializationStore)null;
						}
			);
		}

		/// <summary>
		/// Serializes  a single member on the given object instance.
		/// </summary>
		public override void SerializeMember( SerializationStore serializationStore, object owningObject, MemberDescriptor member )
		{
			var xmlStore = serializationStore as XmlSerializationStore;
			if ( xmlStore == null )
			{
				return;
			}
			
			SafeInvoke( () =>
						{	_provider.SerializeMember( xmlStore.Store, owningObject, member );
							return (SerializationStore)null;
						}
			);
		}

		// Private Methods (2) 
		private static void SafeInvoke( Action action )
		{
			// Each wrapped call installs a resolver while it runs and removes it in finally, so a
			// failed call still detaches the handler.
			AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
			try
			{
				action();
			}
			finally
			{
				AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
			}
		}

		private static T SafeInvoke<T>( Func<T> action )
		{
			AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
			try
			{
				return action();
			}
			finally
			{
				AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
			}
		}
		private static Assembly OnAssemblyResolve( object sender, ResolveEventArgs args )
		{
			// Matches on the simple name only: version, culture and key token are ignored, and the
			// first loaded assembly with that name is returned. Null lets other resolvers or the
			// normal load failure proceed.
			var assemblyName = args.Name.Split( ',' )[0];
			foreach ( var a in AppDomain.CurrentDomain.GetAssemblies() )
			{
				if ( a != null && (a.FullName != null && assemblyName == a.FullName.Split( ',' )[0] ) )
				{
					return a;
				}
			}
			return null;
		}

        #endregion Methods 
    }
}
