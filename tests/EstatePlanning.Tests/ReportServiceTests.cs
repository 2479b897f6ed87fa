/*
 * Checks the text summary and warnings, the RTF and HTML files written for the full, selected and
 * demo packages, and the page count of the print preview. Each generate call writes into a fresh
 * folder under the temporary root. The preview test shows the real dialog and counts its pages
 * through a Windows Forms timer that prints the dialog's document into a PreviewPrintController.
 */
using System.Drawing.Printing;
using System.Windows.Forms;
using EstatePlanning.Models;
using EstatePlanning.Services;
using Xunit;

namespace EstatePlanning.Tests;

public class ReportServiceTests
{
    public ReportServiceTests() => TestHome.Prepare();

    /// <summary>
    /// The figures that follow come from these values: gross 450k + 50k = 500k, net 500k − 100k =
    /// 400k, non-probate 50k (the IRA), and primary shares totalling only 60%.
    /// </summary>
    private static EstateCase SampleCase(string clientName = "Jane Smith") => new()
    {
        Client = { DisplayName = clientName, MatterNumber = "EP-2026-014", Attorney = "A. Counsel", County = "Travis" },
        StateSettings = { StateName = "Texas" },
        Beneficiaries = { new Beneficiary { Name = "Ann Lee", Relationship = "Daughter", SharePercent = 60 } },
        Assets = { new AssetItem { Description = "Home", Value = 450_000m }, new AssetItem { Description = "IRA", Value = 50_000m, ProbateAsset = false } },
        Debts = { new DebtItem { Creditor = "Bank", Amount = 100_000m } },
    };

    /// <summary>
    /// A new GUID per call keeps each package's files apart, so a directory listing shows only that
    /// call's output.
    /// </summary>
    private static string NewFolder() => Path.Combine(TestHome.Root, "out-" + Guid.NewGuid().ToString("N"));

    [Fact]
    public void Summary_shows_the_client_and_the_estate_snapshot_and_warnings_flag_gaps()
    {
        var summary = ReportService.BuildSummary(SampleCase());

        Assert.Contains("Client: Jane Smith", summary);
        Assert.Contains("Matter: EP-2026-014", summary);
        Assert.Contains("Attorney: A. Counsel", summary);
        Assert.Contains("Gross estate: $500,000", summary);
        Assert.Contains("Net estate: $400,000", summary);
        Assert.Contains("Non-probate assets: $50,000", summary);
        Assert.Contains("- Primary beneficiary shares total 60% rather than 100%.", summary);

        // A whitespace-only DisplayName counts as an incomplete client name.
        var warnings = ReportService.BuildWarnings(SampleCase(clientName: " "));
        Assert.Contains("Client name is incomplete.", warnings);
        Assert.Contains("Primary beneficiary shares total 60% rather than 100%.", warnings);
    }

    [Fact]
    public void Full_package_writes_every_worksheet_and_a_selection_only_the_chosen_ones()
    {
        var c = SampleCase("Jos\u00e9 {Tax} C:\\Files <b>Smith</b>");
        var full = ReportService.GenerateDocumentPackage(c, NewFolder());

        // Eight files, sorted ordinally so the comparison does not depend on the order the
        // directory listing returns.
        Assert.Equal(new[]
        {
            "01-Estate-Planning-Case-Summary.rtf", "02-Will-Draft-Worksheet.rtf", "03-Revocable-Trust-Draft-Worksheet.rtf",
            "04-Financial-POA-Draft-Worksheet.rtf", "05-Health-Care-Directive-Draft-Worksheet.rtf", "06-HIPAA-Authorization-Worksheet.rtf",
            "07-Trust-Funding-Schedule.rtf", "Estate-Planning-Summary.html",
        }, Directory.GetFiles(full).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));

        var will = File.ReadAllText(Path.Combine(full, "02-Will-Draft-Worksheet.rtf"));
        Assert.StartsWith(@"{\rtf1", will);
        Assert.Contains(@"Client: Jos\u233? \{Tax\} C:\\Files <b>Smith</b>\par", will);
        Assert.Contains(@"County: Travis\par", will);
        Assert.Contains("Client: Jos&#233; {Tax} C:\\Files &lt;b&gt;Smith&lt;/b&gt;<br>", File.ReadAllText(Path.Combine(full, "Estate-Planning-Summary.html")));

        // The selection keys "WILL" and "Html-Summary" are matched regardless of case, and only
        // those two files are written.
        var selected = ReportService.GenerateSelectedDocumentPackage(c, NewFolder(), new[] { "WILL", "Html-Summary" });
        Assert.Equal(new[] { "02-Will-Draft-Worksheet.rtf", "Estate-Planning-Summary.html" },
            Directory.GetFiles(selected).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
    }

    [Fact]
    public void Demo_package_writes_only_the_summary_marked_as_an_evaluation_copy()
    {
        var folder = ReportService.GenerateDemoDocumentPackage(SampleCase(), NewFolder());

        var file = Assert.Single(Directory.GetFiles(folder));
        Assert.Equal("01-Estate-Planning-Case-Summary-DEMO.rtf", Path.GetFileName(file));
        var rtf = File.ReadAllText(file);
        Assert.Contains(@"{\header\pard\qc\cf1\fs44\b DEMO - EVALUATION COPY", rtf);
        Assert.Contains(@"EVALUATION COPY \u8212? LIMITED DEMO OUTPUT\par", rtf);
        Assert.Contains(@"ESTATE PLANNING CASE SUMMARY\par", rtf);
        Assert.Contains(@"Client: Jane Smith\par", rtf);
    }

    [Fact]
    public void Demo_preview_stops_at_max_pages_and_the_full_preview_shows_every_page()
    {
        var c = SampleCase();
        // Adds 150 extra asset rows so the full report runs past two pages.
        for (int i = 0; i < 150; i++)
            c.Assets.Add(new AssetItem { Description = "Asset " + i, Value = 1_000m });

        // null! is passed for the second argument. The demo preview is capped at maxPages, while
        // the full preview is not.
        Assert.Equal(2, PreviewPageCount(() => ReportService.PreviewAndPrint(c, null!, maxPages: 2, demoMode: true)));
        Assert.True(PreviewPageCount(() => ReportService.PreviewAndPrint(c, null!)) > 2);
    }

    // Runs the preview; once its dialog is open, prints the dialog's document to a preview controller to count the pages, then closes it.
    private static int PreviewPageCount(Action preview)
    {
        // Stays −1 if the timer never finds an open preview dialog.
        int pages = -1;
        // A Windows Forms timer ticks through the message loop, which keeps running while
        // preview() waits on the dialog, so the tick can find and drive the open dialog.
        using var timer = new System.Windows.Forms.Timer { Interval = 200 };
        timer.Tick += (_, _) =>
        {
            var dialog = Application.OpenForms.OfType<PrintPreviewDialog>().FirstOrDefault();
            if (dialog is null) return;
            // Stopped before printing so a later tick cannot print or close a second time.
            timer.Stop();
            var controller = new PreviewPrintController();
            // A PreviewPrintController renders the pages in memory rather than sending them to a
            // printer, and GetPreviewPageInfo then gives one entry per page.
            dialog.Document.PrintController = controller;
            dialog.Document.Print();
            pages = controller.GetPreviewPageInfo().Length;
            // Closing the dialog lets preview() return, so the count set here is what the method
            // returns.
            dialog.Close();
        };
        timer.Start();
        preview();
        return pages;
    }
}
