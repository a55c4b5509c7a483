/*
 * Finds students together with their term, grade, class and school unit.
 * GetQueryForNavigationPropertiesAsync builds the joined query and GetFilteredQueryAsync narrows
 * it by whatever criteria are given. The single-record, paged-list and count methods all start
 * from those two, so a page and its total count use identical filters. The joined rows are
 * StudentWithNavigationProperties, so sorting and filtering address student columns through its
 * Student member. Nothing runs against the database until a FirstOrDefaultAsync, ToListAsync or
 * LongCountAsync call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Zaltavan.School.Shared;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Students;

namespace Zaltavan.School.EntityFrameworkCore.Students
{
    public class EfCoreStudentRepository : EfCoreRepository<SchoolDbContext, Student, Guid>, IStudentRepository
    {
        public EfCoreStudentRepository(IDbContextProvider<SchoolDbContext> dbContextProvider) : base(dbContextProvider)
        {
        }

        // Null when there is no such student: callers fall back on defaults.
        public virtual async Task<StudentWithNavigationProperties> GetWithNavigationPropertiesAsync(Guid id)
        {
            // Looks the id up on the joined query rather than on the Students set alone, so the
            // result already carries the related term, grade, class and school unit, each possibly
            // null.
            return await (await GetQueryForNavigationPropertiesAsync()).FirstOrDefaultAsync(e => e.Student.Id == id);
        }

        public virtual async Task<List<StudentWithNavigationProperties>> GetListWithNavigationPropertiesAsync(string filterText = null, string name = null, string surname = null,
            string serialNumber = null, string phoneNumber = null, string idNumber = null, Gender? gender = null,
            DateTime? checkInDateMin = null, DateTime? checkInDateMax = null, DateTime? checkOutDateMin = null, DateTime? checkOutDateMax = null,
            StudentStatus? state = null, string nationality = null, bool? isActive = null, string registeredResidence = null, string remark = null,
            DateTime? birthdayMin = null, DateTime? birthdayMax = null, Guid? bunkId = null, Guid? dormitoryRoomId = null,
            string professionalCourseAppraisal = null, string literacyCourseAppraisal = null, string fullName = null,
            int? pointsBalanceMin = null, int? pointsBalanceMax = null, string attendingSchool = null, int? processState = null,
            Guid? appUserId = null, Guid? termId = null, Guid? gradeId = null, Guid? classId = null, Guid? contactWayId = null,
            Guid? schoolUnitId = null, Guid? ageId = null, Guid? schoolGradeId = null, List<Guid> studentIds = null,
            string sorting = null, int maxResultCount = int.MaxValue, int skipCount = 0)
        {
            // Every criterion is passed on by position to GetFilteredQueryAsync. The long
            // parameter lists here, in GetCountAsync and there must stay in the same order,
            // because several neighbours share a type and a swap would still compile.
            var query = await GetFilteredQueryAsync(filterText, name, surname, serialNumber, phoneNumber, idNumber, gender, checkInDateMin, checkInDateMax,
                checkOutDateMin, checkOutDateMax, state, nationality, isActive, registeredResidence, remark, birthdayMin, birthdayMax, bunkId, dormitoryRoomId,
                professionalCourseAppraisal, literacyCourseAppraisal, fullName, pointsBalanceMin, pointsBalanceMax, attendingSchool, processState,
                appUserId, termId, gradeId, classId, contactWayId, schoolUnitId, ageId, schoolGradeId, studentIds);
            // Sort paths run through the wrapper, so the default is Student.CreationTime
            // descending, newest students first. A caller's string needs the same prefix, for
            // example "Student.Surname" or "Term.DisplayOrder"; a bare "Surname" names no member
            // of the wrapper and will not resolve.
            query = query.OrderBy(string.IsNullOrWhiteSpace(sorting) ? "Student.CreationTime desc" : sorting);
            // PageBy skips skipCount rows and takes maxResultCount rows; with the int.MaxValue
            // default every filtered student is returned.
            return await query.PageBy(skipCount, maxResultCount).ToListAsync();
        }

        public virtual async Task<long> GetCountAsync(string filterText = null, string name = null, string surname = null,
            string serialNumber = null, string phoneNumber = null, string idNumber = null, Gender? gender = null,
            DateTime? checkInDateMin = null, DateTime? checkInDateMax = null, DateTime? checkOutDateMin = null, DateTime? checkOutDateMax = null,
            StudentStatus? state = null, string nationality = null, bool? isActive = null, string registeredResidence = null, string remark = null,
            DateTime? birthdayMin = null, DateTime? birthdayMax = null, Guid? bunkId = null, Guid? dormitoryRoomId = null,
            string professionalCourseAppraisal = null, string literacyCourseAppraisal = null, string fullName = null,
            int? pointsBalanceMin = null, int? pointsBalanceMax = null, string attendingSchool = null, int? processState = null,
            Guid? appUserId = null, Guid? termId = null, Guid? gradeId = null, Guid? classId = null, Guid? contactWayId = null,
            Guid? schoolUnitId = null, Guid? ageId = null, Guid? schoolGradeId = null, List<Guid> studentIds = null)
        {
            // Counts the same filtered join without sorting or paging, so it gives the total that
            // goes with a page from GetListWithNavigationPropertiesAsync called with the same
            // criteria.
            return await (await GetFilteredQueryAsync(filterText, name, surname, serialNumber, phoneNumber, idNumber, gender, checkInDateMin, checkInDateMax,
                checkOutDateMin, checkOutDateMax, state, nationality, isActive, registeredResidence, remark, birthdayMin, birthdayMax, bunkId, dormitoryRoomId,
                professionalCourseAppraisal, literacyCourseAppraisal, fullName, pointsBalanceMin, pointsBalanceMax, attendingSchool, processState,
                appUserId, termId, gradeId, classId, contactWayId, schoolUnitId, ageId, schoolGradeId, studentIds)).LongCountAsync();
        }

        protected virtual async Task<IQueryable<StudentWithNavigationProperties>> GetQueryForNavigationPropertiesAsync()
        {
            // GetDbContextAsync supplies the context of the current unit of work, so it is fetched
            // on each call.
            var dbContext = await GetDbContextAsync();
            // Each join-into-DefaultIfEmpty pair is a left outer join. A student whose TermId,
            // GradeId, ClassId or SchoolUnitId is null, or matches no row, still appears with that
            // member null. Inner joins here would hide such students from every list and count.
            return from student in dbContext.Students
                   join term in dbContext.Terms on student.TermId equals term.Id into terms
                   from term in terms.DefaultIfEmpty()
                   join grade in dbContext.Grades on student.GradeId equals grade.Id into grades
                   from grade in grades.DefaultIfEmpty()
                   join @class in dbContext.Classes on student.ClassId equals @class.Id into classes
                   from @class in classes.DefaultIfEmpty()
                   join schoolUnit in dbContext.SchoolUnits on student.SchoolUnitId equals schoolUnit.Id into schoolUnits
                   from schoolUnit in schoolUnits.DefaultIfEmpty()
                   select new StudentWithNavigationProperties { Student = student, Term = term, Grade = grade, Class = @class, SchoolUnit = schoolUnit };
        }

        // The points balance is the sum of the user's reward points in force now, as the reward points manager counts it.
        protected virtual async Task<IQueryable<StudentWithNavigationProperties>> GetFilteredQueryAsync(string filterText, string name, string surname,
            string serialNumber, string phoneNumber, string idNumber, Gender? gender,
            DateTime? checkInDateMin, DateTime? checkInDateMax, DateTime? checkOutDateMin, DateTime? checkOutDateMax,
            StudentStatus? state, string nationality, bool? isActive, string registeredResidence, string remark,
            DateTime? birthdayMin, DateTime? birthdayMax, Guid? bunkId, Guid? dormitoryRoomId,
            string professionalCourseAppraisal, string literacyCourseAppraisal, string fullName,
            int? pointsBalanceMin, int? pointsBalanceMax, string attendingSchool, int? processState,
            Guid? appUserId, Guid? termId, Guid? gradeId, Guid? classId, Guid? contactWayId,
            Guid? schoolUnitId, Guid? ageId, Guid? schoolGradeId, List<Guid> studentIds)
        {
            // The context is needed for the RewardPointsHistories and StudentClasses sets used
            // inside the predicates below.
            var dbContext = await GetDbContextAsync();
            // Read once, so every student's balance is measured at the same local-clock instant
            // for the whole query.
            var now = DateTime.Now;
            // Only the query is defined here; it is folded into the balance predicates. A
            // student's balance sums Points over these rows that carry the student's AppUserId.
            // The AppUserId != null test keeps a student without a user from matching histories
            // that also lack one, since EF Core compares nulls as equal. Example: active rows of
            // 10 and -3 give 7, which passes pointsBalanceMin 5 and fails pointsBalanceMax 5.
            var points = dbContext.RewardPointsHistories.Where(RewardPointsHistory.IsActiveAt(now));
            // Criteria combine with AND, except filterText, which matches when any of nine student
            // text fields contains it. classId matches a student whose own ClassId equals it or
            // who has an active StudentClasses link to that class, so a student in two classes is
            // found by either. studentIds limits results only when it has entries; null or an
            // empty list leaves all students in. Blank strings and null values add nothing, so a
            // call with no criteria returns the whole joined set.
            return (await GetQueryForNavigationPropertiesAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(filterText), e => e.Student.Name.Contains(filterText) || e.Student.Surname.Contains(filterText)
                    || e.Student.FullName.Contains(filterText) || e.Student.SerialNumber.Contains(filterText) || e.Student.PhoneNumber.Contains(filterText)
                    || e.Student.IDNumber.Contains(filterText) || e.Student.RegisteredResidence.Contains(filterText) || e.Student.Remark.Contains(filterText)
                    || e.Student.AttendingSchool.Contains(filterText))
                .WhereIf(!string.IsNullOrWhiteSpace(name), e => e.Student.Name.Contains(name))
                .WhereIf(!string.IsNullOrWhiteSpace(surname), e => e.Student.Surname.Contains(surname))
                .WhereIf(!string.IsNullOrWhiteSpace(serialNumber), e => e.Student.SerialNumber.Contains(serialNumber))
                .WhereIf(!string.IsNullOrWhiteSpace(phoneNumber), e => e.Student.PhoneNumber.Contains(phoneNumber))
                .WhereIf(!string.IsNullOrWhiteSpace(idNumber), e => e.Student.IDNumber.Contains(idNumber))
                .WhereIf(gender.HasValue, e => e.Student.Gender == gender)
                .WhereIf(checkInDateMin.HasValue, e => e.Student.CheckInDate >= checkInDateMin.Value)
                .WhereIf(checkInDateMax.HasValue, e => e.Student.CheckInDate <= checkInDateMax.Value)
                .WhereIf(checkOutDateMin.HasValue, e => e.Student.CheckOutDate >= checkOutDateMin.Value)
                .WhereIf(checkOutDateMax.HasValue, e => e.Student.CheckOutDate <= checkOutDateMax.Value)
                .WhereIf(state.HasValue, e => e.Student.State == state)
                .WhereIf(!string.IsNullOrWhiteSpace(nationality), e => e.Student.Nationality.Contains(nationality))
                .WhereIf(isActive.HasValue, e => e.Student.IsActive == isActive)
                .WhereIf(!string.IsNullOrWhiteSpace(registeredResidence), e => e.Student.RegisteredResidence.Contains(registeredResidence))
                .WhereIf(!string.IsNullOrWhiteSpace(remark), e => e.Student.Remark.Contains(remark))
                .WhereIf(birthdayMin.HasValue, e => e.Student.Birthday >= birthdayMin.Value)
                .WhereIf(birthdayMax.HasValue, e => e.Student.Birthday <= birthdayMax.Value)
                .WhereIf(bunkId.HasValue, e => e.Student.BunkId == bunkId)
                .WhereIf(dormitoryRoomId.HasValue, e => e.Student.DormitoryRoomId == dormitoryRoomId)
                .WhereIf(!string.IsNullOrWhiteSpace(professionalCourseAppraisal), e => e.Student.ProfessionalCourseAppraisal.Contains(professionalCourseAppraisal))
                .WhereIf(!string.IsNullOrWhiteSpace(literacyCourseAppraisal), e => e.Student.LiteracyCourseAppraisal.Contains(literacyCourseAppraisal))
                .WhereIf(!string.IsNullOrWhiteSpace(fullName), e => e.Student.FullName.Contains(fullName))
                .WhereIf(pointsBalanceMin.HasValue, e => points.Where(h => h.AppUserId != null && h.AppUserId == e.Student.AppUserId).Sum(h => h.Points) >= pointsBalanceMin)
                .WhereIf(pointsBalanceMax.HasValue, e => points.Where(h => h.AppUserId != null && h.AppUserId == e.Student.AppUserId).Sum(h => h.Points) <= pointsBalanceMax)
                .WhereIf(!string.IsNullOrWhiteSpace(attendingSchool), e => e.Student.AttendingSchool.Contains(attendingSchool))
                .WhereIf(processState.HasValue, e => e.Student.ProcessState == processState)
                .WhereIf(appUserId.HasValue, e => e.Student.AppUserId == appUserId)
                .WhereIf(termId.HasValue, e => e.Student.TermId == termId)
                .WhereIf(gradeId.HasValue, e => e.Student.GradeId == gradeId)
                .WhereIf(classId.HasValue, e => e.Student.ClassId == classId
                    || dbContext.StudentClasses.Any(sc => sc.StudentId == e.Student.Id && sc.ClassId == classId && sc.IsActive))
                .WhereIf(contactWayId.HasValue, e => e.Student.ContactWayId == contactWayId)
                .WhereIf(schoolUnitId.HasValue, e => e.Student.SchoolUnitId == schoolUnitId)
                .WhereIf(ageId.HasValue, e => e.Student.AgeId == ageId)
                .WhereIf(schoolGradeId.HasValue, e => e.Student.SchoolGradeId == schoolGradeId)
                .WhereIf(studentIds != null && studentIds.Count > 0, e => studentIds.Contains(e.Student.Id));
        }
    }
}
