/*
 * Holds the fields of one activation request and flattens them into a single semicolon-separated
 * line that ActivationSigner then encrypts. The constructor stamps CreatedAt with the current UTC
 * time, so the timestamp reflects when the payload was built, not when it is serialized. Serialize
 * pulls in helpers from LicenseFormat and LicenseCrypto and the Serialize methods of the Addon and
 * License objects, so a change to any of their formats changes this line.
 */
using System;
using System.Text.Json.Nodes;

internal class ActivationPayload {
    public ActivationPayload(string scheme, int flags, string userName, Version version,
        ActivationRecord addon, Guid installId, LicenseKey license, JsonArray extras) {
        this.Scheme = scheme;
        this.Flags = flags;
        // Captured once here, so repeated Serialize calls reuse this time rather than the time of
        // each call.
        this.CreatedAt = DateTimeOffset.UtcNow;
        this.UserName = userName;
        this.Version = version;
        this.Addon = addon;
        this.InstallId = installId;
        this.License = license;
        this.Extras = extras;
    }

    public string Scheme {
        get; private set;
    }
    public DateTimeOffset CreatedAt {
        get; private set;
    }
    public int Flags {
        get; private set;
    }
    public string UserName {
        get; private set;
    }
    public Version Version {
        get; private set;
    }
    public ActivationRecord Addon {
        get; private set;
    }
    public Guid InstallId {
        get; private set;
    }
    public LicenseKey License {
        get; private set;
    }
    public JsonArray Extras {
        get; private set;
    }

    public string Serialize() {
        string key = this.UserName;
        // Normalize writes back only when the value passes its checks, so a name that is not
        // shaped like a key goes out unchanged; its result is ignored here. UserName must not be
        // null, since Normalize calls Replace on it.
        LicenseFormat.Normalize(ref key);

        // An empty install id leaves this field blank.
        string installIdString = "";
        if (this.InstallId != Guid.Empty) {
            installIdString = LicenseCrypto.ToBase64Url(this.InstallId.ToByteArray());
        }

        string extrasJson = "";
        if (this.Extras != null) {
            extrasJson = this.Extras.ToJsonString();
        }

        // A null Addon or License interpolates as empty text, and null Extras gives an empty
        // string that Base64UrlEncodeText returns unchanged, so absent parts still keep their
        // semicolon slots and there are always eight fields.
        return $"{this.Flags:X};{this.CreatedAt.ToUnixTimeSeconds():X};{key};{LicenseCrypto.PackVersion(this.Version):X};{installIdString}" +
            $";{this.Addon?.Serialize()};{this.License?.Serialize()};{LicenseCrypto.Base64UrlEncodeText(extrasJson)}";
    }
}
