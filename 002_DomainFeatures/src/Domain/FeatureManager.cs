/*
 * Wires up the web app's services at startup, with AddApiDomain as the entry point: it loads stage
 * configuration, binds settings, adds a CORS policy, then calls AddAuth, AddConfiguredDbContext
 * and AddServices in that order. AddAuth sets JWT bearer validation from the bound Auth settings,
 * makes an authenticated user the default requirement, and adds per-IP rate limits, SignalR and
 * the global duplicate-key filter. The 401, 403 and 429 paths all write through WriteErrorAsync,
 * so clients get the same Result JSON shape. The database context uses MySQL with no-tracking
 * queries and the audit interceptor.
 */
using System;
using System.Security.Claims;
using System.Threading.RateLimiting;
using System.Threading.Tasks;
using Database.AppDbContextModels;
using Domain.Features.AuthFeatures;
using Domain.Features.ExpenseFeatures.AccountsReceivableFeatures;
using Domain.Features.ExpenseFeatures.ExpenseRecordFeatures;
using Domain.Features.ExpenseFeatures.ExpenseTypeFeatures;
using Domain.Features.InventoryFeatures.FinishedGoodsProductionFeatures;
using Domain.Features.InventoryFeatures.ProductStockBalanceFeatures;
using Domain.Features.InventoryFeatures.RawMaterialIssueFeatures;
using Domain.Features.InventoryFeatures.RmAdjustmentFeatures;
using Domain.Features.InventoryFeatures.RmPurchaseFeatures;
using Domain.Features.InventoryFeatures.RmPurchaseReceiptFeatures;
using Domain.Features.InventoryFeatures.RmStockBalanceFeatures;
using Domain.Features.MasterSetupFeatures.AgentSetupFeatures;
using Domain.Features.MasterSetupFeatures.CategoryFeatures;
using Domain.Features.MasterSetupFeatures.ExchangeRateFeatures;
using Domain.Features.MasterSetupFeatures.NrcFeatures;
using Domain.Features.MasterSetupFeatures.PositionFeatures;
using Domain.Features.MasterSetupFeatures.ProductUnitFeatures;
using Domain.Features.MasterSetupFeatures.RawMaterialFeatures;
using Domain.Features.MasterSetupFeatures.PurifiedWaterProductFeatures;
using Domain.Features.MasterSetupFeatures.PricingTermFeatures;
using Domain.Features.MasterSetupFeatures.SupplierFeatures;
using Domain.Features.MasterSetupFeatures.TownshipListFeatures;
using Domain.Features.SalesFeatures.SaleInvoiceFeatures;
using Domain.Features.SerialTrackerFeatures;
using Domain.Features.StaffPayrollFeatures.AttendanceBonusSettingFeatures;
using Domain.Features.StaffPayrollFeatures.SalaryPayoutFeatures;
using Domain.Features.StaffPayrollFeatures.StaffAttendanceFeatures;
using Domain.Features.StaffPayrollFeatures.StaffBenefitDeductionFeatures;
using Domain.Features.StaffPayrollFeatures.StaffFeatures;
using Domain.Features.StaffPayrollFeatures.StaffJobHistoryFeatures;
using Domain.Features.StaffPayrollFeatures.StaffSalaryAdvanceFeatures;
using Domain.Features.UserProfileFeatures;
using Domain.Filters;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Database.AppDbContextModels;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Shared.Config;
namespace Domain;


