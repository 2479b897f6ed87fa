/*
 * Mutable data classes that make up the sections of an EstateCase, each property given a default
 * so a new case starts filled in rather than null. The list-item classes for beneficiaries, gifts,
 * assets and debts carry DisplayName captions for UI that reads ComponentModel metadata, such as
 * grid column headers; the plan and settings classes do not. Nothing here validates values or
 * links items together, and references between items, such as a debt's linked asset, are free
 * text.
 */
using System;
using System.ComponentModel;

namespace EstatePlanning.Models;

public sealed class ClientProfile
{
    public string DisplayName { get; set; } = "";
    public string MatterNumber { get; set; } = "";
    public string Attorney { get; set; } = "";
    public string State { get; set; } = "";
    public string County { get; set; } = "";
}

public sealed class Beneficiary
{
    [DisplayName("Name")]
    public string Name { get; set; } = "";
    [DisplayName("Relationship")]
    public string Relationship { get; set; } = "";
    [DisplayName("Age")]
    public int? Age { get; set; }
    /// <summary>
    /// Stored as entered; no range is enforced and nothing here requires the shares to add up to
    /// 100.
    /// </summary>
    [DisplayName("Share %")]
    public decimal SharePercent { get; set; }
    [DisplayName("Contingent")]
    public bool Contingent { get; set; }
    /// <summary>
    /// Defaults to true, so a new beneficiary row starts as per stirpes until the user clears it.
    /// </summary>
    [DisplayName("Per Stirpes")]
    public bool PerStirpes { get; set; } = true;
    [DisplayName("Notes")]
    public string Notes { get; set; } = "";
}

public sealed class GiftItem
{
    [DisplayName("Gift Date")]
    public DateTime GiftDate { get; set; } = DateTime.Today;
    [DisplayName("Donee")]
    public string Donee { get; set; } = "";
    [DisplayName("Description")]
    public string Description { get; set; } = "";
    [DisplayName("Fair Market Value")]
    public decimal FairMarketValue { get; set; }
    /// <summary>
    /// Entered by hand; it is not derived here from TaxSettings.AnnualGiftExclusion or
    /// FairMarketValue.
    /// </summary>
    [DisplayName("Annual Exclusion Applied")]
    public decimal AnnualExclusionApplied { get; set; }
    [DisplayName("Gift Splitting")]
    public bool GiftSplitting { get; set; }
    [DisplayName("Form 709 Review")]
    public bool Form709Review { get; set; }
    [DisplayName("Notes")]
    public string Notes { get; set; } = "";
}

public sealed class AssetItem
{
    [DisplayName("Description")]
    public string Description { get; set; } = "";
    [DisplayName("Asset Type")]
    public string AssetType { get; set; } = "";
    [DisplayName("Owner / Title")]
    public string Owner { get; set; } = "";
    [DisplayName("Value")]
    public decimal Value { get; set; }
    /// <summary>
    /// Defaults to true, so a new asset counts toward EstateCase.ProbateEstate until cleared, and
    /// otherwise toward NonProbateEstate.
    /// </summary>
    [DisplayName("Probate")]
    public bool ProbateAsset { get; set; } = true;
    /// <summary>
    /// Also defaults to true; clearing it drops the asset's value from TaxableEstate and from both
    /// tax estimates, but not from GrossEstate.
    /// </summary>
    [DisplayName("Taxable Estate")]
    public bool IncludeInTaxableEstate { get; set; } = true;
    [DisplayName("Beneficiary / TOD / POD")]
    public string BeneficiaryDesignation { get; set; } = "";
    [DisplayName("Funding Action")]
    public string FundingAction { get; set; } = "";
    [DisplayName("Notes")]
    public string Notes { get; set; } = "";
}

public sealed class DebtItem
{
    [DisplayName("Creditor")]
    public string Creditor { get; set; } = "";
    [DisplayName("Description")]
    public string Description { get; set; } = "";
    [DisplayName("Amount")]
    public decimal Amount { get; set; }
    /// <summary>
    /// Plain text, not a reference to an AssetItem, so renaming an asset does not update it.
    /// </summary>
    [DisplayName("Linked Asset")]
    public string LinkedAsset { get; set; } = "";
    /// <summary>
    /// Only a flag; Amount is still subtracted in EstateCase's totals whether or not the debt is
    /// secured.
    /// </summary>
    [DisplayName("Secured")]
    public bool Secured { get; set; }
    [DisplayName("Notes")]
    public string Notes { get; set; } = "";
}

public sealed class WillPlan
{
    public string Executor { get; set; } = "";
    public string AlternateExecutor { get; set; } = "";
    public string Guardian { get; set; } = "";
    public string AlternateGuardian { get; set; } = "";
    public bool HasSpecificBequests { get; set; }
    public string SpecificBequests { get; set; } = "";
    public string ResiduaryClause { get; set; } = "";
    public string DigitalAssetInstructions { get; set; } = "";
    public string FuneralBurialInstructions { get; set; } = "";
    public bool WaiveBond { get; set; } = true;
    public bool IncludeNoContestClause { get; set; }
    public string Notes { get; set; } = "";
}

