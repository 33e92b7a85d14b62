/*
 * Builds an Attribute from full copies of a type and a value, registering those copies with the
 * client service when one is given; returns null if either input is null.
 */
using System;
using ELTENOR.Client;
using ELTENOR.Model;
using ELTENOR.Sample;
using Serilog;

using static JumpDemoPlus.ViewModel.AppControl;
using static JumpDemoPlus.Service.DataService;
using Attribute = ELTENOR.Model.Attribute;
using DataPoint = ELTENOR.Model.DataPoint;

namespace JumpDemoPlus.ViewModel
{
    public static class ServiceExtensions
    {
        public static Attribute BuildAttribute(this IClientService clientService, AttributeType at, AttributeValue av)
        {
            if (at == null || av == null) return null;
            // The returned Attribute holds the copies, not the caller's records.
            at = at.CopyRecord(EntityParts.All);
            av = av.CopyRecord(EntityParts.All);
            clientService?.RegisterEntities(new IEntity[] { at, av }, RegisterType.Basic);
            return new Attribute(at, av);
        }
    }
}
