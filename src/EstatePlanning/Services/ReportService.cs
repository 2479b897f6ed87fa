/*
 * Turns an EstateCase into printable and saveable output: a plain-text case summary, a list of
 * planning alerts, draft worksheets for each instrument, RTF and HTML files, and an on-screen
 * print preview. BuildSummary is the hub. Its text is reused by the RTF summary file, the demo
 * file, the HTML page and the print preview, and its alerts section comes from BuildWarnings. The
 * package methods pick which builders run from a set of document keys, wrap their text with ToRtf
 * or ToDemoRtf, and write the result into one folder. PreviewAndPrint pages that same summary text
 * through a PrintDocument, and the page counters it keeps are shared across its event handlers.
 */
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Net;
using System.Text;
using System.Windows.Forms;
using EstatePlanning.Models;

namespace EstatePlanning.Services;

public static class ReportService
{
    /// <summary>
    /// Keys for the documents that can be generated. GenerateSelectedDocumentPackage compares them
    /// ignoring case, and a key it does not recognise produces no file.
    /// </summary>
    public const string DocumentCaseSummary = "case-summary";
    public const string DocumentWill = "will";
    public const string DocumentTrust = "trust";
    public const string DocumentFinancialPoa = "financial-poa";
    public const string DocumentHealthCare = "health-care";
    public const string DocumentHipaa = "hipaa";
    public const string DocumentFunding = "funding";
    public const string DocumentHtmlSummary = "html-summary";

