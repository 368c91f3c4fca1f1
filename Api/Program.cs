using Database.AppDbContextModels;
using Domain;

// The API host: FeatureManager.AddApiDomain registers settings, CORS, JWT auth, rate limits, the
// DbContext and the services; controllers live in the Domain assembly.
var builder = WebApplication.CreateBuilder(args);
builder.AddApiDomain();
builder.Services.AddControllers().AddApplicationPart(typeof(FeatureManager).Assembly);

var app = builder.Build();

// Creates the schema (and the NRC reference rows) on a database that has no tables yet.
using (var scope = app.Services.CreateScope())
{
    await scope.ServiceProvider.GetRequiredService<AppDbContext>().CreateSchemaAsync();
}

app.UseRouting();
app.UseCors("AllowClient");
app.UseAuthentication();
app.UseAuthorization();
app.UseRateLimiter();
app.MapControllers();
app.Run();

public partial class Program { }
