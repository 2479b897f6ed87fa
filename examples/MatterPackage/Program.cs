/*
 * Loads the matter named by the first argument, records it as recent, prints its planning alerts,
 * writes a full or demo package to the second argument's folder by registration, then lists recent
 * matters and optionally previews.
 */
using EstatePlanning.Services;

// Exits with code 1, before any file is read, when the matter path or output folder is missing.
if (args.Length < 2)
{
    Console.Error.WriteLine("Usage: MatterPackage.exe <matter file> <output folder> [--preview]");
    return 1;
}

var matter = CaseStorage.Load(args[0]);
RecentMatterService.Register(args[0]);

Console.WriteLine("Planning alerts:");
foreach (var warning in ReportService.BuildWarnings(matter))
    Console.WriteLine("- " + warning);

var registered = RegistrationService.IsRegistered;
var folder = registered
    ? ReportService.GenerateDocumentPackage(matter, args[1])
    : ReportService.GenerateDemoDocumentPackage(matter, args[1]);
Console.WriteLine((registered ? "Document package" : "Unregistered: demo package") + " written to " + Path.GetFullPath(folder));

Console.WriteLine("Recent matters:");
foreach (var record in RecentMatterService.LoadRecentMatters())
    Console.WriteLine($"- {record.ClientName} | {record.MatterNumber} | {record.State} | {record.PlanningType} | {record.LastModifiedDisplay}");

// Any argument equal to --preview counts, wherever it appears.
if (args.Contains("--preview"))
    ReportService.PreviewAndPrint(matter, null!, registered ? null : 2, demoMode: !registered);
return 0;
