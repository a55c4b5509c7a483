// Stand-in for Volo.Abp.BlobStoring with its file-system provider: the container name attribute, and containers
// keeping each blob as a file in {BlobStoring:FileSystem:BasePath}/{container name}, the base path taken from the
// content root when relative.
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace Volo.Abp.BlobStoring
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BlobContainerNameAttribute : Attribute
    {
        public string Name { get; }

        public BlobContainerNameAttribute(string name)
        {
            Name = name;
        }
    }

    public interface IBlobContainer<TContainer> where TContainer : class
    {
        Task SaveAsync(string name, Stream stream, bool overrideExisting = false);
        Task<Stream> GetAsync(string name);
    }

    public class FileSystemBlobContainer<TContainer> : IBlobContainer<TContainer> where TContainer : class
    {
        private readonly string _folder;

        public FileSystemBlobContainer(IConfiguration configuration, IHostEnvironment environment)
        {
            _folder = Path.Combine(environment.ContentRootPath, configuration["BlobStoring:FileSystem:BasePath"],
                typeof(TContainer).GetCustomAttribute<BlobContainerNameAttribute>()?.Name ?? typeof(TContainer).FullName);
        }

        public async Task SaveAsync(string name, Stream stream, bool overrideExisting = false)
        {
            Directory.CreateDirectory(_folder);
            // Saving over an existing blob with overrideExisting false throws an IOException from
            // FileMode.CreateNew here; ABP throws its BlobAlreadyExistsException.
            await using var file = new FileStream(Path.Combine(_folder, name), overrideExisting ? FileMode.Create : FileMode.CreateNew);
            await stream.CopyToAsync(file);
        }

        public Task<Stream> GetAsync(string name) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(_folder, name)));
    }
}
