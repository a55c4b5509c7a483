/*
 * Tag data keyed by the Guid Id from EntityDto, with entity type and name strings.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Tags
{
    public class TagDto : EntityDto<Guid>
    {
        public string EntityType { get; set; }
        public string Name { get; set; }
    }
}
