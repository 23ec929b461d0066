/*
 * Provides the user-facing text for the UI and the command-line output in English, Japanese and
 * Chinese, chosen by one static Language setting. GetString maps that setting to one of three
 * key/value tables. If the key is missing there it tries the English table, and if it is missing
 * there too it returns the key itself. The params overload passes that result to string.Format.
 * GetExpirationText turns a product item's expiry numbers into one of four expiration texts
 * through the formatted lookup. GetStatusMessage turns a StatusCode into a message through one of
 * three switch expressions chosen by the same setting. Language is read at every call and no
 * lookup here caches a result, so set it before any text is fetched.
 */
using System.Collections.Generic;

namespace SyneNor
{
    ///<summary>
    /// Strings Resource 
    /// </summary>
    public static class StringResources
    {
        /// <summary>
        /// Backing store for Language. Until something assigns it, it holds the enum's default
        /// value. Every lookup here treats any value other than MES_JP and GC_CN as English.
        /// </summary>
        private static SRLanguage language;
        /// <summary>
        /// A plain static with no validation or locking. One assignment changes the language for
        /// every later GetString and GetStatusMessage call in the process. A value outside the
        /// named members is accepted and lands on the English branches.
        /// </summary>
        public static SRLanguage Language { get => language; set => language = value; }

        //Dynamic Get
        public static string GetString(string key)
        {
            string ret = string.Empty;
            // The table is picked again on every call from the current Language: MES_JP and GC_CN
            // get their own tables, and every other value, including undefined enum values, reads
            // ENResources. The tables are built with the default string comparer, so keys are
            // case-sensitive: "title_app" does not find "Title_App" and ends up returned as-is.
            Dictionary<string, string> dict = Language switch
            {
                SRLanguage.MES_JP => JPResources,
                SRLanguage.GC_CN => CNResources,
                _ => ENResources,
            };
            // A null key makes TryGetValue throw ArgumentNullException here, before either
            // fallback runs. On success ret holds the stored value.
            if (dict.TryGetValue(key, out ret))
            {
                // An entry that exists is returned even when its value is empty, so
                // "Label_InputOldKey" yields an empty string rather than its key name. Likewise, a
                // JP or CN entry whose value is English text is returned unchanged, because the
                // fallback is triggered only by a missing key, never by the content of a value.
                return ret;
            }
            //Falls back to English if the key does not exist in the current language
            else if (ENResources.TryGetValue(key, out ret))
            {
                // Reached only when the chosen table lacks the key; under English it repeats the
                // first lookup and fails the same way. Example: with Language set to MES_JP,
                // JPResources has no "Output_DeactivateForceSuccess", so this branch returns the
                // English "License removed from local machine".
                return ret;
            }
            // Last resort: the key comes back unchanged instead of null or an exception. A key
            // missing from every table therefore shows on screen as its own name, e.g.
            // GetString("Foo") returns "Foo", and callers never receive null from GetString.
            return key;
        }

        /// <summary>
        /// Replacement for string.Format
        /// Get a string from resource, then use string.Format to inject values
        /// </summary>
        /// <param name="key">the key of string in resources file</param>
        /// <param name="values">values should be injected</param>
        /// <returns>the formatted string</returns>
        public static string GetString(string key, params object[] values)
        {
            // The plain lookup and its fallbacks run first, and the result becomes the format
            // string. string.Format uses the current thread culture, not Language, so "{0:d}"
            // prints a date in that culture's short pattern. Each placeholder needs a value:
            // "License_ExpirationWithDate" takes two, and passing one throws FormatException. If
            // the key is found nowhere, the key itself is parsed as the format. A call with only a
            // key binds to the one-argument overload, not here.
            return string.Format(GetString(key), values);
        }
        /// <summary>
        /// Extension on ProductListItem that picks one expiration text. The checks run in order and
        /// the first match wins: no key, then no expiry, then days remaining, then inside grace,
        /// then expired. Traces: DaysUntilExpiry 5 gives "date, 5 day(s) remaining", and 0 still
        /// counts as remaining. With GraceDays 7, DaysUntilExpiry -3 gives a sum of 4 and the grace
        /// text, -7 gives 0 and still grace, and -10 gives -3 and the expired text.
        /// </summary>
        internal static string GetExpirationText(this ProductListItem key)
        {
            // A zero-length key returns an empty string before any expiry field is read. An item
            // without a key therefore shows no expiration text at all, whatever its dates say.
            if (key.LicenseKey.Length == 0)
            {
                return string.Empty;
            }
            // A null DaysUntilExpiry means the item does not expire and gets the "never" text.
            // This check must stay ahead of the numeric ones: with null, both later comparisons
            // are false and the item would fall through to the expired text.
            if (key.DaysUntilExpiry is null)
            {
                return GetString("License_ExpirationNever");
            }
            // Zero or more days left. ExpiresAt fills {0:d} and the day count fills {1} in every
            // language table, so the arguments must stay in that order: date first, days second.
            if (key.DaysUntilExpiry >= 0)
            {
                return GetString("License_ExpirationWithDate", key.ExpiresAt, key.DaysUntilExpiry);
            }
            // DaysUntilExpiry is negative here, and adding GraceDays measures how far past expiry
            // the item is against its grace length. A sum of exactly zero is still inside grace;
            // below zero is not.
            if (key.GraceDays + key.DaysUntilExpiry >= 0)
            {
                // Passes GraceDays, the full grace length, not the days left in it. With
                // DaysUntilExpiry -3 and GraceDays 7 the text reads "date, 7 day(s) grace", not 4.
                return GetString("License_ExpirationGrace", key.ExpiresAt, key.GraceDays);
            }
            // Past both expiry and grace, so only the date is passed, filling {0:d} in each
            // table's expired text.
            return GetString("License_ExpirationExpired", key.ExpiresAt);
        }

        /// <summary>
        /// Chooses one of three switch functions by Language, using the same mapping as GetString:
        /// GC_CN to Chinese, MES_JP to Japanese, anything else to English. Unlike GetString there
        /// is no per-entry fallback to English. Each switch ends in its own discard arm, so an
        /// unlisted code yields that language's unknown-error text rather than an English one.
        /// </summary>
        internal static string GetStatusMessage(StatusCode code)
        {
            if (Language == SRLanguage.GC_CN)
            {
                return GetStringCN(code);
            }
            else if (Language == SRLanguage.MES_JP)
            {
                return GetStringJP(code);
            }
            else
            {
                return GetStringEN(code);
            }
        }

