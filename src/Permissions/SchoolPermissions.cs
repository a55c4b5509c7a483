/*
 * Permission-name constants for the School module, each built by string concatenation so that all
 * of them share one prefix. The global using on this line makes the Permissions namespace visible
 * in every file of the compilation, so callers can use SchoolPermissions without their own import.
 * Each nested class groups the names for one feature. Because every member is const, referencing
 * assemblies get the values inlined when they compile, so changing a string requires rebuilding
 * them.
 */
global using Zaltavan.School.Permissions;

namespace Zaltavan.School.Permissions;

public static class SchoolPermissions
{
    /// <summary>
    /// This is the first segment of every name below, so changing it renames every permission at
    /// once.
    /// </summary>
    public const string GroupName = "School";

    /// <summary>
    /// Default is GroupName, a dot and the feature name, and each action appends its own suffix to
    /// Default. For example, Ages.Default is School.Ages and Ages.Edit is School.Ages.Edit.
    /// </summary>
    public static class Ages { public const string Default = GroupName + ".Ages", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class Buildings { public const string Default = GroupName + ".Buildings", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class Bunks { public const string Default = GroupName + ".Bunks", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class ClassStaffs { public const string Default = GroupName + ".ClassStaffs", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class Classes { public const string Default = GroupName + ".Classes", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class Comments { public const string Default = GroupName + ".Comments", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    /// <summary>
    /// Follow statuses, follow-up ways and follows each get their own four names, so granting
    /// School.Follows does not by its name cover School.FollowStatuses or School.FollowUpWays.
    /// </summary>
    public static class FollowStatuses { public const string Default = GroupName + ".FollowStatuses", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class FollowUpWays { public const string Default = GroupName + ".FollowUpWays", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class Follows { public const string Default = GroupName + ".Follows", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    /// <summary>
    /// School.Grades here and School.SchoolGrades below are two separate names, so a grant for one
    /// is not a grant for the other.
    /// </summary>
    public static class Grades { public const string Default = GroupName + ".Grades", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class Jobs { public const string Default = GroupName + ".Jobs", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class LeaveChanges { public const string Default = GroupName + ".LeaveChanges", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class LeaveSchools { public const string Default = GroupName + ".LeaveSchools", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class Leaves { public const string Default = GroupName + ".Leaves", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class PayItems { public const string Default = GroupName + ".PayItems", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    /// <summary>
    /// Compound features stay in one segment: this gives School.PayStructurePayUnits.Edit, not a
    /// path nested under School.PayStructures.
    /// </summary>
    public static class PayStructurePayUnits { public const string Default = GroupName + ".PayStructurePayUnits", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class PayStructures { public const string Default = GroupName + ".PayStructures", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class PayUnitCategories { public const string Default = GroupName + ".PayUnitCategories", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class PayUnits { public const string Default = GroupName + ".PayUnits", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    /// <summary>
    /// Settlement notes get their own names under School.ReferralSettlementNotes, separate from
    /// School.ReferralSettlements on the next line.
    /// </summary>
    public static class ReferralSettlementNotes { public const string Default = GroupName + ".ReferralSettlementNotes", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class ReferralSettlements { public const string Default = GroupName + ".ReferralSettlements", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class Rooms { public const string Default = GroupName + ".Rooms", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    /// <summary>
    /// This yields School.SchoolGrades, School.SchoolGrades.Create, School.SchoolGrades.Edit and
    /// School.SchoolGrades.Delete.
    /// </summary>
    public static class SchoolGrades { public const string Default = GroupName + ".SchoolGrades", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class SchoolUnits { public const string Default = GroupName + ".SchoolUnits", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class StaffAnnualCosts { public const string Default = GroupName + ".StaffAnnualCosts", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class StaffPayStructures { public const string Default = GroupName + ".StaffPayStructures", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    /// <summary>
    /// The staff set is School.Staffs with its three action names, distinct from the
    /// School.StaffAnnualCosts and School.StaffPayStructures sets above.
    /// </summary>
    public static class Staffs { public const string Default = GroupName + ".Staffs", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    public static class Students { public const string Default = GroupName + ".Students", Create = Default + ".Create", Edit = Default + ".Edit", Delete = Default + ".Delete"; }
    /// <summary>
    /// Unlike every other group, Salaries has no Default, and its three names are written out in
    /// full, for example School.Salaries.Create, so there is no School.Salaries constant to check.
    /// </summary>
    public static class Salaries { public const string Create = GroupName + ".Salaries.Create", Edit = GroupName + ".Salaries.Edit", Delete = GroupName + ".Salaries.Delete"; }
}
