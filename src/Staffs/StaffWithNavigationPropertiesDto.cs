/*
 * DTO form of a staff member with its identity user and job.
 */
using Volo.Abp.Identity;

namespace Zaltavan.School.Staffs;

public class StaffWithNavigationPropertiesDto
{
    public StaffDto Staff { get; set; }

    public IdentityUserDto AppUser { get; set; }

    public JobDto Job { get; set; }
}
