/*
 * Seeds Identity, using RoleManager and UserManager resolved from the given service provider. It
 * first creates each built-in role that does not exist yet. Then, if no user has the admin email,
 * it creates the admin account with the configured password and adds it to Administrator only when
 * creation succeeds.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;

namespace SelmeTix.Data.Identity
{
    public static class RoleManager
    {
        public static async Task CreateRoles(IServiceProvider serviceProvider)
        {
            var RoleManager = serviceProvider.GetRequiredService<Microsoft.AspNetCore.Identity.RoleManager<IdentityRole>>();
            UserManager<AppUser> UserManager = serviceProvider.GetRequiredService<UserManager<AppUser>>();

            foreach (var roleName in BuiltinRoles.Roles)
            {
                if (!await RoleManager.RoleExistsAsync(roleName))
                {
                    await RoleManager.CreateAsync(new IdentityRole(roleName));
                }
            }

            //Create System User
            AppUser poweruser = new AppUser
            {
                UserName = "admin",
                Email = "support@software.example",
                EmailConfirmed = true
            };

            // Read from the AdminPassword configuration key; CreateAsync reports failure if the
            // value does not meet the password rules.
            string UserPWD = serviceProvider.GetRequiredService<Microsoft.Extensions.Configuration.IConfiguration>()["AdminPassword"];
            var _user = await UserManager.FindByEmailAsync("support@software.example");
            // The check is by email, so running this again does not create a second admin.
            if (_user == null)
            {
                var createPowerUser = await UserManager.CreateAsync(poweruser, UserPWD);
                if (createPowerUser.Succeeded)
                {
                    await UserManager.AddToRoleAsync(poweruser, BuiltinRoles.Administrator);
                }
            }
        }
    }
}
