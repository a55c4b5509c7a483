/*
 * Result of the follow app service's single and list reads: the follow as a DTO, plus its way,
 * status, student and the identity user recorded as creator.
 */
using Volo.Abp.Identity;
using Zaltavan.School.Students;

namespace Zaltavan.School.Follows;

public class FollowWithNavigationPropertiesDto
{
    public FollowDto Follow { get; set; }

    public FollowUpWayDto FollowUpWay { get; set; }

    public FollowStatusDto FollowStatus { get; set; }

    public StudentDto Student { get; set; }

    public IdentityUserDto Creator { get; set; }
}
