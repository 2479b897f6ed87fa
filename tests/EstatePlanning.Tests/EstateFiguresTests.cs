/*
 * Checks the estate totals and tax estimates computed by EstateCase against a hand-worked case,
 * first with state estate tax switched off and then with it switched on.
 */
using EstatePlanning.Models;
using Xunit;

namespace EstatePlanning.Tests;

public class EstateFiguresTests
{
    [Fact]
    public void Totals_and_tax_estimates_follow_the_entered_assets_debts_and_settings()
    {
        var c = new EstateCase
        {
            Assets =
            {
                new AssetItem { Description = "House", Value = 500_000m },
                new AssetItem { Description = "Life insurance", Value = 1_000_000m, ProbateAsset = false },
                new AssetItem { Description = "Excluded account", Value = 200_000m, ProbateAsset = false, IncludeInTaxableEstate = false },
            },
            Debts = { new DebtItem { Amount = 60_000m }, new DebtItem { Amount = 40_000m } },
            TaxSettings = { FederalBasicExclusion = 1_000_000m, DsueAmount = 100_000m, FederalMarginalRate = 0.40m },
            StateSettings = { StateEstateTaxExemption = 1_000_000m, StateEstateTaxRate = 0.10m },
        };

        // Gross counts all three assets, 500k + 1M + 200k, even the one excluded from tax. Net is
        // 1.7M − 100k debt. Probate holds only the house. Taxable is 1.6M net minus the 200k
        // excluded asset.
        Assert.Equal(1_700_000m, c.GrossEstate);
        Assert.Equal(100_000m, c.TotalDebt);
        Assert.Equal(1_600_000m, c.NetEstate);
        Assert.Equal(500_000m, c.ProbateEstate);
        Assert.Equal(1_200_000m, c.NonProbateEstate);
        Assert.Equal(1_400_000m, c.TaxableEstate);
        // Federal tax is (1.4M − (1M exclusion + 100k DSUE)) × 0.40 = 120k.
        Assert.Equal(120_000m, c.FederalEstateTaxEstimate);
        Assert.Equal(0m, c.StateEstateTaxEstimate);

        c.StateSettings.HasEstateTax = true;
        // Once HasEstateTax is set, state tax is (1.4M − 1M) × 0.10 = 40k. Before that it is zero
        // despite the rate and exemption.
        Assert.Equal(40_000m, c.StateEstateTaxEstimate);
    }
}
