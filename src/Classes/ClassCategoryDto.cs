/*
 * Carries a class category to clients, with its Guid Id inherited from EntityDto.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Classes;

public class ClassCategoryDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Description { get; set; }
    public int DisplayOrder { get; set; }
}
