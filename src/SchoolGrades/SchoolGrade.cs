/*
 * Defines the school-grade aggregate: a multi-tenant, fully audited entity keyed by Guid, with a
 * name, a sequence number, a description, a stage and a group.
 */
using System;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.School.SchoolGrades;

public class SchoolGrade : FullAuditedAggregateRoot<Guid>, IMultiTenant
{
    public virtual Guid? TenantId { get; set; }

    public virtual string Name { get; set; }

    public virtual int ProcessSequence { get; set; }

    public virtual string Description { get; set; }

    public virtual string Stage { get; set; }

    public virtual string Group { get; set; }

    /// <summary>
    /// This parameterless constructor is for the ORM. SchoolGradeManager uses the public
    /// constructor, which sets every field except TenantId.
    /// </summary>
    protected SchoolGrade()
    {
    }

    public SchoolGrade(Guid id, string name, int processSequence, string description, string stage, string group) : base(id)
    {
        Name = name;
        ProcessSequence = processSequence;
        Description = description;
        Stage = stage;
        Group = group;
    }
}
