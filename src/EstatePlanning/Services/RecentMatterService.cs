/*
 * Keeps a most-recent-first list of matter file paths in a JSON index under the user's local
 * application data folder, and turns that list into summary rows for a recent-matters view.
 * Register and Remove rewrite the index. LoadRecentMatters opens each listed case through
 * CaseStorage, builds a record from it, and prunes entries whose file is gone or fails to load.
 * Failures to read or write the index are swallowed, so tracking never stops the caller.
 */
using System.IO;
using System.Text.Json;
using EstatePlanning.Models;

namespace EstatePlanning.Services;

public sealed class RecentMatterRecord
{
    public string ClientName { get; set; } = "";
    public string MatterNumber { get; set; } = "";
    public string State { get; set; } = "";
    public DateTime LastModifiedUtc { get; set; }
    /// <summary>
    /// Empty when no time was set; otherwise shows local time as month/day/year with a 12-hour
    /// clock.
    /// </summary>
    public string LastModifiedDisplay => LastModifiedUtc == default ? "" : LastModifiedUtc.ToLocalTime().ToString("MM/dd/yyyy h:mm tt");
    public string PlanningType { get; set; } = "";
    public string FilePath { get; set; } = "";
}

public static class RecentMatterService
{
    /// <summary>
    /// Cap on stored paths, applied in Register and again on every save.
    /// </summary>
    private const int MaxRecent = 100;
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    /// <summary>
    /// Creates the folder on each access, so a write never fails because the directory is missing.
    /// </summary>
    private static string IndexPath
    {
        get
        {
            var root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LANRERIA", "Estate Planning Software");
            Directory.CreateDirectory(root);
            return Path.Combine(root, "recent-matters.json");
        }
    }

    /// <summary>
    /// Moves the path to the front. Any entry equal to it ignoring case is removed first, so
    /// reopening a file does not duplicate it, and the oldest entries beyond 100 drop off.
    /// </summary>
    public static void Register(string path)
    {
        if (string.IsNullOrWhiteSpace(path)) return;
        var fullPath = Path.GetFullPath(path);
        var paths = LoadPaths();
        paths.RemoveAll(x => string.Equals(x, fullPath, StringComparison.OrdinalIgnoreCase));
        paths.Insert(0, fullPath);
        SavePaths(paths.Take(MaxRecent));
    }

    public static void Remove(string path)
    {
        if (string.IsNullOrWhiteSpace(path)) return;
        var fullPath = Path.GetFullPath(path);
        var paths = LoadPaths();
        paths.RemoveAll(x => string.Equals(x, fullPath, StringComparison.OrdinalIgnoreCase));
        SavePaths(paths);
    }

    /// <summary>
    /// Returns rows newest first, with ties broken by client name ignoring case.
    /// </summary>
    public static List<RecentMatterRecord> LoadRecentMatters()
    {
        var paths = LoadPaths();
        var existing = new List<string>();
        var records = new List<RecentMatterRecord>();

        foreach (var path in paths)
        {
            try
            {
                // A missing file, or one whose load throws, is skipped and left out of existing,
                // so it drops from the index.
                if (!File.Exists(path)) continue;
                var estateCase = CaseStorage.Load(path);
                existing.Add(path);
                records.Add(ToRecord(path, estateCase));
            }
            catch
            {
            }
        }

        // Rewrites the index only when something was pruned.
        if (existing.Count != paths.Count) SavePaths(existing);

        return records
            .OrderByDescending(x => x.LastModifiedUtc)
            .ThenBy(x => x.ClientName, StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    private static RecentMatterRecord ToRecord(string path, EstateCase estateCase)
    {
        var state = !string.IsNullOrWhiteSpace(estateCase.StateSettings.StateName) ? estateCase.StateSettings.StateName : estateCase.Client.State;
        // Falls back to the file's last write time when the case carries no modification time.
        var lastModified = estateCase.LastModifiedUtc == default ? File.GetLastWriteTimeUtc(path) : estateCase.LastModifiedUtc;
        // With no display name, the file name stands in, minus its extension and any '.estate'.
        // For example, 'smith.estate.json' becomes 'smith'.
        return new RecentMatterRecord
        {
            ClientName = string.IsNullOrWhiteSpace(estateCase.Client.DisplayName) ? Path.GetFileNameWithoutExtension(path).Replace(".estate", "") : estateCase.Client.DisplayName,
            MatterNumber = estateCase.Client.MatterNumber,
            State = state,
            LastModifiedUtc = lastModified,
            PlanningType = GetPlanningType(estateCase),
            FilePath = path
        };
    }

    /// <summary>
    /// Builds a label such as 'Revocable Trust + POA / Health + Minor Beneficiary Planning'. The
    /// minor part needs a beneficiary with a non-null age below 18.
    /// </summary>
    private static string GetPlanningType(EstateCase estateCase)
    {
        var parts = new List<string>();
        parts.Add(estateCase.Trust.UseRevocableTrust ? "Revocable Trust" : "Will Plan");
        if (estateCase.FinancialPoa.IncludeInPlan || estateCase.HealthCare.IncludeInPlan) parts.Add("POA / Health");
        if (estateCase.Beneficiaries.Any(x => x.Age is < 18)) parts.Add("Minor Beneficiary Planning");
        return string.Join(" + ", parts);
    }

    private static List<string> LoadPaths()
    {
        try
        {
            if (!File.Exists(IndexPath)) return new List<string>();
            // A missing, unreadable or malformed index yields an empty list.
            return JsonSerializer.Deserialize<List<string>>(File.ReadAllText(IndexPath)) ?? new List<string>();
        }
        catch
        {
            return new List<string>();
        }
    }

    private static void SavePaths(IEnumerable<string> paths)
    {
        try
        {
            // Deduplicates ignoring case and caps the list again, so whatever list a caller passes
            // is stored in the same form.
            File.WriteAllText(IndexPath, JsonSerializer.Serialize(paths.Distinct(StringComparer.OrdinalIgnoreCase).Take(MaxRecent).ToList(), JsonOptions));
        }
        catch
        {
            // Recent matter tracking is convenience-only and should never block document access.
        }
    }
}

/// <summary>
/// Holds a named set of filter and sort choices for the recent-matters list. Each date bound is
/// paired with a flag that turns it on, and the defaults sort by last-modified time, newest first.
/// </summary>
public sealed class RecentMatterFilterView
{
    public string Name { get; set; } = "";
    public string SearchText { get; set; } = "";
    public string ClientNameFilter { get; set; } = "";
    public List<string> States { get; set; } = new();
    public List<string> PlanningTypes { get; set; } = new();
    public bool ModifiedFromEnabled { get; set; }
    public DateTime ModifiedFrom { get; set; } = DateTime.Today;
    public bool ModifiedToEnabled { get; set; }
    public DateTime ModifiedTo { get; set; } = DateTime.Today;
    public string SortProperty { get; set; } = nameof(RecentMatterRecord.LastModifiedUtc);
    public bool SortDescending { get; set; } = true;
}
