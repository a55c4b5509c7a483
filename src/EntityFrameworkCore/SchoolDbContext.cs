using Microsoft.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity;
using Zaltavan.School.Ages;
using Zaltavan.School.Buildings;
using Zaltavan.School.Classes;
using Zaltavan.School.Grades;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Schools;
using Zaltavan.School.Terms;

namespace Zaltavan.School.EntityFrameworkCore;

public class SchoolDbContext : AbpDbContext<SchoolDbContext>
{
    public DbSet<IdentityUser> Users { get; set; }
    public DbSet<Age> Ages { get; set; }
    public DbSet<SchoolGrade> SchoolGrades { get; set; }
    public DbSet<Grade> Grades { get; set; }
    public DbSet<TermMeasureUnit> TermMeasureUnits { get; set; }
    public DbSet<Term> Terms { get; set; }
    public DbSet<SchoolUnit> SchoolUnits { get; set; }
    public DbSet<ClassCategory> ClassCategories { get; set; }
    public DbSet<Class> Classes { get; set; }
    public DbSet<Building> Buildings { get; set; }

    public SchoolDbContext(DbContextOptions<SchoolDbContext> options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);

        builder.Entity<Age>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<SchoolGrade>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<Grade>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<TermMeasureUnit>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<Term>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<SchoolUnit>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<ClassCategory>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<Class>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<Building>(b => b.Property(x => x.Name).IsRequired());
    }
}
