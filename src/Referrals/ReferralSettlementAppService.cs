/*
 * Application service for referral settlements: paged listing, Excel export, lookups and
 * create/update/delete, each guarded by a permission. Listing also reconciles each row against a
 * charge item whose transaction number equals the settlement number. An unpaid settlement that has
 * such a charge item is saved as paid, and an update event is published. Create, update, delete
 * and that reconciliation publish distributed events only when the settlement is linked to a
 * referral.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;

using Zaltavan.FM.Charges;
using Zaltavan.FM.Payments;
using Zaltavan.School.Referrals.Exporting;
using Zaltavan.School.Shared;

using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Application.Services;

namespace Zaltavan.School.Referrals;

/// <summary>
/// The class-level policy applies to every method, and write methods add their own policy on top.
/// Remote service generation is switched off.
/// </summary>
[Authorize(SchoolPermissions.ReferralSettlements.Default)]
[RemoteService(IsEnabled = false)]
public class ReferralSettlementAppService : ApplicationService, IReferralSettlementAppService
{
    private readonly IReferralSettlementRepository _referralSettlementRepository;
    private readonly IRepository<Referral, Guid> _referralRepository;
    private readonly IReferralSettlementManager _referralSettlementManager;
    private readonly IPaymentMethodAppService _paymentMethodAppService;
    private readonly IReferralSettlementExcelExporter _referralSettlementExcelExporter;
    private readonly IChargeItemAppService _chargeItemAppService;
    private readonly IDistributedEventBus _distributedEventBus;

    public ReferralSettlementAppService(
        IReferralSettlementRepository referralSettlementRepository,
        IRepository<Referral, Guid> referralRepository,
        IReferralSettlementManager referralSettlementManager,
        IPaymentMethodAppService paymentMethodAppService,
        IReferralSettlementExcelExporter referralSettlementExcelExporter,
        IChargeItemAppService chargeItemAppService,
        IDistributedEventBus distributedEventBus)
    {
        _referralSettlementRepository = referralSettlementRepository;
        _referralRepository = referralRepository;
        _referralSettlementManager = referralSettlementManager;
        _paymentMethodAppService = paymentMethodAppService;
        _referralSettlementExcelExporter = referralSettlementExcelExporter;
        _chargeItemAppService = chargeItemAppService;
        _distributedEventBus = distributedEventBus;
    }

    /// <summary>
    /// The count and the page use the same filters, so TotalCount covers all matches while Items
    /// holds only the requested page.
    /// </summary>
    public virtual async Task<PagedResultDto<ReferralSettlementWithNavigationPropertiesDto>> GetListAsync(GetReferralSettlementsInput input)
    {
        var totalCount = await _referralSettlementRepository.GetCountAsync(input.FilterText, input.SettlementNumber, input.SettlementAmountMin, input.SettlementAmountMax, input.RefundedAmountMin, input.RefundedAmountMax, input.PaymentState, input.PaymentMethodId, input.PaidTimeMin, input.PaidTimeMax, input.Description, input.ReferralId);
        var items = await _referralSettlementRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.SettlementNumber, input.SettlementAmountMin, input.SettlementAmountMax, input.RefundedAmountMin, input.RefundedAmountMax, input.PaymentState, input.PaymentMethodId, input.PaidTimeMin, input.PaidTimeMax, input.Description, input.ReferralId, input.Sorting, input.MaxResultCount, input.SkipCount);
        var result = ObjectMapper.Map<List<ReferralSettlementWithNavigationProperties>, List<ReferralSettlementWithNavigationPropertiesDto>>(items);
        // Each row costs one charge-item call, plus one payment-method call when a method is set.
        foreach (var item in result)
        {
            var chargeItem = await _chargeItemAppService.GetByTransactionNumberAsync(item.ReferralSettlement.SettlementNumber);
            if (chargeItem != null)
            {
                // Only unpaid settlements are written back. The tracked entity is loaded again
                // because the mapped DTO is not the entity. Passing `false` as the save flag
                // leaves the save to the surrounding unit of work.
                if (item.ReferralSettlement.PaymentState == PaymentStatus.UnPaid)
                {
                    var referralSettlement = await _referralSettlementRepository.GetAsync(item.ReferralSettlement.Id);
                    referralSettlement.PaymentMethodId = chargeItem.PaymentMethodId;
                    referralSettlement.PaymentState = PaymentStatus.Paid;
                    referralSettlement.PaidTime = chargeItem.CreationTime;
                    await _referralSettlementRepository.UpdateAsync(referralSettlement, false);
                    if (referralSettlement.ReferralId.HasValue) await _distributedEventBus.PublishAsync(new ReferralSettlementUpdatedEto
                    {
                        TenantId = referralSettlement.TenantId,
                        ReferralId = referralSettlement.ReferralId.Value,
                        SettlementAmount = referralSettlement.SettlementAmount,
                        SettlementNumber = referralSettlement.SettlementNumber,
                        PaymentState = referralSettlement.PaymentState,
                        PaymentMethodId = referralSettlement.PaymentMethodId,
                        CreatorUserId = CurrentUser.Id,
                    });
                }
                // These DTO fields are overwritten for every matched row, already-paid ones
                // included. The listing therefore shows the charge item's method and time even
                // when the stored values differ.
                item.IsAccountChecked = true;
                item.ChargeItemNumber = chargeItem.SerialNumber;
                item.ChargeItemDescription = chargeItem.Description;
                item.ChargeItemId = chargeItem.Id;
                item.ReferralSettlement.PaymentMethodId = chargeItem.PaymentMethodId;
                item.ReferralSettlement.PaymentState = PaymentStatus.Paid;
                item.ReferralSettlement.PaidTime = chargeItem.CreationTime;
            }
            else
            {
                // No charge item was found, so the stored payment fields are shown unchanged.
                item.IsAccountChecked = false;
            }
            // This runs after reconciliation, so a matched row gets the name of the charge item's
            // payment method.
            if (item.ReferralSettlement.PaymentMethodId.HasValue)
            {
                var paymentMethod = await _paymentMethodAppService.GetAsync(item.ReferralSettlement.PaymentMethodId.Value);
                item.PaymentMethodName = paymentMethod.Name;
            }
        }
        return new PagedResultDto<ReferralSettlementWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = result
        };
    }

    public virtual async Task<FileDto> GetListToExcelAsync(GetReferralSettlementsInput input)
    {
        // Removes the page-size cap and the skip, so the export holds every matching row.
        input.MaxResultCount = int.MaxValue;
        input.SkipCount = 0;
        var items = await _referralSettlementRepository.GetListWithNavigationPropertiesAsync(input.FilterText, input.SettlementNumber, input.SettlementAmountMin, input.SettlementAmountMax, input.RefundedAmountMin, input.RefundedAmountMax, input.PaymentState, input.PaymentMethodId, input.PaidTimeMin, input.PaidTimeMax, input.Description, input.ReferralId, input.Sorting, input.MaxResultCount, input.SkipCount);
        var result = ObjectMapper.Map<List<ReferralSettlementWithNavigationProperties>, List<ReferralSettlementWithNavigationPropertiesDto>>(items);
        // The export does no charge-item reconciliation, so it shows the stored payment state.
        // That can differ from what `GetListAsync` displays for rows it has not yet reconciled.
        foreach (var item in result)
        {
            if (item.ReferralSettlement.PaymentMethodId.HasValue)
            {
                var paymentMethod = await _paymentMethodAppService.GetAsync(item.ReferralSettlement.PaymentMethodId.Value);
                item.PaymentMethodName = paymentMethod.Name;
            }
        }
        return await _referralSettlementExcelExporter.ExportToFile(result);
    }

    public virtual async Task<ReferralSettlementWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return ObjectMapper.Map<ReferralSettlementWithNavigationProperties, ReferralSettlementWithNavigationPropertiesDto>
            (await _referralSettlementRepository.GetWithNavigationPropertiesAsync(id));
    }

    public virtual async Task<ReferralSettlementDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<ReferralSettlement, ReferralSettlementDto>(await _referralSettlementRepository.GetAsync(id));
    }

    /// <summary>
    /// Paged referral picker that matches `KeyResult` as a substring. A blank filter returns all
    /// referrals.
    /// </summary>
    public virtual async Task<PagedResultDto<LookupDto<Guid?>>> GetReferralLookupAsync(LookupRequestDto input)
    {
        var query = (await _referralRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter),
                x => x.KeyResult != null && x.KeyResult.Contains(input.Filter));
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Referral>();
        // Counted on the filtered but unpaged query, so TotalCount is the number of all matches,
        // not the page size.
        var totalCount = query.Count();
        return new PagedResultDto<LookupDto<Guid?>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Referral>, List<LookupDto<Guid?>>>(lookupData)
        };
    }

    [Authorize(SchoolPermissions.ReferralSettlements.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        // Loaded before deletion so the referral id and tenant are still available for the event.
        var referralSettlement = await _referralSettlementRepository.GetAsync(id);
        var referralId = referralSettlement.ReferralId;
        // Saved at once, so the deleted event is only published after a successful delete.
        await _referralSettlementRepository.DeleteAsync(id, true);
        if (referralId.HasValue) await _distributedEventBus.PublishAsync(new ReferralSettlementDeletedEto
        {
            TenantId = referralSettlement.TenantId,
            ReferralId = referralSettlement.ReferralId.Value,
            CreatorUserId = CurrentUser.Id,
        });
    }

    [Authorize(SchoolPermissions.ReferralSettlements.Create)]
    public virtual async Task<ReferralSettlementDto> CreateAsync(ReferralSettlementCreateDto input)
    {
        // The category, when there is a referral, feeds serial-number generation. With no
        // referral, the generator gets null.
        Guid? referralCategoryId = null;
        if (input.ReferralId.HasValue)
        {
            var referral = await _referralRepository.GetAsync(input.ReferralId.Value);
            referralCategoryId = referral.ReferralCategoryId;
        }

        var referralSettlement = ObjectMapper.Map<ReferralSettlementCreateDto, ReferralSettlement>(input);
        // The tenant comes from the current context and replaces whatever the mapping set.
        referralSettlement.TenantId = CurrentTenant.Id;
        referralSettlement.SettlementNumber = await _referralSettlementManager.GetNewSerialNumber(referralSettlement.TenantId, referralCategoryId);
        // A settlement created as Paid is stamped with the current time; other states leave
        // PaidTime as mapped.
        if (referralSettlement.PaymentState == PaymentStatus.Paid) referralSettlement.PaidTime = Clock.Now;
        // Saved immediately, so the event and the returned DTO carry the stored values.
        referralSettlement = await _referralSettlementRepository.InsertAsync(referralSettlement, true);
        if (referralSettlement.ReferralId.HasValue) await _distributedEventBus.PublishAsync(new ReferralSettlementCreatedEto
        {
            TenantId = referralSettlement.TenantId,
            ReferralId = referralSettlement.ReferralId.Value,
            SettlementAmount = referralSettlement.SettlementAmount,
            SettlementNumber = referralSettlement.SettlementNumber,
            PaymentState = referralSettlement.PaymentState,
            PaymentMethodId = referralSettlement.PaymentMethodId,
            CreatorUserId = CurrentUser.Id,
        });

        return ObjectMapper.Map<ReferralSettlement, ReferralSettlementDto>(referralSettlement);
    }

    /// <summary>
    /// Applies the input onto the loaded entity. If the result is Paid, PaidTime is reset to now on
    /// every update, even when it was already paid before.
    /// </summary>
    [Authorize(SchoolPermissions.ReferralSettlements.Edit)]
    public virtual async Task<ReferralSettlementDto> UpdateAsync(Guid id, ReferralSettlementUpdateDto input)
    {
        var referralSettlement = await _referralSettlementRepository.GetAsync(id);
        ObjectMapper.Map(input, referralSettlement);
        if (referralSettlement.PaymentState == PaymentStatus.Paid) referralSettlement.PaidTime = Clock.Now;
        referralSettlement = await _referralSettlementRepository.UpdateAsync(referralSettlement, true);
        // Published after the save with the updated state, when the settlement has a referral.
        if (referralSettlement.ReferralId.HasValue) await _distributedEventBus.PublishAsync(new ReferralSettlementUpdatedEto
        {
            TenantId = referralSettlement.TenantId,
            ReferralId = referralSettlement.ReferralId.Value,
            SettlementAmount = referralSettlement.SettlementAmount,
            SettlementNumber = referralSettlement.SettlementNumber,
            PaymentState = referralSettlement.PaymentState,
            PaymentMethodId = referralSettlement.PaymentMethodId,
            CreatorUserId = CurrentUser.Id,
        });

        return ObjectMapper.Map<ReferralSettlement, ReferralSettlementDto>(referralSettlement);
    }
}