public static class FeatureManager
{
    /// <summary>
    /// Registers the feature services as scoped, so each request gets one instance of each, shared
    /// by everything resolved within that request.
    /// </summary>
    public static void AddServices(this WebApplicationBuilder builder)
    {
        // The audit interceptor reads the current user through IHttpContextAccessor, so saves are
        // only stamped when this accessor is registered.
        builder.Services.AddHttpContextAccessor();

        // Supplies the IOptions<AuthSettingModel> that the JWT bearer setup reads, bound from the
        // "Auth" section of the configuration (Auth:SigningKey, Auth:Issuer, ...).
        builder.Services.Configure<Shared.AuthSettingModel>(builder.Configuration.GetSection("Auth"));
        builder.Services.AddScoped<Shared.Base.IBaseService, Shared.Base.BaseService>();

        builder.Services.AddScoped<ITokenService, TokenService>();
        builder.Services.AddScoped<IAuthService, AuthService>();
        builder.Services.AddScoped<IUserProfileService, UserProfileService>();
        builder.Services.AddScoped<ISerialTrackerService, SerialTrackerService>();

        builder.Services.AddScoped<ICategoryService, CategoryService>();
        builder.Services.AddScoped<IPositionService, PositionService>();
        builder.Services.AddScoped<INrcService, NrcService>();
        builder.Services.AddScoped<IExchangeRateService, ExchangeRateService>();
        builder.Services.AddScoped<IPurifiedWaterProductService, PurifiedWaterProductService>();
        builder.Services.AddScoped<IProductUnitService, ProductUnitService>();
        builder.Services.AddScoped<ITownshipListService, TownshipListService>();
        builder.Services.AddScoped<IRawMaterialService, RawMaterialService>();
        builder.Services.AddScoped<IPricingTermService, PricingTermService>();
        builder.Services.AddScoped<IAttendanceBonusSettingService, AttendanceBonusSettingService>();
        builder.Services.AddScoped<IStaffLookupService, StaffLookupService>();
        builder.Services.AddScoped<IStaffService, StaffService>();
        builder.Services.AddScoped<IStaffJobHistoryService, StaffJobHistoryService>();
        builder.Services.AddScoped<IStaffSalaryAdvanceService, StaffSalaryAdvanceService>();
        builder.Services.AddScoped<IStaffAttendanceService, StaffAttendanceService>();
        builder.Services.AddScoped<IStaffBenefitDeductionService, StaffBenefitDeductionService>();
        builder.Services.AddScoped<IStaffJobHistoryService, StaffJobHistoryService>();
        builder.Services.AddScoped<ISalaryPayoutService, SalaryPayoutService>();
        builder.Services.AddScoped<IRmStockLedgerService, RmStockLedgerService>();
        builder.Services.AddScoped<IRmStockBalanceService, RmStockBalanceService>();
        builder.Services.AddScoped<IProductStockBalanceService, ProductStockBalanceService>();
        builder.Services.AddScoped<IAgentSetupService, AgentSetupService>();
        builder.Services.AddScoped<ISupplierService, SupplierService>();
        builder.Services.AddScoped<IRmPurchaseService, RmPurchaseService>();
        builder.Services.AddScoped<IRmPurchaseReceiptService, RmPurchaseReceiptService>();
        builder.Services.AddScoped<IRawMaterialIssueService, RawMaterialIssueService>();
        builder.Services.AddScoped<IRmAdjustmentService, RmAdjustmentService>();
        builder.Services.AddScoped<IFinishedGoodsProductionService, FinishedGoodsProductionService>();
        builder.Services.AddScoped<IAccountsReceivableService, AccountsReceivableService>();
        builder.Services.AddScoped<IExpenseTypeService, ExpenseTypeService>();
        builder.Services.AddScoped<ISaleInvoiceService, SaleInvoiceService>();
        builder.Services.AddScoped<IExpenseRecordService, ExpenseRecordService>();
    }

    /// <summary>
    /// AddStageConfig runs before any configuration value is read in this method, so the CORS
    /// origin and the connection string are read after it.
    /// </summary>
    public static void AddApiDomain(this WebApplicationBuilder builder)
    {
        builder.AddStageConfig();
        // Both bindings target the same options type and run in registration order, so a property
        // present in both the root and the CustomSetting section ends with the section's value.
        builder.Services.Configure<Shared.CustomSettingModel>(builder.Configuration);
        builder.Services.Configure<Shared.CustomSettingModel>(builder.Configuration.GetSection("CustomSetting"));
        builder.Services.AddCors(options =>
        {
            options.AddPolicy("AllowClient", p =>
            {
                // The allowed origin comes from a single configuration key; AllowCredentials needs
                // a named origin like this because ASP.NET Core rejects credentials combined with
                // any-origin.
                p.WithOrigins(builder.Configuration.GetSection("SingnalRFrontendUrl").Value!)
                 .AllowAnyHeader()
                 .AllowAnyMethod()
                 .AllowCredentials();
            });
        });
        
         builder.AddAuth();
        // The enum name becomes the configuration key, so this reads
        // builder.Configuration["DbConnection"] as a top-level key rather than from
        // ConnectionStrings.
        builder.AddConfiguredDbContext<Database.AppDbContextModels.AppDbContext>(FeatureManager.EnumDbConnectionStringType.DbConnection);
        builder.AddServices();

    }

