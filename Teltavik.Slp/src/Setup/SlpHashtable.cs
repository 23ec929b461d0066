/*
 * Two Hashtable subclasses save themselves through SlpArchive as an Int32 count followed by
 * key/value pairs. One holds string keys and values, the other int keys and values. The same count
 * call writes Count when storing and reads the stored count when loading.
 */
using System;
using System.Collections;
using Teltavik.Slp;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.Setup
{
	[Serializable]
	public class SlpHashtable : Hashtable, ISlpSetupItem
	{
		//********************************************
		//*   constructor  
		//********************************************
		public SlpHashtable() : base()
		{
		}

		//********************************************
		//*   constructor  
		//********************************************
		public SlpHashtable( Hashtable hashTable ) : base(hashTable)
		{
		}

		//********************************************
		//*   Serialization of this object  
		//********************************************
		public void SlpSerialize(SlpArchive ar)
		{
			int i ;
			int nNumElements = Count ;
			string sKey = "" ;
			string sValue = "" ;

			ar.SerializeInt32(ref nNumElements) ;
			if( ar.IsStoring() )
			{
				// Entries come out in hash order, not insertion order. Any key or value that is
				// not a string throws InvalidCastException.
				foreach( DictionaryEntry element in this )
				{
					sKey = ( string )element.Key ;
					sValue = ( string )element.Value ;
					ar.SerializeString( ref sKey );
					ar.SerializeString( ref sValue );
				}
			}
			else
			{
				// Loading clears existing entries first. A key repeated in the data makes
				// Hashtable.Add throw ArgumentException.
				Clear() ;
				for( i = 0 ; i < nNumElements ; i++ )
				{
					ar.SerializeString( ref sKey );
					ar.SerializeString( ref sValue );
					Add( sKey, sValue ) ;
				}
			}
		}
	}

	[Serializable]
	public class SlpNumericHashtable : Hashtable, ISlpSetupItem
	{
		//********************************************
		//*   constructor  
		//********************************************
		public SlpNumericHashtable() : base()
		{
		}

		//********************************************
		//*   constructor  
		//********************************************
		public SlpNumericHashtable( Hashtable hashTable ) : base(hashTable)
		{
		}

		//********************************************
		//*   Serialization of this object  
		//********************************************
		public void SlpSerialize(SlpArchive ar)
		{
			int i ;
			int nNumElements = Count ;
			int nKey = 0 ;
			int nValue = 0 ;

			ar.SerializeInt32(ref nNumElements) ;
			if( ar.IsStoring() )
			{
				foreach( DictionaryEntry element in this )
				{
					// Every key and value must be a boxed int, or the cast throws
					// InvalidCastException.
					nKey = ( int )element.Key ;
					nValue = ( int )element.Value ;
					ar.SerializeInt32( ref nKey );
					ar.SerializeInt32( ref nValue );
				}
			}
			else
			{
				Clear() ;
				for( i = 0 ; i < nNumElements ; i++ )
				{
					ar.SerializeInt32( ref nKey );
					ar.SerializeInt32( ref nValue );
					Add( nKey, nValue ) ;
				}
			}
		}
	}
}
