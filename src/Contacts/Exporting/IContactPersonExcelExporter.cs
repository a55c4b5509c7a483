/*
 * Contract that turns contact people with navigation data into a FileDto.
 */
using System.Collections.Generic;
using Zaltavan.School.Shared;

namespace Zaltavan.School.Contacts.Exporting;

public interface IContactPersonExcelExporter
{
    FileDto ExportToFile(List<ContactPersonWithNavigationPropertiesDto> contactPeople);
}