    /// <summary>
    /// Registering options here is deferred work: the JWT configure lambda only runs when the
    /// "Bearer" options are first built, by which time AddServices has bound the Auth settings, so
    /// call order within AddApiDomain does not matter for it.
    /// </summary>
    public static WebApplicationBuilder AddAuth(this WebApplicationBuilder builder)
    {


        // AddJwtBearer is given no settings itself; they come from the named options below, whose
        // name must match the "Bearer" scheme.
        builder.Services.AddAuthentication("Bearer")
                .AddJwtBearer();

        builder.Services.AddOptions<JwtBearerOptions>("Bearer").Configure<Microsoft.Extensions.Options.IOptions<Shared.AuthSettingModel>>((options, authSetting) =>
        {
            var authSettingValue = authSetting.Value;
            // Keeps claim types as they appear in the token (for example "sub" stays "sub")
            // instead of mapping them to the long ClaimTypes URIs.
            options.MapInboundClaims = false;
            // The signing key is base64-decoded when the options are first built, so a SigningKey
            // that is not valid base64 throws then rather than at startup. Only HS256 is accepted,
            // and a token stays valid up to 30 seconds past its expiry.
            options.TokenValidationParameters = new Microsoft.IdentityModel.Tokens.TokenValidationParameters()
            {
                ValidateIssuer = true,
                ValidateAudience = true,
                ValidateLifetime = true,
                ValidateIssuerSigningKey = true,
                ValidIssuer = authSettingValue.Issuer,
                ValidAudience = authSettingValue.Audience,
                IssuerSigningKey = new Microsoft.IdentityModel.Tokens.SymmetricSecurityKey(Convert.FromBase64String(authSettingValue.SigningKey)),
                ValidAlgorithms = new[] { "HS256" },
                ClockSkew = TimeSpan.FromSeconds(30)
            };
            options.Events = new JwtBearerEvents
            {
                OnChallenge = context =>
                {
                    // Suppresses the handler's default challenge so only the JSON body below is
                    // written.
                    context.HandleResponse();
                    // An expired token gets a distinct message; a missing or otherwise invalid
                    // token falls to the generic one.
                    var errorMessage = context.AuthenticateFailure is Microsoft.IdentityModel.Tokens.SecurityTokenExpiredException
                        ? "Session expired. Please log in again."
                        : "Please log in.";
                    // The default challenge that would set this header was skipped above, so it is
                    // set by hand.
                    context.Response.Headers.WWWAuthenticate = "Bearer";
                    return WriteErrorAsync(context.Response, StatusCodes.Status401Unauthorized,
                        Shared.Result<object>.UnauthorizedError(errorMessage, null));
                },
                OnForbidden = context => WriteErrorAsync(context.Response, StatusCodes.Status403Forbidden,
                    Shared.Result<object>.ForbiddenError("You don't have permission to do this.", null))
            };

        });


        builder.Services.AddAuthorization(options =>
        {
            // The fallback policy applies to endpoints that carry no authorization metadata, so
            // every endpoint needs a signed-in user unless it is marked to allow anonymous access.
            options.FallbackPolicy = new AuthorizationPolicyBuilder()
                .RequireAuthenticatedUser()
                .Build();
        });

        // Adds only named policies; an endpoint is limited only when it opts into "auth-login" or
        // "auth-refresh".
        builder.AddAuthRateLimits();

        builder.Services.AddSignalR();

        builder.Services.Configure<Microsoft.AspNetCore.Mvc.ApiBehaviorOptions>(options =>
        {
            // Invalid model state no longer produces an automatic 400, so actions must check
            // ModelState themselves.
            options.SuppressModelStateInvalidFilter = true;
        });

        // Added to DI only, not to the global filter list, so it applies only where an endpoint
        // asks for it.
        builder.Services.AddScoped<Shared.DecryptRequestFilter>();
        builder.Services.Configure<Microsoft.AspNetCore.Mvc.MvcOptions>(options =>
        {
            // Added by type, so DI builds the filter with its options monitor and logger for each
            // use.
            options.Filters.Add<DuplicateKeyExceptionFilter>();
        });

        return builder;

    }

