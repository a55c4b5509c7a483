/*
 * Queries contact persons with the student they belong to, using a left join on StudentId. The
 * lookup by id, the paged list and the count all start from GetQueryForNavigationPropertiesAsync.
 * The list and the count share ApplyFilter, which tests each of its eleven filter arguments
 * against a ContactPerson column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Contacts;
using Zaltavan.School.Students;

namespace Zaltavan.School.EntityFrameworkCore.Contacts;

public class EfCoreContactPersonRepository : EfCoreRepository<SchoolDbContext, ContactPerson, Guid>, IContactPersonRepository
{
    public EfCoreContactPersonRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    public virtual async Task<ContactPersonWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
    {
        // Returns null, not an exception, when no contact person has this id. Student is also null
        // when the StudentId matches no student.
        return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.ContactPerson.Id == id);
    }

    public virtual async Task<List<ContactPersonWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string surname = null, string fullName = null,
        ContactPersonType? contactPersonType = null, string phoneNumber = null, string description = null, bool? isPrimary = null,
        int? displayOrderMin = null, int? displayOrderMax = null, Guid? studentId = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        // Filters first, then sorts and pages. The order of the eleven arguments here must match
        // the ApplyFilter signature, because several of them share a type and a swap would still
        // compile.
        var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, surname, fullName, contactPersonType, phoneNumber, description, isPrimary,
            displayOrderMin, displayOrderMax, studentId);
        // The default sort is "ContactPerson.DisplayOrder" ascending. A supplied sort is parsed as
        // a dynamic path and must carry the ContactPerson or Student prefix.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "ContactPerson." + nameof(ContactPerson.DisplayOrder) : sorting);
        // For example, skipCount 10 with maxResultCount 5 returns the 11th to 15th contacts in
        // that order. The default int.MaxValue returns every match.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string surname = null, string fullName = null,
        ContactPersonType? contactPersonType = null, string phoneNumber = null, string description = null, bool? isPrimary = null,
        int? displayOrderMin = null, int? displayOrderMax = null, Guid? studentId = null)
    {
        // Counts with the same joined query and filters as the list, without sort or paging, so
        // the total lines up with the list's pages.
        return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, surname, fullName, contactPersonType, phoneNumber, description, isPrimary,
            displayOrderMin, displayOrderMax, studentId).LongCountAsync();
    }

    protected virtual async Task<IQueryable<ContactPersonWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
    {
        var dbContext = await GetDbContextAsync();
        // A left join through Set<Student>(), so a contact whose StudentId has no matching student
        // still appears with Student null. The join is on Id, so each contact yields one row.
        return from contactPerson in await GetQueryableAsync()
               join student in dbContext.Set<Student>() on contactPerson.StudentId equals student.Id into students
               from student in students.DefaultIfEmpty()
               select new ContactPersonWithNavigationProperties { ContactPerson = contactPerson, Student = student };
    }

    protected virtual IQueryable<ContactPersonWithNavigationProperties> ApplyFilter(IQueryable<ContactPersonWithNavigationProperties> query, string filterText, string name, string surname,
        string fullName, ContactPersonType? contactPersonType, string phoneNumber, string description, bool? isPrimary, int? displayOrderMin, int? displayOrderMax, Guid? studentId)
    {
        // filterText is an either-or search across Name, Surname, FullName, PhoneNumber and
        // Description, while each field argument adds its own substring test, and all of these
        // combine by AND. For example, filterText "55" with isPrimary true keeps primary contacts
        // that have "55" in any of those five columns. Phone numbers are plain substring tests, so
        // separators must match what is stored. contactPersonType, isPrimary and studentId match
        // exactly.
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.ContactPerson.Name.Contains(filterText) || e.ContactPerson.Surname.Contains(filterText)
                || e.ContactPerson.FullName.Contains(filterText) || e.ContactPerson.PhoneNumber.Contains(filterText) || e.ContactPerson.Description.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.ContactPerson.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(surname), e => e.ContactPerson.Surname.Contains(surname))
            .WhereIf(!string.IsNullOrWhiteSpace(fullName), e => e.ContactPerson.FullName.Contains(fullName))
            .WhereIf(contactPersonType.HasValue, e => e.ContactPerson.ContactPersonType == contactPersonType)
            .WhereIf(!string.IsNullOrWhiteSpace(phoneNumber), e => e.ContactPerson.PhoneNumber.Contains(phoneNumber))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.ContactPerson.Description.Contains(description))
            .WhereIf(isPrimary.HasValue, e => e.ContactPerson.IsPrimary == isPrimary)
            .WhereIf(displayOrderMin.HasValue, e => e.ContactPerson.DisplayOrder >= displayOrderMin.Value)
            .WhereIf(displayOrderMax.HasValue, e => e.ContactPerson.DisplayOrder <= displayOrderMax.Value)
            .WhereIf(studentId.HasValue, e => e.ContactPerson.StudentId == studentId);
    }
}
