// Stand-in for Volo.Abp.BlobStoring: the container name attribute (LeavesAppService imports the namespace; the
// containers come with the services that store blobs).
using System;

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
}
