/*
 * Makes an ArrayList of mixed values saveable through SlpArchive. Each element is written as its
 * type name followed by a payload chosen by kind. Loading reads the name back, builds a matching
 * empty instance and fills it through the same per-kind code. IsSerializableElementType limits
 * which stored names may be turned into objects.
 */
using System;
using System.Collections;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;


namespace Teltavik.Slp.Setup
{
    [Serializable]
    public class SlpArrayList : ArrayList, ISlpSetupItem
    {
        //***********************************************************
        //*    constructor
        //***********************************************************
        public SlpArrayList()
            : base()
        {
        }

        //***********************************************************
        //*    constructor
        //***********************************************************
        public SlpArrayList(ArrayList array)
            : base(array)
        {
        }

        //***********************************************************
        //*   Serialize this object to binary file
        //***********************************************************
        public void SlpSerialize(SlpArchive ar)
        {
            try
            {
                // -----   save mode   -----
                if (ar.IsStoring())
                {
                    // Layout: an Int32 count, then for each element either "null" alone or the
                    // type name followed by its payload. Example: [5, "ab", null] is written as 3,
                    // "System.Int32", 5, "System.String", "ab", "null".
                    ar.BinWriter.Write(Count);
                    for( int i = 0 ; i < Count; i++ )
                    {
                        Object val = this[i] ;
                        if (val == null)
                        {
                            ar.BinWriter.Write("null");
                        }
                        else
                        {
                            ar.BinWriter.Write(val.GetType().ToString());
                            // The ISlpSetupItem test comes first, so nested SlpArrayList or
                            // SlpHashtable elements serialize recursively in place.
                            if (val is ISlpSetupItem)	// File format before added is the same V1.8.9->V1.9.3
                            {
                                // val is class of SlpSetupItem
                                ((ISlpSetupItem)val).SlpSerialize(ar);
                            }
                            else if (val is byte []) // File format before added is the same V1.8.9->V1.9.3
                            {	// val is byte array
                                // Byte arrays carry their own Int32 length because
                                // SerializeByteArray writes none.
                                int nLen = ((byte[])val).Length;
                                ar.BinWriter.Write(nLen);
                                for (int j = 0; j < nLen; ++j)
                                {
                                    ar.BinWriter.Write(((byte[])val)[j]);
                                }
                            }
                            else if (val is SlpSetupUni7ScaleConfig.m_aDataDisMachineChild) // File format before added is the same V1.8.9->V1.9.3
                            {	// val is SlpSetupUni7ScaleConfig.m_aDataDisMachineChild
				                ((SlpSetupUni7ScaleConfig.m_aDataDisMachineChild)val).SlpSerialize(ar);
                            }
                            else if (val is SlpSetupNet4ScaleConfig.m_aDataDisMachineChild) // not use this class
                            {	// val is SlpSetupNet4ScaleConfig.m_aDataDisMachineChild
				                ((SlpSetupNet4ScaleConfig.m_aDataDisMachineChild)val).SlpSerialize(ar);
                            }
                            else
                            {
                                // val is simple type
                                ar.SerializeSimpleType(ref val);
                            }
                        }
                    }
                }
                // ----- load mode -----
                else
                {
                    Object obj;
                    // Loading replaces the list contents rather than appending to them.
                    Clear();
                    int nCount = ar.BinReader.ReadInt32();
                    for (int i = 0; i < nCount; ++i)
                    {
                        // An unresolved name, including "null", becomes a null element, and no
                        // payload is read for it.
                        Type type = Type.GetType(ar.BinReader.ReadString());
                        if (type == null)
                        {
                            obj = null;
                        }
                        else if (type == Type.GetType("System.Byte[]")) // File format before added is the same V1.8.9->V1.9.3
                        {
                            // byte[] is handled before the allow-list check, which does not
                            // include it, and mirrors the length-then-bytes layout of the save
                            // side.
                            int nLen = ar.BinReader.ReadInt32();
                            obj = new byte[nLen];
                            for (int j = 0; j < nLen; ++j)
                            {
                                ((byte[])obj)[j] = ar.BinReader.ReadByte();
                            }
                        }
                        else
                        {
                            // Stops a stored name from creating an arbitrary type by reflection;
                            // any name outside the list throws SlpSerializeException.
                            if( !IsSerializableElementType(type) )
                            {
                                throw new SlpSerializeException();
                            }
                            if( type == Type.GetType("System.String") )
                            {
                                // Activator cannot create a string, which has no parameterless
                                // constructor, so a one-space placeholder is used. It only serves
                                // to make SerializeSimpleType pick the string branch.
                                obj  = new string(' ',1) ;
                            }
                            else
                            {
                                // For value types such as Int32 this yields 0, which likewise only
                                // steers SerializeSimpleType to the right branch.
                                obj = Activator.CreateInstance(type);
                            }
                            if( obj is ISlpSetupItem )	// File format before added is the same V1.8.9->V1.9.3
                            {
                                // obj is class of SlpSetupItem
                                ((ISlpSetupItem)obj).SlpSerialize(ar);
                            }
                            else if( obj is SlpSetupUni7ScaleConfig.m_aDataDisMachineChild )	// File format before added is the same V1.8.9->V1.9.3
                            {
                                // A fresh instance built with argument 0 receives the data and
                                // replaces the one Activator made.
                                SlpSetupUni7ScaleConfig.m_aDataDisMachineChild data = new SlpSetupUni7ScaleConfig.m_aDataDisMachineChild( 0 ) ;
                                data.SlpSerialize( ar ) ;
                                obj = data ;
                            }
                            else if( obj is SlpSetupNet4ScaleConfig.m_aDataDisMachineChild )	// not use this class
                            {
                                SlpSetupNet4ScaleConfig.m_aDataDisMachineChild data = new SlpSetupNet4ScaleConfig.m_aDataDisMachineChild( 0 ) ;
                                data.SlpSerialize( ar ) ;
                                obj = data ;
                            }
                            else
                            {
                                // obj is simple type
                                ar.SerializeSimpleType(ref obj);
                            }
                        }
                        Add(obj);
                    }
                }
            }
            catch( Exception x )
            {
                throw x ;
            }
        }

        //***********************************************************
        //*   Element types that can be restored from binary file
        //***********************************************************
        private static bool IsSerializableElementType(Type type)
        {
            // Allowed types: anything implementing ISlpSetupItem, the two nested
            // m_aDataDisMachineChild types and their subtypes, and exactly char, byte, Int16,
            // Int32, Int64, bool and string.
            return typeof(ISlpSetupItem).IsAssignableFrom(type)
                || typeof(SlpSetupUni7ScaleConfig.m_aDataDisMachineChild).IsAssignableFrom(type)
                || typeof(SlpSetupNet4ScaleConfig.m_aDataDisMachineChild).IsAssignableFrom(type)
                || type == typeof(char)
                || type == typeof(byte)
                || type == typeof(Int16)
                || type == typeof(Int32)
                || type == typeof(Int64)
                || type == typeof(bool)
                || type == typeof(string);
        }
    }
}
