/*
 * Checks a fresh installation under the temporary config folder. It must report itself
 * unregistered, reject the sample passcodes without writing a registration file, and expose an
 * installation ID in a fixed grouped hex form that NormalizeInstallationId can recover.
 */
using System.Text.RegularExpressions;
using EstatePlanning.Services;
using Xunit;

namespace EstatePlanning.Tests;

public class RegistrationTests
{
    public RegistrationTests() => TestHome.Prepare();

    [Fact]
    public void A_new_installation_is_unregistered_and_refuses_wrong_or_blank_passcodes()
    {
        var registrationFile = Path.Combine(TestHome.Root, "config", "LANRERIA", "EstatePlanningSoftware", "registration.json");

        Assert.False(RegistrationService.IsRegistered);
        // None of these values validate or register, and none of them create the registration file
        // checked below.
        foreach (var passcode in new[] { null, " ", "EPS1-00000000000000000000", "not a passcode" })
        {
            Assert.False(RegistrationService.ValidatePasscode(passcode));
            Assert.False(RegistrationService.Register(passcode));
        }
        Assert.False(File.Exists(registrationFile));
        Assert.False(RegistrationService.IsRegistered);

        var id = RegistrationService.InstallationId;
        // Four groups of five uppercase hex digits, joined by hyphens.
        Assert.Matches(new Regex("^[0-9A-F]{5}(-[0-9A-F]{5}){3}$"), id);
        // Normalizing the lower-cased ID with "-EXTRA" appended gives back the same 20 uppercase
        // characters without hyphens.
        Assert.Equal(id.Replace("-", ""), RegistrationService.NormalizeInstallationId(id.ToLowerInvariant() + "-EXTRA"));
    }
}
