using System;
using AutoMapper;
using Zaltavan.School.Ages;
using Zaltavan.School.Buildings;
using Zaltavan.School.Classes;
using Zaltavan.School.Grades;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Schools;
using Zaltavan.School.Shared;
using Zaltavan.School.Terms;

namespace Zaltavan.School;

public class SchoolApplicationAutoMapperProfile : Profile
{
    public SchoolApplicationAutoMapperProfile()
    {
        CreateMap<Age, AgeDto>();
        CreateMap<SchoolGrade, SchoolGradeDto>();

        CreateMap<Grade, GradeDto>();
        CreateMap<GradeCreateDto, Grade>();
        CreateMap<GradeUpdateDto, Grade>();

        CreateMap<TermMeasureUnit, TermMeasureUnitDto>();
        CreateMap<TermMeasureUnitCreateDto, TermMeasureUnit>();
        CreateMap<TermMeasureUnitUpdateDto, TermMeasureUnit>();
        CreateMap<TermMeasureUnit, LookupDto<Guid?>>().ForMember(d => d.DisplayName, o => o.MapFrom(s => s.Name));

        CreateMap<Term, TermDto>();
        CreateMap<TermCreateDto, Term>();
        CreateMap<TermUpdateDto, Term>();
        CreateMap<TermWithNavigationProperties, TermWithNavigationPropertiesDto>();

        CreateMap<SchoolUnit, SchoolUnitDto>();
        CreateMap<SchoolUnitCreateDto, SchoolUnit>();
        CreateMap<SchoolUnitUpdateDto, SchoolUnit>();

        CreateMap<ClassCategory, ClassCategoryDto>();
        CreateMap<ClassCategoryCreateDto, ClassCategory>();
        CreateMap<ClassCategoryUpdateDto, ClassCategory>();
        CreateMap<ClassCategory, LookupDto<Guid>>();

        CreateMap<Class, ClassDto>();
        CreateMap<ClassCreateDto, Class>();
        CreateMap<ClassUpdateDto, Class>();
        CreateMap<ClassWithNavigationProperties, ClassWithNavigationPropertiesDto>();

        CreateMap<Building, BuildingDto>();
        CreateMap<BuildingCreateDto, Building>();
        CreateMap<BuildingUpdateDto, Building>();
    }
}
