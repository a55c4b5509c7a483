/*
 * Domain operations over students, their leaves and their class enrolments, built on four
 * repositories passed to the constructor. Most queries also match the given tenant id in their
 * predicate. GetStudentClassAsync can return an enrolment that is not yet saved, and
 * SetClassesAsync inserts such enrolments. A caller therefore gets enrolments through the first
 * method and passes them to the second as assigned or cancelled. Changes to cancelled enrolments
 * are made on the passed objects only, without a repository call here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Services;
using Zaltavan.School.Approvals;

namespace Zaltavan.School.Students
{
    public class StudentManager : DomainService
    {
        protected IStudentRepository _studentRepository;
        protected ILeaveRepository _leaveRepository;
        protected IStudentClassRepository _studentClassRepository;
        protected IStudentClassHistoryRepository _studentClassHistoryRepository;

        public StudentManager(IStudentRepository studentRepository, ILeaveRepository leaveRepository,
            IStudentClassRepository studentClassRepository, IStudentClassHistoryRepository studentClassHistoryRepository)
        {
            _studentRepository = studentRepository;
            _leaveRepository = leaveRepository;
            _studentClassRepository = studentClassRepository;
            _studentClassHistoryRepository = studentClassHistoryRepository;
        }

        // The leave that keeps the student away at the given time: begun by then and not yet returned (the latest
        // begun if several); null when the student is available.
        public virtual async Task<LeaveWithNavigationProperties> GetLeaveStateNotAvailableAsync(Guid? tenantId, Guid studentId, DateTime at)
        {
            // ABP's GetAsync throws when no student has this id instead of returning null.
            var student = await _studentRepository.GetAsync(studentId);
            // Keeps leaves of the student's login user whose state value is below Returned and
            // that began by 'at'. Example: open leaves begun at 08:00 and 10:00, with 'at' at
            // 11:00, give the 10:00 one. A leave that begins after 'at' is ignored even when it is
            // still open.
            var leave = await (await _leaveRepository.GetQueryableAsync())
                .Where(x => x.TenantId == tenantId && x.ApplicantId == student.AppUserId && x.LeaveState < LeaveStatus.Returned && x.BeginTime <= at)
                .OrderByDescending(x => x.BeginTime)
                .FirstOrDefaultAsync();
            // Only Leave is set on the result; its related records stay unset.
            return leave == null ? null : new LeaveWithNavigationProperties { Leave = leave };
        }

        public virtual async Task UpdateStudentState(Guid? tenantId, Guid appUserId, StudentStatus state)
        {
            // FirstAsync throws when no student in the tenant has this user id. If several do,
            // only the first one found is changed.
            var student = await (await _studentRepository.GetQueryableAsync()).FirstAsync(x => x.TenantId == tenantId && x.AppUserId == appUserId);
            student.State = state;
            await _studentRepository.UpdateAsync(student);
        }

        // The student's enrolment in the class, or a new unsaved one (active, major when it is the student's class).
        public virtual async Task<StudentClass> GetStudentClassAsync(Guid? tenantId, Guid studentId, Guid classId)
        {
            // The lookup ignores IsActive, so a cancelled enrolment for the same pair is returned
            // as it stands.
            var studentClass = await (await _studentClassRepository.GetQueryableAsync())
                .FirstOrDefaultAsync(x => x.TenantId == tenantId && x.StudentId == studentId && x.ClassId == classId);
            if (studentClass != null)
            {
                return studentClass;
            }

            var student = await _studentRepository.GetAsync(studentId);
            // The new enrolment checks in now, has display order 0, and has null reasons and
            // description. It is not inserted here.
            return new StudentClass(GuidGenerator.Create(), studentId, classId, student.ClassId == classId, null, null, null, true, 0, Clock.Now)
            {
                TenantId = tenantId
            };
        }

        // Saves the new enrolments (with their history) and marks the cancelled ones checked out.
        public virtual async Task SetClassesAsync(Guid? tenantId, Student student, List<StudentClass> assigned, List<StudentClass> cancelled)
        {
            foreach (var studentClass in assigned)
            {
                studentClass.IsActive = true;
                // Existence is checked by id. An enrolment loaded from the database only gets
                // IsActive set. One built by GetStudentClassAsync is inserted together with one
                // Enroll history record.
                if (!await (await _studentClassRepository.GetQueryableAsync()).AnyAsync(x => x.Id == studentClass.Id))
                {
                    await _studentClassRepository.InsertAsync(studentClass);
                    // The history uses the passed student's id, not the enrolment's StudentId.
                    await _studentClassHistoryRepository.InsertAsync(new StudentClassHistory(GuidGenerator.Create(), student.Id, studentClass.ClassId, null,
                        studentClass.CheckInDate, StudentClassChangeType.Enroll) { TenantId = tenantId });
                }
            }

            foreach (var studentClass in cancelled)
            {
                studentClass.IsActive = false;
                // Clock.Now is ABP's clock, so the time follows its configured kind.
                studentClass.CheckOutDate = Clock.Now;
            }
        }

        // Grade code, term code, class code, 1 (male) or 2 (female), then the next of three digits among those numbers.
        public virtual async Task<string> GetNewSerialNumberAsync(Guid? tenantId, Guid studentId)
        {
            var student = await _studentRepository.GetWithNavigationPropertiesAsync(studentId);
            // Missing grade, term or class codes drop out as empty text. Example: codes G1, T2 and
            // C3 with gender value 0 give the prefix G1T2C31.
            var prefix = $"{student.Grade?.Code}{student.Term?.Code}{student.Class?.Code}{(int)student.Student.Gender + 1}";
            // The student's own record is excluded, so regenerating a number does not count the
            // student's current one. Only serials exactly three characters longer than the prefix
            // are read.
            var numbers = await (await _studentRepository.GetQueryableAsync())
                .Where(x => x.TenantId == tenantId && x.Id != studentId && x.SerialNumber.StartsWith(prefix) && x.SerialNumber.Length == prefix.Length + 3)
                .Select(x => x.SerialNumber.Substring(prefix.Length))
                .ToListAsync();
            // A suffix that is not a number counts as 0. With no matches, DefaultIfEmpty gives 0,
            // so the first number is 001. Example: suffixes 007 and 012 give 12.
            var last = numbers.Select(x => int.TryParse(x, out var number) ? number : 0).DefaultIfEmpty().Max();
            // D3 pads to at least three digits; continuing the example, 13 gives G1T2C31013.
            return prefix + (last + 1).ToString("D3");
        }

        public virtual async Task<bool> IsInClassAsync(Guid? tenantId, Guid studentId, Guid classId)
        {
            // Only active enrolments count, so a checked-out enrolment reads as not in the class.
            return await (await _studentClassRepository.GetQueryableAsync())
                .AnyAsync(x => x.TenantId == tenantId && x.StudentId == studentId && x.ClassId == classId && x.IsActive);
        }
    }
}
