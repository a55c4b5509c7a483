/*
 * Adds filtered delete, list and count to the generic Age repository, all taking the same four
 * filters so that a page and its total agree.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Ages
{
    public interface IAgeRepository : IRepository<Age, Guid>
    {
        Task DeleteAllAsync(string filterText = null, string name = null, int? valueMin = null, int? valueMax = null);

        /// <summary>
        /// With default arguments nothing is skipped and the page size is int.MaxValue, so paging
        /// is effectively off.
        /// </summary>
        Task<List<Age>> GetListAsync(string filterText = null, string name = null, int? valueMin = null, int? valueMax = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        Task<long> GetCountAsync(string filterText = null, string name = null, int? valueMin = null, int? valueMax = null);
    }
}
