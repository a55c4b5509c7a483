/*
 * Searches buildings in the school database with optional text filters, an inclusive storey range
 * and an oUId match, then sorts by a dynamic name and pages. The list and the count go through one
 * filter method on the base repository's plain queryable, so the total and the paged rows agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Buildings;

namespace Zaltavan.School.EntityFrameworkCore.Buildings
{
    /// <summary>
    /// Adds filtered list and count reads for Building to the base class's generic repository.
    /// </summary>
    public class EfCoreBuildingRepository : EfCoreRepository<SchoolDbContext, Building, Guid>, IBuildingRepository
    {
        public EfCoreBuildingRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        public virtual async Task<List<Building>> GetListAsync(string filterText = null, string name = null, string description = null, int? storeyMin = null, int? storeyMax = null,
            string location = null, string state = null, string usageType = null, Guid? oUId = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            // Starts from the plain Building queryable, as this repository joins nothing.
            var query = ApplyFilter(await GetQueryableAsync(), filterText, name, description, storeyMin, storeyMax, location, state, usageType, oUId);
            // Sort names refer directly to Building properties; without one, buildings come back
            // in Name order.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? nameof(Building.Name) : sorting);
            // The default arguments skip nothing and take int.MaxValue rows, so an unpaged call
            // returns every matching building.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string description = null, int? storeyMin = null, int? storeyMax = null,
            string location = null, string state = null, string usageType = null, Guid? oUId = null)
        {
            // This counts with the same filter, leaving out sorting and paging, which cannot
            // change the total.
            return await ApplyFilter(await GetQueryableAsync(), filterText, name, description, storeyMin, storeyMax, location, state, usageType, oUId).LongCountAsync();
        }

        protected virtual IQueryable<Building> ApplyFilter(IQueryable<Building> query, string filterText, string name, string description,
            int? storeyMin, int? storeyMax, string location, string state, string usageType, Guid? oUId)
        {
            // The filterText condition passes if any of Name, Description, Location, State or
            // UsageType contains it, and the other given criteria each add an AND. State is
            // matched as a substring like the other text fields. The storey bounds are inclusive:
            // storeyMin 3 alone keeps buildings with 3 or more storeys, and a min above the max
            // keeps none.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Name.Contains(filterText) || e.Description.Contains(filterText) || e.Location.Contains(filterText) || e.State.Contains(filterText) || e.UsageType.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Name.Contains(name))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Description.Contains(description))
                .WhereIf(storeyMin.HasValue, e => e.Storey >= storeyMin.Value)
                .WhereIf(storeyMax.HasValue, e => e.Storey <= storeyMax.Value)
                .WhereIf(!string.IsNullOrWhiteSpace(location), e => e.Location.Contains(location))
                .WhereIf(!string.IsNullOrWhiteSpace(state), e => e.State.Contains(state))
                .WhereIf(!string.IsNullOrWhiteSpace(usageType), e => e.UsageType.Contains(usageType))
                .WhereIf(oUId.HasValue, e => e.OUId == oUId);
        }
    }
}
