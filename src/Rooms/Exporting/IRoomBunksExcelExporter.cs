/*
 * Contract that turns rooms with navigation data into a FileDto.
 */
using System.Collections.Generic;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Rooms.Exporting;

public interface IRoomBunksExcelExporter
{
    FileDto ExportToFile(List<RoomWithNavigationPropertiesDto> roomBunks);
}
