/*
 * Creates certificates for a list of students one after another through StudentsAppService, and
 * records each finished student in a distributed cache keyed by student and batch. Only after the
 * whole list is done does it pack the batch folder into one archive. The batch name is passed as
 * the zip file name for every certificate and also names the folder that gets archived, so the two
 * must match.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Options;
using Volo.Abp.BackgroundJobs;
using Volo.Abp.Caching;
using Zaltavan.School.Storage;

namespace Zaltavan.School.Students.BackgroundJobs;

// Draws the certificates of a batch too large for one request, marks each student's as created, and zips the batch
// folder beside the notice file, as {batch}.zip.
public class CreateCertificatesJob : AsyncBackgroundJob<CreateCertificatesJobArgs>
{
    private readonly StudentsAppService _studentsAppService;
    private readonly IDistributedCache<CertificateCreatedCacheItem, CertificateCreatedCacheKey> _certificateCreatedCache;
    private readonly AppFolderOptions _appFolderOptions;

    public CreateCertificatesJob(StudentsAppService studentsAppService,
        IDistributedCache<CertificateCreatedCacheItem, CertificateCreatedCacheKey> certificateCreatedCache, IOptions<AppFolderOptions> appFolderOptions)
    {
        _studentsAppService = studentsAppService;
        _certificateCreatedCache = certificateCreatedCache;
        _appFolderOptions = appFolderOptions.Value;
    }

    /// <summary>
    /// If any certificate call throws, the job stops before zipping, and students already processed
    /// stay marked in the cache.
    /// </summary>
    public override async Task ExecuteAsync(CreateCertificatesJobArgs args)
    {
        // Students are handled one at a time, in list order.
        foreach (var studentId in args.StudentIds)
        {
            await _studentsAppService.CreateCertificateAsync(new CreateCertificateInput
            {
                StudentId = studentId,
                IssueDate = args.IssueDate,
                CertificateType = args.CertificateType,
                ZipFileName = args.BatchName
            });
            // The key pairs student and batch, so a student can be marked in several batches at
            // once. Each mark expires 24 hours after it is written.
            await _certificateCreatedCache.SetAsync(new CertificateCreatedCacheKey { StudentId = studentId, BatchName = args.BatchName },
                new CertificateCreatedCacheItem { StudentId = studentId, Created = true, BatchName = args.BatchName },
                new DistributedCacheEntryOptions { AbsoluteExpiration = DateTimeOffset.Now.AddHours(24) });
        }

        // Builds ImagesFolder/certificates/{tenant id, or host when there is no tenant}.
        var tenantFolder = Path.Combine(_appFolderOptions.ImagesFolder, "certificates", args.TenantId?.ToString() ?? "host");
        // Zips {tenant folder}/{batch} into {tenant folder}/{batch}.zip.
        // ZipFile.CreateFromDirectory throws when the destination file already exists.
        ZipFile.CreateFromDirectory(Path.Combine(tenantFolder, args.BatchName), Path.Combine(tenantFolder, args.BatchName + ".zip"));
    }
}
