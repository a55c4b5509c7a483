/*
 * Extends the generic class repository with queries that return each class together with its
 * category, and a count over the same filters.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Classes
{
    public interface IClassRepository : IRepository<Class, Guid>
    {
        /// <summary>
        /// Loads one class by id together with its category.
        /// </summary>
        Task<ClassWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

        /// <summary>
        /// With all defaults this returns every class unpaged, since maxResultCount is int.MaxValue
        /// and skipCount is 0. Sorting is passed as a string naming the ordering.
        /// </summary>
        Task<List<ClassWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string code = null,
            string displayName = null, string description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null,
            Guid? classCategoryId = null, string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        /// <summary>
        /// Takes the list method's filters without paging, so the two calls together give one page
        /// and its total.
        /// </summary>
        Task<long> GetCountAsync(string filterText = null, string name = null, string code = null,
            string displayName = null, string description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null,
            Guid? classCategoryId = null);
    }
}
