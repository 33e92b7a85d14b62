/*
 * Single entry point to entity access. It offers one typed accessor per entity kind, plus Hidden
 * and the untyped Access, and raises property change notifications.
 */
using ELTENOR.Model;
using System.ComponentModel;

namespace ELTENOR.Client
{
    public interface IClientAccess : INotifyPropertyChanged
    {
        IClientAccessActivation Activations { get; }

        IClientAccessAthlete Athletes { get; }
        IClientAccessAthleteMedia AthleteMedia { get; }
        IClientAccessAttributeType AttributeTypes { get; }
        IClientAccessAttributeValue AttributeValues { get; }

        IClientAccessRecording Recordings { get; }
        IClientAccessTest Tests { get; }
        IClientAccessTestRecording TestRecordings { get; }

        /// <summary>
        /// Hidden yields IEntity items of mixed kinds rather than a single entity type.
        /// </summary>
        IClientAccessHidden Hidden { get; }
        IEntityAccess Access { get; }
    }

}
