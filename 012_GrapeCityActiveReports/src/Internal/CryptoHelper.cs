/*
 * Encrypts strings to Base64 text and decrypts them back with a Rijndael or TripleDES algorithm
 * chosen by mode, using one key and IV held in static fields. It also offers HTTP helpers: one
 * detects http or https paths, and one downloads a URL fully into memory with a timeout. A third
 * helper checks whether a database command's type comes from the same assembly as a configured
 * data provider. Decrypt only reverses Encrypt when both calls pass the same mode.
 */
using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class CryptoHelper
    {
        internal static string Encrypt(Data.CryptoMode mode, string text)
        {
            using (var ms = new System.IO.MemoryStream())
            {
                using (var alg = CreateAlgorithm(mode))
                {
                    using (var cs = new System.Security.Cryptography.CryptoStream(
                        ms, alg.CreateEncryptor(Key, IV),
                        System.Security.Cryptography.CryptoStreamMode.Write))
                    {
                        // Disposing the writer flushes the final padded block through the
                        // CryptoStream into ms, so the Base64 text is built only after this using
                        // ends.
                        using (var sw = new System.IO.StreamWriter(cs))
                            sw.Write(text);
                        // MemoryStream.ToArray still returns the bytes even though ms was closed
                        // through the crypto stream.
                        return Convert.ToBase64String(ms.ToArray());
                    }
                }
            }
        }

        internal static string Decrypt(Data.CryptoMode mode, string text)
        {
            // The text must be Base64 as produced by Encrypt, otherwise FromBase64String throws a
            // FormatException.
            using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(text)))
            {
                using (var alg = CreateAlgorithm(mode))
                {
                    using (var cs = new System.Security.Cryptography.CryptoStream(
                        ms, alg.CreateDecryptor(Key, IV),
                        System.Security.Cryptography.CryptoStreamMode.Read))
                    {
                        using (var sr = new System.IO.StreamReader(cs))
                            return sr.ReadToEnd();
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new instance on each call, and the caller disposes it. Any mode other than the
        /// two handled cases throws InvalidEnumArgumentException.
        /// </summary>
        private static System.Security.Cryptography.SymmetricAlgorithm CreateAlgorithm(Data.CryptoMode mode)
        {
            switch (mode)
            {
                case Data.CryptoMode.Rijndael:
                    return new System.Security.Cryptography.RijndaelManaged();
                case Data.CryptoMode.TripleDes:
                    return new System.Security.Cryptography.TripleDESCryptoServiceProvider();
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException("Unknown crypto mode");
            }
        }

        /// <summary>
        /// Every Encrypt and Decrypt call shares these bytes. Their lengths must suit the chosen
        /// algorithm's block and key sizes, or creating the transform throws.
        /// </summary>
        private static readonly byte[] IV = System.Text.Encoding.ASCII.GetBytes("IV_PLACEHOLDER__");
        private static readonly byte[] Key = System.Text.Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_");
    }

    internal static class WebRequestHelper
    {
        /// <summary>
        /// The provider's AssemblyQualifiedName is used first. When it is null, the name comes from
        /// the default provider table, looked up by invariant name. Assemblies are compared by
        /// reference.
        /// </summary>
        public static bool IsFromAssemblyOf(this System.Data.IDbCommand command,
            Configuration.DataProviderInfo dataProvider)
        {
            var commandAssembly = command.GetType().Assembly;

            var typeName = dataProvider.AssemblyQualifiedName;
            if (typeName == null &&
                DataProviderDefaults.GetDefaultAndAdditionalDataProviders().TryGetValue(
                    dataProvider.InvariantName, out var dp))
                typeName = dp.AssemblyQualifiedName;
            // Because throwOnError is true, an unresolvable or null type name throws here instead
            // of making the method return false.
            var providerAssembly = System.Type.GetType(typeName, true).Assembly;

            return commandAssembly == providerAssembly;
        }

        public static bool IsWebRequest(string path)
        {
            if (!Uri.TryCreate(path, UriKind.Absolute, out var uri))
                return false;

            return uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
        }

        private const int DefaultWebRequestTimeoutSeconds = 300;

        public static System.IO.Stream GetWebStream(string url, int timeout = 0)
        {
            using (var httpClient = new System.Net.Http.HttpClient())
            {
                System.Threading.Tasks.Task<System.Net.Http.HttpResponseMessage> getTask = null;
                try
                {
                    // A timeout of zero or less falls back to 300 seconds.
                    httpClient.Timeout = TimeSpan.FromSeconds(timeout > 0 ? timeout : DefaultWebRequestTimeoutSeconds);
                    getTask = httpClient.GetAsync(url);
                    using (var response = getTask.GetAwaiter().GetResult())
                    {
                        // Any non-success status code makes the method return null instead of
                        // throwing.
                        if (!response.IsSuccessStatusCode)
                            return null;

                        // The body is buffered in memory so the caller can read it after the
                        // response and client are disposed. Position is reset to zero so reading
                        // starts at the first byte.
                        var result = new System.IO.MemoryStream();
                        using (var responseStream = response.Content.ReadAsStreamAsync().GetAwaiter().GetResult())
                        {
                            responseStream.CopyTo(result);
                            result.Position = 0;
                            return result;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A cancellation tied to getTask, whether thrown directly or as an inner
                    // exception, counts as a timeout, and so does a RequestCanceled WebException.
                    // Both get a timeout message, while other failures are wrapped with their own
                    // message.
                    var tce = ex as System.Threading.Tasks.TaskCanceledException ??
                              ex.InnerException as System.Threading.Tasks.TaskCanceledException;
                    if (tce != null && getTask != null && tce.Task == getTask ||
                        ex.InnerException is System.Net.WebException webEx &&
                        webEx.Status == System.Net.WebExceptionStatus.RequestCanceled)
                    {
                        throw new System.Data.DataException("Data cannot be read. The operation has timed out", ex);
                    }
                    throw new System.Data.DataException("Data cannot be read. " + ex.Message, ex);
                }
            }
        }
    }
}
