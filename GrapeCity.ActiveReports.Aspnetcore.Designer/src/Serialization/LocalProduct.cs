/*
 * Records which products are installed locally and when the product and each of its licenses were
 * first installed. ProductEntry bundles a product's code, its folder under
 * ProductPaths.ProductsFolder, product info, an install store and its licenses. InstallStore maps
 * GUID keys to timestamps encoded as GUIDs and round-trips them as "key:value" lines through
 * NativeData. The first install time is kept, and later install calls do not change it.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GrapeCity.ActiveReports.Aspnetcore.Designer.Serialization
{
    internal sealed class ProductEntry
    {
        public ProductEntry(string code)
        {
            // Code is stored upper-cased, but the folder path uses the code exactly as passed.
            this.Code = code.ToUpperInvariant();
            this.Folder = Path.Combine(ProductPaths.ProductsFolder, code);
            this.Info = new ProductInfo();
            this.Data = new InstallStore();
            this.Licenses = new List<ActivationInfo>();
        }

        public string Code { get; }

        public string Folder { get; }

        public ProductInfo Info { get; private set; }

        public InstallStore Data { get; private set; }

        public List<ActivationInfo> Licenses { get; private set; }

        public string Name
        {
            get { return Info?.Name ?? string.Empty; }
        }
    }

    internal class ProductInfo
    {
        public Guid Guid { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }
    }

    internal class InstallStore
    {
        /// <summary>
        /// Guid.Empty marks the product's own install, and other keys are license activation codes.
        /// Values are encoded timestamps, not real GUIDs.
        /// </summary>
        private Dictionary<Guid, Guid> items = new Dictionary<Guid, Guid>();

        public string NativeData
        {
            get { return Pack(); }
            set { Unpack(value); }
        }

        /// <summary>
        /// Only the first call records a time, so reinstalling never resets the install date.
        /// </summary>
        public void InstallProduct()
        {
            if (items.ContainsKey(Guid.Empty))
                return;

            items[Guid.Empty] = CreateTimeStamp();
        }

        public DateTimeOffset? GetProductInstallDate()
        {
            if (items.TryGetValue(Guid.Empty, out Guid value))
                return ParseValue(value);

            return null;
        }

        public void InstallLicense(Guid activationCode)
        {
            if (items.ContainsKey(activationCode))
                return;

            items[activationCode] = CreateTimeStamp();
        }

        public DateTimeOffset? GetLicenseInstallDate(Guid activationCode)
        {
            if (items.TryGetValue(activationCode, out Guid value))
                return ParseValue(value);

            return null;
        }

        public string Pack()
        {
            using (StringWriter sw = new StringWriter())
            {
                foreach (var item in items)
                {
                    sw.WriteLine($"{item.Key:N}:{item.Value:N}");
                }
                return sw.ToString();
            }
        }

        /// <summary>
        /// The current entries are replaced entirely, and null counts as empty. Lines without two
        /// valid "N"-format GUIDs are skipped, and a repeated key keeps its last value.
        /// </summary>
        public void Unpack(string value)
        {
            items.Clear();

            using (StringReader sr = new StringReader(value ?? string.Empty))
            {
                string line = sr.ReadLine();
                while (line != null)
                {
                    line = line.Trim();

                    string[] sp = line.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    if (sp.Length >= 2)
                    {
                        if (Guid.TryParseExact(sp[0], "N", out Guid lid) && Guid.TryParseExact(sp[1], "N", out Guid tss))
                            items[lid] = tss;
                    }

                    line = sr.ReadLine();
                }
            }
        }

        /// <summary>
        /// Starts from a random GUID. For each i from 0 to 7, even byte 2i is XORed with byte i of
        /// the Unix seconds, rotated left by i bits, inverted, and stored in odd byte 2i+1. The
        /// even bytes stay random and act as the mask. At i=0 there is no rotation, so byte 1 =
        /// ~(byte0 ^ t0).
        /// </summary>
        private static Guid CreateTimeStamp()
        {
            Guid guid = Guid.NewGuid();
            byte[] g = guid.ToByteArray();

            byte[] t = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds());

            for (int i = 0; i < 8; i++)
            {
                byte b = g[i * 2];
                b ^= t[i];
                b = (byte)(((b << i) | (b >> (8 - i))) & 0xFF);
                g[i * 2 + 1] = b;
                g[i * 2 + 1] ^= 0xFF;
            }

            return new Guid(g);
        }

        /// <summary>
        /// Reverses CreateTimeStamp by inverting each odd byte, rotating it right by i and XORing
        /// it with its even byte. Any GUID decodes to some value, and one outside the Unix-seconds
        /// range makes FromUnixTimeSeconds throw.
        /// </summary>
        private static DateTimeOffset? ParseValue(Guid value)
        {
            byte[] g = value.ToByteArray();
            byte[] t = new byte[8];

            for (int i = 0; i < 8; i++)
            {
                byte b = g[i * 2 + 1];
                b ^= 0xFF;
                b = (byte)(((b >> i) | (b << (8 - i))) & 0xFF);
                t[i] = (byte)(b ^ g[i * 2]);
            }

            return DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToInt64(t, 0));
        }
    }
}
