/*
 * UserControl base that adds a bindable Title, stored as a dependency property so XAML can bind or
 * style it.
 */
using System.Windows;
using System.Windows.Controls;

namespace BRIVOVEX.Core.MVPVM
{
    public class ViewBase : UserControl
    {
        /// <summary>
        /// Registered without metadata, so Title defaults to null.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ViewBase));

        public string Title
        {
            get
            {
                return (string)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }
    }
}
