/*
 * Exposes school-grade create, read, update and delete under api/app/school-grades by forwarding
 * each action to the injected ISchoolGradesAppService. The controller implements that same
 * interface, so its actions match the service's methods one for one. Each action returns the
 * service's task without awaiting it, so results and exceptions reach the MVC pipeline unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.SchoolGrades;

namespace Zaltavan.School.Controllers.SchoolGrades
{
    [RemoteService]
    [Area("app")]
    [ControllerName("SchoolGrade")]
    [Route("api/app/school-grades")]
    public class SchoolGradeController : AbpController, ISchoolGradesAppService
    {
        /// <summary>
        /// Set once by the constructor from dependency injection and read by every action.
        /// </summary>
        protected ISchoolGradesAppService _schoolGradesAppService;

        public SchoolGradeController(ISchoolGradesAppService schoolGradesAppService)
        {
            _schoolGradesAppService = schoolGradesAppService;
        }

        [HttpGet]
        public virtual Task<PagedResultDto<SchoolGradeDto>> GetListAsync(GetSchoolGradesInput input)
        {
            return _schoolGradesAppService.GetListAsync(input);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<SchoolGradeDto> GetAsync(Guid id)
        {
            return _schoolGradesAppService.GetAsync(id);
        }

        [HttpPost]
        public virtual Task<SchoolGradeDto> CreateAsync(SchoolGradeCreateDto input)
        {
            return _schoolGradesAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<SchoolGradeDto> UpdateAsync(Guid id, SchoolGradeUpdateDto input)
        {
            return _schoolGradesAppService.UpdateAsync(id, input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _schoolGradesAppService.DeleteAsync(id);
        }

        /// <summary>
        /// With an empty route this DELETE answers the collection URL itself; the id list appears
        /// in no route segment, so it is bound from request values.
        /// </summary>
        [HttpDelete]
        [Route("")]
        public virtual Task DeleteByIdsAsync(List<Guid> schoolgradeIds)
        {
            return _schoolGradesAppService.DeleteByIdsAsync(schoolgradeIds);
        }

        /// <summary>
        /// DELETE api/app/school-grades/all reaches this action rather than DeleteAsync, because
        /// routing ranks the literal segment all above the {id} parameter; it takes the same filter
        /// type as GetListAsync.
        /// </summary>
        [HttpDelete]
        [Route("all")]
        public virtual Task DeleteAllAsync(GetSchoolGradesInput input)
        {
            return _schoolGradesAppService.DeleteAllAsync(input);
        }
    }
}
