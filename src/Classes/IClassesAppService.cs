/*
 * Declares the class application service: paged listing and single reads that include the linked
 * category, a plain read by id, and create, update and delete.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Classes
{
    public interface IClassesAppService : IApplicationService
    {
        Task<PagedResultDto<ClassWithNavigationPropertiesDto>> GetListAsync(GetClassesInput input);
        Task<ClassWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
        Task<ClassDto> GetAsync(Guid id);
        /// <summary>
        /// Pages class categories as id-and-text pairs for choosing a class's ClassCategoryId.
        /// </summary>
        Task<PagedResultDto<LookupDto<Guid>>> GetClassCategoryLookupAsync(LookupRequestDto input);
        Task DeleteAsync(Guid id);
        Task<ClassDto> CreateAsync(ClassCreateDto input);
        Task<ClassDto> UpdateAsync(Guid id, ClassUpdateDto input);
    }
}
