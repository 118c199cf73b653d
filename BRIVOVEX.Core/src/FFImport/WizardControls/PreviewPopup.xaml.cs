/*
 * Shows a progress panel and runs a work delegate, passing itself as the IProgressContext so the
 * work can report back. Each Update method and Finish queues its change on the control's
 * dispatcher with BeginInvoke, so the work may call them from another thread. With
 * startInBackground the delegate runs on a new thread, which AbortWork ends. Otherwise it runs
 * inside the constructor, before the control is shown.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace BRIVOVEX.Core.FFImport.WizardControls
{
	/// <summary>
	/// Interaction logic for Progress.xaml
	/// </summary>
	public partial class PreviewPopup : UserControl, IProgressContext
	{
		/// <summary>
		/// Set by the cancel button and exposed through Canceled for the work to poll; nothing here
		/// stops the thread itself.
		/// </summary>
		private bool _canceled = false;

		/// <summary>
		/// Assigned only when the work starts in the background; IsAlive and AbortWork read it.
		/// </summary>
		Thread _thread;
		private double _min;
		private double _max;

		private ProgressWorkerDelegate _workDelegate = null;

		public bool Canceled { get { return _canceled; } }

		/// <summary>
		/// With no work delegate, a range of 0 to 1 and cancel allowed, the popup only displays.
		/// </summary>
		public PreviewPopup()
			: this(null, 0, 1, true)
		{
		}

		public PreviewPopup(ProgressWorkerDelegate workDelegate, int min, int max, bool canCancel)
			: this(workDelegate, min, max, canCancel, false)
		{
		}

		public PreviewPopup(ProgressWorkerDelegate workDelegate, int min, int max, bool canCancel, bool startInBackground)
			: base()
		{
      Loaded += new RoutedEventHandler(PreviewPopup_Loaded);
			_workDelegate = workDelegate;
			InitializeComponent();

			prgProgress.Minimum = min;
			prgProgress.Maximum = max;
			_min = min;
			_max = max;
			if (canCancel)
				btnCancel.Click += new RoutedEventHandler(CancelButton_Click);
			else
				btnCancel.Visibility = Visibility.Hidden;
			// Without a delegate no work starts and the control only displays progress.
			if (workDelegate != null)
			{
				if (startInBackground)
				{
					_thread = new Thread(new ThreadStart(StartWork));
					_thread.Start();
				}
				else
				{
					StartWork();
				}
			}
		}

    void PreviewPopup_Loaded(object sender, RoutedEventArgs e)
    {
      // Removing a new delegate for the same method detaches the handler, so the progress image is
      // started only on the first load.
      Loaded -= new RoutedEventHandler(PreviewPopup_Loaded);
      imgProgress.Show();
    }

		public double Min { get { return _min; } }
		public double Max { get { return _max; } }

		public bool IsAlive { get { return _thread.IsAlive; } }
		public void AbortWork()
		{
			_thread.Abort();
		}

		private void StartWork()
		{
			_workDelegate.Invoke(this);
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			_canceled = true;
			btnCancel.IsEnabled = false;
		}



		/// <summary>
		/// _max changes immediately, while the bar's Maximum changes later on the UI thread.
		/// </summary>
		public void UpdateMaximum(double max)
		{
			this.Dispatcher.BeginInvoke(
				DispatcherPriority.Background,
				new SendOrPostCallback(delegate(object a)
				{
					prgProgress.SetValue(ProgressBar.MaximumProperty, max);
				}),
				null);
			_max = max;
		}

		public void DisableCancelButton()
		{
			this.Dispatcher.BeginInvoke(
				DispatcherPriority.Background,
				new SendOrPostCallback(delegate(object a)
				{
					btnCancel.SetValue(UserControl.VisibilityProperty, Visibility.Hidden);
				}),
				null);
		}

		public void UpdateProgress(double progress)
		{
			this.Dispatcher.BeginInvoke(
				DispatcherPriority.Background,
				new SendOrPostCallback(delegate(object a)
				{
					prgProgress.SetValue(ProgressBar.ValueProperty, progress);
				}),
				null);
		}

		public void UpdateStatus(string status)
		{
			this.Dispatcher.BeginInvoke(
				DispatcherPriority.Background,
				new SendOrPostCallback(delegate(object a)
				{
					txbProgress.SetValue(TextBlock.TextProperty, status);
				}),
				null);
		}

		public void UpdateStep(string step)
		{
			this.Dispatcher.BeginInvoke(
				DispatcherPriority.Background,
				new SendOrPostCallback(delegate(object a)
				{
					txbStep.SetValue(TextBlock.TextProperty, step);
				}),
				null);
		}

		/// <summary>
		/// Hides the control but leaves it in its parent's children.
		/// </summary>
		public void Finish()
		{
			this.Dispatcher.BeginInvoke(
				DispatcherPriority.Background,
				new SendOrPostCallback(delegate(object a)
				{
					this.Visibility = Visibility.Hidden;


				}),
				null);
		}

	}
}
