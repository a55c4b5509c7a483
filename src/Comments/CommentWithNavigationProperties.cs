/*
 * Pairs a comment with the Follow that its FollowId refers to.
 */
using Zaltavan.School.Follows;

namespace Zaltavan.School.Comments
{
    public class CommentWithNavigationProperties
    {
        public Comment Comment { get; set; }

        public Follow Follow { get; set; }
    }
}
