/*
 * Grade persistence that adds to the generic repository a filtered, paged list and a count taking
 * the same filter arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Grades
{
    public interface IGradeRepository : IRepository<Grade, Guid>
    {
        /// <summary>
        /// BeginTime and EndTime each take their own Min/Max bounds. The paging defaults are skip 0
        /// and take int.MaxValue, so calls that omit them have no row cap.
        /// </summary>
        Task<List<Grade>> GetListAsync(string filterText = null, string name = null, string code = null, string description = null,
            DateTime? beginTimeMin = null, DateTime? beginTimeMax = null, DateTime? endTimeMin = null, DateTime? endTimeMax = null, string displayName = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        Task<long> GetCountAsync(string filterText = null, string name = null, string code = null, string description = null,
            DateTime? beginTimeMin = null, DateTime? beginTimeMax = null, DateTime? endTimeMin = null, DateTime? endTimeMax = null, string displayName = null);
    }
}
