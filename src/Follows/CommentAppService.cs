/*
 * Serves comment create, read, update, delete and filtered listing, plus a paged lookup of follows
 * to pick from. Reads go through the comment repository and are turned into DTOs by the object
 * mapper. Writes map the incoming DTO onto a Comment entity before saving it. The class-level
 * permission guards every method, and each write method adds its own permission on top.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Zaltavan.School.Permissions;
using Zaltavan.School.Comments;
using Zaltavan.School.Follows;
using System.Linq.Dynamic.Core;
using Zaltavan.School.Shared;
using Volo.Abp.Domain.Entities;


namespace Zaltavan.School.Follows
{

    /// <summary>
    /// RemoteService disabled keeps ABP from publishing this service as an automatic HTTP API. The
    /// Authorize here applies to every method, so the write methods below need both this permission
    /// and their own.
    /// </summary>
    [Authorize(SchoolPermissions.Comments.Default)]
    [RemoteService(IsEnabled = false)]
    public class CommentAppService : ApplicationService, ICommentAppService
    {

        /// <summary>
        /// Comments use the custom repository for its filter methods, while follows only need the
        /// generic repository to build the lookup query.
        /// </summary>
        private readonly ICommentRepository _commentRepository;
        private readonly IRepository<Follow, Guid> _followRepository;

        public CommentAppService(ICommentRepository commentRepository,
         IRepository<Follow, Guid> followRepository)
        {
            _commentRepository = commentRepository;
            _followRepository = followRepository;
        }

        public virtual async Task<PagedResultDto<CommentWithNavigationPropertiesDto>> GetListAsync(GetCommentsInput input)
        {
            // The count repeats the page's filters but skips sorting and paging, so TotalCount is
            // the full number of matches. For example, 45 matches with MaxResultCount 10 give
            // TotalCount 45 and at most 10 items.
            var totalCount = await _commentRepository.GetCountAsync(input.FilterText, input.Title, input.Content, input.ParentId, input.FollowId);
            var items = await _commentRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Title, input.Content, input.ParentId, input.FollowId, input.Sorting, input.MaxResultCount, input.SkipCount);

            return new PagedResultDto<CommentWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<System.Collections.Generic.List<CommentWithNavigationProperties>, System.Collections.Generic.List<CommentWithNavigationPropertiesDto>>(items)
            };
        }

        /// <summary>
        /// Returns the comment together with its related entities, unlike GetAsync, which maps the
        /// bare comment.
        /// </summary>
        public virtual async Task<CommentWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return ObjectMapper.Map<CommentWithNavigationProperties, CommentWithNavigationPropertiesDto>
                (await _commentRepository.GetWithNavigationPropertiesAsync(id));
        }

        public virtual async Task<CommentDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<Comment, CommentDto>(await _commentRepository.GetAsync(id));
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetFollowLookupAsync(LookupRequestDto input)
        {
            // The Record filter is added only for a non-blank filter, and rows with a null Record
            // are excluded first so Contains is never called on null.
            var query = (await _followRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.Record != null && x.Record.Contains(input.Filter));

            // Paging builds a separate result, and query itself stays unpaged, so the Count below
            // covers every filtered follow rather than just this page.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Follow>();
            var totalCount = query.Count();
            return new PagedResultDto<LookupDto<Guid?>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<System.Collections.Generic.List<Follow>, System.Collections.Generic.List<LookupDto<Guid?>>>(lookupData)
            };
        }

        [Authorize(SchoolPermissions.Comments.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _commentRepository.DeleteAsync(id);
        }

        [Authorize(SchoolPermissions.Comments.Create)]
        public virtual async Task<CommentDto> CreateAsync(CommentCreateDto input)
        {
            var comment = ObjectMapper.Map<CommentCreateDto, Comment>(input);
            // The tenant comes from the current context after mapping, so the input does not
            // decide ownership. On the host side this value is null.
            comment.TenantId = CurrentTenant.Id;
            // autoSave writes the insert at once, so the returned entity carries stored values
            // before it is mapped back.
            comment = await _commentRepository.InsertAsync(comment, autoSave: true);
            return ObjectMapper.Map<Comment, CommentDto>(comment);
        }

        [Authorize(SchoolPermissions.Comments.Edit)]
        public virtual async Task<CommentDto> UpdateAsync(Guid id, CommentUpdateDto input)
        {

            var comment = await _commentRepository.GetAsync(id);


            // Maps the input onto the loaded entity in place, so members the mapping does not set
            // keep their stored values.
            ObjectMapper.Map(input, comment);
            comment = await _commentRepository.UpdateAsync(comment);
            return ObjectMapper.Map<Comment, CommentDto>(comment);
        }

    }
}
