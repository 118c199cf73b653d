/*
 * Holds the root navigation node passed to its constructor, alongside remove, add and focus calls
 * that each take a view model as a plain object.
 */
namespace BRIVOVEX.Core.MVPVM.Navigation
{
    public class NavigationController
    {
        private INavigationNode _root;

        public NavigationController(INavigationNode root)
        {
            _root = root;
        }

        public void RemoveViewModel(object viewModel)
        {
        }

        public void AddViewModel(object viewModel)
        {
        }

        public void FocusViewModel(object viewModel)
        {
        }
    }
}
