// The designer's editor for GradientProgressBar.Text: edits the string in a multi-line box,
// as the framework's MultilineStringEditor does.
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace App.Controls
{
    public class DefaultStringEditor : UITypeEditor
    {
        private readonly MultilineStringEditor inner = new MultilineStringEditor();

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return inner.GetEditStyle(context); }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return inner.EditValue(context, provider, value);
        }
    }
}
