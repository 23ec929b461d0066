/*
 * Carries one binary stream in a single direction so that each setup type can use one SlpSerialize
 * method for both saving and loading. Every SerializeX call writes its argument when a writer was
 * given and overwrites the ref argument from the reader otherwise. A load therefore works only if
 * it makes the same calls in the same order as the save that produced the data. CheckVersion
 * frames an object's layout with a version number, SerializeSetupItem and SerializeSchedOp tag
 * polymorphic objects with their type name and rebuild them by reflection, and MakeObjectCopy uses
 * a save-then-load round trip as a deep copy.
 */
using System;
using Teltavik.Slp;
using System.IO;

namespace Teltavik.Slp.Setup
{
	public class SlpArchive
	{
		/// <summary>
		/// Exactly one of the two is set, depending on which constructor was used; IsStoring and
		/// IsLoading just test which one.
		/// </summary>
		public BinaryWriter BinWriter;
		public BinaryReader BinReader;
		
		public SlpArchive(BinaryWriter bWriter)
		{
			BinWriter = bWriter;
		}

		public SlpArchive(BinaryReader bReader)
		{
			BinReader = bReader;
		}

		//********************************************
		//*  check Reading Or Writing setting
		//********************************************
		public bool IsLoading() 
		{
			return (BinReader != null);
		}

		public bool IsStoring() 
		{
			return (BinWriter != null);
		}

		//*****************************************************
		//* duplicate original object
		//*****************************************************
		public static ISlpSetupItem MakeObjectCopy( ISlpSetupItem obj )
		{
			// The copy is made by saving obj into memory, creating a fresh instance of its runtime
			// type, rewinding and loading into it. The type therefore needs a public parameterless
			// constructor and a symmetric SlpSerialize, and any field SlpSerialize skips keeps the
			// new instance's default.
			MemoryStream ms = new MemoryStream() ;
			SlpArchive ar = new SlpArchive( new BinaryWriter( ms ) ) ;
			obj.SlpSerialize( ar ) ;

			ISlpSetupItem newObj = (ISlpSetupItem)Activator.CreateInstance( obj.GetType() ) ;
			ms.Seek( 0, SeekOrigin.Begin ) ;
			ar = new SlpArchive( new BinaryReader( ms ) ) ;
			newObj.SlpSerialize( ar ) ;

			return newObj ;
		}
		//********************************************
		//* must be called when finished
		//********************************************
		public void Close()
		{
			// Closing a BinaryWriter or BinaryReader also closes the stream under it, so the
			// stream cannot be reused after Close.
			if( BinWriter != null ) 
			{
				BinWriter.Close();
				return ;
			}
			if(BinReader != null) 
			{
				BinReader.Close();
			}
		}

		//********************************************A
		//*   Check Version
		//********************************************
		public int CheckVersion(int nVersion)
		{
			// Must be compatible with 1.9.x
			int nObjVersion = nVersion;
			// When storing, nVersion is written and returned unchanged. When loading, the stored
			// number is read and must lie between 100 and nVersion. Example: with nVersion 105, a
			// stored 103 is returned so the caller can read the older layout, while 99 or 106
			// throws SlpSerializeException.
			SerializeInt32(ref nObjVersion);
 			if( ( nObjVersion < 100 || nObjVersion>nVersion)  ) 
			{
				throw new SlpSerializeException(nObjVersion, nVersion);
			}
			return nObjVersion;
		}

