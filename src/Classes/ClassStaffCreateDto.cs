/*
 * Carries input for assigning a staff member to a class. No field is marked required, so an
 * omitted ClassId or StaffId arrives as Guid.Empty.
 */
using System;

namespace Zaltavan.School.Classes
{
    public class ClassStaffCreateDto
    {
        public Guid ClassId { get; set; }
        public Guid StaffId { get; set; }
        public bool IsClassAdviser { get; set; }
        public bool IsHeadTeacher { get; set; }
        public bool IsAssistantTeacher { get; set; }
        public int DisplayOrder { get; set; }
        public string Description { get; set; }
        public Guid? SubjectId { get; set; }
    }
}
