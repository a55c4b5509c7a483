// Stand-in for Volo.Abp.Identity: the user entity, its DTO and map, and a user manager with the called methods
// (unique user name per tenant, password hashed with ASP.NET Core Identity's PasswordHasher).
using System;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;

namespace Volo.Abp.Identity
{
    public class IdentityUser : FullAuditedAggregateRoot<Guid>, IMultiTenant
    {
        public virtual Guid? TenantId { get; protected set; }
        public virtual string UserName { get; protected internal set; }
        public virtual string Email { get; protected internal set; }
        public virtual string Name { get; set; }
        public virtual string Surname { get; set; }
        public virtual string PhoneNumber { get; protected internal set; }
        public virtual string PasswordHash { get; protected internal set; }

        protected IdentityUser()
        {
        }

        public IdentityUser(Guid id, string userName, string email, Guid? tenantId = null) : base(id)
        {
            UserName = userName;
            Email = email;
            TenantId = tenantId;
        }
    }

    public class IdentityUserDto : EntityDto<Guid>
    {
        public Guid? TenantId { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string Surname { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
    }

    public class AbpIdentityApplicationAutoMapperProfile : Profile
    {
        public AbpIdentityApplicationAutoMapperProfile()
        {
            CreateMap<IdentityUser, IdentityUserDto>();
        }
    }

    public class IdentityUserManager : ITransientDependency
    {
        private readonly IRepository<IdentityUser, Guid> _userRepository;
        private readonly PasswordHasher<IdentityUser> _passwordHasher = new();

        public IdentityUserManager(IRepository<IdentityUser, Guid> userRepository)
        {
            _userRepository = userRepository;
        }

        /// <summary>
        /// No password policy is checked, and the user name is checked only for being unique.
        /// ASP.NET Core's UserManager, which ABP's IdentityUserManager extends, first runs its
        /// password and user validators and returns a failed result if they fail.
        /// </summary>
        public virtual async Task<IdentityResult> CreateAsync(IdentityUser user, string password)
        {
            user.PasswordHash = _passwordHasher.HashPassword(user, password);
            return await CreateAsync(user);
        }

        public virtual async Task<IdentityResult> CreateAsync(IdentityUser user)
        {
            if (await IsUserNameTakenAsync(user))
            {
                return DuplicateUserName(user);
            }

            await _userRepository.InsertAsync(user, autoSave: true);
            return IdentityResult.Success;
        }

        /// <summary>
        /// Adds no role and always succeeds, whereas ABP's IdentityUserManager adds every role
        /// marked as default.
        /// </summary>
        public virtual Task<IdentityResult> AddDefaultRolesAsync(IdentityUser user) => Task.FromResult(IdentityResult.Success);

        public virtual Task<IdentityResult> SetPhoneNumberAsync(IdentityUser user, string phoneNumber)
        {
            user.PhoneNumber = phoneNumber;
            return UpdateAsync(user);
        }

        public virtual Task<IdentityResult> SetUserNameAsync(IdentityUser user, string userName)
        {
            user.UserName = userName;
            return UpdateAsync(user);
        }

        public virtual Task<IdentityResult> SetEmailAsync(IdentityUser user, string email)
        {
            user.Email = email;
            return UpdateAsync(user);
        }

        public virtual async Task<IdentityResult> UpdateAsync(IdentityUser user)
        {
            if (await IsUserNameTakenAsync(user))
            {
                return DuplicateUserName(user);
            }

            await _userRepository.UpdateAsync(user);
            return IdentityResult.Success;
        }

        public virtual PasswordVerificationResult VerifyPassword(IdentityUser user, string password) =>
            user.PasswordHash == null ? PasswordVerificationResult.Failed : _passwordHasher.VerifyHashedPassword(user, user.PasswordHash, password);

        private async Task<bool> IsUserNameTakenAsync(IdentityUser user) =>
            await (await _userRepository.GetQueryableAsync()).AnyAsync(x => x.UserName == user.UserName && x.TenantId == user.TenantId && x.Id != user.Id);

        private static IdentityResult DuplicateUserName(IdentityUser user) =>
            IdentityResult.Failed(new IdentityErrorDescriber().DuplicateUserName(user.UserName));
    }
}

namespace Microsoft.AspNetCore.Identity
{
    public static class AbpIdentityResultExtensions
    {
        public static void CheckErrors(this IdentityResult identityResult)
        {
            if (!identityResult.Succeeded)
            {
                // Throws UserFriendlyException with the joined error descriptions, where ABP's
                // CheckErrors throws AbpIdentityResultException.
                throw new Volo.Abp.UserFriendlyException(string.Join(", ", identityResult.Errors.Select(e => e.Description)));
            }
        }
    }
}