    /// <summary>
    /// Builds the case summary as plain text, one item per line, grouped under capitalised section
    /// headings. Each list section prints "- None entered" when its collection is empty, so a
    /// heading is never left without content.
    /// </summary>
    public static string BuildSummary(EstateCase c)
    {
        var b = new StringBuilder();
        Line(b, "ESTATE PLANNING CASE SUMMARY");
        Line(b, new string('=', 72));
        Line(b, "Client: " + c.Client.DisplayName);
        Line(b, "Matter: " + c.Client.MatterNumber);
        Line(b, "Attorney: " + c.Client.Attorney);
        Line(b, "State: " + c.StateSettings.StateName);
        // The "d" format is the current culture's short date. The printed date therefore follows
        // the machine's regional settings and is taken at the moment the summary is built.
        Line(b, $"Prepared: {DateTime.Now:d}");
        Line(b, "");
        Line(b, "ESTATE SNAPSHOT");
        // The C0 format is the current culture's currency with no decimals. For example,
        // 1234567.89 prints as $1,234,568 under en-US.
        Line(b, $"Gross estate: {c.GrossEstate:C0}");
        Line(b, $"Debts: {c.TotalDebt:C0}");
        Line(b, $"Net estate: {c.NetEstate:C0}");
        Line(b, $"Probate assets: {c.ProbateEstate:C0}");
        Line(b, $"Non-probate assets: {c.NonProbateEstate:C0}");
        Line(b, $"Taxable estate (planning estimate): {c.TaxableEstate:C0}");
        Line(b, $"Federal basic exclusion: {c.TaxSettings.FederalBasicExclusion:C0}");
        // The DSUE line appears only when a positive amount was entered, so a zero amount leaves
        // no trace in the report.
        if (c.TaxSettings.DsueAmount > 0)
            Line(b, $"DSUE entered: {c.TaxSettings.DsueAmount:C0}");
        Line(b, $"Simplified federal estate tax estimate: {c.FederalEstateTaxEstimate:C0}");
        // The state tax estimate is printed only for states flagged as having an estate tax.
        if (c.StateSettings.HasEstateTax)
            Line(b, $"Simplified state estate tax estimate: {c.StateEstateTaxEstimate:C0}");

        Line(b, "");
        Line(b, "BENEFICIARIES");
        foreach (var x in c.Beneficiaries)
            Line(b, $"- {x.Name} | {x.Relationship} | {x.SharePercent:0.##}% | Per stirpes: {(x.PerStirpes ? "Yes" : "No")} | Contingent: {(x.Contingent ? "Yes" : "No")}");
        if (c.Beneficiaries.Count == 0) Line(b, "- None entered");

        Line(b, "");
        Line(b, "ASSETS");
        foreach (var x in c.Assets)
            Line(b, $"- {x.Description} | {x.AssetType} | {x.Owner} | {x.Value:C0} | Probate: {(x.ProbateAsset ? "Yes" : "No")} | Funding: {x.FundingAction}");
        if (c.Assets.Count == 0) Line(b, "- None entered");

        Line(b, "");
        Line(b, "DEBTS");
        foreach (var x in c.Debts)
            Line(b, $"- {x.Creditor} | {x.Description} | {x.Amount:C0}");
        if (c.Debts.Count == 0) Line(b, "- None entered");

        Line(b, "");
        Line(b, "WILL PLAN");
        Line(b, "Executor: " + c.Will.Executor);
        Line(b, "Alternate executor: " + c.Will.AlternateExecutor);
        Line(b, "Guardian: " + c.Will.Guardian);
        Line(b, "Alternate guardian: " + c.Will.AlternateGuardian);
        Line(b, "Specific bequests: " + c.Will.SpecificBequests);
        Line(b, "Residuary: " + c.Will.ResiduaryClause);

        Line(b, "");
        Line(b, "REVOCABLE TRUST PLAN");
        Line(b, "Use revocable trust: " + (c.Trust.UseRevocableTrust ? "Yes" : "No"));
        Line(b, "Trust: " + c.Trust.TrustName);
        Line(b, "Grantors: " + c.Trust.Grantors);
        Line(b, "Initial trustees: " + c.Trust.InitialTrustees);
        Line(b, "Successor trustee: " + c.Trust.SuccessorTrustee);
        Line(b, "Distribution standard: " + c.Trust.DistributionStandard);
        Line(b, "Funding instructions: " + c.Trust.FundingInstructions);

        Line(b, "");
        Line(b, "FINANCIAL POWER OF ATTORNEY");
        Line(b, "Included in plan: " + (c.FinancialPoa.IncludeInPlan ? "Yes" : "No"));
        // Agent and authority details are listed only when the financial POA is part of the plan.
        // The gifting instructions are listed only when gifting authority is also on.
        if (c.FinancialPoa.IncludeInPlan)
        {
            Line(b, "Agent: " + c.FinancialPoa.Agent);
            Line(b, "Alternate: " + c.FinancialPoa.AlternateAgent);
            Line(b, "Durable: " + (c.FinancialPoa.Durable ? "Yes" : "No"));
            Line(b, "Effective immediately: " + (c.FinancialPoa.EffectiveImmediately ? "Yes" : "No"));
            Line(b, "Gifting authority: " + (c.FinancialPoa.GiftingAuthority ? "Yes" : "No"));
            if (c.FinancialPoa.GiftingAuthority) Line(b, "Gifting instructions: " + c.FinancialPoa.GiftingAuthorityInstructions);
        }

        Line(b, "");
        Line(b, "HEALTH CARE / HIPAA");
        Line(b, "Included in plan: " + (c.HealthCare.IncludeInPlan ? "Yes" : "No"));
        // The same pattern applies here: the health-care details appear only when that directive
        // is included, and the end-of-life preference only when directions are requested.
        if (c.HealthCare.IncludeInPlan)
        {
            Line(b, "Health care agent: " + c.HealthCare.HealthCareAgent);
            Line(b, "Alternate: " + c.HealthCare.AlternateHealthCareAgent);
            Line(b, "HIPAA authorization: " + (c.HealthCare.HipaaAuthorization ? "Yes" : "No"));
            Line(b, "End-of-life directions: " + (c.HealthCare.IncludeEndOfLifeDirections ? "Yes" : "No"));
            if (c.HealthCare.IncludeEndOfLifeDirections) Line(b, "End-of-life preference: " + c.HealthCare.EndOfLifePreference);
        }

        Line(b, "");
        Line(b, "STATE / EXECUTION SETTINGS");
        Line(b, $"Will witnesses: {c.StateSettings.WillWitnesses}");
        Line(b, "Self-proving affidavit: " + (c.StateSettings.SelfProvingAffidavit ? "Yes" : "No"));
        Line(b, $"Financial POA witnesses: {c.StateSettings.FinancialPoaWitnesses}");
        Line(b, "Financial POA notary: " + (c.StateSettings.FinancialPoaNotary ? "Yes" : "No"));
        Line(b, $"Health directive witnesses: {c.StateSettings.HealthDirectiveWitnesses}");
        Line(b, "Health directive notary: " + (c.StateSettings.HealthDirectiveNotary ? "Yes" : "No"));

        Line(b, "");
        Line(b, "PLANNING ALERTS / ATTORNEY REVIEW ITEMS");
        // The alerts are recomputed on every call, so the summary always reflects the current
        // entries. An empty list gets a single explanatory line instead.
        var warnings = BuildWarnings(c);
        if (warnings.Count == 0) Line(b, "- No current software-generated planning alerts based on entered data.");
        else foreach (var w in warnings) Line(b, "- " + w);

        Line(b, "");
        Line(b, "PLANNING NOTES");
        // The notes are written as entered. Any line breaks inside them become separate lines in
        // the RTF, HTML and print output.
        Line(b, c.PlanningNotes);
        Line(b, "");
        Line(b, "ATTORNEY REVIEW REQUIRED");
        Line(b, "This software provides planning worksheets, calculations, and draft language. Verify current federal and state law, execution requirements, tax assumptions, and all client-specific provisions before use.");
        return b.ToString();
    }

