/*
 * Domain service that builds and persists class-staff assignments through the injected
 * IClassStaffRepository. CreateAsync makes a new ClassStaff with a generated id and inserts it.
 * UpdateAsync loads an existing one, overwrites every field the constructor sets and saves it.
 * IsInClassStaffsAsync reports whether a class already has a given staff member; CreateAsync does
 * not check this itself, so a caller that wants to avoid duplicates must call it first.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.Classes
{
    public class ClassStaffManager : DomainService
    {
        protected IClassStaffRepository _classStaffRepository;

        public ClassStaffManager(IClassStaffRepository classStaffRepository)
        {
            _classStaffRepository = classStaffRepository;
        }

        public virtual async Task<bool> IsInClassStaffsAsync(Guid classId, Guid staffId)
        {
            // True when at least one row matches both ids; several matching rows still give a
            // single true.
            return await _classStaffRepository.FirstOrDefaultAsync(x => x.ClassId == classId && x.StaffId == staffId) != null;
        }

        public virtual async Task<ClassStaff> CreateAsync(Guid classId, Guid staffId, bool isClassAdviser, bool isHeadTeacher, bool isAssistantTeacher,
            int displayOrder, string description, Guid? subjectId)
        {
            // GuidGenerator comes from the DomainService base, so the id is made here and never
            // taken from the caller.
            var classStaff = new ClassStaff(GuidGenerator.Create(), classId, staffId, isClassAdviser, isHeadTeacher, isAssistantTeacher, displayOrder, description, subjectId);

            return await _classStaffRepository.InsertAsync(classStaff);
        }

        public virtual async Task<ClassStaff> UpdateAsync(Guid id, Guid classId, Guid staffId, bool isClassAdviser, bool isHeadTeacher, bool isAssistantTeacher,
            int displayOrder, string description, Guid? subjectId)
        {
            // The repository's GetAsync throws when no row has this id, so an unknown id fails
            // before any field is changed.
            var classStaff = await _classStaffRepository.GetAsync(id);

            classStaff.ClassId = classId;
            classStaff.StaffId = staffId;
            classStaff.IsClassAdviser = isClassAdviser;
            classStaff.IsHeadTeacher = isHeadTeacher;
            classStaff.IsAssistantTeacher = isAssistantTeacher;
            classStaff.DisplayOrder = displayOrder;
            classStaff.Description = description;
            classStaff.SubjectId = subjectId;

            return await _classStaffRepository.UpdateAsync(classStaff);
        }
    }
}
