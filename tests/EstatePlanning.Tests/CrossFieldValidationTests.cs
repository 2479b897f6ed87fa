/*
 * Checks the cross-field validator by building EstateCase objects with conflicting or leftover
 * entries and comparing what CrossFieldValidationService.Validate reports. Each test compares the
 * full list of issue codes, and usually their severities, in order. The inputs show how names are
 * compared: differences in letter case, extra spaces, a trailing period or a hyphen do not make
 * two names distinct. The last test checks that ReportService.BuildWarnings turns Blocking issues
 * into "Cross-field conflict" lines and Review issues into "Cross-field review" lines.
 */
using EstatePlanning.Models;
using EstatePlanning.Services;
using Xunit;

namespace EstatePlanning.Tests;

public class CrossFieldValidationTests
{
    /// <summary>
    /// Reduces each issue to a (Code, Severity) tuple so Assert.Equal compares whole sequences,
    /// which fixes the order the validator must emit issues in as well as their content.
    /// </summary>
    private static List<(string, CrossFieldIssueSeverity)> Issues(EstateCase c) =>
        CrossFieldValidationService.Validate(c).Select(i => (i.Code, i.Severity)).ToList();

    [Fact]
    public void Duplicate_names_within_a_tier_and_across_tiers_are_conflicts()
    {
        // "Ann Lee" and "  ann   LEE. " collide among primaries, "Bob Roe" and "bob-roe" among
        // contingents, and "Carl Day" appears in both tiers, so each tier check and the cross-tier
        // check fires exactly once.
        var c = new EstateCase
        {
            Beneficiaries =
            {
                new Beneficiary { Name = "Ann Lee", SharePercent = 40 },
                new Beneficiary { Name = "  ann   LEE. ", SharePercent = 40 },
                new Beneficiary { Name = "Carl Day", SharePercent = 20 },
                new Beneficiary { Name = "Bob Roe", Contingent = true, SharePercent = 50 },
                new Beneficiary { Name = "bob-roe", Contingent = true, SharePercent = 25 },
                new Beneficiary { Name = "CARL DAY", Contingent = true, SharePercent = 25 },
            }
        };

        Assert.Equal(new[]
        {
            ("BEN-DUP-PRIMARY", CrossFieldIssueSeverity.Blocking),
            ("BEN-DUP-CONTINGENT", CrossFieldIssueSeverity.Blocking),
            ("BEN-SAME-PRIMARY-CONTINGENT", CrossFieldIssueSeverity.Blocking),
        }, Issues(c));
    }

    [Fact]
    public void Same_person_in_a_role_and_its_successor_is_a_conflict()
    {
        // InitialTrustees is free text holding two names, and "Pat Kim" is found inside it. The
        // agent "jane smith" matches the client's DisplayName despite the case difference.
        var c = new EstateCase
        {
            Client = { DisplayName = "Jane Smith" },
            Will = { Executor = "Pat Kim", AlternateExecutor = "pat kim", Guardian = "Lou Fox", AlternateGuardian = "Lou  Fox" },
            Trust = { UseRevocableTrust = true, InitialTrustees = "Jane Smith and Pat Kim", SuccessorTrustee = "Pat Kim", AlternateSuccessorTrustee = "Pat Kim" },
            FinancialPoa = { Agent = "jane smith" },
        };

        Assert.Equal(new[]
        {
            ("WILL-EXECUTOR-ALT-SAME", CrossFieldIssueSeverity.Blocking),
            ("WILL-GUARDIAN-ALT-SAME", CrossFieldIssueSeverity.Blocking),
            ("TRUST-SUCCESSOR-IS-INITIAL", CrossFieldIssueSeverity.Blocking),
            ("TRUST-SUCCESSOR-ALT-SAME", CrossFieldIssueSeverity.Blocking),
            ("TRUST-ALT-IS-INITIAL", CrossFieldIssueSeverity.Blocking),
            ("FPOA-AGENT-IS-CLIENT", CrossFieldIssueSeverity.Blocking),
        }, Issues(c));

        // "Pat Kimball" begins with "Pat Kim" yet no longer matches, so a name must match as a
        // whole, not as a prefix of a longer name.
        c.Trust.InitialTrustees = "Jane Smith and Pat Kimball";
        Assert.DoesNotContain(Issues(c), i => i.Item1 == "TRUST-SUCCESSOR-IS-INITIAL");
    }

