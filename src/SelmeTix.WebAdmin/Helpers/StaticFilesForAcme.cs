using Microsoft.Extensions.FileProviders;

namespace SelmeTix.WebAdmin.Helpers
{
      /// <summary>
      /// Serves the ACME challenge files (certificate validation) from the ".well-known" folder
      /// beside the site, when that folder exists, under the extensionless names the protocol uses.
      /// </summary>
      public static class StaticFilesForAcme
      {
            public static void Add(IApplicationBuilder app)
            {
                  var env = app.ApplicationServices.GetRequiredService<IWebHostEnvironment>();
                  var path = Path.Combine(env.ContentRootPath, ".well-known", "acme-challenge");
                  if (!Directory.Exists(path))
                        return;
                  app.UseStaticFiles(new StaticFileOptions
                  {
                        FileProvider = new PhysicalFileProvider(path),
                        RequestPath = "/.well-known/acme-challenge",
                        ServeUnknownFileTypes = true,
                        DefaultContentType = "text/plain"
                  });
            }
      }
}
