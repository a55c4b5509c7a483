/*
 * Exposes leave-school records under api/app/leave-schools by forwarding each action to
 * ILeaveSchoolsAppService and returning its task. Alongside the usual list, read, create, update
 * and delete, it offers paged lookups of students and app users and a certificate resource
 * returned as a FileDto. The "certificate" path is split by verb: GET fetches a certificate
 * described by GetCertificateInput, and POST creates one from CreateCertificateInput. Nothing is
 * validated or transformed here.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.AspNetCore.Mvc;
using Zaltavan.School.Approvals;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Controllers.Approvals
{
    [RemoteService]
    [Area("app")]
    [ControllerName("LeaveSchool")]
    [Route("api/app/leave-schools")]
    public class LeaveSchoolController : AbpController, ILeaveSchoolsAppService
    {
        /// <summary>
        /// Injected once through the constructor, and every action goes through it.
        /// </summary>
        protected ILeaveSchoolsAppService _leaveSchoolsAppService;

        public LeaveSchoolController(ILeaveSchoolsAppService leaveSchoolsAppService)
        {
            _leaveSchoolsAppService = leaveSchoolsAppService;
        }

        [HttpGet]
        public virtual Task<PagedResultDto<LeaveSchoolWithNavigationPropertiesDto>> GetListAsync(GetLeaveSchoolsInput input)
        {
            return _leaveSchoolsAppService.GetListAsync(input);
        }

        [HttpGet]
        [Route("with-navigation-properties/{id}")]
        public virtual Task<LeaveSchoolWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
        {
            return _leaveSchoolsAppService.GetWithNavigationPropertiesAsync(id);
        }

        [HttpGet]
        [Route("{id}")]
        public virtual Task<LeaveSchoolDto> GetAsync(Guid id)
        {
            return _leaveSchoolsAppService.GetAsync(id);
        }

        /// <summary>
        /// Literal lookup segments such as this one win over the "{id}" template in routing, so
        /// they are never parsed as a Guid id.
        /// </summary>
        [HttpGet]
        [Route("student-lookup")]
        public virtual Task<PagedResultDto<LookupDto<Guid>>> GetStudentLookupAsync(LookupRequestDto input)
        {
            return _leaveSchoolsAppService.GetStudentLookupAsync(input);
        }

        [HttpGet]
        [Route("app-user-lookup")]
        public virtual Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
        {
            return _leaveSchoolsAppService.GetAppUserLookupAsync(input);
        }

        [HttpDelete]
        [Route("{id}")]
        public virtual Task DeleteAsync(Guid id)
        {
            return _leaveSchoolsAppService.DeleteAsync(id);
        }

        [HttpPost]
        public virtual Task<LeaveSchoolDto> CreateAsync(LeaveSchoolCreateDto input)
        {
            return _leaveSchoolsAppService.CreateAsync(input);
        }

        [HttpPut]
        [Route("{id}")]
        public virtual Task<LeaveSchoolDto> UpdateAsync(Guid id, LeaveSchoolUpdateDto input)
        {
            return _leaveSchoolsAppService.UpdateAsync(id, input);
        }

        /// <summary>
        /// Both certificate actions return the FileDto produced by the service, and this controller
        /// does not build the file itself.
        /// </summary>
        [HttpGet]
        [Route("certificate")]
        public virtual Task<FileDto> GetCertificateAsync(GetCertificateInput input)
        {
            return _leaveSchoolsAppService.GetCertificateAsync(input);
        }

        [HttpPost]
        [Route("certificate")]
        public virtual Task<FileDto> CreateCertificateAsync(CreateCertificateInput input)
        {
            return _leaveSchoolsAppService.CreateCertificateAsync(input);
        }
    }
}