    /// <summary>
    /// Collects human-readable planning alerts as strings, in a fixed order: local checks, then
    /// cross-field issues, then the remaining funding, tax and state checks. Nothing is thrown;
    /// every problem becomes a list entry.
    /// </summary>
    public static List<string> BuildWarnings(EstateCase c)
    {
        var list = new List<string>();
        if (string.IsNullOrWhiteSpace(c.Client.DisplayName)) list.Add("Client name is incomplete.");
        if (string.IsNullOrWhiteSpace(c.Will.Executor)) list.Add("No executor has been selected.");
        if (c.FinancialPoa.IncludeInPlan && string.IsNullOrWhiteSpace(c.FinancialPoa.Agent)) list.Add("Financial power of attorney is included but no agent has been selected.");
        if (c.HealthCare.IncludeInPlan && string.IsNullOrWhiteSpace(c.HealthCare.HealthCareAgent)) list.Add("Health-care directive is included but no health-care agent has been selected.");
        if (c.Trust.UseRevocableTrust && string.IsNullOrWhiteSpace(c.Trust.SuccessorTrustee)) list.Add("Revocable trust is selected but no successor trustee is entered.");
        // Primary beneficiaries are the non-contingent ones. Their shares should add up to 100,
        // with a tolerance of 0.01. For example, shares of 60 and 30 total 90, which produces
        // "Primary beneficiary shares total 90% rather than 100%."
        decimal primaryShares = c.Beneficiaries.Where(x => !x.Contingent).Sum(x => x.SharePercent);
        if (c.Beneficiaries.Any(x => !x.Contingent) && Math.Abs(primaryShares - 100m) > .01m) list.Add($"Primary beneficiary shares total {primaryShares:0.##}% rather than 100%.");
        var contingent = c.Beneficiaries.Where(x => x.Contingent).ToList();
        // The contingent group is checked only if it has members. Having no contingent
        // beneficiaries at all raises no alert.
        if (contingent.Count > 0)
        {
            decimal contingentShares = contingent.Sum(x => x.SharePercent);
            if (Math.Abs(contingentShares - 100m) > .01m) list.Add($"Contingent beneficiary shares total {contingentShares:0.##}% rather than 100%.");
        }
        // Each cross-field issue becomes one alert. Blocking issues are labelled as conflicts and
        // all other severities as review items.
        foreach (var issue in CrossFieldValidationService.Validate(c))
        {
            var label = issue.Severity == CrossFieldIssueSeverity.Blocking
                ? "Cross-field conflict"
                : "Cross-field review";
            list.Add($"{label}: {issue.Message}");
        }
        // This check only applies when a revocable trust is in use. A single asset with a blank
        // funding action is enough to add the one alert.
        if (c.Assets.Any(a => c.Trust.UseRevocableTrust && string.IsNullOrWhiteSpace(a.FundingAction))) list.Add("One or more assets have no trust-funding action.");

        // The effective exclusion is the basic exclusion plus DSUE. With 10,000,000 plus 2,000,000
        // the limit is 12,000,000, and the alert fires once the taxable estate reaches 9,600,000
        // (80%). A zero exclusion skips the check.
        decimal exclusion = c.TaxSettings.FederalBasicExclusion + c.TaxSettings.DsueAmount;
        if (exclusion > 0 && c.TaxableEstate >= exclusion * .80m) list.Add("Taxable estate is within 20% of the entered federal exclusion; review advanced tax planning.");
        if (string.IsNullOrWhiteSpace(c.StateSettings.StateName)) list.Add("No governing state has been selected.");
        if (string.IsNullOrWhiteSpace(c.StateSettings.WillExecutionNotes)) list.Add("State will-execution notes have not been reviewed/entered.");
        return list;
    }

