/*
 * Builds an Excel workbook of contact persons with one header row of localized titles and then one
 * row for each contact. It saves the workbook to bytes and stores those bytes in the temporary
 * file cache under the FileToken of the returned FileDto.
 */
using System.Collections.Generic;
using System.IO;
using Zaltavan.School.Contacts;
using Zaltavan.School.Contacts.Exporting;
using Zaltavan.School.Shared;
using Zaltavan.School.Storage;
using ClosedXML.Excel;
using Volo.Abp.DependencyInjection;

namespace Zaltavan.School.Rooms.Exporting;

public class ContactPersonExcelExporter : SchoolAppService, ITransientDependency, IContactPersonExcelExporter
{
    private readonly ITempFileCacheManager _tempFileCacheManager;

    public ContactPersonExcelExporter(ITempFileCacheManager tempFileCacheManager)
    {
        _tempFileCacheManager = tempFileCacheManager;
    }

    public FileDto ExportToFile(List<ContactPersonWithNavigationPropertiesDto> contactPeople)
    {
        using var workbook = new XLWorkbook();
        IXLWorksheet worksheet =
            workbook.Worksheets.Add(L["ContactPersons"]);

        // Row 1 holds the headers and data start at row 2, so three contacts fill rows 2 to 4.
        var currentRow = 1;
        worksheet.Cell(currentRow, 1).Value = L["FullName"];
        worksheet.Cell(currentRow, 2).Value = L["PhoneNumber"];
        worksheet.Cell(currentRow, 3).Value = L["ContactPersonType"];
        worksheet.Cell(currentRow, 4).Value = L["IsPrimary"];
        worksheet.Cell(currentRow, 5).Value = L["StudentName"];

        foreach (var contactPerson in contactPeople)
        {
            currentRow++;

            worksheet.Cell(currentRow, 1).Value = contactPerson.ContactPerson.FullName;
            worksheet.Cell(currentRow, 2).Value = contactPerson.ContactPerson.PhoneNumber;
            // The type is shown through a localization key built from the enum's integer value,
            // not from its name.
            worksheet.Cell(currentRow, 3).Value = L[
                $"Enum:ContactPersonType:{(int) contactPerson.ContactPerson.ContactPersonType}"];
            worksheet.Cell(currentRow, 4).Value = contactPerson.ContactPerson.IsPrimary;
            // The null-conditional keeps a contact without a loaded student from throwing, and the
            // cell gets a null value instead.
            worksheet.Cell(currentRow, 5).Value = contactPerson.Student?.FullName;
        }

        using var stream = new MemoryStream();
        workbook.SaveAs(stream);

        var fileContent = stream.ToArray();

        // The file name is stamped with Clock.Now down to the second.
        var fileDto = new FileDto($"contact-people-{Clock.Now:yyyy-MM-dd-HH-mm-ss}.xlsx",
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");

        fileDto.FileContent = fileContent;

        // The cache write is waited for, so the file is there when the token comes back.
        _tempFileCacheManager.SetFileAsync(fileDto.FileToken, fileDto.FileContent).GetAwaiter().GetResult();

        return fileDto;
    }
}
