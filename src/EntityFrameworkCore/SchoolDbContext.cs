using Microsoft.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity;
using Volo.CmsKit.EntityFrameworkCore;
using Volo.CmsKit.Tags;
using Zaltavan.School.Ages;
using Zaltavan.School.Attachments;
using Zaltavan.School.SchoolGrades;

namespace Zaltavan.School.EntityFrameworkCore;

public class SchoolDbContext : AbpDbContext<SchoolDbContext>
{
    public DbSet<IdentityUser> Users { get; set; }
    public DbSet<Age> Ages { get; set; }
    public DbSet<SchoolGrade> SchoolGrades { get; set; }
    public DbSet<Attachment> Attachments { get; set; }
    public DbSet<Tag> Tags { get; set; }
    public DbSet<EntityTag> EntityTags { get; set; }

    public SchoolDbContext(DbContextOptions<SchoolDbContext> options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);
        builder.ConfigureCmsKit();

        builder.Entity<Age>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<SchoolGrade>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<Attachment>(b =>
        {
            b.Property(x => x.Name).IsRequired();
            b.Property(x => x.EntityType).IsRequired();
        });
    }
}
