/*
 * Checks an estate case for contradictions between fields and returns each problem found as a
 * coded issue, without changing the case. Validate runs six checks in a fixed order, and each
 * appends to one shared list, so issues come out grouped by area: beneficiaries, will roles, trust
 * roles, financial power of attorney, health care, then stale detail left under unselected
 * options. Names are compared through a normalizer that lowercases text and reduces punctuation
 * and spacing to single spaces, so small typing differences still count as the same person. Minors
 * named to a fiduciary role are marked Review; every other issue is Blocking.
 */
using EstatePlanning.Models;

namespace EstatePlanning.Services;

public static class CrossFieldValidationService
{
    /// <summary>
    /// Returns an empty list when nothing conflicts. One field can raise several issues, because no
    /// check suppresses another.
    /// </summary>
    public static List<CrossFieldIssue> Validate(EstateCase c)
    {
        var issues = new List<CrossFieldIssue>();

        // The trust, POA and health-care checks return early when their document is not in the
        // plan, so stale data in an excluded document is caught only by ValidateSelectionConflicts
        // at the end.
        ValidateBeneficiaries(c, issues);
        ValidateWillRoles(c, issues);
        ValidateTrustRoles(c, issues);
        ValidateFinancialPoa(c, issues);
        ValidateHealthCare(c, issues);
        ValidateSelectionConflicts(c, issues);

        return issues;
    }

    /// <summary>
    /// Flags names repeated within one tier and names that sit in both tiers. Entries with blank
    /// names are ignored throughout.
    /// </summary>
    private static void ValidateBeneficiaries(EstateCase c, List<CrossFieldIssue> issues)
    {
        var primary = c.Beneficiaries.Where(b => !b.Contingent).ToList();
        var contingent = c.Beneficiaries.Where(b => b.Contingent).ToList();

        AddDuplicateNameIssues(primary, "BEN-DUP-PRIMARY", "primary", issues);
        AddDuplicateNameIssues(contingent, "BEN-DUP-CONTINGENT", "contingent", issues);

        // Maps each normalized name to the first entry's trimmed spelling, which is the spelling
        // the message shows. Grouping first keeps ToDictionary from throwing on names that repeat
        // within the tier.
        var primaryNames = primary
            .Where(b => !string.IsNullOrWhiteSpace(b.Name))
            .GroupBy(b => NormalizeName(b.Name))
            .Where(g => !string.IsNullOrWhiteSpace(g.Key))
            .ToDictionary(g => g.Key, g => g.First().Name.Trim());

        var contingentNames = contingent
            .Where(b => !string.IsNullOrWhiteSpace(b.Name))
            .GroupBy(b => NormalizeName(b.Name))
            .Where(g => !string.IsNullOrWhiteSpace(g.Key))
            .ToDictionary(g => g.Key, g => g.First().Name.Trim());

        // Adds one issue per shared name. For example, primary 'Mary Smith' and contingent 'mary
        // smith' both normalize to 'mary smith' and produce a single issue.
        foreach (var key in primaryNames.Keys.Intersect(contingentNames.Keys))
        {
            issues.Add(new CrossFieldIssue(
                "BEN-SAME-PRIMARY-CONTINGENT",
                $"{primaryNames[key]} is listed as both a primary and contingent beneficiary. Use distinct tiers or remove the duplicate designation.",
                CrossFieldIssueSeverity.Blocking));
        }
    }

    /// <summary>
    /// Emits one issue for each normalized name that occurs more than once in the given tier, and
    /// lists every share so the user can see what to combine.
    /// </summary>
    private static void AddDuplicateNameIssues(IEnumerable<Beneficiary> source, string code, string tier, List<CrossFieldIssue> issues)
    {
        foreach (var group in source
            .Where(b => !string.IsNullOrWhiteSpace(b.Name))
            .GroupBy(b => NormalizeName(b.Name))
            .Where(g => !string.IsNullOrWhiteSpace(g.Key) && g.Count() > 1))
        {
            var name = group.First().Name.Trim();
            // Shares show up to two decimals, so entries of 50, 25 and 33.333 read '50% + 25% +
            // 33.33%'.
            var shares = string.Join(" + ", group.Select(b => $"{b.SharePercent:0.##}%"));
            issues.Add(new CrossFieldIssue(
                code,
                $"{name} appears more than once in the {tier} beneficiary tier ({shares}). Combine the entries or correct the beneficiary names.",
                CrossFieldIssueSeverity.Blocking));
        }
    }

