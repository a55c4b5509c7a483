/*
 * Data for creating a user: an optional tenant id, user name, email, name, surname and phone
 * number, all settable.
 */
using System;

namespace Zaltavan.School.Users
{
    public class AppUserCreateDto
    {
        public Guid? TenantId { get; set; }
        public string UserName { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string PhoneNumber { get; set; }
    }
}
