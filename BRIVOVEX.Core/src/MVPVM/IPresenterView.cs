/*
 * Declares the host surface for UserControl views. It shows views, finds and closes them by view
 * model, closes all of them, and refreshes views or their binding sources.
 */
using System.Windows.Controls;

namespace BRIVOVEX.Core.MVPVM
{
    public interface IPresenterView
    {
        void ShowView(UserControl view, bool canUserCloseView=true, string focusPropertyName = "");
        bool CloseView(object viewModel, bool cancel = false);
        bool CloseAllViews();
        void RefreshAllActiveViews(bool refreshObservableCollections = false);
        UserControl FindView(object viewModel);
        void UpdateBindingSources();
    }
}
