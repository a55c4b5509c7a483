/*
 * One async call: an entity type string goes in, and a list of tags with their entity ids comes
 * out.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Tags
{
    public interface ITagAppService : IApplicationService
    {
        Task<List<EntityTypeTagDto>> GetAllEntityTypeTagsAsync(string entityType);
    }
}
