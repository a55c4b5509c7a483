/*
 * Repository result that pairs one follow entity with its related follow-up way, follow status and
 * student entities.
 */
using Zaltavan.School.Students;

namespace Zaltavan.School.Follows;

public class FollowWithNavigationProperties
{
    public Follow Follow { get; set; }

    public FollowUpWay FollowUpWay { get; set; }

    public FollowStatus FollowStatus { get; set; }

    public Student Student { get; set; }
}