    private static void ValidateWillRoles(EstateCase c, List<CrossFieldIssue> issues)
    {
        // SamePerson is false when either name is blank, so an empty alternate never triggers
        // this.
        if (SamePerson(c.Will.Executor, c.Will.AlternateExecutor))
        {
            issues.Add(new CrossFieldIssue(
                "WILL-EXECUTOR-ALT-SAME",
                "The primary executor and alternate executor are the same person. Select a different alternate executor or leave the alternate blank.",
                CrossFieldIssueSeverity.Blocking));
        }

        if (SamePerson(c.Will.Guardian, c.Will.AlternateGuardian))
        {
            issues.Add(new CrossFieldIssue(
                "WILL-GUARDIAN-ALT-SAME",
                "The primary guardian and alternate guardian are the same person. Select a different alternate guardian or leave the alternate blank.",
                CrossFieldIssueSeverity.Blocking));
        }
    }

    private static void ValidateTrustRoles(EstateCase c, List<CrossFieldIssue> issues)
    {
        // Trustee succession is checked only when the revocable trust is selected.
        if (!c.Trust.UseRevocableTrust) return;

        // InitialTrustees is free text that may name several people, so the successor is searched
        // for as a whole-word run inside it rather than compared for equality.
        if (PersonAppearsInList(c.Trust.InitialTrustees, c.Trust.SuccessorTrustee))
        {
            issues.Add(new CrossFieldIssue(
                "TRUST-SUCCESSOR-IS-INITIAL",
                "Successor trustee " + Display(c.Trust.SuccessorTrustee) + " also appears in the initial trustee field. A successor should be distinct from the person(s) serving initially.",
                CrossFieldIssueSeverity.Blocking));
        }

        if (SamePerson(c.Trust.SuccessorTrustee, c.Trust.AlternateSuccessorTrustee))
        {
            issues.Add(new CrossFieldIssue(
                "TRUST-SUCCESSOR-ALT-SAME",
                "The successor trustee and alternate successor trustee are the same person. Select a different alternate successor trustee.",
                CrossFieldIssueSeverity.Blocking));
        }

        if (PersonAppearsInList(c.Trust.InitialTrustees, c.Trust.AlternateSuccessorTrustee))
        {
            issues.Add(new CrossFieldIssue(
                "TRUST-ALT-IS-INITIAL",
                "Alternate successor trustee " + Display(c.Trust.AlternateSuccessorTrustee) + " also appears in the initial trustee field. Review the trustee succession order.",
                CrossFieldIssueSeverity.Blocking));
        }

        // These minor checks run after the conflict checks and add Review issues, not Blocking
        // ones.
        AddMinorRoleIssue(c, c.Trust.SuccessorTrustee, "TRUST-SUCCESSOR-MINOR", "successor trustee", issues);
        AddMinorRoleIssue(c, c.Trust.AlternateSuccessorTrustee, "TRUST-ALT-MINOR", "alternate successor trustee", issues);
    }

    private static void ValidateFinancialPoa(EstateCase c, List<CrossFieldIssue> issues)
    {
        // The agent and the alternate may be neither the client nor each other, and each is then
        // checked against minor beneficiaries.
        if (!c.FinancialPoa.IncludeInPlan) return;

        // The client is identified by DisplayName, compared after normalization.
        if (SamePerson(c.Client.DisplayName, c.FinancialPoa.Agent))
        {
            issues.Add(new CrossFieldIssue(
                "FPOA-AGENT-IS-CLIENT",
                "The client is named as their own financial power-of-attorney agent. Select another person or correct the name.",
                CrossFieldIssueSeverity.Blocking));
        }

        if (SamePerson(c.Client.DisplayName, c.FinancialPoa.AlternateAgent))
        {
            issues.Add(new CrossFieldIssue(
                "FPOA-ALT-IS-CLIENT",
                "The client is named as their own alternate financial power-of-attorney agent. Select another person or correct the name.",
                CrossFieldIssueSeverity.Blocking));
        }

        if (SamePerson(c.FinancialPoa.Agent, c.FinancialPoa.AlternateAgent))
        {
            issues.Add(new CrossFieldIssue(
                "FPOA-AGENT-ALT-SAME",
                "The primary and alternate financial power-of-attorney agents are the same person. Select a different alternate agent.",
                CrossFieldIssueSeverity.Blocking));
        }

        AddMinorRoleIssue(c, c.FinancialPoa.Agent, "FPOA-AGENT-MINOR", "financial power-of-attorney agent", issues);
        AddMinorRoleIssue(c, c.FinancialPoa.AlternateAgent, "FPOA-ALT-MINOR", "alternate financial power-of-attorney agent", issues);
    }

