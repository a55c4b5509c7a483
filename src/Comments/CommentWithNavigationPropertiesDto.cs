/*
 * Client-facing form holding DTOs of a comment and its linked Follow.
 */
using Zaltavan.School.Follows;

namespace Zaltavan.School.Comments
{
    public class CommentWithNavigationPropertiesDto
    {
        public CommentDto Comment { get; set; }

        public FollowDto Follow { get; set; }
    }
}
