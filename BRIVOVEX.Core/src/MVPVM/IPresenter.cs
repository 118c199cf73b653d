/*
 * Shows a view paired with its view model, and closes a view by its view model.
 */
namespace BRIVOVEX.Core.MVPVM
{
    public interface IPresenter
    {
        void ShowView(object view, object viewModel, bool hideClose = false);
        bool CloseView(object viewModel, bool cancel = false);
    }
}
