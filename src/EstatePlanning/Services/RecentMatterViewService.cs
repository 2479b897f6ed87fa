/*
 * Stores named filter views for recent matters as an indented JSON list in a per-user local
 * application data file. LoadViews returns the stored views with blank names dropped, sorted by
 * name ignoring case. Save and Delete each reload the whole list, replace or remove entries by
 * case-insensitive name, then rewrite the file through Write. Read and write errors are swallowed,
 * so a missing, corrupt or unreadable file acts as an empty list.
 */
using System.Text.Json;
namespace EstatePlanning.Services;
public static class RecentMatterViewService
{
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { WriteIndented = true };
    /// <summary>
    /// The folder is created on every access, so no caller has to make sure it exists first.
    /// </summary>
    private static string ViewsPath { get { var folder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),"LANRERIA","Estate Planning Software"); System.IO.Directory.CreateDirectory(folder); return System.IO.Path.Combine(folder,"recent-matter-views.json"); } }
    public static List<RecentMatterFilterView> LoadViews()
    {
        try { if(!File.Exists(ViewsPath)) return new List<RecentMatterFilterView>(); return (JsonSerializer.Deserialize<List<RecentMatterFilterView>>(File.ReadAllText(ViewsPath))??new List<RecentMatterFilterView>()).Where(x=>!string.IsNullOrWhiteSpace(x.Name)).OrderBy(x=>x.Name,StringComparer.OrdinalIgnoreCase).ToList(); }
        catch { return new List<RecentMatterFilterView>(); }
    }
    public static void Save(RecentMatterFilterView view)
    {
        if(string.IsNullOrWhiteSpace(view.Name)) return;
        // Removing matches before adding keeps names unique ignoring case: saving "Smith" when
        // "smith" exists leaves only the new "Smith" view.
        var views=LoadViews(); views.RemoveAll(x=>string.Equals(x.Name,view.Name,StringComparison.OrdinalIgnoreCase)); views.Add(view); Write(views);
    }
    public static void Delete(string name)
    {
        if(string.IsNullOrWhiteSpace(name)) return;
        var views=LoadViews(); views.RemoveAll(x=>string.Equals(x.Name,name,StringComparison.OrdinalIgnoreCase)); Write(views);
    }
    /// <summary>
    /// Filtering and sorting again keeps the file in the same order that LoadViews returns.
    /// </summary>
    private static void Write(IEnumerable<RecentMatterFilterView> views) { try { var clean=views.Where(x=>!string.IsNullOrWhiteSpace(x.Name)).OrderBy(x=>x.Name,StringComparer.OrdinalIgnoreCase).ToList(); File.WriteAllText(ViewsPath,JsonSerializer.Serialize(clean,JsonOptions)); } catch { } }
}
