/*
 * Creates and updates school grades through the injected repository, taking field values as plain
 * parameters rather than DTOs.
 */
using System;
using System.Threading.Tasks;
using Volo.Abp.Data;
using Volo.Abp.Domain.Services;

namespace Zaltavan.School.SchoolGrades;

public class SchoolGradeManager : DomainService
{
    protected ISchoolGradeRepository _schoolGradeRepository;

    public SchoolGradeManager(ISchoolGradeRepository schoolGradeRepository)
    {
        _schoolGradeRepository = schoolGradeRepository;
    }

    public virtual async Task<SchoolGrade> CreateAsync(string name, int processSequence, string description, string stage, string group)
    {
        // GuidGenerator comes from DomainService, so the Id is assigned here, before the insert.
        var schoolGrade = new SchoolGrade(GuidGenerator.Create(), name, processSequence, description, stage, group);

        return await _schoolGradeRepository.InsertAsync(schoolGrade);
    }

    public virtual async Task<SchoolGrade> UpdateAsync(Guid id, string name, int processSequence, string description, string stage, string group,
        string concurrencyStamp = null)
    {
        // GetAsync throws if no grade has this id, so a missing id fails before any field is
        // touched.
        var schoolGrade = await _schoolGradeRepository.GetAsync(id);

        // Every field is overwritten, so a null description, stage or group clears the stored
        // value.
        schoolGrade.Name = name;
        schoolGrade.ProcessSequence = processSequence;
        schoolGrade.Description = description;
        schoolGrade.Stage = stage;
        schoolGrade.Group = group;

        // A null stamp leaves the loaded stamp in place and skips the optimistic check. A stale
        // stamp makes the save fail with a concurrency error.
        schoolGrade.SetConcurrencyStampIfNotNull(concurrencyStamp);
        return await _schoolGradeRepository.UpdateAsync(schoolGrade);
    }
}
