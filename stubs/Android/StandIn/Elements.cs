// Part of the renderer's stand-in: walks a page's element tree as the renderer does to draw it.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Android.StandIn
{
    public static class Elements
    {
        /// <summary>
        /// The element and all elements under it, in the order they are drawn; pages inside it
        /// are drawn on their own.
        /// </summary>
        public static IEnumerable<Element> Walk(Element root)
        {
            yield return root;
            foreach (var child in ((IElementController)root).LogicalChildren)
            {
                if (child is Page)
                    continue;
                foreach (var element in Walk(child))
                    yield return element;
            }
        }
    }
}
