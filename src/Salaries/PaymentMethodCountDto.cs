/*
 * Pairs a payment method with a count; SalarySummaryDto holds a list of these.
 */
using Zaltavan.FM.Payments;

namespace Zaltavan.School.Salaries;

public class PaymentMethodCountDto
{
    public PaymentMethodDto PaymentMethod { get; set; }

    public int Count { get; set; }
}
