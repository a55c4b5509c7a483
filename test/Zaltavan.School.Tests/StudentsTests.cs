using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Xunit;
using Zaltavan.School.Classes;
using Zaltavan.School.Students;

namespace Zaltavan.School.Tests;

[Collection("api")]
public class StudentsTests(SchoolApiFactory factory)
{
    private const string Url = "api/app/students";
    private readonly HttpClient _client = factory.Client();

    private async Task<Guid> ClassAsync(string name) => (await (await _client.PostAsJsonAsync("api/app/classes",
        new ClassCreateDto { Name = name, DisplayName = name, IsActive = true })).Content.ReadFromJsonAsync<ClassDto>()).Id;

    private async Task<Guid> StudentAsync(string fullName)
    {
        var student = new Student { FullName = fullName };
        await factory.InScopeAsync(sp => sp.GetRequiredService<IRepository<Student, Guid>>().InsertAsync(student));
        return student.Id;
    }

    [Fact]
    public async Task Student_classes_and_class_histories_go_through_crud_with_filters()
    {
        var (ann, math, art) = (await StudentAsync("scl-Ann"), await ClassAsync("scl-math"), await ClassAsync("scl-art"));
        var major = await (await _client.PostAsJsonAsync("api/app/student-classes", new StudentClassCreateDto { StudentId = ann, ClassId = math, IsMajor = true, IsActive = true, CheckInReason = "scl-new" })).Content.ReadFromJsonAsync<StudentClassDto>();
        await _client.PostAsJsonAsync("api/app/student-classes", new StudentClassCreateDto { StudentId = ann, ClassId = art, CheckInReason = "scl-extra", DisplayOrder = 2 });
        var majors = await _client.GetFromJsonAsync<PagedResultDto<StudentClassDto>>($"api/app/student-classes?studentId={ann}&isMajor=true");
        Assert.Equal(("scl-Ann", "scl-math"), (Assert.Single(majors.Items).StudentName, majors.Items[0].ClassName));
        Assert.Equal(2, (await _client.GetFromJsonAsync<PagedResultDto<StudentClassDto>>("api/app/student-classes?filterText=scl-")).TotalCount);

        await _client.PutAsJsonAsync($"api/app/student-classes/{major.Id}", new StudentClassUpdateDto { StudentId = ann, ClassId = math, CheckOutReason = "scl-moved", IsActive = false });
        var updated = await _client.GetFromJsonAsync<StudentClassDto>($"api/app/student-classes/{major.Id}");
        Assert.Equal(("scl-moved", true), (updated.CheckOutReason, updated.IsActive));
        await _client.DeleteAsync($"api/app/student-classes/{major.Id}");
        Assert.Equal(HttpStatusCode.NotFound, (await _client.GetAsync($"api/app/student-classes/{major.Id}")).StatusCode);

        const string histories = "api/app/student-class-histories";
        var joined = await (await _client.PostAsJsonAsync(histories, new StudentClassHistoryCreateDto { StudentId = ann, ClassId = art, Reason = "sch-joined", ChangedTime = new DateTime(2024, 9, 1) })).Content.ReadFromJsonAsync<StudentClassHistoryDto>();
        await _client.PostAsJsonAsync(histories, new StudentClassHistoryCreateDto { StudentId = ann, ClassId = math, Reason = "sch-joined", ChangedTime = new DateTime(2025, 3, 1) });
        var early = await _client.GetFromJsonAsync<PagedResultDto<StudentClassHistoryDto>>($"{histories}?reason=sch-&changedTimeMax=2025-01-01");
        Assert.Equal(("scl-Ann", "scl-art"), (Assert.Single(early.Items).StudentName, early.Items[0].ClassName));
        await _client.PutAsJsonAsync($"{histories}/{joined.Id}", new StudentClassHistoryUpdateDto { StudentId = ann, ClassId = art, Reason = "sch-fixed", ChangedTime = joined.ChangedTime });
        Assert.Equal("sch-fixed", (await _client.GetFromJsonAsync<StudentClassHistoryDto>($"{histories}/{joined.Id}")).Reason);
        await _client.DeleteAsync($"{histories}/{joined.Id}");
        Assert.Equal(1, (await _client.GetFromJsonAsync<PagedResultDto<StudentClassHistoryDto>>($"{histories}?studentId={ann}")).TotalCount);
    }
}
