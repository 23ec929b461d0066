/*
 * Models an installed product: its code, folder, descriptive info, licenses and a small data
 * store. ProductData maps Guids to Guids whose bytes hide a Unix timestamp. The Guid.Empty key
 * records the product install time, and each activation code key records that license's install
 * time. The map is saved and restored as lines of two "N"-format Guids joined by a colon.
 */
namespace GARRITO
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    internal sealed class Product
    {
        private string folder;
        private string code;

        /// <summary>
        /// Code is upper-cased, but the folder is built from the code as given, so the folder keeps
        /// the caller's casing. A null code throws.
        /// </summary>
        public Product(string code)
        {
            this.code = code.ToUpperInvariant();
            this.folder = Path.Combine(FileHelper.ProductsFolder, code);
            Info = new ProductInfo();
            Data = new ProductData();
            Licenses = new List<SA3ComponentLicense>();
        }

        public string Code => code;

        public string Folder => folder;

        public ProductInfo Info { get; private set; }

        public ProductData Data { get; private set; }

        public List<SA3ComponentLicense> Licenses { get; private set; }

        /// <summary>
        /// Name is empty until ProductInfo.Name is set.
        /// </summary>
        public string Name => Info?.Name ?? string.Empty;
    }

    internal class ProductInfo
    {
        public Guid Guid { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    internal class ProductData
    {
        /// <summary>
        /// The Guid.Empty key is reserved for the product install time; all other keys are
        /// activation codes.
        /// </summary>
        private Dictionary<Guid, Guid> dict = new Dictionary<Guid, Guid>();

        public string NativeData
        {
            get
            {
                return Pack();
            }
            set
            {
                Unpack(value);
            }
        }

        // called when installing the product
        public void InstallProduct()
        {
            // The first install time is kept; later calls never overwrite it.
            if (dict.ContainsKey(Guid.Empty))
            {
                return;
            }
            dict[Guid.Empty] = CreateDateGuid();
        }

        // called when getting the product's install date
        public DateTimeOffset? GetProductInstallDate()
        {
            if (dict.TryGetValue(Guid.Empty, out var guid))
            {
                return ReadDateGuid(guid);
            }
            return null;
        }

        // called when installing a license
        public void InstallLicense(Guid activationCode)
        {
            // As with the product entry, an existing license install time is never replaced.
            if (dict.ContainsKey(activationCode))
            {
                return;
            }
            dict[activationCode] = CreateDateGuid();
        }

        // called when getting a license's install date
        public DateTimeOffset? GetLicenseInstallDate(Guid activationCode)
        {
            if (dict.TryGetValue(activationCode, out var guid))
            {
                return ReadDateGuid(guid);
            }
            return null;
        }

        /// <summary>
        /// Writes one "key:value" line per entry, in dictionary enumeration order.
        /// </summary>
        public string Pack()
        {
            using (var sw = new StringWriter())
            {
                foreach (var item in dict)
                {
                    sw.WriteLine($"{item.Key:N}:{item.Value:N}");
                }
                return sw.ToString();
            }
        }

        /// <summary>
        /// Replaces the whole map. Lines without two valid "N" Guids are skipped, a repeated key
        /// keeps its last value, and null counts as empty.
        /// </summary>
        public void Unpack(string value)
        {
            dict.Clear();
            using (var sr = new StringReader(value ?? string.Empty))
            {
                var line = sr.ReadLine();
                while (line != null)
                {
                    line = line.Trim();
                    var parts = line.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length >= 2 &&
                        Guid.TryParseExact(parts[0], "N", out var guid1) &&
                        Guid.TryParseExact(parts[1], "N", out var guid2))
                    {
                        dict[guid1] = guid2;
                    }
                    line = sr.ReadLine();
                }
            }
        }

        /// <summary>
        /// Keeps the random bytes at even positions and hides the 8 bytes of the current UTC Unix
        /// seconds in the odd positions. Each odd byte i*2+1 becomes NOT(rotate-left-by-i(even byte
        /// i*2 XOR time byte i)). For example, with i = 1, 0x10 XOR 0x03 gives 0x13, rotating gives
        /// 0x26, and 0x26 XOR 0xFF gives 0xD9.
        /// </summary>
        private static Guid CreateDateGuid()
        {
            var guid = Guid.NewGuid();
            var bytes = guid.ToByteArray();
            var epoch = BitConverter.GetBytes(DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            for (var i = 0; i < 8; i++)
            {
                var b = bytes[i * 2];
                b ^= epoch[i];
                b = (byte)((b << i) | (b >> (8 - i)));
                bytes[i * 2 + 1] = b;
                bytes[i * 2 + 1] ^= 0xFF;
            }
            return new Guid(bytes);
        }

        /// <summary>
        /// Reverses CreateDateGuid: undo the NOT, rotate right by i, then XOR with the even byte.
        /// From 0xD9, this gives 0x26, then 0x13, then 0x13 XOR 0x10 = 0x03. A Guid not made by
        /// CreateDateGuid can decode to seconds outside the range FromUnixTimeSeconds accepts,
        /// which throws.
        /// </summary>
        private static DateTimeOffset? ReadDateGuid(Guid guid)
        {
            var bytes = guid.ToByteArray();
            var epoch = new byte[8];
            for (var i = 0; i < 8; i++)
            {
                var b = (byte)(bytes[i * 2 + 1] ^ 0xFF);
                b = (byte)((b >> i) | (b << (8 - i)));
                epoch[i] = (byte)(b ^ bytes[i * 2]);
            }
            var value = BitConverter.ToInt64(epoch, 0);
            var datetime = DateTimeOffset.FromUnixTimeSeconds(value);
            return datetime;
        }
    }
}
