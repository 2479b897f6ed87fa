/*
 * Ties a registration passcode to the current machine and user. BuildInstallationId hashes the
 * machine name, user name, OS version and processor count into 20 hex digits shown in dashed
 * groups. ExpectedPasscode derives the passcode from that id with HMAC-SHA256. Register checks a
 * passcode and saves it with the id as JSON under roaming application data. IsRegistered reloads
 * that file and requires the stored id to match the current one and the stored passcode to still
 * be valid. The id is recomputed from the environment, so a change to any of those inputs makes an
 * earlier registration read as unregistered.
 */
using System.Security.Cryptography;
using System.Text;

namespace EstatePlanning.Services;

public sealed class RegistrationState
{
    public string InstallationId { get; set; } = "";
    public string Passcode { get; set; } = "";
    public DateTime RegisteredUtc { get; set; }
}

public static class RegistrationService
{
    public const string ProductSlug = "estate-planning-software";
    public const string ProductName = "Estate Planning Software";
    public const string Prefix = "EPS1-";

    private const string EmbeddedReleaseKey = "RELEASE_KEY_PLACEHOLDER";

    private static string AppDataFolder =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "LANRERIA", "EstatePlanningSoftware");

    private static string RegistrationFile =>
        Path.Combine(AppDataFolder, "registration.json");

    /// <summary>
    /// Recomputed from the environment on each read and never cached.
    /// </summary>
    public static string InstallationId => BuildInstallationId();

    public static bool IsRegistered
    {
        get
        {
            try
            {
                if (!File.Exists(RegistrationFile))
                    return false;

                var state = System.Text.Json.JsonSerializer.Deserialize<RegistrationState>(File.ReadAllText(RegistrationFile));
                if (state is null)
                    return false;

                // Normalizing both sides ignores the dashes and letter case that the id formatting
                // adds.
                return string.Equals(NormalizeInstallationId(state.InstallationId), NormalizeInstallationId(InstallationId), StringComparison.OrdinalIgnoreCase)
                    && ValidatePasscode(state.Passcode);
            }
            catch
            {
                return false;
            }
        }
    }

    public static string ExpectedPasscode(string installationId)
    {
        // Normalizing strips dashes and upper-cases letters, so dashed and undashed forms of one
        // id yield the same passcode.
        var normalized = NormalizeInstallationId(installationId);
        using var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(EmbeddedReleaseKey));
        var hash = Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(normalized)));
        // The hex text of a 32-byte hash has 64 characters, and only the first 20 are kept, giving
        // the prefix plus 20 uppercase hex digits.
        return $"{Prefix}{hash[..20]}";
    }

    public static bool ValidatePasscode(string? passcode)
    {
        if (string.IsNullOrWhiteSpace(passcode))
            return false;

        var expected = ExpectedPasscode(InstallationId);
        // The input is trimmed and both sides are upper-cased, so surrounding spaces and letter
        // case in a typed passcode are ignored.
        return CryptographicOperations.FixedTimeEquals(
            Encoding.ASCII.GetBytes(expected.ToUpperInvariant()),
            Encoding.ASCII.GetBytes(passcode.Trim().ToUpperInvariant()));
    }

    public static bool Register(string? passcode)
    {
        if (!ValidatePasscode(passcode))
            return false;

        // Only a passcode that passed validation reaches this point, and it is saved trimmed and
        // upper-cased.
        Directory.CreateDirectory(AppDataFolder);
        var state = new RegistrationState
        {
            InstallationId = InstallationId,
            Passcode = passcode!.Trim().ToUpperInvariant(),
            RegisteredUtc = DateTime.UtcNow
        };
        File.WriteAllText(RegistrationFile, System.Text.Json.JsonSerializer.Serialize(state, new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
        return true;
    }

    public static void OpenPurchasePage()
    {
        // Both query values are escaped before the URL is opened in the default browser through
        // the shell.
        var url = $"https://www.vendor.example/payment-confirmation.php?product={Uri.EscapeDataString(ProductSlug)}&installation_id={Uri.EscapeDataString(InstallationId)}";
        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
    }

    /// <summary>
    /// Keeps at most the first 20 letters or digits, upper-cased, and a null input gives an empty
    /// string.
    /// </summary>
    public static string NormalizeInstallationId(string? raw) =>
        new((raw ?? "").Where(char.IsLetterOrDigit).Select(char.ToUpperInvariant).Take(20).ToArray());

    private static string BuildInstallationId()
    {
        var raw = string.Join("|", Environment.MachineName, Environment.UserName, Environment.OSVersion.VersionString, Environment.ProcessorCount.ToString());
        var hash = SHA256.HashData(Encoding.UTF8.GetBytes(raw));
        var hex = Convert.ToHexString(hash)[..20];
        // Splits the 20 hex digits into four 5-character groups joined by dashes, giving a
        // 23-character id.
        return string.Join("-", Enumerable.Range(0, 4).Select(i => hex.Substring(i * 5, 5)));
    }
}
