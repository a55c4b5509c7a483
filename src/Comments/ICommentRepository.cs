/*
 * Extends the generic comment repository with queries that bundle each comment with its Follow,
 * plus a count over the same filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Comments
{
    public interface ICommentRepository : IRepository<Comment, Guid>
    {
        Task<CommentWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

        /// <summary>
        /// Title and content filter text, while parentId and followId narrow by key. The defaults
        /// maxResultCount int.MaxValue and skipCount 0 return all matches.
        /// </summary>
        Task<List<CommentWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string title = null, string content = null,
            Guid? parentId = null, Guid? followId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        Task<long> GetCountAsync(string filterText = null, string title = null, string content = null, Guid? parentId = null, Guid? followId = null);
    }
}
