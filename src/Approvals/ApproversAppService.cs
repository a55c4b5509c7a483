/*
 * Manages approvers the same way, with a paged list, single reads, create, update and delete. Its
 * lookup lists identity users rather than approvers, searching by user name. The list loads the
 * identity user for each approver onto the domain navigation objects before mapping, so the mapper
 * carries AppUser into the DTOs. Create and update refuse an unset ApproverId and raise the
 * required-field error under the AppUser label. Create also stamps the current tenant.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using Zaltavan.School.Approvals;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using System.Linq.Expressions;
using Volo.Abp.Identity;
using Volo.Abp;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Approvals
{

    /// <summary>
    /// Not exposed as an automatic HTTP API. The class-level policy covers every method, and the
    /// write methods add their own permission.
    /// </summary>
    [RemoteService(IsEnabled = false)]
    [Authorize("School.Approvers")]
    public class ApproversAppService : ApplicationService, IApproversAppService
    {
        private readonly IApproverRepository _approverRepository;
        private readonly IRepository<Volo.Abp.Identity.IdentityUser, Guid> _appUserRepository;
        public ApproversAppService(IApproverRepository approverRepository, IRepository<Volo.Abp.Identity.IdentityUser, Guid> appUserRepository)
        {
            _approverRepository = approverRepository;
            _appUserRepository = appUserRepository;

        }

        public virtual async Task<PagedResultDto<ApproverWithNavigationPropertiesDto>> GetListAsync(GetApproversInput input)
        {
            // Both calls take the same filter arguments, so TotalCount counts every match while
            // items holds one page.
            var totalCount = await _approverRepository.GetCountAsync(input.FilterText, input.ApprovalType, input.ApprovalState, input.ApprovalComment, input.ApprovalRecord, input.ApprovalId, input.ApproverId);
            var items = await _approverRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.ApprovalType, input.ApprovalState, input.ApprovalComment, input.ApprovalRecord, input.ApprovalId, input.ApproverId, input.Sorting, input.MaxResultCount, input.SkipCount);

            // Unlike the approval-record list, this loop has no null check and reads item.Approver
            // for every item. The user lookup costs one query per row.
            foreach (var item in items)
            {
                var approver = await _appUserRepository.FirstOrDefaultAsync(e => e.Id == item.Approver.ApproverId);

                // AppUser is assigned on the domain object, not the DTO, and the mapping below
                // copies it over.
                item.AppUser = approver;
            }

            return new PagedResultDto<ApproverWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<ApproverWithNavigationProperties>, List<ApproverWithNavigationPropertiesDto>>(items)
            };
        }

        public virtual async Task<ApproverWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return ObjectMapper.Map<ApproverWithNavigationProperties, ApproverWithNavigationPropertiesDto>
                (await _approverRepository.GetWithNavigationPropertiesAsync(id));
        }

        public virtual async Task<ApproverDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<Approver, ApproverDto>(await _approverRepository.GetAsync(id));
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
        {

            // The filter applies only when Filter has non-whitespace text, and users with a null
            // UserName drop out when it does.
            var query = (await _appUserRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.UserName != null && x.UserName.Contains(input.Filter));

            // The page is taken before counting, and the count runs on the unpaged query, so
            // TotalCount is the number of all matching users.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Volo.Abp.Identity.IdentityUser>();
            var totalCount = query.Count();

            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Volo.Abp.Identity.IdentityUser>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        [Authorize("School.Approvers.Delete")]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _approverRepository.DeleteAsync(id);
        }

        [Authorize("School.Approvers.Create")]
        public virtual async Task<ApproverDto> CreateAsync(ApproverCreateDto input)
        {

            // A default ApproverId counts as missing, and the localized error names the AppUser
            // field.
            if (input.ApproverId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["AppUser"]]);
            }

            var approver = ObjectMapper.Map<ApproverCreateDto, Approver>(input);

            // The tenant is taken from the current context and not from the input.
            approver.TenantId = CurrentTenant.Id;

            // autoSave commits the insert immediately so the returned DTO reflects the stored
            // entity.
            approver = await _approverRepository.InsertAsync(approver, autoSave: true);
            return ObjectMapper.Map<Approver, ApproverDto>(approver);
        }

        [Authorize("School.Approvers.Edit")]
        public virtual async Task<ApproverDto> UpdateAsync(Guid id, ApproverUpdateDto input)
        {

            if (input.ApproverId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["AppUser"]]);
            }

            // The input is mapped onto the loaded entity in place, and that same instance is then
            // passed to UpdateAsync.
            var approver = await _approverRepository.GetAsync(id);
            ObjectMapper.Map(input, approver);
            approver = await _approverRepository.UpdateAsync(approver);
            return ObjectMapper.Map<Approver, ApproverDto>(approver);
        }

    }
}
