/*
 * Holds paging, sorting and filter values for listing class-staff assignments. The flags, ids and
 * display-order bounds mirror IClassStaffRepository's list and count parameters, so each filter
 * can be left unset.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Classes
{
    public class GetClassStaffsInput : PagedAndSortedResultRequestDto
    {
        public string FilterText { get; set; }
        /// <summary>
        /// Nullable, so leaving this unset is distinct from asking for false.
        /// </summary>
        public bool? IsClassAdviser { get; set; }
        public bool? IsHeadTeacher { get; set; }
        public bool? IsAssistantTeacher { get; set; }
        public string Description { get; set; }
        public int? DisplayOrderMin { get; set; }
        public int? DisplayOrderMax { get; set; }
        public Guid? SubjectId { get; set; }
        public Guid? ClassId { get; set; }
        public Guid? StaffId { get; set; }
    }
}
