// Stand-in for Sirenix.Serialization (Odin Serializer): the OdinSerialize marker; fields keep their values as plain
// C# fields here.
using System;

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class OdinSerializeAttribute : Attribute { }
}
