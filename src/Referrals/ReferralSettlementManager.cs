/*
 * Domain service for referral settlements that computes a referral's net paid total and the next
 * settlement number. The total is summed in the database over the tenant's paid settlements. For
 * the number, it first resolves the category's Code, then passes every settlement number of the
 * tenant to SerialNumberHelper together with a code-plus-date prefix. Both methods only read data
 * and share nothing but the two injected repositories.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Domain.Services;
using Zaltavan.School.Shared;
using Zaltavan.FM.Payments;

namespace Zaltavan.School.Referrals;

public class ReferralSettlementManager : DomainService, IReferralSettlementManager
{
    protected IRepository<ReferralSettlement, Guid> _referralSettlementRepository;
    protected IRepository<ReferralCategory, Guid> _referralCategoryRepository;

    public ReferralSettlementManager(IRepository<ReferralSettlement, Guid> referralSettlementRepository, IRepository<ReferralCategory, Guid> referralCategoryRepository)
    {
        _referralSettlementRepository = referralSettlementRepository;
        _referralCategoryRepository = referralCategoryRepository;
    }

    // Paid settlements of the referral, less what was refunded on them.
    public virtual async Task<decimal> GetReferralCumulativeSettlementAmountAsync(Guid? tenantId, Guid referralId)
    {
        // Nulls count as 0, so a paid settlement of 100 refunded 30 plus another paid settlement
        // of 50 gives 120. Rows in any other payment state are skipped, and a null tenantId
        // matches only host rows.
        return await (await _referralSettlementRepository.GetQueryableAsync())
            .Where(x => x.TenantId == tenantId && x.ReferralId == referralId && x.PaymentState == PaymentStatus.Paid)
            .SumAsync(x => (x.SettlementAmount ?? 0) - (x.RefundedAmount ?? 0));
    }

    // {category code or "RS"}{yyyyMMdd}{4-digit daily sequence}; deleted settlements keep their numbers,
    // since the number is the transaction number finance matches on.
    public virtual async Task<string> GetNewSerialNumber(Guid? tenantId, Guid? referralCategoryId)
    {
        // A null category id or a category that cannot be found leaves code null, so the prefix
        // falls back to RS.
        var code = referralCategoryId.HasValue ? (await _referralCategoryRepository.FirstOrDefaultAsync(x => x.Id == referralCategoryId.Value))?.Code : null;
        // IgnoreQueryFilters lifts ABP's tenant filter along with soft delete, so the explicit
        // TenantId condition keeps other tenants' numbers out. A whitespace-only code also falls
        // back to RS.
        return await SerialNumberHelper.GetNextAsync((await _referralSettlementRepository.GetQueryableAsync()).IgnoreQueryFilters()
            .Where(x => x.TenantId == tenantId).Select(x => x.SettlementNumber), (string.IsNullOrWhiteSpace(code) ? "RS" : code.Trim()) + Clock.Now.ToString("yyyyMMdd"));
    }
}
