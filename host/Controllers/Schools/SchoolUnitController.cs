/*
 * Serves school-unit create, read, update and delete under api/app/school-units, passing each
 * request unchanged to ISchoolUnitAppService. Because the controller implements that interface, a
 * method added to the service needs a matching action here. Results and exceptions come back from
 * the service's task as they are.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Schools;

namespace Zaltavan.School.Controllers.Schools
{
    [RemoteService]
    [Area("app")]
    [ControllerName("SchoolUnit")]
    [Route("api/app/school-units")]
    public class SchoolUnitController : AbpController, ISchoolUnitAppService
    {
        protected ISchoolUnitAppService _schoolUnitAppService;

        public SchoolUnitController(ISchoolUnitAppService schoolUnitAppService)
        {
            _schoolUnitAppService = schoolUnitAppService;
        }

        /// <summary>
        /// Without an id segment this GET lists units; the fields of GetSchoolUnitsInput are bound
        /// from the query string, and paging and filtering are left to the service.
        /// </summary>
        [HttpGet]
        public virtual Task<PagedResultDto<SchoolUnitDto>> GetListAsync(GetSchoolUnitsInput input)
        {
            return _schoolUnitAppService.GetListAsync(input);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<SchoolUnitDto> GetAsync(Guid id)
        {
            return _schoolUnitAppService.GetAsync(id);
        }

        [HttpPost]
        public virtual Task<SchoolUnitDto> CreateAsync(SchoolUnitCreateDto input)
        {
            return _schoolUnitAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<SchoolUnitDto> UpdateAsync(Guid id, SchoolUnitUpdateDto input)
        {
            return _schoolUnitAppService.UpdateAsync(id, input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _schoolUnitAppService.DeleteAsync(id);
        }
    }
}
