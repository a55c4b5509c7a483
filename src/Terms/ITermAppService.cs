/*
 * Application contract for terms: a paged list and a single read that pair each term with its
 * measure unit, a plain read, create, update and delete, and a paged lookup of measure units keyed
 * by nullable Guid.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Terms;

public interface ITermAppService : IApplicationService
{
    Task<PagedResultDto<TermWithNavigationPropertiesDto>> GetListAsync(GetTermsInput input);
    Task<TermWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id);
    Task<TermDto> GetAsync(Guid id);
    Task<PagedResultDto<LookupDto<Guid?>>> GetTermMeasureUnitLookupAsync(LookupRequestDto input);
    Task DeleteAsync(Guid id);
    Task<TermDto> CreateAsync(TermCreateDto input);
    Task<TermDto> UpdateAsync(Guid id, TermUpdateDto input);
}
