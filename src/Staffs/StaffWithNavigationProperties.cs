/*
 * Pairs a staff entity with its identity user and job.
 */
using Volo.Abp.Identity;

namespace Zaltavan.School.Staffs;

public class StaffWithNavigationProperties
{
    public Staff Staff { get; set; }

    public IdentityUser AppUser { get; set; }

    public Job Job { get; set; }
}
