/*
 * Estimated, current and actual cost subtotals for a filtered pay structure query.
 */
namespace Zaltavan.School.Staffs;

public class StaffPayStructureSummaryDto
{
    public decimal EstimatedCostSubTotal { get; set; }

    public decimal CurrentCostSubTotal { get; set; }

    public decimal ActualCostSubTotal { get; set; }
}
