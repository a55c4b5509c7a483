/*
 * Age as returned to callers; the ConcurrencyStamp here is the value AgeUpdateDto carries back on
 * an update.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Ages
{
    public class AgeDto : EntityDto<Guid>
    {
        public string Name { get; set; }
        public int Value { get; set; }
        public string ConcurrencyStamp { get; set; }
    }
}
