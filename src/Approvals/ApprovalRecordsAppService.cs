/*
 * Serves approval records to callers. It offers a paged list with navigation data, single reads,
 * an approver lookup, and create, update and delete, each gated by its own permission. The list
 * asks the repository twice with the same filters, once for the total and once for the page. It
 * maps the page to DTOs, then fills each DTO's AppUser by loading the identity user whose Id
 * equals the approver's ApproverId. Create and update reject an unset ApproverId before the
 * repository is touched, and create also stamps the current tenant.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using Zaltavan.School.Approvals;
using Zaltavan.School.Attachments;
using System.Threading.Tasks;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using System.Linq.Expressions;
using Volo.Abp.Identity;
using MiniExcelLibs;
using Volo.Abp;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Approvals
{
    /// <summary>
    /// RemoteService disabled keeps ABP from exposing this class as an automatic HTTP API. The
    /// class-level policy applies to every method, and the write methods also require their own
    /// narrower permissions.
    /// </summary>
    [RemoteService(IsEnabled = false)]
    [Authorize("School.ApprovalRecords")]
    public class ApprovalRecordsAppService : ApplicationService, IApprovalRecordsAppService
    {
        private readonly IApprovalRecordRepository _approvalRecordRepository;
        private readonly IRepository<Approver, Guid> _approverRepository;
        private readonly IRepository<Volo.Abp.Identity.IdentityUser, Guid> _appUserRepository;
        public ApprovalRecordsAppService(IApprovalRecordRepository approvalRecordRepository, IRepository<Approver, Guid> approverRepository, IRepository<Volo.Abp.Identity.IdentityUser, Guid> appUserRepository)
        {
            _approvalRecordRepository = approvalRecordRepository;
            _approverRepository = approverRepository;
            _appUserRepository = appUserRepository;

        }

        public virtual async Task<PagedResultDto<ApprovalRecordWithNavigationPropertiesDto>> GetListAsync(GetApprovalRecordsInput input)
        {
            // Count and page use identical filters, so TotalCount describes every matching record
            // while Items holds only the requested slice.
            var totalCount = await _approvalRecordRepository.GetCountAsync(input.FilterText, input.Record, input.Comment, input.ApprovalId, input.ApproverId);
            var items = await _approvalRecordRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Record, input.Comment, input.ApprovalId, input.ApproverId, input.Sorting, input.MaxResultCount, input.SkipCount);
            var result = ObjectMapper.Map<List<ApprovalRecordWithNavigationProperties>, List<ApprovalRecordWithNavigationPropertiesDto>>(items);

            foreach (var item in result)
            {
                // Records with no approver skip the user lookup and keep whatever AppUser the
                // mapping produced.
                if (item.Approver == null) continue;
                // This runs one query per record that has an approver, so a page of 10 such
                // records costs up to 10 extra round trips.
                var approver = await _appUserRepository.FirstOrDefaultAsync(e => e.Id == item.Approver.ApproverId);

                item.AppUser = ObjectMapper.Map<Volo.Abp.Identity.IdentityUser, Volo.Abp.Identity.IdentityUserDto>(approver);
            }

            return new PagedResultDto<ApprovalRecordWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = result
            };
        }

        public virtual async Task<ApprovalRecordWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return ObjectMapper.Map<ApprovalRecordWithNavigationProperties, ApprovalRecordWithNavigationPropertiesDto>
                (await _approvalRecordRepository.GetWithNavigationPropertiesAsync(id));
        }

        public virtual async Task<ApprovalRecordDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<ApprovalRecord, ApprovalRecordDto>(await _approvalRecordRepository.GetAsync(id));
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetApproverLookupAsync(LookupRequestDto input)
        {

            // WhereIf applies the text filter only when Filter has non-whitespace text. A blank
            // filter returns all approvers, while a real filter excludes approvers whose
            // ApprovalComment is null.
            var query = (await _approverRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.ApprovalComment != null && x.ApprovalComment.Contains(input.Filter));

            // The page is cut first and the count runs on the unpaged query. With 35 matches,
            // SkipCount 30 and MaxResultCount 10, this yields 5 items and a TotalCount of 35.
            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Approver>();
            var totalCount = query.Count();

            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Approver>, List<LookupDto<Guid>>>(lookupData)
            };
        }


        [Authorize("School.ApprovalRecords.Delete")]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _approvalRecordRepository.DeleteAsync(id);
        }

        [Authorize("School.ApprovalRecords.Create")]
        public virtual async Task<ApprovalRecordDto> CreateAsync(ApprovalRecordCreateDto input)
        {

            // An ApproverId left at its default value is treated as missing, and a localized
            // required-field error is thrown before anything is mapped or saved.
            if (input.ApproverId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Approver"]]);
            }

            var approvalRecord = ObjectMapper.Map<ApprovalRecordCreateDto, ApprovalRecord>(input);

            // The tenant always comes from the current context, never from the input DTO.
            approvalRecord.TenantId = CurrentTenant.Id;

            // autoSave flushes the insert right away instead of at the end of the unit of work, so
            // the returned DTO is built from the saved entity.
            approvalRecord = await _approvalRecordRepository.InsertAsync(approvalRecord, autoSave: true);
            return ObjectMapper.Map<ApprovalRecord, ApprovalRecordDto>(approvalRecord);
        }

        [Authorize("School.ApprovalRecords.Edit")]
        public virtual async Task<ApprovalRecordDto> UpdateAsync(Guid id, ApprovalRecordUpdateDto input)
        {

            if (input.ApproverId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Approver"]]);
            }

            // The entity is loaded first, and Map then copies the input onto that same instance.
            // Fields not present on the update DTO, such as TenantId, keep their stored values.
            var approvalRecord = await _approvalRecordRepository.GetAsync(id);
            ObjectMapper.Map(input, approvalRecord);
            approvalRecord = await _approvalRecordRepository.UpdateAsync(approvalRecord);
            return ObjectMapper.Map<ApprovalRecord, ApprovalRecordDto>(approvalRecord);
        }

    }
}
