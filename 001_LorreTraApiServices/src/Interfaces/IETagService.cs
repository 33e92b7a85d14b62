using System.Threading.Tasks;
using ELTENOR.Model;

namespace LorreTra.ApiServices.Interfaces
{
    /// <summary>
    /// Gives the ETag to send with an update or delete of a record.
    /// </summary>
    public interface IETagService
    {
        Task<Tag> BuildETagAsync(IEntity record);
    }
}
