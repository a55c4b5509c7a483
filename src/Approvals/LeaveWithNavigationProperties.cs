/*
 * Pairs a leave entity with the applicant's IdentityUser and an optional computed duration, as one
 * read result.
 */
using Volo.Abp.Identity;

namespace Zaltavan.School.Approvals
{
    public class LeaveWithNavigationProperties
    {
        public Leave Leave { get; set; }

        public IdentityUser AppUser { get; set; }

        /// <summary>
        /// Nullable, unlike the double Duration that LeaveDto carries.
        /// </summary>
        public double? ActualDuration { get; set; }
    }
}
