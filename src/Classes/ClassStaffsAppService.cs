/*
 * Serves class-to-staff assignments: listing, reading, creating, updating and deleting them, plus
 * the paged class and staff pickers the editing form needs. Reads go straight to the class-staff
 * repository and are mapped to DTOs. Creates and updates first check the required ids, then ask
 * the manager whether the class/staff pair is already assigned, and leave building and saving the
 * entity to the manager. The two lookups query the class and staff repositories directly and share
 * one pattern: optional text filter, fixed activity filter, page, count.
 */
using System;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp.Application.Dtos;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using System.Linq.Expressions;
using Zaltavan.School.Permissions;
using Zaltavan.School.Shared;
using Microsoft.Extensions.Logging;
namespace Zaltavan.School.Classes
{
    /// <summary>
    /// ABP does not expose this service automatically as an HTTP API. Every method needs the
    /// ClassStaffs default permission, and the create, edit and delete methods each also need their
    /// own permission.
    /// </summary>
    [RemoteService(IsEnabled = false)]
    [Authorize(SchoolPermissions.ClassStaffs.Default)]
    public class ClassStaffsAppService : SchoolAppService, IClassStaffsAppService
    {
        /// <summary>
        /// Protected rather than private, so a derived service can reach the repositories and the
        /// manager that writes go through.
        /// </summary>
        protected IClassStaffRepository _classStaffRepository;
        protected ClassStaffManager _classStaffManager;

        protected IRepository<Class, Guid> _classRepository;
        protected IRepository<Zaltavan.School.Staffs.Staff, Guid> _staffRepository;

        public ClassStaffsAppService(IClassStaffRepository classStaffRepository, ClassStaffManager classStaffManager, IRepository<Class, Guid> classRepository, IRepository<Zaltavan.School.Staffs.Staff, Guid> staffRepository)
        {
            _classStaffRepository = classStaffRepository;
            _classStaffManager = classStaffManager;
            _classRepository = classRepository;
            _staffRepository = staffRepository;
        }

