/*
 * Declares what a view model gives its host: a title and group name, closing and closed callbacks,
 * and a ValidationController.
 */
using BRIVOVEX.Core.Validations;

namespace BRIVOVEX.Core.MVPVM
{
    public interface IPresenterViewModel
    {
        string ViewTitle { get; }
        string ViewGroupName { get; }
        bool ViewClosing(bool discardChanges = false);
        void ViewClosed();
        ValidationController ValidationController { get; set; }

    }
}
