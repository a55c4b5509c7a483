/*
 * DTO form of a staff pay structure with its staff member, its pay structure and a list of
 * salaries.
 */
using System.Collections.Generic;
using Zaltavan.School.Salaries;

namespace Zaltavan.School.Staffs;

public class StaffPayStructureWithNavigationPropertiesDto
{
    public StaffPayStructureDto StaffPayStructure { get; set; }

    public StaffDto Staff { get; set; }

    public PayStructureDto PayStructure { get; set; }

    /// <summary>
    /// Has no counterpart in the entity wrapper, so it is filled separately.
    /// </summary>
    public List<SalaryDto> Salaries { get; set; }
}
