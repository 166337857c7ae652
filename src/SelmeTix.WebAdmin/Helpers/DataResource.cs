namespace SelmeTix.WebAdmin.Helpers
{
      /// <summary>
      /// Marker for the data annotation strings.
      /// </summary>
      public class DataResource
      {
      }
}
