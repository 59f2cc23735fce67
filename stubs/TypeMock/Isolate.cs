/*
 * Stand-in for Typemock Isolator (TypeMock.ArrangeActAssert), which can't be had here. It fakes
 * properties only, by setting them through reflection (a private setter will do): a fake is an
 * object made without its constructor whose settable properties of its own assembly's classes hold
 * further fakes; WhenCalled(() => target.Property).WillReturn(value) sets the property that the
 * expression names on the target that it evaluates to. CleanUp restores every value it replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;

namespace TypeMock.ArrangeActAssert
{
    public enum Members
    {
        ReturnRecursiveFakes
    }

    public static class Isolate
    {
        private static readonly Stack<Action> restores = new Stack<Action>();
        private static readonly Faker fake = new Faker();

        public static Faker Fake
        {
            get { return fake; }
        }

        public static PropertyHandler<T> WhenCalled<T>(Expression<Func<T>> property)
        {
            return new PropertyHandler<T>(property);
        }

        public static void CleanUp()
        {
            while (restores.Count > 0)
            {
                restores.Pop()();
            }
        }

        internal static void Replace(PropertyInfo property, object target, object value)
        {
            var original = property.GetValue(target, null);
            restores.Push(() => property.SetValue(target, original, null));
            property.SetValue(target, value, null);
        }
    }

    public class Faker
    {
        private const BindingFlags InstanceProperties = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// The behavior argument is ignored. Only settable properties whose type is a concrete
        /// class of the owner's assembly get fakes, whereas Typemock's ReturnRecursiveFakes makes
        /// calls return fakes, interfaces included, without running the real members.
        /// </summary>
        public T Instance<T>(Members behavior)
        {
            return (T)Create(typeof(T), new Dictionary<Type, object>());
        }

        public void StaticMethods<T>(Members behavior)
        {
            var fakes = new Dictionary<Type, object>();
            foreach (var property in typeof(T).GetProperties(BindingFlags.Static | BindingFlags.Public).Where(p => CanFake(p, typeof(T))))
            {
                Isolate.Replace(property, null, Create(property.PropertyType, fakes));
            }
        }

        private static object Create(Type type, Dictionary<Type, object> fakes)
        {
            object instance;
            if (!fakes.TryGetValue(type, out instance))
            {
                instance = fakes[type] = FormatterServices.GetUninitializedObject(type);
                foreach (var property in type.GetProperties(InstanceProperties).Where(p => CanFake(p, type)))
                {
                    property.SetValue(instance, Create(property.PropertyType, fakes), null);
                }
            }

            return instance;
        }

        private static bool CanFake(PropertyInfo property, Type owner)
        {
            var type = property.PropertyType;
            return property.GetSetMethod(true) != null && type.IsClass && !type.IsAbstract && type.Assembly == owner.Assembly;
        }
    }

    public class PropertyHandler<T>
    {
        private readonly Expression<Func<T>> property;

        internal PropertyHandler(Expression<Func<T>> property)
        {
            this.property = property;
        }

        /// <summary>
        /// Stores the value through the property's setter, so a get-only property throws and a
        /// computed getter still runs its own code; Typemock intercepts the call instead.
        /// </summary>
        public void WillReturn(T value)
        {
            var member = this.property.Body as MemberExpression;
            var propertyInfo = member == null ? null : member.Member as PropertyInfo;
            if (propertyInfo == null)
            {
                throw new NotSupportedException("The stand-in fakes property reads only.");
            }

            var target = member.Expression == null ? null : Expression.Lambda(member.Expression).Compile().DynamicInvoke();
            Isolate.Replace(propertyInfo, target, value);
        }
    }
}
