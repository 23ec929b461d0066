/*
 * Declares the command-line verbs the CommandLine parser maps arguments onto: one class per verb,
 * holding that verb's positional values and named options. Each class has a public parameterless
 * constructor, so the parser can create an instance and then fill the attributed properties from
 * the arguments.
 */
using CommandLine;
using System.Collections.Generic;

/// <summary>
/// isDefault makes this the verb used when no verb name is given, and "launch" is accepted as an
/// alias.
/// </summary>
[Verb("launch-ui", isDefault: true, new string[] { "launch" }, HelpText = "Launch UI.")]
class LaunchUiVerb
{
    public LaunchUiVerb()
    {
    }
}

[Verb("list", false, new string[] { "l" }, HelpText = "List all licenses.")]
class ListVerb
{
    public ListVerb()
    {
    }

    // A bool option acts as a switch: it is true only when -a or --all is present.
    [Option('a', "all", Default = false, HelpText = "List all licenses.")]
    public bool All { get; set; }
}

[Verb("activate", false, new string[] { "a" }, HelpText = "Activate the specified serial key.")]
class ActivateVerb
{
    public ActivateVerb()
    {
    }

    // Index 0 is the first positional argument after the verb name, and parsing fails when it is
    // missing. The property is nullable because the parser assigns it after construction.
    [Value(0, Required = true, HelpText = "The serial key.")]
    public string? SerialKey { get; set; }

    // Stays null when -o or --output is not given.
    [Option('o', "output", HelpText = "The output file path for offline mode.")]
    public string? OutputPath { get; set; }

    [Option('f', "force", HelpText = "Force to activate.")]
    public bool Force { get; set; }

    [Option("legacy", HelpText = "Generate the legacy product licenses if possible.")]
    public bool Legacy { get; set; }
}

[Verb("deactivate", false, new string[] { "d" }, HelpText = "Deactivate the specified serial key.")]
class DeactivateVerb
{
    public DeactivateVerb()
    {
    }

    // Like the other Value(0) properties, this takes the first bare argument after the verb and is
    // required.
    [Value(0, Required = true, HelpText = "Product code or with the beginning digits that could specify a unique activated serial key.")]
    public string? ProductCode { get; set; }

    [Option('o', "output", HelpText = "The output file path for offline mode.")]
    public string? OutputPath { get; set; }

    [Option('f', "force", HelpText = "Force to deactivate.")]
    public bool Force { get; set; }
}

[Verb("refresh", false, new string[] { "r" }, HelpText = "Refresh the specified serial key.")]
class RefreshVerb
{
    public RefreshVerb()
    {
    }

    [Value(0, Required = true, HelpText = "Product code or with the beginning digits that could specify a unique activated serial key.")]
    public string? ProductCode { get; set; }
}

[Verb("import", false, new string[] { "i" }, HelpText = "Import the offline license file at the specified path.")]
class ImportVerb
{
    public ImportVerb()
    {
    }

    [Value(0, Required = true, HelpText = "The path of the offline license file.")]
    public string? LicensePath { get; set; }
}

[Verb("local-activate", false, new string[] { "local" }, HelpText = "Activate license from the local package.")]
class LocalActivateVerb
{
    public LocalActivateVerb()
    {
    }

    [Value(0, Required = true, HelpText = "The serial key.")]
    public string? SerialKey { get; set; }

    // Index 1 follows index 0, so the key must come before the password on the command line.
    [Value(1, Required = true, HelpText = "The password.")]
    public string? Password { get; set; }

    [Option('p', "path", HelpText = "The path of local package.")]
    public string? PackagePath { get; set; }
}

[Verb("log", HelpText = "Enable or disable the runtime log.")]
class LogVerb
{
    public LogVerb()
    {
    }

    /// <summary>
    /// On and Off have different SetName values, which the parser treats as mutually exclusive:
    /// passing both is a parse error, and passing neither leaves both false.
    /// </summary>
    [Option("on", SetName = "on", HelpText = "Enable the runtime log.")]
    public bool On { get; set; }

    [Option("off", SetName = "off", HelpText = "Disable the runtime log.")]
    public bool Off { get; set; }
}

/// <summary>
/// Hidden verbs are left out of the generated help text but can still be parsed when typed.
/// </summary>
[Verb("check", Hidden = true)]
class CheckVerb
{
    public CheckVerb()
    {
    }
}

[Verb("auto-update", HelpText = "Enable or disable the auto update.", Hidden = true)]
class AutoUpdateVerb
{
    public AutoUpdateVerb()
    {
    }

    [Option("on", SetName = "on", HelpText = "Enable the auto update.")]
    public bool On { get; set; }

    [Option("off", SetName = "off", HelpText = "Disable the auto update.")]
    public bool Off { get; set; }
}

[Verb("dev", HelpText = "Enable or disable the dev mode.", Hidden = true)]
class DevVerb
{
    public DevVerb()
    {
    }

    [Option("on", SetName = "on", HelpText = "Enable the dev mode.")]
    public bool On { get; set; }

    [Option("off", SetName = "off", HelpText = "Disable the dev mode.")]
    public bool Off { get; set; }
}

[Verb("add-product", false, new string[] { "add" }, Hidden = true)]
class AddProductVerb
{
    public AddProductVerb()
    {
    }

    // There is no short name, so only the long form --code is accepted, and parsing fails without
    // it.
    [Option("code", Required = true, HelpText = "The product code.")]
    public string? ProductCode { get; set; }

    [Option("guid", Required = true, HelpText = "The product GUID.")]
    public string? ProductGuid { get; set; }

    [Option("name", Required = true, HelpText = "The product name.")]
    public string? ProductName { get; set; }

    [Option("lic", HelpText = "The built-in trial license.")]
    public string? TrialLicense { get; set; }
}

[Verb("license-compile", false, new string[] { "lc" }, Hidden = true)]
class LicenseCompileVerb
{
    public LicenseCompileVerb()
    {

    }

    // Separator ',' splits one argument such as "-p a,b" into the sequence a, b.
    [Option('p', "products", Separator = ',', HelpText = "The products (with version) to compile.")]
    public IEnumerable<string>? Products { get; set; }

    [Option('f', "features", Separator = ',', HelpText = "The features to compile.")]
    public IEnumerable<string>? Features { get; set; }

    [Option('a', "additional-features", Separator = ',', HelpText = "The addtional features to compile.")]
    public IEnumerable<string>? AdditionalFeatures { get; set; }

    [Option('k', "keys", Separator = ',', HelpText = "The serial keys to compile.")]
    public IEnumerable<string>? Keys { get; set; }

    // There is no Separator, so a comma-separated value stays a single string here.
    [Option('t', "targets", Required = true, HelpText = "The names of target projects or applications.")]
    public string? Targets { get; set; }

    [Option('o', "output", Required = true, HelpText = "The output file path for compiled result.")]
    public string? OutputPath { get; set; }
}
