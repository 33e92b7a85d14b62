/*
 * Wraps an attribute value record and adds a usage count that raises change notification through
 * SetProperty. New instances come only from FromModel or CopyEntity, and both copy the record
 * through the private constructor. The count is filled in CopyFromEntity when the Data part is
 * copied, either from another wrapper or from the client service.
 */
using System.Linq;
using ELTENOR.Model;




namespace ELTENOR.Client
{
    public class AttributeValueExtra : AttributeValue
    {
        private int _UsageCount;

        //~~

        private IClientService _ClientService { get; }

        //~~

        public int UsageCount { get { return _UsageCount; } private set { SetProperty(ref _UsageCount, value); } }

        //~~

        private void _Update()
        {
            // Without a client service the count becomes 0 instead of throwing.
            UsageCount = _ClientService?.AttributeValues.GetUsageCount(Id) ?? 0;
        }

        //~~

        private AttributeValueExtra(IClientService clientService, AttributeValue from, EntityPart part = EntityParts.All)
        {
            _ClientService = clientService;
            this.CopyFromRecord(from, part);
        }

        public static AttributeValueExtra FromModel(IClientService clientService, AttributeValue value)
        {
            // A null record yields null rather than an empty wrapper.
            if (value == null) return null;

            return new AttributeValueExtra(clientService, value);
        }

        //~~

        public override IEntity CopyEntity(EntityPart part = EntityParts.All)
        {
            // The copy shares this instance's client service so it can refresh its own count.
            return new AttributeValueExtra(_ClientService, this, part);
        }

        public override bool CopyFromEntity(IEntity entity, EntityPart part = EntityParts.All)
        {
            //~~ Call: base.CopyFromEntity()

            if (base.CopyFromEntity(entity as AttributeValue, part) == false)
            {
                // When the base copy fails, nothing else is copied and the count keeps its old
                // value.
                return false;
            }

            //~~ Copy: Content

            if (part.HasFlag(EntityPart.Data))
            {
                //~~

                if (entity is AttributeValueExtra valueExtra)
                {
                    // A source wrapper already holds a count, so no service call is needed.
                    UsageCount = valueExtra.UsageCount;
                }
                else
                {
                    // A plain attribute value carries no count, so it is fetched by Id.
                    _Update();
                }
            }

            return true;
        }
    }
}
