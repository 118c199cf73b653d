/*
 * Defines a progress sink for long-running work. A worker delegate receives an IProgressContext,
 * reports progress, status, step and maximum through it, and can poll Canceled.
 */
namespace BRIVOVEX.Core.FFImport.WizardControls
{
    public delegate void ProgressWorkerDelegate(IProgressContext progressContext);

    public interface IProgressContext
    {
        void UpdateProgress(double progress);
        void UpdateStatus(string status);
        void UpdateStep(string step);
        void UpdateMaximum(double max);
        void DisableCancelButton();

        void Finish();

        bool Canceled { get; }
        double Min { get; }
        double Max { get; }


    }
}
