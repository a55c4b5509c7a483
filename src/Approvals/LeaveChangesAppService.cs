/*
 * An ABP application service for leave change records: paged filtered listing with related data,
 * fetch by id, a paged lookup of leaves by number, and create, update and delete. Leave change
 * reads and writes go through the leave change repository, with ObjectMapper converting between
 * entities and DTOs; the plain leave repository serves only the lookup. The class-level permission
 * applies to every method, and each write method also needs its own permission. RemoteService
 * disabled keeps ABP from exposing it as an automatic HTTP API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Zaltavan.School.Shared;
using Microsoft.AspNetCore.Authorization;
using Zaltavan.School.Permissions;
using Microsoft.Extensions.Logging;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.ObjectMapping;
using Volo.Abp;

namespace Zaltavan.School.Approvals
{

    [Authorize(SchoolPermissions.LeaveChanges.Default)]
    [RemoteService(IsEnabled = false)]
    public class LeaveChangesAppService : ApplicationService, ILeaveChangesAppService
    {
        private readonly ILeaveChangeRepository _leaveChangeRepository;
        private readonly IRepository<Leave, Guid> _leaveRepository;

        public LeaveChangesAppService(ILeaveChangeRepository leaveChangeRepository, IRepository<Leave, Guid> leaveRepository)
        {
            _leaveChangeRepository = leaveChangeRepository;
            _leaveRepository = leaveRepository;
        }

        public virtual async Task<PagedResultDto<LeaveChangeWithNavigationPropertiesDto>> GetListAsync(GetLeaveChangesInput input)
        {
            // The count and the page query get the same filters, so TotalCount is the size of the
            // whole filtered set, while sorting and paging apply only to the items.
            var totalCount = await _leaveChangeRepository.GetCountAsync(input.FilterText, input.LeaveState, input.LeaveChangeReason, input.ChangeTimeMin, input.ChangeTimeMax, input.LeaveId);
            var items = await _leaveChangeRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.LeaveState, input.LeaveChangeReason, input.ChangeTimeMin, input.ChangeTimeMax, input.LeaveId, input.Sorting, input.MaxResultCount, input.SkipCount);

            return new PagedResultDto<LeaveChangeWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<LeaveChangeWithNavigationProperties>, List<LeaveChangeWithNavigationPropertiesDto>>(items)
            };
        }

        public virtual async Task<LeaveChangeWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return ObjectMapper.Map<LeaveChangeWithNavigationProperties, LeaveChangeWithNavigationPropertiesDto>
                (await _leaveChangeRepository.GetWithNavigationPropertiesAsync(id));
        }

        public virtual async Task<LeaveChangeDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<LeaveChange, LeaveChangeDto>(await _leaveChangeRepository.GetAsync(id));
        }

        public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetLeaveLookupAsync(LookupRequestDto input)
        {
            // The number filter applies only when Filter is not blank, and leaves with a null
            // Number are left out of a filtered result.
            var query = (await _leaveRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.Number != null && x.Number.Contains(input.Filter));

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Leave>();
            // Counted on the filtered query before paging, so with 25 matches, SkipCount 10 and
            // MaxResultCount 10, Items holds 10 while TotalCount is 25.
            var totalCount = query.Count();

            return new PagedResultDto<LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Leave>, List<LookupDto<Guid>>>(lookupData)
            };
        }

        /// <summary>
        /// The caller needs both this permission and the class-level default.
        /// </summary>
        [Authorize(SchoolPermissions.LeaveChanges.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _leaveChangeRepository.DeleteAsync(id);
        }

        [Authorize(SchoolPermissions.LeaveChanges.Create)]
        public virtual async Task<LeaveChangeDto> CreateAsync(LeaveChangeCreateDto input)
        {

            // An unset Guid equals Guid.Empty, so a missing LeaveId is rejected before any mapping
            // or database work, and it is logged as a warning.
            if (input.LeaveId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Leave"]], null, null, null, LogLevel.Warning);
            }

            var leaveChange = ObjectMapper.Map<LeaveChangeCreateDto, LeaveChange>(input);

            // The tenant is taken from the current context, not from the input.
            leaveChange.TenantId = CurrentTenant.Id;

            // autoSave flushes the insert in this call instead of at the end of the unit of work.
            leaveChange = await _leaveChangeRepository.InsertAsync(leaveChange, autoSave: true);

            return ObjectMapper.Map<LeaveChange, LeaveChangeDto>(leaveChange);
        }

        [Authorize(SchoolPermissions.LeaveChanges.Edit)]
        public virtual async Task<LeaveChangeDto> UpdateAsync(Guid id, LeaveChangeUpdateDto input)
        {

            if (input.LeaveId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Leave"]], null, null, null, LogLevel.Warning);
            }

            // Loads the tracked entity, and ABP's GetAsync throws when the id does not exist.
            var leaveChange = await _leaveChangeRepository.GetAsync(id);

            // Copies the input fields onto the loaded entity in place, so fields the mapping
            // leaves alone keep their stored values.
            ObjectMapper.Map(input, leaveChange);

            leaveChange = await _leaveChangeRepository.UpdateAsync(leaveChange);

            return ObjectMapper.Map<LeaveChange, LeaveChangeDto>(leaveChange);
        }
    }
}
