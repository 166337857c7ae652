namespace SelmeTix.WebAdmin
{
      /// <summary>
      /// Where the client (dashboard) site is reached; the admin links "open dashboard" there.
      /// </summary>
      public interface IClientConfigurationService
      {
            string Url { get; }
      }

      public class DefaultClientConfiguration : IClientConfigurationService
      {
            public string Url { get; set; }
      }
}
