/*
 * Runs a command-line licensing client. It loads the client settings, picks the message language,
 * makes sure the bundled UI executable is unpacked, and then sends the parsed verb to one handler.
 * Most handlers follow the same path. They refresh ProductManager's product list, find a product
 * or a stored license, and call LicenseManager for online work or for offline package files. Then
 * they print localized results through StringResources. The license-compile verb selects licenses
 * by key or by product spec and merges them into a semicolon-separated output file. It can open
 * the UI and then search again when no suitable license is found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.IO.Compression;
using CommandLine;
using CommandLine.Text;
using GARRITO;
using SyneNor;

/// <summary>
/// Every handler is static and shares only the process-wide state in ClientSettingsHelper,
/// LicenseManager and StringResources. That is why Main configures those three before it parses any
/// arguments.
/// </summary>
static class Program
{
    /// <summary>
    /// Base name used both for the embedded zip resource (UiName + ".zip") and for the unpacked
    /// executable (UiName + ".exe") in the roaming data folder.
    /// </summary>
    static readonly string UiName = "synenor-ui";
    static readonly string WarningPrefix = "warning: ";
    static readonly string ErrorPrefix = "error: ";

    /// <summary>
    /// The settings must be loaded first, because the dev-mode flag they hold decides the config
    /// value passed to LicenseManager.
    /// </summary>
    static async Task Main(string[] args)
    {
        ClientSettingsHelper.LoadSettings();
        // Dev mode selects "PZ" and normal mode selects "1F". The value is set once, before any
        // verb runs.
        var mode = ClientSettingsHelper.Current.DevMode ? "PZ" : "1F";
        LicenseManager.ConfigValue = string.IsNullOrEmpty(mode) ? "PZ" : mode;
        // A Japanese UI culture switches every message and the label padding in PrintLicense to
        // Japanese. Any other culture gets English.
        if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ja")
            StringResources.Language = SRLanguage.MES_JP;
        else
            StringResources.Language = SRLanguage.MES_EN;
        // Runs before parsing, so the UI is checked or reinstalled even for verbs that never
        // launch it.
        EnsureUiInstalled();
        // The parser builds one result for the thirteen verb types. Only the WithParsed or
        // WithParsedAsync handler whose type matches the parsed verb runs, and the others pass
        // through. Parse errors and help output come from Parser.Default itself.
        var result = Parser.Default.ParseArguments<LaunchUiVerb, ListVerb, ActivateVerb, DeactivateVerb, RefreshVerb, ImportVerb, LocalActivateVerb, LogVerb, CheckVerb, AutoUpdateVerb, DevVerb, AddProductVerb, LicenseCompileVerb>(args)
            .WithParsed(delegate (LaunchUiVerb verb)
            {
                LaunchUi(verb);
            })
            .WithParsed(delegate (ListVerb verb)
            {
                ListProducts(verb);
            });
        // Each async handler is awaited and its result is assigned back to result, so the chain
        // continues on the same parsed result. The verb runs to completion before Main returns.
        result = await result.WithParsedAsync<ActivateVerb>(delegate (ActivateVerb verb)
        {
            return ActivateAsync(verb);
        });
        result = await result.WithParsedAsync<DeactivateVerb>(delegate (DeactivateVerb verb)
        {
            return DeactivateAsync(verb);
        });
        result = await result.WithParsedAsync<RefreshVerb>(delegate (RefreshVerb verb)
        {
            return RefreshAsync(verb);
        });
        result = await result.WithParsedAsync<ImportVerb>(delegate (ImportVerb verb)
        {
            return ImportAsync(verb);
        });
        result = await result.WithParsedAsync<LocalActivateVerb>(delegate (LocalActivateVerb verb)
        {
            return ActivatePackageAsync(verb);
        });
        // The remaining synchronous verbs are chained on the final result, after all the async
        // handlers have been checked.
        result
            .WithParsed(delegate (LogVerb verb)
            {
                Log(verb);
            })
            .WithParsed(delegate (CheckVerb verb)
            {
                Check(verb);
            })
            .WithParsed(delegate (AutoUpdateVerb verb)
            {
                SetAutoUpdate(verb);
            })
            .WithParsed(delegate (DevVerb verb)
            {
                SetDevMode(verb);
            })
            .WithParsed(delegate (AddProductVerb verb)
            {
                AddProduct(verb);
            })
            .WithParsed(delegate (LicenseCompileVerb verb)
            {
                CompileLicenses(verb);
            });
    }

    /// <summary>
    /// Reinstalls the UI when the recorded version differs from 1.4.1 or the executable is missing.
    /// It then records 1.4.1 and saves the settings so the next run skips the extraction.
    /// </summary>
    static void EnsureUiInstalled()
    {
        var installed = ClientSettingsHelper.Current.InstalledVersion;
        // Any exception here, including one from parsing the stored version string, is swallowed,
        // so a failed check never stops the requested command from running.
        try
        {
            var installedVersion = new Version(installed);
            var currentVersion = new Version("1.4.1");

            if (installedVersion != currentVersion || !File.Exists(Path.Combine(AppPaths.RoamingDataRoot, UiName + ".exe")))
            {
                InstallUi();

                ClientSettingsHelper.Current.InstalledVersion = "1.4.1";
                ClientSettingsHelper.SaveSettings();
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Unpacks the UI zip embedded in this assembly into the roaming data folder.
    /// </summary>
    static void InstallUi()
    {
        var assembly = Assembly.GetExecutingAssembly();
        var resourceName = UiName + ".zip";

        using var stream = assembly.GetManifestResourceStream(resourceName);
        // A missing resource makes this method return quietly, with no message.
        if (stream == null)
            return;

        try
        {
            using var archive = new ZipArchive(stream, ZipArchiveMode.Read);
            // The true argument overwrites files left by an older install.
            archive.ExtractToDirectory(AppPaths.RoamingDataRoot, true);
        }
        catch
        {
            // Extraction failure only prints a note, and the success line below is skipped.
            Console.WriteLine("'" + UiName + ".exe' install failed.");
            return;
        }

        Console.WriteLine($"'{UiName}.exe' is installed at {AppPaths.RoamingDataRoot}.");
    }

    /// <summary>
    /// On an interactive Windows session, starts the unpacked UI and blocks until it exits. If the
    /// executable is missing there, the verb does nothing. Anywhere else it prints help.
    /// </summary>
    static void LaunchUi(LaunchUiVerb verb)
    {
        if (Environment.UserInteractive && Environment.OSVersion.Platform == PlatformID.Win32NT)
        {
            if (File.Exists(Path.Combine(AppPaths.RoamingDataRoot, UiName + ".exe")))
            {
                Process.Start(Path.Combine(AppPaths.RoamingDataRoot, UiName + ".exe")).WaitForExit();
                return;
            }
        }
        else
        {
            // Parsing the literal "help" against a subset of verb types makes the parser print
            // usage for just those verbs.
            Parser.Default.ParseArguments(new[] { "help" }, new[] { typeof(ListVerb), typeof(ActivateVerb), typeof(DeactivateVerb), typeof(RefreshVerb), typeof(ImportVerb), typeof(LocalActivateVerb), typeof(LogVerb) });
        }
    }

    /// <summary>
    /// Prints every product and its licenses, grouped by product name.
    /// </summary>
    static void ListProducts(ListVerb verb)
    {
        if (ClientSettingsHelper.Current.DevMode)
            PrintDevMode();

        ProductManager.Refresh();
        List<ProductEntry> products = ProductManager.Products;

        // With --all, entries with no product name are kept when they have at least one license.
        // PrintProduct prints such a group under the unknown-product label.
        if (verb.All)
        {
            products = products.Where(delegate (ProductEntry entry)
            {
                return !string.IsNullOrEmpty(entry.ProductName) || entry.Licenses.Count > 0;
            }).ToList();
        }
        else
        {
            products = products.Where(delegate (ProductEntry entry)
            {
                return !string.IsNullOrEmpty(entry.ProductName);
            }).ToList();
        }

        if (products.Count == 0)
        {
            Console.ForegroundColor = ConsoleColor.DarkGray;
            Console.WriteLine(StringResources.GetString("Placeholder_NoProduct"));
            Console.ResetColor();
            return;
        }

        // Several entries can share a name, so the names are made distinct before printing. This
        // way each name is printed once with all of its licenses.
        foreach (var productName in products.Select(delegate (ProductEntry entry)
        {
            return entry.ProductName;
        }).Distinct().ToList())
        {
            PrintProduct(productName);
        }
    }

    /// <summary>
    /// Collects the licenses of every product entry whose name equals productName. It sorts them
    /// with LicenseEntry.Compare and prints each one indented under the name. A name with no
    /// licenses gets a grey placeholder line.
    /// </summary>
    static void PrintProduct(string productName)
    {
        var product = productName;

        if (string.IsNullOrEmpty(product))
            Console.WriteLine(StringResources.GetString("Text_UnknownProduct"));
        else
            Console.WriteLine(product);

        var licList = ProductManager.Products.Where(delegate (ProductEntry entry)
        {
            return entry.ProductName == product;
        }).SelectMany(delegate (ProductEntry entry)
        {
            return entry.Licenses;
        }).ToList();

        licList.Sort(LicenseEntry.Compare);

        if (licList.Count == 0)
        {
            Console.ForegroundColor = ConsoleColor.DarkGray;
            Console.WriteLine("    " + StringResources.GetString("Placeholder_NoLicense"));
            Console.ResetColor();
            Console.WriteLine();
            return;
        }

        foreach (var item in licList)
            PrintLicense(item);

        Console.WriteLine();
    }

    /// <summary>
    /// Prints one license as a name line followed by state, edition, version and expiration lines,
    /// all indented and with aligned labels.
    /// </summary>
    static void PrintLicense(LicenseEntry lic)
    {
        Console.WriteLine("    " + lic.SortName);
        // Labels are padded to 5 full-width spaces in Japanese and to 12 ASCII spaces otherwise,
        // so the colons line up in each language.
        var u = StringResources.Language == SRLanguage.MES_JP ? 5 : 12;
        var d = StringResources.Language == SRLanguage.MES_JP ? '　' : ' ';

        Console.Write("        " + StringResources.GetString("Label_State").PadRight(u, d) + ": ");
        var state = lic.Status;
        // Basic shows as invalid in grey, Standard and Premium show as expired in yellow, and
        // Enterprise shows as valid in green. Any other tier prints an empty state. The trial
        // suffix follows when HasRenewal is set, except for Basic.
        switch (state)
        {
            case LicenseTier.Basic:
                Console.ForegroundColor = ConsoleColor.DarkGray;
                Console.Write(StringResources.GetString("License_Invalid") ?? "");
                break;

            case LicenseTier.Standard:
                Console.ForegroundColor = ConsoleColor.DarkYellow;
                Console.Write(StringResources.GetString("License_Expired") ?? "");
                if (lic.HasRenewal)
                    Console.Write(" " + StringResources.GetString("License_Trial"));
                break;

            case LicenseTier.Premium:
                Console.ForegroundColor = ConsoleColor.DarkYellow;
                Console.Write(StringResources.GetString("License_Expired") ?? "");
                if (lic.HasRenewal)
                    Console.Write(" " + StringResources.GetString("License_Trial"));
                break;

            case LicenseTier.Enterprise:
                Console.ForegroundColor = ConsoleColor.DarkGreen;
                Console.Write(StringResources.GetString("License_Valid") ?? "");
                if (lic.HasRenewal)
                    Console.Write(" " + StringResources.GetString("License_Trial"));
                break;
        }
        Console.ResetColor();
        Console.WriteLine();

        Console.WriteLine("        " + StringResources.GetString("Label_Edition").PadRight(u, d) + ": " + lic.Edition);
        if (lic.HasNoVersion)
            Console.WriteLine("        " + StringResources.GetString("Label_Version").PadRight(u, d) + ": " + StringResources.GetString("Text_AllVersion"));
        else
            Console.WriteLine($"        {StringResources.GetString("Label_Version").PadRight(u, d)}: {lic.Version}");

        // Only a DaysLeft that has a value and is below zero turns the expiration line red. A null
        // value prints in the default color.
        if (lic.DaysLeft is int t && t < 0)
            Console.ForegroundColor = ConsoleColor.Red;

        Console.WriteLine("        " + StringResources.GetString("Label_ExpiredDate").PadRight(u, d) + ": " + StringResources.GetExpirationText(lic));
        Console.ResetColor();
    }

    /// <summary>
    /// Activates a serial key. It works online through FetchRecordAsync, or, when an output path is
    /// given, writes an offline package to that path instead.
    /// </summary>
    static async Task ActivateAsync(ActivateVerb verb)
    {
        if (ClientSettingsHelper.Current.DevMode)
            PrintDevMode();

        // The legacy flag is set both on the LicenseManager instance and on LegacyLicenseHelper
        // before the key is processed.
        if (verb.Legacy)
        {
            LicenseManager.Instance.LegacyEnabled = true;
            LegacyLicenseHelper.Enabled = true;
        }

        var licKey = verb.SerialKey;
        if (string.IsNullOrEmpty(licKey))
            throw new InvalidOperationException();

        // SplitKey can rewrite licKey in place and reports the product code embedded in it. The
        // later calls use that rewritten key.
        if (!LicenseManager.SplitKey(ref licKey, out var productCode))
        {
            Console.WriteLine(StringResources.GetString("Output_ActivateKeyInvalid"));
            return;
        }

        ProductManager.Refresh();
        ProductEntry product = null;
        if (!string.IsNullOrEmpty(productCode))
        {
            // SingleOrDefault throws if two products share the same upper-case code, and returns
            // null if none match.
            product = ProductManager.Products.SingleOrDefault(delegate (ProductEntry prod)
            {
                return prod.UpperCode == productCode;
            });

            if (product == null)
            {
                // Without --force an unknown product code stops activation. With --force a new,
                // unregistered ProductEntry is built from the code alone.
                if (!verb.Force)
                {
                    Console.WriteLine(StringResources.GetString("Output_NoProduct1"));
                    Console.WriteLine(StringResources.GetString("Output_NoProduct2"));
                    return;
                }
                else
                    product = new ProductEntry(productCode);
            }
        }

        if (string.IsNullOrEmpty(verb.OutputPath))
        {
            try
            {
                // The product stays null when the key carried no product code.
                var result = await LicenseManager.Instance.FetchRecordAsync(product, licKey);
                if (result.Result == ActivationResult.OK)
                {
                    Console.WriteLine(StringResources.GetString("Output_ActivateSuccess"));
                    PrintWarnings(result.Warnings);

                    // Only a product with a known name is reprinted. Refresh comes first, so the
                    // new license appears in the listing.
                    if (product != null && !string.IsNullOrEmpty(product.ProductName))
                    {
                        ProductManager.Refresh();
                        PrintProduct(product.ProductName);
                    }
                }
                else
                {
                    Console.WriteLine(StringResources.GetString("Output_ActivateFail"));
                    Console.WriteLine(StringResources.GetActivationMessage(result.Result));
                }
            }
            catch (HttpRequestException e)
            {
                var message = e.Message;
                // An exception with an empty message falls back to the HTTP status code, when
                // there is one, so the network error line is not blank.
                if (message.Length == 0)
                {
                    if (e.StatusCode != null)
                        message = e.StatusCode.ToString();
                }

                Console.WriteLine(StringResources.GetString("Text_NetworkError", message));
            }
        }
        else
        {
            // Only the parent directory is checked. The file itself is created or overwritten by
            // WriteAllText.
            var packageFilename = Path.GetFullPath(verb.OutputPath);
            if (!Directory.Exists(Path.GetDirectoryName(packageFilename)))
            {
                Console.WriteLine(StringResources.GetString("Output_InvalidOutputPath"));
                return;
            }

            string packageData = await LicenseManager.Instance.FetchValueAsync(product, licKey);
            File.WriteAllText(packageFilename, packageData);

            Console.WriteLine(StringResources.GetString("Output_OfflineActivationDone", packageFilename));
        }
    }

    /// <summary>
    /// With no server warnings it prints a success tip. Any warning flag prints the same three
    /// fixed warning lines, whichever flags are set.
    /// </summary>
    static void PrintWarnings(ActivationWarnings warnings)
    {
        if (warnings == ActivationWarnings.None)
        {
            Console.WriteLine(StringResources.GetString("Text_ActivationSuccessTip"));
            return;
        }

        Console.WriteLine(StringResources.GetString("Text_ServerWarning_Title"));
        Console.WriteLine(StringResources.GetString("Text_ServerWarning_SecretTip"));
        Console.WriteLine(StringResources.GetString("Text_ServerWarning_DeactivationTip"));
    }

    /// <summary>
    /// Deactivates the single stored license whose folder name starts with the given code. The
    /// license can be released online, written out as an offline request file, or removed locally
    /// with --force.
    /// </summary>
    static async Task DeactivateAsync(DeactivateVerb verb)
    {
        if (ClientSettingsHelper.Current.DevMode)
            PrintDevMode();

        // Both parts of the tuple are null when the prefix matches no license or more than one,
        // which is reported as an invalid key.
        var found = FindLicenseStore(verb.ProductCode);
        var licProd = found.Item1;
        var licInfo = found.Item2;

        if (licProd == null || licInfo == null)
        {
            Console.WriteLine(StringResources.GetString("Output_DeactivateKeyInvalid"));
            return;
        }

        var licResult = await LicenseManager.Instance.RequestAsync(licInfo);

        // A null record cannot be deactivated normally. With --force it is still passed to
        // ValidateAsync and reported as a forced success.
        if (licResult == null)
        {
            if (verb.Force)
            {
                await licInfo.ValidateAsync(licResult);

                Console.WriteLine(StringResources.GetString("Output_DeactivateForceSuccess"));
            }
            else
            {
                Console.WriteLine(StringResources.GetString("Output_DeactivateFail"));
                Console.WriteLine(StringResources.GetActivationMessage(ActivationResult.OperationDisallowDeactivation));
            }
        }
        else
        {
            // A license whose features are not offline can only go through this path with --force.
            if (!licResult.Features.IsOffline && !verb.Force)
            {
                Console.WriteLine(StringResources.GetString("Output_DeactivateFail"));
                Console.WriteLine(StringResources.GetActivationMessage(ActivationResult.OperationDisallowDeactivation));
            }
            else if (string.IsNullOrEmpty(verb.OutputPath))
            {
                try
                {
                    var response = await LicenseManager.Instance.LoadAsync(licProd, licInfo);

                    if (response.Result == ActivationResult.OK)
                    {
                        Console.WriteLine(StringResources.GetString("Output_DeactivateSuccess"));
                    }
                    else
                    {
                        Console.WriteLine(StringResources.GetString("Output_DeactivateFail"));
                        Console.WriteLine(StringResources.GetActivationMessage(response.Result));

                        // When the server refuses, --force still runs ValidateAsync with the
                        // stored record and reports a forced deactivation.
                        if (verb.Force)
                        {
                            await licInfo.ValidateAsync(licResult);

                            Console.WriteLine(StringResources.GetString("Output_DeactivateForceSuccess"));
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    var message = e.Message;
                    if (message.Length == 0)
                    {
                        if (e.StatusCode != null)
                            message = e.StatusCode.ToString();
                    }

                    Console.WriteLine(StringResources.GetString("Text_NetworkError", message));
                }
            }
            else
            {
                var deactProdFile = Path.GetFullPath(verb.OutputPath);
                if (!Directory.Exists(Path.GetDirectoryName(deactProdFile)))
                {
                    Console.WriteLine(StringResources.GetString("Output_InvalidOutputPath"));
                    return;
                }

                string deactProdFileData = await LicenseManager.Instance.ReadAsync(licProd, licInfo);
                File.WriteAllText(deactProdFile, deactProdFileData);

                Console.WriteLine(StringResources.GetString("Output_OfflineDeactivationDone", deactProdFile));
            }
        }
    }

    /// <summary>
    /// Refreshes one stored license with the server. The license is found by code prefix, as in
    /// DeactivateAsync.
    /// </summary>
    static async Task RefreshAsync(RefreshVerb verb)
    {
        if (ClientSettingsHelper.Current.DevMode)
            PrintDevMode();

        var found = FindLicenseStore(verb.ProductCode);
        var licProd = found.Item1;
        var licInfo = found.Item2;

        if (licProd == null || licInfo == null)
        {
            Console.WriteLine(StringResources.GetString("Output_RefreshKeyInvalid"));
            return;
        }

        try
        {
            var legacyMode = false;
            var licResult = await LicenseManager.Instance.RequestAsync(licInfo);
            // The stored record's note is read as JSON. A non-empty "LEGACY" value turns legacy
            // handling on before the refresh call.
            if (licResult != null)
                legacyMode = !string.IsNullOrEmpty(JsonValueReader.ExtractValue<string>(licResult.Note, "LEGACY"));

            if (legacyMode)
            {
                LicenseManager.Instance.LegacyEnabled = true;
                LegacyLicenseHelper.Enabled = true;
            }

            var result = await LicenseManager.Instance.ValidateAsync(licProd, licInfo);
            if (result.Result == ActivationResult.OK)
            {
                Console.WriteLine(StringResources.GetString("Output_RefreshSuccess"));
                if (licProd != null && !string.IsNullOrEmpty(licProd.ProductName))
                {
                    ProductManager.Refresh();
                    PrintProduct(licProd.ProductName);
                }
            }
            else
            {
                Console.WriteLine(StringResources.GetString("Output_RefreshFailed"));
                Console.WriteLine(StringResources.GetActivationMessage(result.Result));
            }
        }
        catch (HttpRequestException e2)
        {
            var message = e2.Message;
            if (message.Length == 0)
            {
                if (e2.StatusCode != null)
                    message = e2.StatusCode.ToString();
            }

            Console.WriteLine(StringResources.GetString("Text_NetworkError", message));
        }
    }

    /// <summary>
    /// Imports a license from a file. Legacy handling is turned on for every import, before the
    /// file is even checked.
    /// </summary>
    static async Task ImportAsync(ImportVerb verb)
    {
        LegacyLicenseHelper.Enabled = true;

        if (string.IsNullOrEmpty(verb.LicensePath) || !File.Exists(verb.LicensePath))
        {
            Console.WriteLine(StringResources.GetString("Output_ImportInvalidPath"));
            return;
        }

        var licFileData = File.ReadAllText(verb.LicensePath);
        if (string.IsNullOrEmpty(licFileData))
        {
            Console.WriteLine(StringResources.GetString("Output_ImportInvalidFile"));
            return;
        }

        // The null product lets ActivateKeyAsync work out the product from the file content. The
        // product comes back as the second element of the tuple.
        var importResult = await LicenseManager.Instance.ActivateKeyAsync(null, licFileData);

        var activationResult = importResult.Item1;
        var licProd = importResult.Item2;

        if (activationResult == ActivationResult.OK)
        {
            Console.WriteLine(StringResources.GetString("Output_ImportSuccess"));

            if (licProd != null && !string.IsNullOrEmpty(licProd.ProductName))
            {
                ProductManager.Refresh();
                PrintProduct(licProd.ProductName);
            }
        }
        else
        {
            Console.WriteLine(StringResources.GetString("Output_ImportFailed"));
            Console.WriteLine(StringResources.GetActivationMessage(activationResult));
        }
    }

    /// <summary>
    /// Activates a key offline from a package file, using a password. The key and the password are
    /// both required, and an empty value for either throws.
    /// </summary>
    static async Task ActivatePackageAsync(LocalActivateVerb verb)
    {
        var activateKey = verb.SerialKey;
        if (string.IsNullOrEmpty(activateKey) || string.IsNullOrEmpty(verb.Password))
            throw new InvalidOperationException();

        if (!LicenseManager.SplitKey(ref activateKey, out var productCode))
        {
            Console.WriteLine(StringResources.GetString("Output_ActivateKeyInvalid"));
            return;
        }

        var packageFilename = verb.PackagePath;
        if (string.IsNullOrEmpty(packageFilename))
        {
            // When no package path is given, the file name comes from the split key with its last
            // 11 characters removed. For example, a 20-character key yields Package_ plus its
            // first 9 characters plus .data in the current directory. This step needs a key of at
            // least 11 characters.
            var dataPath = $"Package_{activateKey.Substring(0, activateKey.Length - 11)}.data";
            try
            {
                packageFilename = Directory.GetCurrentDirectory();
                packageFilename = Path.Combine(packageFilename, dataPath);
            }
            catch
            {
            }
        }
        // A default path that does not exist is reported with the same invalid-package message as
        // a missing explicit path.
        if (string.IsNullOrEmpty(packageFilename) || !File.Exists(packageFilename))
        {
            Console.WriteLine(StringResources.GetActivationMessage(ActivationResult.LocalPackageInvalidFile));
            return;
        }

        var activationResult = await LicenseManager.Instance.ActivateAsync(activateKey, verb.Password, packageFilename);
        if (activationResult == ActivationResult.OK)
        {
            Console.WriteLine(StringResources.GetString("Output_ActivateSuccess"));
        }
        else
        {
            Console.WriteLine(StringResources.GetString("Output_ActivateFail"));
            Console.WriteLine(StringResources.GetActivationMessage(activationResult));
        }
    }

    /// <summary>
    /// Finds the stored license whose folder name starts with the normalized key. It returns the
    /// owning product and a LicenseStore for that folder.
    /// </summary>
    static (ProductEntry, LicenseStore) FindLicenseStore(string key)
    {
        if (string.IsNullOrEmpty(key))
            return (null, null);

        var iLicKeyTmp = key;

        // After Normalize, '*' becomes '0' and dashes are removed. For example, a remaining
        // "AB-1*" becomes "AB10", which is then compared as a case-insensitive prefix.
        LicenseFormat.Normalize(ref iLicKeyTmp, false, true, "");
        iLicKeyTmp = iLicKeyTmp.Replace('*', '0');
        iLicKeyTmp = iLicKeyTmp.Replace("-", string.Empty);

        var users = new List<(ProductEntry, LicenseStore)>();

        ProductManager.Refresh();

        foreach (var p in ProductManager.Products)
        {
            foreach (var p1 in p.Licenses)
            {
                // Only ProductLicenseEntry items with a folder name can be matched. All other
                // license entries are skipped.
                var p2 = p1 as ProductLicenseEntry;
                if (p2 is null || p2.FolderName is not string licSid)
                    continue;

                if (licSid.StartsWith(iLicKeyTmp, StringComparison.OrdinalIgnoreCase))
                {
                    var licUser = new LicenseStore(p.FolderPath, licSid);

                    users.Add((p, licUser));
                }
            }
        }

        // Exactly one match is required. A short prefix that fits several folders returns nulls,
        // just as no match does.
        if (users.Count == 1)
        {
            return users[0];
        }

        return (null, null);
    }

    /// <summary>
    /// --on takes precedence over --off. With neither, it only reports the active log folder, or
    /// that logging is off.
    /// </summary>
    static void Log(LogVerb verb)
    {
        if (verb.On)
        {
            AppPaths.EnableLogs();
            Console.WriteLine(StringResources.GetString("Output_LogEnabled"));
        }
        else if (verb.Off)
        {
            AppPaths.DisableLogs();
            Console.WriteLine(StringResources.GetString("Output_LogDisabled"));
        }
        else
        {
            var logsFolder = AppPaths.GetActiveLogsFolder();
            if (string.IsNullOrEmpty(logsFolder))
                Console.WriteLine(StringResources.GetString("Output_LogOff"));
            else
                Console.WriteLine(StringResources.GetString("Output_LogPath", logsFolder));
        }
    }

    /// <summary>
    /// Prints the fixed client label, with "(update)" and "(dev)" markers added for the settings
    /// that are on.
    /// </summary>
    static void Check(CheckVerb verb)
    {
        var clientLabel = "SyneNor[1.4.1]";

        if (ClientSettingsHelper.Current.AutoUpdate)
            clientLabel += "(update)";
        if (ClientSettingsHelper.Current.DevMode)
            clientLabel += "(dev)";

        Console.WriteLine(clientLabel);
    }

    /// <summary>
    /// Turns auto-update on or off and saves the settings only when the value actually changes.
    /// With neither option it prints the current state.
    /// </summary>
    static void SetAutoUpdate(AutoUpdateVerb verb)
    {
        if (verb.On)
        {
            if (!ClientSettingsHelper.Current.AutoUpdate)
            {
                ClientSettingsHelper.Current.AutoUpdate = true;
                ClientSettingsHelper.SaveSettings();
            }

            Console.WriteLine(StringResources.GetString("Output_AutoUpdateEnabled"));
        }
        else if (verb.Off)
        {
            if (ClientSettingsHelper.Current.AutoUpdate)
            {
                ClientSettingsHelper.Current.AutoUpdate = false;
                ClientSettingsHelper.SaveSettings();
            }

            Console.WriteLine(StringResources.GetString("Output_AutoUpdateDisabled"));
        }
        else
        {
            Console.WriteLine(StringResources.GetString("Output_AutoUpdateState", ClientSettingsHelper.Current.AutoUpdate ? "on" : "off"));
        }
    }

    /// <summary>
    /// Works the same way as SetAutoUpdate, but for dev mode. The change takes effect on the next
    /// run, because Main reads DevMode before any verb runs.
    /// </summary>
    static void SetDevMode(DevVerb verb)
    {
        if (verb.On)
        {
            if (!ClientSettingsHelper.Current.DevMode)
            {
                ClientSettingsHelper.Current.DevMode = true;
                ClientSettingsHelper.SaveSettings();
            }

            Console.WriteLine(StringResources.GetString("Output_DevModeEnabled"));
        }
        else if (verb.Off)
        {
            if (ClientSettingsHelper.Current.DevMode)
            {
                ClientSettingsHelper.Current.DevMode = false;
                ClientSettingsHelper.SaveSettings();
            }

            Console.WriteLine(StringResources.GetString("Output_DevModeDisabled"));
        }
        else
        {
            Console.WriteLine(StringResources.GetString("Output_DevModeState", ClientSettingsHelper.Current.DevMode ? "on" : "off"));
        }
    }

    /// <summary>
    /// Printed at the start of the list, activate, deactivate and refresh verbs whenever dev mode
    /// is on.
    /// </summary>
    static void PrintDevMode()
    {
        Console.ForegroundColor = ConsoleColor.DarkYellow;
        Console.WriteLine("DEV MODE");
        Console.ResetColor();
    }

    /// <summary>
    /// Registers a product from its code, name and GUID, and can also resolve a trial license. It
    /// then saves the product through ProductManager.
    /// </summary>
    static void AddProduct(AddProductVerb verb)
    {
        if (string.IsNullOrEmpty(verb.ProductCode) || string.IsNullOrEmpty(verb.ProductName) || string.IsNullOrEmpty(verb.ProductGuid))
        {
            Console.WriteLine(StringResources.GetString("Output_CommandParameterIncorrect"));
            return;
        }

        var licProdInfo = new ProductEntry(verb.ProductCode);

        // The TryParse result is not checked, so a malformed GUID is stored as Guid.Empty.
        Guid.TryParse(verb.ProductGuid, out var licRefProdInfo);

        // The stored code is the upper-case form, which is the same form that product lookups
        // compare against.
        licProdInfo.Details.ProductCode = licProdInfo.UpperCode;
        licProdInfo.Details.ProductTitle = verb.ProductName;
        licProdInfo.Details.ProductGuid = licRefProdInfo;

        ActivationInfo trialInfo = null;

        if (!string.IsNullOrEmpty(verb.TrialLicense))
        {
            trialInfo = LicenseManager.Instance.ResolveRequest(licProdInfo, verb.TrialLicense);
        }

        ProductManager.SaveProduct(licProdInfo, trialInfo);

        Console.WriteLine(StringResources.GetString("Output_AddProductCompleted", verb.ProductName + " (" + verb.ProductCode + ")"));
    }

    /// <summary>
    /// Builds a license file for the given targets. The licenses come either from explicit keys or
    /// from product specs filtered by feature, and the result is merged into the output file.
    /// </summary>
    static void CompileLicenses(LicenseCompileVerb verb)
    {
        if (string.IsNullOrEmpty(verb.Targets) || string.IsNullOrEmpty(verb.OutputPath))
        {
            Console.WriteLine(StringResources.GetString("Output_CommandParameterIncorrect"));
            return;
        }

        var products = new List<string>(verb.Products ?? Enumerable.Empty<string>());
        var licenses = new List<string>(verb.Keys ?? Enumerable.Empty<string>());

        if (products.Count == 0 && licenses.Count == 0)
        {
            Console.WriteLine(StringResources.GetString("Output_CommandParameterIncorrect"));
            return;
        }

        var outputFile = Path.GetFullPath(verb.OutputPath);
        if (!Directory.Exists(Path.GetDirectoryName(outputFile)))
        {
            Console.WriteLine(StringResources.GetString("Output_LicCompileNotFindOutputDir"));
            return;
        }

        Console.WriteLine(StringResources.GetString("Output_LicCompileStart"));

        // The output file is created empty up front, even if compilation later stops with an
        // error.
        if (!File.Exists(outputFile))
            File.WriteAllText(outputFile, string.Empty);

        List<LicenseEntry> lics;
        // When keys are given, the products and feature filters are ignored, and the license
        // states are not checked.
        if (licenses.Count > 0)
        {
            lics = FindLicensesByKey(licenses);
            if (lics.Count == 0)
            {
                Console.WriteLine($"{ErrorPrefix}{StringResources.GetString("Output_LicErrorNoLic")}");
                return;
            }

            WriteLicenseFile(lics, verb.Targets, outputFile);
        }
        else
        {
            Console.WriteLine(StringResources.GetString("Output_LicSearchProducts", string.Join(",", products)));

            // Features are the required ones. Additional features only widen which licenses
            // survive the filter in SelectLicenses.
            var whiteSids = new List<string>(verb.Features ?? Enumerable.Empty<string>());
            var blackSids = new List<string>(verb.AdditionalFeatures ?? Enumerable.Empty<string>());

            List<LicenseEntry> lics2;

            lics2 = FindLicensesByProduct(products);
            lics = SelectLicenses(lics2, whiteSids, blackSids, out var usedLics);
            // When nothing is selected, or any selected license is not Enterprise, the UI is
            // opened and this method waits for it to exit. The user can then fix the licenses
            // before the second search.
            if (usedLics.Count == 0 || usedLics.Any(delegate (LicenseEntry entry) { return entry is null || entry.Status != LicenseTier.Enterprise; }))
            {
                LaunchUiAndWait();
            }

            // try again
            lics2 = FindLicensesByProduct(products);
            // The search runs again whether or not the UI was opened, so the checks below always
            // use fresh data.
            lics = SelectLicenses(lics2, whiteSids, blackSids, out usedLics);

            // A missing pick, or a Basic or Free license, stops compilation with an error.
            if (usedLics.Count == 0 || usedLics.Any(delegate (LicenseEntry entry) { return entry is null || entry.Status == LicenseTier.Basic || entry.Status == LicenseTier.Free; }))
            {
                Console.WriteLine($"{ErrorPrefix}{StringResources.GetString("Output_LicErrorNoLic")}");
                return;
            }

            var hasExpiredLic = false;
            // Every Standard (expired) license is reported before stopping, so the user sees all
            // of them at once.
            foreach (var lic in usedLics.Where(delegate (LicenseEntry entry) { return entry?.Status == LicenseTier.Standard; }))
            {
                Console.WriteLine($"{ErrorPrefix}{StringResources.GetString("Output_LicErrorExpired", lic?.ProductCode ?? "")}");
                hasExpiredLic = true;
            }
            if (hasExpiredLic)
                return;

            // Premium licenses are shown as expired too, but only as warnings, and they are still
            // written.
            foreach (var lic in usedLics.Where(delegate (LicenseEntry entry) { return entry?.Status == LicenseTier.Premium; }))
            {
                Console.WriteLine($"{WarningPrefix}{StringResources.GetString("Output_LicWarningExpired", lic?.ProductCode ?? "")}");
            }

            foreach (var lic in usedLics.Where(delegate (LicenseEntry entry) { return entry?.HasRenewal == true; }))
            {
                Console.WriteLine($"{WarningPrefix}{StringResources.GetString("Output_LicWarningTrial", lic?.ProductCode ?? "")}");
            }

            // The list written here is the Premium and Enterprise licenses returned by
            // SelectLicenses, not only the licenses picked per feature.
            WriteLicenseFile(lics, verb.Targets, outputFile);
        }
    }

    /// <summary>
    /// Uses the same prefix match as FindLicenseStore, but keeps every match. One key can add
    /// several licenses, and overlapping keys can add the same license twice.
    /// </summary>
    static List<LicenseEntry> FindLicensesByKey(List<string> keys)
    {
        ProductManager.Refresh();

        var users = new List<LicenseEntry>();
        foreach (var key in keys)
        {
            if (string.IsNullOrEmpty(key))
                continue;

            var licRes = key.Trim();

            LicenseFormat.Normalize(ref licRes, false, true, "");
            licRes = licRes.Replace('*', '0');
            licRes = licRes.Replace("-", string.Empty);

            foreach (var p in ProductManager.Products)
            {
                foreach (var p1 in p.Licenses)
                {
                    var p2 = p1 as ProductLicenseEntry;
                    if (p2 is null || p2.FolderName is not string licSid)
                        continue;

                    if (licSid.StartsWith(licRes, StringComparison.OrdinalIgnoreCase))
                    {
                        users.Add(p1);
                    }
                }
            }
        }

        return users;
    }

    /// <summary>
    /// Returns every license of the listed products whose version fits that product's spec.
    /// </summary>
    static List<LicenseEntry> FindLicensesByProduct(List<string> products)
    {
        // Specs are keyed by their upper-case code. Two specs for the same code, in any letter
        // case, make ToDictionary throw.
        var prodSet = products
            .Select(delegate (string spec)
            {
                return ParseProductSpec(spec);
            })
            .ToDictionary(delegate ((string, Version, Version, Version) spec)
            {
                return spec.Item1.ToUpperInvariant();
            });

        var lics = new List<LicenseEntry>();

        ProductManager.Refresh();

        foreach (var p in ProductManager.Products)
        {
            if (prodSet.TryGetValue(p.UpperCode, out var verSpec))
            {
                foreach (var l in p.Licenses)
                {
                    // A spec with no versions matches every license. Licenses with no version
                    // match any spec. Otherwise the exact version, the minimum and the maximum
                    // must each hold when they are given.
                    var is_emp = verSpec.Item2 == null && verSpec.Item3 == null && verSpec.Item4 == null;
                    var match = (verSpec.Item2 == null || l.Version == verSpec.Item2) &&
                                (verSpec.Item3 == null || l.Version >= verSpec.Item3) &&
                                (verSpec.Item4 == null || l.Version <= verSpec.Item4);

                    var match_ge = l.HasNoVersion || is_emp || match;

                    if (match_ge)
                        lics.Add(l);
                }
            }
        }

        return lics;
    }

    /// <summary>
    /// Splits a spec on '(', ')' and '-'. "ABC" gives 1 part, so there is no version filter.
    /// "ABC(1.2)" gives "ABC", "1.2" and "", so the exact version is 1.2. "ABC(1.0-2.0)" gives 4
    /// parts, so the range is 1.0 to 2.0. "ABC(1.0-)" leaves the maximum open.
    /// </summary>
    static (string, Version, Version, Version) ParseProductSpec(string spec)
    {
        try
        {
            var strs = spec.Split(new[] { '(', ')', '-' });
            Func<string, Version> parseVer = (text) => string.IsNullOrWhiteSpace(text) ? null : Version.Parse(text.Trim());

            // Any other part count, or an unparsable version, falls back to the whole spec as the
            // code with no filter.
            return strs.Length switch
            {
                1 => (strs[0], null, null, null),
                3 => (strs[0], parseVer(strs[1]), null, null),
                4 => (strs[0], null, parseVer(strs[1]), parseVer(strs[2])),
                _ => (spec, null, null, null),
            };
        }
        catch
        {
        }

        return (spec, null, null, null);
    }

    /// <summary>
    /// Picks the license that covers each required feature and returns every Premium or Enterprise
    /// license in the candidate list. The allowed and additional lists are cleaned in place, and
    /// with no required features the caller's list is sorted in place.
    /// </summary>
    static List<LicenseEntry> SelectLicenses(List<LicenseEntry> licenses, List<string> allowed, List<string> additional, out List<LicenseEntry> used)
    {
        allowed.RemoveAll(string.IsNullOrEmpty);
        additional.RemoveAll(string.IsNullOrEmpty);

        used = new List<LicenseEntry>();

        // With no required features, only the top license after sorting is picked, or null if the
        // list is empty.
        if (allowed.Count == 0)
        {
            licenses.Sort(LicenseEntry.Compare);
            used.Add(licenses.Count == 0 ? null : licenses[0]);
        }
        else
        {
            // Licenses that carry none of the required or additional features are dropped. After
            // sorting, the first license having each required feature is picked, or null when none
            // has it.
            var allSids = new HashSet<string>(allowed.Union(additional));
            licenses = licenses.Where(delegate (LicenseEntry entry)
            {
                return entry.Features.Intersect(allSids).Any();
            })
            .ToList();
            licenses.Sort(LicenseEntry.Compare);

            foreach (var item in allowed)
            {
                used.Add(licenses.Find(delegate (LicenseEntry entry)
                {
                    return entry.Features.Contains(item);
                }));
            }
        }

        // Picks are made unique by product code. This merges one license that covers several
        // features, and also merges all the null picks into one.
        used = used.DistinctBy(delegate (LicenseEntry entry) { return entry?.ProductCode; }).ToList();
        return licenses.Where(delegate (LicenseEntry entry) { return entry.Status == LicenseTier.Premium || entry.Status == LicenseTier.Enterprise; }).ToList();
    }

    /// <summary>
    /// Opens the UI and waits for it to exit, but only in an interactive Windows session. Every
    /// failure is swallowed, so compilation goes on to its second search regardless.
    /// </summary>
    static void LaunchUiAndWait()
    {
        try
        {
            if (Environment.UserInteractive && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                var _ = AppPaths.RoamingDataRoot;

                // The copy in the desktop subfolder is preferred. The copy directly in the data
                // root is the fallback.
                var path = Path.Combine(AppPaths.RoamingDataRoot, AppPaths.DesktopFolderName, AppPaths.UiExecutableName);
                if (!File.Exists(path))
                    path = Path.Combine(AppPaths.RoamingDataRoot, AppPaths.UiExecutableName);

                if (File.Exists(path))
                {
                    var info = new ProcessStartInfo
                    {
                        FileName = path,
                        UseShellExecute = true,
                    };

                    try
                    {
                        Process.Start(info)?.WaitForExit();
                    }
                    catch
                    {
                    }
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Merges the licenses into the output file, one line per product and target pair, and then
    /// rewrites the file in sorted order.
    /// </summary>
    static void WriteLicenseFile(List<LicenseEntry> licenses, string target, string outputFile)
    {
        // The target, the machine label and the license content are Base64Url-encoded so that none
        // of them can add a ';' to a line.
        target = LicenseCrypto.Base64UrlEncodeText(target);

        // The "N" format writes the install id as 32 hex digits with no dashes.
        var user = LicenseManager.Instance.Machine.InstallId.ToString("N");
        var name = LicenseCrypto.Base64UrlEncodeText(LicenseManager.Instance.Machine.Label);
        var time = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        var usedInfo = new List<string>();
        if (File.Exists(outputFile))
            usedInfo.AddRange(File.ReadAllLines(outputFile));

        var lkeys = new Dictionary<string, string>();

        foreach (var res in usedInfo)
        {
            // Existing lines with at least six ';' fields are kept and keyed by their first two
            // fields. Shorter lines are dropped from the rewritten file.
            if (res.Contains(';'))
            {
                var parts = res.Split(';');
                if (parts.Length >= 6)
                {
                    lkeys[parts[0] + ";" + parts[1]] = res;
                }
            }
        }

        foreach (var item in licenses)
        {
            var product = item.ProductCode;
            var rosinstr = LicenseCrypto.Base64UrlEncodeText(item.Content);

            var key = product + ";" + target;

            // Each line is product;target;install id;label;Unix seconds;content. A new line
            // replaces any existing line with the same product and target.
            lkeys[key] = $"{product};{target};{user};{name};{time};{rosinstr}";

            Console.WriteLine(StringResources.GetString("Output_LicCompiling", product));
        }

        var usedInfoNew = lkeys.Values.ToList();
        // The lines are sorted with the default string comparer, so the file's order does not
        // depend on the order of the licenses or the earlier lines.
        usedInfoNew.Sort();

        File.WriteAllLines(outputFile, usedInfoNew);

        Console.WriteLine(StringResources.GetString("Output_LicCompileEnd"));
    }
}
