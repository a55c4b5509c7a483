/*
 * Grade read model carrying the Guid Id and the entity's fields, including the BeginTime to
 * EndTime span.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Grades
{
    public class GradeDto : EntityDto<Guid>
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public DateTime BeginTime { get; set; }
        public DateTime EndTime { get; set; }
        public string DisplayName { get; set; }
    }
}