        /// <summary>
        /// Each text starts with a category and the numeric code in parentheses, and some add
        /// guidance lines joined with "\r\n" for multi-line display. Code65535 and any unlisted
        /// value both read "Unknown Error (-1)". A new StatusCode member needs an arm here and in
        /// the other two switches, or all three fall to the unknown text.
        /// </summary>
        private static string GetStringEN(StatusCode code)
        {
            // The discard arm makes the switch total, so it never throws for an unexpected enum
            // value. The text is chosen by the enum member alone, and the number printed in the
            // text is written into each string by hand.
            return code switch
            {
                StatusCode.None => "OK",
                StatusCode.Code1000 => "Request Error (1000)",
                StatusCode.Code1001 => "Request Error, Invalid Data Format (1001)",
                StatusCode.Code1002 => "Request Error, Invalid Data Format (1002)",
                StatusCode.Code1003 => "Request Error, Invalid Date (1003)\r\nVerify that the system date is correct.",
                StatusCode.Code1004 => "Request Error, Invalid Key (1004)\r\nVerify that your serial key is correct and try again.",
                StatusCode.Code1005 => "Request Error, Invalid Data Format (1005)",
                StatusCode.Code1006 => "Request Error, Invalid Data Format (1006)",
                StatusCode.Code1007 => "Request Error, Invalid Activation (1007)\r\nThe activation status on the client does not match the status on the license server.\r\nActivate the serial key again to re-sync the client with the server to help resolve the issue.",
                StatusCode.Code1008 => "Request Error, Invalid Data Format (1008)",
                StatusCode.Code1009 => "Request Error, Invalid Key (1009)\r\nDeactivate your license first and then try the activation again.",
                StatusCode.Code2000 => "Response Error (2000)",
                StatusCode.Code2001 => "Response Error (2001)",
                StatusCode.Code2002 => "Response Error (2002)",
                StatusCode.Code2003 => "Response Error (2003)\r\nThe response has expired.",
                StatusCode.Code2004 => "Response Error (2004)\r\nThe response has expired.",
                StatusCode.Code3000 => "License Error (3000)",
                StatusCode.Code3001 => "License Error (3001)\r\nThe serial key is disabled.",
                StatusCode.Code3002 => "License Error (3002)\r\nThe serial key has expired.",
                StatusCode.Code3003 => "License Error (3003)\r\nThe serial key is not valid for the target product version.",
                StatusCode.Code3004 => "License Error (3004)\r\nThe serial key is not valid for the target product version.",
                StatusCode.Code4000 => "Operation Failed (4000)",
                StatusCode.Code4001 => "Operation Failed (4001)\r\nOffline operation is not allowed with this key.",
                StatusCode.Code4002 => "Operation Failed (4002)\r\nDeactivation is not allowed with this key.",
                StatusCode.Code4003 => "Operation Failed (4003)\r\nThe license has reached the maximum concurrent activation limit.\r\nThe license must be deactivated on another machine before attempting activation.",
                StatusCode.Code4004 => "Operation Failed (4004)\r\nThe license has exceeded the activation limit.\r\nPlease Try again after 24 hours.",
                StatusCode.Code5000 => "Server Error (5000)",
                StatusCode.Code5001 => "Server Error (5001)",
                StatusCode.Code5002 => "Server Error (5002)",
                StatusCode.Code6000 => "Migration Error (6000)\r\nThere was an error with the migration of the current license data to the latest version.\r\nPlease contact support.",
                StatusCode.Code6001 => "Migration Error (6001)\r\nVerify that your serial key is correct and try again.\r\nIf this issue persists, please contact support.",
                StatusCode.Code6002 => "Migration Error (6002)\r\nThere was an error with the migration of the current license data to the latest version.\r\nPlease contact support.",
                StatusCode.Code6003 => "Migration Error (6003)\r\nThere was an error with the migration of the current license data to the latest version.\r\nPlease contact support.",
                StatusCode.Code6004 => "Migration Error (6004)\r\nThere was an error with the migration of the current license data to the latest version.\r\nPlease contact support.",
                StatusCode.Code7000 => "Local Package Error (7000)\r\nEncountered an exception reading the local package. Please contact support.",
                StatusCode.Code7001 => "Local Package Error, Invalid File (7001)\r\nCannot find the local package at the specified path. Please verify the path and filename.",
                StatusCode.Code7002 => "Local Package Error, Invalid Schema (7002)\r\nThe schema of the local package is invalid. The file may be broken.",
                StatusCode.Code7003 => "Local Package Error, Invalid Key (7003)\r\nThe serial key format is incorrect or does not match the local package. Please re-enter the serial key.",
                StatusCode.Code7004 => "Local Package Error, Invalid Password (7004)\r\nThe password format is incorrect or does not match the local package. Please verify your password.",
                StatusCode.Code7005 => "Local Package Error, Invalid Date (7005)\r\nThe system date is incorrect or does not match the local package.",
                StatusCode.Code7006 => "Local Package Error, Invalid License (7006)\r\nThe product license is incorrect or does not match the current machine.",
                StatusCode.Code65535 => "Unknown Error (-1)",
                _ => "Unknown Error (-1)",
            };
        }

