using System.Threading.Tasks;
using LorreTra.ApiServices.Interfaces;
using ELTENOR.Model;

namespace LorreTra.ApiServices.Services
{
   /// <summary>
   /// Handles how an ETag is extracted from a database record should the API require an ETag to validate the request.
   /// </summary>
   public class ExtractETagService : IETagService
   {
      /// <summary>
      /// Returns a null tag when the record, its Info or the tag is missing; exceptions come back
      /// as a faulted task instead of being thrown to the caller.
      /// </summary>
      public Task<Tag> BuildETagAsync(IEntity record)
      {
         try
         {
            return Task.FromResult(record?.Info?.Tag);
         }
         catch (System.Exception exception)
         {
            return Task.FromException<Tag>(exception);
         }
      }
   }
}
