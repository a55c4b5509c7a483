/*
 * Returns a settlement note with its id, its text and its settlement link.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Referrals;

public class ReferralSettlementNoteDto : EntityDto<Guid>
{
    public string Note { get; set; }
    public Guid? ReferralSettlementId { get; set; }
}
