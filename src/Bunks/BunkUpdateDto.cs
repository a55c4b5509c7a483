/*
 * Input for updating a bunk. It has the create fields plus two flags, IsCheckin and IsCheckout.
 */
using System;
using Zaltavan.School.Rooms;

namespace Zaltavan.School.Bunks
{
    public class BunkUpdateDto
    {
        public string Number { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Guid? UserId { get; set; }
        public Guid? StudentId { get; set; }
        public Guid? StaffId { get; set; }
        public BunkStatus State { get; set; }
        public DateTime? CheckinTime { get; set; }
        public DateTime? CheckoutTime { get; set; }
        public Guid RoomId { get; set; }
        /// <summary>
        /// IsCheckin and IsCheckout are plain booleans that sit beside the nullable CheckinTime and
        /// CheckoutTime.
        /// </summary>
        public bool IsCheckin { get; set; }
        public bool IsCheckout { get; set; }
    }
}
