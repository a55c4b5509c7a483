/*
 * Serves pay items: filtered paged lists, single reads, salary and pay unit lookups for pickers,
 * and create, update and delete. Create and update store amounts as negative when the linked pay
 * structure pay unit is a deduction. Whenever the item belongs to a salary, each write publishes a
 * distributed event with the item's signed amounts, the salary id and that salary's pay structure
 * id. Update and delete save pending changes before publishing. Create also appends the item to
 * the end of its salary's display order when none is given.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Zaltavan.School.Shared;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.EventBus.Distributed;
using Volo.Abp.Validation;
using Zaltavan.School.Salaries;
using Zaltavan.School.Permissions;
namespace Zaltavan.School.Salaries;

/// <summary>
/// Disabling the remote service keeps ABP from exposing this class as an automatic HTTP API. The
/// class-level permission guards the reads; each write adds its own.
/// </summary>
[RemoteService(IsEnabled = false)]
[Authorize(SchoolPermissions.PayItems.Default)]
public class PayItemAppService : ApplicationService, IPayItemAppService
{
    private readonly IPayItemRepository _payItemRepository;
    private readonly IRepository<Salary, Guid> _salaryRepository;
    private readonly IRepository<PayUnit, Guid> _payUnitRepository;
    /// <summary>
    /// Read only to check the IsDeduction flag of the item's pay structure pay unit.
    /// </summary>
    private readonly IPayStructurePayUnitRepository _payStructurePayUnitRepository;
    /// <summary>
    /// Carries the created, updated and removed events that other handlers use to follow a salary's
    /// items.
    /// </summary>
    private readonly IDistributedEventBus _distributedEventBus;

    public PayItemAppService(
        IPayItemRepository payItemRepository,
        IRepository<Salary, Guid> salaryRepository,
        IRepository<PayUnit, Guid> payUnitRepository,
        IPayStructurePayUnitRepository payStructurePayUnitRepository,
        IDistributedEventBus distributedEventBus)
    {
        _payItemRepository = payItemRepository;
        _salaryRepository = salaryRepository;
        _payUnitRepository = payUnitRepository;
        _payStructurePayUnitRepository = payStructurePayUnitRepository;
        _distributedEventBus = distributedEventBus;
    }

    public virtual async Task<PagedResultDto<PayItemWithNavigationPropertiesDto>> GetListAsync(GetPayItemsInput input)
    {
        // The count and the page take the same filters, so TotalCount counts every match while
        // Items holds one page of them.
        var totalCount = await _payItemRepository.GetCountAsync(
            input.FilterText,
            input.Name,
            input.BaseAmountMin,
            input.BaseAmountMax,
            input.FactorMin,
            input.FactorMax,
            input.DueMin,
            input.DueMax,
            input.ActualPaidMin,
            input.ActualPaidMax,
            input.DisplayOrderMin,
            input.DisplayOrderMax,
            input.SalaryId,
            input.PayUnitId);
        
        var list = await _payItemRepository.GetListWithNavigationPropertiesAsync(
            input.FilterText,
            input.Name,
            input.BaseAmountMin,
            input.BaseAmountMax,
            input.FactorMin,
            input.FactorMax,
            input.DueMin,
            input.DueMax,
            input.ActualPaidMin,
            input.ActualPaidMax,
            input.DisplayOrderMin,
            input.DisplayOrderMax,
            input.SalaryId,
            input.PayUnitId,
            input.Sorting,
            input.MaxResultCount,
            input.SkipCount);
        
        return new PagedResultDto<PayItemWithNavigationPropertiesDto>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<PayItemWithNavigationProperties>, List<PayItemWithNavigationPropertiesDto>>(list)
        };
    }

    public virtual async Task<PayItemWithNavigationPropertiesDto> GetWithNavigationPropertiesAsync(Guid id)
    {
        return ObjectMapper.Map<PayItemWithNavigationProperties, PayItemWithNavigationPropertiesDto>
            (await _payItemRepository.GetWithNavigationPropertiesAsync(id));
    }

    public virtual async Task<PayItemDto> GetAsync(Guid id)
    {
        return ObjectMapper.Map<PayItem, PayItemDto>(await _payItemRepository.GetAsync(id));
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetSalaryLookupAsync(LookupRequestDto input)
    {
        // A blank or whitespace filter returns every salary; otherwise names are matched by
        // substring, and rows with a null name are left out.
        var query = (await _salaryRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter), x => x.Name != null && x.Name.Contains(input.Filter!));

        // The page is loaded first, but the count runs on the unpaged query. For example, 45
        // matches with skip 40 and max 10 give 5 items and a TotalCount of 45.
        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<Salary>();
        var totalCount = query.Count();

        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<Salary>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    public virtual async Task<PagedResultDto<LookupDto<Guid>>> GetPayUnitLookupAsync(LookupRequestDto input)
    {
        // Same filter, paging and count rules as the salary lookup, applied to pay units.
        var query = (await _payUnitRepository.GetQueryableAsync())
            .WhereIf(!string.IsNullOrWhiteSpace(input.Filter), x => x.Name != null && x.Name.Contains(input.Filter!));

        var lookupData = await query.PageBy(input.SkipCount, input.MaxResultCount).ToDynamicListAsync<PayUnit>();
        var totalCount = query.Count();

        return new PagedResultDto<LookupDto<Guid>>
        {
            TotalCount = totalCount,
            Items = ObjectMapper.Map<List<PayUnit>, List<LookupDto<Guid>>>(lookupData)
        };
    }

    [Authorize(SchoolPermissions.PayItems.Delete)]
    public virtual async Task DeleteAsync(Guid id)
    {
        // The item is loaded before deleting so its SalaryId and TenantId are still there for the
        // event. GetAsync throws when the id does not exist, so nothing is deleted or published.
        var payItem = await _payItemRepository.GetAsync(id);
        await _payItemRepository.DeleteAsync(id);
        await CurrentUnitOfWork.SaveChangesAsync();
        // An item with no salary is deleted without any event.
        if (payItem.SalaryId.HasValue)
        {
            // The salary is read only to put its PayStructureId on the event.
            var salary = await _salaryRepository.GetAsync(payItem.SalaryId.Value);
            await _distributedEventBus.PublishAsync(new PayItemRemovedEto
                {
                    TenantId = payItem.TenantId,
                    PayItemId = payItem.Id,
                    SalaryId = payItem.SalaryId.Value,
                    PayStructureId = salary.PayStructureId
                }
            );
        }
    }

    [Authorize(SchoolPermissions.PayItems.Create)]
    public virtual async Task<PayItemDto> CreateAsync(PayItemCreateDto input)
    {
        var payItem = ObjectMapper.Map<PayItemCreateDto, PayItem>(input);
        // The tenant comes from the current request context, never from the input.
        payItem.TenantId = CurrentTenant.Id;
        // Deduction lines are stored as negative amounts, as on update.
        if (payItem.PayStructurePayUnitId.HasValue && (await _payStructurePayUnitRepository.GetAsync(payItem.PayStructurePayUnitId.Value)).IsDeduction)
        {
            payItem.Due = -Math.Abs(payItem.Due);
            payItem.ActualPaid = -Math.Abs(payItem.ActualPaid);
        }
        // Sign handling happens before insert, so the stored row and the event carry the same
        // signed amounts.
        payItem = await _payItemRepository.InsertAsync(payItem);

        if (payItem.SalaryId.HasValue)
        {
            var salary = await _salaryRepository.GetAsync(payItem.SalaryId.Value);
            // A DisplayOrder of 0 means append. If the salary's items are ordered 1, 2 and 5, the
            // new item gets 6; if no items are found it stays 0.
            if (payItem.DisplayOrder == 0)
            {
                var payItems = await AsyncExecuter.ToListAsync((await _payItemRepository.GetQueryableAsync()).Where(x => x.SalaryId == salary.Id).OrderByDescending(x => x.DisplayOrder));
                if (payItems.Count > 0)
                {
                    payItem.DisplayOrder = payItems.First().DisplayOrder + 1;
                }
                // Persists the new order, and also runs when the order stays 0.
                await _payItemRepository.UpdateAsync(payItem);
            }
            
            // The event is published only for items tied to a salary, and it carries the amounts
            // after any negation.
            await _distributedEventBus.PublishAsync(new PayItemCreatedEto
                {
                    TenantId = payItem.TenantId,
                    PayItemId = payItem.Id,
                    Due = payItem.Due,
                    ActualPaid = payItem.ActualPaid,
                    SalaryId = payItem.SalaryId.Value,
                    PayStructureId = salary.PayStructureId
                }
            );
        }

        return ObjectMapper.Map<PayItem, PayItemDto>(payItem);
    }

    [Authorize(SchoolPermissions.PayItems.Edit)]
    public virtual async Task<PayItemDto> UpdateAsync(Guid id, PayItemUpdateDto input)
    {
        var payItem = await _payItemRepository.GetAsync(id);
        // Maps the input onto the loaded entity, so the SalaryId and PayStructurePayUnitId read
        // below already include the input's changes.
        ObjectMapper.Map(input, payItem);

        // Stays null when the item has no salary. It is used only on the event.
        Guid? payStructureId = null;
        if (payItem.SalaryId.HasValue)
        {
            var salary = await _salaryRepository.GetAsync(payItem.SalaryId.Value);
            payStructureId = salary.PayStructureId;
        }
        
        if (payItem.PayStructurePayUnitId.HasValue)
        {
            var payStructurePayUnit =
                await _payStructurePayUnitRepository.GetAsync(payItem.PayStructurePayUnitId.Value);
            if (payStructurePayUnit.IsDeduction)
            {
                // Math.Abs before negating makes this idempotent: 150 and -150 both become -150.
                payItem.Due = -Math.Abs(payItem.Due);
                payItem.ActualPaid = -Math.Abs(payItem.ActualPaid);
            }
        }

        payItem = await _payItemRepository.UpdateAsync(payItem);
        
        // Saving here makes the change persist before the event is published.
        await CurrentUnitOfWork.SaveChangesAsync();

        if (payItem.SalaryId.HasValue)
        {
            await _distributedEventBus.PublishAsync(new PayItemUpdatedEto
                {
                    TenantId = payItem.TenantId,
                    PayItemId = payItem.Id,
                    Due = payItem.Due,
                    ActualPaid = payItem.ActualPaid,
                    SalaryId = payItem.SalaryId.Value,
                    PayStructureId = payStructureId
                }
            );
        }
        return ObjectMapper.Map<PayItem, PayItemDto>(payItem);
    }
}
