/*
 * Serves classes: filtered paged lists with navigation data, single reads, a paged class-category
 * lookup, and create, update and delete. Class rows go through the class repository and AutoMapper
 * in both directions. New classes are stamped with the current tenant before insert. Every DTO
 * read with navigation properties gets an empty StudentClass object before it is returned.
 */
using System;
using Zaltavan.School.Permissions;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Content;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Caching;
using Microsoft.Extensions.Caching.Distributed;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using System.Linq.Expressions;
using MiniExcelLibs;
using Zaltavan.School.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;
using Volo.Abp.BackgroundJobs;
using Zaltavan.School.Students;
using System.Diagnostics.CodeAnalysis;

namespace Zaltavan.School.Classes
{
    /// <summary>
    /// Not exposed as an automatic HTTP API. Every call needs the Classes default permission, and
    /// create, edit and delete also need their own.
    /// </summary>
    [RemoteService(IsEnabled = false)]
    [Authorize(SchoolPermissions.Classes.Default)]
    public class ClassesAppService : Volo.Abp.Application.Services.ApplicationService, IClassesAppService
    {
        private readonly IClassRepository _classRepository;
        private readonly IRepository<ClassCategory, Guid> _classCategoryRepository;

        public ClassesAppService(IClassRepository classRepository, IRepository<ClassCategory, Guid> classCategoryRepository)
        {
            _classRepository = classRepository;
            _classCategoryRepository = classCategoryRepository;
        }
        public virtual async Task<PagedResultDto<ClassWithNavigationPropertiesDto>> GetListAsync(GetClassesInput input)
        {
            var totalCount = await _classRepository.GetCountAsync(input.FilterText, input.Name, input.Code, input.DisplayName, input.Description, input.IsActive, input.DisplayOrderMin, input.DisplayOrderMax, input.ClassCategoryId);
            var items = await _classRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.Name, input.Code, input.DisplayName, input.Description, input.IsActive, input.DisplayOrderMin, input.DisplayOrderMax, input.ClassCategoryId, input.Sorting, input.MaxResultCount, input.SkipCount);

            // Each mapped DTO's StudentClass is replaced by a new empty StudentClassDto, so
            // callers always get a non-null object, with no data in it, whatever the mapping
            // produced.
            var list = ObjectMapper.Map<List<ClassWithNavigationProperties>, List<ClassWithNavigationPropertiesDto>>(items);
            foreach (var dto in list)
            {
                dto.StudentClass = new StudentClassDto();
            }

            return new PagedResultDto<ClassWithNavigationPropertiesDto>
            {
                TotalCount = totalCount,
                Items = list
            };
        }

        public virtual async Task<ClassWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            var dto = ObjectMapper.Map<ClassWithNavigationProperties, ClassWithNavigationPropertiesDto>(await _classRepository.GetWithNavigationPropertiesAsync(id));
            // Same empty StudentClass as in the list, so a single read and a list entry have the
            // same shape.
            dto.StudentClass = new StudentClassDto();
            return dto;
        }

        public virtual async Task<ClassDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<Class, ClassDto>(await _classRepository.GetAsync(id));
        }

        public virtual async Task<PagedResultDto<Zaltavan.School.Shared.LookupDto<Guid>>> GetClassCategoryLookupAsync(LookupRequestDto input)
        {

            // Categories match on DisplayName only. There is no active-state filter, unlike the
            // class lookup in the class-staff service.
            var query = (await _classCategoryRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                    x => x.DisplayName != null && x.DisplayName.Contains(input.Filter));

            var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<ClassCategory>();
            // The total is taken from the filtered query before paging, so it counts all matching
            // categories.
            var totalCount = query.Count();
            return new PagedResultDto<Zaltavan.School.Shared.LookupDto<Guid>>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<List<ClassCategory>, List<Zaltavan.School.Shared.LookupDto<Guid>>>(lookupData)
            };
        }

        [Authorize(SchoolPermissions.Classes.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _classRepository.DeleteAsync(id);
        }

        [Authorize(SchoolPermissions.Classes.Create)]
        public virtual async Task<ClassDto> CreateAsync(ClassCreateDto input)
        {

            var @class = ObjectMapper.Map<ClassCreateDto, Class>(input);
            // The tenant comes from the current request context, not from the input DTO, so a
            // caller cannot choose the tenant a class belongs to.
            @class.TenantId = CurrentTenant.Id;
            @class = await _classRepository.InsertAsync(@class, autoSave: true);
            return ObjectMapper.Map<Class, ClassDto>(@class);
        }

        [Authorize(SchoolPermissions.Classes.Edit)]
        public virtual async Task<ClassDto> UpdateAsync(Guid id, ClassUpdateDto input)
        {

            var @class = await _classRepository.GetAsync(id);
            // The input is mapped onto the tracked entity loaded above, so fields the mapping does
            // not set keep their stored values.
            ObjectMapper.Map(input, @class);
            @class = await _classRepository.UpdateAsync(@class);
            return ObjectMapper.Map<Class, ClassDto>(@class);
        }

    }
}
