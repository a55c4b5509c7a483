using System.Collections.Generic;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Contacts.Exporting;

public interface IContactPersonExcelExporter
{
    /// <summary>
    /// The parameter is named roomBunks but holds contact people.
    /// </summary>
    FileDto ExportToFile(List<ContactPersonWithNavigationPropertiesDto> roomBunks);
}
