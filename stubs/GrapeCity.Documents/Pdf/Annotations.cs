// Stand-in for the annotation, action, form, structure and object-model types of GrapeCity.Documents.Pdf (the maker's
// document library is not served): what the report library sets on them. GcPdfDocument.Save writes the links and
// watermark appearances; the structure tree and form fields are kept, not written.
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.Documents.Pdf.Actions;
using GrapeCity.Documents.Pdf.Graphics;
using GrapeCity.Documents.Text;

namespace GrapeCity.Documents.Pdf.Annotations
{
    [Flags]
    public enum AnnotationFlags { None = 0, Invisible = 1, Hidden = 2, Print = 4, NoZoom = 8, NoRotate = 16, NoView = 32, ReadOnly = 64, Locked = 128 }

    public sealed class AppearanceStates { public object Default { get; set; } }
    public sealed class AppearanceStreams { public AppearanceStates Normal { get; } = new AppearanceStates(); }

    public abstract class AnnotationBase
    {
        public RectangleF Rect { get; set; }
        public AnnotationFlags Flags { get; set; } = AnnotationFlags.Print;
        public string Name { get; set; }
        public string Contents { get; set; }
        public bool Locked { get; set; }
        public bool LockedContents { get; set; }
        public Page Page { get; set; }
        public AppearanceStreams AppearanceStreams { get; } = new AppearanceStreams();
    }

    public class LinkAnnotation : AnnotationBase
    {
        public LinkAnnotation(RectangleF rect, ActionURI action) { Rect = rect; Action = action; }
        public LinkAnnotation(RectangleF rect, DestinationRef destination) { Rect = rect; Destination = destination; }
        public ActionURI Action { get; }
        public DestinationRef Destination { get; }
    }

    public class WatermarkAnnotation : AnnotationBase
    {
        public string Text { get; set; }
        public TextFormat TextFormat { get; set; }

        /// <summary>A form of the annotation's size for its normal appearance; its page's document owns it.</summary>
        public FormXObject CreateAppearanceContentStream() => new FormXObject(Page.Doc, new RectangleF(PointF.Empty, Rect.Size));
    }

    /// <summary>A page's annotations; an added one is placed on the page.</summary>
    public class AnnotationCollection : System.Collections.ObjectModel.Collection<AnnotationBase>
    {
        private readonly Page _page;
        internal AnnotationCollection(Page page) { _page = page; }
        protected override void InsertItem(int index, AnnotationBase item)
        {
            item.Page = _page;
            base.InsertItem(index, item);
        }
    }

    public class WidgetAnnotation : AnnotationBase
    {
        public Color BackColor { get; set; }
        public Border Border { get; set; }
        public DefaultAppearance DefaultAppearance { get; } = new DefaultAppearance();
        public ButtonAppearance ButtonAppearance { get; } = new ButtonAppearance();
        public VariableTextJustification Justification { get; set; }
    }

    public enum BorderStyle { Solid, Dashed, Beveled, Inset, Underline, Dotted, None }
    public enum VariableTextJustification { Left, Centered, Right }
    public class Border { public float Width { get; set; } = 1f; public Color Color { get; set; } = Color.Black; public BorderStyle Style { get; set; } }
    public sealed class DefaultAppearance { public Text.Font Font { get; set; } public float FontSize { get; set; } public Color ForeColor { get; set; } }
    public sealed class ButtonAppearance { public string Caption { get; set; } }
}

namespace GrapeCity.Documents.Pdf.Actions
{
    public class ActionURI
    {
        public ActionURI(string uri) { Uri = uri; }
        public string Uri { get; }
    }

