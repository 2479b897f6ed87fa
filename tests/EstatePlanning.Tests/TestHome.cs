using System.Globalization;

namespace EstatePlanning.Tests;

// Points the services' LocalApplicationData and ApplicationData (XDG_DATA_HOME, XDG_CONFIG_HOME under Mono)
// at one temporary folder for the whole run, and reads money as en-US on the calling thread.
internal static class TestHome
{
    /// <summary>
    /// A new folder for each run, so registration, matters and views never carry over from an
    /// earlier run.
    /// </summary>
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "estate-planning-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Runs when TestHome is first used, which the test class constructors do through Prepare.
    /// </summary>
    static TestHome()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
    }

    /// <summary>
    /// Money such as "$500,000" is only formatted this way under en-US; CurrentCulture applies to
    /// this thread only.
    /// </summary>
    public static void Prepare() => CultureInfo.CurrentCulture = new CultureInfo("en-US");
}