        /// <summary>
        /// Japanese texts, mirroring the English switch arm for arm with the same codes in
        /// parentheses and the same "\r\n" breaks. The discard arm covers any code not listed.
        /// </summary>
        private static string GetStringJP(StatusCode code)
        {
            return code switch
            {
                StatusCode.None => "OK",
                StatusCode.Code1000 => "リクエストエラー (1000)",
                StatusCode.Code1001 => "リクエストエラー：無効なデータ形式です (1001)",
                StatusCode.Code1002 => "リクエストエラー：無効なデータ形式です (1002)",
                StatusCode.Code1003 => "リクエストエラー：無効な日付です (1003)\r\nシステムの日付が正しいことを確認してください。",
                StatusCode.Code1004 => "リクエストエラー：無効なプロダクトキーです (1004)\r\nプロダクトキーが正しいことを確認し、再度お試しください。",
                StatusCode.Code1005 => "リクエストエラー：無効なデータ形式です (1005)",
                StatusCode.Code1006 => "リクエストエラー：無効なデータ形式です (1006)",
                StatusCode.Code1007 => "リクエストエラー：無効な認証です (1007)\r\nクライアントの認証状態がライセンスサーバーの状態と一致しません。\r\nプロダクトキーを再度認証しクラアントとサーバーの再同期を行うことで、問題が解決する場合があります。",
                StatusCode.Code1008 => "リクエストエラー：無効なデータ形式です (1008)",
                StatusCode.Code1009 => "リクエストエラー：無効なプロダクトキーです (1009)\r\nライセンスを認証解除してから、再度ライセンスの認証を行ってください。",
                StatusCode.Code2000 => "応答エラー (2000)",
                StatusCode.Code2001 => "応答エラー (2001)",
                StatusCode.Code2002 => "応答エラー (2002)",
                StatusCode.Code2003 => "応答エラー (2003)\r\n応答の有効期限が切れました。",
                StatusCode.Code2004 => "応答エラー (2004)\r\n応答の有効期限が切れました。",
                StatusCode.Code3000 => "ライセンスエラー (3000)",
                StatusCode.Code3001 => "ライセンスエラー (3001)\r\nプロダクトキーは無効化されています。",
                StatusCode.Code3002 => "ライセンスエラー (3002)\r\nプロダクトキーの有効期限が切れています。",
                StatusCode.Code3003 => "ライセンスエラー (3003)\r\nプロダクトキーは対象製品のバージョンでは無効です。",
                StatusCode.Code3004 => "ライセンスエラー (3004)\r\nプロダクトキーは対象製品のバージョンでは無効です。",
                StatusCode.Code4000 => "操作失敗 (4000)",
                StatusCode.Code4001 => "操作失敗 (4001)\r\nこのプロダクトキーではオフライン操作は許可されていません。",
                StatusCode.Code4002 => "操作失敗 (4002)\r\nこのプロダクトキーでは認証解除は許可されていません。",
                StatusCode.Code4003 => "操作失敗 (4003)\r\nライセンスの同時認証台数の上限に達しました。\r\n認証を行う前に、別のデバイスでライセンスを認証解除する必要があります。",
                StatusCode.Code4004 => "操作失敗 (4004)\r\nライセンスの認証頻度制限を超えました。\r\n24時間後にもう一度お試しください。",
                StatusCode.Code5000 => "サーバーエラー (5000)",
                StatusCode.Code5001 => "サーバーエラー (5001)",
                StatusCode.Code5002 => "サーバーエラー (5002)",
                StatusCode.Code6000 => "移行エラー (6000)\r\n現在のライセンスデータを最新バージョンに移行する際にエラーが発生しました。\r\nサポートにお問い合わせください。",
                StatusCode.Code6001 => "移行エラー (6001)\r\nプロダクトキーが正しいことを確認し、再度お試しください。\r\n問題が解決しない場合は、サポートにお問い合わせください。",
                StatusCode.Code6002 => "移行エラー (6002)\r\n現在のライセンスデータを最新バージョンに移行する際にエラーが発生しました。\r\nサポートにお問い合わせください。",
                StatusCode.Code6003 => "移行エラー (6003)\r\n現在のライセンスデータを最新バージョンに移行する際にエラーが発生しました。\r\nサポートにお問い合わせください。",
                StatusCode.Code6004 => "移行エラー (6004)\r\n現在のライセンスデータを最新バージョンに移行する際にエラーが発生しました。\r\nサポートにお問い合わせください。",
                StatusCode.Code7000 => "ローカルパッケージエラー (7000)\r\nローカルパッケージの読み込み中に例外が発生しました。サポートにお問い合わせください。",
                StatusCode.Code7001 => "ローカルパッケージエラー、無効なファイル (7001)\r\n指定されたパスにローカルパッケージが見つかりません。パスとファイル名を確認してください。",
                StatusCode.Code7002 => "ローカルパッケージエラー、無効なスキーマ (7002)\r\nローカルパッケージのスキーマが無効です。ファイルが破損している可能性があります。",
                StatusCode.Code7003 => "ローカルパッケージエラー、無効なキー (7003)\r\nプロダクトキーの形式が正しくないか、ローカルパッケージと一致しません。プロダクトキーを再度入力してください。",
                StatusCode.Code7004 => "ローカルパッケージエラー、無効なパスワード (7004)\r\nパスワードの形式が正しくないか、ローカルパッケージと一致しません。パスワードを確認してください。",
                StatusCode.Code7005 => "ローカルパッケージエラー、無効な日付 (7005)\r\nシステムの日付が正しくないか、ローカルパッケージと一致しません。",
                StatusCode.Code7006 => "ローカルパッケージエラー、無効なライセンス (7006)\r\n製品ライセンスが正しくないか、現在のデバイスと一致しません。",
                StatusCode.Code65535 => "不明なエラー (-1)",
                _ => "不明なエラー (-1)",
            };
        }

