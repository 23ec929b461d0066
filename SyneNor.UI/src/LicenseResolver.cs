using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Reads a stored licence text ("[schema;]key;machine;data;signature") into the record it holds
/// for a machine; every check that fails gives null.
/// </summary>
internal static class LicenseResolver
{
    /// <summary>
    /// The machine that stands for any machine in a licence.
    /// </summary>
    public static readonly HardwareFingerprint EmptyProfile = new HardwareFingerprint("**", new Guid("7AE31A64-9A6B-4AA6-A0D4-D7C4E1DFF977"), "*", "*", "", "");

    /// <summary>
    /// Gives the id of the machine an A1 licence key was issued for.
    /// </summary>
    public static Func<string, Guid> GuidResolver = null;

    const int A1Iterations = 100;
    const int A2Iterations = 1000;

    public static ActivationRecord Resolve(string text, Guid machineId, string productKey, string key = null)
    {
        if (string.IsNullOrEmpty(text))
        {
            return null;
        }
        var parts = text.Split(';');
        string schema = string.Empty, licenseKey = string.Empty, machine = string.Empty, data = string.Empty, signature = string.Empty;
        if (parts.Length == 4)
        {
            schema = "A1";
            licenseKey = parts[0];
            machine = parts[1];
            data = parts[2];
            signature = parts[3];
        }
        else if (parts.Length == 5)
        {
            schema = parts[0];
            licenseKey = parts[1];
            machine = parts[2];
            data = parts[3];
            signature = parts[4];
        }

        if (string.IsNullOrEmpty(key))
        {
            key = licenseKey;
        }
        else if (string.Compare(key, licenseKey, StringComparison.OrdinalIgnoreCase) != 0)
        {
            return null;
        }

        // The machine field is the first eight hex digits of the machine id: this machine's, or
        // the one that stands for any machine.
        ActivationRecord record = null;
        if (string.Compare(machineId.ToString("N").Substring(0, 8), machine, StringComparison.OrdinalIgnoreCase) == 0)
        {
            record = Read(data, signature, schema, machineId, productKey, key);
        }
        if (record == null && string.Compare(EmptyProfile.MachineId.ToString("N").Substring(0, 8), machine, StringComparison.OrdinalIgnoreCase) == 0)
        {
            record = Read(data, signature, schema, EmptyProfile.MachineId, EmptyProfile.ProductKey, key);
        }
        return record;
    }

    static ActivationRecord Read(string data, string signature, string schema, Guid machineId, string productKey, string key)
    {
        try
        {
            byte[] dataBytes = Base32.Decode(data), signatureBytes = Base32.Decode(signature);
            switch (schema)
            {
                case "A1":
                    return ReadA1(dataBytes, signatureBytes, machineId, key);
                case "A2":
                    return ReadA2(dataBytes, signatureBytes, machineId, key);
                case "L2":
                    return ReadL2(Encoding.UTF8.GetString(dataBytes), Encoding.UTF8.GetString(signatureBytes), machineId, productKey);
                default:
                    return null;
            }
        }
        catch
        {
        }
        return null;
    }

    /// <summary>
    /// Signed with the server's RSA key, encrypted for the machine the key was issued for.
    /// </summary>
    static ActivationRecord ReadA1(byte[] data, byte[] signature, Guid machineId, string key)
    {
        if (GuidResolver == null)
        {
            throw new InvalidOperationException();
        }
        Guid target = GuidResolver(key);
        if (CryptoUtil.VerifyRsa(data, signature))
        {
            return ActivationRecord.Parse(CryptoUtil.DecryptAesToString(data, key, target.ToString("N"), machineId, A1Iterations, HashAlgorithmName.SHA1));
        }
        return null;
    }

    /// <summary>
    /// Signed with the server's RSA key, encrypted for this machine.
    /// </summary>
    static ActivationRecord ReadA2(byte[] data, byte[] signature, Guid machineId, string key)
    {
        if (CryptoUtil.VerifyRsa(data, signature))
        {
            return ActivationRecord.Parse(CryptoUtil.DecryptAesToString(data, key, machineId.ToString("N"), machineId, A2Iterations, HashAlgorithmName.SHA256));
        }
        return null;
    }

    /// <summary>
    /// A licence from a local package: the package line and its token, checked by License.Verify.
    /// </summary>
    static ActivationRecord ReadL2(string packageLine, string token, Guid machineId, string productKey)
    {
        try
        {
            if (License.Verify("L2", packageLine, token, machineId, productKey, out var package) != StatusCode.None || package == null)
            {
                return null;
            }

            return new ActivationRecord()
            {
                Status = 0,
                IssuedAt = DateTimeOffset.Now,
                MachineId = package.LicenseId,
                ClientVersion = package.TargetVersion ?? CryptoUtil.UInt64ToVersion(0UL),
                ActivationKey = package.ProductName,
                ServerId = machineId,
                ProductKey = productKey,
                ProductGuid = package.ProductId,
                ExpiresAt = DateTimeOffset.Now,
                Flags = package.Terms,
                Email = package.OwnerName,
                ExtraData = package.OwnerContact ?? ""
            };
        }
        catch
        {
            return null;
        }
    }
}
