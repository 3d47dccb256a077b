using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Infrastructure
{
    /// <summary>
    /// A SwipeView whose swipe items and content are written side by side as its children: swipe
    /// items go to the right side (revealed by swiping left), a view becomes the content.
    /// </summary>
    [ContentProperty(nameof(Items))]
    public class SwipeViewEx : SwipeView
    {
        public SwipeViewEx()
        {
            Items = new SwipeViewExItems(this);
        }

        public SwipeViewExItems Items { get; }
    }

    public class SwipeViewExItems : IEnumerable<Element>
    {
        private readonly SwipeViewEx _owner;
        private readonly List<Element> _items = new List<Element>();

        internal SwipeViewExItems(SwipeViewEx owner)
        {
            _owner = owner;
        }

        public void Add(Element item)
        {
            _items.Add(item);
            if (item is SwipeItem swipeItem)
                _owner.RightItems.Add(swipeItem);
            else if (item is View view)
                _owner.Content = view;
        }

        public IEnumerator<Element> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