        /// <summary>
        /// Chinese texts with the same arms as the other two switches. For Code7000 to Code7006
        /// each text is only a one-line title with the code in full-width parentheses, without the
        /// guidance line the English and Japanese versions carry.
        /// </summary>
        private static string GetStringCN(StatusCode code)
        {
            return code switch
            {
                StatusCode.None => "成功",
                StatusCode.Code1000 => "请求错误 (1000)",
                StatusCode.Code1001 => "请求错误，无效的数据格式 (1001)",
                StatusCode.Code1002 => "请求错误，无效的数据格式 (1002)",
                StatusCode.Code1003 => "请求错误，无效的日期 (1003)\r\n请检查您的系统时间并重试。",
                StatusCode.Code1004 => "请求错误，无效的授权码 (1004)\r\n请检查您的授权码并重试。",
                StatusCode.Code1005 => "请求错误，无效的数据格式 (1005)",
                StatusCode.Code1006 => "请求错误，无效的数据格式 (1006)",
                StatusCode.Code1007 => "请求错误，无效的激活状态 (1007)\r\n客户端激活状态和授权激活服务器记录的信息不一致。\r\n请尝试重新激活原授权码，然后再试。",
                StatusCode.Code1008 => "请求错误，无效的数据格式 (1008)",
                StatusCode.Code1009 => "请求错误，无效的授权码 (1009)\r\n请尝试反激活原有的授权，然后重新激活。",
                StatusCode.Code2000 => "返回数据错误 (2000)",
                StatusCode.Code2001 => "返回数据错误 (2001)",
                StatusCode.Code2002 => "返回数据错误 (2002)",
                StatusCode.Code2003 => "返回数据错误 (2003)\r\n数据已失效。",
                StatusCode.Code2004 => "返回数据错误 (2004)\r\n数据已失效。",
                StatusCode.Code3000 => "授权信息错误 (3000)",
                StatusCode.Code3001 => "授权信息错误 (3001)\r\n该授权码已被禁用。",
                StatusCode.Code3002 => "授权信息错误 (3002)\r\n该授权码已过期。",
                StatusCode.Code3003 => "授权信息错误 (3003)\r\n该授权码不可用于产品当前版本。",
                StatusCode.Code3004 => "授权信息错误 (3004)\r\n该授权码不可用于产品当前版本。",
                StatusCode.Code4000 => "操作失败 (4000)",
                StatusCode.Code4001 => "操作失败 (4001)\r\n当前授权码不可用于离线激活。",
                StatusCode.Code4002 => "操作失败 (4002)\r\n当前授权码不可用于反激活。",
                StatusCode.Code4003 => "操作失败 (4003)\r\n当前授权码已超过可用数量。\r\n请从不再需要使用授权许可的机器上反激活此授权码，并再次尝试激活。",
                StatusCode.Code4004 => "操作失败 (4004)\r\n授权码在近期被频繁使用。\r\n请等待24小时再次尝试。",
                StatusCode.Code5000 => "服务器错误 (5000)",
                StatusCode.Code5001 => "服务器错误 (5001)",
                StatusCode.Code5002 => "服务器错误 (5002)",
                StatusCode.Code6000 => "迁移错误 (6000)\r\n在迁移现有授权码到最新版本时遇到问题。\r\n请联系我们。",
                StatusCode.Code6001 => "迁移错误 (6001)\r\n请求错误，无效的授权码。\r\n请检查您的授权码并重试。\r\n如果仍遇到问题，请联系我们。",
                StatusCode.Code6002 => "迁移错误 (6002)\r\n在迁移现有授权码到最新版本时遇到问题。\r\n请联系我们。",
                StatusCode.Code6003 => "迁移错误 (6003)\r\n在迁移现有授权码到最新版本时遇到问题。\r\n请联系我们。",
                StatusCode.Code6004 => "迁移错误 (6004)\r\n在迁移现有授权码到最新版本时遇到问题。\r\n请联系我们。",
                StatusCode.Code7000 => "本地激活包错误（7000）",
                StatusCode.Code7001 => "本地激活包错误，无效的文件（7001）",
                StatusCode.Code7002=> "本地激活包错误，无效的文件格式（7002）",
                StatusCode.Code7003 => "本地激活包错误，无效的激活码（7003）",
                StatusCode.Code7004 => "本地激活包错误，无效的激活密钥（7004）",
                StatusCode.Code7005 => "本地激活包错误，无效的日期（7005）",
                StatusCode.Code7006 => "本地激活包错误，无效的许可（7006）",
                StatusCode.Code65535 => "发生未知错误 (-1)",
                _ => "发生未知错误 (-1)",
            };
        }
        /// <summary>
        /// English table and the fallback for the other two, so any key a caller uses should exist
        /// here: a key missing from both the chosen table and this one comes back as its own name.
        /// The initializer calls Add, so a duplicate key throws ArgumentException during static
        /// initialization, which surfaces as TypeInitializationException on first use of
        /// StringResources. The field is public and mutable, so entries changed elsewhere are seen
        /// by later lookups. Values containing {0} or {1} must go through the formatted overload
        /// with that many values.
        /// </summary>
        public static Dictionary<string, string> ENResources = new()
        {
            //main
            { "Title_App", "SOLDENIX License Manager" },
            { "Title_Version", "Version: {0}" },
            { "Title_CopyRight", "© SOLDENIX inc. All rights reserved." },
            { "Button_ActivateKey", "Activate Serial Key" },
            { "Button_ImportLicense", "Import Offline License" },
            { "Link_Refresh", "Refresh" },
            { "Link_Deactivate", "Deactivate" },
            { "Link_ShowExpiredKeys", "Show Expired Keys" },
            { "Link_HideExpiredKeys", "Hide Expired Keys" },
            { "Label_State", "State" },
            { "Label_Edition", "Edition" },
            { "Label_Version", "Version" },
            { "Label_ExpiredDate", "Expiration" },
            { "Placeholder_NoProduct", "No product" },
            { "Placeholder_NoLicense", "No license" },
            { "Text_UnknownProduct", "(Unknown Product)" },
            { "Header_AppSettings", "Settings" },

            { "Header_Activation", "Activation" },
            { "Label_InputSerialKey", "Serial Key" },
            { "Text_SerialKeyTip", "e.g. 'Prefix-0000-0000-0000-0000-000'. Hyphens not required." },

            { "Label_InputOldKey", "" },
            { "Label_InputPassword", "Password" },

            { "Label_OfflineActivationRequest", "Offline Activation Request" },
            { "Label_OfflineDeactivationRequest", "Offline Deactivation Request" },
            { "Text_OfflineTip", "Submit the above information to the license site or contact support." },
            { "Label_OfflineLicense", "Offline License" },
            { "Text_ImportTip", "Open your license file or paste it into the above box." },
            { "Label_HaveSavedKey", "I confirm the above information has been saved." },

            { "Link_Save", "Save" },
            { "Link_Open", "Open" },

            { "Button_Activate", "Activate" },
            { "Button_OfflineActivate", "Activate Offline" },
            { "Button_Back", "Back" },

            { "Message_InfoSerialKey", "Enter the serial key." },
            { "Message_InfoSerialKeyInvalid", "The serial key you entered is invalid." },
            { "Message_InfoSerialKeyDetail_1", "If your serial key does not match this format, " },
            { "Message_InfoSerialKeyDetail_Link", "check the documentation" },
            { "Message_InfoSerialKeyDetail_URL", "https://docs.licensing.example/docs" },
            { "Message_InfoSerialKeyDetail_2", " for the " },
            { "Message_InfoSerialKeyDetail_Bold", "exact version" },
            { "Message_InfoSerialKeyDetail_3", " of your product and carefully follow the licensing instructions." },
            { "Message_InfoSerialKeyNoProduct", "There is no installed product for this serial key.\r\nInstall the product first." },

            { "Text_Connecting", "Connecting to the license server..." },
            { "Text_NetworkError", "Network Error: {0}" },
            { "Text_NetworkErrorUnknown", "Unknown Error" },
            { "Text_NetworkErrorDetail", "Check your network and proxy settings and try again, or use offline mode." },

            { "Header_Deactivate", "Deactivation" },
            { "Description_Deactivate", "Are you sure you want to deactivate the license on this device?" },
            {  "Button_Deactivate", "Deactivate" },
            {  "Button_OfflineDeactivate", "Deactivate Offline" },
            { "Header_Refresh", "Refresh License" },
            { "Description_Refresh", "Fetching the latest status for this serial key from the server." },
            { "Text_ActivationSuccessTip", "To avoid concurrent activation limits, please remember to deactivate the license from this device if it is no longer in use." },

            { "Text_ServerWarning_Title", "To avoid disrupting your normal use, " },
            { "Text_ServerWarning_SecretTip", "Store this key in a safe place and only activate the license when needed." },
            {  "Text_ServerWarning_DeactivationTip", "Promptly deactivate licenses that are no longer used on this computer." },

            {  "Button_Ok", "OK" },
            {  "Text_AllVersion", "All supported versions" },

            { "License_Invalid", "Invalid" },
            { "License_Expired", "Expired" },
            { "License_Valid", "Valid" },
            { "License_Trial", "Trial" },
            { "License_ExpirationNever", "Never Expires" },
            { "License_ExpirationWithDate", "{0:d}, {1} day(s) remaining" },
            { "License_ExpirationGrace", "{0:d}, {1} day(s) grace" },
            { "License_ExpirationExpired", "{0:d}, Expired" },

            //cmd

            {  "Output_ActivateKeyInvalid", "The serial key is invalid." },
            { "Output_NoProduct1", "Cannot find the product." },
            { "Output_NoProduct2", "Check the serial key, or add '--force' option to activate." },
            { "Output_InvalidOutputPath", "Cannot find the output directory." },
            { "Output_OfflineActivationDone",  "Offline activation request data is generated at {0}" },
            { "Output_DeactivateKeyInvalid", "The specified serial key is invalid or not unique." },
            { "Output_OfflineDeactivationDone", "Offline deactivation request data is generated at {0}." },
            { "Output_RefreshKeyInvalid", "The specified serial key is invalid or not unique." },

            { "Output_ImportInvalidPath", "The specified path is not found." },
            { "Output_ImportInvalidFile", "The specified file is invalid." },

            { "Output_ActivateSuccess", "License activated successfully" },
            {  "Output_ActivateFail", "License activation failed" },
            {  "Output_DeactivateSuccess", "License deactivated successfully" },
            {  "Output_DeactivateFail", "License deactivation failed" },
            { "Output_DeactivateForceSuccess", "License removed from local machine" },
            {  "Output_RefreshSuccess", "License refreshed successfully" },
            { "Output_RefreshFailed", "License refresh failed" },
            {  "Output_ImportSuccess", "License imported successfully" },
            { "Output_ImportFailed", "License import failed" },

            {  "Output_LogEnabled", "Log is enabled." },
            {  "Output_LogDisabled", "Log is disabled." },
            { "Output_LogOff", "Log is disabled." },
            { "Output_LogPath", "Log is recorded at '{0}'." },

            {  "Output_AutoUpdateEnabled", "Automatic updates are enabled." },
            { "Output_AutoUpdateDisabled", "Automatic updates are disabled." },
            {  "Output_AutoUpdateState", "Automatic update status is {0}." },


            {  "Output_DevModeEnabled", "Developer mode is enabled." },
            { "Output_DevModeDisabled", "Developer mode is disabled." },
            {  "Output_DevModeState", "Developer mode is {0}." },

            { "Output_CommandParameterIncorrect", "Command parameter is invalid; please use '--help' for information about this command." },
            { "Output_AddProductCompleted", "Product '{0}' added." },

            { "Output_LicCompileNotFindOutputDir", "Could not find the output directory." },
            { "Output_LicCompileStart", "Starting license compilation..." },
            { "Output_LicErrorNoLic", "Compilation failed because the license is missing or invalid." },
            { "Output_LicSearchProducts", "Searching for a license for '{0}'." },
            { "Output_LicErrorExpired", "License {0} has expired." },
            { "Output_LicWarningExpired", "License {0} has expired." },
            { "Output_LicWarningTrial", "License {0} is a trial license." },
            { "Output_LicCompiling", "Compiling license: {0}" },
            { "Output_LicCompileEnd", "Finished compiling licenses." },

            //Setting
            {"Setting_ConnectionMode","Connection Mode" },
            { "Setting_ConnectionOnline","Online" },
            { "Setting_ConnectionOffline","Offline" },
            { "Setting_ConnectionSite","Visit License Website" },

            { "Setting_Legacy","Legacy Settings" },
            { "Setting_LegacyText","Generate Licenses for Previous Versions" },

            { "Setting_Logs","Logs" },
            { "Setting_LogsEnable","Enable Logging" },
            { "Setting_LogsOpen","Open Log Folder" },

            { "Setting_Update","Updates" },
            { "Setting_UpdateEnable","Auto Updates" },
            { "Setting_UpdateCheck","Check Updates" },

            { "Setting_Help","Help" },
            { "Setting_HelpOpen","License Help Documents" },

            { "Setting_3rdParty","3rd Party Library" }
        };

