// Stand-in for StrangeIoC's injector: [Inject]/[PostConstruct] and a container of bindings
// (value, singleton made on first use, or a new instance each time) that fills [Inject] members.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using strange.extensions.injector.api;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class InjectAttribute : Attribute
{
    public InjectAttribute() { }
    public InjectAttribute(object name) { this.name = name; }
    public object name { get; private set; }
}

[AttributeUsage(AttributeTargets.Method)]
public class PostConstructAttribute : Attribute { }

namespace strange.extensions.injector.api
{
    public interface IInjectionBinder
    {
        IInjector injector { get; }
        IInjectionBinding Bind<T>();
        IInjectionBinding Bind(Type type);
        T GetInstance<T>(object name = null);
        object GetInstance(Type type, object name = null);
        IInjectionBinding GetBinding<T>(object name = null);
        IInjectionBinding GetBinding(Type type, object name = null);
    }

    public interface IInjectionBinding
    {
        IInjectionBinding To<T>();
        IInjectionBinding To(Type type);
        IInjectionBinding ToValue(object value);
        IInjectionBinding ToSingleton();
        IInjectionBinding ToName(object name);
    }

    public interface IInjector
    {
        IInjectionBinder binder { get; }
        // Fills the target's [Inject] members, then calls its [PostConstruct] methods.
        object Inject(object target);
    }

    public class InjectionException : Exception
    {
        public InjectionException(string message) : base(message) { }
    }
}

namespace strange.extensions.injector.impl
{
    public class InjectionBinding : IInjectionBinding
    {
        internal Type key, concrete;
        internal object name, value;
        internal bool singleton, isValue;

        internal InjectionBinding(Type key) { this.key = key; concrete = key; }
        public IInjectionBinding To<T>() { return To(typeof(T)); }
        public IInjectionBinding To(Type type) { concrete = type; return this; }
        public IInjectionBinding ToValue(object value) { this.value = value; isValue = true; return this; }
        public IInjectionBinding ToSingleton() { singleton = true; return this; }
        public IInjectionBinding ToName(object name) { this.name = name; return this; }
    }

    public class InjectionBinder : IInjectionBinder
    {
        // The latest binding for a type and name wins.
        readonly List<InjectionBinding> bindings = new List<InjectionBinding>();

        public InjectionBinder()
        {
            injector = new Injector(this);
            Bind<IInjectionBinder>().ToValue(this);
            Bind<IInjector>().ToValue(injector);
        }

        public IInjector injector { get; private set; }
        public IInjectionBinding Bind<T>() { return Bind(typeof(T)); }
        public IInjectionBinding Bind(Type type)
        {
            var b = new InjectionBinding(type);
            bindings.Add(b);
            return b;
        }

        public IInjectionBinding GetBinding<T>(object name = null) { return GetBinding(typeof(T), name); }
        public IInjectionBinding GetBinding(Type type, object name = null)
        {
            return bindings.LastOrDefault(b => b.key == type && Equals(b.name, name));
        }

        public T GetInstance<T>(object name = null) { return (T)GetInstance(typeof(T), name); }
        public object GetInstance(Type type, object name = null)
        {
            var b = (InjectionBinding)GetBinding(type, name);
            if (b == null)
                throw new InjectionException("No binding for " + type.Name + (name != null ? " named " + name : ""));
            if (b.isValue || (b.singleton && b.value != null)) return b.value;
            var o = ((Injector)injector).Instantiate(b.concrete);
            if (b.singleton) b.value = o; // kept before injecting, so cycles get the same instance
            injector.Inject(o);
            return o;
        }
    }

    public class Injector : IInjector
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public Injector(IInjectionBinder binder) { this.binder = binder; }
        public IInjectionBinder binder { get; private set; }

        // Creates an instance (a component on a new object for engine components), constructor arguments from the binder.
        public object Instantiate(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
                throw new InjectionException("Cannot create " + type.Name + ": bind it to a concrete type");
            if (typeof(UnityEngine.Component).IsAssignableFrom(type))
                return new UnityEngine.GameObject(type.Name).AddComponent(type);
            // This stub always takes the constructor with the fewest parameters and has no
            // [Construct] tag, which StrangeIoC uses to choose a different constructor.
            var ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null) return Activator.CreateInstance(type);
            var args = ctor.GetParameters().Select(p => binder.GetInstance(p.ParameterType)).ToArray();
            return ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        public object Inject(object target) { return Inject(target, null); }

        // extras: values injected by their exact type ahead of the bindings (a signal's dispatched values).
        public object Inject(object target, IDictionary<Type, object> extras)
        {
            var chain = new List<Type>();
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(Members))
                {
                    var a = f.GetCustomAttribute<InjectAttribute>();
                    if (a != null) f.SetValue(target, Resolve(f.FieldType, a.name, extras, target));
                }
                foreach (var p in t.GetProperties(Members))
                {
                    var a = p.GetCustomAttribute<InjectAttribute>();
                    if (a != null) p.SetValue(target, Resolve(p.PropertyType, a.name, extras, target));
                }
            }
            var called = new HashSet<MethodInfo>();
            foreach (var t in chain)
                foreach (var m in t.GetMethods(Members))
                    if (m.IsDefined(typeof(PostConstructAttribute), true) && called.Add(m.GetBaseDefinition()))
                        m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            return target;
        }

        object Resolve(Type type, object name, IDictionary<Type, object> extras, object target)
        {
            object v;
            if (name == null && extras != null && extras.TryGetValue(type, out v)) return v;
            if (binder.GetBinding(type, name) == null)
                throw new InjectionException(target.GetType().Name + " injects " + type.Name
                    + (name != null ? " named " + name : "") + ", which is not bound");
            return binder.GetInstance(type, name);
        }
    }
}
