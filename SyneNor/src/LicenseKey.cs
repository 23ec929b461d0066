/*
 * Holds the product, machine, prefix, owner and contact of a license and renders them as one
 * comma-separated field for ActivationPayload. The two-argument constructor fills both ids with
 * Guid.Empty and the prefix with an empty string.
 */
using System;

internal class LicenseKey {
    public LicenseKey(string owner, string contact)
        : this(Guid.Empty, Guid.Empty, string.Empty, owner, contact) {
    }

    public LicenseKey(Guid productId, Guid machineId, string prefix, string owner, string contact) {
        this.ProductId = productId;
        this.MachineId = machineId;
        this.Prefix = prefix;
        this.Owner = owner;
        this.Contact = contact;
    }

    public Guid ProductId {
        get; private set;
    }
    public Guid MachineId {
        get; private set;
    }
    public string Prefix {
        get; private set;
    }
    public string Owner {
        get; private set;
    }
    public string Contact {
        get; private set;
    }

    /// <summary>
    /// Each Guid becomes 22 characters of unpadded Base64 from its 16 bytes and the prefix is
    /// Base64 text too, while Owner and Contact are inserted as they are; Invariant keeps the
    /// formatting independent of the current culture.
    /// </summary>
    public string Serialize() {
        return System.FormattableString.Invariant(
            $"{LicenseCrypto.ToBase64Url(this.ProductId.ToByteArray())},{LicenseCrypto.ToBase64Url(this.MachineId.ToByteArray())},{LicenseCrypto.Base64UrlEncodeText(this.Prefix)},{this.Owner},{this.Contact}");
    }
}
