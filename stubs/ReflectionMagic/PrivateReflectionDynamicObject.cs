// Stand-in for the outside library ReflectionMagic, which no registry serves: AsDynamic() wraps an
// object so that its fields, properties and methods, private ones included, are reached through
// `dynamic` by reflection. Values read that are objects come back wrapped again; a wrapped value
// converts to any type its object is.
using System;
using System.Dynamic;
using System.Linq;
using System.Reflection;

namespace ReflectionMagic
{
    public static class PrivateReflectionUsingDynamicExtensions
    {
        public static dynamic AsDynamic(this object o)
        {
            return PrivateReflectionDynamicObject.Wrap(o);
        }
    }

    /// <summary>
    /// This stub overrides neither TryGetIndex nor TrySetIndex. As a result, indexing a wrapped
    /// object through dynamic fails at run time with a binder error, whereas ReflectionMagic
    /// reaches the object's indexers. TryGetMember and TrySetMember here also skip properties that
    /// take index parameters.
    /// </summary>
    internal sealed class PrivateReflectionDynamicObject : DynamicObject
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly object _instance;

        private PrivateReflectionDynamicObject(object instance)
        {
            _instance = instance;
        }

        internal static object Wrap(object o)
        {
            if (o == null || o is string || o.GetType().IsPrimitive || o is IntPtr || o is UIntPtr || o is decimal || o is Enum)
                return o;
            return new PrivateReflectionDynamicObject(o);
        }

        private static object Unwrap(object o)
        {
            return o is PrivateReflectionDynamicObject d ? d._instance : o;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            for (Type type = _instance.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(binder.Name, Flags | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    result = Wrap(field.GetValue(_instance));
                    return true;
                }
                PropertyInfo property = type.GetProperty(binder.Name, Flags | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    result = Wrap(property.GetValue(_instance, null));
                    return true;
                }
            }
            throw new MissingMemberException(_instance.GetType().FullName, binder.Name);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            value = Unwrap(value);
            for (Type type = _instance.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(binder.Name, Flags | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(_instance, value);
                    return true;
                }
                PropertyInfo property = type.GetProperty(binder.Name, Flags | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                {
                    property.SetValue(_instance, value, null);
                    return true;
                }
            }
            throw new MissingMemberException(_instance.GetType().FullName, binder.Name);
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            object[] arguments = args.Select(Unwrap).ToArray();
            for (Type type = _instance.GetType(); type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(Flags | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != binder.Name || !Accepts(method.GetParameters(), arguments))
                        continue;
                    result = Wrap(method.Invoke(_instance, arguments));
                    return true;
                }
            }
            throw new MissingMethodException(_instance.GetType().FullName, binder.Name);
        }

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            if (binder.Type.IsInstanceOfType(_instance))
            {
                result = _instance;
                return true;
            }
            throw new InvalidCastException($"{_instance.GetType().FullName} is not {binder.Type.FullName}.");
        }

        public override string ToString()
        {
            return _instance.ToString();
        }

        private static bool Accepts(ParameterInfo[] parameters, object[] arguments)
        {
            if (parameters.Length != arguments.Length)
                return false;
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (arguments[i] == null ? type.IsValueType && Nullable.GetUnderlyingType(type) == null : !type.IsInstanceOfType(arguments[i]))
                    return false;
            }
            return true;
        }
    }
}
