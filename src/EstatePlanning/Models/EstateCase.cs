/*
 * Holds one client's whole estate-planning case as data sections, lists of items, and figures
 * derived from them. Every total below is recomputed on each read from Assets, Debts and the tax
 * and state settings, so it cannot go stale after an edit but walks the lists every time.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EstatePlanning.Models;

public sealed class EstateCase
{
    public int SchemaVersion { get; set; } = 5;
    public DateTime LastModifiedUtc { get; set; } = DateTime.UtcNow;

    public ClientProfile Client { get; set; } = new();
    public List<Beneficiary> Beneficiaries { get; set; } = [];
    public List<GiftItem> Gifts { get; set; } = [];
    public List<AssetItem> Assets { get; set; } = [];
    public List<DebtItem> Debts { get; set; } = [];

    public WillPlan Will { get; set; } = new();
    public TrustPlan Trust { get; set; } = new();
    public FinancialPoaPlan FinancialPoa { get; set; } = new();
    public HealthCarePlan HealthCare { get; set; } = new();
    public StateSettings StateSettings { get; set; } = new();
    public TaxSettings TaxSettings { get; set; } = new();
    public string PlanningNotes { get; set; } = "";

    public decimal GrossEstate => Assets.Sum(a => a.Value);
    /// <summary>
    /// All debts are subtracted, not just those tied to taxable assets, and the result is floored
    /// at zero. For example, 500,000 of taxable assets less 600,000 of debt gives 0.
    /// </summary>
    public decimal TaxableEstate => Math.Max(0, Assets.Where(a => a.IncludeInTaxableEstate).Sum(a => a.Value) - Debts.Sum(d => d.Amount));
    /// <summary>
    /// Unlike TaxableEstate this has no floor and can be negative.
    /// </summary>
    public decimal NetEstate => GrossEstate - Debts.Sum(d => d.Amount);
    public decimal ProbateEstate => Assets.Where(a => a.ProbateAsset).Sum(a => a.Value);
    public decimal NonProbateEstate => Assets.Where(a => !a.ProbateAsset).Sum(a => a.Value);
    public decimal TotalDebt => Debts.Sum(d => d.Amount);
    /// <summary>
    /// With the default settings, a taxable estate of 16,000,000 less 15,000,000 exclusion and 0
    /// DSUE leaves 1,000,000, which at 0.40 gives 400,000.
    /// </summary>
    public decimal FederalEstateTaxEstimate => Math.Max(0, TaxableEstate - (TaxSettings.FederalBasicExclusion + TaxSettings.DsueAmount)) * TaxSettings.FederalMarginalRate;
    public decimal StateEstateTaxEstimate => StateSettings.HasEstateTax ? Math.Max(0, TaxableEstate - StateSettings.StateEstateTaxExemption) * StateSettings.StateEstateTaxRate : 0;
}
