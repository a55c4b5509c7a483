/*
 * Request for one stored file by id, with the download token that goes with it.
 */
using System;

namespace Zaltavan.School.Students;

public class GetFileInput
{
    public string DownloadToken { get; set; }
    public Guid FileId { get; set; }
}
