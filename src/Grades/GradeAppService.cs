/*
 * Handles grades: filtered paged listing, single fetch, create, update, delete, and a lookup of
 * the grade currently in progress. Plain data access goes through the grade repository, while
 * choosing the ongoing grade is left to the grade manager. The object mapper converts between
 * entities and DTOs. The class permission guards every method, and each write method requires its
 * own permission as well.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Zaltavan.School.Permissions;
using Zaltavan.School.Comments;
using Zaltavan.School.Follows;
using System.Linq.Dynamic.Core;
using Zaltavan.School.Shared;
using Volo.Abp.Domain.Entities;


namespace Zaltavan.School.Grades
{
    [Authorize(SchoolPermissions.Grades.Default)]
    [RemoteService(IsEnabled = false)]
    public class GradeAppService : ApplicationService, IGradeAppService
    {

        private readonly IGradeRepository _gradeRepository;
        private readonly IGradeManager _gradeManager;

        public GradeAppService(IGradeRepository gradeRepository,
         IGradeManager gradeManager)
        {
            _gradeRepository = gradeRepository;
            _gradeManager = gradeManager;
        }

        public virtual async Task<PagedResultDto<GradeDto>> GetListAsync(GetGradesInput input)
        {
            // BeginTime and EndTime are each filtered by a Min/Max range. The count repeats every
            // filter but not sorting or paging, so TotalCount covers all matches.
            var totalCount = await _gradeRepository.GetCountAsync(input.FilterText, input.Name, input.Code, input.Description, input.BeginTimeMin, input.BeginTimeMax, input.EndTimeMin, input.EndTimeMax, input.DisplayName);
            var items = await _gradeRepository.GetListAsync(input.FilterText, input.Name, input.Code, input.Description, input.BeginTimeMin, input.BeginTimeMax, input.EndTimeMin, input.EndTimeMax, input.DisplayName, input.Sorting, input.MaxResultCount, input.SkipCount);

            return new PagedResultDto<GradeDto>
            {
                TotalCount = totalCount,
                Items = ObjectMapper.Map<System.Collections.Generic.List<Grade>, System.Collections.Generic.List<GradeDto>>(items)
            };
        }

        public virtual async Task<GradeDto> GetAsync(Guid id)
        {
            return ObjectMapper.Map<Grade, GradeDto>(await _gradeRepository.GetAsync(id));
        }

        public virtual async Task<GradeDto> GetOnGoingGradeAsync(Guid? tenantId)
        {
            // A missing tenantId falls back to the caller's tenant. For example, a request in
            // tenant A with no argument asks for A's ongoing grade. On the host, CurrentTenant.Id
            // is itself null, so null is passed on.
            if (!tenantId.HasValue)
                tenantId = CurrentTenant.Id;

            // Which grade counts as ongoing is decided entirely by the grade manager.
            var grade = await _gradeManager.GetCurrentGradeAsync(tenantId);

            return ObjectMapper.Map<Grade, GradeDto>(grade);
        }

        [Authorize(SchoolPermissions.Grades.Delete)]
        public virtual async Task DeleteAsync(Guid id)
        {
            await _gradeRepository.DeleteAsync(id);
        }

        [Authorize(SchoolPermissions.Grades.Create)]
        public virtual async Task<GradeDto> CreateAsync(GradeCreateDto input)
        {
            var grade = ObjectMapper.Map<GradeCreateDto, Grade>(input);
            // Tenant is set from the current context after mapping, overriding any value the
            // mapping produced.
            grade.TenantId = CurrentTenant.Id;
            // autoSave writes the insert immediately, so the returned entity reflects the stored
            // row.
            grade = await _gradeRepository.InsertAsync(grade, autoSave: true);
            return ObjectMapper.Map<Grade, GradeDto>(grade);
        }

        [Authorize(SchoolPermissions.Grades.Edit)]
        public virtual async Task<GradeDto> UpdateAsync(Guid id, GradeUpdateDto input)
        {

            var grade = await _gradeRepository.GetAsync(id);


            // Updates the loaded entity in place, and members not set by the mapping keep their
            // stored values.
            ObjectMapper.Map(input, grade);
            grade = await _gradeRepository.UpdateAsync(grade);
            return ObjectMapper.Map<Grade, GradeDto>(grade);
        }

    }
}
