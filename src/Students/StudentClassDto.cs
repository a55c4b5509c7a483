/*
 * Output form of an enrolment. It adds display names for the student and the class next to their
 * ids.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Students
{
    public class StudentClassDto : EntityDto<Guid>
    {
        public Guid StudentId { get; set; }
        public Guid ClassId { get; set; }
        public bool IsMajor { get; set; }
        public DateTime CheckInDate { get; set; }
        public string CheckInReason { get; set; }
        public DateTime? CheckOutDate { get; set; }
        public string CheckOutReason { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public int DisplayOrder { get; set; }
        /// <summary>
        /// Neither name is a field of StudentClass; each sits beside the matching id.
        /// </summary>
        public string StudentName { get; set; }
        public string ClassName { get; set; }
    }
}
