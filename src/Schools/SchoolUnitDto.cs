/*
 * Returns a school unit to clients; unlike SchoolGradeDto, it exposes no ConcurrencyStamp.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Schools;

public class SchoolUnitDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public string FullName { get; set; }
    public string Description { get; set; }
    public int DisplayOrder { get; set; }
}