        /// <summary>
        /// Passes the same filter arguments to the count query and the page query, so TotalCount
        /// counts every match, not only the current page. Sorting, MaxResultCount and SkipCount go
        /// only to the page query.
        /// </summary>
        public virtual async Task<PagedResultDto<ClassStaffWithNavigationPropertiesDto>> GetListAsync(GetClassStaffsInput input)
        {
            var totalCount = await _classStaffRepository.GetCountAsync(input.FilterText, input.IsClassAdviser, input.IsHeadTeacher, input.IsAssistantTeacher, input.Description, input.DisplayOrderMin, input.DisplayOrderMax, input.SubjectId, input.ClassId, input.StaffId);
            var items = await _classStaffRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.IsClassAdviser, input.IsHeadTeacher, input.IsAssistantTeacher, input.Description, input.DisplayOrderMin, input.DisplayOrderMax, input.SubjectId, input.ClassId, input.StaffId, input.Sorting, input.MaxResultCount, input.SkipCount);
            return new PagedResultDto<ClassStaffWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<ClassStaffWithNavigationProperties>, List<ClassStaffWithNavigationPropertiesDto>>(items)
            };
        }

        public virtual async Task<ClassStaffWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return ObjectMapper.Map<ClassStaffWithNavigationProperties, ClassStaffWithNavigationPropertiesDto>
                (await _classStaffRepository.GetWithNavigationPropertiesAsync(id));
        }

        public virtual async Task<ClassStaffDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<ClassStaff, ClassStaffDto>(await _classStaffRepository.GetAsync(id));
        }

        /// <summary>
        /// Returns active classes for a picker. The filter is applied only when it has
        /// non-whitespace text; otherwise every active class is eligible.
        /// </summary>
        public virtual async Task<PagedResultDto<Zaltavan.School.Shared.LookupDto<Guid>>> GetClassLookupAsync(LookupRequestDto input)
        {

            // && binds tighter than ||, so a class matches when either Name or DisplayName
            // contains the filter. The IsActive condition then applies to both branches.
            var query = (await _classRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.Name != null && x.Name.Contains(input.Filter) || x.DisplayName != null && x.DisplayName.Contains(input.Filter)).Where(x => x.IsActive);

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Class>();
            // Counted on the filtered query before paging. For example, 30 active matches with
            // MaxResultCount 10 give a total of 30 and 10 items.
            var totalCount = query.Count();
            return new PagedResultDto<Shared.LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Class>, List<Shared.LookupDto<Guid>>>(lookupData)
            };
        }

        public virtual async Task<PagedResultDto<Zaltavan.School.Shared.LookupDto<Guid>>> GetStaffLookupAsync(LookupRequestDto input)
        {

            // A staff member matches on FullName, Name or Surname. Anyone with IsQuit set is
            // dropped whatever the filter is.
            var query = (await _staffRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.FullName != null && x.FullName.Contains(input.Filter) || x.Name != null && x.Name.Contains(input.Filter) || x.Surname != null && x.Surname.Contains(input.Filter)).Where(x => x.IsQuit == false);

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Staffs.Staff>();
            var totalCount = query.Count();
            return new PagedResultDto<Shared.LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<Staffs.Staff>, List<Shared.LookupDto<Guid>>>(lookupData)
            };
        }

        [Authorize(SchoolPermissions.ClassStaffs.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _classStaffRepository.DeleteAsync(id);
        }

        [Authorize(SchoolPermissions.ClassStaffs.Create)]
        public virtual async Task<ClassStaffDto> CreateAsync(ClassStaffCreateDto input)
        {
            // Default means Guid.Empty here. An unselected class or staff is rejected with a
            // localized message before any database work.
            if (input.ClassId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Class"]], null, null, null, LogLevel.Warning);
            }
            if (input.StaffId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Staff"]], null, null, null, LogLevel.Warning);
            }
            // Refuses a second assignment of the same staff member to the same class. The check
            // runs before the manager creates anything.
            if (await _classStaffManager.IsInClassStaffsAsync(input.ClassId, input.StaffId))
            {
                throw new UserFriendlyException(L["ItemsAlreadyExisting", L["Class"], L["Staff"]], null, null, null, LogLevel.Warning);
            }

            // The manager builds and saves the entity; this method only maps the result back to a
            // DTO.
            var classStaff = await _classStaffManager.CreateAsync(
            input.ClassId, input.StaffId, input.IsClassAdviser, input.IsHeadTeacher, input.IsAssistantTeacher, input.DisplayOrder, input.Description, input.SubjectId);

            return ObjectMapper.Map<ClassStaff, ClassStaffDto>(classStaff);
        }

        [Authorize(SchoolPermissions.ClassStaffs.Edit)]
        public virtual async Task<ClassStaffDto> UpdateAsync(Guid id, ClassStaffUpdateDto input)
        {
            if (input.ClassId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Class"]], null, null, null, LogLevel.Warning);
            }
            if (input.StaffId == default)
            {
                throw new UserFriendlyException(L["The {0} field is required.", L["Staff"]], null, null, null, LogLevel.Warning);
            }

            // The stored record is loaded so its current pair can be compared with the incoming
            // pair.
            var oldClassStaff = await _classStaffRepository.GetAsync(id);
            if (oldClassStaff != null)
            {
                // The duplicate check runs only when the class or staff changes. If the pair stays
                // the same, as when only Description is edited, checking would find this record
                // itself and wrongly reject the update.
                if (oldClassStaff.ClassId != input.ClassId || oldClassStaff.StaffId != input.StaffId)
                {
                    if (await _classStaffManager.IsInClassStaffsAsync(input.ClassId, input.StaffId))
                    {
                        throw new UserFriendlyException(L["ItemsAlreadyExisting", L["Class"], L["Staff"]], null, null, null, LogLevel.Warning);
                    }
                }
            }

            var classStaff = await _classStaffManager.UpdateAsync(
            id, input.ClassId, input.StaffId, input.IsClassAdviser, input.IsHeadTeacher, input.IsAssistantTeacher, input.DisplayOrder, input.Description, input.SubjectId);

            return ObjectMapper.Map<ClassStaff, ClassStaffDto>(classStaff);
        }

    }
}
