/*
 * Maps the school domain to one Entity Framework Core context. Each DbSet property exposes a table
 * of entities to the repositories, and OnModelCreating layers column rules on top of the ABP base
 * model and the CmsKit module model. The repositories in this document get the context through
 * IDbContextProvider and query its sets directly or through Set<T>(). Any entity they join must
 * therefore be mapped here. Most entity rules only mark a name-like string column as required; a
 * few add length limits or relationships.
 */
using Microsoft.EntityFrameworkCore;
using Volo.Abp.EntityFrameworkCore;
using Volo.Abp.Identity;
using Volo.CmsKit.EntityFrameworkCore;
using Volo.CmsKit.Tags;
using Zaltavan.School.Ages;
using Zaltavan.School.AppFileDescriptors;
using Zaltavan.School.Approvals;
using Zaltavan.School.Attachments;
using Zaltavan.School.Comments;
using Zaltavan.School.Contacts;
using Zaltavan.School.Follows;
using Zaltavan.School.Referrals;
using Zaltavan.School.RewardPoints;
using Zaltavan.School.Salaries;
using Zaltavan.School.SchoolGrades;
using Zaltavan.School.Staffs;
using Zaltavan.School.Students;
using Zaltavan.School.Buildings;
using Zaltavan.School.Classes;
using Zaltavan.School.Grades;
using Zaltavan.School.Schools;
using Zaltavan.School.Terms;
using Zaltavan.School.Rooms;
using Zaltavan.School.Bunks;

namespace Zaltavan.School.EntityFrameworkCore;

public class SchoolDbContext : AbpDbContext<SchoolDbContext>
{
    /// <summary>
    /// Users maps the ABP Identity user type into this context. The staff repository's join reaches
    /// it through Set&lt;IdentityUser&gt;(), which only works for a type the model contains.
    /// </summary>
    public DbSet<IdentityUser> Users { get; set; }
    /// <summary>
    /// Files, FiscalYears, PaymentMethods and ChargeItems use fully qualified types from outside
    /// the school namespaces, so those entities are part of this context's model too.
    /// </summary>
    public DbSet<EasyAbp.FileManagement.Files.File> Files { get; set; }
    public DbSet<Zaltavan.FM.FiscalYears.FiscalYear> FiscalYears { get; set; }
    public DbSet<Zaltavan.FM.Payments.PaymentMethod> PaymentMethods { get; set; }
    public DbSet<Zaltavan.FM.Charges.ChargeItem> ChargeItems { get; set; }
    public DbSet<Age> Ages { get; set; }
    public DbSet<Student> Students { get; set; }
    public DbSet<StudentClass> StudentClasses { get; set; }
    public DbSet<StudentClassHistory> StudentClassHistories { get; set; }
    public DbSet<AppFileDescriptor> AppFileDescriptors { get; set; }
    public DbSet<SchoolGrade> SchoolGrades { get; set; }
    public DbSet<Attachment> Attachments { get; set; }
    /// <summary>
    /// Tag and EntityTag come from the CmsKit tags namespace; ConfigureCmsKit in OnModelCreating
    /// supplies their mapping.
    /// </summary>
    public DbSet<Tag> Tags { get; set; }
    public DbSet<EntityTag> EntityTags { get; set; }
    public DbSet<ContactWay> ContactWays { get; set; }
    public DbSet<FollowStatus> FollowStatuses { get; set; }
    public DbSet<FollowUpWay> FollowUpWays { get; set; }
    public DbSet<ReferralCategory> ReferralCategories { get; set; }
    public DbSet<Referral> Referrals { get; set; }
    public DbSet<ReferralSettlement> ReferralSettlements { get; set; }
    public DbSet<ReferralSettlementNote> ReferralSettlementNotes { get; set; }
    public DbSet<Job> Jobs { get; set; }
    public DbSet<Staff> Staffs { get; set; }
    public DbSet<PayUnitCategory> PayUnitCategories { get; set; }
    public DbSet<Grade> Grades { get; set; }
    public DbSet<TermMeasureUnit> TermMeasureUnits { get; set; }
    public DbSet<Term> Terms { get; set; }
    public DbSet<SchoolUnit> SchoolUnits { get; set; }
    public DbSet<ClassCategory> ClassCategories { get; set; }
    public DbSet<Class> Classes { get; set; }
    public DbSet<Building> Buildings { get; set; }
    public DbSet<ClassStaff> ClassStaffs { get; set; }
    public DbSet<Room> Rooms { get; set; }
    public DbSet<Bunk> Bunks { get; set; }
    public DbSet<RewardPointsHistory> RewardPointsHistories { get; set; }
    public DbSet<Follow> Follows { get; set; }
    public DbSet<Comment> Comments { get; set; }
    public DbSet<ContactPerson> ContactPersons { get; set; }
    public DbSet<PayUnit> PayUnits { get; set; }
    public DbSet<PayStructure> PayStructures { get; set; }
    public DbSet<PayStructurePayUnit> PayStructurePayUnits { get; set; }
    public DbSet<Salary> Salaries { get; set; }
    public DbSet<PayItem> PayItems { get; set; }
    public DbSet<StaffPayStructure> StaffPayStructures { get; set; }
    public DbSet<StaffAnnualCost> StaffAnnualCosts { get; set; }
    public DbSet<Leave> Leaves { get; set; }
    public DbSet<LeaveChange> LeaveChanges { get; set; }
    public DbSet<Approver> Approvers { get; set; }
    public DbSet<ApprovalRecord> ApprovalRecords { get; set; }
    public DbSet<LeaveSchool> LeaveSchools { get; set; }