		//****************************************************************
		//*  serialize C#'s simple type    
		//****************************************************************
		public void SerializeSimpleType(ref object obj)
		{
			// Dispatch is on the boxed runtime type of obj, so when loading, obj must already hold
			// a value of the wanted type, such as 0 for Int32 or a placeholder string. The value
			// read is boxed back into obj. Unlisted types, such as double or an ISlpSetupItem
			// class, throw.
			if(obj is char)
			{
				char c = (char)obj;
				SerializeChar(ref c);
                obj = c;
				return;
			}
			if(obj is byte)
			{
				byte b = (byte)obj;
				SerializeByte(ref b);
				obj = b;
				return;
			}
			if(obj is Int16)
			{
				short x = (short)obj;
				SerializeInt16(ref x);
				obj = x;
				return;
			}
			if(obj is Int32)
			{
				int x = (int)obj;
				SerializeInt32(ref x);
				obj = x;
				return;
			}
			if(obj is Int64)
			{
				long l = (long)obj ;
				SerializeInt64( ref l ) ;
				obj = l ;
				return ;
			}
			if(obj is bool)
			{
				bool b = (bool)obj;
				SerializeBoolean(ref b);
				obj = b;
				return;
			}
            if (obj is string)
			{
                string s = (string)obj;
				SerializeString(ref s);
				obj = s;
				return;
			}
			throw new Exception( "Unknown type used in SLP serialization. " +
				"You can only use byte, Int16, Int32, Int64, string, Boolean, "+
				"and classes that implement ISlpSetupItem!" ) ;
		}

		//********************************************
		//*  Below methods are reading/writing representative value
		//********************************************
        public void SerializeByte(ref byte nValue)
        {
            if( IsStoring() )
            {
                BinWriter.Write(nValue);
            }
            else
            {
                nValue = BinReader.ReadByte();
            }
        }

		//********************************************
		//*  Below methods are reading/writing representative value
		//********************************************
        public void SerializeByteArray(ref byte[] aValue)
        {
            // Storing writes the bytes with no length prefix, so loading reads exactly
            // aValue.Length bytes. The caller must pass an array of the saved length, and a stream
            // that ends early yields a shorter array.
            if( IsStoring() )
            {
                BinWriter.Write(aValue);
            }
            else
            {
                aValue = BinReader.ReadBytes(aValue.Length);
            }
        }

		//********************************************
		//*  Below methods are reading/writing representative value
		//********************************************
        public void SerializeInt16(ref short nValue)
        {
            if( IsStoring() )
            {
                BinWriter.Write(nValue);
            }
            else
            {
                nValue = BinReader.ReadInt16();
            }
        }

		//********************************************
		//*  Below methods are reading/writing representative value
		//********************************************
        public void SerializeInt32(ref int nValue)
        {
            if( IsStoring() )
            {
                BinWriter.Write(nValue);
            }
            else
            {
                nValue = BinReader.ReadInt32(); 
            }
        }

		//********************************************
		//*  Below methods are reading/writing representative value
		//********************************************
        public void SerializeInt64(ref Int64 nValue)
        {
            if( IsStoring() )
            {
                BinWriter.Write(nValue);
            }
            else
            {
                nValue = BinReader.ReadInt64(); 
            }
        }
        
		//********************************************
		//*  Below methods are reading/writing representative value
		//********************************************
        public void SerializeString(ref string sValue)
        {
            // BinaryWriter writes the string with a length prefix and reads it back whole. A null
            // string cannot be stored, because BinaryWriter throws ArgumentNullException.
            if( IsStoring() )
            {
                BinWriter.Write(sValue);
            }
            else
            {
                sValue = BinReader.ReadString(); 
            }
        }

		//********************************************
		//*  Below methods are reading/writing representative value
		//********************************************
        public void SerializeBoolean(ref bool nValue)
        {
            if( IsStoring() )
            {
                BinWriter.Write(nValue);
            }
            else
            {
                nValue = BinReader.ReadBoolean(); 
            }
        }

		//********************************************
		//*  Below methods are reading/writing representative value
		//********************************************
        public void SerializeChar(ref char cValue)
        {
            if( IsStoring() )
            {
                BinWriter.Write(cValue);
            }
            else
            {
                cValue = BinReader.ReadChar(); 
            }
        }

