/*
 * Access to hidden entities of any kind, as an observable collection or as an asynchronously
 * fetched list.
 */
using ELTENOR.Library;
using ELTENOR.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ELTENOR.Client
{
    public interface IClientAccessHidden
    {
        ObservableCollectionEx<IEntity> GetObservableCollection();

        Task<IList<IEntity>> GetCollectionAsync(RegisterType register = RegisterType.Basic);
        
    }

}
