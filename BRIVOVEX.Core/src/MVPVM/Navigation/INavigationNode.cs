/*
 * Extends IPresenterViewModel into a tree node with a parent, an observable child collection, an
 * icon resource name, an editable name and a Navigate action.
 */
using System.Collections.ObjectModel;

namespace BRIVOVEX.Core.MVPVM.Navigation
{
    public interface INavigationNode : IPresenterViewModel
    {
        INavigationNode NavigationParent { get; }
        ObservableCollection<INavigationNode> NavigationChildren { get; }
        string NavigationIconResource { get; }
        string NavigationName { get; set;  }
        void Navigate();
    }
}
