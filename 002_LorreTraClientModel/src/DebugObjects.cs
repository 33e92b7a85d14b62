using System;
using System.Collections.Generic;

namespace ELTENOR.Library
{
    /// <summary>
    /// Debug register of created objects (ClientLocation adds itself), held by weak reference so
    /// that registering keeps nothing alive; used only by this part, so it is written here.
    /// </summary>
    internal static class DebugObjects
    {
        private static readonly object _Locker = new object();
        private static readonly List<WeakReference> _Objects = new List<WeakReference>();

        public static void Add(object obj)
        {
            if (obj == null)
                return;

            lock (_Locker)
            {
                _Objects.RemoveAll(r => !r.IsAlive);
                _Objects.Add(new WeakReference(obj));
            }
        }
    }
}
