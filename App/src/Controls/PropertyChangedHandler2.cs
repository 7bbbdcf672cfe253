// PropertyChangedHandler2: raised by PagerControl (PagerProperty) and TreeViewEx (TreeViewProperty),
// so the property is passed as an Enum.
using System;

namespace App.Controls
{
    public delegate void PropertyChangedHandler2(object sender, Enum property);
}
