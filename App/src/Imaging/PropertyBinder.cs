using System.ComponentModel;
 
 

namespace Imaging
{
    public class PropertyBinder
    {
        private PropertyBinder()
        {
        }

        /// <summary>
        /// The lookup by name returns null when no such property exists, so the following SetValue
        /// call then throws; the name must match an existing property.
        /// </summary>
        public static void SetPropertyValue(object obj, string propertyName, object newValue)
        {
            //  Get the collection of properties
            PropertyDescriptorCollection l_properties = TypeDescriptor.GetProperties(obj);
            //  Get a single property, using the name of the property as a string
            PropertyDescriptor l_property = l_properties[propertyName];
            //  Set the value of the property
            l_property.SetValue(obj, newValue);
        }

        /// <summary>
        /// Same as the object overload, but the int is boxed; the property's type must accept an
        /// Int32 value or SetValue throws.
        /// </summary>
        public static void SetPropertyValue(object obj, string propertyName, int newValue)
        {
            //  Get the collection of properties
            PropertyDescriptorCollection l_properties = TypeDescriptor.GetProperties(obj);
            //  Get a single property, using the name of the property as a string
            PropertyDescriptor l_property = l_properties[propertyName];
            //  Set the value of the property
            l_property.SetValue(obj, newValue);
        }
         
        
    }
}
