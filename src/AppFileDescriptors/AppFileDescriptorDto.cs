/*
 * Outbound view of AppFileDescriptor with its id, name and MIME type; audit fields are left out.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.AppFileDescriptors;

public class AppFileDescriptorDto : EntityDto<Guid>
{
    public string Name { get; set; }

    public string MimeType { get; set; }
}
