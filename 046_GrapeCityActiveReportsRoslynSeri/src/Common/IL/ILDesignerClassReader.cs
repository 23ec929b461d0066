/*
 * Reads a compiled assembly through System.Reflection.Metadata, finds a type by its
 * namespace-qualified name, and builds a RootObjectDescriptor from it. Each instance field becomes
 * an own property. The IL of the type's InitializeComponent method is then replayed by a small
 * stack interpreter, which writes property sets, collection adds and constructed objects into that
 * descriptor tree. Token and signature helpers turn call, field and constructor tokens into names,
 * owner types and parameter counts, which tell the interpreter how many stack items to pop. A base
 * type not listed in KnownReportRootTypes.FullNames is read recursively from the same assembly or
 * a sibling DLL, up to a fixed depth.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.IL
{
    /// <summary>
    /// Reads the property-initialization graph of a report's <c>InitializeComponent</c> IL directly from the assembly.
    /// </summary>
    /// <remarks>
    /// The interpreter is a single linear pass over the method body. Any branch or unsupported opcode stops interpretation.
    /// </remarks>
    internal static class ILDesignerClassReader
    {
        /// <summary>
        /// FindMethod compares this against method names only, so the first method with this name
        /// wins and overloads are not told apart.
        /// </summary>
        private const string InitializeComponentMethodName = "InitializeComponent";
        /// <summary>
        /// ReadCore returns null once depth exceeds this value, so at most nine levels (depths 0
        /// through 8) are read. The caller then falls back to a bare ObjectDescriptor that carries
        /// only the base type's name.
        /// </summary>
        private const int MaxBaseChainDepth = 8;

        /// <summary>
        /// DecodeFirstParamHint expects this signature byte to be followed by a compressed
        /// TypeDefOrRef coded index.
        /// </summary>
        private const byte ElementTypeValueType = 0x11;  // ECMA-335 ELEMENT_TYPE_VALUETYPE
        /// <summary>
        /// TryDecodeOpcode combines this byte with the following one into a 16-bit key, which
        /// matches the keys of OpCodeTable.
        /// </summary>
        private const byte TwoByteOpcodePrefix = 0xFE;   // first byte of two-byte IL opcodes

        /// <summary>
        /// Entry point: recursion starts at depth 0. The result is null when the file is missing,
        /// the type is not found, or any step throws.
        /// </summary>
        public static RootObjectDescriptor TryRead(string assemblyPath, string typeFullName)
        {
            try
            {
                return ReadCore(assemblyPath, typeFullName, 0);
            }
            catch  // an unreadable binary or unsupported IL degrades to null
            {
                return null;
            }
        }

        /// <summary>
        /// The file is reopened on every recursive call, and the PEReader is disposed on return.
        /// The descriptors built here therefore hold only strings and values copied out of the
        /// metadata.
        /// </summary>
        private static RootObjectDescriptor ReadCore(string assemblyPath, string typeFullName, int depth)
        {
            if (depth > MaxBaseChainDepth || !File.Exists(assemblyPath))
                return null;

            using var stream = File.OpenRead(assemblyPath);
            using var peReader = new PEReader(stream);
            var reader = peReader.GetMetadataReader();

            var typeDefHandle = FindTypeDefinition(reader, typeFullName);
            if (typeDefHandle.IsNil)
                return null;

            var typeDef = reader.GetTypeDefinition(typeDefHandle);
            // The root carries the simple type name only. The namespace is used just to find the
            // definition.
            var root = new RootObjectDescriptor { TypeName = reader.GetString(typeDef.Name) };

            // ---- pass 1: discover declared properties from instance fields ----
            foreach (var fieldHandle in typeDef.GetFields())
            {
                var field = reader.GetFieldDefinition(fieldHandle);
                // Static fields are skipped, so only instance fields become declared properties.
                if ((field.Attributes & FieldAttributes.Static) != 0)
                    continue;

                // Every instance field becomes a property, whatever its name, with its access
                // level mapped by ToAccessModifiers.
                root.AddProperty(new Property { Name = reader.GetString(field.Name), Type = PropertyType.Property, Modifiers = ToAccessModifiers(field.Attributes), IsOwnProperty = true });
            }

            // ---- pass 2: interpret InitializeComponent's IL ----
            var initMethodHandle = FindMethod(reader, typeDef, InitializeComponentMethodName);
            if (!initMethodHandle.IsNil)
            {
                var methodDef = reader.GetMethodDefinition(initMethodHandle);
                // A zero RVA means the method has no IL body. The IL pass is then skipped, and the
                // root holds only the field-derived properties.
                if (methodDef.RelativeVirtualAddress != 0)
                {
                    var body = peReader.GetMethodBody(methodDef.RelativeVirtualAddress);
                    // The interpreter mutates root in place. It stops silently at the first branch
                    // or unhandled opcode, so anything set after that point is absent from the
                    // result.
                    new ILMethodBodyInterpreter(reader, root).Interpret(body.GetILContent());
                }
            }

            var baseTypeHandle = typeDef.BaseType;
            if (!baseTypeHandle.IsNil)
            {
                var (baseTypeName, baseAssemblyName) = ResolveTypeReference(reader, baseTypeHandle);
                // Base types listed in KnownReportRootTypes.FullNames end the chain and leave
                // root.Base unset. A base that cannot be named (for example, one given as a type
                // specification) resolves to a null name and is skipped too.
                if (!string.IsNullOrEmpty(baseTypeName) && !KnownReportRootTypes.FullNames.Contains(baseTypeName))
                {
                    // a user base type from another assembly is looked up as a sibling DLL in the same directory
                    var resolvedAssemblyPath = ResolveSiblingAssemblyPath(assemblyPath, baseAssemblyName);
                    // A base in the same assembly gets a null assembly name, so the same file is
                    // read again at depth + 1. If the sibling DLL is missing or the recursive read
                    // returns null, a bare ObjectDescriptor with the base's full name stands in.
                    root.Base = (resolvedAssemblyPath != null ? ReadCore(resolvedAssemblyPath, baseTypeName, depth + 1) : null) ?? new ObjectDescriptor { TypeName = baseTypeName };
                }
            }

            return root;
        }

        /// <summary>
        /// Resolves an assembly name referenced from metadata to a sibling DLL path under the same directory as <paramref name="currentAssemblyPath"/>.
        /// Returns the current path itself when the assembly name is null (type defined in the current assembly), and null when the file cannot be found.
        /// </summary>
        private static string ResolveSiblingAssemblyPath(string currentAssemblyPath, string assemblyName)
        {
            // A null assembly name comes from ResolveTypeReference for types defined in the
            // current module, and for references whose scope is not an assembly reference.
            if (assemblyName == null)
                return currentAssemblyPath;

            string directory = Path.GetDirectoryName(currentAssemblyPath);
            if (directory == null)
                return null;

            // Example: for "bin/Reports.dll" and assembly name "Shared", the candidate is
            // "bin/Shared.dll". Only the ".dll" extension is tried.
            string candidate = Path.Combine(directory, assemblyName + ".dll");
            return File.Exists(candidate) ? candidate : null;
        }

        /// <summary>
        /// Linear scan over all type definitions, returning the first one whose built name matches.
        /// When nothing matches, the default handle comes back and IsNil is true.
        /// </summary>
        private static TypeDefinitionHandle FindTypeDefinition(MetadataReader reader, string typeFullName)
        {
            // compares `Namespace.Name`; nested types are not matched
            foreach (var handle in reader.TypeDefinitions)
            {
                var def = reader.GetTypeDefinition(handle);
                if (BuildFullName(reader, def.Namespace, def.Name) == typeFullName)
                    return handle;
            }

            return default;
        }

        /// <summary>
        /// Returns the first method of the given type with this exact name, ignoring its signature.
        /// When none matches, the default handle comes back.
        /// </summary>
        private static MethodDefinitionHandle FindMethod(MetadataReader reader, TypeDefinition typeDef, string name)
        {
            foreach (var handle in typeDef.GetMethods())
            {
                var method = reader.GetMethodDefinition(handle);
                if (reader.GetString(method.Name) == name)
                    return handle;
            }

            return default;
        }

        private static AccessModifiers ToAccessModifiers(FieldAttributes attributes)
        {
            // Masks out the access bits of the field attributes. Private, and the zero-valued
            // PrivateScope, both fall to the default branch.
            switch (attributes & FieldAttributes.FieldAccessMask)
            {
                case FieldAttributes.Public:
                    return AccessModifiers.Public;
                case FieldAttributes.Family:
                    return AccessModifiers.Protected;
                case FieldAttributes.Assembly:
                    return AccessModifiers.Internal;
                case FieldAttributes.FamORAssem:
                    return AccessModifiers.ProtectedInternal;
                case FieldAttributes.FamANDAssem:
                    return AccessModifiers.Internal; // closest available; FamANDAssem (protected AND internal) has no distinct modifier in the serializer's AccessModifiers model
                default:
                    return AccessModifiers.Private;
            }
        }

        /// <summary>
        /// Example: namespace "Reports" and name "Invoice" give "Reports.Invoice". A nil or empty
        /// namespace gives just "Invoice".
        /// </summary>
        private static string BuildFullName(MetadataReader reader, StringHandle ns, StringHandle name)
        {
            string nameText = reader.GetString(name);
            if (ns.IsNil)
                return nameText;

            string nsText = reader.GetString(ns);
            return string.IsNullOrEmpty(nsText) ? nameText : nsText + "." + nameText;
        }

        /// <summary>Returns (full name, defining assembly name or null when the type is defined in the current assembly)</summary>
        private static (string typeName, string assemblyName) ResolveTypeReference(MetadataReader reader, EntityHandle handle)
        {
            switch (handle.Kind)
            {
                case HandleKind.TypeReference:
                    var typeRef = reader.GetTypeReference((TypeReferenceHandle)handle);
                    string name = BuildFullName(reader, typeRef.Namespace, typeRef.Name);
                    string assembly = typeRef.ResolutionScope.Kind == HandleKind.AssemblyReference
                        ? reader.GetString(reader.GetAssemblyReference((AssemblyReferenceHandle)typeRef.ResolutionScope).Name)
                        : null;
                    return (name, assembly);
                case HandleKind.TypeDefinition:
                    var typeDef = reader.GetTypeDefinition((TypeDefinitionHandle)handle);
                    return (BuildFullName(reader, typeDef.Namespace, typeDef.Name), null);
                default:
                    return (null, null);
            }
        }

        // ---------------------------------------------------------------------
        //  method/type signature decoding (only what this reader needs)
        // ---------------------------------------------------------------------

        private readonly struct FirstParamHint
        {
            public readonly bool IsBoolean;
            public readonly string ValueTypeFullName; // non-null when the first parameter is a value type other than bool

            public FirstParamHint(bool isBoolean, string valueTypeFullName)
            {
                IsBoolean = isBoolean;
                ValueTypeFullName = valueTypeFullName;
            }

            /// <summary>
            /// Neither bool nor a named value type, so ConvertConstant leaves the value unchanged.
            /// </summary>
            public static readonly FirstParamHint None = new FirstParamHint(false, null);
        }

        /// <summary>
        /// ParamCount does not include the receiver. HasThis tells callers whether a receiver must
        /// also be popped from the interpreter stack.
        /// </summary>
        private readonly struct MethodSignatureInfo
        {
            public readonly int ParamCount;
            public readonly bool HasThis;
            public readonly bool IsVoid;
            public readonly FirstParamHint FirstParam;

            public MethodSignatureInfo(int paramCount, bool hasThis, bool isVoid, FirstParamHint firstParam)
            {
                ParamCount = paramCount;
                HasThis = hasThis;
                IsVoid = isVoid;
                FirstParam = firstParam;
            }
        }

        /// <summary>
        /// Reads the signature header, the optional generic parameter count, the parameter count
        /// and the first byte of the return type. Nothing further is read unless that byte is void.
        /// </summary>
        private static MethodSignatureInfo DecodeMethodSignature(MetadataReader reader, BlobHandle signature)
        {
            var blobReader = reader.GetBlobReader(signature);
            var header = blobReader.ReadSignatureHeader();
            // In the blob, the generic parameter count comes before the parameter count, so it
            // must be consumed to keep the reader aligned.
            if (header.IsGeneric)
                blobReader.ReadCompressedInteger(); // generic param count — unused here

            int paramCount = blobReader.ReadCompressedInteger();
            // Only the lead byte of the return type is read. The reader is positioned at the first parameter only when
            // that byte was the whole return type, i.e. for void methods, so the first parameter is decoded only then.
            bool isVoid = blobReader.ReadByte() == (byte)SignatureTypeCode.Void;

            var firstParam = FirstParamHint.None;
            // Example: a setter signature void(bool) has one parameter whose code is Boolean,
            // giving IsBoolean. Any non-void method keeps FirstParamHint.None.
            if (isVoid && paramCount > 0)
                firstParam = DecodeFirstParamHint(reader, ref blobReader);

            // HasThis comes from the header alone here. ResolveMethod widens it for MethodDef
            // tokens.
            return new MethodSignatureInfo(paramCount, header.IsInstance, isVoid, firstParam);
        }

        private static FirstParamHint DecodeFirstParamHint(MetadataReader reader, ref BlobReader sigReader)
        {
            // Only Boolean and a direct value-type reference give a hint. Codes such as class,
            // string or int32 fall to None.
            byte typeCode = sigReader.ReadByte();
            switch (typeCode)
            {
                case (byte)SignatureTypeCode.Boolean:
                    return new FirstParamHint(true, null);
                case ElementTypeValueType:
                    int codedIndex = sigReader.ReadCompressedInteger();
                    // In a TypeDefOrRef coded index, the low two bits are the table tag and the
                    // rest is the row. Example: 13 has tag 1 (TypeRef) and row 3.
                    var handle = (codedIndex & 3) switch
                    {
                        0 => (EntityHandle)MetadataTokens.TypeDefinitionHandle(codedIndex >> 2),
                        1 => MetadataTokens.TypeReferenceHandle(codedIndex >> 2),
                        _ => default(EntityHandle), // TypeSpecification — no hint
                    };
                    if (handle.IsNil)
                        return FirstParamHint.None;
                    // The defining assembly is dropped, because TryResolveLoadedType searches only
                    // by full name.
                    var (typeName, _) = ResolveTypeReference(reader, handle);
                    return new FirstParamHint(false, typeName);
                default:
                    return FirstParamHint.None;
            }
        }

        private readonly struct ResolvedMethod
        {
            public readonly string Name;
            public readonly MethodSignatureInfo Signature;

            public ResolvedMethod(string name, MethodSignatureInfo signature)
            {
                Name = name;
                Signature = signature;
            }

            /// <summary>
            /// A null Name makes HandleCall return at once without touching the stack.
            /// </summary>
            public static readonly ResolvedMethod Unresolved = new ResolvedMethod(null, new MethodSignatureInfo(0, true, true, FirstParamHint.None));
        }

        /// <summary>
        /// Resolves a metadata token — which for IL <c>call</c>/<c>callvirt</c> can be a MethodDef, a MemberRef, or a MethodSpec (generic instantiation of
        /// either) — to the method's simple name (going through any MethodSpec to its underlying method) plus its decoded signature.
        /// </summary>
        private static ResolvedMethod ResolveMethod(MetadataReader reader, int token)
        {
            var handle = MetadataTokens.EntityHandle(token);
            switch (handle.Kind)
            {
                case HandleKind.MethodDefinition:
                    var def = reader.GetMethodDefinition((MethodDefinitionHandle)handle);
                    var defSig = DecodeMethodSignature(reader, def.Signature);
                    // A method definition that is not static is treated as having a receiver, even
                    // when its signature header lacks the instance flag.
                    bool defHasThis = defSig.HasThis || (def.Attributes & MethodAttributes.Static) == 0;
                    var defSigAdjusted = new MethodSignatureInfo(defSig.ParamCount, defHasThis, defSig.IsVoid, defSig.FirstParam);
                    return new ResolvedMethod(reader.GetString(def.Name), defSigAdjusted);
                case HandleKind.MemberReference:
                    var memberRef = reader.GetMemberReference((MemberReferenceHandle)handle);
                    var refSig = DecodeMethodSignature(reader, memberRef.Signature);
                    return new ResolvedMethod(reader.GetString(memberRef.Name), refSig); // MemberReference signatures already carry explicit HASTHIS
                case HandleKind.MethodSpecification:
                    var spec = reader.GetMethodSpecification((MethodSpecificationHandle)handle);
                    // A generic instantiation resolves through its underlying method. The type
                    // arguments do not affect the name or the counts.
                    return ResolveMethod(reader, MetadataTokens.GetToken(spec.Method));
                default:
                    return ResolvedMethod.Unresolved;
            }
        }

        /// <summary>
        /// Gives the declaring type's full name for a call token. HandleCall uses it to name the
        /// owner of a static getter. Owners that ResolveTypeReference cannot name come back null.
        /// </summary>
        private static string ResolveMethodOwner(MetadataReader reader, int token)
        {
            var handle = MetadataTokens.EntityHandle(token);
            switch (handle.Kind)
            {
                case HandleKind.MethodDefinition:
                    var declaringType = reader.GetTypeDefinition(reader.GetMethodDefinition((MethodDefinitionHandle)handle).GetDeclaringType());
                    return BuildFullName(reader, declaringType.Namespace, declaringType.Name);
                case HandleKind.MemberReference:
                    return ResolveTypeReference(reader, reader.GetMemberReference((MemberReferenceHandle)handle).Parent).typeName;
                case HandleKind.MethodSpecification:
                    return ResolveMethodOwner(reader, MetadataTokens.GetToken(reader.GetMethodSpecification((MethodSpecificationHandle)handle).Method));
                default:
                    return null;
            }
        }

        /// <summary>
        /// Searches every assembly currently loaded in the AppDomain and returns the first match in
        /// GetAssemblies order. If the type's assembly is not loaded, the result is null and the
        /// int stays an int.
        /// </summary>
        private static System.Type TryResolveLoadedType(string fullName)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName, throwOnError: false)).FirstOrDefault(t => t != null);
        }

        /// <summary>
        /// Converts an integer constant passed to a setter whose first parameter is <c>Boolean</c> (zero/non-zero -> <c>false</c>/<c>true</c>) or an
        /// enum type loaded in the current domain (the matching enum value). Any other value is returned unchanged.
        /// </summary>
        private static BaseDescriptor ConvertConstant(BaseDescriptor value, FirstParamHint hint)
        {
            // Only int constants are converted. Long, float, double, string and non-constant
            // values pass through as they are.
            if (!(value is ConstDescriptor c) || !(c.Value is int intValue))
                return value;

            if (hint.IsBoolean)
                return new ConstDescriptor { Value = intValue != 0 };

            if (hint.ValueTypeFullName != null)
            {
                var type = TryResolveLoadedType(hint.ValueTypeFullName);
                if (type is { IsEnum: true })
                    return new ConstDescriptor { Value = System.Enum.ToObject(type, intValue) };
            }

            return c;
        }

        /// <summary>Resolves any metadata token for a field reference — direct <c>Field</c> or <c>MemberRef</c> (<c>ldfld</c>/<c>stfld</c> carry either) — to its bare name.</summary>
        private static string ResolveFieldName(MetadataReader reader, int token)
        {
            var handle = MetadataTokens.EntityHandle(token);
            switch (handle.Kind)
            {
                case HandleKind.FieldDefinition:
                    var def = reader.GetFieldDefinition((FieldDefinitionHandle)handle);
                    return reader.GetString(def.Name);
                case HandleKind.MemberReference:
                    var memberRef = reader.GetMemberReference((MemberReferenceHandle)handle);
                    return reader.GetString(memberRef.Name);
                default:
                    return null;
            }
        }

        /// <summary>Resolves a field token to its name and the full name of its declaring type.</summary>
        private static (string memberName, string ownerFullName) ResolveFieldNameAndType(MetadataReader reader, int token)
        {
            var handle = MetadataTokens.EntityHandle(token);
            switch (handle.Kind)
            {
                case HandleKind.FieldDefinition:
                    var def = reader.GetFieldDefinition((FieldDefinitionHandle)handle);
                    var declaringType = reader.GetTypeDefinition(def.GetDeclaringType());
                    return (reader.GetString(def.Name), BuildFullName(reader, declaringType.Namespace, declaringType.Name));
                case HandleKind.MemberReference:
                    var memberRef = reader.GetMemberReference((MemberReferenceHandle)handle);
                    var (ownerName, _) = ResolveTypeReference(reader, memberRef.Parent);
                    return (reader.GetString(memberRef.Name), ownerName);
                default:
                    return (null, null);
            }
        }

        /// <summary>Resolves a <c>newobj</c> constructor token's declaring type full name and parameter count.</summary>
        private static (string typeName, int paramCount) ResolveCtor(MetadataReader reader, int token)
        {
            var handle = MetadataTokens.EntityHandle(token);
            switch (handle.Kind)
            {
                case HandleKind.MethodDefinition:
                    var def = reader.GetMethodDefinition((MethodDefinitionHandle)handle);
                    var sig = DecodeMethodSignature(reader, def.Signature);
                    var declaringType = reader.GetTypeDefinition(def.GetDeclaringType());
                    return (BuildFullName(reader, declaringType.Namespace, declaringType.Name), sig.ParamCount);
                case HandleKind.MemberReference:
                    var memberRef = reader.GetMemberReference((MemberReferenceHandle)handle);
                    var refSig = DecodeMethodSignature(reader, memberRef.Signature);
                    var (refTypeName, _) = ResolveTypeReference(reader, memberRef.Parent);
                    return (refTypeName, refSig.ParamCount);
                default:
                    return (null, 0);
            }
        }

        /// <summary>
        /// Built once, when the class is initialized, by reflecting over
        /// System.Reflection.Emit.OpCodes. It is keyed by each opcode's unsigned 16-bit encoding.
        /// </summary>
        private static readonly IReadOnlyDictionary<int, OpCode> OpCodeTable = BuildOpCodeTable();

        private static Dictionary<int, OpCode> BuildOpCodeTable()
        {
            var table = new Dictionary<int, OpCode>();
            foreach (var field in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // Only fields that hold an OpCode are kept.
                if (!(field.GetValue(null) is OpCode opCode))
                    continue;

                table[GetEncodingKey(opCode)] = opCode;
            }

            return table;
        }

        /// <summary>
        /// OpCode.Value is a short, so two-byte opcodes are negative. Masking gives the unsigned
        /// form, e.g. ceq is -511 as a short and 0xFE01 after masking.
        /// </summary>
        private static int GetEncodingKey(OpCode opCode)
        {
            // the unsigned 16-bit encoding of the opcode (two-byte opcodes are 0xFExx)
            return opCode.Value & 0xFFFF;
        }

        // little-endian fixed-width operand helpers — operands in a method body are always encoded little-endian regardless of host architecture
        private static int ReadInt32(ImmutableArray<byte> il, int i) => il[i] | (il[i + 1] << 8) | (il[i + 2] << 16) | (il[i + 3] << 24);
        /// <summary>
        /// Each half is widened through uint so the low word is not sign-extended into the high
        /// word before the two are combined.
        /// </summary>
        private static long ReadInt64(ImmutableArray<byte> il, int i) { ulong low = (uint)ReadInt32(il, i), high = (uint)ReadInt32(il, i + 4); return (long)(low | (high << 32)); }
        /// <summary>
        /// The operand bytes are copied in file order into a small array for BitConverter.
        /// </summary>
        private static float ReadSingle(ImmutableArray<byte> il, int i) => System.BitConverter.ToSingle(new[] { il[i], il[i + 1], il[i + 2], il[i + 3] }, 0);
        private static double ReadDouble(ImmutableArray<byte> il, int i) => System.BitConverter.ToDouble(new[] { il[i], il[i + 1], il[i + 2], il[i + 3], il[i + 4], il[i + 5], il[i + 6], il[i + 7] }, 0);

        // ---------------------------------------------------------------------
        //  IL interpreter
        // ---------------------------------------------------------------------

        private sealed class ILMethodBodyInterpreter
        {
            private abstract class StackItem { }

            private sealed class ThisItem : StackItem
            {
                public static readonly ThisItem Instance = new ThisItem();
            }

            private sealed class UnknownItem : StackItem
            {
                public static readonly UnknownItem Instance = new UnknownItem();
            }

            /// <summary>
            /// A property reference not yet read. Writes through it go to Owner.GetProperty(Name),
            /// so an ldfld followed by a setter call lands on the owner's property.
            /// </summary>
            private sealed class SlotItem : StackItem
            {
                public readonly ObjectDescriptor Owner;
                public readonly string Name;

                public SlotItem(ObjectDescriptor owner, string name)
                {
                    Owner = owner;
                    Name = name;
                }
            }

            private sealed class ValueItem : StackItem
            {
                public readonly BaseDescriptor Value;

                public ValueItem(BaseDescriptor value)
                {
                    Value = value;
                }
            }

            /// <summary>
            /// Elements are appended as stelem.ref runs. The array length and the indexes play no
            /// part.
            /// </summary>
            private sealed class ArrayItem : StackItem
            {
                public readonly List<BaseDescriptor> Items = new List<BaseDescriptor>();
            }

            private readonly MetadataReader _reader;
            private readonly ObjectDescriptor _root;

            public ILMethodBodyInterpreter(MetadataReader reader, ObjectDescriptor root)
            {
                _reader = reader;
                _root = root;
            }

            /// <summary>
            /// One forward pass with i as the byte offset into the body. Every case must advance i
            /// past its operand, or later bytes would be decoded as opcodes. Locals are keyed by
            /// slot index.
            /// </summary>
            public void Interpret(ImmutableArray<byte> il)
            {
                var stack = new Stack<StackItem>();
                var locals = new Dictionary<int, StackItem>();

                int i = 0;
                while (i < il.Length)
                {
                    // stop at an opcode that cannot be decoded
                    if (!TryDecodeOpcode(il, ref i, out var opCode))
                        return;

                    // branches are not modeled: stop interpreting
                    switch (opCode.OperandType)
                    {
                        // Control flow is not followed, so the first branch or switch ends the
                        // whole pass.
                        case OperandType.InlineBrTarget:
                        case OperandType.InlineSwitch:
                        case OperandType.ShortInlineBrTarget:
                            return;
                    }

                    // Dispatches on OpCode.Name strings as given by
                    // System.Reflection.Emit.OpCodes.
                    switch (opCode.Name)
                    {
                        case "nop":
                        case "volatile.":
                        case "tail.":
                        case "readonly.":
                            break;
                        // Prefix operands are skipped: unaligned. takes one byte, and constrained.
                        // takes a four-byte type token.
                        case "unaligned.":
                            i += 1;
                            break;
                        case "constrained.":
                            i += 4;
                            break;
                        case "ret":
                            return;

                        case "pop":
                            // Underflow is tolerated here and in the other cases: an empty stack
                            // never throws, and missing operands become UnknownItem or are
                            // skipped.
                            if (stack.Count > 0)
                                stack.Pop();
                            break;
                        case "dup":
                            // Both entries are the same object. So an ArrayItem duplicated before
                            // stelem.ref keeps every element, and the copy left below sees them
                            // too.
                            if (stack.Count > 0)
                                stack.Push(stack.Peek());
                            break;

                        // Only argument 0 is modeled. Any other ldarg form reaches the default
                        // case and ends interpretation.
                        case "ldarg.0":
                            stack.Push(ThisItem.Instance);
                            break;
                        case "ldnull":
                            stack.Push(new ValueItem(new ConstDescriptor { Value = null }));
                            break;
                        case "ldc.i4.m1" or "ldc.i4.0" or "ldc.i4.1" or "ldc.i4.2" or "ldc.i4.3" or "ldc.i4.4" or "ldc.i4.5" or "ldc.i4.6" or "ldc.i4.7" or "ldc.i4.8":
                            stack.Push(Const(ShortFormInt32Constants[opCode.Name]));
                            break;
                        case "ldc.i4.s":
                        {
                            // The operand is sign-extended, so byte 0xFF loads -1.
                            sbyte v = (sbyte)il[i];
                            i += 1;
                            stack.Push(Const(v));
                            break;
                        }
                        case "ldc.i4":
                        {
                            int v = ReadInt32(il, i);
                            i += 4;
                            stack.Push(Const(v));
                            break;
                        }
                        case "ldc.i8":
                        {
                            long v = ReadInt64(il, i);
                            i += 8;
                            // Stored as a long, which ConvertConstant never turns into a bool or
                            // an enum.
                            stack.Push(new ValueItem(new ConstDescriptor { Value = v }));
                            break;
                        }
                        case "ldc.r4":
                        {
                            float v = ReadSingle(il, i);
                            i += 4;
                            stack.Push(new ValueItem(new ConstDescriptor { Value = v }));
                            break;
                        }
                        case "ldc.r8":
                        {
                            double v = ReadDouble(il, i);
                            i += 8;
                            stack.Push(new ValueItem(new ConstDescriptor { Value = v }));
                            break;
                        }
                        case "ldstr":
                        {
                            int token = ReadInt32(il, i);
                            i += 4;
                            string s = _reader.GetUserString(MetadataTokens.UserStringHandle(token));
                            stack.Push(new ValueItem(new ConstDescriptor { Value = s }));
                            break;
                        }

                        // ldflda is treated like ldfld. The receiver is popped and replaced by a
                        // slot on the object it resolves to. An unresolvable token pushes
                        // UnknownItem instead.
                        case "ldfld" or "ldflda":
                        {
                            int token = ReadInt32(il, i);
                            i += 4;
                            var obj = stack.Count > 0 ? stack.Pop() : UnknownItem.Instance;
                            var memberName = ResolveFieldName(_reader, token);
                            stack.Push(memberName != null ? new SlotItem(ResolveObject(obj), memberName) : (StackItem)UnknownItem.Instance);
                            break;
                        }

                        case "stfld":
                        {
                            int token = ReadInt32(il, i);
                            i += 4;
                            // In IL the object is pushed before the value, so the value is popped
                            // first. Example: ldarg.0, newobj X, stfld f sets the root's property
                            // f to an ObjectDescriptor of type X.
                            var value = stack.Count > 0 ? stack.Pop() : UnknownItem.Instance;
                            var obj = stack.Count > 0 ? stack.Pop() : UnknownItem.Instance;
                            var memberName = ResolveFieldName(_reader, token);
                            if (memberName != null)
                                ResolveObject(obj).GetProperty(memberName).Value = ResolveValue(value);
                            break;
                        }

                        case "ldtoken":
                        {
                            // The operand is skipped and not resolved.
                            i += 4;
                            // the token is not modeled; push a placeholder
                            stack.Push(UnknownItem.Instance);
                            break;
                        }

                        case "ldsfld":
                        {
                            int token = ReadInt32(il, i);
                            i += 4;
                            var (memberName, ownerName) = ResolveFieldNameAndType(_reader, token);
                            // A static field becomes a MemberDescriptor naming the field and its
                            // owner type, with MemberType set to Property. An unresolvable name
                            // becomes "?".
                            stack.Push(new ValueItem(new MemberDescriptor { MemberType = MemberTypes.Property, Name = memberName ?? "?", Owner = ownerName }));
                            break;
                        }

                        case "newobj":
                        {
                            int token = ReadInt32(il, i);
                            i += 4;
                            var (typeName, paramCount) = ResolveCtor(_reader, token);
                            // Example: ldc.r4 1, ldc.r4 2, then newobj on a two-parameter
                            // constructor gives ConstructorArguments [1, 2]. PopArgs fills the
                            // array from the end.
                            var args = PopArgs(stack, paramCount);
                            stack.Push(new ValueItem(new ObjectDescriptor { TypeName = typeName ?? "object", ConstructorArguments = args }));
                            break;
                        }

                        case "newarr":
                        {
                            // The pushed length is discarded. The ArrayItem starts empty and grows
                            // with each stelem.ref.
                            i += 4; // element type token; the length is popped off the stack
                            if (stack.Count > 0)
                                stack.Pop();
                            stack.Push(new ArrayItem());
                            break;
                        }

                        case "stelem.ref":
                        {
                            // The stack holds the array, the index and the value, with the value
                            // on top. The index is dropped and the value appended, so stores that
                            // are out of order are kept in execution order. Other stelem forms end
                            // interpretation.
                            var value = stack.Count > 0 ? stack.Pop() : UnknownItem.Instance;
                            if (stack.Count > 0)
                                stack.Pop(); // index — elements are appended in order
                            // A popped item that is not an ArrayItem makes the cast null, and the
                            // value is dropped.
                            var arr = (stack.Count > 0 ? stack.Pop() : UnknownItem.Instance) as ArrayItem;
                            arr?.Items.Add(ResolveValue(value));
                            break;
                        }

                        case "castclass" or "isinst" or "unbox.any" or "box":
                        {
                            // Type-token operations leave the stack unchanged, so a boxed constant
                            // stays a ConstDescriptor.
                            i += 4;
                            break; // type token; the value stays on the stack unchanged
                        }

                        case "conv.i1" or "conv.i2" or "conv.i4" or "conv.i8" or "conv.r4" or "conv.r8" or "conv.u1" or "conv.u2" or "conv.u4" or "conv.u8" or "conv.r.un" or "conv.i" or "conv.u":
                            break; // the value stays on the stack unchanged

                        case "call" or "callvirt":
                        {
                            int token = ReadInt32(il, i);
                            i += 4;
                            HandleCall(stack, token);
                            break;
                        }

                        // Only the short forms are handled. The two-byte stloc and ldloc forms
                        // reach the default case and stop.
                        case "stloc.0":
                            StoreLocal(locals, stack, 0);
                            break;
                        case "stloc.1":
                            StoreLocal(locals, stack, 1);
                            break;
                        case "stloc.2":
                            StoreLocal(locals, stack, 2);
                            break;
                        case "stloc.3":
                            StoreLocal(locals, stack, 3);
                            break;
                        case "stloc.s":
                        {
                            // The stloc.s operand is an unsigned byte, giving slots 0 to 255.
                            int index = il[i];
                            i += 1;
                            StoreLocal(locals, stack, index);
                            break;
                        }

                        // Loading a slot that was never stored pushes UnknownItem. A stored item
                        // is pushed by reference, so writes through it reach the same descriptor.
                        case "ldloc.0":
                            LoadLocal(locals, stack, 0);
                            break;
                        case "ldloc.1":
                            LoadLocal(locals, stack, 1);
                            break;
                        case "ldloc.2":
                            LoadLocal(locals, stack, 2);
                            break;
                        case "ldloc.3":
                            LoadLocal(locals, stack, 3);
                            break;
                        case "ldloc.s":
                        {
                            int index = il[i];
                            i += 1;
                            LoadLocal(locals, stack, index);
                            break;
                        }

                        default:
                            return;
                    }
                }
            }

            /// <summary>
            /// Advances i past the opcode bytes before the lookup, so on success i points at the
            /// operand. Example: bytes 0xFE 0x01 give key 0xFE01.
            /// </summary>
            private static bool TryDecodeOpcode(ImmutableArray<byte> il, ref int i, out OpCode opCode)
            {
                byte first = il[i];
                int value = first;
                int size = 1;
                if (first == TwoByteOpcodePrefix)
                {
                    value = (TwoByteOpcodePrefix << 8) | il[i + 1];
                    size = 2;
                }

                i += size;
                return OpCodeTable.TryGetValue(value, out opCode);
            }

            /// <summary>
            /// Chooses behavior by method name: get_ pushes a slot, set_ writes a property, Add and
            /// AddRange fill a collection, and any other call just balances the stack. Every branch
            /// relies on the signature's parameter count and receiver flag to pop the right number
            /// of items.
            /// </summary>
            private void HandleCall(Stack<StackItem> stack, int token)
            {
                var resolved = ResolveMethod(_reader, token);
                if (resolved.Name == null)
                    return;

                string name = resolved.Name;
                var sig = resolved.Signature;

                // Example: ldarg.0 then call get_Sections pushes a slot for the root's "Sections".
                // A getter such as get_Item(int) first pops the index, then the receiver, and
                // yields a slot named "Item".
                if (name.StartsWith("get_", System.StringComparison.Ordinal))
                {
                    // Indexer arguments are popped before the receiver.
                    for (int p = 0; p < sig.ParamCount; p++)
                    {
                        if (stack.Count > 0)
                            stack.Pop();
                    }

                    // A static get_ has no receiver, so it is pushed as a member of its declaring type.
                    if (!sig.HasThis)
                    {
                        stack.Push(new ValueItem(new MemberDescriptor { MemberType = MemberTypes.Property, Name = name.Substring(4), Owner = ResolveMethodOwner(_reader, token) }));
                        return;
                    }

                    // With an empty stack the root is used as the receiver.
                    var obj = stack.Count > 0 ? stack.Pop() : null;
                    var target = obj != null ? ResolveObject(obj) : _root;
                    stack.Push(new SlotItem(target, name.Substring(4)));
                    return;
                }

                if (name.StartsWith("set_", System.StringComparison.Ordinal))
                {
                    var value = stack.Count > 0 ? stack.Pop() : UnknownItem.Instance;
                    var obj = sig.HasThis && stack.Count > 0 ? stack.Pop() : null;
                    var target = obj != null ? ResolveObject(obj) : _root;
                    // Example: ldarg.0, ldfld label1, ldstr "Hi", callvirt set_Text. This
                    // materializes the root's label1 property as an ObjectDescriptor and sets its
                    // Text to "Hi".
                    target.GetProperty(name.Substring(4)).Value = ConvertConstant(ResolveValue(value), sig.FirstParam);
                    return;
                }

                // Collection "Add"/"AddRange" on an owned collection slot
                if (name == "Add")
                {
                    var value = stack.Count > 0 ? stack.Pop() : UnknownItem.Instance;
                    // Only a receiver that is still a SlotItem can be filled. Receivers from
                    // locals holding values, or from unknown sources, drop the added item.
                    var coll = (sig.HasThis && stack.Count > 0 ? stack.Pop() : null) as SlotItem;
                    if (coll != null)
                    {
                        var prop = coll.Owner.GetProperty(coll.Name);
                        // Any existing value that is not a collection, including a materialized
                        // object, is replaced by a new empty CollectionDescriptor.
                        if (!(prop.Value is CollectionDescriptor collValue))
                            prop.Value = collValue = new CollectionDescriptor();
                        collValue.Values.Add(ResolveValue(value));
                    }
                    return;
                }

                if (name == "AddRange")
                {
                    var src = stack.Count > 0 ? stack.Pop() : UnknownItem.Instance;
                    var coll = (sig.HasThis && stack.Count > 0 ? stack.Pop() : null) as SlotItem;
                    // Only an array built by newarr and stelem.ref in this same pass can be
                    // spread. Any other source is dropped.
                    if (coll != null && src is ArrayItem arr)
                    {
                        var prop = coll.Owner.GetProperty(coll.Name);
                        if (!(prop.Value is CollectionDescriptor collValue))
                            prop.Value = collValue = new CollectionDescriptor();
                        collValue.Values.AddRange(arr.Items);
                    }
                    return;
                }

                // other calls: consume the arguments, push a placeholder for any result
                for (int i = 0; i < sig.ParamCount; i++)
                {
                    if (stack.Count > 0)
                        stack.Pop();
                }

                if (sig.HasThis && stack.Count > 0)
                    stack.Pop();

                if (!sig.IsVoid)
                    stack.Push(UnknownItem.Instance);
            }

            /// <summary>
            /// Turns a stack item into the object that property writes should target.
            /// </summary>
            private ObjectDescriptor ResolveObject(StackItem item)
            {
                switch (item)
                {
                    case ThisItem _:
                        return _root;
                    case SlotItem slot:
                        return ResolveSlotAsObject(slot);
                    case ValueItem { Value: ObjectDescriptor objValue }:
                        return objValue;
                    // An unknown receiver gets a new ObjectDescriptor that is attached to nothing,
                    // so writes through it do not reach the result tree.
                    default:
                        return new ObjectDescriptor();
                }
            }

            /// <summary>
            /// Materializes the slot's property as an object on first use, overwriting any
            /// non-object value such as a constant. Later calls return the same instance.
            /// </summary>
            private static ObjectDescriptor ResolveSlotAsObject(SlotItem slot)
            {
                var prop = slot.Owner.GetProperty(slot.Name);
                if (prop.Value is ObjectDescriptor objValue)
                    return objValue;

                var created = new ObjectDescriptor();
                prop.Value = created;
                return created;
            }

            private BaseDescriptor ResolveValue(StackItem item)
            {
                switch (item)
                {
                    case ValueItem { Value: var value }:
                        return value;
                    case ThisItem _:
                        return _root;
                    case SlotItem slot:
                        // A slot whose property has no value yields a new ObjectDescriptor that is
                        // not stored back on the property.
                        return slot.Owner.GetProperty(slot.Name).Value ?? new ObjectDescriptor();
                    case ArrayItem arr:
                        // Each conversion wraps the current element list in a new
                        // CollectionDescriptor.
                        return new CollectionDescriptor(arr.Items);
                    default:
                        return new ConstDescriptor { Value = null };
                }
            }

            private static ValueItem Const(int v) => new ValueItem(new ConstDescriptor { Value = v });

            /// <summary>Pops <paramref name="count"/> arguments off <paramref name="stack"/>: values and arrays are kept, anything else becomes a null constant.</summary>
            private static BaseDescriptor[] PopArgs(Stack<StackItem> stack, int count)
            {
                var items = new StackItem[count];
                for (int i = count - 1; i >= 0; i--)
                    items[i] = stack.Count > 0 ? stack.Pop() : UnknownItem.Instance;

                // A count of zero yields an empty array. UnknownItem, ThisItem and SlotItem
                // arguments all become null constants here.
                return items.Select(it => it is ValueItem { Value: var nested } ? nested : it is ArrayItem arr ? (BaseDescriptor)new CollectionDescriptor(arr.Items) : new ConstDescriptor { Value = null }).ToArray();
            }

            private static void StoreLocal(Dictionary<int, StackItem> locals, Stack<StackItem> stack, int index)
            {
                // Storing into a slot that already holds a value replaces the earlier item.
                locals[index] = stack.Count > 0 ? stack.Pop() : UnknownItem.Instance;
            }

            private static void LoadLocal(Dictionary<int, StackItem> locals, Stack<StackItem> stack, int index)
            {
                stack.Push(locals.TryGetValue(index, out var value) ? value : UnknownItem.Instance);
            }
        }

        /// <summary>
        /// Keyed by OpCode.Name, so the ldc.i4 short-form case can look up the constant each opcode
        /// implies.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, int> ShortFormInt32Constants = new Dictionary<string, int>
        {
            ["ldc.i4.m1"] = -1,
            ["ldc.i4.0"] = 0,
            ["ldc.i4.1"] = 1,
            ["ldc.i4.2"] = 2,
            ["ldc.i4.3"] = 3,
            ["ldc.i4.4"] = 4,
            ["ldc.i4.5"] = 5,
            ["ldc.i4.6"] = 6,
            ["ldc.i4.7"] = 7,
            ["ldc.i4.8"] = 8,
        };
    }
}
