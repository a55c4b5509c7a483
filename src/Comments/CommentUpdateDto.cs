/*
 * Carries replacement values for a comment; Content must be present and the rest may be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Comments
{
    public class CommentUpdateDto
    {
        public string Title { get; set; }
        [Required]
        public string Content { get; set; }
        public Guid? ParentId { get; set; }
        public Guid? FollowId { get; set; }
    }
}