    [Fact]
    public void A_beneficiary_under_18_named_as_agent_or_trustee_is_for_review()
    {
        // Tim Young, age 16, is flagged in each of three roles even when written in lower case,
        // while Ada Grown, age exactly 18, is not, so 18 already counts as adult.
        var c = new EstateCase
        {
            Beneficiaries = { new Beneficiary { Name = "Tim Young", Age = 16 }, new Beneficiary { Name = "Ada Grown", Age = 18 } },
            Trust = { UseRevocableTrust = true, SuccessorTrustee = "tim young", AlternateSuccessorTrustee = "Ada Grown" },
            FinancialPoa = { Agent = "Ada Grown", AlternateAgent = "Tim Young" },
            HealthCare = { HealthCareAgent = "Tim Young" },
        };

        Assert.Equal(new[]
        {
            ("TRUST-SUCCESSOR-MINOR", CrossFieldIssueSeverity.Review),
            ("FPOA-ALT-MINOR", CrossFieldIssueSeverity.Review),
            ("HCP-AGENT-MINOR", CrossFieldIssueSeverity.Review),
        }, Issues(c));
    }

    [Fact]
    public void Text_or_data_left_for_an_unselected_option_or_document_is_a_conflict()
    {
        var c = new EstateCase
        {
            Will = { HasSpecificBequests = false, SpecificBequests = "Piano to Ann" },
            Trust = { UseRevocableTrust = false, TrustName = "Smith Family Trust" },
            FinancialPoa = { IncludeInPlan = false, Agent = "Pat Kim" },
            HealthCare = { IncludeEndOfLifeDirections = false, EndOfLifePreference = "Comfort care", OrganDonation = "Any organs" },
        };

        // Only the codes are compared here, in the order Will, Trust, financial POA, then the two
        // health-care text fields.
        Assert.Equal(new[]
        {
            "WILL-BEQUEST-TEXT-WITHOUT-SELECTION",
            "TRUST-DATA-WITHOUT-TRUST",
            "FPOA-DATA-WITHOUT-DOCUMENT",
            "HCP-ENDOFLIFE-TEXT-WITHOUT-SELECTION",
            "HCP-ORGAN-TEXT-WITHOUT-SELECTION",
        }, Issues(c).Select(i => i.Item1));
    }

    [Fact]
    public void A_consistent_case_has_no_issues()
    {
        // One person may fill several different roles, such as executor, successor trustee and
        // both agents. Primary and contingent shares each total 100 on their own. The client may
        // be an initial trustee as long as no successor is.
        var c = new EstateCase
        {
            Client = { DisplayName = "Jane Smith" },
            Beneficiaries = { new Beneficiary { Name = "Ann Lee", Age = 30, SharePercent = 100 }, new Beneficiary { Name = "Bob Roe", Contingent = true, SharePercent = 100 } },
            Will = { Executor = "Ann Lee", AlternateExecutor = "Bob Roe", HasSpecificBequests = true, SpecificBequests = "Piano to Ann" },
            Trust = { UseRevocableTrust = true, InitialTrustees = "Jane Smith", SuccessorTrustee = "Ann Lee", AlternateSuccessorTrustee = "Bob Roe" },
            FinancialPoa = { Agent = "Ann Lee", AlternateAgent = "Bob Roe" },
            HealthCare = { HealthCareAgent = "Ann Lee", AlternateHealthCareAgent = "Bob Roe" },
        };

        Assert.Empty(Issues(c));
    }

    [Fact]
    public void BuildWarnings_labels_blocking_issues_as_conflicts_and_review_issues_as_reviews()
    {
        var c = new EstateCase
        {
            Beneficiaries = { new Beneficiary { Name = "Tim Young", Age = 16, SharePercent = 100 } },
            Will = { Executor = "Pat Kim", AlternateExecutor = "Pat Kim" },
            HealthCare = { HealthCareAgent = "Tim Young" },
        };

        // Pat Kim as both executor and alternate yields a Blocking issue, and a 16-year-old
        // health-care agent yields a Review issue. StartsWith is used because each warning line
        // may carry more text after the message.
        var warnings = ReportService.BuildWarnings(c);

        Assert.Contains(warnings, w => w.StartsWith("Cross-field conflict: The primary executor and alternate executor are the same person."));
        Assert.Contains(warnings, w => w.StartsWith("Cross-field review: Tim Young is listed as a beneficiary age 16 and is also named as health-care agent."));
    }
}
