/*
 * Input for adding a note to a settlement; the note text is required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Zaltavan.School.Referrals;

public class ReferralSettlementNoteCreateDto
{
    [Required]
    public string Note { get; set; }
    public Guid? ReferralSettlementId { get; set; }
}
