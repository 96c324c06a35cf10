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
        IInjectionBinding To<T>();
        IInjectionBinding To(Type type);
        IInjectionBinding ToValue(object value);
        IInjectionBinding ToSingleton();
        IInjectionBinding CrossContext();
    }

    public interface IInjectionBinder
    {
        IInjectionBinding Bind<T>();
        IInjectionBinding Bind(Type type);
        T GetInstance<T>();
        object GetInstance(Type type);
        void Unbind<T>();
        void Unbind(Type type);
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
        public object Value { get; internal set; }
        public bool IsSingleton { get; private set; }
        public bool IsCrossContext { get; private set; }
        internal bool IsValue { get; private set; }
        internal bool ValueFilledOnUse { get; set; }

        public IInjectionBinding To<T>() { return To(typeof(T)); }
        public IInjectionBinding To(Type type) { ImplementationType = type; return this; }
        public IInjectionBinding ToSingleton() { IsSingleton = true; return this; }
        /// <summary>
        /// This stub only records the flag, and no other context sees the binding. Strange shares
        /// cross-context bindings between contexts.
        /// </summary>
        public IInjectionBinding CrossContext() { IsCrossContext = true; return this; }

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

        public InjectMember(PropertyInfo property, FieldInfo field)
        {
            m_Property = property;
            m_Field = field;
            Type = property != null ? property.PropertyType : field.FieldType;
        }

        public Type Type { get; }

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

        private readonly Dictionary<Type, InjectionBinding> m_Bindings = new Dictionary<Type, InjectionBinding>();

        public IInjectionBinding Bind<T>() { return Bind(typeof(T)); }

        public IInjectionBinding Bind(Type type)
        {
            InjectionBinding binding = new InjectionBinding(this, type);
            m_Bindings[type] = binding;
            return binding;
        }

        public void Unbind<T>() { Unbind(typeof(T)); }

        public void Unbind(Type type)
        {
            m_Bindings.Remove(type);
        }

        public T GetInstance<T>() { return GetInstance(typeof(T)) is T instance ? instance : default; }

        public object GetInstance(Type type)
        {
            // A type with no binding gives null in this stub. Strange's GetInstance throws an
            // InjectionException for a missing binding.
            if (type == null || !m_Bindings.TryGetValue(type, out InjectionBinding binding))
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
                object value = GetInstance(member.Type);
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
                    object value = GetInstance(member.Type);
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
                        members.Add(new InjectMember(property, null));
                    }
                }
                foreach (FieldInfo field in t.GetFields(Declared))
                {
                    InjectAttribute attribute = field.GetCustomAttribute<InjectAttribute>(true);
                    if (attribute != null && !field.IsInitOnly)
                    {
                        members.Add(new InjectMember(null, field));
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
