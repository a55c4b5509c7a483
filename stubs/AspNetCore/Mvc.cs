// Stand-in for Volo.Abp.AspNetCore.Mvc: the controller base, the binding convention (POST/PUT take complex
// parameters from the JSON body, GET/DELETE from the query string), IRemoteStreamContent in (multipart file) and
// out (file response), the unit of work per request, input validation and the error filter.
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Volo.Abp.Application;
using Volo.Abp.AspNetCore.Authentication;
using Volo.Abp.Authorization;
using Volo.Abp.Content;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities;
using Volo.Abp.Modularity;
using Volo.Abp.Uow;

namespace Volo.Abp.AspNetCore.Mvc
{
    /// <summary>
    /// Empty and derived from ControllerBase, unlike ABP's AbpController, which derives from
    /// Controller and exposes services such as CurrentUser, ObjectMapper and localization.
    /// </summary>
    public abstract class AbpController : ControllerBase
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ControllerNameAttribute : Attribute
    {
        public string Name { get; }

        public ControllerNameAttribute(string name)
        {
            Name = name;
        }
    }

    [DependsOn(typeof(AbpDddApplicationModule))]
    public class AbpAspNetCoreMvcModule : AbpModule
    {
        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            context.Services.AddHttpContextAccessor();
            context.Services.AddControllers(options =>
            {
                options.Filters.Add<AbpExceptionFilter>();
                options.Filters.Add<AbpActionFilter>();
                options.Conventions.Add(new AbpBindingConvention());
                options.ModelBinderProviders.Insert(0, new RemoteStreamContentModelBinderProvider());
            });
            context.Services.AddAuthentication(BasicAuthenticationHandler.SchemeName)
                .AddScheme<AuthenticationSchemeOptions, BasicAuthenticationHandler>(BasicAuthenticationHandler.SchemeName, null);
        }
    }

    public class AbpBindingConvention : IApplicationModelConvention
    {
        public void Apply(ApplicationModel application)
        {
            foreach (var action in application.Controllers.SelectMany(c => c.Actions))
            {
                var httpMethods = action.Selectors.SelectMany(s => s.ActionConstraints ?? []).OfType<Microsoft.AspNetCore.Mvc.ActionConstraints.HttpMethodActionConstraint>().SelectMany(c => c.HttpMethods);
                if (!httpMethods.Any(m => m is "POST" or "PUT"))
                {
                    continue;
                }

                foreach (var parameter in action.Parameters.Where(p => p.BindingInfo?.BindingSource == null))
                {
                    var type = parameter.ParameterType;
                    if (!typeof(IRemoteStreamContent).IsAssignableFrom(type) && !TypeDescriptor.GetConverter(type).CanConvertFrom(typeof(string)))
                    {
                        parameter.BindingInfo = new BindingInfo { BindingSource = BindingSource.Body };
                    }
                }
            }
        }
    }

    public class RemoteStreamContentModelBinderProvider : IModelBinderProvider, IModelBinder
    {
        public IModelBinder GetBinder(ModelBinderProviderContext context) =>
            typeof(IRemoteStreamContent).IsAssignableFrom(context.Metadata.ModelType) ? this : null;

        public async Task BindModelAsync(ModelBindingContext bindingContext)
        {
            var request = bindingContext.HttpContext.Request;
            var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
            var file = form?.Files.GetFile(bindingContext.ModelName) ?? form?.Files.FirstOrDefault();
            if (file != null)
            {
                bindingContext.Result = ModelBindingResult.Success(new RemoteStreamContent(file.OpenReadStream(), file.FileName, file.ContentType));
            }
        }
    }

    public class AbpActionFilter : IAsyncActionFilter
    {
        public async Task OnActionExecutionAsync(ActionExecutingContext context, ActionExecutionDelegate next)
        {
            if (!context.ModelState.IsValid)
            {
                var errors = context.ModelState.Where(x => x.Value.Errors.Count > 0)
                    .Select(x => new { message = x.Value.Errors[0].ErrorMessage, members = new[] { x.Key } }).ToArray();
                context.Result = AbpExceptionFilter.Error(400, "Your request is not valid!", null, errors);
                return;
            }

            var executed = await next();
            if (executed.Exception != null && !executed.ExceptionHandled)
            {
                return;
            }

            await context.HttpContext.RequestServices.GetRequiredService<UnitOfWork>().CompleteAsync();
            if (executed.Result is ObjectResult { Value: IRemoteStreamContent content })
            {
                executed.Result = new FileStreamResult(content.GetStream(), content.ContentType ?? "application/octet-stream") { FileDownloadName = content.FileName };
            }
        }
    }

    public class AbpExceptionFilter : IExceptionFilter
    {
        public void OnException(ExceptionContext context)
        {
            var exception = context.Exception;
            // The status depends only on the exception type; ABP also honours IHasHttpStatusCode
            // and codes mapped in AbpExceptionHttpStatusCodeOptions, and answers 400 for
            // validation exceptions and 501 for NotImplementedException.
            var status = exception switch
            {
                AbpAuthorizationException => context.HttpContext.User.Identity?.IsAuthenticated == true ? 403 : 401,
                EntityNotFoundException => 404,
                AbpDbConcurrencyException => 409,
                IBusinessException => 403,
                _ => 500
            };
            if (status == 500)
            {
                context.HttpContext.RequestServices.GetRequiredService<ILogger<AbpExceptionFilter>>().LogError(exception, "Unhandled exception");
            }

            // Error codes are not localized here; ABP turns a business exception's code into a
            // localized message when its namespace is mapped in AbpExceptionLocalizationOptions.
            context.Result = Error(status, status == 500 ? "An internal error occurred during your request!" : exception.Message,
                (exception as BusinessException)?.Details, null, (exception as BusinessException)?.Code);
            context.ExceptionHandled = true;
        }

        public static ObjectResult Error(int status, string message, string details, object validationErrors, string code = null) =>
            new(new { error = new { code, message, details, validationErrors } }) { StatusCode = status };
    }
}
