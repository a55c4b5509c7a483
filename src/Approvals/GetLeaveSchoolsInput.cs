/*
 * Paged and sorted filter for leave-school records. Each field, including the CheckoutTime Min and
 * Max pair, matches an ILeaveSchoolRepository list and count parameter by name, and every enum and
 * id is nullable.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Approvals
{
    public class GetLeaveSchoolsInput : PagedAndSortedResultRequestDto
    {
        public string FilterText { get; set; }
        public string Number { get; set; }
        public LeaveSchoolType? LeaveSchoolType { get; set; }
        public DateTime? CheckoutTimeMin { get; set; }
        public DateTime? CheckoutTimeMax { get; set; }
        public ApprovalStatus? ApprovalState { get; set; }
        public string Reason { get; set; }
        public string Remark { get; set; }
        public string CheckCode { get; set; }
        public Guid? StudentId { get; set; }
    }
}
