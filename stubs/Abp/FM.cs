// Stand-in for the finance module Zaltavan.FM (fiscal years, payment methods, charge items over their own tables)
// and Zaltavan.Core's CommonHelper.
using System;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace Zaltavan.FM.FiscalYears
{
    public class FiscalYear : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }
        public virtual string Name { get; set; }
        public virtual string Code { get; set; }
        public virtual DateTime StartDate { get; set; }
        public virtual DateTime EndDate { get; set; }
    }

    public class FiscalYearDto : EntityDto<Guid>
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class GetFiscalYearsInput : PagedAndSortedResultRequestDto
    {
        public string FilterText { get; set; }
    }

    public interface IFiscalYearsAppService
    {
        Task<FiscalYearDto> GetAsync(Guid id);
        Task<PagedResultDto<FiscalYearDto>> GetListAsync(GetFiscalYearsInput input);
    }

    public class FiscalYearsAppService : IFiscalYearsAppService, ITransientDependency
    {
        private readonly IRepository<FiscalYear, Guid> _fiscalYearRepository;

        public FiscalYearsAppService(IRepository<FiscalYear, Guid> fiscalYearRepository)
        {
            _fiscalYearRepository = fiscalYearRepository;
        }

        public async Task<FiscalYearDto> GetAsync(Guid id) => ToDto(await _fiscalYearRepository.GetAsync(id));

        public async Task<PagedResultDto<FiscalYearDto>> GetListAsync(GetFiscalYearsInput input)
        {
            var query = (await _fiscalYearRepository.GetQueryableAsync())
                .WhereIf(!string.IsNullOrWhiteSpace(input.FilterText), x => x.Name.Contains(input.FilterText) || x.Code.Contains(input.FilterText));
            var items = await query.OrderBy(input.Sorting ?? "StartDate desc").PageBy(input.SkipCount, input.MaxResultCount).ToListAsync();
            return new PagedResultDto<FiscalYearDto>(await query.LongCountAsync(), items.Select(ToDto).ToList());
        }

        private static FiscalYearDto ToDto(FiscalYear x) => new() { Id = x.Id, Name = x.Name, Code = x.Code, StartDate = x.StartDate, EndDate = x.EndDate };
    }
}

namespace Zaltavan.FM.Payments
{
    public enum PaymentStatus
    {
        UnPaid,
        Paid
    }

    public class PaymentMethod : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }
        public virtual string Name { get; set; }
        public virtual int DisplayOrder { get; set; }
    }

    public class PaymentMethodDto : EntityDto<Guid>
    {
        public string Name { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class GetPaymentMethodsInput : PagedAndSortedResultRequestDto
    {
    }

    public interface IPaymentMethodAppService
    {
        Task<PaymentMethodDto> GetAsync(Guid id);
        Task<PagedResultDto<PaymentMethodDto>> GetListAsync(GetPaymentMethodsInput input);
    }

    public class PaymentMethodAppService : IPaymentMethodAppService, ITransientDependency
    {
        private readonly IRepository<PaymentMethod, Guid> _paymentMethodRepository;

        public PaymentMethodAppService(IRepository<PaymentMethod, Guid> paymentMethodRepository)
        {
            _paymentMethodRepository = paymentMethodRepository;
        }

        public async Task<PaymentMethodDto> GetAsync(Guid id) => ToDto(await _paymentMethodRepository.GetAsync(id));

        public async Task<PagedResultDto<PaymentMethodDto>> GetListAsync(GetPaymentMethodsInput input)
        {
            var query = await _paymentMethodRepository.GetQueryableAsync();
            var items = await query.OrderBy(input.Sorting ?? "DisplayOrder").PageBy(input.SkipCount, input.MaxResultCount).ToListAsync();
            return new PagedResultDto<PaymentMethodDto>(await query.LongCountAsync(), items.Select(ToDto).ToList());
        }

        private static PaymentMethodDto ToDto(PaymentMethod x) => new() { Id = x.Id, Name = x.Name, DisplayOrder = x.DisplayOrder };
    }
}

namespace Zaltavan.FM.Charges
{
    public class ChargeItem : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; set; }
        public virtual string TransactionNumber { get; set; }
        public virtual string SerialNumber { get; set; }
        public virtual string Description { get; set; }
        public virtual Guid? PaymentMethodId { get; set; }
    }

    public class ChargeItemDto : EntityDto<Guid>
    {
        public string SerialNumber { get; set; }
        public string Description { get; set; }
        public Guid? PaymentMethodId { get; set; }
        public DateTime CreationTime { get; set; }
    }

    public interface IChargeItemAppService
    {
        Task<ChargeItemDto> GetByTransactionNumberAsync(string transactionNumber);
    }

    public class ChargeItemAppService : IChargeItemAppService, ITransientDependency
    {
        private readonly IRepository<ChargeItem, Guid> _chargeItemRepository;

        public ChargeItemAppService(IRepository<ChargeItem, Guid> chargeItemRepository)
        {
            _chargeItemRepository = chargeItemRepository;
        }

        public async Task<ChargeItemDto> GetByTransactionNumberAsync(string transactionNumber)
        {
            var item = await _chargeItemRepository.FirstOrDefaultAsync(x => x.TransactionNumber == transactionNumber);
            return item == null ? null : new ChargeItemDto
            {
                Id = item.Id, SerialNumber = item.SerialNumber, Description = item.Description, PaymentMethodId = item.PaymentMethodId, CreationTime = item.CreationTime
            };
        }
    }
}

namespace Zaltavan.Core
{
    public static class CommonHelper
    {
        public static string FillZero(int value, int width) => value.ToString().PadLeft(width, '0');
    }
}
