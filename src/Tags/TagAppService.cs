/*
 * Lists every CmsKit tag of one entity type, each with the ids of entities carrying it in the
 * current tenant. Tags are filtered by type and mapped to DTOs. Then one repository call per tag
 * gathers its entity ids and count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.CmsKit.Tags;

namespace Zaltavan.School.Tags
{
    public class TagAppService : ApplicationService, ITagAppService
    {
        private readonly IRepository<Tag, Guid> _tagRepository;
        private readonly IEntityTagRepository _entityTagRepository;

        public TagAppService(IRepository<Tag, Guid> tagRepository, IEntityTagRepository entityTagRepository)
        {
            _tagRepository = tagRepository;
            _entityTagRepository = entityTagRepository;
        }

        public virtual async Task<List<EntityTypeTagDto>> GetAllEntityTypeTagsAsync(string entityType)
        {
            // A null or empty entityType throws before any query runs.
            Check.NotNullOrEmpty(entityType, nameof(entityType));

            var result = new List<EntityTypeTagDto>();
            var queryable = (await _tagRepository.GetQueryableAsync()).Where(x => x.EntityType == entityType);
            var tags = await AsyncExecuter.ToListAsync(queryable);
            var tagDtos = ObjectMapper.Map<List<Tag>, List<TagDto>>(tags);

            foreach (var tag in tagDtos)
            {
                // The tenant id is passed explicitly. There is one query per tag, so n tags cost n
                // extra queries.
                var entityIds = await _entityTagRepository.GetEntityIdsFilteredByTagAsync(tag.Id, CurrentTenant.Id);

                var item = new EntityTypeTagDto()
                {
                    Tag = tag,
                    EntityIds = entityIds,
                    EntityCount = entityIds == null ? 0 : entityIds.Count
                };

                result.Add(item);
            }

            return result;
        }
    }
}