		//*********************************************************
		//*  Below methods are reading/writing representative value
		//*********************************************************
        public void SerializeDate(ref DateTime dValue)
        {
			// The date format follows the global m_nSetupVersion, not anything in this archive: at
			// 104 the date is stored as text, otherwise as an Int64 tick count.
			if( IsStoring() )
            {
				if( SlpApp.theApp.m_nSetupVersion == 104 )
				{
	                // DateTime.ToString and Convert.ToDateTime use the current culture, so text
	                // dates read back only under a culture that parses what was written.
	                BinWriter.Write(dValue.ToString());
				}
				else
				{
					// Prior to 1.4.1, date was stored as string. with 1.4.1 and
					// following, it's stored in long (Int64)
					BinWriter.Write(dValue.Ticks);
				}
            }
            else
            {
				if( SlpApp.theApp.m_nSetupVersion == 104 )
				{
					// Prior to 1.4.1, date was stored as string. with 1.4.1 and
					// following, it's stored in long (Int64)
	                string sDate = BinReader.ReadString();
					dValue = Convert.ToDateTime( sDate );
				}
				else
				{
					long nTicks = BinReader.ReadInt64();
					try
					{
						// Tick values below zero or above DateTime.MaxValue.Ticks make this
						// constructor throw, which is what the catch turns into MinValue.
						dValue = new DateTime( nTicks );
					}
					catch
					{
						// there were cases where the file data was courrupted, but still
						// managed to get loaded because none of the data needed for the
						// setup needed valid date/time. so in this case, let's just set
						// it with minimum date.
						dValue = DateTime.MinValue;
					}
				}
            }
        }
		//*********************************************************
		//*  Below methods are reading/writing representative value
		//*********************************************************
        public void SerializeTimeSpan(ref TimeSpan tsValue)
        {
			// Time spans always use ticks, with no version switch.
			if( IsStoring() )
            {
				BinWriter.Write(tsValue.Ticks);
            }
            else
            {
				long nTicks = BinReader.ReadInt64();
				tsValue = new TimeSpan( nTicks );
            }
        }

		//******************************************************
		//*   Whenever ISlpSetupItem item is saved/loaded, this
		//*   object's type is also saved/loaded so that it's
		//*   proper object type can be recreated using .NET's
		//*   reflection.
		//******************************************************
        public void SerializeSetupItem(ref ISlpSetupItem obj)
        {
            // Layout: the type name from GetType().ToString(), or "null", followed by the object's
            // own data; nothing follows "null".
            if( IsStoring() )
            {
				if( obj == null)
				{
					BinWriter.Write("null");
				}
				else
				{
                    BinWriter.Write( obj.GetType().ToString() );
				}
				if( obj != null )
				{
                    obj.SlpSerialize(this);
				}
            }
            else
            {
                string sType = BinReader.ReadString() ;
				// Type.GetType with a name lacking an assembly resolves only types in the calling
				// assembly or mscorlib. "null" or any other unresolved name gives a null object.
				Type type= Type.GetType( sType );
                if( type == null )
                {
                    obj = null ;
                }
                else
                {
                    // Only types implementing ISlpSetupItem may be created from the stored name;
                    // anything else throws SlpSerializeException before an instance is made.
                    if( !typeof(ISlpSetupItem).IsAssignableFrom( type ) )
                    {
                        throw new SlpSerializeException();
                    }
                    // Activator.CreateInstance needs a public parameterless constructor.
                    Object objx = Activator.CreateInstance( type );
                    obj = (ISlpSetupItem)objx ;
                    obj.SlpSerialize(this);
                }
            }
        }

        public void SerializeSchedOp(ref SlpApp.ISlpScheduleOperation  obj)
        {
            // Uses the same layout and rules as SerializeSetupItem, with ISlpScheduleOperation as
            // the required interface.
            if(IsStoring())
            {
				if( obj == null )
				{
					BinWriter.Write("null");
				}
				else
				{
                    BinWriter.Write( obj.GetType().ToString() );
				}
				if( obj != null )
				{
                    obj.SlpSerialize(this);
				}
            }
            else
            {
                string sType = BinReader.ReadString() ;
                Type type= Type.GetType( sType );
                if( type == null )
                {
                    obj = null ;
                }
                else
                {
                    if( !typeof(SlpApp.ISlpScheduleOperation).IsAssignableFrom( type ) )
                    {
                        throw new SlpSerializeException();
                    }
                    Object objx = Activator.CreateInstance( type );
                    obj = (SlpApp.ISlpScheduleOperation)objx ;
                    obj.SlpSerialize(this);
                }
            }
        }
	}
}
