// Stand-in for the ReflectionMagic library (not served by any registry): AsDynamic() gives a dynamic view of an object
// whose members, private ones included, are read and written through reflection. Only fields and properties, as
// Extension/PdfFindProxy.cs uses it.
using System;
using System.Dynamic;
using System.Reflection;

namespace ReflectionMagic
{
    public static class PrivateReflectionExtensions
    {
        public static dynamic AsDynamic(this object target) => new PrivateReflectionObject(target);
    }

    internal sealed class PrivateReflectionObject : DynamicObject
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private readonly object _target;

        public PrivateReflectionObject(object target)
        {
            _target = target ?? throw new ArgumentNullException(nameof(target));
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            for (Type type = _target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(binder.Name, Flags);
                if (field != null)
                {
                    result = field.GetValue(_target);
                    return true;
                }
                PropertyInfo property = type.GetProperty(binder.Name, Flags);
                if (property != null)
                {
                    result = property.GetValue(_target);
                    return true;
                }
            }
            result = null;
            return false;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            for (Type type = _target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(binder.Name, Flags);
                if (field != null)
                {
                    field.SetValue(_target, value);
                    return true;
                }
                PropertyInfo property = type.GetProperty(binder.Name, Flags);
                if (property != null)
                {
                    property.SetValue(_target, value);
                    return true;
                }
            }
            return false;
        }
    }
}
