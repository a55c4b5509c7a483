/*
 * Returns a follow-up status to callers, with the Id supplied by EntityDto<Guid>.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Follows;

public class FollowStatusDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public bool IsPreSelected { get; set; }
    public int DisplayOrder { get; set; }
}
