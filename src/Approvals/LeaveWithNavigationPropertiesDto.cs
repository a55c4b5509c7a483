/*
 * Outward form of a leave read result: the leave DTO, the applicant as an IdentityUserDto, and the
 * optional actual duration.
 */
using Volo.Abp.Identity;

namespace Zaltavan.School.Approvals
{
    public class LeaveWithNavigationPropertiesDto
    {
        public LeaveDto Leave { get; set; }
        public IdentityUserDto AppUser { get; set; }
        public double? ActualDuration { get; set; }
    }
}
