/*
 * Describes the machine instance a license is bound to and derives two compact identifiers from
 * it. Format renders the instance as comma-separated Base64 fields, with user name and domain as
 * 8-character hashes. InstanceDataHelper folds the ID and name into a token, and GetInstanceIndex
 * maps that token to a slot under an InstancePolicy.
 */
using System;
using System.Linq;
using System.Text;
using static System.FormattableString;

namespace GARRITO
{
    internal class InstanceData
    {
        public string InstanceName { get; private set; }
        public Guid InstanceID { get; private set; }
        public string UserName { get; private set; }
        public string UserDomain { get; private set; }
        public string OSVersion { get; private set; }
        public string ExtraData { get; private set; }

        public InstanceData(string instanceName, Guid instanceID, string userName,
            string userDomain, string osVersion, string extraData = "")
        {
            InstanceName = instanceName;
            InstanceID = instanceID;
            UserName = userName;
            UserDomain = userDomain;
            OSVersion = osVersion;
            ExtraData = extraData;
        }

        public string Format()
        {
            // Shortens the OS prefix to keep the encoded field small. A null OSVersion or
            // ExtraData becomes an empty field through ToBase64.
            var osVersion = OSVersion?.Replace("Microsoft Windows NT", "Win");
            return Invariant($"{Crypto.ToBase64(InstanceName)},{Crypto.ToBase64(InstanceID.ToByteArray())},{Crypto.Hash(UserName, 8)},{Crypto.Hash(UserDomain, 8)},{Crypto.ToBase64(osVersion)},{Crypto.ToBase64(ExtraData)}");
        }
    }

    static class InstanceDataHelper
    {
        public static int GetInstanceToken(this InstanceData instance)
        {
            return GetInstanceToken(instance.InstanceID, instance.InstanceName);
        }

        /// <summary>
        /// Folds the 16 GUID bytes and then the UTF-8 name bytes into token by shifting left and
        /// XORing in each byte. Whenever token reaches 997 it is reduced modulo 997, so after the
        /// final +2 the token lies in 2..998 and GetInstanceIndex accepts it.
        /// </summary>
        public static int GetInstanceToken(Guid instanceId, string instanceName)
        {
            var token = 0;
            var bytes = instanceId.ToByteArray().Concat(Encoding.UTF8.GetBytes(instanceName));
            foreach (var b in bytes)
            {
                token <<= 1;
                token ^= b;
                if (token >= 997)
                {
                    token %= 997;
                }
            }
            token += 2;
            return token;
        }

        /// <summary>
        /// Tokens outside 1..999 go to slot 0. Otherwise n is the numeric value of policy, and 500
        /// with n 7 gives (71 + 3) % 7 = 4.
        /// </summary>
        public static int GetInstanceIndex(int instanceToken, InstancePolicy policy)
        {
            if (instanceToken <= 0 || instanceToken >= 1000)
                return 0;
            var n = (int)policy;
            return (instanceToken / n + instanceToken % n) % n;
        }
    }
}
