/*
 * Routes grade requests under api/app/grades to IGradeAppService, covering the usual list, read,
 * create, update and delete actions plus one query for the on-going grade. Each action returns the
 * service task unchanged, so results and exceptions come straight from the service.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Grades;

namespace Zaltavan.School.Controllers.Grades
{
    [RemoteService]
    [Area("app")]
    [ControllerName("Grade")]
    [Route("api/app/grades")]
    public class GradeController : AbpController, IGradeAppService
    {
        protected IGradeAppService _gradeAppService;

        public GradeController(IGradeAppService gradeAppService)
        {
            _gradeAppService = gradeAppService;
        }

        [HttpGet]
        public virtual Task<PagedResultDto<GradeDto>> GetListAsync(GetGradesInput input)
        {
            return _gradeAppService.GetListAsync(input);
        }

        /// <summary>
        /// The nullable tenantId is read from the query string and forwarded as is, so omitting it
        /// passes null. Because on-going-grade is a literal segment, it outranks the {id} route of
        /// GetAsync.
        /// </summary>
        [HttpGet]
        [Route("on-going-grade")]
        public virtual Task<GradeDto> GetOnGoingGradeAsync(Guid? tenantId)
        {
            return _gradeAppService.GetOnGoingGradeAsync(tenantId);
        }

        /// <summary>
        /// Only a value that binds as a Guid reaches the service. Any other value leaves id at its
        /// default rather than matching another action.
        /// </summary>
        [HttpGet]
        [Route("{id}")]
        public virtual Task<GradeDto> GetAsync(Guid id)
        {
            return _gradeAppService.GetAsync(id);
        }

        [HttpPost]
        public virtual Task<GradeDto> CreateAsync(GradeCreateDto input)
        {
            return _gradeAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<GradeDto> UpdateAsync(Guid id, GradeUpdateDto input)
        {
            return _gradeAppService.UpdateAsync(id, input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _gradeAppService.DeleteAsync(id);
        }
    }
}
