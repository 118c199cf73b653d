/*
 * Base for presenter view models that adds INotifyDataErrorInfo to MVVM Light's ViewModelBase by
 * passing error queries to an optional ValidationController. It also holds bindable view title and
 * group name, and view lifecycle hooks whose base versions do nothing or allow closing. Two
 * helpers match view models to models through the Model property, so a caller can tell which view
 * models to drop and which models still need one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace BRIVOVEX.Core.MVPVM
{
    public abstract class PresenterViewModelBase : GalaSoft.MvvmLight.ViewModelBase, IPresenterViewModel, INotifyDataErrorInfo
    {
        #region Interface Implementation (INotifyDataErrorInfo)

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// With no subscribers nothing is raised; bound views query GetErrors again when this
        /// fires.
        /// </summary>
        public void RaiseErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            // Without a controller no lookup is made and HasErrors below reports false.
            if (ValidationController == null)
                return "";

            return ValidationController.GetErrors(this, propertyName);
        }

        public bool HasErrors
        {
            get
            {
                if (ValidationController == null)
                    return false;

                return ValidationController.HasErrors(this);
            }
        }

        #endregion "Interface Implementation (INotifyDataErrorInfo)"
    
        public Validations.ValidationController ValidationController { get; set; }

        public abstract object Model { get; set; }

        private string _viewGroupName;
        public string ViewGroupName
        {
            get
            {
                return _viewGroupName;
            }
            set
            {
                _viewGroupName = value;
                RaisePropertyChanged(() => ViewGroupName);
            }
        }

        private string _viewTitle;
        public virtual string ViewTitle
        {
            get
            {
                return _viewTitle;
            }
            set
            {
                _viewTitle = value;
                RaisePropertyChanged(() => ViewTitle);
            }
        }

        public virtual void ViewClosed()
        {
 
        }

        /// <summary>
        /// The base returns true for either value of discardChanges.
        /// </summary>
        public virtual bool ViewClosing(bool discardChanges = false)
        {
            return true;
        }

        public object MessengerToken
        {
            get;
            set;
        }

        public virtual void RefreshBindings(bool refreshObservableCollections)
        {
            
        }

        /// <summary>
        /// Left outer join on Model with default equality: a view model is kept only when no entry
        /// of models equals its Model. Example: view models for A and B against models [B, C] give
        /// the view model for A. One whose Model is null is always returned. The result is an
        /// array, so it is computed once.
        /// </summary>
        public PresenterViewModelBase[] GetViewModelsToRemove(IEnumerable<PresenterViewModelBase> viewModels, object[] models)
        {
            return (from a in viewModels.GroupJoin(models, viewModel => viewModel.Model, model => model, (viewModel, check) => new { viewModel, check })
                               .SelectMany(a => a.check.DefaultIfEmpty(), (a, nulltest) => new { a, nulltest }).Where(a => a.nulltest == null)
                               select a.a.viewModel).ToArray<PresenterViewModelBase>();
        }

        /// <summary>
        /// Mirror of the method above: view models for A and B against models [B, C] yield C, and a
        /// null entry in models is yielded too. The query is deferred, so it runs against
        /// viewModels as they are when enumerated, and again on each enumeration.
        /// </summary>
        public IEnumerable<object> GetModelsToAdd(IEnumerable<PresenterViewModelBase> viewModels, object[] models)
        {
            return (from a in models.GroupJoin(viewModels, model => model, viewModel => viewModel.Model, (model, check) => new { model, check })
                                    .SelectMany(a => a.check.DefaultIfEmpty(), (a, nulltest) => new { a, nulltest }).Where(a => a.nulltest == null)
                               select a.a.model);
        }

        public virtual System.Windows.Data.CompositeCollection Children
        {
            get
            {
                // The base exposes no child collection.
                return null;
            }
        }
    }
}
