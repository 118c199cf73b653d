namespace BRIVOVEX.Core.MVPVM.Searches
{
    /// <summary>
    /// Sent through the messenger when a view model is disposed, so the views showing it can let go.
    /// </summary>
    public class ViewModelDisposingMessage
    {
        public ViewModelDisposingMessage(object senderViewModel)
        {
            SenderViewModel = senderViewModel;
        }

        public object SenderViewModel { get; private set; }
    }
}