    private static void ValidateHealthCare(EstateCase c, List<CrossFieldIssue> issues)
    {
        // Runs only when the health-care directive is in the plan, and mirrors the financial POA
        // checks using the health-care fields.
        if (!c.HealthCare.IncludeInPlan) return;

        if (SamePerson(c.Client.DisplayName, c.HealthCare.HealthCareAgent))
        {
            issues.Add(new CrossFieldIssue(
                "HCP-AGENT-IS-CLIENT",
                "The client is named as their own health-care agent. Select another person or correct the name.",
                CrossFieldIssueSeverity.Blocking));
        }

        if (SamePerson(c.Client.DisplayName, c.HealthCare.AlternateHealthCareAgent))
        {
            issues.Add(new CrossFieldIssue(
                "HCP-ALT-IS-CLIENT",
                "The client is named as their own alternate health-care agent. Select another person or correct the name.",
                CrossFieldIssueSeverity.Blocking));
        }

        if (SamePerson(c.HealthCare.HealthCareAgent, c.HealthCare.AlternateHealthCareAgent))
        {
            issues.Add(new CrossFieldIssue(
                "HCP-AGENT-ALT-SAME",
                "The primary and alternate health-care agents are the same person. Select a different alternate agent.",
                CrossFieldIssueSeverity.Blocking));
        }

        AddMinorRoleIssue(c, c.HealthCare.HealthCareAgent, "HCP-AGENT-MINOR", "health-care agent", issues);
        AddMinorRoleIssue(c, c.HealthCare.AlternateHealthCareAgent, "HCP-ALT-MINOR", "alternate health-care agent", issues);
    }

