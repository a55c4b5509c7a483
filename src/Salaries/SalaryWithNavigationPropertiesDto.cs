/*
 * Carries a salary with its staff and pay structure DTOs, plus payment and charge-item fields. The
 * map from SalaryWithNavigationProperties has no source for those extra fields, so they keep their
 * defaults unless something sets them later.
 */
using System;
using Zaltavan.School.Staffs;

namespace Zaltavan.School.Salaries;

public class SalaryWithNavigationPropertiesDto
{
    public SalaryDto Salary { get; set; }

    public StaffDto Staff { get; set; }

    public PayStructureDto PayStructure { get; set; }

    public string PaymentMethodName { get; set; }

    public bool IsAccountChecked { get; set; }

    public string ChargeItemNumber { get; set; }

    public string ChargeItemDescription { get; set; }

    public Guid? ChargeItemId { get; set; }
}
