/*
 * Configures the dashboard site's host. ConfigureServices registers the database context, with its
 * provider chosen by LicenseManager.IsSQLite, along with Identity over that context, Razor Pages
 * and the licence, formula and query-engine services. Configure then builds the pipeline in order:
 * error handling, static files, routing, authentication and authorization, schema and role setup,
 * and finally the page endpoints.
 */
using SelmeTix.AuthManager;
using SelmeTix.Data;
using SelmeTix.Data.Identity;
using SelmeTix.Database;
using SelmeTix.Engine;
using SelmeTix.Engine.Engines;
using SelmeTix.Formula;
using SelmeTix.LicenseCore;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace SelmeTix.WebClient
{
    /// <summary>
    /// Registers services and builds the request pipeline for the dashboard site. It uses the same
    /// database as the admin site.
    /// </summary>
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        public void ConfigureServices(IServiceCollection services)
        {
            services.AddDbContext<AppDbContext>(options =>
            {
                // The lambda runs whenever a context's options are built, so the connection string
                // is read and passed through ParsePath for each new context.
                var connection = Configuration.GetConnectionString("DefaultConnection").ParsePath();
                if (LicenseManager.IsSQLite)
                    options.UseSqlite(connection);
                else
                    options.UseSqlServer(connection);
            });

            // Signs in by the cookie paths /Account/Login and /Account/AccessDenied of this site.
            services.AddIdentity<AppUser, IdentityRole>()
                .AddEntityFrameworkStores<AppDbContext>();

            services.AddRazorPages();

            services.AddHttpContextAccessor();
            services.AddTransient<IUserService, UserService>();
            services.AddScoped<DashboardRightService>();
            services.AddScoped<AuthManagerService>();

            // The licence configuration and the manager are singletons, shared by every request
            // for the life of the process.
            services.AddSingleton<ILicenseConfiguration, ExtraLicenseConfiguration>();
            services.AddSingleton<LicenseManager>();

            services.AddTransient<IFormulaService, FormulaService>();
            services.AddSingleton<IAiDb, AiDb>();
            services.AddSingleton<IQueryEngineCache, QueryEngineCache>();
            // A new QueryEngine is made on each resolve, while the cache and IAiDb above are
            // single process-wide instances.
            services.AddTransient<IQueryEngine, QueryEngine>();
        }

        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, IServiceProvider serviceProvider)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }
            else
            {
                app.UseExceptionHandler("/Error");
            }

            app.UseStaticFiles();
            app.UseRouting();

            // Authentication and authorization sit between UseRouting and UseEndpoints so they can
            // see the selected endpoint's metadata before a page runs.
            app.UseAuthentication();
            app.UseAuthorization();

            // Either site may start first, so both make the schema and the built-in roles.
            using (var scope = serviceProvider.CreateScope())
            {
                // The scope lets the scoped AppDbContext be resolved outside a request, and it is
                // disposed when the block ends; Wait blocks startup until the roles exist.
                scope.ServiceProvider.GetRequiredService<AppDbContext>().Database.EnsureCreated();
                RoleManager.CreateRoles(scope.ServiceProvider).Wait();
            }

            app.UseEndpoints(endpoints =>
            {
                endpoints.MapRazorPages();
            });
        }
    }
}
