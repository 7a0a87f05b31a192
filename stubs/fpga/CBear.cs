// Stand-in for the CBear COM helper library (namespace cbear_berlios_de.windows.com): io.@new<T>()
// makes an interop structure ready for a call, its fixed-size array fields allocated.
using System.Reflection;
using System.Runtime.InteropServices;

namespace cbear_berlios_de.windows.com
{
    public static class io
    {
        /// <summary>A T whose array fields marked ByValArray hold SizeConst elements.</summary>
        public static T @new<T>() where T : new()
        {
            object value = new T();
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                MarshalAsAttribute marshal = (MarshalAsAttribute)System.Attribute.GetCustomAttribute(field, typeof(MarshalAsAttribute));
                if (field.FieldType.IsArray && marshal != null && marshal.Value == UnmanagedType.ByValArray)
                    field.SetValue(value, System.Array.CreateInstance(field.FieldType.GetElementType(), marshal.SizeConst));
            }
            return (T)value;
        }
    }
}
