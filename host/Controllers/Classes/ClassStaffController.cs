/*
 * Exposes class-staff records under api/app/class-staffs, forwarding each action to
 * IClassStaffsAppService and returning its task. Reads come as the plain ClassStaffDto or with
 * navigation properties, and two paged lookups list classes and staff. The controller adds no
 * checks, so the rules on these records belong to the service.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Classes;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.Classes
{
    [RemoteService]
    [Area("app")]
    [ControllerName("ClassStaff")]
    [Route("api/app/class-staffs")]
    public class ClassStaffController : AbpController, IClassStaffsAppService
    {
        /// <summary>
        /// Set once from the constructor and shared by all actions.
        /// </summary>
        protected IClassStaffsAppService _classStaffsAppService;

        public ClassStaffController(IClassStaffsAppService classStaffsAppService)
        {
            _classStaffsAppService = classStaffsAppService;
        }

        [HttpGet]
        public virtual Task<PagedResultDto<ClassStaffWithNavigationPropertiesDto>> GetListAsync(GetClassStaffsInput input)
        {
            return _classStaffsAppService.GetListAsync(input);
        }

        /// <summary>
        /// The "with-navigation-properties" prefix keeps this Guid route apart from the bare "{id}"
        /// route used by GetAsync.
        /// </summary>
        [HttpGet]
        [Route("with-navigation-properties/{id}")]
        public virtual Task<ClassStaffWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return _classStaffsAppService.GetWithNavigationPropertiesAsync(id);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<ClassStaffDto> GetAsync(Guid id)
        {
            return _classStaffsAppService.GetAsync(id);
        }

        /// <summary>
        /// "class-lookup" and "staff-lookup" are literal segments that outrank "{id}", so a GET on
        /// either never reaches GetAsync.
        /// </summary>
        [HttpGet]
        [Route("class-lookup")]
        public virtual Task<PagedResultDto<LookupDto<Guid>>> GetClassLookupAsync(LookupRequestDto input)
        {
            return _classStaffsAppService.GetClassLookupAsync(input);
        }

        [HttpGet]
        [Route("staff-lookup")]
        public virtual Task<PagedResultDto<LookupDto<Guid>>> GetStaffLookupAsync(LookupRequestDto input)
        {
            return _classStaffsAppService.GetStaffLookupAsync(input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _classStaffsAppService.DeleteAsync(id);
        }

        /// <summary>
        /// A POST to the base path lands here and returns the created record as a ClassStaffDto.
        /// </summary>
        [HttpPost]
        public virtual Task<ClassStaffDto> CreateAsync(ClassStaffCreateDto input)
        {
            return _classStaffsAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<ClassStaffDto> UpdateAsync(Guid id, ClassStaffUpdateDto input)
        {
            return _classStaffsAppService.UpdateAsync(id, input);
        }
    }
}
