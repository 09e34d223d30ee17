// Stand-in for MvvmCross (view models): property-change base, view-model lifecycle, and the application with its app start.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MvvmCross.Navigation;

namespace MvvmCross.ViewModels
{
    public abstract class MvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>Raises PropertyChanged on the calling thread.</summary>
        public Task RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            // MvvmCross by default dispatches this to the main thread; here it runs synchronously,
            // so handlers run before this returns.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(whichProperty));
            return Task.CompletedTask;
        }
    }

    public interface IMvxViewModel
    {
        void ViewCreated();
        void ViewAppearing();
        void ViewAppeared();
        void ViewDisappearing();
        void ViewDisappeared();
        void ViewDestroy(bool viewFinishing = true);
        void Prepare();
        Task Initialize();
    }

    public interface IMvxViewModel<TParameter> : IMvxViewModel
    {
        void Prepare(TParameter parameter);
    }

    public abstract class MvxViewModel : MvxNotifyPropertyChanged, IMvxViewModel
    {
        public virtual void ViewCreated() { }
        public virtual void ViewAppearing() { }
        public virtual void ViewAppeared() { }
        public virtual void ViewDisappearing() { }
        public virtual void ViewDisappeared() { }
        public virtual void ViewDestroy(bool viewFinishing = true) { }
        public virtual void Prepare() { }
        public virtual Task Initialize() => Task.CompletedTask;
    }

    public abstract class MvxViewModel<TParameter> : MvxViewModel, IMvxViewModel<TParameter>
    {
        public abstract void Prepare(TParameter parameter);
    }

    /// <summary>Starts the app's first view model; registered in IoC by RegisterAppStart.</summary>
    public interface IMvxAppStart
    {
        Type ViewModelType { get; }
        Task<bool> Start();
    }

    public class MvxAppStart<TViewModel> : IMvxAppStart where TViewModel : IMvxViewModel
    {
        public Type ViewModelType => typeof(TViewModel);

        public Task<bool> Start() => Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<TViewModel>();
    }

    public abstract class MvxApplication
    {
        public virtual void Initialize() { }

        /// <summary>The public concrete classes of the application's assembly.</summary>
        protected IEnumerable<Type> CreatableTypes() =>
            GetType().Assembly.GetExportedTypes()
                .Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Length > 0);

        protected void RegisterAppStart<TViewModel>() where TViewModel : IMvxViewModel =>
            Mvx.IoCProvider.RegisterSingleton<IMvxAppStart>(new MvxAppStart<TViewModel>());
    }
}
