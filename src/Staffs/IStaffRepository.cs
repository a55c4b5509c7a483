/*
 * Repository contract for staff members. Reads join the Staff row with its identity user and job,
 * and a count method takes the same filters for paging totals.
 */
using System;
using Zaltavan.School.Shared;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Staffs;

public interface IStaffRepository : IRepository<Staff, Guid>
{
    /// <summary>
    /// Returns one staff member with the linked IdentityUser and Job, wrapped in
    /// StaffWithNavigationProperties.
    /// </summary>
    Task<StaffWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    /// <summary>
    /// Filters default to null, and paging defaults to skip 0 with maxResultCount int.MaxValue.
    /// Gender is nullable here so it can be omitted, although the entity's Gender is not.
    /// </summary>
    Task<List<StaffWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string surname = null, string fullName = null,
        string serialNumber = null, Gender? gender = null, string phoneNumber = null, string idNumber = null, DateTime? onboardDateMin = null, DateTime? onboardDateMax = null,
        DateTime? departureDateMin = null, DateTime? departureDateMax = null, Guid? appUserId = null, Guid? jobId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    /// <summary>
    /// Same filters as GetListWithNavigationPropertiesAsync without sorting or paging; keep the two
    /// in step.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, string name = null, string surname = null, string fullName = null,
        string serialNumber = null, Gender? gender = null, string phoneNumber = null, string idNumber = null, DateTime? onboardDateMin = null, DateTime? onboardDateMax = null,
        DateTime? departureDateMin = null, DateTime? departureDateMax = null, Guid? appUserId = null, Guid? jobId = null);
}
