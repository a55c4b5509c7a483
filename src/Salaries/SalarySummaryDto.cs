/*
 * Totals returned by ISalaryAppService.GetSummaryAsync: subtotals before tax and actually paid,
 * and a count per payment method.
 */
using System.Collections.Generic;

namespace Zaltavan.School.Salaries;

public class SalarySummaryDto
{
    public decimal BeforeTaxSubTotal { get; set; }

    public decimal ActualSubTotal { get; set; }

    public List<PaymentMethodCountDto> PaymentMethodCounts { get; set; }
}
