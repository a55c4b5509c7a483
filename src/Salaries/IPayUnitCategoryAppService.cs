/*
 * Application-service contract for pay unit categories: paged listing, single read, create, update
 * and delete, with no navigation data or lookups.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Salaries;

public interface IPayUnitCategoryAppService : IApplicationService
{
    Task<PagedResultDto<PayUnitCategoryDto>> GetListAsync(GetPayUnitCategoriesInput input);
    Task<PayUnitCategoryDto> GetAsync(Guid id);
    Task DeleteAsync(Guid id);
    Task<PayUnitCategoryDto> CreateAsync(PayUnitCategoryCreateDto input);
    Task<PayUnitCategoryDto> UpdateAsync(Guid id, PayUnitCategoryUpdateDto input);
}
