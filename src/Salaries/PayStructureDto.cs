/*
 * Output of a pay structure. It adds TotalPayAmount, which PayStructure itself does not store.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Salaries;

public class PayStructureDto : EntityDto<Guid>
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public string Alias { get; set; }
    public string Description { get; set; }
    public int DisplayOrder { get; set; }
    public decimal TotalPayAmount { get; set; }
}
