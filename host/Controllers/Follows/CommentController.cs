/*
 * Exposes comments under api/app/comments, forwarding each action to ICommentAppService and
 * returning its task. Reads come as the plain CommentDto or with navigation properties, and a
 * paged lookup lists follows.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Comments;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.Follows;

[RemoteService]
[Area("app")]
[ControllerName("Comment")]
[Route("api/app/comments")]
public class CommentController : AbpController, ICommentAppService
{
    /// <summary>
    /// Set once from the constructor and shared by all actions.
    /// </summary>
    protected ICommentAppService _commentAppService;

    public CommentController(ICommentAppService commentAppService)
    {
        _commentAppService = commentAppService;
    }

    [HttpGet]
    public virtual Task<PagedResultDto<CommentWithNavigationPropertiesDto>> GetListAsync(GetCommentsInput input)
    {
        return _commentAppService.GetListAsync(input);
    }

    [HttpGet]
    [Route("with-navigation-properties/{id}")]
    public virtual Task<CommentWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return _commentAppService.GetWithNavigationPropertiesAsync(id);
    }

    [HttpGet]
    [Route("{id}")]
    public virtual Task<CommentDto> GetAsync(Guid id)
    {
        return _commentAppService.GetAsync(id);
    }

    /// <summary>
    /// Unlike the other lookups, this one returns LookupDto&lt;Guid?&gt;, so the id in each item is
    /// nullable and callers must handle a missing id. The literal segment outranks "{id}" in
    /// routing.
    /// </summary>
    [HttpGet]
    [Route("follow-lookup")]
    public virtual Task<PagedResultDto<LookupDto<Guid?>>> GetFollowLookupAsync(LookupRequestDto input)
    {
        return _commentAppService.GetFollowLookupAsync(input);
    }

    /// <summary>
    /// A POST to the base path creates a comment and returns it as a CommentDto.
    /// </summary>
    [HttpPost]
    public virtual Task<CommentDto> CreateAsync(CommentCreateDto input)
    {
        return _commentAppService.CreateAsync(input);
    }

    [HttpPut]
    [Route("{id}")]
    public virtual Task<CommentDto> UpdateAsync(Guid id, CommentUpdateDto input)
    {
        return _commentAppService.UpdateAsync(id, input);
    }

    [HttpDelete]
    [Route("{id}")]
    public virtual Task DeleteAsync(Guid id)
    {
        return _commentAppService.DeleteAsync(id);
    }
}
