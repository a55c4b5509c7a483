// Stand-in for the sign-in server: HTTP Basic credentials checked against the user's stored password hash;
// the signed-in principal is what CurrentUser, CurrentTenant and the permission checker read.
using System;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Identity;
using Volo.Abp.Security.Claims;
using IdentityUser = Volo.Abp.Identity.IdentityUser;

namespace Volo.Abp.AspNetCore.Authentication
{
    public class BasicAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public const string SchemeName = "Basic";

        public BasicAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            if (!AuthenticationHeaderValue.TryParse(Request.Headers.Authorization, out var header) || header.Scheme != SchemeName || header.Parameter == null)
            {
                return AuthenticateResult.NoResult();
            }

            var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Parameter)).Split(':', 2);
            var users = await Context.RequestServices.GetRequiredService<IRepository<IdentityUser, Guid>>().GetQueryableAsync();
            var user = await users.IgnoreQueryFilters().FirstOrDefaultAsync(u => u.UserName == credentials[0] && !u.IsDeleted);
            if (user == null || credentials.Length < 2 ||
                Context.RequestServices.GetRequiredService<IdentityUserManager>().VerifyPassword(user, credentials[1]) == PasswordVerificationResult.Failed)
            {
                return AuthenticateResult.Fail("Invalid user name or password.");
            }

            // No tenantname claim is issued, so CurrentTenant.Name stays null here even for a
            // tenant user.
            var claims = new[] { new Claim(ClaimTypes.NameIdentifier, user.Id.ToString()), new Claim(ClaimTypes.Name, user.UserName) }
                .Concat(user.TenantId.HasValue ? [new Claim(AbpClaimTypes.TenantId, user.TenantId.ToString())] : []);
            return AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(new ClaimsIdentity(claims, SchemeName)), SchemeName));
        }
    }

    [Dependency(ReplaceServices = true)]
    public class HttpContextCurrentPrincipalAccessor : ThreadCurrentPrincipalAccessor
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public HttpContextCurrentPrincipalAccessor(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public override ClaimsPrincipal Principal => _httpContextAccessor.HttpContext?.User ?? base.Principal;
    }
}
