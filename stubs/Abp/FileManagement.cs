// Stand-in for EasyAbp.FileManagement: the file table (rows written by whoever stores the file) and the file
// info the app services read from it.
using System;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using EasyAbp.FileManagement.Files.Dtos;

namespace EasyAbp.FileManagement.Files
{
    public class File : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }
        public virtual string FileName { get; set; }
        public virtual string MimeType { get; set; }
    }

    public interface IFileAppService
    {
        Task<FileInfoDto> GetAsync(Guid id);
    }

    public class FileAppService : IFileAppService, ITransientDependency
    {
        private readonly IRepository<File, Guid> _fileRepository;

        public FileAppService(IRepository<File, Guid> fileRepository)
        {
            _fileRepository = fileRepository;
        }

        public async Task<FileInfoDto> GetAsync(Guid id)
        {
            var file = await _fileRepository.GetAsync(id);
            return new FileInfoDto { Id = file.Id, FileName = file.FileName, MimeType = file.MimeType };
        }
    }
}

namespace EasyAbp.FileManagement.Files.Dtos
{
    public class FileInfoDto
    {
        public Guid Id { get; set; }
        public string FileName { get; set; }
        public string MimeType { get; set; }
    }
}
