/*
 * Represents a license tied to a build, recording the build time and machine. Its display key
 * prefers the base serial key, and a trial expires thirty days after the build date.
 */
using System;
namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
    internal sealed class BuildLicense : ProductLicense
    {
        private readonly DateTimeOffset _buildDate;
        private readonly string _buildMachine;
        private readonly string _displayName;
        public BuildLicense(LicenseInfo data, string nativeData, DateTimeOffset buildDate, string buildMachine) : base(data, nativeData)
        {
            _buildDate = buildDate;
            _buildMachine = buildMachine;
            var basedSerialKey = BasedSerialKey;
            // Falls back to the masked serial key when the license extra data holds no base key.
            _displayName = string.IsNullOrEmpty(basedSerialKey) ? SerialKey : basedSerialKey ;
        }
        public override string DisplayName
        {
            get { return _displayName; }
        }
        public DateTimeOffset BuildDate
        {
            get
            {
                return _buildDate;
            }
        }
        public string BuildMachine
        {
            get
            {
                return _buildMachine;
            }
        }
        public override DateTimeOffset? ExpiredDate
        {
            get
            {
                if (Trial)
                {
                    // A trial built on day 0 expires on day 30. If the build date lies in the
                    // future, the ordinary activation expiry is used instead. Non-trial licenses
                    // return null, which ProductLicense.State reads as never expiring.
                    var date = _buildDate;
                    if (date > DateTimeOffset.UtcNow)
                    {
                        return base.ExpiredDate;
                    }
                    return date.AddDays(30);
                }
                return null;
            }
        }
    }
}