    public class ActionNamed
    {
        public ActionNamed(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace GrapeCity.Documents.Pdf.AcroForms
{
    public class Field
    {
        public string Name { get; set; }
        public string AlternateName { get; set; }
        public bool ReadOnly { get; set; }
        public bool Required { get; set; }
        /// <summary>The field's widgets; the first is the one written.</summary>
        public List<Annotations.WidgetAnnotation> Widgets { get; } = new List<Annotations.WidgetAnnotation> { new Annotations.WidgetAnnotation() };
        public Annotations.WidgetAnnotation Widget => Widgets.Count > 0 ? Widgets[0] : null;
    }

    public class SignatureField : Field { }

    public class TextField : Field
    {
        public string Value { get; set; }
        public int MaxLen { get; set; }
        public bool Multiline { get; set; }
        public bool Password { get; set; }
        public bool SpellCheck { get; set; }
    }

    public class CheckBoxField : Field { public bool Value { get; set; } }

    public sealed class AcroForm { public List<Field> Fields { get; } = new List<Field>(); }
}

namespace GrapeCity.Documents.Pdf.Spec
{
    public class PdfName
    {
        public PdfName(string name) { Name = name; }
        public string Name { get; }
        public override bool Equals(object obj) => obj is PdfName other && other.Name == Name;
        public override int GetHashCode() => Name?.GetHashCode() ?? 0;
    }

    public class PdfArray : List<object>
    {
        public PdfArray() { }
        public PdfArray(RectangleF rect) { AddRange(new object[] { rect.Left, rect.Top, rect.Right, rect.Bottom }); }
    }

    public class PdfDict : Dictionary<PdfName, object>
    {
        public void Set(PdfName key, object value) => this[key] = value;
    }

    /// <summary>Reads and writes a dictionary's integer entries; a value equal to the default is left out.</summary>
    public static class IPdfDictExt
    {
        public static void Set(PdfDict dict, PdfName key, object value) => dict[key] = value;
        public static void SetInt(PdfDict dict, PdfName key, int value, int defaultValue)
        {
            if (value == defaultValue)
                dict.Remove(key);
            else
                dict[key] = value;
        }
        public static int GetInt(PdfDict dict, PdfName key, int defaultValue) => dict.TryGetValue(key, out var value) && value is int i ? i : defaultValue;
    }
}

namespace GrapeCity.Documents.Pdf.Structure
{
    public abstract class ContentItemLink { }
    public class McidContentItemLink : ContentItemLink
    {
        public McidContentItemLink(int mcid) { Mcid = mcid; }
        public int Mcid { get; }
    }
    public class ObjrContentItemLink : ContentItemLink
    {
        public ObjrContentItemLink(Annotations.AnnotationBase annotation) { Annotation = annotation; }
        public Annotations.AnnotationBase Annotation { get; }
    }

    public class AttrRevision { public Spec.PdfDict Attr { get; } = new Spec.PdfDict(); }
    public class AttributeObjects : List<AttrRevision>
    {
        public AttrRevision Add() { var a = new AttrRevision(); Add(a); return a; }
    }

    /// <summary>A structure element's children; an added one gets the element as its parent.</summary>
    public class StructElementCollection : System.Collections.ObjectModel.Collection<StructElement>
    {
        private readonly StructElement _owner;
        internal StructElementCollection(StructElement owner) { _owner = owner; }
        protected override void InsertItem(int index, StructElement item)
        {
            item.Parent = _owner;
            base.InsertItem(index, item);
        }
    }

    public class StructElement
    {
        public StructElement(string type) { Type = type; Children = new StructElementCollection(this); }
        public string Type { get; }
        public StructElement Parent { get; internal set; }
        public string Title { get; set; }
        public string AlternateDescription { get; set; }
        public Page DefaultPage { get; set; }
        public StructElementCollection Children { get; }
        public List<ContentItemLink> ContentItems { get; } = new List<ContentItemLink>();
        public AttributeObjects Attrs { get; } = new AttributeObjects();
    }

    public class StructTreeRoot
    {
        public List<StructElement> Children { get; } = new List<StructElement>();
        public Dictionary<string, string> RoleMap { get; } = new Dictionary<string, string>();
    }
}

namespace GrapeCity.Documents.Pdf.Security
{
    public enum EncryptionAlgorithm { RC4, AES, AES256 = AES }
    public enum PrintingPermissions { None, AllowPrintingLowLevel, AllowPrinting, FaithfulDigitalReproductions = AllowPrinting }
    [Flags]
    public enum EditingPermissions { None = 0, DocumentAssembly = 1, Form = 2, AnnotationsAndForms = 4, Editing = 8,
        AssemblyDocument = DocumentAssembly, FillIn = Form, ModifyAnnotations = AnnotationsAndForms, ModifyContents = Editing }
    public enum AccessPermissions { NoModifications = 1, FormFilling = 2, FormFillingAndAnnotations = 3, DisableChanges = NoModifications, ChangeForm = FormFilling, ChangeBasic = FormFillingAndAnnotations }

    /// <summary>Password encryption settings; GcPdfDocument.Save hands them to PDFsharp's standard security handler.</summary>
    public class StandardSecurityHandlerRev6
    {
        public bool EncryptMetadata { get; set; } = true;
        public bool EncryptStreams { get; set; } = true;
        public bool EncryptStrings { get; set; } = true;
        public EncryptionAlgorithm EncryptionAlgorithm { get; set; } = EncryptionAlgorithm.AES;
        public string OwnerPassword { get; set; }
        public string UserPassword { get; set; }
        public PrintingPermissions PrintingPermissions { get; set; } = PrintingPermissions.AllowPrinting;
        public EditingPermissions EditingPermissions { get; set; }
        public bool CopyContent { get; set; } = true;
        public bool CopyContentAccessibility { get; set; } = true;
    }

    /// <summary>Gives the digest of the signed content and its signature.</summary>
    public interface IPkcs7SignatureGenerator
    {
        (ReadOnlyMemory<byte>, ReadOnlyMemory<byte>) GetHash(System.Buffers.ReadOnlySequence<byte> content);
    }

    public sealed class OID
    {
        public OID(string id) { ID = id; }
        public string ID { get; }
        public override bool Equals(object obj) => obj is OID other && other.ID == ID;
        public override int GetHashCode() => ID?.GetHashCode() ?? 0;

        public static class HashAlgorithms
        {
            public static readonly OID SHA1 = new OID("1.3.14.3.2.26");
            public static readonly OID SHA256 = new OID("2.16.840.1.101.3.4.2.1");
            public static readonly OID SHA384 = new OID("2.16.840.1.101.3.4.2.2");
            public static readonly OID SHA512 = new OID("2.16.840.1.101.3.4.2.3");
            public static readonly OID SHA224 = new OID("2.16.840.1.101.3.4.2.4");
            public static readonly OID MD2 = new OID("1.2.840.113549.2.2");
            public static readonly OID MD5 = new OID("1.2.840.113549.2.5");
            public static readonly OID RIPEMD128 = new OID("1.3.36.3.2.2");
            public static readonly OID RIPEMD160 = new OID("1.3.36.3.2.1");
            public static readonly OID RIPEMD256 = new OID("1.3.36.3.2.3");
            public static readonly OID GOST3411 = new OID("1.2.643.2.2.9");
        }
    }

    public class Pkcs7SignatureBuilder
    {
        public enum SignatureFormat { Basic, Advanced }
        public Pkcs7SignatureBuilder(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate) { Certificate = certificate; }
        public Pkcs7SignatureBuilder(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate, SignatureFormat format) : this(certificate) { }
        public System.Security.Cryptography.X509Certificates.X509Certificate2 Certificate { get; }
        public object Format { get; set; }
        public OID HashAlgorithm { get; set; }
        public IPkcs7SignatureGenerator SignatureGenerator { get; set; }

        /// <summary>The content's digest by HashAlgorithm (SHA-1 when unset) and its RSA signature with the certificate's private key (empty without one).</summary>
        public (ReadOnlyMemory<byte>, ReadOnlyMemory<byte>) GetHash(System.Buffers.ReadOnlySequence<byte> content)
        {
            var id = HashAlgorithm?.ID ?? OID.HashAlgorithms.SHA1.ID;
            var name = id == OID.HashAlgorithms.SHA256.ID ? System.Security.Cryptography.HashAlgorithmName.SHA256
                : id == OID.HashAlgorithms.SHA384.ID ? System.Security.Cryptography.HashAlgorithmName.SHA384
                : id == OID.HashAlgorithms.SHA512.ID ? System.Security.Cryptography.HashAlgorithmName.SHA512
                : System.Security.Cryptography.HashAlgorithmName.SHA1;
            byte[] digest;
            using (var hash = System.Security.Cryptography.HashAlgorithm.Create(name.Name))
                digest = hash.ComputeHash(System.Buffers.BuffersExtensions.ToArray(content));
            var key = System.Security.Cryptography.X509Certificates.RSACertificateExtensions.GetRSAPrivateKey(Certificate);
            var signature = key == null ? Array.Empty<byte>() : key.SignHash(digest, name, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
            return (digest, signature);
        }
    }

    public class TimeStamp
    {
        public TimeStamp(string serverUrl, string userName, string password) { ServerUrl = serverUrl; UserName = userName; Password = password; }
        public string ServerUrl { get; }
        public string UserName { get; }
        public string Password { get; }
    }

    public class SignatureProperties
    {
        public AcroForms.SignatureField SignatureField { get; set; }
        public string ContactInfo { get; set; }
        public string Location { get; set; }
        public string Reason { get; set; }
        public TimeStamp TimeStamp { get; set; }
        public AccessPermissions? DocumentAccessPermissions { get; set; }
        public Pkcs7SignatureBuilder SignatureBuilder { get; set; }
        public object SignatureAppearance { get; set; }
        public string SignerName { get; set; }
        public DateTime SigningDateTime { get; set; }
    }
}
