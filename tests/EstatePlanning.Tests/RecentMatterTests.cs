/*
 * Tests the recent-matters list and saved filter views. Both are stored under the temporary
 * folders that TestHome sets up. Matter files are written as serialized EstateCase JSON and
 * registered by path. The test then checks how LoadRecentMatters derives each row's name, state
 * and planning type, orders the rows, and drops entries whose files are missing, unreadable or
 * removed.
 */
using System.Text.Json;
using EstatePlanning.Models;
using EstatePlanning.Services;
using Xunit;

namespace EstatePlanning.Tests;

public class RecentMatterTests
{
    /// <summary>
    /// Calling TestHome.Prepare runs its static constructor first, so the environment variables
    /// point at the temporary folders before any service reads them.
    /// </summary>
    public RecentMatterTests() => TestHome.Prepare();

    [Fact]
    public void Registered_matters_load_newest_first_and_missing_or_unreadable_files_drop_out()
    {
        var folder = Directory.CreateDirectory(Path.Combine(TestHome.Root, "matters")).FullName;
        var older = Path.Combine(folder, "Lee.estate");
        var newer = Path.Combine(folder, "Roe Family.estate");
        var broken = Path.Combine(folder, "Broken.estate");
        File.WriteAllText(older, JsonSerializer.Serialize(new EstateCase
        {
            LastModifiedUtc = new DateTime(2026, 1, 5, 0, 0, 0, DateTimeKind.Utc),
            Client = { DisplayName = "Ann Lee", MatterNumber = "M-1", State = "Iowa" },
            StateSettings = { StateName = "Ohio" },
            Trust = { UseRevocableTrust = true },
        }));
        // This case has no DisplayName, so its row takes the client name "Roe Family" from the
        // file name. With no StateSettings.StateName set here, it shows Client.State. The older
        // case shows StateName "Ohio" instead of Client.State "Iowa".
        File.WriteAllText(newer, JsonSerializer.Serialize(new EstateCase
        {
            LastModifiedUtc = new DateTime(2026, 3, 1, 0, 0, 0, DateTimeKind.Utc),
            Client = { State = "Iowa" },
            FinancialPoa = { IncludeInPlan = false },
            HealthCare = { IncludeInPlan = false },
            Beneficiaries = { new Beneficiary { Name = "Kid Roe", Age = 9 } },
        }));
        // Registered like the others but not valid JSON, so it is left out of the loaded list
        // instead of causing a failure.
        File.WriteAllText(broken, "not a matter");
        foreach (var path in new[] { broken, older, newer })
            RecentMatterService.Register(path);

        var records = RecentMatterService.LoadRecentMatters();
        // Rows come back newest LastModifiedUtc first, not in registration order. With no trust,
        // no POA or health documents and a 9-year-old beneficiary, the newer row's type is "Will
        // Plan + Minor Beneficiary Planning".
        Assert.Equal(new[]
        {
            ("Roe Family", "Iowa", "Will Plan + Minor Beneficiary Planning", newer),
            ("Ann Lee", "Ohio", "Revocable Trust + POA / Health", older),
        }, records.Select(r => (r.ClientName, r.State, r.PlanningType, r.FilePath)));
        Assert.Equal("M-1", records[1].MatterNumber);

        File.Delete(older);
        // Deleting the file alone, without calling Remove, is enough to drop the matter from the
        // list.
        Assert.Equal(new[] { newer }, RecentMatterService.LoadRecentMatters().Select(r => r.FilePath));

        RecentMatterService.Remove(newer);
        Assert.Empty(RecentMatterService.LoadRecentMatters());
    }

    [Fact]
    public void Saved_views_replace_by_name_ignoring_case_skip_blank_names_and_delete()
    {
        // "Minors" replaces "minors" because names match ignoring case, and the later name and
        // text win. The blank-named view is not saved. LoadViews returns Minors before Texas even
        // though Texas was saved first.
        RecentMatterViewService.Save(new RecentMatterFilterView { Name = "Texas", States = { "Texas" } });
        RecentMatterViewService.Save(new RecentMatterFilterView { Name = "minors", SearchText = "old" });
        RecentMatterViewService.Save(new RecentMatterFilterView { Name = "Minors", SearchText = "Minor Beneficiary" });
        RecentMatterViewService.Save(new RecentMatterFilterView { Name = "  ", SearchText = "ignored" });

        Assert.Equal(new[] { ("Minors", "Minor Beneficiary"), ("Texas", "") },
            RecentMatterViewService.LoadViews().Select(v => (v.Name, v.SearchText)));

        // Delete also matches names ignoring case.
        RecentMatterViewService.Delete("TEXAS");
        Assert.Equal(new[] { "Minors" }, RecentMatterViewService.LoadViews().Select(v => v.Name));
    }
}
