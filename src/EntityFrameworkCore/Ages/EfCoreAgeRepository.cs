/*
 * Implements the age repository on Entity Framework Core. Every query method starts from
 * GetQueryableAsync and goes through ApplyFilter, so bulk deletion, listing and counting apply
 * identical criteria. Listing then sorts and pages the filtered query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Ages;

namespace Zaltavan.School.EntityFrameworkCore.Ages
{
    public class EfCoreAgeRepository : EfCoreRepository<SchoolDbContext, Age, Guid>, IAgeRepository
    {
        public EfCoreAgeRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        public virtual async Task DeleteAllAsync(string filterText = null, string name = null, int? valueMin = null, int? valueMax = null)
        {
            // Loads every matching age into memory, then removes them through DeleteManyAsync.
            // With no filters, this deletes all ages.
            var query = ApplyFilter(await GetQueryableAsync(), filterText, name, valueMin, valueMax);
            await DeleteManyAsync(await query.ToListAsync());
        }

        public virtual async Task<List<Age>> GetListAsync(string filterText = null, string name = null, int? valueMin = null, int? valueMax = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryableAsync(), filterText, name, valueMin, valueMax);
            // The sorting string is parsed by System.Linq.Dynamic.Core; a null, empty or
            // whitespace value falls back to ordering by Name.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? nameof(Age.Name) : sorting);
            // PageBy skips and then takes; for example, skipCount 20 and maxResultCount 10 return
            // rows 21 to 30.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, int? valueMin = null, int? valueMax = null)
        {
            return await ApplyFilter(await GetQueryableAsync(), filterText, name, valueMin, valueMax).LongCountAsync();
        }

        protected virtual IQueryable<Age> ApplyFilter(IQueryable<Age> query, string filterText, string name, int? valueMin, int? valueMax)
        {
            // filterText and name both match by substring on Name only. The value bounds are
            // inclusive, so valueMin 3 and valueMax 5 keep ages with values 3, 4 and 5. Blank
            // strings and null bounds add no condition.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
                .WhereIf(valueMin.HasValue, e => e.Value >= valueMin.Value)
                .WhereIf(valueMax.HasValue, e => e.Value <= valueMax.Value);
        }
    }
}
