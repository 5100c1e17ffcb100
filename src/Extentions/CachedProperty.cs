/*
 * A property together with the attribute of type TAttribute that it carries, as listed by
 * GetCachedProperties.
 */
using System;
using System.Reflection;

namespace Obravel.Extentions
{
    public class CachedProperty<TAttribute> where TAttribute : Attribute
    {
        public CachedProperty(PropertyInfo propertyInfo, TAttribute attribute)
        {
            PropertyInfo = propertyInfo;
            AttributeT = attribute;
        }

        public PropertyInfo PropertyInfo { get; }

        public TAttribute AttributeT { get; }

        public object GetValue(object obj)
        {
            return PropertyInfo.GetValue(obj);
        }

        public void SetValue(object obj, object value)
        {
            PropertyInfo.SetValue(obj, value);
        }
    }
}
