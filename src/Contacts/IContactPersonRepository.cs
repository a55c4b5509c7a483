/*
 * Extends the generic contact person repository with queries that bundle each contact with its
 * student, plus a count over the same filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Contacts;

public interface IContactPersonRepository : IRepository<ContactPerson, Guid>
{
    Task<ContactPersonWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

    /// <summary>
    /// Every filter is optional; contactPersonType and isPrimary are nullable, so unset differs
    /// from Father or false. The defaults maxResultCount int.MaxValue and skipCount 0 return every
    /// match.
    /// </summary>
    Task<List<ContactPersonWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string surname = null, string fullName = null,
        ContactPersonType? contactPersonType = null, string phoneNumber = null, string description = null, bool? isPrimary = null,
        int? displayOrderMin = null, int? displayOrderMax = null, Guid? studentId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    /// <summary>
    /// Takes the same filters as the list method without sorting or paging, giving the total behind
    /// a page.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, string name = null, string surname = null, string fullName = null,
        ContactPersonType? contactPersonType = null, string phoneNumber = null, string description = null, bool? isPrimary = null,
        int? displayOrderMin = null, int? displayOrderMax = null, Guid? studentId = null);
}
