// Stand-in for strange's injection binder (the library is not available on .NET here).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using strange.extensions.injector.api;

namespace strange.extensions.injector.api
{
    public interface IInjectionBinding
    {
        Type KeyType { get; }
        Type ImplementationType { get; }
        object Name { get; }
        object Value { get; }
        bool IsSingleton { get; }
        bool IsCrossContext { get; }
        IInjectionBinding To<T>();
        IInjectionBinding To(Type type);
        IInjectionBinding ToValue(object value);
        IInjectionBinding ToSingleton();
        IInjectionBinding ToName(object name);
        IInjectionBinding CrossContext();
    }

    public interface IInjectionBinder
    {
        IInjectionBinding Bind<T>();
        IInjectionBinding Bind(Type type);
        IInjectionBinding GetBinding<T>();
        IInjectionBinding GetBinding(Type type, object name = null);
        T GetInstance<T>();
        T GetInstance<T>(object name);
        object GetInstance(Type type, object name = null);
        void Unbind<T>();
        void Unbind<T>(object name);
        void Unbind(Type type, object name = null);
        object Inject(object target);
    }
}

namespace strange.extensions.injector.impl
{
    public class InjectionBinding : IInjectionBinding
    {
        private readonly InjectionBinder m_Binder;

        internal InjectionBinding(InjectionBinder binder, Type keyType)
        {
            m_Binder = binder;
            KeyType = keyType;
        }

        public Type KeyType { get; }
        public Type ImplementationType { get; private set; }
        public object Name { get; internal set; }
        public object Value { get; internal set; }
        public bool IsSingleton { get; private set; }
        public bool IsCrossContext { get; private set; }
        internal bool IsValue { get; private set; }
        internal bool ValueFilledOnUse { get; set; }

        public IInjectionBinding To<T>() { return To(typeof(T)); }
        public IInjectionBinding To(Type type) { ImplementationType = type; return this; }
        public IInjectionBinding ToSingleton() { IsSingleton = true; return this; }
        public IInjectionBinding CrossContext() { IsCrossContext = true; return this; }
        public IInjectionBinding ToName(object name) { m_Binder.Rename(this, name); return this; }

        public IInjectionBinding ToValue(object value)
        {
            Value = value;
            IsValue = true;
            m_Binder.FillNulls(value);
            return this;
        }
    }

    internal sealed class InjectMember
    {
        private readonly PropertyInfo m_Property;
        private readonly FieldInfo m_Field;

        public InjectMember(PropertyInfo property, FieldInfo field, object name)
        {
            m_Property = property;
            m_Field = field;
            Name = name;
            Type = property != null ? property.PropertyType : field.FieldType;
        }

        public Type Type { get; }
        public object Name { get; }

        public object GetValue(object target)
        {
            if (m_Property != null)
            {
                return m_Property.GetMethod != null ? m_Property.GetValue(target) : null;
            }
            return m_Field.GetValue(target);
        }

        public void SetValue(object target, object value)
        {
            if (m_Property != null)
            {
                m_Property.SetValue(target, value);
            }
            else
            {
                m_Field.SetValue(target, value);
            }
        }
    }

    public class InjectionBinder : IInjectionBinder
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly ConcurrentDictionary<Type, InjectMember[]> s_Members = new ConcurrentDictionary<Type, InjectMember[]>();
        private static readonly ConcurrentDictionary<Type, MethodInfo[]> s_PostConstructs = new ConcurrentDictionary<Type, MethodInfo[]>();

        private readonly Dictionary<(Type, object), InjectionBinding> m_Bindings = new Dictionary<(Type, object), InjectionBinding>();
        // The latest Bind and the binding it replaced, so that a following ToName can give the old key back.
        private InjectionBinding m_Pending;
        private InjectionBinding m_PendingReplaced;

        public IInjectionBinding Bind<T>() { return Bind(typeof(T)); }

        public IInjectionBinding Bind(Type type)
        {
            InjectionBinding binding = new InjectionBinding(this, type);
            m_Bindings.TryGetValue((type, null), out m_PendingReplaced);
            m_Bindings[(type, null)] = binding;
            m_Pending = binding;
            return binding;
        }

        internal void Rename(InjectionBinding binding, object name)
        {
            (Type, object) oldKey = (binding.KeyType, binding.Name);
            if (m_Bindings.TryGetValue(oldKey, out InjectionBinding current) && current == binding)
            {
                if (binding == m_Pending && m_PendingReplaced != null)
                {
                    m_Bindings[oldKey] = m_PendingReplaced;
                }
                else
                {
                    m_Bindings.Remove(oldKey);
                }
            }
            m_Pending = null;
            m_PendingReplaced = null;
            binding.Name = name;
            m_Bindings[(binding.KeyType, name)] = binding;
        }

