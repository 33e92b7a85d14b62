/*
 * Chooses the IDeviceFunctions implementation for a device type and hands each new instance the
 * IDeviceFunctionAccess given to the factory. Each listed type gets a new object per call, while
 * unlisted types share the NoDeviceFunctions singleton.
 */
using System;

namespace Prirarel.ForceDevice.Sdk
{
    internal class ForceDeviceFunctionsFactory : IDeviceFunctionsFactory
    {
        private IDeviceFunctionAccess ForceDevice { get; }

        public ForceDeviceFunctionsFactory(IDeviceFunctionAccess forceDevice)
        {
            // A null access object is rejected here, when the factory is built, rather than when
            // functions are created.
            ForceDevice = forceDevice ?? throw new ArgumentNullException(nameof(forceDevice));
        }

        public IDeviceFunctions CreateDeviceFunctions(DeviceType deviceType)
        {
            switch (deviceType)
            {
                case DeviceType.NordBord:
                    return new NordBordDeviceFunctions(ForceDevice);

                case DeviceType.ForceFrame:
                    return new ForceFrameDeviceFunctions(ForceDevice);

                case DeviceType.LorreTra:
                    return new LorreTraDeviceFunctions(ForceDevice);

                case DeviceType.LorreTraWireless:
                    return new LorreTraWirelessDeviceFunctions(ForceDevice);

                case DeviceType.DynaMo:
                    return new DynaMoDeviceFunctions(ForceDevice);

                case DeviceType.DynaMoLite:
                    return new DynaMoLiteDeviceFunctions(ForceDevice);

                // DynaMoHome shares the DynaMoLite rules.
                case DeviceType.DynaMoHome:
                    return new DynaMoLiteDeviceFunctions(ForceDevice);

                case DeviceType.SmartSpeedPlus:
                    return new SmartSpeedDeviceFunctions(ForceDevice);

                default:
                    // Unlisted device types get the shared no-op instance, which supports no
                    // features and sends no commands, rather than an exception.
                    return NoDeviceFunctions.Instance;
            }
        }
    }
}