    /// <summary>
    /// Catches detail text left behind after an option was turned off, whatever the include flags
    /// are. Checks for text under an unselected sub-option apply only when the parent document or
    /// trust is included, so one stale value raises at most one issue.
    /// </summary>
    private static void ValidateSelectionConflicts(EstateCase c, List<CrossFieldIssue> issues)
    {
        if (!c.Will.HasSpecificBequests && !string.IsNullOrWhiteSpace(c.Will.SpecificBequests))
        {
            issues.Add(new CrossFieldIssue(
                "WILL-BEQUEST-TEXT-WITHOUT-SELECTION",
                "Specific-bequest instructions are entered even though 'specific bequests' is not selected. Select the option or clear the stale instructions.",
                CrossFieldIssueSeverity.Blocking));
        }

        if (!c.Trust.UseRevocableTrust && HasTrustSpecificData(c.Trust))
        {
            issues.Add(new CrossFieldIssue(
                "TRUST-DATA-WITHOUT-TRUST",
                "Trust-specific names or instructions are still entered even though the revocable-trust plan is not selected. Re-enable the trust or clear the stale trust data.",
                CrossFieldIssueSeverity.Blocking));
        }

        // When the trust is off, special-needs text is already covered by
        // TRUST-DATA-WITHOUT-TRUST, so this looks only at an active trust.
        if (c.Trust.UseRevocableTrust && !c.Trust.SpecialNeedsReview)
        {
            if (!string.IsNullOrWhiteSpace(c.Trust.SpecialNeedsInstructions))
            {
                issues.Add(new CrossFieldIssue(
                    "TRUST-SPECIAL-DETAIL-WITHOUT-SELECTION",
                    "Special-needs review instructions are entered even though special-needs review is not selected.",
                    CrossFieldIssueSeverity.Blocking));
            }
        }

        if (!c.FinancialPoa.IncludeInPlan && HasFinancialPoaSpecificData(c.FinancialPoa))
        {
            issues.Add(new CrossFieldIssue(
                "FPOA-DATA-WITHOUT-DOCUMENT",
                "Financial POA agent or authority details are entered even though the financial power of attorney is excluded from the plan. Re-enable the document or clear the stale selections.",
                CrossFieldIssueSeverity.Blocking));
        }

        if (c.FinancialPoa.IncludeInPlan && !c.FinancialPoa.GiftingAuthority && !string.IsNullOrWhiteSpace(c.FinancialPoa.GiftingAuthorityInstructions))
        {
            issues.Add(new CrossFieldIssue(
                "FPOA-GIFT-TEXT-WITHOUT-AUTHORITY",
                "Gifting-authority instructions are entered even though gifting authority is not selected.",
                CrossFieldIssueSeverity.Blocking));
        }

        if (!c.HealthCare.IncludeInPlan && HasHealthCareSpecificData(c.HealthCare))
        {
            issues.Add(new CrossFieldIssue(
                "HCP-DATA-WITHOUT-DOCUMENT",
                "Health-care agent or directive details are entered even though the health-care directive is excluded from the plan. Re-enable the document or clear the stale selections.",
                CrossFieldIssueSeverity.Blocking));
        }

        if (c.HealthCare.IncludeInPlan && !c.HealthCare.IncludeEndOfLifeDirections)
        {
            if (!string.IsNullOrWhiteSpace(c.HealthCare.EndOfLifePreference) ||
                !string.IsNullOrWhiteSpace(c.HealthCare.ArtificialNutritionHydration))
            {
                issues.Add(new CrossFieldIssue(
                    "HCP-ENDOFLIFE-TEXT-WITHOUT-SELECTION",
                    "End-of-life or nutrition/hydration instructions are entered even though end-of-life directions are not selected.",
                    CrossFieldIssueSeverity.Blocking));
            }
        }

        if (c.HealthCare.IncludeInPlan && !c.HealthCare.IncludeOrganDonationDirections && !string.IsNullOrWhiteSpace(c.HealthCare.OrganDonation))
        {
            issues.Add(new CrossFieldIssue(
                "HCP-ORGAN-TEXT-WITHOUT-SELECTION",
                "Organ-donation instructions are entered even though organ-donation directions are not selected.",
                CrossFieldIssueSeverity.Blocking));
        }

        if (c.HealthCare.IncludeInPlan && !c.HealthCare.IncludeRemainsInstructions && !string.IsNullOrWhiteSpace(c.HealthCare.DispositionOfRemains))
        {
            issues.Add(new CrossFieldIssue(
                "HCP-REMAINS-TEXT-WITHOUT-SELECTION",
                "Disposition-of-remains instructions are entered even though that option is not selected.",
                CrossFieldIssueSeverity.Blocking));
        }
    }

    /// <summary>
    /// True if any trust field is filled in or the special-needs flag is set. A set flag alone
    /// counts as stale data when the trust is off.
    /// </summary>
    private static bool HasTrustSpecificData(TrustPlan trust)
    {
        return !string.IsNullOrWhiteSpace(trust.TrustName) ||
               !string.IsNullOrWhiteSpace(trust.Grantors) ||
               !string.IsNullOrWhiteSpace(trust.InitialTrustees) ||
               !string.IsNullOrWhiteSpace(trust.SuccessorTrustee) ||
               !string.IsNullOrWhiteSpace(trust.AlternateSuccessorTrustee) ||
               !string.IsNullOrWhiteSpace(trust.SpecificTrustDistributions) ||
               !string.IsNullOrWhiteSpace(trust.FundingInstructions) ||
               trust.SpecialNeedsReview ||
               !string.IsNullOrWhiteSpace(trust.SpecialNeedsInstructions);
    }

    /// <summary>
    /// The gifting flag counts as data too, so an excluded POA that still has GiftingAuthority set
    /// raises FPOA-DATA-WITHOUT-DOCUMENT.
    /// </summary>
    private static bool HasFinancialPoaSpecificData(FinancialPoaPlan poa)
    {
        return !string.IsNullOrWhiteSpace(poa.Agent) ||
               !string.IsNullOrWhiteSpace(poa.AlternateAgent) ||
               poa.GiftingAuthority ||
               !string.IsNullOrWhiteSpace(poa.GiftingAuthorityInstructions) ||
               !string.IsNullOrWhiteSpace(poa.SpecialInstructions);
    }

