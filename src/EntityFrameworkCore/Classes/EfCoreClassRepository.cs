/*
 * Queries classes together with their category, built from a left join between the Classes and
 * ClassCategories sets of the school context. Every read starts from
 * GetQueryForNavigationPropertiesAsync, so the single lookup, the paged list and the count all
 * work on the same joined shape. The list and the count also share one ApplyFilter chain. Sort
 * strings and filter predicates reach columns through the Class and ClassCategory members of that
 * shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Classes;

namespace Zaltavan.School.EntityFrameworkCore.Classes
{
    public class EfCoreClassRepository : EfCoreRepository<SchoolDbContext, Class, Guid>, IClassRepository
    {
        public EfCoreClassRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        /// <summary>
        /// Looks up one class by id in the joined query. When no row matches, it throws
        /// EntityNotFoundException naming the Class type and the id, so callers never get null
        /// back.
        /// </summary>
        public virtual async Task<ClassWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
        {
            return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.Class.Id == id)
                ?? throw new EntityNotFoundException(typeof(Class), id);
        }

        public virtual async Task<List<ClassWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string code = null,
            string displayName = null, string description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null,
            Guid? classCategoryId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            var query = ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, code, displayName, description, isActive, displayOrderMin, displayOrderMax, classCategoryId);
            // The sort text is read as a path from ClassWithNavigationProperties, as the default
            // "Class.DisplayOrder" shows. A caller's sorting must use the same member-prefixed
            // form, such as "Class.Name desc".
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Class.DisplayOrder" : sorting);
            // Skip and take run after the sort. For example, skipCount 0 with maxResultCount 10
            // returns the first ten classes in that order.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string code = null,
            string displayName = null, string description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null,
            Guid? classCategoryId = null)
        {
            // Counts the joined query with the same filters as the list, with no ordering or
            // paging. The join matches on the category Id, so each class contributes one row and
            // the count equals the number of classes that pass the filters.
            return await ApplyFilter(await GetQueryForNavigationPropertiesAsync(), filterText, name, code, displayName, description, isActive, displayOrderMin, displayOrderMax, classCategoryId).LongCountAsync();
        }

        protected virtual async Task<IQueryable<ClassWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            var dbContext = await GetDbContextAsync();
            // The into plus DefaultIfEmpty pair makes this a left join. A class whose
            // ClassCategoryId matches no category still appears, with ClassCategory null, so
            // consumers must allow for a missing category.
            return from @class in dbContext.Classes
                   join classCategory in dbContext.ClassCategories on @class.ClassCategoryId equals classCategory.Id into classCategories
                   from classCategory in classCategories.DefaultIfEmpty()
                   select new ClassWithNavigationProperties { Class = @class, ClassCategory = classCategory };
        }

        protected virtual IQueryable<ClassWithNavigationProperties> ApplyFilter(IQueryable<ClassWithNavigationProperties> query, string filterText, string name,
            string code, string displayName, string description, bool? isActive, int? displayOrderMin, int? displayOrderMax, Guid? classCategoryId)
        {
            // Conditions are appended only for supplied values, and all supplied conditions must
            // hold together. filterText searches Name, Code, DisplayName and Description at once.
            // isActive and classCategoryId match exactly, and the DisplayOrder bounds are
            // inclusive. No filter reads the joined ClassCategory columns.
            return query
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Class.Name.Contains(filterText) || e.Class.Code.Contains(filterText) || e.Class.DisplayName.Contains(filterText) || e.Class.Description.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Class.Name.Contains(name))
                .WhereIf(!string.IsNullOrWhiteSpace(code), e => e.Class.Code.Contains(code))
                .WhereIf(!string.IsNullOrWhiteSpace(displayName), e => e.Class.DisplayName.Contains(displayName))
                .WhereIf(!string.IsNullOrWhiteSpace(description), e => e.Class.Description.Contains(description))
                .WhereIf(isActive.HasValue, e => e.Class.IsActive == isActive)
                .WhereIf(displayOrderMin.HasValue, e => e.Class.DisplayOrder >= displayOrderMin.Value)
                .WhereIf(displayOrderMax.HasValue, e => e.Class.DisplayOrder <= displayOrderMax.Value)
                .WhereIf(classCategoryId.HasValue, e => e.Class.ClassCategoryId == classCategoryId);
        }
    }
}