    public static WebApplicationBuilder AddAuthRateLimits(this WebApplicationBuilder builder)
    {
        builder.Services.AddRateLimiter(options =>
        {
            // Login allows 10 requests and refresh 30 per minute, counted per client IP.
            options.AddPolicy("auth-login", httpContext => PerIpLimit(httpContext, permitsPerMinute: 10));
            options.AddPolicy("auth-refresh", httpContext => PerIpLimit(httpContext, permitsPerMinute: 30));
            options.OnRejected = (context, cancellationToken) =>
            {
                if (context.Lease.TryGetMetadata(MetadataName.RetryAfter, out var retryAfter))
                {
                    // The cast drops fractional seconds, so a wait of 42.7 seconds is sent as
                    // "42".
                    context.HttpContext.Response.Headers.RetryAfter = ((int)retryAfter.TotalSeconds).ToString();
                }
                return new ValueTask(WriteErrorAsync(context.HttpContext.Response, StatusCodes.Status429TooManyRequests,
                    Shared.Result<object>.Error("Too many attempts. Please wait a minute and try again.", null)));
            };
        });

        return builder;
    }

    /// <summary>
    /// Each IP gets its own fixed one-minute window; requests with no remote address all share the
    /// "unknown" bucket. A queue limit of 0 rejects excess requests at once instead of holding
    /// them.
    /// </summary>
    private static System.Threading.RateLimiting.RateLimitPartition<string> PerIpLimit(HttpContext httpContext, int permitsPerMinute)
    {
        return RateLimitPartition.GetFixedWindowLimiter(
            httpContext.Connection.RemoteIpAddress?.ToString() ?? "unknown",
            _ => new FixedWindowRateLimiterOptions
            {
                PermitLimit = permitsPerMinute,
                Window = TimeSpan.FromMinutes(1),
                QueueLimit = 0
            });
    }

    private static Task WriteErrorAsync(HttpResponse response, int statusCode, Shared.Result<object> result)
    {
        // The status is set before writing because the headers are sent once the body starts.
        response.StatusCode = statusCode;
        return response.WriteAsJsonAsync(result);
    }

    public static WebApplicationBuilder AddConfiguredDbContext<TContext>(this WebApplicationBuilder builder, EnumDbConnectionStringType dbConnectionStringType)
        where TContext : Microsoft.EntityFrameworkCore.DbContext
    {
        // A missing or empty value throws here, stopping startup before any request runs.
        var connectionString = builder.Configuration[dbConnectionStringType.ToString()];
        if (string.IsNullOrEmpty(connectionString))
        {
            throw new InvalidOperationException($"Connection string '{dbConnectionStringType}' not found in configuration.");
        }

        // A single interceptor instance is shared by all contexts; it can still see each request's
        // user because IHttpContextAccessor resolves the current request's context per call.
        builder.Services.AddSingleton<Interceptors.AuditUserInterceptor>();

        // The server version is parsed from a fixed string rather than detected from the server.
        // Queries default to no tracking, so entities read through this context must be attached
        // before their changes are saved.
        builder.Services.AddDbContext<TContext>((serviceProvider, options) =>
            options
                .UseMySql(connectionString, Microsoft.EntityFrameworkCore.ServerVersion.Parse("8.0.46-mysql"))
                .UseQueryTrackingBehavior(Microsoft.EntityFrameworkCore.QueryTrackingBehavior.NoTracking)
                .AddInterceptors(serviceProvider.GetRequiredService<Interceptors.AuditUserInterceptor>()),
            Microsoft.Extensions.DependencyInjection.ServiceLifetime.Scoped);

        return builder;
    }

    /// <summary>
    /// Member names are used verbatim as configuration keys, so renaming one changes which key
    /// AddConfiguredDbContext reads.
    /// </summary>
    public enum EnumDbConnectionStringType
    {
        None,
        DbConnection,
        LogDbConnection
    }
}
