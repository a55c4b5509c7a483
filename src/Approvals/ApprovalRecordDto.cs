/*
 * ApprovalRecord as returned to callers: its id and four fields, without audit data or a
 * ConcurrencyStamp.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Approvals
{
    public class ApprovalRecordDto : EntityDto<Guid>
    {
        public string Record { get; set; }
        public string Comment { get; set; }
        public Guid ApprovalId { get; set; }
        public Guid ApproverId { get; set; }
    }
}
