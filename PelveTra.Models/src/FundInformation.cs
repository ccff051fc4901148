/*
 * Holds one fund's number, name, description, allocation, value, indicator, manager and trigger
 * rate as plain settable properties, with no logic.
 */
namespace PelveTra.Models;

public class FundInformation
{
    public string FundNumber { get; set; }

    public string FundName { get; set; }

    public string FundDescription { get; set; }

    public decimal FundAllocation { get; set; }

    public decimal FundValue { get; set; }

    public string FundIndicator { get; set; }

    public string FundManagerName { get; set; }

    public decimal PerformanceTriggerRate { get; set; }
}