        /// <summary>
        /// Japanese table, used when Language is MES_JP. It has no "Output_DeactivateForceSuccess"
        /// entry, so that message falls back to English. Placeholders keep the English argument
        /// order, which GetExpirationText relies on. The Message_InfoSerialKeyDetail pieces read as
        /// one sentence in the order _1, _Link, _2, _Bold, _3, and every table splits its sentence
        /// at the same points, so callers must join them in that order whichever language is
        /// active.
        /// </summary>
        public static Dictionary<string, string> JPResources = new()
        {
            { "Title_App", "SOLDENIX GARRITO クライアントツール" },
            { "Title_Version", "バージョン： {0}" },
            { "Title_CopyRight", "© SOLDENIX inc. All rights reserved." },
            { "Button_ActivateKey", "プロダクトキーの認証" },
            { "Button_ImportLicense", "オフラインライセンスのインポート" },
            { "Link_Refresh", "更新" },
            { "Link_Deactivate", "認証解除" },
            { "Link_ShowExpiredKeys", "期限切れのキーを表示" },
            { "Link_HideExpiredKeys", "期限切れのキーを非表示" },
            { "Label_State", "状態" },
            { "Label_Edition", "エディション" },
            { "Label_Version", "バージョン" },
            { "Label_ExpiredDate", "有効期限" },
            { "Placeholder_NoProduct", "製品が見つかりません" },
            { "Placeholder_NoLicense", "ライセンスが見つかりません" },
            { "Text_UnknownProduct", "(不明な製品)" },
            { "Header_AppSettings", "設定" },

            { "Header_Activation", "認証" },
            { "Label_InputSerialKey", "プロダクトキー" },
            { "Text_SerialKeyTip", "例：「Prefix-0000-0000-0000-0000-000」。ハイフンは省略可能です。" },

            { "Label_InputOldKey", "" },
            { "Label_InputPassword", "パスワード" },

            { "Label_OfflineActivationRequest", "オフライン認証リクエスト" },
            { "Label_OfflineDeactivationRequest", "オフライン認証解除リクエスト" },
            { "Label_OfflineLicense", "オフラインライセンス" },
            { "Text_OfflineTip", "上記の情報をライセンスサイトに送信するか、サポートにお問い合わせください。" },
            { "Text_ImportTip", "オフラインライセンスファイルを開くか、その内容を上記のボックスに貼り付けてください。" },
            { "Label_HaveSavedKey", "テキストボックスの内容を保存しました。" },

            { "Link_Save", "保存" },
            { "Link_Open", "開く" },

            { "Button_Activate", "認証" },
            { "Button_OfflineActivate", "オフライン認証" },
            { "Button_Back", "戻る" },

            { "Message_InfoSerialKey", "プロダクトキーを入力してください。" },
            { "Message_InfoSerialKeyInvalid", "プロダクトキーが無効です。" },
            { "Message_InfoSerialKeyDetail_1", "プロダクトキーがこの形式と一致しない場合は、" },
            { "Message_InfoSerialKeyDetail_Link", "オンラインヘルプ" },
            { "Message_InfoSerialKeyDetail_URL", "https://docs.licensing.example/jp/online-help" },
            { "Message_InfoSerialKeyDetail_2", "などのドキュメントにてご利用の製品の" },
            { "Message_InfoSerialKeyDetail_Bold", "正確なバージョン" },
            { "Message_InfoSerialKeyDetail_3", "を確認し、ライセンスの認証手順に従って操作してください。" },
            { "Message_InfoSerialKeyNoProduct", "このプロダクトキーを適用できる製品がご利用のデバイスに見つかりません。\r\n製品が正しくインストールされていることを確認し、もう一度お試しください。" },


            { "Text_Connecting", "ライセンスサーバーに接続中..." },
            { "Text_NetworkError", "ネットワークエラー：{0}" },
            { "Text_NetworkErrorUnknown", "不明なエラーが発生しました" },
            { "Text_NetworkErrorDetail", "ネットワークとプロキシの設定確認して再試行するか、オフラインモードを使用してください。" },


            { "Header_Deactivate", "認証解除" },
            { "Description_Deactivate", "このデバイスのライセンスを認証解除してもよろしいですか？" },
            { "Button_Deactivate", "認証解除" },
            { "Button_OfflineDeactivate", "オフライン認証解除" },
            { "Header_Refresh", "ライセンスの更新" },
            { "Description_Refresh", "このプロダクトキーの最新状態をサーバーから取得しています。" },
            { "Text_ActivationSuccessTip", "同時に認証できるデバイスの最大数には制限があるため、このデバイスを使用しなくなった場合はライセンスを認証解除することをお勧めします。" },

            { "Text_ServerWarning_Title", "正常に使用できるように、次の点にご注意ください：" },
            { "Text_ServerWarning_SecretTip", "このキーを安全な場所に保管し、必要な場合にのみライセンスを認証してください。" },
            { "Text_ServerWarning_DeactivationTip", "このデバイスで使用されなくなったライセンスは直ちに認証解除してください。" },

            { "Button_Ok", "OK" },
            { "Text_AllVersion", "すべてのサポートされているバージョン" },

            { "License_Invalid", "無効" },
            { "License_Expired", "期限切れ" },
            { "License_Valid", "有効" },
            { "License_Trial", "トライアル版" },
            { "License_ExpirationNever", "期限なし" },
            { "License_ExpirationWithDate", "{0:d}（残り{1}日）" },
            { "License_ExpirationGrace", "{0:d}（{1}日間の猶予期間）" },
            { "License_ExpirationExpired", "{0:d}（期限切れ）" },

            { "Output_ActivateKeyInvalid", "無効なプロダクトキーです。" },
            { "Output_NoProduct1", "製品が見つかりません。" },
            { "Output_NoProduct2", "プロダクトキーを確認するか、'--force' オプションを使用して認証してください。" },
            { "Output_InvalidOutputPath", "出力先ディレクトリが見つかりません。" },
            { "Output_OfflineActivationDone", "オフライン認証リクエストデータが {0} に生成されました。" },
            { "Output_DeactivateKeyInvalid", "指定されたプロダクトキーは無効または一意ではありません。" },
            { "Output_OfflineDeactivationDone", "オフライン認証解除リクエストデータが {0} に生成されました。" },
            { "Output_RefreshKeyInvalid", "指定されたプロダクトキーは無効または一意ではありません。" },

            { "Output_ImportInvalidPath", "指定されたパスが見つかりません。" },
            { "Output_ImportInvalidFile", "指定されたファイルが無効です。" },

            { "Output_ActivateSuccess", "ライセンスの認証に成功しました。" },
            { "Output_ActivateFail", "ライセンスの認証に失敗しました。" },
            { "Output_DeactivateSuccess", "ライセンスの認証解除に成功しました。" },
            { "Output_DeactivateFail", "ライセンスの認証解除に失敗しました。" },
            { "Output_RefreshSuccess", "ライセンスの更新に成功しました。" },
            { "Output_RefreshFailed", "ライセンスの更新に失敗しました。" },
            { "Output_ImportSuccess", "ライセンスのインポートに成功しました。" },
            { "Output_ImportFailed", "ライセンスのインポートに失敗しました。" },

            { "Output_LogEnabled", "ログ記録が有効になっています。" },
            { "Output_LogDisabled", "ログ記録が無効になっています。" },
            { "Output_LogOff", "ログ記録が無効になっています。" },
            { "Output_LogPath", "ログは次の位置に記録されます：'{0}'。" },

            { "Output_AutoUpdateEnabled", "自動更新が有効になっています。" },
            { "Output_AutoUpdateDisabled", "自動更新が無効になっています。" },
            { "Output_AutoUpdateState", "自動更新の状態：{0}。" },

            { "Output_DevModeEnabled", "開発者モードが有効になっています。" },
            { "Output_DevModeDisabled", "開発者モードが無効になっています。" },
            { "Output_DevModeState", "開発者モードの状態：{0}" },

            { "Output_CommandParameterIncorrect", "コマンドパラメータが無効です。'--help' を使用してコマンドの詳細を確認してください。" },
            { "Output_AddProductCompleted", "製品が追加されました：'{0}'" },

            { "Output_LicCompileNotFindOutputDir", "出力先ディレクトリが見つかりません。" },
            { "Output_LicCompileStart", "ライセンス情報のコンパイルを開始します..." },
            { "Output_LicErrorNoLic", "ライセンス情報が不足しているか無効であるため、コンパイルに失敗しました。" },
            { "Output_LicSearchProducts", "'{0}' のライセンス情報を検索しています。" },
            { "Output_LicErrorExpired", "ライセンス {0} は期限切れです。" },
            { "Output_LicWarningExpired", "ライセンス {0} は期限切れです。" },
            { "Output_LicWarningTrial", "ライセンス {0} はトライアル版ライセンスです。" },
            { "Output_LicCompiling", "ライセンスをコンパイル中：{0}" },
            { "Output_LicCompileEnd", "ライセンス情報のコンパイルが完了しました。" },

            //Setting
            {"Setting_ConnectionMode","接続モード" },
            { "Setting_ConnectionOnline","オンライン" },
            { "Setting_ConnectionOffline","オフライン" },
            { "Setting_ConnectionSite","ライセンスサイトへ移動" },

            { "Setting_Legacy","レガシー設定" },
            { "Setting_LegacyText","以前のバージョンのライセンスを生成する" },

            { "Setting_Logs","ログ" },
            { "Setting_LogsEnable","ログ記録を有効にする" },
            { "Setting_LogsOpen","ログフォルダを開く" },

            { "Setting_Update","アップデート" },
            { "Setting_UpdateEnable","自動アップデート" },
            { "Setting_UpdateCheck","アップデートの確認" },

            { "Setting_Help","ヘルプ" },
            { "Setting_HelpOpen","ライセンスに関するドキュメント" },

            { "Setting_3rdParty","サードパーティーライセンス" },
        };

