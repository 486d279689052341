// Stands in for the maker's framework (Torlavex): AppIoc, its small service container.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torlavex.AppBase
{
    /// <summary>
    /// Types registered with RegisterSingle resolve to one shared instance; types registered with
    /// Register resolve to a new instance each time. Constructor parameters are resolved the same way.
    /// </summary>
    public class AppIoc
    {
        readonly Dictionary<Type, bool> _registrations = new Dictionary<Type, bool>();
        readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();
        readonly object _lock = new object();

        public void Register<T>() where T : class => Add(typeof(T), false);

        public void RegisterSingle<T>() where T : class => Add(typeof(T), true);

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        void Add(Type type, bool single)
        {
            lock (_lock)
            {
                _registrations[type] = single;
                _singletons.Remove(type);
            }
        }

        public object Resolve(Type type)
        {
            bool single;
            lock (_lock)
            {
                if (!_registrations.TryGetValue(type, out single))
                {
                    throw new InvalidOperationException($"{type.FullName} is not registered.");
                }
                if (single && _singletons.TryGetValue(type, out var existing))
                {
                    return existing;
                }
            }
            var instance = Create(type);
            if (!single)
            {
                return instance;
            }
            lock (_lock)
            {
                if (_singletons.TryGetValue(type, out var existing))
                {
                    return existing;
                }
                _singletons[type] = instance;
                return instance;
            }
        }

        object Create(Type type)
        {
            var ctor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => _registrations.ContainsKey(p.ParameterType)))
                ?? throw new InvalidOperationException($"{type.FullName} has no constructor whose parameters are registered.");
            return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }
    }
}
