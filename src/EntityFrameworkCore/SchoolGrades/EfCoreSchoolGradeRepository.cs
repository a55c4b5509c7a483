/*
 * Reads and deletes SchoolGrade rows through one shared filter. DeleteAllAsync, GetListAsync and
 * GetCountAsync each pass their arguments to ApplyFilter, so a list page and its total count agree
 * on which rows match. Only GetListAsync sorts and pages, falling back to ProcessSequence order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.SchoolGrades;

namespace Zaltavan.School.EntityFrameworkCore.SchoolGrades;

public class EfCoreSchoolGradeRepository : EfCoreRepository<SchoolDbContext, SchoolGrade, Guid>, ISchoolGradeRepository
{
    public EfCoreSchoolGradeRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
    {
    }

    /// <summary>
    /// Loads every matching grade into memory before deleting it. With all arguments null or blank,
    /// no predicate is added, so the whole table is loaded and deleted.
    /// </summary>
    public virtual async Task DeleteAllAsync(string filterText = null, string name = null, string description = null, string stage = null, string group = null,
        int? processSequenceMin = null, int? processSequenceMax = null)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, description, stage, group, processSequenceMin, processSequenceMax);
        await DeleteManyAsync(await query.ToListAsync());
    }

    public virtual async Task<List<SchoolGrade>> GetListAsync(string filterText = null, string name = null, string description = null, string stage = null, string group = null,
        int? processSequenceMin = null, int? processSequenceMax = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
    {
        var query = ApplyFilter(await GetQueryableAsync(), filterText, name, description, stage, group, processSequenceMin, processSequenceMax);
        // Sorting is a Dynamic LINQ string such as "Name desc"; a blank value falls back to
        // ascending ProcessSequence.
        query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? nameof(SchoolGrade.ProcessSequence) : sorting);
        // PageBy skips and then takes. The defaults (skip 0, take int.MaxValue) return every
        // match.
        return await query.PageBy(skipCount, maxResultCount).ToListAsync();
    }

    public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string description = null, string stage = null, string group = null,
        int? processSequenceMin = null, int? processSequenceMax = null)
    {
        return await ApplyFilter(await GetQueryableAsync(), filterText, name, description, stage, group, processSequenceMin, processSequenceMax).LongCountAsync();
    }

    /// <summary>
    /// Each WhereIf adds its predicate only when its condition holds, and the added predicates
    /// combine with AND. filterText alone ORs across four columns. Name and description match
    /// substrings, but stage and group need an exact match: stage "Junior" keeps only rows whose
    /// Stage is exactly "Junior". The ProcessSequence bounds are inclusive, so min 2 with max 5
    /// keeps 2 through 5.
    /// </summary>
    protected virtual IQueryable<SchoolGrade> ApplyFilter(IQueryable<SchoolGrade> query, string filterText, string name, string description, string stage, string group,
        int? processSequenceMin, int? processSequenceMax)
    {
        return query
            .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Description.Contains(filterText) || e.Stage.Contains(filterText) || e.Group.Contains(filterText))
            .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
            .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
            .WhereIf(!string.IsNullOrWhiteSpace(stage), e => e.Stage == stage)
            .WhereIf(!string.IsNullOrWhiteSpace(group), e => e.Group == group)
            .WhereIf(processSequenceMin.HasValue, e => e.ProcessSequence >= processSequenceMin.Value)
            .WhereIf(processSequenceMax.HasValue, e => e.ProcessSequence <= processSequenceMax.Value);
    }
}
