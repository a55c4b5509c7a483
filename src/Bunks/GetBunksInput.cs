/*
 * Query for a bunk list: paging and sorting from the base class, plus filters on each bunk field.
 */
using System;
using Volo.Abp.Application.Dtos;
using Zaltavan.School.Rooms;

namespace Zaltavan.School.Bunks
{
    public class GetBunksInput : PagedAndSortedResultRequestDto
    {
        public string FilterText { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Guid? UserId { get; set; }
        public Guid? StudentId { get; set; }
        public Guid? StaffId { get; set; }
        /// <summary>
        /// Nullable so the query can leave state unset, since BunkStatus itself is a non-nullable
        /// enum.
        /// </summary>
        public BunkStatus? State { get; set; }
        /// <summary>
        /// Check-in and check-out each take a Min and a Max bound, and any of them can be left
        /// null.
        /// </summary>
        public DateTime? CheckinTimeMin { get; set; }
        public DateTime? CheckinTimeMax { get; set; }
        public DateTime? CheckoutTimeMin { get; set; }
        public DateTime? CheckoutTimeMax { get; set; }
        public Guid? RoomId { get; set; }
    }
}
