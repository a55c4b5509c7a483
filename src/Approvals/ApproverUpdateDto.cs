/*
 * Update input with the same six fields as ApproverCreateDto and no concurrency stamp.
 */
using System;

namespace Zaltavan.School.Approvals
{
    public class ApproverUpdateDto
    {
        public ApprovalType ApprovalType { get; set; }
        public ApprovalStatus ApprovalState { get; set; }
        public string ApprovalComment { get; set; }
        public string ApprovalRecord { get; set; }
        public Guid ApprovalId { get; set; }
        public Guid ApproverId { get; set; }
    }
}
