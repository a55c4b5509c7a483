/*
 * Declares the class category application service: a paged list driven by GetClassCategoriesInput,
 * a read by id, and create, update and delete. Categories come back plain, with no related records
 * or lookups.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Classes;

public interface IClassCategoriesAppService : IApplicationService
{
    Task<PagedResultDto<ClassCategoryDto>> GetListAsync(GetClassCategoriesInput input);
    Task<ClassCategoryDto> GetAsync(Guid id);
    Task DeleteAsync(Guid id);
    Task<ClassCategoryDto> CreateAsync(ClassCategoryCreateDto input);
    Task<ClassCategoryDto> UpdateAsync(Guid id, ClassCategoryUpdateDto input);
}
