/*
 * Builds an Excel grid with one row for each room, holding the room name in column 1 and each
 * bunk's resident name in the columns after it. The titles for the bunk columns come from the bunk
 * list of the room with the largest capacity, and the finished workbook is stored as bytes in the
 * temporary file cache.
 */
using System.Collections.Generic;
using System.IO;
using Zaltavan.School.Bunks;
using Zaltavan.School.Shared;
using Zaltavan.School.Storage;
using ClosedXML.Excel;
using Volo.Abp.DependencyInjection;

namespace Zaltavan.School.Rooms.Exporting;

public class RoomBunksExcelExporter : SchoolAppService, ITransientDependency, IRoomBunksExcelExporter
{
    private readonly ITempFileCacheManager _tempFileCacheManager;

    public RoomBunksExcelExporter(ITempFileCacheManager tempFileCacheManager)
    {
        _tempFileCacheManager = tempFileCacheManager;
    }

    public FileDto ExportToFile(List<RoomWithNavigationPropertiesDto> roomBunks)
    {
        var maxBunksCount = 0;

        var bunks = new List<BunkWithNavigationPropertiesDto>();

        // Strict greater-than keeps the first room on ties, so capacities 4, 6, 6 pick the second
        // room's bunks. With no rooms, or with every capacity at 0, no bunk headers are written.
        foreach (var roomBunk in roomBunks)
        {
            if (roomBunk.Room.Capacity > maxBunksCount)
            {
                maxBunksCount = roomBunk.Room.Capacity;
                bunks = roomBunk.Bunks;
            }
        }

        using var workbook = new XLWorkbook();
        IXLWorksheet worksheet =
            workbook.Worksheets.Add(L["RoomBunks"]);

        var currentRow = 1;
        worksheet.Cell(currentRow, 1).Value = L["Room"];

        for (var b = 0; b < bunks.Count; b++)
        {
            var bunk = bunks[b];

            // Bunk index 0 lands in column 2, because column 1 holds the room name.
            worksheet.Cell(currentRow, b + 2).Value = bunk.Bunk.Name;
        }


        foreach (var roomBunk in roomBunks)
        {
            currentRow++;

            worksheet.Cell(currentRow, 1).Value = roomBunk.Room.Name;

            // Residents are placed in the order of each room's own bunk list, so they line up with
            // the headers by position only.
            for (var b = 0; b < roomBunk.Bunks.Count; b++)
            {
                var bunk = roomBunk.Bunks[b];

                worksheet.Cell(currentRow, b + 2).Value = bunk.ResidentName;
            }
        }

        using var stream = new MemoryStream();
        workbook.SaveAs(stream);

        var fileContent = stream.ToArray();

        var fileDto = new FileDto($"room-bunks-{Clock.Now:yyyy-MM-dd-HH-mm-ss}.xlsx",
            "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");

        fileDto.FileContent = fileContent;

        // Waited for, as in the contact person export.
        _tempFileCacheManager.SetFileAsync(fileDto.FileToken, fileDto.FileContent).GetAwaiter().GetResult();

        return fileDto;
    }
}
