// Stand-in for TinyIoC (served by no registry here): a small working dependency container — register a
// type to an instance, or a type to an implementation type (singleton or a new one each time), resolve with
// constructor injection of resolvable types.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TinyIoC
{
    public class TinyIoCResolutionException : Exception
    {
        public TinyIoCResolutionException(Type type, string reason) : base("Unable to resolve type: " + type.FullName + (reason != null ? " (" + reason + ")" : "")) { }
    }

    public sealed class TinyIoCContainer : IDisposable
    {
        internal sealed class Registration
        {
            public Type Implementation;
            public object Instance;
            public bool Singleton, Owned;
        }

        /// <summary>Lets a type registration be made a singleton or a new instance per resolve.</summary>
        public sealed class RegisterOptions
        {
            readonly Registration _r;
            internal RegisterOptions(Registration r) { _r = r; }
            public RegisterOptions AsSingleton() { _r.Singleton = true; return this; }
            public RegisterOptions AsMultiInstance() { _r.Singleton = false; _r.Instance = null; return this; }
        }

        /// <summary>
        /// Current is made lazily here and ResetCurrent can drop it, so a later read gets a new
        /// container; in TinyIoC, Current is one fixed instance made once.
        /// </summary>
        static TinyIoCContainer s_current;
        readonly Dictionary<Type, Registration> _map = new Dictionary<Type, Registration>();
        readonly object _lock = new object();
        bool _disposed;

        public TinyIoCContainer() { }

        /// <summary>The process-wide container.</summary>
        public static TinyIoCContainer Current { get { return s_current ?? (s_current = new TinyIoCContainer()); } }
        /// <summary>Drops the process-wide container (EngineLoop.Reset); nothing in it is disposed.</summary>
        internal static void ResetCurrent() { s_current = null; }

        #region Register
        public RegisterOptions Register(Type registerType, object instance)
        {
            if (registerType == null) throw new ArgumentNullException(nameof(registerType));
            // A mismatched instance throws ArgumentException here, and so does an abstract or
            // unassignable implementation below; TinyIoC throws its own
            // TinyIoCRegistrationTypeException in these cases.
            if (instance != null && !registerType.IsInstanceOfType(instance)) throw new ArgumentException(instance.GetType() + " is not a " + registerType);
            return Put(registerType, new Registration { Instance = instance, Implementation = instance?.GetType(), Singleton = true });
        }
        public RegisterOptions Register<RegisterType>(RegisterType instance) where RegisterType : class { return Register(typeof(RegisterType), instance); }

        /// <summary>A type to an implementation type; a singleton unless AsMultiInstance is called.</summary>
        public RegisterOptions Register(Type registerType, Type registerImplementation)
        {
            if (registerType == null) throw new ArgumentNullException(nameof(registerType));
            if (registerImplementation == null) throw new ArgumentNullException(nameof(registerImplementation));
            if (!registerType.IsAssignableFrom(registerImplementation) || registerImplementation.IsAbstract || registerImplementation.IsInterface)
                throw new ArgumentException(registerImplementation + " cannot be made for " + registerType);
            return Put(registerType, new Registration { Implementation = registerImplementation, Singleton = true });
        }
        public RegisterOptions Register<RegisterType, RegisterImplementation>() where RegisterType : class where RegisterImplementation : class, RegisterType
        {
            return Register(typeof(RegisterType), typeof(RegisterImplementation));
        }

        RegisterOptions Put(Type t, Registration r)
        {
            lock (_lock)
            {
                if (_disposed) throw new ObjectDisposedException(nameof(TinyIoCContainer));
                if (_map.TryGetValue(t, out var old)) DisposeOwned(old);
                _map[t] = r;
            }
            return new RegisterOptions(r);
        }

        #endregion

        #region Resolve
        public RegisterType Resolve<RegisterType>() where RegisterType : class { return (RegisterType)Resolve(typeof(RegisterType)); }
        public object Resolve(Type resolveType)
        {
            if (resolveType == null) throw new ArgumentNullException(nameof(resolveType));
            if (!TryResolve(resolveType, new HashSet<Type>(), out var o, out var why)) throw new TinyIoCResolutionException(resolveType, why);
            return o;
        }

        Registration Find(Type t)
        {
            lock (_lock) return _map.TryGetValue(t, out var r) ? r : null;
        }

        bool TryResolve(Type t, HashSet<Type> busy, out object result, out string why)
        {
            result = null; why = null;
            if (t == typeof(TinyIoCContainer)) { result = this; return true; }
            var r = Find(t);
            if (r != null && r.Instance != null) { result = r.Instance; return true; }
            var impl = r?.Implementation ?? t;
            if (impl.IsAbstract || impl.IsInterface || impl.IsPrimitive || impl == typeof(string) || impl.ContainsGenericParameters) { why = "not registered"; return false; }
            if (!busy.Add(impl)) { why = "circular dependency"; return false; }
            try
            {
                foreach (var ctor in Constructors(impl))
                {
                    var ps = ctor.GetParameters();
                    var args = new object[ps.Length];
                    bool ok = true;
                    for (int i = 0; i < ps.Length && ok; i++)
                    {
                        if (TryResolve(ps[i].ParameterType, busy, out args[i], out why)) continue;
                        if (ps[i].HasDefaultValue) args[i] = ps[i].DefaultValue; else ok = false;
                    }
                    if (!ok) continue;
                    // Only the cause's message is kept in the exception text, whereas TinyIoC
                    // keeps the constructor's exception as InnerException.
                    try { result = ctor.Invoke(args); }
                    catch (TargetInvocationException e) { throw new TinyIoCResolutionException(t, (e.InnerException ?? e).Message); }
                    if (r != null && r.Singleton)
                        lock (_lock) { if (r.Instance == null) { r.Instance = result; r.Owned = true; } else result = r.Instance; }
                    return true;
                }
                why = why ?? "no usable constructor";
                return false;
            }
            finally { busy.Remove(impl); }
        }

        static IEnumerable<ConstructorInfo> Constructors(Type t)
        {
            return t.GetConstructors(BindingFlags.Instance | BindingFlags.Public).OrderByDescending(c => c.GetParameters().Length);
        }
        #endregion

        static void DisposeOwned(Registration r)
        {
            if (r.Owned && r.Instance is IDisposable d) d.Dispose();
        }

        /// <summary>Disposes the singletons this container made and drops every registration.</summary>
        public void Dispose()
        {
            Registration[] regs;
            lock (_lock)
            {
                if (_disposed) return;
                _disposed = true;
                regs = _map.Values.ToArray();
                _map.Clear();
            }
            foreach (var r in regs) DisposeOwned(r);
        }
    }
}
