/*
 * An Entity Framework Core context over the ASP.NET Core Identity schema, with sets for sources,
 * dashboards, roles and schedule load history. Both SaveChanges overrides first stamp audit fields
 * on added and modified BaseEditedEntity entries with the name from IUserService, then let the
 * base class write. Without a user service, as with the options-only and parameterless
 * constructors, no stamping happens. Entity mappings come from configuration classes in this
 * assembly.
 */
using SelmeTix.Data.Helpers;
using SelmeTix.Data.Identity;
using SelmeTix.Data.Model.Common;
using SelmeTix.Data.Model.DashboardModel;
using SelmeTix.Data.Model.Schedule;
using SelmeTix.Data.Model.SourceModel;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SelmeTix.Data;

public class AppDbContext : IdentityDbContext<AppUser>
{
    /// <summary>
    /// Stays null unless the two-argument constructor receives a service; UpdateBaseEditedEntity
    /// returns early on null, so no audit fields are set.
    /// </summary>
    private readonly IUserService _userService = null; // Устанавливается через конструктор

    // Утилита миграции
    private const string _migrationConnectionString = "Data Source=localhost;Initial Catalog=SelmeTix-24-Sample;Integrated Security=True;";

    #region Source
    public DbSet<Source> Sources { get; set; }

    public DbSet<SourceConnector> SourceConnectors { get; set; }

    public DbSet<SourceQuery> SourceQueries { get; set; }

    public DbSet<SourceQueryAttr> SourceQueryAttrs { get; set; }
    #endregion

    #region Dashboard
    public DbSet<Dashboard> Dashboards { get; set; }

    public DbSet<DashboardWidget> DashboardWidgets { get; set; }

    public DbSet<DashboardTemplate> DashboardTemplates { get; set; }

    public DbSet<DashboardTheme> DashboardThemes { get; set; }

    public DbSet<DashboardWidgetItem> DashboardWidgetItems { get; set; }

    public DbSet<DashboardWidgetFilter> DashboardWidgetFilters { get; set; }
    #endregion

    #region Auth
    public DbSet<DashboardRole> DashboardRoles { get; set; }

    #endregion

    #region Schedule

    public DbSet<ScheduleLoadHistoryEntry> ScheduleLoadHistory { get; set; }

    #endregion

    /// <summary>
    /// Static because it runs inside the base-constructor call of the parameterless constructor,
    /// before any instance members are usable.
    /// </summary>
    private static DbContextOptions<AppDbContext> migrationOptions()
    {
        DbContextOptionsBuilder<AppDbContext> optionsBuilder = new();
        optionsBuilder.UseSqlServer(_migrationConnectionString);
        return optionsBuilder.Options;
    }

    /// <summary>
    /// For migrations only! DO NOT REMOVE!
    /// </summary>
    [Obsolete("For migrations only!")]
    public AppDbContext() : base(migrationOptions())
    {
    }

    public AppDbContext(DbContextOptions<AppDbContext> options, IUserService userService) : base(options) 
    {
        _userService = userService;
    }

    /// <summary>
    /// Test constructor version
    /// </summary>
    public AppDbContext(DbContextOptions<AppDbContext> options) : this (options, null)
    {
    }

    public override int SaveChanges()
    {
        // Runs before the base save so the stamped values are part of the same write.
        UpdateBaseEditedEntity();
        return base.SaveChanges();
    }

    public override async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        UpdateBaseEditedEntity();
        return await base.SaveChangesAsync(cancellationToken);
    }

    /// <summary>
    /// Only Added and Modified entries change; Deleted and Unchanged ones keep their values. An
    /// added entity gets the same user as creator and modifier, and each timestamp is a separate
    /// read of local DateTime.Now.
    /// </summary>
    private void UpdateBaseEditedEntity()
    {
        if (_userService == null) return;

        var userName = _userService.GetCurrentUserName();
        // Includes entities of any type deriving from BaseEditedEntity; with automatic change
        // detection on, edited entities already show as Modified here.
        var entities = ChangeTracker.Entries<BaseEditedEntity>();

        foreach (var entityEntry in entities)
        {
            switch (entityEntry.State)
            {
                case EntityState.Modified:
                    entityEntry.Entity.ModifiedBy = userName;
                    entityEntry.Entity.Modified = DateTime.Now;
                    break;

                case EntityState.Added:
                    entityEntry.Entity.CreatedBy = userName;
                    entityEntry.Entity.Created = DateTime.Now;
                    entityEntry.Entity.ModifiedBy = userName;
                    entityEntry.Entity.Modified = DateTime.Now;
                    break;
            }
        }
    }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.ApplyConfigurationsFromAssembly(GetType().Assembly);
        base.OnModelCreating(modelBuilder);
    }

    /// <summary>
    /// Loaded on the first GetUserFullName call and kept for the life of this context, so users
    /// added later are not seen by the same instance.
    /// </summary>
    List<AppUser> _users;
    /// <summary>
    /// Matching is exact and case-sensitive in memory; a user whose FullName is null also yields
    /// userName itself, so "jdoe" gives back "jdoe".
    /// </summary>
    public string GetUserFullName(string userName)
    {
        // Get used names once
        // If DbContext used as Scoped service, will init everytime when request processes
        if (_users == null)
            _users = Users.ToList();

        // Get user and return fullname from AppUser. userName if nothing found
        return _users.FirstOrDefault(r => r.UserName == userName)?.FullName ?? userName;
    }
}
