/*
 * Application-layer create, read, update and delete operations for Age records, with results
 * mapped to AgeDto by ObjectMapper. Reads and deletes go straight to the age repository. Creation
 * and updates go through the age manager, which is given plain field values rather than DTOs.
 * Filtered listing and bulk deletion share one filter set: free text, name, and a minimum and
 * maximum value. Every member requires the Ages default permission, and each write operation also
 * requires its own create, edit or delete permission.
 */
using System;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Content;
using Volo.Abp.Domain.Repositories;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using Microsoft.Extensions.Caching.Distributed;
using Zaltavan.School.Permissions;
using Zaltavan.School.Ages;

namespace Zaltavan.School.Ages
{
    [RemoteService(isEnabled: false)]
    [Authorize(SchoolPermissions.Ages.Default)]
    public abstract class AgesAppServiceBase : SchoolAppService
    {
        protected IAgeRepository _ageRepository;
        protected AgeManager _ageManager;

        public AgesAppServiceBase(IAgeRepository ageRepository, AgeManager ageManager)
        {
            _ageRepository = ageRepository;
            _ageManager = ageManager;
        }

        public virtual async Task<PagedResultDto<AgeDto>> GetListAsync(GetAgesInput input)
        {
            // The count uses the same filters as the page query but no sorting or paging, so
            // TotalCount reports all matches rather than only the returned page.
            var totalCount = await _ageRepository.GetCountAsync(input.FilterText, input.Name, input.ValueMin, input.ValueMax);
            var items = await _ageRepository.GetListAsync(input.FilterText, input.Name, input.ValueMin, input.ValueMax, input.Sorting, input.MaxResultCount, input.SkipCount);

            return new PagedResultDto<AgeDto>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Age>, List<AgeDto>>(items)
            };
        }

        public virtual async Task<AgeDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<Age, AgeDto>(await _ageRepository.GetAsync(id));
        }

        [Authorize(SchoolPermissions.Ages.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _ageRepository.DeleteAsync(id);
        }

        [Authorize(SchoolPermissions.Ages.Create)]
        public virtual async Task<AgeDto> CreateAsync(AgeCreateDto input)
        {
            var age = await _ageManager.CreateAsync(
            input.Name, input.Value
            );

            return ObjectMapper.Map<Age, AgeDto>(age);
        }

        [Authorize(SchoolPermissions.Ages.Edit)]
        public virtual async Task<AgeDto> UpdateAsync(Guid id, AgeUpdateDto input)
        {
            // The client's ConcurrencyStamp is passed on with the new values and the id that
            // selects the record.
            var age = await _ageManager.UpdateAsync(
            id,
            input.Name, input.Value, input.ConcurrencyStamp
            );

            return ObjectMapper.Map<Age, AgeDto>(age);
        }

        [Authorize(SchoolPermissions.Ages.Delete)]
        public virtual async Task DeleteByIdsAsync(List<Guid> ageIds)
        {
            await _ageRepository.DeleteManyAsync(ageIds);
        }

        [Authorize(SchoolPermissions.Ages.Delete)]
        public virtual async Task DeleteAllAsync(GetAgesInput input)
        {
            // Deletes by the filter criteria instead of by ids; the input's sorting and paging
            // fields are not passed.
            await _ageRepository.DeleteAllAsync(input.FilterText, input.Name, input.ValueMin, input.ValueMax);
        }
    }
}
