/*
 * Application-service contract for pay structures: paged listing, read, create, update and delete,
 * plus CopyAsync, which takes only the id of the structure to copy and returns nothing.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Salaries;

public interface IPayStructureAppService : IApplicationService
{
    Task<PagedResultDto<PayStructureDto>> GetListAsync(GetPayStructuresInput input);
    Task<PayStructureDto> GetAsync(Guid id);
    Task DeleteAsync(Guid id);
    Task<PayStructureDto> CreateAsync(PayStructureCreateDto input);
    Task<PayStructureDto> UpdateAsync(Guid id, PayStructureUpdateDto input);
    Task CopyAsync(Guid id);
}
