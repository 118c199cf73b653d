/*
 * A toolbar entry that can hold nested items in its own list. The constructor turns key-gesture
 * text and a resource path into WPF KeyGesture and ImageSource objects.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;

namespace BRIVOVEX.Core.Manager
{
    public class ToolBarItem
    {
        List<ToolBarItem> _toolBarItems = new List<ToolBarItem>();

        #region Constructor

        public ToolBarItem(String name, object content, string toolTip, string keyGesture, string glyph)
        {
            this.Name = name;
            this.Content = content;
            this.ToolTip = toolTip;

            // keyGesture and glyph must not be null; an empty string leaves KeyGesture or Glyph
            // null.
            if (keyGesture.Length > 0)
            {
                KeyGestureConverter kc = new KeyGestureConverter();
                this.KeyGesture = (KeyGesture)kc.ConvertFrom(keyGesture);
            }

            if (glyph.Length > 0)
            {
                ImageSourceConverter isc = new ImageSourceConverter();
                this.Glyph = (ImageSource)isc.ConvertFrom("pack://application:,,," + glyph);
            }
        }
        #endregion

        public List<ToolBarItem> ToolBarItems { get { return _toolBarItems; } }
        public String Name { get; set; }
        public object Content { get; set; }
        public string ToolTip { get; set; }
        public KeyGesture KeyGesture { get; set; }
        public ImageSource Glyph { get; set; }
    }
}
