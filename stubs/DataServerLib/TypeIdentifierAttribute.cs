// Part of the DataServerLib stand-in. The interop types 019 declares carry [TypeIdentifier], which
// marks them as types embedded in a using assembly; compilers ignore such types in a referenced
// assembly. This attribute of the same name (found first from inside namespace DataServerLib)
// marks nothing, so in this assembly they are the ordinary types that 019 is built against.
using System;

namespace DataServerLib
{
    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Delegate)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute() { }

        public TypeIdentifierAttribute(string scope, string identifier) { }
    }
}
