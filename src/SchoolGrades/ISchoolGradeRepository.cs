/*
 * Declares the school-grade queries that the generic IRepository lacks. Delete, list and count
 * take the same filter parameters, so one set of filter values can be passed to each.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.SchoolGrades;

public interface ISchoolGradeRepository : IRepository<SchoolGrade, Guid>
{
    Task DeleteAllAsync(string filterText = null, string name = null, string description = null, string stage = null, string group = null,
        int? processSequenceMin = null, int? processSequenceMax = null);

    /// <summary>
    /// maxResultCount defaults to int.MaxValue and skipCount to 0, so a call without paging
    /// arguments asks for every matching row. The sorting argument is a string that the
    /// implementation interprets.
    /// </summary>
    Task<List<SchoolGrade>> GetListAsync(string filterText = null, string name = null, string description = null, string stage = null, string group = null,
        int? processSequenceMin = null, int? processSequenceMax = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

    Task<long> GetCountAsync(string filterText = null, string name = null, string description = null, string stage = null, string group = null,
        int? processSequenceMin = null, int? processSequenceMax = null);
}