        /// <summary>
        /// Chinese table, used when Language is GC_CN. A few values, such as "Label_InputPassword"
        /// and "Button_OfflineDeactivate", hold English text. Because their keys exist, GetString
        /// returns them as stored and the English fallback never applies to them. Placeholder
        /// numbering and order match the English table, so the same arguments fill each entry
        /// correctly.
        /// </summary>
        public static Dictionary<string, string> CNResources = new()
        {
            { "Title_App", "License Manager 3" },
            { "Title_Version", "当前版本： {0}" },
            { "Title_CopyRight", "© 葡萄城软件，保留所有权利" },
            { "Button_ActivateKey", "激活授权码" },
            { "Button_ImportLicense", "导入离线授权许可" },
            { "Link_Refresh", "刷新" },
            { "Link_Deactivate", "反激活" },
            { "Link_ShowExpiredKeys", "显示已过期授权码" },
            { "Link_HideExpiredKeys", "隐藏已过期授权码" },

            { "Label_State", "授权状态" },
            { "Label_Edition", "授权类型" },
            { "Label_Version", "版本号" },
            { "Label_ExpiredDate", "过期时间" },
            { "Placeholder_NoProduct", "未找到产品" },
            { "Placeholder_NoLicense", "未找到授权许可" },
            { "Text_UnknownProduct", "(未知产品)" },
            { "Header_AppSettings", "设置" },

            { "Header_Activation", "激活" },
            { "Label_InputSerialKey", "授权码" },
            { "Text_SerialKeyTip", "例如“Prefix-0000-0000-0000-0000-000”。连字符可省略。" },

            { "Label_InputOldKey", "" },
            { "Label_InputPassword", "Password" },

            { "Label_OfflineActivationRequest", "离线激活请求" },
            { "Label_OfflineDeactivationRequest", "离线反激活请求" },
            { "Label_OfflineLicense", "离线授权许可" },
            { "Text_OfflineTip", "请将文本框中的内容发送给您的技术顾问。" },
            { "Text_ImportTip", "请打开您的离线授权许可文件，或将文件内容粘贴到上方文本框中。" },
            { "Label_HaveSavedKey", "我已保存文本框中的内容。" },
            { "Link_Save", "保存" },
            { "Link_Open", "打开" },
            { "Button_Activate", "激活" },
            { "Button_OfflineActivate", "导入离线授权文件" },
            { "Button_Back", "后退" },
            { "Message_InfoSerialKey", "请输入您的授权码。" },
            { "Message_InfoSerialKeyInvalid", "授权码无效。" },
            { "Message_InfoSerialKeyDetail_1", "如果您的授权码和示例的格式不一致，请" },
            { "Message_InfoSerialKeyDetail_Link", "访问以下地址获得帮助" },
            { "Message_InfoSerialKeyDetail_URL", "https://support.licensing.example/cn" },
            { "Message_InfoSerialKeyDetail_2", "确认您使用的产品的" },
            { "Message_InfoSerialKeyDetail_Bold", "准确版本" },
            { "Message_InfoSerialKeyDetail_3", "，然后按照文档中的指示进行操作。" },
            { "Message_InfoSerialKeyNoProduct", "在您的机器上未找到可以应用此授权码的产品。\r\n请先正确安装产品，然后再试。" },

            { "Text_Connecting", "正在连接服务器..." },
            { "Text_NetworkError", "网络错误: {0}" },
            { "Text_NetworkErrorUnknown", "发生了未知错误" },
            { "Text_NetworkErrorDetail", "请检查您的网络连接并重试。如果问题仍旧存在，请尝试离线激活。" },

            { "Header_Deactivate", "反激活" },
            { "Description_Deactivate", "您确定要在此设备上移除授权吗？" },
            { "Button_Deactivate", "反激活" },
            { "Button_OfflineDeactivate", "Offline Deactivate" },
            { "Header_Refresh", "刷新授权" },
            { "Description_Refresh", "正在从服务器获取此授权的最新状态。" },
            { "Text_ActivationSuccessTip", "如果不再使用此设备，请及时移除您的授权。" },

            { "Text_ServerWarning_Title", "为了保证您的正常使用，请注意" },
            { "Text_ServerWarning_SecretTip", "妥善保管您的授权码，仅在需要时才进行激活。" },
            { "Text_ServerWarning_DeactivationTip", "如果不再使用此设备，请及时移除您的授权。" },

            { "Button_Ok", "确定" },
            {"Text_AllVersion","所有支持的版本" },

            { "License_Invalid", "无效" },
            { "License_Expired", "已过期" },
            { "License_Valid", "正常" },
            { "License_Trial", "试用" },
            { "License_ExpirationNever", "永不过期" },
            { "License_ExpirationWithDate", "{0:d}（剩余{1}天）" },
            { "License_ExpirationGrace", "{0:d} （{1}天宽限期）" },
            { "License_ExpirationExpired", "{0:d}（已过期）" },

            { "Output_ActivateKeyInvalid", "无效的授权码。" },
            { "Output_NoProduct1", "在您的机器上未找到对应的产品。" },
            { "Output_NoProduct2", "请检查授权码是否正确，或者使用 '--force' 选项强制激活。" },
            { "Output_InvalidOutputPath", "指定的输出目录无效。" },
            { "Output_OfflineActivationDone", "已将离线激活请求数据生成到 {0}" },
            { "Output_DeactivateKeyInvalid", "指定的授权码无效或不明确。" },
            { "Output_OfflineDeactivationDone", "已将离线反激活请求数据生成到 {0}" },
            { "Output_RefreshKeyInvalid", "指定的授权码无效或不明确。" },

            { "Output_ImportInvalidPath", "未找到指定的路径。" },
            { "Output_ImportInvalidFile", "指定的文件无效。" },

            { "Output_ActivateSuccess", "授权激活成功。" },
            { "Output_ActivateFail", "授权激活失败。" },
            { "Output_DeactivateSuccess", "授权反激活成功。" },
            { "Output_DeactivateFail", "授权反激活失败。" },
            { "Output_DeactivateForceSuccess", "授权已从此设备移除。" },
            { "Output_RefreshSuccess", "授权刷新成功。" },
            { "Output_RefreshFailed", "授权刷新失败。" },
            { "Output_ImportSuccess", "授权导入成功。" },
            { "Output_ImportFailed", "授权导入失败。" },

            { "Output_LogEnabled", "日志记录已开启。" },
            { "Output_LogDisabled", "日志记录已关闭。" },
            { "Output_LogOff", "日志记录未启用。" },
            { "Output_LogPath", "日志记录于此位置：'{0}'。" },

            { "Output_AutoUpdateEnabled", "自动更新已启用。" },
            { "Output_AutoUpdateDisabled", "自动更新已关闭。" },
            { "Output_AutoUpdateState", "自动更新状态为：{0}。" },

            { "Output_DevModeEnabled", "开发者模式已启用。" },
            { "Output_DevModeDisabled", "开发者模式已关闭。" },
            { "Output_DevModeState", "开发者模式状态为： {0}" },

            { "Output_CommandParameterIncorrect", "命令参数无效，请通过 '--help' 查看该命令的详情。" },
            { "Output_AddProductCompleted", "产品：'{0}' 已添加。" },

            { "Output_LicCompileNotFindOutputDir", "无法定位输出目录。" },
            { "Output_LicCompileStart", "授权编译开始..." },
            { "Output_LicErrorNoLic", "由于授权缺失或者无效，编译失败。" },
            { "Output_LicSearchProducts", "搜索 '{0}' 的授权信息。" },
            { "Output_LicErrorExpired", "授权码 {0} 已过期。" },
            { "Output_LicWarningExpired", "授权码 {0} 已过期。" },
            { "Output_LicWarningTrial", "授权码 {0} 为试用授权。" },
            { "Output_LicCompiling", "正在编译授权： {0}" },
            { "Output_LicCompileEnd", "授权编译完成。" },

            // Setting
            { "Setting_ConnectionMode", "激活方式" },
            { "Setting_ConnectionOnline", "在线激活" },
            { "Setting_ConnectionOffline", "离线激活" },
            { "Setting_ConnectionSite", "访问授权网站" },

            { "Setting_Legacy", "遗留产品兼容" },
            { "Setting_LegacyText", "激活时为遗留产品请求授权（如果可用）" },

            { "Setting_Logs", "诊断" },
            { "Setting_LogsEnable", "开启日志" },
            { "Setting_LogsOpen", "打开日志文件夹" },

            { "Setting_Update", "更新" },
            { "Setting_UpdateEnable", "尝试自动更新" },
            { "Setting_UpdateCheck", "检查版本" },

            { "Setting_Help", "帮助" },
            { "Setting_HelpOpen", "授权帮助文档" },

            { "Setting_3rdParty", "使用的第三方库" }
        };
    }
}
