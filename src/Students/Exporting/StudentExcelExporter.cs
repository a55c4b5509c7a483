/*
 * Builds an Excel workbook of students with one sheet: a header row, then one row per student.
 * Before writing, it fills each student DTO's room name, bunk name and comma-joined list of
 * StudentClasses names in place, getting bunk and room details from the bunks service for each
 * student. The finished package is built by the base exporter, which receives the temp file cache
 * manager, and the resulting FileDto is returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Zaltavan.School.Bunks;
using Zaltavan.School.DataExporting.Excel.EpPlus;
using Zaltavan.School.Shared;
using Zaltavan.School.Storage;
using Volo.Abp.Timing;

namespace Zaltavan.School.Students.Exporting;

public class StudentExcelExporter : EpPlusExcelExporterBase, IStudentExcelExporter
{
    private readonly ITempFileCacheManager _tempFileCacheManager;
    private readonly IBunksAppService _bunksAppService;

    public StudentExcelExporter(
        ITempFileCacheManager tempFileCacheManager
        , IBunksAppService bunksAppService
        ) : base(tempFileCacheManager)
    {
        _tempFileCacheManager = tempFileCacheManager;
        _bunksAppService = bunksAppService;
    }

    public virtual async Task<FileDto> ExportToFile(List<StudentWithNavigationPropertiesDto> students)
    {
        foreach (var item in students)
        {
            //Bunk
            string roomName = string.Empty;
            string bunkName = string.Empty;
            if (item.Student.BunkId != null)
            {
                // One service call is awaited per student with a BunkId, one after another, so
                // export time grows with the number of students in bunks.
                var bunk = await _bunksAppService.GetWithNavigationPropertiesAsync((Guid)item.Student.BunkId);
                bunkName = bunk.Bunk.Name;
                roomName = bunk.Room.Name;
            }

            //StudentClasses
            string studentClassesString = string.Empty;
            if (item.StudentClasses.Count > 0)
            {
                foreach (var studentClass in item.StudentClasses)
                {
                    studentClassesString += studentClass.ClassName + ",";
                }
                if (!string.IsNullOrEmpty(studentClassesString))
                {
                    // Drops the trailing comma: classes "A" and "B" give "A,B," and then "A,B".
                    studentClassesString = studentClassesString.Remove(studentClassesString.Length - 1, 1);
                }
            }

            // These writes change the caller's DTOs, and the exported columns below read them
            // back.
            item.StudentClassesString = studentClassesString;
            item.RoomName = roomName;
            item.BunkName = bunkName;
        }

        return await CreateExcelPackageAsync(
            $"student-list-{Clock.Now:yyyy-MM-dd-HH-mm-ss}.xlsx",
            excelPackage =>
            {

                var sheet = excelPackage.Workbook.Worksheets.Add(L["Students"]);
                sheet.OutLineApplyStyle = true;

                AddHeader(
                    sheet,
                    L["FullName"],
                    L["SerialNumber"],
                    L["PhoneNumber"],
                    L["IDNumber"],
                    L["Gender"],
                    L["CheckInDate"],
                    L["CheckOutDate"],
                    L["State"],
                    L["IsActive"],
                    L["PointsBalance"],
                    L["Birthday"],
                    L["Term"],
                    L["Grade"],
                    L["PrimaryClass"],
                    L["SecondaryClass"],
                    L["SchoolUnit"],
                    L["DormitoryRoomName"],
                    L["BunkName"],
                    L["RegisteredResidence"]
                    );

                AddObjects(
                    sheet, 2, students,
                    _ => _.Student.FullName,
                    _ => _.Student.SerialNumber,
                    _ => _.Student.PhoneNumber,
                    _ => _.Student.IDNumber,
                    _ => L["Enum:Gender." + _.Student.Gender],
                    _ => _.Student.CheckInDate?.ToString("yyyy-MM-dd"),
                    _ => _.Student.CheckOutDate?.ToString("yyyy-MM-dd"),
                    _ => L["Enum:StudentStatus." + _.Student.State],
                    _ => _.Student.IsActive,
                    _ => _.PointsBalance,
                    _ => _.Student.Birthday?.ToString("yyyy-MM-dd"),
                    _ => _.Term?.DisplayName,
                    _ => _.Grade?.DisplayName,
                    _ => _.Class?.DisplayName,
                    _ => _.StudentClassesString,
                    _ => _.SchoolUnit?.Name,
                    _ => _.RoomName,
                    _ => _.BunkName,
                    _ => _.Student.RegisteredResidence
                    );

                // Column indexes count from 1 in header order, so 6, 7 and 11 are check-in date,
                // check-out date and birthday. Changing the header order means changing these
                // numbers.
                var dateColumn = sheet.Column(6);
                dateColumn.Style.Numberformat.Format = "yyyy-mm-dd";
                dateColumn.AutoFit();

                dateColumn = sheet.Column(7);
                dateColumn.Style.Numberformat.Format = "yyyy-mm-dd";
                dateColumn.AutoFit();

                dateColumn = sheet.Column(11);
                dateColumn.Style.Numberformat.Format = "yyyy-mm-dd";
                dateColumn.AutoFit();
            });

    }
}
