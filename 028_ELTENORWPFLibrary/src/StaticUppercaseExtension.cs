/*
 * Markup extension that resolves a static member the way x:Static does and returns its text in
 * uppercase under the current culture; a null value yields null.
 */
using System;
using System.Windows.Markup;

namespace ELTENOR.WPFLibrary
{
    public class StaticUppercaseExtension : StaticExtension
    {
        public StaticUppercaseExtension() : base()
        {
        }

        public StaticUppercaseExtension(string member) : base(member)
        {
        }


        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var str = base.ProvideValue(serviceProvider);
            return str?.ToString()?.ToUpper();
        }
    }
}