    /// <summary>
    /// Generates the full package by passing every document key to GenerateSelectedDocumentPackage.
    /// </summary>
    public static string GenerateDocumentPackage(EstateCase c, string folder)
    {
        return GenerateSelectedDocumentPackage(
            c,
            folder,
            new[]
            {
                DocumentCaseSummary,
                DocumentWill,
                DocumentTrust,
                DocumentFinancialPoa,
                DocumentHealthCare,
                DocumentHipaa,
                DocumentFunding,
                DocumentHtmlSummary,
            });
    }

    /// <summary>
    /// Writes one file per selected document key into the folder and returns the folder path.
    /// Existing files with the same names are overwritten.
    /// </summary>
    public static string GenerateSelectedDocumentPackage(EstateCase c, string folder, IEnumerable<string> selectedDocumentKeys)
    {
        // This creates the folder and any missing parent folders. If the folder already exists,
        // nothing changes.
        Directory.CreateDirectory(folder);
        // Duplicate keys collapse in the set, and keys match regardless of case.
        var selected = selectedDocumentKeys.ToHashSet(StringComparer.OrdinalIgnoreCase);

        if (selected.Contains(DocumentCaseSummary))
            File.WriteAllText(Path.Combine(folder, "01-Estate-Planning-Case-Summary.rtf"), ToRtf(BuildSummary(c)), Encoding.ASCII);
        if (selected.Contains(DocumentWill))
            File.WriteAllText(Path.Combine(folder, "02-Will-Draft-Worksheet.rtf"), ToRtf(BuildWillDraft(c)), Encoding.ASCII);
        if (selected.Contains(DocumentTrust))
            File.WriteAllText(Path.Combine(folder, "03-Revocable-Trust-Draft-Worksheet.rtf"), ToRtf(BuildTrustDraft(c)), Encoding.ASCII);
        if (selected.Contains(DocumentFinancialPoa))
            File.WriteAllText(Path.Combine(folder, "04-Financial-POA-Draft-Worksheet.rtf"), ToRtf(BuildFinancialPoaDraft(c)), Encoding.ASCII);
        if (selected.Contains(DocumentHealthCare))
            File.WriteAllText(Path.Combine(folder, "05-Health-Care-Directive-Draft-Worksheet.rtf"), ToRtf(BuildHealthDraft(c)), Encoding.ASCII);
        if (selected.Contains(DocumentHipaa))
            File.WriteAllText(Path.Combine(folder, "06-HIPAA-Authorization-Worksheet.rtf"), ToRtf(BuildHipaaDraft(c)), Encoding.ASCII);
        if (selected.Contains(DocumentFunding))
            File.WriteAllText(Path.Combine(folder, "07-Trust-Funding-Schedule.rtf"), ToRtf(BuildFundingSchedule(c)), Encoding.ASCII);
        // The HTML summary is written as UTF-8, which matches the charset its meta tag declares.
        if (selected.Contains(DocumentHtmlSummary))
            File.WriteAllText(Path.Combine(folder, "Estate-Planning-Summary.html"), BuildHtmlSummary(c), Encoding.UTF8);
        return folder;
    }

    /// <summary>
    /// Writes only the case summary, prefixed with an evaluation notice, using the demo RTF wrapper
    /// that adds a header and banner.
    /// </summary>
    public static string GenerateDemoDocumentPackage(EstateCase c, string folder)
    {
        Directory.CreateDirectory(folder);
        var text = "EVALUATION COPY — LIMITED DEMO OUTPUT\n" +
                   "This demo generates the Estate Planning Case Summary only. Print preview is limited to the first 2 pages.\n" +
                   "Register Estate Planning Software to unlock the complete document package and remove demo limitations.\n" +
                   new string('=', 72) + "\n\n" + BuildSummary(c);
        File.WriteAllText(Path.Combine(folder, "01-Estate-Planning-Case-Summary-DEMO.rtf"), ToDemoRtf(text), Encoding.ASCII);
        return folder;
    }

