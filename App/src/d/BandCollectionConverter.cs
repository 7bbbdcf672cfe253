// Type converter named by BandCollection's TypeConverter attribute: shows the collection as
// "(Collection)" in a property grid, like the framework's CollectionConverter.
using System;
using System.ComponentModel;
using System.Globalization;

namespace d
{
    public class BandCollectionConverter : CollectionConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is App.Bands.BandCollection)
                return "(Collection)";
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
