/*
 * Loads the test-scope attribute definitions carried by the configuration's jump options and
 * sequence definitions, each held as an Attributes object. The constructor gathers those objects,
 * starts a first load, and subscribes to config additions and removals, client service state
 * changes and each object's ItemsAdded event. _LoadConfig fetches all test attribute types and
 * values from the client service, hands them to every Attributes object and registers each loaded
 * type and value. Closing the service unloads the objects and opening it loads them again; Unlink
 * removes every handler and drops the references.
 */
using JumpDemoPlus.Model;
using JumpDemoPlus.ViewModel;
using ELTENOR.Client;
using ELTENOR.Library;
using ELTENOR.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JumpDemoPlus.Service
{
    public class AttributesService : ELTENOR.Library.BaseService, IAttributesService
    {
        private ELTENOR.Client.IClientService ClientService;
        private IConfig Config;
        /// <summary>
        /// Every Attributes object currently watched; AddTestAttributes and RemoveTestAttributes
        /// keep the ItemsAdded handlers in step with membership in this list.
        /// </summary>
        private List<Attributes> TestAttributes;

        public AttributesService(ELTENOR.Client.IClientService clientService, IConfig config)
        {
            ClientService = clientService;
            Config = config;
            TestAttributes = config.JumpOptionsList.Select(o => o.TestAttributes).ToList();
            TestAttributes.AddRange(config.SequenceDefns.Select(defn => defn.TestAttributes));
            _LoadConfig();
            Config.AddedJumpOptionsItem += Config_AddedJumpOptionsItem;
            Config.AddedSequenceDefn += Config_AddedSequenceDefn;
            Config.RemovedSequenceDefn += Config_RemovedSequenceDefn;
            ClientService.PropertyChanged += ClientService_PropertyChanged;
            foreach (var t in TestAttributes) t.ItemsAdded += TestAttributes_ItemsAdded;
        }

        protected override void Unlink()
        {
            foreach (var t in TestAttributes) t.ItemsAdded -= TestAttributes_ItemsAdded;
            ClientService.PropertyChanged -= ClientService_PropertyChanged;
            Config.RemovedSequenceDefn -= Config_RemovedSequenceDefn;
            Config.AddedSequenceDefn -= Config_AddedSequenceDefn;
            Config.AddedJumpOptionsItem -= Config_AddedJumpOptionsItem;
            TestAttributes = null;
            Config = null;
            ClientService = null;
        }

        void Config_AddedJumpOptionsItem(object sender, ELTENOR.Library.ValueEventArgs<JumpOptionsItem> e)
        {
            AddTestAttributes(e.Value.TestAttributes);
        }

        void Config_AddedSequenceDefn(object sender, ELTENOR.Library.ValueEventArgs<SequenceDefn> e)
        {
            AddTestAttributes(e.Value.TestAttributes);
        }

        void Config_RemovedSequenceDefn(object sender, ELTENOR.Library.ValueEventArgs<SequenceDefn> e)
        {
            RemoveTestAttributes(e.Value.TestAttributes);
        }

        /// <summary>
        /// Null objects and objects already in the list are ignored, so no object gets the
        /// ItemsAdded handler twice.
        /// </summary>
        private void AddTestAttributes(Attributes testAttributes)
        {
            if (testAttributes == null) return;
            if (TestAttributes.Contains(testAttributes)) return;
            TestAttributes.Add(testAttributes);
            testAttributes.ItemsAdded += TestAttributes_ItemsAdded;
        }

        private void RemoveTestAttributes(Attributes testAttributes)
        {
            if (testAttributes == null) return;
            // The handler is removed only when the object was actually in the list.
            if (!TestAttributes.Remove(testAttributes)) return;
            testAttributes.ItemsAdded -= TestAttributes_ItemsAdded;
        }

        void ClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ServiceState")
            {
                if (ClientService.ServiceState.IsClose())
                {
                    foreach (var attributes in TestAttributes)
                    {
                        if (attributes.IsLoaded) attributes.Unload();
                    }
                }
                else if (ClientService.ServiceState.IsOpen())
                {
                    _LoadConfig();
                }
            }
        }

        void TestAttributes_ItemsAdded(object sender, Attributes.ItemsAddedEventArgs e)
        {
            // New items that are not yet loaded force a full reload that bypasses the all-loaded
            // check; while the service is unavailable, nothing is loaded here and the items wait
            // for the next open.
            if (ClientService.ServiceState.IsAvailable() && e.Items.Any(item => !item.IsLoaded)) _LoadConfig(true);
        }

        /// <summary>
        /// Because the method is async void, callers do not wait for the load and see none of its
        /// exceptions.
        /// </summary>
        private async void _LoadConfig(bool force = false)
        {

            if (!force)
            {
                // Without force, nothing is fetched when every object is already loaded; with an
                // empty list All returns true, so nothing is fetched either.
                if (TestAttributes.All(a => a.IsLoaded)) return;
            }
            var clientService = ClientService;
            // Types are keyed by EntityId, so each value can be paired with its type through an
            // AttributeType EntityId built from the value's TypeId.
            var types = (await clientService.AttributeTypes.GetCollectionAsync(AttributeScope.Test, RegisterType.Basic)).ToDictionary(v => v.EntityId);
            // values is a deferred LINQ query, so each Load call that enumerates it pairs the
            // fetched values with their types again.
            var values = (await clientService.AttributeValues.GetCollectionAsync(AttributeScope.Test, RegisterType.Basic)).
                         Select(v => Tuple.Create(types.FindValue(EntityId.FromValue(EntityType.AttributeType, v.TypeId)), v));
            // The service may have been unlinked while the load awaited the server.
            if (TestAttributes == null) return;
            foreach (var attributes in TestAttributes)
            {
                attributes.Load(values);
                foreach (var item in attributes.LoadedItems)
                {
                    // Each loaded type and value is registered with the client service under
                    // RegisterType.Data.
                    ClientService.RegisterEntity(item.Type, RegisterType.Data);
                    ClientService.RegisterEntity(item.Value, RegisterType.Data);
                }
            }
        }
    }
}
