/*
 * Queries comments with the follow record they belong to, using a left join from the repository's
 * comment queryable onto the Follow set. The list and the count run the same ApplyFilter over that
 * joined query, and the list then sorts and pages it. The lookup by id returns null when no
 * comment matches, rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Comments;
using Zaltavan.School.Follows;

namespace Zaltavan.School.EntityFrameworkCore.Comments
{
    public class EfCoreCommentRepository : EfCoreRepository<SchoolDbContext, Comment, Guid>, ICommentRepository
    {
        public EfCoreCommentRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        public virtual async Task<CommentWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
        {
            // FirstOrDefaultAsync yields null for an unknown id, so callers must check the result
            // before using Comment or Follow.
            return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.Comment.Id == id);
        }

        public virtual async Task<List<CommentWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string title = null, string content = null,
            Guid? parentId = null, Guid? followId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, title, content, parentId, followId);
            // Without a sorting text, the newest comments come first through "Comment.CreationTime
            // desc". A supplied sort replaces this default and must use the Comment or Follow
            // member prefix of the joined shape.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Comment." + nameof(Comment.CreationTime) + " desc" : sorting);
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, string title = null, string content = null, Guid? parentId = null, Guid? followId = null)
        {
            // Shares the joined query and ApplyFilter with the list, so its total matches the rows
            // the list pages through for the same arguments.
            return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, title, content, parentId, followId).LongCountAsync();
        }

        protected virtual async Task<IQueryable<CommentWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            var dbContext = await GetDbContextAsync();
            // Starts from GetQueryableAsync and reaches Follow through Set<Follow>(). The left
            // join keeps comments whose FollowId finds no follow, with Follow set to null.
            return from comment in await GetQueryableAsync()
                   join follow in dbContext.Set<Follow>() on comment.FollowId equals follow.Id into follows
                   from follow in follows.DefaultIfEmpty()
                   select new CommentWithNavigationProperties { Comment = comment, Follow = follow };
        }

        protected virtual IQueryable<CommentWithNavigationProperties> ApplyFilter(IQueryable<CommentWithNavigationProperties> query, string filterText, string title, string content,
            Guid? parentId, Guid? followId)
        {
            // parentId and followId compare exactly, so a given parentId returns only the direct
            // replies to that comment. A null parentId adds no condition at all, so it does not
            // single out top-level comments. filterText matches when either Title or Content
            // contains it.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Comment.Title.Contains(filterText) || e.Comment.Content.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(title), e => e.Comment.Title.Contains(title))
                .WhereIf(!string.IsNullOrWhiteSpace(content), e => e.Comment.Content.Contains(content))
                .WhereIf(parentId.HasValue, e => e.Comment.ParentId == parentId)
                .WhereIf(followId.HasValue, e => e.Comment.FollowId == followId);
        }
    }
}
