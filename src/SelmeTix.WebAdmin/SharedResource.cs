namespace SelmeTix.WebAdmin
{
      /// <summary>
      /// Marker for the shared view strings (IStringLocalizer&lt;SharedResource&gt;).
      /// </summary>
      public class SharedResource
      {
      }
}
