/*
 * Repository for students that adds reads of a student together with its related records, plus
 * filtered listing and counting over the same long set of filters that GetStudentsInput carries.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Students
{
    public interface IStudentRepository : IRepository<Student, Guid>
    {
        /// <summary>
        /// Loads one student with its related records. StudentManager.GetNewSerialNumberAsync reads
        /// the Grade, Term and Class codes and the Student entity from this result.
        /// </summary>
        Task<StudentWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id);

        // studentIds: the students of a tag; empty means no such filter. classId matches the major class and any active class.
        Task<List<StudentWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string surname = null,
            string serialNumber = null, string phoneNumber = null, string idNumber = null, Gender? gender = null,
            DateTime? checkInDateMin = null, DateTime? checkInDateMax = null, DateTime? checkOutDateMin = null, DateTime? checkOutDateMax = null,
            StudentStatus? state = null, string nationality = null, bool? isActive = null, string registeredResidence = null, string remark = null,
            DateTime? birthdayMin = null, DateTime? birthdayMax = null, Guid? bunkId = null, Guid? dormitoryRoomId = null,
            string professionalCourseAppraisal = null, string literacyCourseAppraisal = null, string fullName = null,
            int? pointsBalanceMin = null, int? pointsBalanceMax = null, string attendingSchool = null, int? processState = null,
            Guid? appUserId = null, Guid? termId = null, Guid? gradeId = null, Guid? classId = null, Guid? contactWayId = null,
            Guid? schoolUnitId = null, Guid? ageId = null, Guid? schoolGradeId = null, List<Guid> studentIds = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0);

        /// <summary>
        /// Takes the same filters as the list method, including studentIds, but has no sorting or
        /// paging, so it gives the total for a paged student list.
        /// </summary>
        Task<long> GetCountAsync(string filterText = null, string name = null, string surname = null,
            string serialNumber = null, string phoneNumber = null, string idNumber = null, Gender? gender = null,
            DateTime? checkInDateMin = null, DateTime? checkInDateMax = null, DateTime? checkOutDateMin = null, DateTime? checkOutDateMax = null,
            StudentStatus? state = null, string nationality = null, bool? isActive = null, string registeredResidence = null, string remark = null,
            DateTime? birthdayMin = null, DateTime? birthdayMax = null, Guid? bunkId = null, Guid? dormitoryRoomId = null,
            string professionalCourseAppraisal = null, string literacyCourseAppraisal = null, string fullName = null,
            int? pointsBalanceMin = null, int? pointsBalanceMax = null, string attendingSchool = null, int? processState = null,
            Guid? appUserId = null, Guid? termId = null, Guid? gradeId = null, Guid? classId = null, Guid? contactWayId = null,
            Guid? schoolUnitId = null, Guid? ageId = null, Guid? schoolGradeId = null, List<Guid> studentIds = null);
    }
}
