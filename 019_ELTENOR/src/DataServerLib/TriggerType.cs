/*
 * Defines trigger kinds as an embedded COM interop enum; the Guid and TypeIdentifier let the
 * runtime match it to the type library's enum by identity.
 */
namespace DataServerLib
{
    using System;
    using System.Runtime.InteropServices;

    [Guid("F9F1BD47-F2F9-4EAC-8DC1-DB5CFC0614D6"), 
     TypeIdentifier("0f22982f-f8b2-4605-8f6d-2922770b9087", "DataServerLib.TriggerType")]
    public enum TriggerType
    {
        /// <summary>
        /// Members are listed out of numeric order, but their explicit values cover 0 through 12
        /// once each, and those values are what cross the interop boundary.
        /// </summary>
        trigAnalogAbove = 6,
        trigAnalogBelow = 7,
        trigAnalogFallingEdge = 5,
        trigAnalogRisingEdge = 4,
        trigHWDigital = 12,
        trigHWDigitalFallingEdge = 3,
        trigHWDigitalRisingEdge = 2,
        trigImmediate = 0,
        trigSoftware = 1,
        trigSWDigitalFallingEdge = 9,
        trigSWDigitalHighLevel = 10,
        trigSWDigitalLowLevel = 11,
        trigSWDigitalRisingEdge = 8
    }
}
