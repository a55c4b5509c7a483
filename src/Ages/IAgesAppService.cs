/*
 * Application contract for Ages: paged listing, single fetch, create and update returning AgeDto,
 * and three deletes: by id, by a list of ids, or by the list filter.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Ages
{
    public interface IAgesAppService : IApplicationService
    {
        Task<PagedResultDto<AgeDto>> GetListAsync(GetAgesInput input);
        Task<AgeDto> GetAsync(Guid id);
        Task DeleteAsync(Guid id);
        Task<AgeDto> CreateAsync(AgeCreateDto input);
        Task<AgeDto> UpdateAsync(Guid id, AgeUpdateDto input);
        Task DeleteByIdsAsync(List<Guid> ageIds);
        Task DeleteAllAsync(GetAgesInput input);
    }
}
