/*
 * Navigation menu models. A NavigationGroup is an observable list of NavigationItem entries with a
 * group name, color and visibility flag. Each item holds a display name, command, resource string,
 * color and visibility flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Input;
using EvdaRen.Views;

namespace EvdaRen.Models
{
    class NavigationGroup : ObservableCollection<NavigationItem>
    {
        public string GroupName { get; set; }
        public Color Color { get; set; }
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// A null list gives an empty group; otherwise the items are copied in order.
        /// </summary>
        public NavigationGroup(List<NavigationItem> items = null) : base()
        {
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                    this.Add(items[i]);
            }
        }
    }

    class NavigationItem
    {
        public string Name { get; set; }
        public ICommand Command { get; set; }
        public string ResourceString { get; set; }
        public Color Color { get; set; } = Color.WhiteSmoke;
        /// <summary>
        /// Protected, so only derived types can set or read Type and IsRoot.
        /// </summary>
        protected System.Type Type { get; set; }
        protected bool IsRoot { get; set; }
        public bool IsVisible { get; set; } = true;
    }
}