        public IInjectionBinding GetBinding<T>() { return GetBinding(typeof(T)); }

        public IInjectionBinding GetBinding(Type type, object name = null)
        {
            return type != null && m_Bindings.TryGetValue((type, name), out InjectionBinding binding) ? binding : null;
        }

        public void Unbind<T>() { Unbind(typeof(T)); }
        public void Unbind<T>(object name) { Unbind(typeof(T), name); }

        public void Unbind(Type type, object name = null)
        {
            if (m_Bindings.TryGetValue((type, name), out InjectionBinding binding) && binding == m_Pending)
            {
                m_Pending = null;
                m_PendingReplaced = null;
            }
            m_Bindings.Remove((type, name));
        }

        public T GetInstance<T>() { return GetInstance(typeof(T)) is T instance ? instance : default; }
        public T GetInstance<T>(object name) { return GetInstance(typeof(T), name) is T instance ? instance : default; }

        public object GetInstance(Type type, object name = null)
        {
            if (type == null || !m_Bindings.TryGetValue((type, name), out InjectionBinding binding))
            {
                return null;
            }
            if (binding.IsValue)
            {
                // Members whose bindings came after ToValue get their chance on first use.
                if (!binding.ValueFilledOnUse)
                {
                    binding.ValueFilledOnUse = true;
                    FillNulls(binding.Value);
                }
                return binding.Value;
            }
            if (binding.IsSingleton && binding.Value != null)
            {
                return binding.Value;
            }
            object instance = Activator.CreateInstance(binding.ImplementationType ?? binding.KeyType, true);
            if (binding.IsSingleton)
            {
                binding.Value = instance;
            }
            Inject(instance);
            PostConstruct(instance);
            return instance;
        }

        public object Inject(object target)
        {
            if (target == null)
            {
                return null;
            }
            foreach (InjectMember member in GetInjectMembers(target.GetType()))
            {
                object value = GetInstance(member.Type, member.Name);
                if (value != null)
                {
                    member.SetValue(target, value);
                }
            }
            return target;
        }

        internal void FillNulls(object target)
        {
            if (target == null)
            {
                return;
            }
            foreach (InjectMember member in GetInjectMembers(target.GetType()))
            {
                if (member.GetValue(target) == null)
                {
                    object value = GetInstance(member.Type, member.Name);
                    if (value != null)
                    {
                        member.SetValue(target, value);
                    }
                }
            }
        }

        internal static InjectMember[] GetInjectMembers(Type type)
        {
            return s_Members.GetOrAdd(type, ScanMembers);
        }

        internal static void PostConstruct(object target)
        {
            foreach (MethodInfo method in s_PostConstructs.GetOrAdd(target.GetType(), ScanPostConstructs))
            {
                method.Invoke(target, null);
            }
        }

        // Base types first, so members and methods of a base come before those of the type itself.
        private static List<Type> Hierarchy(Type type)
        {
            List<Type> types = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                types.Insert(0, t);
            }
            return types;
        }

        private static InjectMember[] ScanMembers(Type type)
        {
            List<InjectMember> members = new List<InjectMember>();
            HashSet<RuntimeMethodHandle> setters = new HashSet<RuntimeMethodHandle>();
            foreach (Type t in Hierarchy(type))
            {
                foreach (PropertyInfo property in t.GetProperties(Declared))
                {
                    InjectAttribute attribute = property.GetCustomAttribute<InjectAttribute>(true);
                    if (attribute != null && property.SetMethod != null && property.GetIndexParameters().Length == 0
                        && setters.Add(property.SetMethod.GetBaseDefinition().MethodHandle))
                    {
                        members.Add(new InjectMember(property, null, attribute.Name));
                    }
                }
                foreach (FieldInfo field in t.GetFields(Declared))
                {
                    InjectAttribute attribute = field.GetCustomAttribute<InjectAttribute>(true);
                    if (attribute != null && !field.IsInitOnly)
                    {
                        members.Add(new InjectMember(null, field, attribute.Name));
                    }
                }
            }
            return members.ToArray();
        }

        private static MethodInfo[] ScanPostConstructs(Type type)
        {
            List<MethodInfo> methods = new List<MethodInfo>();
            HashSet<RuntimeMethodHandle> seen = new HashSet<RuntimeMethodHandle>();
            foreach (Type t in Hierarchy(type))
            {
                foreach (MethodInfo method in t.GetMethods(Declared))
                {
                    if (method.GetParameters().Length == 0 && Attribute.IsDefined(method, typeof(PostConstructAttribute), true))
                    {
                        // Invoking the base definition dispatches virtually, so an override runs once.
                        MethodInfo definition = method.GetBaseDefinition();
                        if (seen.Add(definition.MethodHandle))
                        {
                            methods.Add(definition);
                        }
                    }
                }
            }
            return methods.ToArray();
        }
    }
}
