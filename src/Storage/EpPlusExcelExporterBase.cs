/*
 * Base for Excel exports built on EPPlus. A subclass fills an ExcelPackage through a callback,
 * which can write a bold header row and then data rows with the helpers here. The finished
 * workbook is stored in the temp file cache under the file's token, and only the FileDto
 * descriptor is returned, so callers fetch the bytes by that token.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Localization;
using OfficeOpenXml;
using Zaltavan.School.Shared;
using Zaltavan.School.Storage;

namespace Zaltavan.School.DataExporting.Excel.EpPlus;

public abstract class EpPlusExcelExporterBase : SchoolAppService
{
    private readonly ITempFileCacheManager _tempFileCacheManager;

    protected EpPlusExcelExporterBase(ITempFileCacheManager tempFileCacheManager)
    {
        _tempFileCacheManager = tempFileCacheManager;
    }

    /// <summary>
    /// Runs creator on a new package, then serializes it and caches the bytes under file.FileToken.
    /// With TempFileCacheManager the entry expires after one minute.
    /// </summary>
    protected async Task<FileDto> CreateExcelPackageAsync(string fileName, Action<ExcelPackage> creator)
    {
        var file = new FileDto(fileName, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
        using (var excelPackage = new ExcelPackage())
        {
            creator(excelPackage);
            // Runs inside the using block because the package must still be open to be serialized.
            await _tempFileCacheManager.SetFileAsync(file.FileToken, excelPackage.GetAsByteArray());
        }

        return file;
    }

    /// <summary>
    /// Writes the texts in bold across row 1, starting at column 1, because EPPlus cell indexes are
    /// 1-based.
    /// </summary>
    protected void AddHeader(ExcelWorksheet sheet, params string[] headerTexts)
    {
        for (var i = 0; i < headerTexts.Length; i++)
        {
            sheet.Cells[1, i + 1].Value = headerTexts[i];
            sheet.Cells[1, i + 1].Style.Font.Bold = true;
        }
    }

    /// <summary>
    /// Writes one row per item starting at startRowIndex, with columns in selector order. For
    /// example, startRowIndex 2 with three items fills rows 2 to 4.
    /// </summary>
    protected void AddObjects<T>(ExcelWorksheet sheet, int startRowIndex, IList<T> items, params Func<T, object>[] propertySelectors)
    {
        for (var i = 0; i < items.Count; i++)
        {
            for (var j = 0; j < propertySelectors.Length; j++)
            {
                var value = propertySelectors[j](items[i]);
                // A LocalizedString is replaced by its Value text; other values go in as they are.
                sheet.Cells[i + startRowIndex, j + 1].Value = value is LocalizedString text ? text.Value : value;
            }
        }
    }
}
