/*
 * Create input carrying all four editable ApprovalRecord fields, with no validation attributes.
 */
using System;

namespace Zaltavan.School.Approvals
{
    public class ApprovalRecordCreateDto
    {
        public string Record { get; set; }
        public string Comment { get; set; }
        public Guid ApprovalId { get; set; }
        public Guid ApproverId { get; set; }
    }
}
