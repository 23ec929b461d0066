/*
 * Wraps one signed license string and works out its state on demand. The native data has the form
 * "body;signature". Parse checks the RSA signature over the body, then ParseCore splits the body
 * into 11 Base64 fields. Every property parses and verifies again, and nothing is cached.
 * VerifyLicense combines the product match, a machine check and the days-left count into an
 * ActivationState and display text.
 */
using System;
using System.Text;
using GrapeCity.Common;
using System.Globalization;
using System.Reflection;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal class ProductLicense<TProduct> : LicenseBase<TProduct>
		where TProduct : LicenseProduct, new()
	{
		public ProductLicense(string nativeData, bool runtime, DateTime basedate)
		{
			NativeData = nativeData;
			IsRuntime = runtime;
			BaseDate = basedate;
		}

		public string NativeData { get; private set; }

		public bool IsRuntime { get; private set; }

		public DateTime BaseDate { get; private set; }

		public ActivationState State
		{
			get
			{
				VerifyLicense(out ActivationState state, out string str);
				return state;
			}
		}

		public bool IsValid
		{
			get
			{
				return State == GrapeCity.Common.ActivationState.ProductActivated;
			}
		}

		public string LicenseText
		{
			get
			{
				VerifyLicense(out ActivationState state, out string str);
				return str;
			}
		}

		private LicenseData InnerData
		{
			get
			{
				// This returns null for empty, malformed or wrongly signed data and for another
				// product's license, so callers must check for null.
				var data = Parse(NativeData);
				if (data == null)
					return null;

				if (data.ProductCode != Product.Guid)
					return null;

				return data;
			}
		}

		public bool Trial
		{
			get
			{
				return InnerData.Trial;
			}
		}

		public string Edition
		{
			get 
			{
				if (InnerData != null)
					return InnerData.Edition;

				return string.Empty;
			}
		}

		public string Features
		{
			get 
			{
				if (InnerData != null)
					return InnerData.Features;

				return string.Empty;
			}
		}

		public string Domains
		{
			get 
			{
				if (InnerData != null)
					return InnerData.Domains;

				return string.Empty;
			}
		}

		public TProduct Product 
		{
			get
			{
				return Activator.CreateInstance<TProduct>();
			}
		}

		public string SerialKey
		{
			get
			{
				if (InnerData != null)
					return InnerData.SerialKey;
				return string.Empty;
			}
		}

		public string MachineName
		{
			get
			{
				if (InnerData == null)
					return string.Empty;

				// Unlimited licenses report the current machine instead of the stored name.
				if (InnerData.Unlimited)
					return Environment.MachineName;

				return InnerData.MachineName;
			}
		}

		private static LicenseData Parse(string key)
		{
			if (string.IsNullOrEmpty(key))
				return null;

			var items = key.Split(';');
			if (items.Length != 2)
				return null;

			// The signature is checked before any field is parsed, so altered text yields null.
			if (!LicenseCrypto.VerifySign(items[0], items[1]))
				return null;

			LicenseData data = null;
			// Any parse failure, such as a bad GUID, bool or integer, becomes a null result.
			try
			{
				data = ParseCore(items[0]);
			}
			catch
			{
			}

			return data;
		}

		private static LicenseData ParseCore(string text)
		{
			if (string.IsNullOrEmpty(text))
				return null;

			// The field order is: product GUID, serial, machine, unlimited flag, activation day,
			// trial flag, design-time days, runtime days, edition, features and domains.
			var items = text.Split(',');
			if (items.Length != 11)
				return null;

			return new LicenseData
			{
				ProductCode = Guid.Parse(ConvertValue(items[0])),
				SerialKey = ConvertValue(items[1]),
				MachineName = ConvertValue(items[2]),
				Unlimited = bool.Parse(ConvertValue(items[3])),
				ActivationDate = int.Parse(ConvertValue(items[4]), CultureInfo.InvariantCulture),
				Trial = bool.Parse(ConvertValue(items[5])),
				DesignTimeLeft = int.Parse(ConvertValue(items[6]), CultureInfo.InvariantCulture),
				RunTimeLeft = int.Parse(ConvertValue(items[7]), CultureInfo.InvariantCulture),
				Edition = ConvertValue(items[8]),
				Features = ConvertValue(items[9]),
				Domains = ConvertValue(items[10])
			};
		}

		private static string ConvertValue(string value)
		{
			if (string.IsNullOrEmpty(value))
				return string.Empty;

			return Encoding.UTF8.GetString(LicenseCrypto.FromBase64(value));
		}

		private static int GetLeftDays(DateTime baseDate, int left)
		{
			// The sign of left picks the rule: 0 means no limit and gives int.MaxValue, a positive
			// value is an absolute day number from the ConvertDate epoch, and a negative value is
			// a length counted from baseDate. A baseDate more than one day ahead returns -1. For
			// example, left -30 with baseDate ten days ago gives 20.
			if (left == 0)
				return int.MaxValue;

			if (baseDate > DateTime.Today.AddDays(1))
				return -1;

			if (left > 0)
				return (ConvertDate(left) - DateTime.Today).Days;

			return (baseDate + TimeSpan.FromDays(-left) - DateTime.Today).Days;
		}

		private static DateTime ConvertDate(int days)
		{
			return new DateTime(2000, 1, 1) + TimeSpan.FromDays(days);
		}

		public int GetLeftDays()
		{
			var license = InnerData;
			if (license == null)
				return -1;

			// A runtime license counts from the stored base date, capped by the design-time
			// deadline; a design-time license counts from its activation day.
			var baseDate = IsRuntime ? GetRunTimeBaseDate(license) : GetDesignTimeBaseDate(license);
			return GetLeftDays(baseDate, IsRuntime ? license.RunTimeLeft : license.DesignTimeLeft);
		}

		private DateTime GetRunTimeBaseDate(LicenseData license)
		{
			// The earlier of BaseDate and the design-time deadline is used. An unlimited license,
			// or a DesignTimeLeft of 0, leaves the deadline at MaxValue, so BaseDate is used.
			DateTime basedate = BaseDate;

			var deadline = DateTime.MaxValue;
			if (!license.Unlimited)
			{
				if (license.DesignTimeLeft > 0)
					deadline = ConvertDate(license.DesignTimeLeft);
				else if (license.DesignTimeLeft < 0)
					deadline = ConvertDate(license.ActivationDate) + TimeSpan.FromDays(-license.DesignTimeLeft);
			}

			if (deadline > basedate)
				return basedate;

			return deadline;
		}

		private DateTime GetDesignTimeBaseDate(LicenseData license)
		{
			// For an unlimited license, a later stored BaseDate replaces the activation day, but
			// only when its year is below 2050.
			var basedate = ConvertDate(license.ActivationDate);
			if (license.Unlimited)
			{
				if (BaseDate > basedate)
				{
					if (BaseDate.Year < 2050)
						return BaseDate;
				}
			}

			return basedate;
		}

		public void VerifyLicense(out ActivationState state, out string license)
		{
			LicenseProduct product = Activator.CreateInstance<TProduct>();
			if (string.IsNullOrEmpty(NativeData))
			{
				state = ActivationState.NoLicense;
				license = "No License";
				return;
			}

			// Invalid is the default, so every early return below reports an invalid license.
			state = ActivationState.InvalidLicense;
			license = "Invalid License";

			var data = InnerData;
			if (data == null || data.ProductCode != product.Guid)
				return;

			// Machine binding applies only to design-time licenses that are not unlimited. A name
			// starting with "**" must continue with a one-hex-digit hash of the local machine
			// name; any other name must match exactly.
			if (!IsRuntime && !data.Unlimited)
			{
				if (data.MachineName.StartsWith("**"))
				{
					var hashedText = string.Format("**{0:X}", GetMachineNameHash());
					if (!data.MachineName.StartsWith(hashedText))
						return;
					//LicenseCompiler (lc.exe) requires the build mode.
					if (data.MachineName.EndsWith("-build"))
					{
						// A "-build" license is accepted only while the license compiler is the
						// entry assembly.
						if (!IsLicenseCompiling())
							return;
					}
				}
				else
				{
					if (data.MachineName != Environment.MachineName)
						return;
				}
			}

			// Negative days mean expired. int.MaxValue means no limit and drops the suffix, while
			// 12 gives " (12 days left)".
			var daysLeft = GetLeftDays();
			var expired = daysLeft < 0;
			var leftText = daysLeft == int.MaxValue ? "" : string.Format(CultureInfo.InvariantCulture, " ({0} days left)", daysLeft);
			if (data.Trial)
			{
				state = expired ? ActivationState.TrialExpired : ActivationState.TrialActivated;
				license = expired ? "Trial License, Expired" : ("Trial License, Activated" + leftText);
			}
			else
			{
				state = expired ? ActivationState.ProductExpired : ActivationState.ProductActivated;
				license = expired ? "Product License, Expired" : ("Product License, Activated" + leftText);
			}
		}

		private static int GetMachineNameHash()
		{
			// Each character is shifted by its position and XORed in, then the two low nibbles are
			// folded into one value from 0 to 15.
			var name = Environment.MachineName;

			short hash = 0;
			for (int i = 0; i < name.Length; i++)
			{
				short ch = (short)name[i];
				hash ^= (short)((ch << i) | (ch >> (16 - i)));
			}
			//Shorten hash size
			hash = (short)((hash >> 4 ^ hash) & 0xF);

			return hash;
		}

		private static bool IsLicenseCompiling()
		{
			// The result is true only when the entry assembly's full name starts with "lc" and
			// ends with the given public key token.
			var assembly = Assembly.GetEntryAssembly();
			if (assembly != null)
			{
				string name = assembly.FullName;
				if (name != null
					&& name.StartsWith("lc", StringComparison.OrdinalIgnoreCase)
					&& name.EndsWith("PublicKeyToken=b03f5f7f11d50a3a", StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		private class LicenseData
		{
			public Guid ProductCode;
			public string SerialKey;
			public string MachineName;
			public bool Unlimited;
			public int ActivationDate;
			public bool Trial;
			public int DesignTimeLeft;
			public int RunTimeLeft;
			public string Edition;
			public string Features;
			public string Domains;
		}
	}
}
