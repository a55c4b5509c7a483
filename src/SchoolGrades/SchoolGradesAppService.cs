/*
 * Concrete grade service with nothing of its own: it passes the repository and manager to the base
 * class, which holds every operation.
 */
using Microsoft.AspNetCore.Authorization;
using Zaltavan.School.Permissions;
using Zaltavan.School.Schools;
using Zaltavan.School.SchoolGrades;
namespace Zaltavan.School.SchoolGrades;

public class SchoolGradesAppService : SchoolGradesAppServiceBase, ISchoolGradesAppService
{
	public SchoolGradesAppService(ISchoolGradeRepository schoolGradeRepository, SchoolGradeManager schoolGradeManager)
        : base(schoolGradeRepository, schoolGradeManager)
    {

    }
}
