/*
 * Holds paging, sorting and filters for listing comments, matching ICommentRepository's list and
 * count parameters. ParentId and FollowId filter by key.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Comments
{
    public class GetCommentsInput : PagedAndSortedResultRequestDto
    {
        public string FilterText { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public Guid? ParentId { get; set; }
        public Guid? FollowId { get; set; }
    }
}