public sealed class TrustPlan
{
    public bool UseRevocableTrust { get; set; }
    public string TrustName { get; set; } = "";
    public string Grantors { get; set; } = "";
    public string InitialTrustees { get; set; } = "";
    public string SuccessorTrustee { get; set; } = "";
    public string AlternateSuccessorTrustee { get; set; } = "";
    public string DistributionStandard { get; set; } = "Health, education, maintenance, and support";
    /// <summary>
    /// Age as a whole number, with a default of 30; no bounds are checked.
    /// </summary>
    public int ChildDistributionAge { get; set; } = 30;
    public bool UseStagedDistributions { get; set; } = true;
    public bool IncludeSpendthrift { get; set; } = true;
    public bool SpecialNeedsReview { get; set; }
    public string SpecialNeedsInstructions { get; set; } = "";
    public string SpecificTrustDistributions { get; set; } = "";
    public string FundingInstructions { get; set; } = "";
    public string Notes { get; set; } = "";
}

public sealed class FinancialPoaPlan
{
    /// <summary>
    /// Both power-of-attorney and health-care sections start included, so a new case covers them
    /// unless switched off.
    /// </summary>
    public bool IncludeInPlan { get; set; } = true;
    public string Agent { get; set; } = "";
    public string AlternateAgent { get; set; } = "";
    public bool Durable { get; set; } = true;
    public bool EffectiveImmediately { get; set; } = true;
    public bool GiftingAuthority { get; set; }
    public string GiftingAuthorityInstructions { get; set; } = "";
    public bool DigitalAssetAuthority { get; set; } = true;
    public string SpecialInstructions { get; set; } = "";
    public string Notes { get; set; } = "";
}

public sealed class HealthCarePlan
{
    public bool IncludeInPlan { get; set; } = true;
    public string HealthCareAgent { get; set; } = "";
    public string AlternateHealthCareAgent { get; set; } = "";
    public bool HipaaAuthorization { get; set; } = true;
    public string EndOfLifePreference { get; set; } = "";
    /// <summary>
    /// Each Include flag pairs with the text field beside it, letting text be kept on file without
    /// being directed.
    /// </summary>
    public bool IncludeEndOfLifeDirections { get; set; }
    public string ArtificialNutritionHydration { get; set; } = "";
    public string OrganDonation { get; set; } = "";
    public bool IncludeOrganDonationDirections { get; set; }
    public string DispositionOfRemains { get; set; } = "";
    public bool IncludeRemainsInstructions { get; set; }
    public string IncapacityInstructions { get; set; } = "";
    public string Notes { get; set; } = "";
}

public sealed class StateSettings
{
    public string StateName { get; set; } = "";
    /// <summary>
    /// Used only when HasEstateTax is true. Because the exemption defaults to 0, turning on
    /// HasEstateTax alone taxes the whole taxable estate, so 1,000,000 yields 100,000 at this rate.
    /// </summary>
    public decimal StateEstateTaxRate { get; set; } = 0.10m;
    public decimal StateEstateTaxExemption { get; set; }
    public bool HasEstateTax { get; set; }
    public bool HasInheritanceTax { get; set; }
    /// <summary>
    /// Witness counts are plain integers; the financial power of attorney defaults to none and
    /// relies on the notary flag.
    /// </summary>
    public int WillWitnesses { get; set; } = 2;
    public bool WillNotaryRecommended { get; set; }
    public bool SelfProvingAffidavit { get; set; } = true;
    public int FinancialPoaWitnesses { get; set; }
    public bool FinancialPoaNotary { get; set; } = true;
    public int HealthDirectiveWitnesses { get; set; } = 2;
    public bool HealthDirectiveNotary { get; set; }
    public string WillExecutionNotes { get; set; } = "";
    public string TrustExecutionNotes { get; set; } = "";
    public string FinancialPoaExecutionNotes { get; set; } = "";
    public string HealthCareExecutionNotes { get; set; } = "";
    public string TaxNotes { get; set; } = "";
}

public sealed class TaxSettings
{
    public int TaxYear { get; set; } = 2026;
    /// <summary>
    /// Added to DsueAmount in EstateCase's federal estimate, so both together form the amount
    /// sheltered from the marginal rate.
    /// </summary>
    public decimal FederalBasicExclusion { get; set; } = 15000000m;
    public decimal FederalMarginalRate { get; set; } = 0.40m;
    public decimal DsueAmount { get; set; }
    public decimal AnnualGiftExclusion { get; set; } = 19000m;
    public decimal PriorTaxableGifts { get; set; }
    public string Notes { get; set; } = "2026 federal defaults are editable. Confirm current law before client use.";
}
