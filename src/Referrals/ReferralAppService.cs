/*
 * Serves referral records: filtered paged lists, a single record, settlement totals, lookup lists
 * for the student, user and category pickers, and create, update and delete. Read paths load rows
 * from the referral repository and attach the user by AppUserId before mapping to DTOs. They then
 * add two computed money figures to each DTO. The first is the cumulative settled amount, asked of
 * the settlement manager per referral under the current tenant. The second is the maximum
 * settlement amount, which is BasicAmount times Point taken as a percentage. The summary repeats
 * that computation over every matching row and totals it, while writes map DTOs onto Referral
 * entities and persist them through the referral repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Zaltavan.School.Shared;
using Zaltavan.School.Students;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;

namespace Zaltavan.School.Referrals;

/// <summary>
/// Not exposed automatically as a remote API; every method needs the School.Referrals policy, and
/// the write methods need their own extra policy as well.
/// </summary>
[RemoteService(IsEnabled = false)]
[Authorize("School.Referrals")]
public class ReferralAppService : ApplicationService, IReferralAppService
{
    private readonly IReferralRepository _referralRepository;
    private readonly IRepository<Student, Guid> _studentRepository;
    /// <summary>
    /// Identity users, read to fill AppUser on each result by the referral's AppUserId and to serve
    /// the user lookup.
    /// </summary>
    private readonly IRepository<IdentityUser, Guid> _appUserRepository;
    private readonly IRepository<ReferralCategory, Guid> _referralCategoryRepository;
    /// <summary>
    /// Source of the cumulative settlement amount for each referral.
    /// </summary>
    private readonly IReferralSettlementManager _referralSettlementManager;

    public ReferralAppService(
        IReferralRepository referralRepository, IRepository<Student, Guid> studentRepository, IRepository<IdentityUser, Guid> appUserRepository,
        IRepository<ReferralCategory, Guid> referralCategoryRepository, IReferralSettlementManager referralSettlementManager)
    {
        _referralRepository = referralRepository;
        _studentRepository = studentRepository;
        _appUserRepository = appUserRepository;
        _referralCategoryRepository = referralCategoryRepository;
        _referralSettlementManager = referralSettlementManager;
    }

    public virtual async Task<PagedResultDto<ReferralWithNavigationPropertiesDto>> GetListAsync(GetReferralsInput input)
    {
        // The count takes the same filter arguments as the page query below but no sorting or
        // paging, so TotalCount covers all matching rows while Items holds one page.
        var totalCount = await _referralRepository.GetCountAsync(input.FilterText, input.KeyResult, input.ProgressInitialValueMin, input.ProgressInitialValueMax, input.ProgressCurrentValueMin, input.ProgressCurrentValueMax, input.ProgressTargetValueMin, input.ProgressTargetValueMax, input.ProgressState, input.ProportionMin, input.ProportionMax, input.PointMin, input.PointMax, input.BasicAmountMin, input.BasicAmountMax, input.ReferrerId, input.ReferralName, input.ReferralType, input.SettlementState, input.StudentId, input.AppUserId, input.ReferralCategoryId, input.CreationTimeMin, input.CreationTimeMax);
        var items = await _referralRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.KeyResult, input.ProgressInitialValueMin, input.ProgressInitialValueMax, input.ProgressCurrentValueMin, input.ProgressCurrentValueMax, input.ProgressTargetValueMin, input.ProgressTargetValueMax, input.ProgressState, input.ProportionMin, input.ProportionMax, input.PointMin, input.PointMax, input.BasicAmountMin, input.BasicAmountMax, input.ReferrerId, input.ReferralName, input.ReferralType, input.SettlementState, input.StudentId, input.AppUserId, input.ReferralCategoryId, input.CreationTimeMin, input.CreationTimeMax, input.Sorting, input.MaxResultCount, input.SkipCount);

        // One user query per item on the page, matched by the referral's AppUserId; a user that is
        // not found leaves AppUser null.
        foreach (var item in items)
        {
            item.AppUser = await _appUserRepository.FirstOrDefaultAsync(e => e.Id == item.Referral.AppUserId);
        }
        
        var dtos = ObjectMapper.Map<List<ReferralWithNavigationProperties>, List<ReferralWithNavigationPropertiesDto>>(items);

        foreach (var item in dtos)
        {
            // One settlement-manager call per referral, scoped by the current tenant id.
            item.CumulativeSettlementAmount = await _referralSettlementManager.GetReferralCumulativeSettlementAmountAsync(CurrentTenant.Id, item.Referral.Id);
            // Point is a percentage converted through double: BasicAmount 2000 and Point 15 give
            // 15/100d = 0.15, and 2000 × 0.15 = 300.
            item.MaximumSettlementAmount = item.Referral.BasicAmount*(decimal)(item.Referral.Point/100d);
        }

        return new PagedResultDto<ReferralWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = dtos
        };
    }
    
    public virtual async Task<ReferralSettlementSummaryDto> GetSettlementSummaryAsync(GetReferralsInput input)
    {
        // This lifts the page limit and the skip so the sums cover all matching rows. The change
        // is made on the caller's input object.
        input.MaxResultCount = Int32.MaxValue;
        input.SkipCount = 0;
        // Sorting is still passed but does not change the totals; AppUser is not loaded here
        // because the summary does not use it.
        var items = await _referralRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.KeyResult, input.ProgressInitialValueMin, input.ProgressInitialValueMax, input.ProgressCurrentValueMin, input.ProgressCurrentValueMax, input.ProgressTargetValueMin, input.ProgressTargetValueMax, input.ProgressState, input.ProportionMin, input.ProportionMax, input.PointMin, input.PointMax, input.BasicAmountMin, input.BasicAmountMax, input.ReferrerId, input.ReferralName, input.ReferralType, input.SettlementState, input.StudentId, input.AppUserId, input.ReferralCategoryId, input.CreationTimeMin, input.CreationTimeMax, input.Sorting, input.MaxResultCount, input.SkipCount);        
        var dtos = ObjectMapper.Map<List<ReferralWithNavigationProperties>, List<ReferralWithNavigationPropertiesDto>>(items);

        decimal settledAmount = default;
        decimal accruedAmount = default;

        foreach (var item in dtos)
        {
            item.CumulativeSettlementAmount = await _referralSettlementManager.GetReferralCumulativeSettlementAmountAsync(CurrentTenant.Id, item.Referral.Id);
            item.MaximumSettlementAmount = item.Referral.BasicAmount*(decimal)(item.Referral.Point/100d);

            settledAmount += item.CumulativeSettlementAmount;
            accruedAmount += item.MaximumSettlementAmount;
        }

        // Accrued minus settled: 300 accrued and 120 settled leave 180 due, and the result turns
        // negative if more was settled than accrued.
        var balanceDue = accruedAmount - settledAmount;
        
        return new ReferralSettlementSummaryDto { SettledAmount = settledAmount, AccruedAmount = accruedAmount, BalanceDue = balanceDue };
    }

    public virtual async Task<ReferralWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        // Same enrichment as in GetListAsync, done for one referral: user, cumulative settled
        // amount and maximum amount.
        var item = await _referralRepository.GetWithNavigationPropertiesAsync(id);

        item.AppUser = await _appUserRepository.FirstOrDefaultAsync(e => e.Id == item.Referral.AppUserId);

        var result = ObjectMapper.Map<ReferralWithNavigationProperties, ReferralWithNavigationPropertiesDto>(item);
        result.CumulativeSettlementAmount = await _referralSettlementManager.GetReferralCumulativeSettlementAmountAsync(CurrentTenant.Id, item.Referral.Id);
        result.MaximumSettlementAmount = item.Referral.BasicAmount*(decimal)(item.Referral.Point/100d);

        return result;
    }

    public virtual async Task<ReferralDto> GetAsync(Guid id)
    {
        // ABP's GetAsync throws an entity-not-found exception when no row has the id, so callers
        // get an error rather than null.
        return ObjectMapper.Map<Referral, ReferralDto>(await _referralRepository.GetAsync(id));
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetStudentLookupAsync(LookupRequestDto input)
    {
        // The filter is applied only when it is non-blank, as a substring match on FullName;
        // without it every student is a candidate.
        var query = (await _studentRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.FullName != null && x.FullName.Contains(input.Filter));

        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Student>();
        // Counted on the filtered query without paging, so TotalCount is the full match count
        // while only one page of students is mapped.
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Student>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetAppUserLookupAsync(LookupRequestDto input)
    {
        // A user matches if the filter appears in UserName, Name or Surname, or in Surname and
        // Name joined with no space, so the filter "AbCd" matches Surname "Ab" with Name "Cd".
        var query = (await _appUserRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.UserName != null && x.UserName.Contains(input.Filter)
                    || x.Name != null && x.Name.Contains(input.Filter)
                    || x.Surname != null && x.Surname.Contains(input.Filter)
                    || (x.Surname != null && x.Name != null && (x.Surname + x.Name).Contains(input.Filter)));

        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<IdentityUser>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<IdentityUser>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetReferralCategoryLookupAsync(ReferralCategoryLookupRequestDto input)
    {
        // The type filter is skipped when no ReferralType is given.
        var query = (await _referralCategoryRepository.GetQueryableAsync()) 
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.Name != null && x.Name.Contains(input.Filter))
            .WhereIf(input.ReferralType != null,
                x => x.ReferralType == input.ReferralType);

        // Same paging pattern as the other lookups: one page is mapped, and the count runs on the
        // filtered query without paging.
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<ReferralCategory>();
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<ReferralCategory>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    [Authorize("School.Referrals.Delete")]
    public virtual async Task DeleteAsync(Guid id)
    {
        await _referralRepository.DeleteAsync(id);
    }

    [Authorize("School.Referrals.Create")]
    public virtual async Task<ReferralDto> CreateAsync(ReferralCreateDto input)
    {
        var referral = ObjectMapper.Map<ReferralCreateDto, Referral>(input);
        // The tenant is set from the current context after mapping, so the stored referral belongs
        // to the caller's tenant whatever the mapping produced.
        referral.TenantId = CurrentTenant.Id;
        // autoSave writes at once instead of at the end of the unit of work, and the inserted
        // entity is then mapped for the reply.
        referral = await _referralRepository.InsertAsync(referral, autoSave: true);

        return ObjectMapper.Map<Referral, ReferralDto>(referral);
    }

    [Authorize("School.Referrals.Edit")]
    public virtual async Task<ReferralDto> UpdateAsync(Guid id, ReferralUpdateDto input)
    {
        // Loads the existing referral first and copies the input onto it, so fields the mapping
        // does not touch keep their stored values.
        var referral = await _referralRepository.GetAsync(id);
        ObjectMapper.Map(input, referral);
        referral = await _referralRepository.UpdateAsync(referral);

        return ObjectMapper.Map<Referral, ReferralDto>(referral);
    }
}
