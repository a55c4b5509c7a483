/*
 * Carries a comment to clients with its inherited Guid Id. CreationTime comes from the audited
 * entity and is not accepted by the create or update DTOs.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Comments
{
    public class CommentDto : EntityDto<Guid>
    {
        public string Title { get; set; }
        public string Content { get; set; }
        public Guid? ParentId { get; set; }
        public Guid? FollowId { get; set; }
        public DateTime CreationTime { get; set; }
    }
}
