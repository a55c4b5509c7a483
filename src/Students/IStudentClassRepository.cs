/*
 * Repository for student class enrolments that adds filtered listing and counting to the generic
 * repository for StudentClass.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;

namespace Zaltavan.School.Students;

public interface IStudentClassRepository : IRepository<StudentClass, Guid>
{
    // excludeTransferredAway: only classes not checked out of; isValid and isEnabled: by IsActive; isDismiss: by whether the class is closed.
    Task<List<StudentClass>> GetListAsync(string filterText = null, Guid? studentId = null, Guid? classId = null, bool? isMajor = null,
        DateTime? checkInDateMin = null, DateTime? checkInDateMax = null, string checkInReason = null, DateTime? checkOutDateMin = null, DateTime? checkOutDateMax = null,
        string checkOutReason = null, string description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null,
        string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0,
        bool? excludeTransferredAway = null, bool? isValid = null, bool? isDismiss = null, bool? isEnabled = null);

    /// <summary>
    /// Takes only the first fourteen filters of GetListAsync. excludeTransferredAway, isValid,
    /// isDismiss and isEnabled exist only on the list, so a count cannot apply them.
    /// </summary>
    Task<long> GetCountAsync(string filterText = null, Guid? studentId = null, Guid? classId = null, bool? isMajor = null,
        DateTime? checkInDateMin = null, DateTime? checkInDateMax = null, string checkInReason = null, DateTime? checkOutDateMin = null, DateTime? checkOutDateMax = null,
        string checkOutReason = null, string description = null, bool? isActive = null, int? displayOrderMin = null, int? displayOrderMax = null);
}
