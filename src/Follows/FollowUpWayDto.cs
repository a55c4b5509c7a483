/*
 * Read model of a follow-up way: its Guid Id from EntityDto, plus Name, Description and
 * DisplayOrder.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Follows;

public class FollowUpWayDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public string Description { get; set; }
    public int DisplayOrder { get; set; }
}
