using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Students
{
    public class StudentDto : EntityDto<Guid>
    {
        public string FullName { get; set; }
        public Guid? AppUserId { get; set; }
    }
}
