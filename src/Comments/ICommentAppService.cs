/*
 * Declares the comment application service: paged listing and single reads that include the linked
 * Follow, a plain read by id, a Follow lookup, and create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Comments
{
    public interface ICommentAppService : IApplicationService
    {
        Task<PagedResultDto<CommentWithNavigationPropertiesDto>> GetListAsync(GetCommentsInput input);
        Task<CommentWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
        Task<CommentDto> GetAsync(Guid id);
        /// <summary>
        /// The lookup keys are Guid? rather than Guid, the same type as Comment.FollowId.
        /// </summary>
        Task<PagedResultDto<LookupDto<Guid?>>> GetFollowLookupAsync(LookupRequestDto input);
        Task DeleteAsync(Guid id);
        Task<CommentDto> CreateAsync(CommentCreateDto input);
        Task<CommentDto> UpdateAsync(Guid id, CommentUpdateDto input);
    }
}
