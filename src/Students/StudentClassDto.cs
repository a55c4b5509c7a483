using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Students
{
    public class StudentClassDto : EntityDto<Guid>
    {
    }
}
