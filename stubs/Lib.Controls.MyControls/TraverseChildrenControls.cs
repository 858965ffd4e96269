// Stand-in for Lib.Controls.MyControls, which no registry serves: TraverseChildrenControls lists
// the children of an element down to a given depth through the LOGICAL tree, so it works before
// any visual tree exists (FacotryWindow calls it from its constructor).
using System.Collections.Generic;
using System.Windows;

namespace Lib.Controls
{
    public class TraverseChildrenControls
    {
        /// <summary>
        /// The logical children of parent, parents before their own children; depth 1 gives the
        /// direct children only, 0 or less nothing.
        /// </summary>
        public List<object> GetChildren(DependencyObject parent, int depth)
        {
            List<object> children = new List<object>();
            Collect(parent, depth, children);
            return children;
        }

        private static void Collect(DependencyObject parent, int depth, List<object> children)
        {
            if (parent == null || depth <= 0)
                return;
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                children.Add(child);
                DependencyObject element = child as DependencyObject;
                if (element != null)
                    Collect(element, depth - 1, children);
            }
        }
    }
}