    /// <summary>
    /// Any of the three option flags, any agent name or any instruction text makes an excluded
    /// directive count as holding stale data.
    /// </summary>
    private static bool HasHealthCareSpecificData(HealthCarePlan health)
    {
        return !string.IsNullOrWhiteSpace(health.HealthCareAgent) ||
               !string.IsNullOrWhiteSpace(health.AlternateHealthCareAgent) ||
               health.IncludeEndOfLifeDirections ||
               !string.IsNullOrWhiteSpace(health.EndOfLifePreference) ||
               !string.IsNullOrWhiteSpace(health.ArtificialNutritionHydration) ||
               health.IncludeOrganDonationDirections ||
               !string.IsNullOrWhiteSpace(health.OrganDonation) ||
               health.IncludeRemainsInstructions ||
               !string.IsNullOrWhiteSpace(health.DispositionOfRemains) ||
               !string.IsNullOrWhiteSpace(health.IncapacityInstructions);
    }

    /// <summary>
    /// Adds a Review issue when the role holder matches a beneficiary aged 0 to 17. Blank role
    /// names and null ages add nothing.
    /// </summary>
    private static void AddMinorRoleIssue(EstateCase c, string roleName, string code, string roleLabel, List<CrossFieldIssue> issues)
    {
        if (string.IsNullOrWhiteSpace(roleName)) return;
        // Searches both tiers and uses only the first matching beneficiary, so when a name is
        // duplicated the first entry's age decides.
        var bene = c.Beneficiaries.FirstOrDefault(b => SamePerson(b.Name, roleName));
        // Example: if beneficiary 'Sam Lee', aged 16, is named successor trustee, this yields
        // TRUST-SUCCESSOR-MINOR. At age 18, or with no age, nothing is added.
        if (bene?.Age is >= 0 and < 18)
        {
            issues.Add(new CrossFieldIssue(
                code,
                $"{Display(roleName)} is listed as a beneficiary age {bene.Age} and is also named as {roleLabel}. Review timing, eligibility, and the beneficiary age with counsel before finalizing the role.",
                CrossFieldIssueSeverity.Review));
        }
    }

    /// <summary>
    /// Normalizes both sides and requires the person to match whole words. 'john smith' is found in
    /// 'jane doe and john smith' by the suffix test, but 'ann' is not found in 'anna lee'. A blank
    /// person or a blank list gives false.
    /// </summary>
    private static bool PersonAppearsInList(string listText, string person)
    {
        var needle = NormalizeName(person);
        if (string.IsNullOrWhiteSpace(needle)) return false;
        var normalized = NormalizeName(listText);
        if (string.IsNullOrWhiteSpace(normalized)) return false;

        return normalized == needle ||
               normalized.StartsWith(needle + " ", StringComparison.Ordinal) ||
               normalized.EndsWith(" " + needle, StringComparison.Ordinal) ||
               normalized.Contains(" " + needle + " ", StringComparison.Ordinal);
    }

    /// <summary>
    /// Compares the normalized names. Two blanks never count as the same person, so empty optional
    /// roles never conflict.
    /// </summary>
    private static bool SamePerson(string? left, string? right)
    {
        var a = NormalizeName(left);
        var b = NormalizeName(right);
        return !string.IsNullOrWhiteSpace(a) && a == b;
    }

    /// <summary>
    /// Lowercases the text, keeps only letters and digits, and turns each run of other characters
    /// into one space. For example, '  O'Brien,  Mary ' becomes 'o brien mary', and null or
    /// whitespace yields an empty string.
    /// </summary>
    private static string NormalizeName(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return "";
        var sb = new System.Text.StringBuilder();
        var pendingSpace = false;
        foreach (var ch in value.Trim().ToLowerInvariant())
        {
            if (char.IsLetterOrDigit(ch))
            {
                // A space is written only between kept characters, so leading separators never
                // produce a leading space.
                if (pendingSpace && sb.Length > 0) sb.Append(' ');
                sb.Append(ch);
                pendingSpace = false;
            }
            else
            {
                pendingSpace = true;
            }
        }
        return sb.ToString().Trim();
    }

    /// <summary>
    /// Shows the trimmed name, or a generic phrase when the name is blank so messages still read as
    /// sentences.
    /// </summary>
    private static string Display(string? value) => string.IsNullOrWhiteSpace(value) ? "the selected person" : value.Trim();
}
