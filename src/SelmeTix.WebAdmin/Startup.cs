/*
 * Sets up the admin site's services and its request pipeline. The host calls ConfigureServices
 * before Configure, so the ITelegramBotSender passed to Configure comes from the registrations
 * made here. The services pick the database provider from LicenseManager.IsSQLite and keep
 * Identity users and roles in AppDbContext. Notification settings come from built-in values or
 * from configuration, depending on the edition. Configure adds file logging, builds the pipeline
 * in a fixed order, and creates the schema and roles before mapping Razor Pages.
 */
using SelmeTix.Data;
using SelmeTix.Data.Identity;
using SelmeTix.Database;
using SelmeTix.Engine;
using SelmeTix.Engine.Engines;
using SelmeTix.Formula;
using SelmeTix.LicenseCore;
using SelmeTix.WebAdmin.Helpers;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Localization;
using Microsoft.AspNetCore.Mvc.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Ralvelor.ServiceKit.EmailService;
using Ralvelor.ServiceKit.FileLogger;
using System;
using System.Globalization;
using Ralvelor.ServiceKit.TelegramBotService;
using Ralvelor.ServiceKit.TelegramBotService.Configuration;

namespace SelmeTix.WebAdmin
{
      public class Startup
      {
            public Startup(IConfiguration configuration, IHostEnvironment env)
            {
                  Configuration = configuration;
                  _env = env;
            }

            private readonly IHostEnvironment _env;

            public IConfiguration Configuration { get; }

            public void ConfigureServices(IServiceCollection services)
            {
                  // Bound once at startup, and the one object is shared by all requests, so later
                  // edits to the ClientConfiguration section are not seen.
                  services.AddSingleton<IClientConfigurationService>(Configuration.GetSection("ClientConfiguration").Get<DefaultClientConfiguration>());

                  services.AddDbContext<AppDbContext>(options =>
                  {
                        // The lambda runs whenever options are built for a new context, so
                        // LicenseManager.IsSQLite is read each time; both branches use the same
                        // DefaultConnection string.
                        if (LicenseManager.IsSQLite)
                              options.UseSqlite(Configuration.GetConnectionString("DefaultConnection").ParsePath());
                        else
                              options.UseSqlServer(Configuration.GetConnectionString("DefaultConnection").ParsePath());
                  }, ServiceLifetime.Scoped, ServiceLifetime.Scoped);

                  // Pairs with UseMigrationsEndPoint in Configure, which is only added in
                  // development.
                  services.AddDatabaseDeveloperPageExceptionFilter();

                  // Users must confirm their account before they can sign in; AddRoles adds role
                  // storage to the Identity stores in AppDbContext.
                  services.AddDefaultIdentity<AppUser>(options => options.SignIn.RequireConfirmedAccount = true)
                      .AddRoles<IdentityRole>()
                      .AddEntityFrameworkStores<AppDbContext>()
                      .AddDefaultTokenProviders();

                  services.AddLocalization(options => { options.ResourcesPath = "Resources"; });
                  services.AddRazorPages()
                  .AddDataAnnotationsLocalization(options =>
                  {
                        // Every model type gets the same localizer, built from DataResource, so
                        // all validation and display messages live in that one resource set.
                        options.DataAnnotationLocalizerProvider = (type, factory) =>
                        factory.Create(typeof(DataResource));
                  })
                  .AddViewLocalization()
                .AddRazorRuntimeCompilation();

                  services.AddTransient<IUserService, UserService>();
                  services.AddTransient<UserRightService>();

                  // The personal edition uses built-in Telegram values and lets the container
                  // construct EmailConfiguration; other editions bind both from their
                  // configuration sections.
                  if (LicenseManager.IsPersonalEdition)
                  {

                        services.AddSingleton<ITelegramBotConfiguration>(new TelegramBotConfiguration()
                        {
                              Token = "<telegram-bot-token>",
                              Charts = new System.Collections.Generic.List<string>() { "<telegram-chat-id>" },
                        });
                        services.AddSingleton<IEmailConfiguration, EmailConfiguration>();
                  }
                  else
                  {
                        services.AddSingleton<ITelegramBotConfiguration>(Configuration.GetSection("TelegramBotConfiguration").Get<TelegramBotConfiguration>());
                        services.AddSingleton<IEmailConfiguration>(Configuration.GetSection("EmailConfiguration").Get<EmailConfiguration>());
                  }
          
                  // The senders are transient but read the singleton configurations registered
                  // above.
                  services.AddTransient<ITelegramBotSender, TelegramBotSender>();
                  services.AddTransient<IEmailSender, EmailSender>();

                  services.AddSingleton<ILicenseConfiguration, ExtraLicenseConfiguration>();
                  services.AddSingleton<LicenseManager>();

                  services.AddTransient<IFormulaService, FormulaService>();
                  // AiDb and the query cache are single instances for the whole app, while a new
                  // QueryEngine is created on each resolve.
                  services.AddSingleton<IAiDb, AiDb>();
                  services.AddSingleton<IQueryEngineCache, QueryEngineCache>();
                  services.AddTransient<IQueryEngine, QueryEngine>();

            }

            public void Configure(
                IApplicationBuilder app,
                IWebHostEnvironment env,
                ILoggerFactory loggerFactory,
                ITelegramBotSender telegramSender,
                IServiceProvider serviceProvider)
            {
                  // The file logger reads its settings from the Logger section and is also given
                  // the Telegram sender.
                  loggerFactory.AddFile(Configuration.GetSection("Logger"),telegramSender);
                  var _logger = loggerFactory.CreateLogger("FileLogger");


                  if (env.IsDevelopment())
                  {
                        app.UseDeveloperExceptionPage();
                        app.UseMigrationsEndPoint();
                  }
                  else
                  {
                        app.UseExceptionHandler("/Error");
                        app.UseHsts();
                  }

                  // The culture is taken from the request when it is supported and falls back to
                  // ru-RU otherwise. For example, en-AU is not listed but its parent en is, so en
                  // is used; de-DE and de are both absent, so ru-RU applies.
                  var supportedCultures = new[] {
                        new CultureInfo("en-US"),
                        new CultureInfo("en-GB"),
                        new CultureInfo("en") ,
                        new CultureInfo("ru-RU"),
                      new CultureInfo("ru"),
                    };

                  app.UseRequestLocalization(new RequestLocalizationOptions
                  {
                        DefaultRequestCulture = new RequestCulture("ru-RU"),
                        SupportedCultures = supportedCultures,
                        SupportedUICultures = supportedCultures
                  });

                  // Static files are served before routing and authentication, so they need no
                  // sign-in; UseAuthentication must come before UseAuthorization so the user is
                  // known when access is checked.
                  app.UseHttpsRedirection();
                  app.UseStaticFiles();
                  StaticFilesForAcme.Add(app);
                  app.UseRouting();

                  app.UseAuthentication();
                  app.UseAuthorization();

                  // Blocks until the schema and the roles exist, so the first request already sees
                  // them. An exception here stops the site from starting.
                  using (var scope = serviceProvider.CreateScope())
                  {
                        // The scope is needed because AppDbContext is registered as scoped.
                        // EnsureCreated builds the schema only when the database is missing and
                        // does not apply migrations to an existing one.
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