    /// <summary>
    /// Shell execution lets the operating system open the folder path with its default handler
    /// rather than treating it as an executable.
    /// </summary>
    public static void OpenFolder(string folder) => Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true });

    /// <summary>
    /// Shows a modal print preview of the case summary. In demo mode each page gets a watermark, a
    /// banner and a footer, and maxPages caps how many pages are produced.
    /// </summary>
    public static void PreviewAndPrint(EstateCase c, IWin32Window owner, int? maxPages = null, bool demoMode = false)
    {
        var text = BuildSummary(c);
        using var doc = new PrintDocument { DocumentName = "Estate Planning - " + c.Client.DisplayName };
        doc.DefaultPageSettings.Margins = new Margins(55, 55, 60, 60);
        // Wrapping uses a fixed 96-character width instead of measuring text in the font, so a
        // long line can still reach close to the margin.
        var lines = WrapLines(text, 96);
        int lineIndex = 0;
        int pageNumber = 0;
        // The counters live outside the handlers and advance with each page. BeginPrint resets
        // them so that printing from the preview after it has rendered starts again at line one.
        doc.BeginPrint += (_, _) => { lineIndex = 0; pageNumber = 0; };
        doc.PrintPage += (_, e) =>
        {
            // The fonts are created and disposed for each page, so no GDI objects outlive the
            // print job.
            using var body = new Font("Segoe UI", 9.5f);
            using var small = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            float y = e.MarginBounds.Top;
            float lineHeight = body.GetHeight(e.Graphics) + 2;
            if (demoMode)
            {
                DrawDemoWatermark(e.Graphics, e.PageBounds);
                string banner = maxPages.HasValue
                    ? $"EVALUATION COPY — Preview/print limited to the first {maxPages.Value} pages of the Estate Planning Case Summary. Register to unlock full output."
                    : "EVALUATION COPY — Limited demo output. Register to unlock full output.";
                using var brush = new SolidBrush(Color.FromArgb(145, 104, 23));
                e.Graphics.DrawString(banner, small, brush, e.MarginBounds.Left, y);
                y += small.GetHeight(e.Graphics) + 10;
            }
            // Lines are drawn until the next one would cross the bottom margin. Demo mode reserves
            // an extra 24 units at the bottom for the footer.
            while (lineIndex < lines.Count && y + lineHeight < e.MarginBounds.Bottom - (demoMode ? 24 : 0))
            {
                e.Graphics.DrawString(lines[lineIndex], body, Brushes.Black, e.MarginBounds.Left, y);
                y += lineHeight;
                lineIndex++;
            }
            pageNumber++;
            if (demoMode)
            {
                // Without a page cap, the footer's "of" figure is just the current page number.
                int totalPages = maxPages ?? pageNumber;
                string footer = $"DEMO • Page {pageNumber} of {totalPages} maximum • Complete output available after registration";
                using var footerFont = new Font("Segoe UI", 8f);
                using var footerBrush = new SolidBrush(Color.FromArgb(115, 115, 115));
                var size = e.Graphics.MeasureString(footer, footerFont);
                // The footer is centred horizontally within the margins. Math.Max keeps it from
                // starting left of the margin when it is wider than the printable area.
                e.Graphics.DrawString(footer, footerFont, footerBrush, e.MarginBounds.Left + Math.Max(0, (e.MarginBounds.Width - size.Width) / 2), e.MarginBounds.Bottom - size.Height);
            }
            // Printing stops once all lines are drawn or the page cap is reached, whichever comes
            // first. For example, with maxPages = 2 a five-page summary ends after page 2.
            bool pageLimitReached = maxPages.HasValue && pageNumber >= maxPages.Value;
            e.HasMorePages = lineIndex < lines.Count && !pageLimitReached;
        };
        using var preview = new PrintPreviewDialog
        {
            Document = doc,
            Width = 1100,
            Height = 800,
            StartPosition = FormStartPosition.CenterParent,
            Text = demoMode ? "Demo Print Preview — Estate Planning Case Summary" : "Print Preview — Estate Planning Summary"
        };
        preview.ShowDialog(owner);
    }

    /// <summary>
    /// Draws the word DEMO diagonally across the page centre in a translucent brush.
    /// </summary>
    private static void DrawDemoWatermark(Graphics graphics, Rectangle pageBounds)
    {
        // Saving and restoring the graphics state keeps the translation and rotation from
        // affecting the banner and body text drawn afterwards on the same page.
        var state = graphics.Save();
        try
        {
            // The origin moves to the page centre before rotating. Drawing at minus half the text
            // size then centres the rotated word on the page.
            graphics.TranslateTransform(pageBounds.Left + (pageBounds.Width / 2f), pageBounds.Top + (pageBounds.Height / 2f));
            graphics.RotateTransform(-32);
            using var font = new Font("Segoe UI", 72, FontStyle.Bold);
            using var brush = new SolidBrush(Color.FromArgb(24, 55, 75, 68));
            var size = graphics.MeasureString("DEMO", font);
            graphics.DrawString("DEMO", font, brush, -size.Width / 2, -size.Height / 2);
        }
        finally
        {
            graphics.Restore(state);
        }
    }

    /// <summary>
    /// Splits text into lines no longer than max characters. It breaks at the last space that fits
    /// and hard-breaks when there is no usable space.
    /// </summary>
    private static List<string> WrapLines(string text, int max)
    {
        var list = new List<string>();
        // Carriage returns are stripped so that both \r\n and \n endings split cleanly on \n.
        foreach (var raw in text.Replace("\r", "").Split('\n'))
        {
            var r = raw;
            // Blank lines are kept as empty entries so that section spacing survives on the
            // printed page.
            if (r.Length == 0) { list.Add(""); continue; }
            while (r.Length > max)
            {
                // Because r is longer than max, this searches backward from index max. For a
                // 120-character line whose last space before that point is at index 90, the first
                // line is 90 characters and the rest is trimmed of leading spaces.
                int split = r.LastIndexOf(' ', Math.Min(max, r.Length - 1));
                // If no space is found, or the only space is within the first 10 characters, the
                // line is cut at exactly max characters. This avoids producing tiny fragments.
                if (split < 10) split = max;
                list.Add(r[..split]);
                r = r[split..].TrimStart();
            }
            list.Add(r);
        }
        return list;
    }

    /// <summary>
    /// Each draft builder inserts the entered values verbatim into a fixed template. Blank fields
    /// still print their labels, so the worksheet shows what remains to be filled in.
    /// </summary>
    private static string BuildWillDraft(EstateCase c) => $"LAST WILL AND TESTAMENT — DRAFT WORKSHEET\n\nClient: {c.Client.DisplayName}\nState: {c.StateSettings.StateName}\nCounty: {c.Client.County}\n\n1. EXECUTOR\nPrimary executor: {c.Will.Executor}\nAlternate executor: {c.Will.AlternateExecutor}\nWaive bond: {(c.Will.WaiveBond ? "Yes" : "No")}\n\n2. GUARDIAN\nPrimary guardian: {c.Will.Guardian}\nAlternate guardian: {c.Will.AlternateGuardian}\n\n3. SPECIFIC BEQUESTS\n{c.Will.SpecificBequests}\n\n4. RESIDUARY DISTRIBUTION\n{c.Will.ResiduaryClause}\n\n5. DIGITAL ASSETS\n{c.Will.DigitalAssetInstructions}\n\n6. FUNERAL / BURIAL WISHES\n{c.Will.FuneralBurialInstructions}\n\n7. OPTIONAL CLAUSES\nNo-contest clause requested: {(c.Will.IncludeNoContestClause ? "Yes" : "No")}\n\n8. EXECUTION SETTINGS\nWitnesses: {c.StateSettings.WillWitnesses}\nSelf-proving affidavit: {(c.StateSettings.SelfProvingAffidavit ? "Yes" : "No")}\nNotary recommended/required setting: {(c.StateSettings.WillNotaryRecommended ? "Yes" : "No")}\nNotes: {c.StateSettings.WillExecutionNotes}\n\nATTORNEY REVIEW REQUIRED. This is a planning draft and not a final legal instrument.";

    /// <summary>
    /// The special-needs instructions are printed only when special-needs review is on. Otherwise
    /// that spot is left as an empty line.
    /// </summary>
    private static string BuildTrustDraft(EstateCase c) => $"REVOCABLE TRUST — DRAFT WORKSHEET\n\nUse revocable trust: {(c.Trust.UseRevocableTrust ? "Yes" : "No")}\nTrust name: {c.Trust.TrustName}\nGrantor(s): {c.Trust.Grantors}\nInitial trustee(s): {c.Trust.InitialTrustees}\nSuccessor trustee: {c.Trust.SuccessorTrustee}\nAlternate successor trustee: {c.Trust.AlternateSuccessorTrustee}\n\nDISTRIBUTION STANDARD\n{c.Trust.DistributionStandard}\n\nSTAGED BENEFICIARY DISTRIBUTIONS\n{(c.Trust.UseStagedDistributions ? $"Yes — distribute at age {c.Trust.ChildDistributionAge}" : "No staged age selected")}\n\nSPENDTHRIFT PROVISION REQUESTED\n{(c.Trust.IncludeSpendthrift ? "Yes" : "No")}\n\nSPECIAL-NEEDS REVIEW\n{(c.Trust.SpecialNeedsReview ? "Yes" : "No")}\n{(c.Trust.SpecialNeedsReview ? c.Trust.SpecialNeedsInstructions : "")}\n\nSPECIFIC TRUST DISTRIBUTIONS\n{c.Trust.SpecificTrustDistributions}\n\nFUNDING INSTRUCTIONS\n{c.Trust.FundingInstructions}\n\nSTATE EXECUTION NOTES\n{c.StateSettings.TrustExecutionNotes}\n\nATTORNEY REVIEW REQUIRED. This is a planning draft and not a final legal instrument.";

    private static string BuildFinancialPoaDraft(EstateCase c) => $"FINANCIAL POWER OF ATTORNEY — DRAFT WORKSHEET\n\nIncluded in plan: {(c.FinancialPoa.IncludeInPlan ? "Yes" : "No")}\nPrincipal: {c.Client.DisplayName}\nAgent: {c.FinancialPoa.Agent}\nAlternate agent: {c.FinancialPoa.AlternateAgent}\nDurable: {(c.FinancialPoa.Durable ? "Yes" : "No")}\nEffective immediately: {(c.FinancialPoa.EffectiveImmediately ? "Yes" : "No")}\nGifting authority requested: {(c.FinancialPoa.GiftingAuthority ? "Yes" : "No")}\nGifting authority limits / instructions: {c.FinancialPoa.GiftingAuthorityInstructions}\nDigital-asset authority requested: {(c.FinancialPoa.DigitalAssetAuthority ? "Yes" : "No")}\n\nSPECIAL INSTRUCTIONS\n{c.FinancialPoa.SpecialInstructions}\n\nEXECUTION SETTINGS\nWitnesses: {c.StateSettings.FinancialPoaWitnesses}\nNotary: {(c.StateSettings.FinancialPoaNotary ? "Yes" : "No")}\nNotes: {c.StateSettings.FinancialPoaExecutionNotes}\n\nATTORNEY REVIEW REQUIRED. This is a planning draft and not a final legal instrument.";

    private static string BuildHealthDraft(EstateCase c) => $"HEALTH CARE DIRECTIVE / HEALTH CARE POWER OF ATTORNEY — DRAFT WORKSHEET\n\nIncluded in plan: {(c.HealthCare.IncludeInPlan ? "Yes" : "No")}\nPrincipal: {c.Client.DisplayName}\nHealth-care agent: {c.HealthCare.HealthCareAgent}\nAlternate agent: {c.HealthCare.AlternateHealthCareAgent}\n\nEND-OF-LIFE DIRECTIONS INCLUDED\n{(c.HealthCare.IncludeEndOfLifeDirections ? "Yes" : "No")}\n\nEND-OF-LIFE PREFERENCE\n{c.HealthCare.EndOfLifePreference}\n\nARTIFICIAL NUTRITION / HYDRATION\n{c.HealthCare.ArtificialNutritionHydration}\n\nORGAN DONATION DIRECTIONS INCLUDED\n{(c.HealthCare.IncludeOrganDonationDirections ? "Yes" : "No")}\n{c.HealthCare.OrganDonation}\n\nDISPOSITION OF REMAINS INSTRUCTIONS INCLUDED\n{(c.HealthCare.IncludeRemainsInstructions ? "Yes" : "No")}\n{c.HealthCare.DispositionOfRemains}\n\nINCAPACITY INSTRUCTIONS\n{c.HealthCare.IncapacityInstructions}\n\nEXECUTION SETTINGS\nWitnesses: {c.StateSettings.HealthDirectiveWitnesses}\nNotary: {(c.StateSettings.HealthDirectiveNotary ? "Yes" : "No")}\nNotes: {c.StateSettings.HealthCareExecutionNotes}\n\nATTORNEY REVIEW REQUIRED. This is a planning draft and not a final legal instrument.";

    private static string BuildHipaaDraft(EstateCase c) => $"HIPAA AUTHORIZATION — DRAFT WORKSHEET\n\nPrincipal: {c.Client.DisplayName}\nHIPAA authorization requested: {(c.HealthCare.HipaaAuthorization ? "Yes" : "No")}\nPrimary health-care agent / authorized person: {c.HealthCare.HealthCareAgent}\nAlternate authorized person: {c.HealthCare.AlternateHealthCareAgent}\n\nAdditional instructions:\n{c.HealthCare.Notes}\n\nATTORNEY REVIEW REQUIRED. Confirm all required HIPAA elements and state-specific requirements before execution.";

    /// <summary>
    /// Lists every asset with its beneficiary designation and funding action. AppendLine emits
    /// platform line endings, which ToRtf later normalises.
    /// </summary>
    private static string BuildFundingSchedule(EstateCase c)
    {
        var sb = new StringBuilder();
        sb.AppendLine("TRUST / BENEFICIARY FUNDING SCHEDULE — WORKSHEET");
        sb.AppendLine();
        sb.AppendLine($"Client: {c.Client.DisplayName}");
        sb.AppendLine($"Trust: {c.Trust.TrustName}");
        sb.AppendLine();
        foreach (var a in c.Assets)
            sb.AppendLine($"{a.Description} | {a.AssetType} | {a.Owner} | {a.Value:C0} | Beneficiary: {a.BeneficiaryDesignation} | Funding action: {a.FundingAction}");
        sb.AppendLine();
        sb.AppendLine("ATTORNEY REVIEW REQUIRED. Confirm title, beneficiary designation, tax effect, lender/custodian requirements, and transfer documents.");
        return sb.ToString();
    }

    /// <summary>
    /// Does the same job as ToRtf but adds a colour table, a page header and an evaluation banner
    /// before the escaped text.
    /// </summary>
    private static string ToDemoRtf(string text)
    {
        var sb = new StringBuilder();
        // The font and colour tables define f0, f1, cf1 and cf2. The header and banner below refer
        // to those indexes, so the table order must stay in step with them.
        sb.Append(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Segoe UI;}{\f1 Georgia;}}{\colortbl;\red205\green205\blue205;\red153\green102\blue0;}\fs22 ");
        sb.Append(@"{\header\pard\qc\cf1\fs44\b DEMO - EVALUATION COPY\b0\fs18\par}");
        sb.Append(@"\pard\qc\cf2\b\fs20 EVALUATION COPY - LIMITED OUTPUT\par ");
        sb.Append(@"\fs18 Estate Planning Case Summary only. Print preview is limited to the first 2 pages. Register to unlock the complete package.\b0\cf0\par\par ");
        // Line endings are normalised to \n so that each line break becomes exactly one \par.
        string normalized = text.Replace("\r\n", "\n").Replace("\r", "\n");
        foreach (char ch in normalized)
        {
            switch (ch)
            {
                // Backslash and braces are RTF syntax, so they are escaped to appear as literal
                // text.
                case '\\': sb.Append(@"\\"); break;
                case '{': sb.Append(@"\{"); break;
                case '}': sb.Append(@"\}"); break;
                case '\n': sb.Append(@"\par "); sb.AppendLine(); break;
                default:
                    if (ch <= 127) sb.Append(ch);
                    else { int code = (short)ch; sb.Append(@"\u").Append(code).Append('?'); }
                    break;
            }
        }
        sb.Append('}');
        return sb.ToString();
    }

    private static string ToRtf(string text)
    {
        var sb = new StringBuilder();
        sb.Append(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Segoe UI;}{\f1 Georgia;}}\fs22 ");
        string normalized = text.Replace("\r\n", "\n").Replace("\r", "\n");
        foreach (char ch in normalized)
        {
            switch (ch)
            {
                case '\\': sb.Append(@"\\"); break;
                case '{': sb.Append(@"\{"); break;
                case '}': sb.Append(@"\}"); break;
                case '\n': sb.Append(@"\par "); sb.AppendLine(); break;
                default:
                    if (ch <= 127) sb.Append(ch);
                    else { int code = (short)ch; sb.Append(@"\u").Append(code).Append('?'); }
                    break;
            }
        }
        sb.Append('}');
        return sb.ToString();
    }

    /// <summary>
    /// HTML-encodes the summary first and only then inserts &lt;br&gt; tags, so the tags themselves
    /// are not escaped while entered text cannot inject markup.
    /// </summary>
    private static string BuildHtmlSummary(EstateCase c)
    {
        string body = WebUtility.HtmlEncode(BuildSummary(c)).Replace("\r\n", "\n").Replace("\n", "<br>");
        // The CSS braces are doubled because this is an interpolated string. Only {body} is
        // substituted.
        return $@"<!doctype html><html><head><meta charset=""utf-8""><title>Estate Planning Summary</title><style>body{{font-family:Segoe UI,Arial,sans-serif;margin:40px;color:#19332c;}}main{{max-width:900px;margin:auto;background:#fff;}}h1{{font-family:Georgia,serif;color:#173f35;}}.report{{line-height:1.55;white-space:normal;}}@media print{{body{{margin:0.5in;}}}}</style></head><body><main><h1>Estate Planning Summary</h1><div class=""report"">{body}</div></main></body></html>";
    }

    /// <summary>
    /// Appends one line, using the platform newline, to the summary being built.
    /// </summary>
    private static void Line(StringBuilder b, string s = "") => b.AppendLine(s);
}
