/*
 * Paged, sorted query for settlement notes, filtered by text, note, or the settlement they belong
 * to.
 */
using System;
using Volo.Abp.Application.Dtos;

namespace Zaltavan.School.Referrals;

public class GetReferralSettlementNotesInput : PagedAndSortedResultRequestDto
{
    public string FilterText { get; set; }
    public string Note { get; set; }
    public Guid? ReferralSettlementId { get; set; }
}