    /// <summary>
    /// The options carry the provider and connection settings and are passed unchanged to the ABP
    /// base, which is how dependency injection configures this context.
    /// </summary>
    public SchoolDbContext(DbContextOptions<SchoolDbContext> options) : base(options)
    {
    }

    protected override void OnModelCreating(ModelBuilder builder)
    {
        // The base call runs first so ABP's own conventions and entity mappings exist before the
        // calls below. A later fluent call for the same property overrides an earlier one, so
        // moving this call to the end could undo the settings that follow.
        base.OnModelCreating(builder);
        // Adds the CmsKit module's entity mappings, which include the Tag and EntityTag sets
        // declared above.
        builder.ConfigureCmsKit();

        // IsRequired makes the string column non-nullable, so saving an Age whose Name is null
        // fails at the database. The same one-line rule repeats for most lookup entities below.
        builder.Entity<Age>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<SchoolGrade>(b => b.Property(x => x.Name).IsRequired());
        // Attachment needs both its Name and its EntityType set.
        builder.Entity<Attachment>(b =>
        {
            b.Property(x => x.Name).IsRequired();
            b.Property(x => x.EntityType).IsRequired();
        });
        builder.Entity<ContactWay>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<FollowStatus>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<FollowUpWay>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<ReferralCategory>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<ReferralSettlement>(b => b.Property(x => x.SettlementNumber).IsRequired());
        builder.Entity<ReferralSettlementNote>(b => b.Property(x => x.Note).IsRequired());
        builder.Entity<Job>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<PayUnitCategory>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<Grade>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<TermMeasureUnit>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<Term>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<SchoolUnit>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<ClassCategory>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<Class>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<Building>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<Room>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<Comment>(b => b.Property(x => x.Content).IsRequired());
        // Student only gets length limits, taken from StudentConsts. Changing those constants
        // changes the column size in the model, which then needs a new migration to reach the
        // database.
        builder.Entity<Student>(b =>
        {
            b.Property(x => x.RegisteredResidence).HasMaxLength(StudentConsts.RegisteredResidenceMaxLength);
            b.Property(x => x.Remark).HasMaxLength(StudentConsts.RemarkMaxLength);
        });
        // ContactPerson requires FullName and PhoneNumber, so a contact cannot be stored without a
        // phone number.
        builder.Entity<ContactPerson>(b =>
        {
            b.Property(x => x.FullName).IsRequired();
            b.Property(x => x.PhoneNumber).IsRequired();
        });
        builder.Entity<PayUnit>(b => b.Property(x => x.Name).IsRequired());
        builder.Entity<PayStructure>(b =>
        {
            b.Property(x => x.Name).IsRequired();
            // One PayStructure has many PayStructurePayUnit rows linked by PayStructureId.
            // WithOne() names no inverse navigation, so the link can only be walked from the
            // PayStructure side.
            b.HasMany(x => x.PayStructurePayUnits).WithOne().HasForeignKey(x => x.PayStructureId);
        });
        builder.Entity<PayItem>(b =>
        {
            b.Property(x => x.Name).IsRequired();
            // Each PayItem points to one Salary through SalaryId. WithMany() gives Salary no
            // collection navigation back to its items.
            b.HasOne(x => x.Salary).WithMany().HasForeignKey(x => x.SalaryId);
        });
    }
}
