/// <summary>
/// Describes this machine as the licence server knows it.
/// </summary>
internal class HardwareFingerprint
{
    public string ProductKey { get; private set; }
    public Guid MachineId { get; private set; }
    public string Owner { get; private set; }
    public string Product { get; private set; }
    public string OsName { get; private set; }
    public string Notes { get; private set; }

    public HardwareFingerprint(string productKey, Guid machineId, string owner, string product, string osName, string notes = "")
    {
        this.ProductKey = productKey;
        this.MachineId = machineId;
        this.Owner = owner;
        this.Product = product;
        this.OsName = osName;
        this.Notes = notes;
    }

    /// <summary>
    /// The request form: name, id, hashed owner and product, system and notes, comma-separated.
    /// </summary>
    public string Serialize()
    {
        string osName = this.OsName;
        if (osName != null)
        {
            osName = osName.Replace("Microsoft Windows NT", "Win");
        }
        return FormattableString.Invariant($"{CryptoUtil.Base64Encode(ProductKey)},{CryptoUtil.Base64Encode(MachineId.ToByteArray())},{CryptoUtil.HashPrefix(Owner, 8)},{CryptoUtil.HashPrefix(Product, 8)},{CryptoUtil.Base64Encode(osName)},{CryptoUtil.Base64Encode(Notes)}");
    }
}
